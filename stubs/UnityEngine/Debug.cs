// Part of the engine stand-in (stands in for UnityEngine.Debug): log lines go to the console.
using System;
using System.Globalization;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		/// <summary>Raised for every line logged (type, text); the host or tests may listen.</summary>
		internal static event Action<LogType, string> Logged;

		/// <summary>
		/// Each line goes to standard output with a type prefix and no stack trace. Unity instead
		/// writes it to its console and log together with a stack trace.
		/// </summary>
		static void Write(LogType type, string text)
		{
			string prefix = type == LogType.Error ? "Error: " : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : type == LogType.Assert ? "Assertion failed: " : "";
			Console.Out.WriteLine(prefix + text);
			Console.Out.Flush();
			Action<LogType, string> h = Logged;
			if (h != null) h(type, text);
		}
		static string Str(object o) { return o == null ? "Null" : Convert.ToString(o, CultureInfo.InvariantCulture); }
		static string Fmt(string format, object[] args) { return string.Format(CultureInfo.InvariantCulture, format, args); }

		public static void Log(object message) { Write(LogType.Log, Str(message)); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, Fmt(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, Str(message)); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, Fmt(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, Str(message)); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, Fmt(format, args)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.ToString()); }
	}
}
