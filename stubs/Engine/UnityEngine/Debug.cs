// Stand-in for Unity's Debug and logger: messages go to the console and to Application.logMessageReceived / Debug.Logged.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public interface ILogger
	{
		/// <summary>
		/// Unity's ILogger also has filterLogType and logHandler; this one can only switch logging
		/// on or off.
		/// </summary>
		bool logEnabled { get; set; }
		void Log(LogType logType, object message);
	}

	public class Logger : ILogger
	{
		public bool logEnabled { get; set; } = true;
		public void Log(LogType logType, object message)
		{
			if (!logEnabled) return;
			string text = message == null ? "Null" : message is Exception e ? e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace : message.ToString();
			// An ordinary message passes an empty stack trace to Application.logMessageReceived,
			// where Unity by default passes the calling script's trace.
			string trace = message is Exception ex ? ex.StackTrace ?? "" : "";
			Console.Out.WriteLine(logType == LogType.Log || logType == LogType.Exception ? text : logType + ": " + text);
			Debug.Raise(logType, text, trace);
		}
	}

	public static class Debug
	{
		public static ILogger unityLogger { get; } = new Logger();
		/// <summary>Host hook (not in Unity): every message that passes the logger.</summary>
		public static event Action<LogType, string> Logged;
		/// <summary>Host hook (not in Unity): when set to a list, messages are also collected there.</summary>
		public static List<(LogType type, string message)> Messages;
		internal static void Raise(LogType type, string text, string trace)
		{
			Messages?.Add((type, text));
			Logged?.Invoke(type, text);
			Application.RaiseLog(text, trace, type);
		}

		public static void Log(object message) => unityLogger.Log(LogType.Log, message);
		public static void Log(object message, Object context) => Log(message);
		public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
		public static void LogWarning(object message) => unityLogger.Log(LogType.Warning, message);
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => unityLogger.Log(LogType.Error, message);
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception exception) => unityLogger.Log(LogType.Exception, exception);
		public static void Assert(bool condition) { if (!condition) unityLogger.Log(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) unityLogger.Log(LogType.Assert, message); }
		public static void Break() { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}
}
