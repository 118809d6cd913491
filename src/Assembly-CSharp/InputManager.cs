using System.Text;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Player input service. Names the keys bound to the game's actions (the "bindings" of the control settings).
	/// </summary>
	[AddComponentMenu("CyroZo/Managers/Input Manager")]
	public sealed class InputManager : Manager
	{
		private static InputManager s_instance = null;

		// Fields
		public static InputManager instance
		{
			get { return s_instance; }
		}

		public override int type
		{
			get { return alrato.Manager.Input; }
		}

		// Private methods
		protected override void Awake()
		{
			// A second instance removes only this component, not its GameObject.
			if (s_instance != null)
			{
				Destroy(this);
				return;
			}

			base.Awake();

			s_instance = this;
		}

		// Public methods
		/// <summary>
		/// Readable name of the primary key bound to the action, empty if none.
		/// </summary>
		public static string GetText(string action)
		{
			return GetText(action, 0);
		}

		/// <summary>
		/// Readable name of the index-th key bound to the action (0 primary, 1 secondary, ...), empty if none.
		/// </summary>
		public static string GetText(string action, int index)
		{
			string[] keys = Control.GetKeys(action);
			// A negative or too-large index gives an empty string, not an exception.
			if (index < 0 || index >= keys.Length)
				return string.Empty;

			return GetKeyName(keys[index]);
		}

		/// <summary>
		/// Readable name of a KeyCode name: "Mouse0" is "Left Mouse Button", "Alpha1" is "1", "LeftShift" is "Left Shift".
		/// </summary>
		public static string GetKeyName(string key)
		{
			if (string.IsNullOrEmpty(key))
				return string.Empty;

			switch (key)
			{
			case "Mouse0":
				return "Left Mouse Button";
			case "Mouse1":
				return "Right Mouse Button";
			case "Mouse2":
				return "Middle Mouse Button";
			}

			// Only "Alpha" plus one character is shortened. Other lengths fall through to the
			// spacing below.
			if (key.StartsWith("Alpha") && key.Length == 6)
				return key.Substring(5);

			StringBuilder name = new StringBuilder();
			for (int i = 0; i < key.Length; ++i)
			{
				// A space goes before a capital only when the previous character is not a capital.
				// So "LeftShift" gives "Left Shift", "PageUp" gives "Page Up", and "F12" stays
				// "F12".
				if (i > 0 && char.IsUpper(key[i]) && !char.IsUpper(key[i - 1]))
					name.Append(' ');
				name.Append(key[i]);
			}

			return name.ToString();
		}
	}
}
