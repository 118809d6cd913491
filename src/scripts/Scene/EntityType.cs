namespace alrato
{
	/// <summary>
	/// Entity types as the entities report them (Entity.type): the type part of the object ids (Kind), under the
	/// names the use of an entity goes by. An item lying around is a Body (picked up), a dead enemy a CorpseContainer
	/// (looted), props are Containers, doors are Structures. The upper-case names are the context menu's.
	/// </summary>
	public static class EntityType
	{
		public const int Enemy				= Kind.ENEMY;
		public const int Vehicle			= Kind.VEHICLE;
		public const int Structure			= Kind.BASE_ENTITY;
		public const int Container			= Kind.INTERACTIVE;
		public const int Body				= Kind.ITEM;
		public const int CorpseContainer	= Kind.ENEMY;

		// kinds with no entities yet
		public const int Deco				= 10;
		public const int Plant				= 11;

		// the type of a snow dust area (a trigger)
		public const int SnowDust			= 12;

		public const int STRUCTURE			= Structure;
		public const int USABLE				= Container;
		public const int ITEM_HOLDER		= Vehicle;
	}

	/// <summary>
	/// Entity sub-types (BaseEntity.subType) by the use they have; the sub-type part of the object ids (Kind).
	/// Lockable is a door among the structures and a lockable container among the props.
	/// </summary>
	public static class EntitySubType
	{
		public const int None			= 0;
		public const int Lockable		= Kind.DOOR;
		public const int Campfire		= Kind.CAMPFIRE;
		public const int Bed			= Kind.RESTING_PLACE;
		public const int HidingPlace	= Kind.HIDDEN_PLACE;
		public const int Radio			= Kind.RADIO;

		public const int Gaunt			= Kind.GAUNT;
	}
}
