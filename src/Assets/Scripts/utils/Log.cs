/*
 * Each message is tagged with its level and CoreManager.frame, then sent to the Unity console at
 * the matching severity.
 */
using UnityEngine;

namespace alrato
{
	public static class Log
	{
		public static void Info(string text)
		{
			Debug.Log("INFO [" + CoreManager.frame + "]: " + text);
		}

		public static void Warning(string text)
		{
			Debug.LogWarning("WARNING [" + CoreManager.frame + "]: " + text);
		}

		public static void Error(string text)
		{
			Debug.LogError("ERROR [" + CoreManager.frame + "]: " + text);
		}
	}
}
