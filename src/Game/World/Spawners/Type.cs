namespace alrato
{
	/// <summary>
	/// Types of the world's objects: the entity types of the object ids (Kind) and the types of the spawners and
	/// spawn points.
	/// </summary>
	public static class Type
	{
		public const int Item				= Kind.ITEM;
		public const int Props				= Kind.INTERACTIVE;

		public const int Spawn				= 100;
		public const int ObjectSpawner		= 101;
		public const int DoorSpawner		= 102;
		public const int GroupSpawner		= 103;
		public const int GroupItemSpawner	= 104;
	}

	/// <summary>
	/// Sub-types of the world's objects by type (the sub-type part of the object ids).
	/// </summary>
	public static class SubType
	{
		public static class Props
		{
			public const int Container		= Kind.CONTAINER;
			public const int RestingPlace	= Kind.RESTING_PLACE;
			public const int HiddenPlace	= Kind.HIDDEN_PLACE;
			public const int Radio			= Kind.RADIO;
		}
	}
}
