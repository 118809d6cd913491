namespace alrato
{
	/// <summary>
	/// When a spawner spawns: only into a new scene (what it spawns is saved with the scene), or on every load of
	/// the scene (not saved).
	/// </summary>
	public enum SpawnerType
	{
		FirstLoad = 0,
		EveryLoad
	}

	/// <summary>
	/// How many of its objects a spawner places: one, all (as many as it has points), or a set count.
	/// </summary>
	public enum RandomSelectType
	{
		One = 0,
		All,
		Count
	}

	/// <summary>
	/// The type of a spawn parameter; the numbers are Value's type codes.
	/// </summary>
	public enum VariableType
	{
		Bool	= Value.TYPE_BOOL,
		Int		= Value.TYPE_INTEGER,
		String	= Value.TYPE_STRING,
		Float	= Value.TYPE_FLOAT,
		Vector2	= Value.TYPE_VECTOR2,
		Vector3	= Value.TYPE_VECTOR3
	}
}
