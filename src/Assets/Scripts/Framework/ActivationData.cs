namespace alrato
{
	/// <summary>
	/// What an activation asks for: switch on (Activation) or off (Deactivation), the other way (Toggle), or a
	/// state to be in at once (Active, Inactive). Inactive is the state of what was never activated.
	/// </summary>
	public enum ActivationType
	{
		Inactive = 0,
		Active,
		Activation,
		Deactivation,
		Toggle
	}

	/// <summary>
	/// Who activates something.
	/// </summary>
	public static class ActivatorType
	{
		public const int None = 0;
		public const int Entity = 1;
		public const int Object = 2;
	}

	/// <summary>
	/// The same kinds as ActivatorType, under the name Campfire uses.
	/// </summary>
	public static class ActivationObjectType
	{
		public const int None = ActivatorType.None;
		public const int Entity = ActivatorType.Entity;
		public const int Object = ActivatorType.Object;
	}

	/// <summary>
	/// An activation: what is asked, by whom, and whether it happens at once (no animation, sound or delay).
	/// </summary>
	public class ActivationData
	{
		public ActivationType type = ActivationType.Activation;

		// ActivatorType of the activator
		public int activatorType = ActivatorType.None;

		public CoreObject activatorObject = null;

		public bool immediately = false;

		public ActivationData()
		{
		}

		public ActivationData(ActivationType type)
		{
			this.type = type;
		}

		public ActivationData(ActivationType type, CoreObject sender)
		{
			this.type = type;
			this.activatorObject = sender;

			if (sender is alrato.Entity)
			{
				this.activatorType = ActivatorType.Entity;
			}
			else if (sender != null)
			{
				this.activatorType = ActivatorType.Object;
			}
		}
	}
}
