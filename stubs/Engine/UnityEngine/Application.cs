// Stand-in for Unity's Application: a playing, non-editor player; persistentDataPath comes from GAME_DATA_DIR.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		/// <summary>
		/// Both flags are fixed here, so code that branches on editor or edit mode always takes the
		/// player branch.
		/// </summary>
		public static bool isPlaying => true;
		public static bool isEditor => false;
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>Set by Quit (the player does not exit; the host decides).</summary>
		public static bool quitRequested { get; private set; }

		/// <summary>The folder named by GAME_DATA_DIR, else a folder under the temp dir; created when missing.</summary>
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "game-data");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		/// <summary>
		/// This is the folder the host program runs from, not a Unity data folder beside the
		/// player.
		/// </summary>
		public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

		/// <summary>
		/// The address is only logged; Unity would open it in the system browser.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			quitRequested = true;
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			logMessageReceived?.Invoke(condition, stackTrace, type);
		}
		internal static void Reset() { quitRequested = false; targetFrameRate = -1; }
	}

	public static class Screen
	{
		/// <summary>
		/// These can be set, and start at 1920 by 1080; Unity's width and height are read-only and
		/// report the real window.
		/// </summary>
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public sealed class SystemInfo
	{
		public static string deviceModel => "PC";
	}

	public sealed class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
	public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

	public sealed class Handheld
	{
		/// <summary>No movie player here: logs and reports that nothing was shown.</summary>
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie: " + path);
			return false;
		}
	}

	public static class ScreenCapture
	{
		/// <summary>
		/// Only logs the name; unlike Unity, no image file is written.
		/// </summary>
		public static void CaptureScreenshot(string filename) => Debug.Log("ScreenCapture.CaptureScreenshot: " + filename);
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
		public UnityException(string message, Exception innerException) : base(message, innerException) { }
	}
}
