namespace alrato
{
	// Usable entity kinds the context menu names; no entity of these kinds exists in the game's data yet.
	public static class TerminalEntity
	{
		public const int C_SUBTYPE = 6;
	}

	public static class RadiostationEntity
	{
		public const int C_SUBTYPE = 7;
	}

	public static class RepairableEntity
	{
		public const int C_SUBTYPE = 8;
	}

	public static class StoryReaderEntity
	{
		public const int C_SUBTYPE = 9;
	}
}
