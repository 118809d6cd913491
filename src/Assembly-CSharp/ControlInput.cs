using System.Collections.Generic;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// How the player plays: with mouse and keyboard or with a joystick.
	/// </summary>
	public enum ControlType
	{
		MouseKeyboard = 0,
		Joystick
	}

	/// <summary>
	/// The player's input, read from UnityEngine.Input through the key bindings at the moment it is asked for.
	/// An action is bound to key names (KeyCode names, primary first): the "bindings" of the control settings
	/// (GetKeys), else the defaults below. For an action: the plain member is "held", "...Down" "pressed this frame",
	/// "...Up"/"...End" "released this frame"; one-shot actions and toggles (weapon1, crouch, runToggle, ...) are
	/// "pressed this frame". An axis (moveRight, moveForward, ...) is -1..1 from two actions ("move_right" +1,
	/// "move_left" -1); the vehicle axes use the movement keys unless bound apart. The forward axes follow the
	/// joystick convention, forward is -1 (W gives moveForward -1; the callers negate them).
	/// </summary>
	public sealed partial class Control
	{
		// the bindings of default_settings.json (what a player without saved settings has), and those it leaves out
		private static readonly Dictionary<string, string[]> s_defaultBindings = new Dictionary<string, string[]>()
		{
			{ "move_forward",			new string[] { "W", "UpArrow" } },
			{ "move_back",				new string[] { "S", "DownArrow" } },
			{ "move_left",				new string[] { "A", "LeftArrow" } },
			{ "move_right",				new string[] { "D", "RightArrow" } },
			{ "crouch",					new string[] { "C" } },
			{ "run",					new string[] { "LeftShift" } },
			{ "run_toggle",				new string[] { "CapsLock" } },
			{ "hearing",				new string[] { "H" } },
			{ "unarmed",				new string[] { "Alpha1" } },
			{ "weapon1",				new string[] { "Alpha2" } },
			{ "weapon2",				new string[] { "Alpha3" } },
			{ "item1",					new string[] { "Alpha4" } },
			{ "item2",					new string[] { "Alpha5" } },
			{ "use_item",				new string[] { "Q" } },
			{ "use_item_confirm",		new string[] { "Mouse0" } },
			{ "reload",					new string[] { "R" } },
			{ "flashlight",				new string[] { "F" } },
			{ "action",					new string[] { "E" } },
			{ "fire1",					new string[] { "Mouse0" } },
			{ "camera",					new string[] { "Mouse1" } },
			{ "camera_up",				new string[] { "PageUp" } },
			{ "camera_down",			new string[] { "PageDown" } },
			{ "vehicle_engine_toggle",	new string[] { "Space" } },
			{ "ui_luch",				new string[] { "Tab", "I" } },
			{ "ui_open_menu",			new string[] { "Escape" } },

			{ "camera_movement",		new string[] { "Mouse2" } },
			{ "aim_forward",			new string[] { "Keypad8" } },
			{ "aim_back",				new string[] { "Keypad2" } },
			{ "aim_left",				new string[] { "Keypad4" } },
			{ "aim_right",				new string[] { "Keypad6" } }
		};

		/// <summary>
		/// Caches resolved names, with unknown ones stored as KeyCode.None. Each unknown name is
		/// warned about once and never parsed again.
		/// </summary>
		private static readonly Dictionary<string, KeyCode> s_keyCodes = new Dictionary<string, KeyCode>();

		private static ControlType s_type = ControlType.MouseKeyboard;

		#region Bindings
		// The keys an action has by default, primary first (none for an unknown action).
		public static string[] GetDefaultKeys(string action)
		{
			string[] keys;
			if (action == null || !s_defaultBindings.TryGetValue(action, out keys))
			{
				return new string[0];
			}

			// Returns a copy, so a caller cannot change the defaults.
			return (string[])keys.Clone();
		}

		// The saved binding of the action, else its default.
		private static string[] GetBoundKeys(string action)
		{
			string[] keys = GetKeys(action);
			if (keys == null || keys.Length == 0)
			{
				// Defaults apply only when no saved keys exist for the action; a saved binding
				// replaces them whole. A failed lookup leaves keys null, hence the fallback below.
				s_defaultBindings.TryGetValue(action, out keys);
			}

			return keys ?? new string[0];
		}

		// The binding of the action, else that of the fallback action (the vehicle drives with the movement keys).
		private static string[] GetBoundKeys(string action, string fallback)
		{
			string[] keys = GetBoundKeys(action);
			// The fallback is used only when the action has neither saved nor default keys. The
			// vehicle_* actions have no defaults, so they drive with the movement keys until they
			// are bound.
			return keys.Length > 0 ? keys : GetBoundKeys(fallback);
		}

		private static bool TryGetKeyCode(string name, out KeyCode code)
		{
			if (string.IsNullOrEmpty(name))
			{
				code = KeyCode.None;
				return false;
			}

			if (s_keyCodes.TryGetValue(name, out code))
			{
				// A cached None is an unknown name, so this returns false without a new warning.
				return code != KeyCode.None;
			}

			// Case-insensitive: "leftshift" and "LeftShift" give the same key.
			if (!System.Enum.TryParse<KeyCode>(name, true, out code))
			{
				Log.Warning("Control: unknown key '" + name + "'");
				code = KeyCode.None;
			}

			s_keyCodes[name] = code;
			return code != KeyCode.None;
		}
		#endregion

		#region Key state
		// some key of the action is held
		private static bool Held(string action)
		{
			return AnyHeld(GetBoundKeys(action));
		}

		// some key of the action went down this frame
		private static bool Pressed(string action)
		{
			// GetKeyDown and GetKeyUp are true for one frame only, so Pressed and Released must be
			// read every frame, in Update.
			KeyCode code;
			foreach (string key in GetBoundKeys(action))
			{
				if (TryGetKeyCode(key, out code) && UnityEngine.Input.GetKeyDown(code))
				{
					return true;
				}
			}

			return false;
		}

		// a key of the action went up this frame and none is held
		private static bool Released(string action)
		{
			bool up = false;
			KeyCode code;
			foreach (string key in GetBoundKeys(action))
			{
				if (!TryGetKeyCode(key, out code))
				{
					continue;
				}

				if (UnityEngine.Input.GetKey(code))
				{
					return false;
				}

				up |= UnityEngine.Input.GetKeyUp(code);
			}

			return up;
		}

		// -1..1: +1 while a key of the positive action is held, -1 for the negative one (each falling back to the
		// movement action given)
		private static float Axis(string positive, string negative, string positiveFallback, string negativeFallback)
		{
			float value = 0.0f;

			// Opposite keys cancel: D and A held together give 0.
			if (AnyHeld(GetBoundKeys(positive, positiveFallback)))
			{
				value += 1.0f;
			}

			if (AnyHeld(GetBoundKeys(negative, negativeFallback)))
			{
				value -= 1.0f;
			}

			return value;
		}

		private static float Axis(string positive, string negative)
		{
			return Axis(positive, negative, positive, negative);
		}

		private static bool AnyHeld(string[] keys)
		{
			KeyCode code;
			foreach (string key in keys)
			{
				if (TryGetKeyCode(key, out code) && UnityEngine.Input.GetKey(code))
				{
					return true;
				}
			}

			return false;
		}

		private static float wheel
		{
			// Positive when scrolling up. A scroll counts as camera up or down for that frame
			// only.
			get { return UnityEngine.Input.GetAxis("Mouse ScrollWheel"); }
		}
		#endregion

		#region Input
		public static ControlType type
		{
			get { return s_type; }
			set { s_type = value; }
		}

		public static bool isJoystick
		{
			get { return s_type == ControlType.Joystick; }
		}

		// Movement
		public static float moveRight { get { return Axis("move_right", "move_left"); } }
		/// <summary>
		/// Positive is back: W gives -1 and S gives +1.
		/// </summary>
		public static float moveForward { get { return Axis("move_back", "move_forward"); } }

		public static bool crouch { get { return Pressed("crouch"); } }
		public static bool run { get { return Held("run"); } }
		public static bool runToggle { get { return Pressed("run_toggle"); } }
		public static bool hearing { get { return Held("hearing"); } }

		// Aim (joystick)
		public static float aimRight { get { return Axis("aim_right", "aim_left"); } }
		/// <summary>
		/// Positive is back, as with moveForward: Keypad8 gives -1.
		/// </summary>
		public static float aimForward { get { return Axis("aim_back", "aim_forward"); } }

		// Use
		public static bool action { get { return Held("action"); } }
		public static bool actionDown { get { return Pressed("action"); } }
		public static bool actionUp { get { return Released("action"); } }

		// Weapons and items
		public static bool fire1 { get { return Pressed("fire1"); } }
		public static bool fire1Auto { get { return Held("fire1"); } }
		public static bool fire1End { get { return Released("fire1"); } }
		public static bool reload { get { return Pressed("reload"); } }

		public static bool unarmed { get { return Pressed("unarmed"); } }
		public static bool weapon1 { get { return Pressed("weapon1"); } }
		public static bool weapon2 { get { return Pressed("weapon2"); } }
		public static bool item1 { get { return Pressed("item1"); } }
		public static bool item2 { get { return Pressed("item2"); } }
		public static bool useItem { get { return Pressed("use_item"); } }
		/// <summary>
		/// use_item_confirm and fire1 share Mouse0 by default, so one click sets both.
		/// </summary>
		public static bool useItemConfirm { get { return Pressed("use_item_confirm"); } }

		public static bool flashlight { get { return Held("flashlight"); } }
		public static bool flashlightDown { get { return Pressed("flashlight"); } }
		public static bool flashlightUp { get { return Released("flashlight"); } }

		// Vehicle
		public static float vehicleRight { get { return Axis("vehicle_right", "vehicle_left", "move_right", "move_left"); } }
		/// <summary>
		/// Each direction falls back to its movement action when the vehicle action has no keys.
		/// </summary>
		public static float vehicleForward { get { return Axis("vehicle_back", "vehicle_forward", "move_back", "move_forward"); } }
		public static bool vehicleEngine { get { return Pressed("vehicle_engine_toggle"); } }

		// Camera: "camera" held turns it (mouse X), "camera_movement" held looks ahead
		public static bool camera { get { return Held("camera"); } }
		public static bool cameraMovement { get { return Held("camera_movement"); } }
		public static bool cameraUp { get { return Pressed("camera_up") || wheel > 0.0f; } }
		public static bool cameraDown { get { return Pressed("camera_down") || wheel < 0.0f; } }

		public static float cameraRotation
		{
			get
			{
				// Turns only while the camera key is held; otherwise 0.
				return camera ? UnityEngine.Input.GetAxis("Mouse X") : 0.0f;
			}
		}

		// User interface
		public static bool uiLuch { get { return Pressed("ui_luch"); } }
		public static bool uiOpenMenu { get { return Pressed("ui_open_menu"); } }
		#endregion
	}
}
