namespace alrato
{
	/// <summary>
	/// The object id scheme. Ids below BEGIN are simple objects (TYPE_SIMPLE ids per bucket); an entity id is
	/// type * TYPE + sub-type * SUBTYPE + number, e.g. the player 101000, the lock pick 610035.
	/// </summary>
	public static class Kind
	{
		#region Id layout
		public const int BEGIN			= 100000;
		public const int TYPE			= 100000;
		public const int SUBTYPE		= 1000;
		public const int TYPE_SIMPLE	= 10000;
		#endregion

		#region Types (2 is the Npc)
		public const int CHR			= 1;
		public const int ENEMY			= 3;
		public const int VEHICLE		= 4;
		public const int EFFECT			= 5;
		public const int ITEM			= 6;
		public const int BULLET			= 7;
		public const int INTERACTIVE	= 8;
		public const int BASE_ENTITY	= 9;
		#endregion

		#region Item sub-types
		public const int WEAPON			= 1;
		public const int USABLE			= 3;
		public const int AMMO			= 4;
		public const int ARMOR			= 5;
		public const int BAG			= 6;
		public const int GADGET			= 7;
		public const int UNIQUE			= 9;
		public const int MISC			= 10;

		// "usable_type" of a usable item
		public const int USABLE_SUPPLIES	= 1;
		public const int USABLE_MED			= 2;
		public const int USABLE_CAMPFIRE	= 3;
		public const int USABLE_RADIO		= 4;

		// "gadget_type" of a gadget
		public const int GADGET_FLASHLIGHT	= 1;
		#endregion

		#region Enemy sub-types
		public const int GAUNT			= 1;
		public const int PIERCER		= 2;
		public const int JUMPER			= 3;
		#endregion

		#region Interactive (props) sub-types
		public const int CONTAINER		= 1;
		public const int CAMPFIRE		= 2;
		public const int RESTING_PLACE	= 3;
		public const int HIDDEN_PLACE	= 4;
		public const int RADIO			= 5;
		#endregion

		#region Base entity sub-types
		public const int DOOR			= 1;
		#endregion

		#region Effect sub-types
		public const int IMPACT			= 1;
		public const int MUZZLE			= 2;
		#endregion
	}

	/// <summary>
	/// Manager types as the managers report them.
	/// </summary>
	public static class Types
	{
		public const int InfoManager = Manager.Info;
	}
}
