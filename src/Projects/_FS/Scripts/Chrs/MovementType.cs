namespace alrato
{
	/// <summary>
	/// How a character moves; footstep sounds and noise depend on it.
	/// </summary>
	public enum MovementType
	{
		Idle	= 0,
		Walk	= 1,
		/// <summary>
		/// Only Run adds the run temperature bonus in PlayerData.Update.
		/// </summary>
		Run		= 2,
		Crouch	= 3,
		Unknown	= 4,
	}

	/// <summary>
	/// What a character attacks with; the impact sound of a material depends on it.
	/// </summary>
	public enum ArmedType
	{
		Unarmed			= 0,
		Melee			= 1,
		BulletWeapon	= 2,
	}
}
