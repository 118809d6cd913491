namespace alrato
{
	/// <summary>
	/// Where a saved player stands: at a world entry point ("player_position_entry") or at a position in a scene
	/// ("player_position_scene", "player_position", "player_rotation").
	/// </summary>
	public enum PlayerPositionType
	{
		/// <summary>
		/// Saved as an int under player_position_type, so these values must stay fixed.
		/// </summary>
		World = 0,
		Scene = 1
	}
}
