// Stand-in for UnityEngine.Debug, LogType and UnityException: each log call writes one line to Debug.output (Console.Out
// unless the host or a test sets another, or turns Debug.echo off) and raises Debug.onLog, so tests can read what the game logged.
using System;
using System.IO;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
		public UnityException(string message, Exception inner) : base(message, inner) { }
	}

	public static class Debug
	{
		// Called for every message, with the text and its kind.
		public static event Action<string, LogType> onLog;

		// Where the lines go (null: the current Console.Out); echo = false writes nothing (onLog is still raised).
		public static TextWriter output;
		public static bool echo = true;

		private static readonly object s_lock = new object();

		private static void Write(LogType type, string message, Object context)
		{
			message = message ?? "Null";
			lock (s_lock)
			{
				TextWriter w = output ?? Console.Out;
				if (echo)
				{
					string prefix = type == LogType.Log ? "" : type.ToString() + ": ";
					w.WriteLine(prefix + message.Replace("\r\n", "\n").Replace('\n', ' ').TrimEnd());
					w.Flush();
				}
			}
			Action<string, LogType> hook = onLog;
			if (hook != null) hook(message, type);
		}

		private static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Log(object message) { Write(LogType.Log, Text(message), null); }
		public static void Log(object message, Object context) { Write(LogType.Log, Text(message), context); }
		public static void LogWarning(object message) { Write(LogType.Warning, Text(message), null); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, Text(message), context); }
		public static void LogError(object message) { Write(LogType.Error, Text(message), null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, Text(message), context); }

		public static void LogException(Exception exception) { LogException(exception, null); }

		// One line: the exception's type and message, and where it was thrown.
		public static void LogException(Exception exception, Object context)
		{
			if (exception == null) { Write(LogType.Exception, "Null exception", context); return; }
			string text = exception.GetType().Name + ": " + exception.Message;
			string trace = exception.StackTrace;
			if (!string.IsNullOrEmpty(trace))
			{
				string first = trace.Split('\n')[0].Trim();
				text += " (" + first + ")";
			}
			Write(LogType.Exception, text, context);
		}

		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Text(message), null); }
		public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, Text(message), context); }

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
		public static void Break() { }
	}
}
