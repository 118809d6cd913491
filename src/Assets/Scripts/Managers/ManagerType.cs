namespace alrato
{
	/// <summary>
	/// Manager types (Manager.type) by manager name.
	/// </summary>
	public static class ManagerType
	{
		public const int SnowDustManager = alrato.Manager.SnowDust;
	}
}
