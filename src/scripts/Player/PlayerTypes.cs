namespace alrato
{
	/// <summary>
	/// The playable characters, as the sub-type of the character (Kind.CHR) ids: Stas Mosin is 101000.
	/// </summary>
	public enum PlayerType
	{
		StasMosin = 1
	}

	/// <summary>
	/// Controller types (AIPathController reports 1).
	/// </summary>
	public enum ControllerType
	{
		Camera = 2
	}
}
