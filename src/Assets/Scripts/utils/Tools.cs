/*
 * Static helpers for the game: mutual links, signal wiring, reading optional values, object names,
 * creation and destruction, paths under the persistent data folder, and time and value arithmetic.
 * Linking and unlinking always act on both objects. The file helpers pass their paths through to
 * System.IO unchanged.
 */
using System.Collections;
using System.IO;

using UnityEngine;

namespace alrato
{
	/// <summary>
	/// The game's helpers: links and signals, names, files and time arithmetic.
	/// </summary>
	public static partial class Tools
	{
		// Links and signals
		public static void CreateLink(ILinkable a, ILinkable b)
		{
			// If either side is null, nothing is done, so this never makes a one-sided link.
			if (a == null || b == null)
				return;

			// Each side is told about the other, so both hold the link.
			a.CreateLink(b);
			b.CreateLink(a);
		}

		public static void DestroyLink(ILinkable a, ILinkable b)
		{
			if (a == null || b == null)
				return;

			a.DestroyLink(b);
			b.DestroyLink(a);
		}

		public static void ConnectSignal(CoreObject sender, int id, CoreObject receiver, SignalDelegate handler)
		{
			sender.ConnectSignal(id, receiver, handler);
		}

		public static void DisconnectSignal(CoreObject sender, int id, CoreObject receiver)
		{
			sender.DisconnectSignal(id, receiver);
		}

		public static T GetOptionalAs<T>(int index, Value[] optional) where T : class
		{
			// A null array or an out-of-range index gives null, as does an element whose object is
			// not a T.
			if (optional == null || index < 0 || index >= optional.Length)
				return null;

			return optional[index].ToObject() as T;
		}

		// Objects
		public static string GetFullName(Transform transform)
		{
			if (transform == null)
				return string.Empty;

			string name = transform.name;
			// Prepends parent names up to the root: "Gun" under "Player" under "World" gives
			// "World/Player/Gun".
			for (Transform parent = transform.parent; parent != null; parent = parent.parent)
				name = parent.name + "/" + name;

			return name;
		}

		public static void Destroy(Object obj)
		{
			if (obj != null)
				Object.Destroy(obj);
		}

		public static GameObject Instantiate(GameObject prefab, string name)
		{
			GameObject obj = Object.Instantiate(prefab) as GameObject;
			// With an empty name, the clone keeps the name Unity gives it.
			if (!string.IsNullOrEmpty(name))
				obj.name = name;
			return obj;
		}

		// Files
		public static string SettingsFile()
		{
			return Application.persistentDataPath + "/settings.json";
		}

		public static string GetProfilePath(string uid)
		{
			return Application.persistentDataPath + "/profiles/" + uid + "/";
		}

		public static bool FileIsExists(string path)
		{
			return File.Exists(path);
		}

		public static bool DirIsExists(string path)
		{
			return Directory.Exists(path);
		}

		public static void MkDir(string path)
		{
			Directory.CreateDirectory(path);
		}

		public static void DirRemove(string path)
		{
			// The delete is recursive, so the folder's contents go too; a missing folder is
			// skipped.
			if (Directory.Exists(path))
				Directory.Delete(path, true);
		}

		// Time and values
		public static IEnumerator WaitForRealSeconds(float time)
		{
			return Coroutine.WaitForRealSeconds(time);
		}

		public static float HoursToSeconds(float hours)
		{
			return hours * Consts.C_SECONDS_IN_HOUR;
		}

		public static float DeltaValue01(float totalTime, float deltaTime)
		{
			// A total time of zero or less gives 1, so the whole amount lands at once;
			// DeltaValue(10, 2, 0.5) gives 10 × 0.25 = 2.5.
			return totalTime > 0.0f ? deltaTime / totalTime : 1.0f;
		}

		public static float DeltaValue(float amount, float totalTime, float deltaTime)
		{
			return amount * DeltaValue01(totalTime, deltaTime);
		}

		public static bool EqualFloat(float a, float b)
		{
			return Mathf.Abs(a - b) < Consts.C_EPSILON;
		}

		// Signed angle in degrees from a to b around the axis.
		public static float AngleAroundAxis(Vector3 a, Vector3 b, Vector3 axis)
		{
			Vector3 pa = Vector3.ProjectOnPlane(a, axis);
			Vector3 pb = Vector3.ProjectOnPlane(b, axis);
			float angle = Vector3.Angle(pa, pb);
			// The cross product's side of the axis gives the sign: a = +x, b = +z, axis = +y gives
			// cross (0,-1,0), so -90.
			return Vector3.Dot(axis, Vector3.Cross(pa, pb)) < 0.0f ? -angle : angle;
		}

		public static bool ValueIn(float value, Vector2 range)
		{
			// Both ends are inclusive; if x > y, no value is in range.
			return value >= range.x && value <= range.y;
		}
	}
}
