namespace alrato
{
	/// <summary>
	/// The states of the AI state machine; each but None and Init runs as the coroutine "Update" + name.
	/// </summary>
	public enum FSMStateType
	{
		None = 0,
		Init,
		Idle,
		Dead,
		Sleep,
		Patrol,
		Defend,
		Follow,
		Seek,
		SeekNoise,
		Walk,
		MeleeAttack,
		RangedAttack,
		PathObstacle
	}

	/// <summary>
	/// The attack a character is doing; the interruptible ones may be cut short by another action.
	/// </summary>
	public enum AttackType
	{
		No = 0,
		Melee,
		MeleeWeapon,
		RangedInterruptible,
		RangedNotInterruptible
	}

	/// <summary>
	/// How an AI shows to the player: fully, not at all, or fading in or out.
	/// </summary>
	public enum VisibilityType
	{
		Visible = 0,
		Invisible,
		Appears,
		Disappears
	}
}
