// Stand-in for the game engine's value types and platform services (math, time, random, logging,
// PlayerPrefs, Application, SystemInfo, Input, Screen, Camera, GUI, Handheld). Settings come from
// environment variables: STUB_DATA_DIR (PlayerPrefs and persistentDataPath), STUB_VERSION,
// STUB_DEVICE_ID.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Holds the value types and the fixed-value platform services. PlayerPrefs loads its JSON file
	/// lazily and reloads it whenever persistentDataPath changes. Debug writes each message to the
	/// console and also raises Application.logMessageReceived.
	/// </summary>
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y) : this(x, y, 0) { }
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b) : this(r, g, b, 1) { }
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color red { get { return new Color(1, 0, 0); } }
		public static Color green { get { return new Color(0, 1, 0); } }
		public static Color blue { get { return new Color(0, 0, 1); } }
		public static bool operator ==(Color a, Color b) { return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a; }
		public static bool operator !=(Color a, Color b) { return !(a == b); }
		public override bool Equals(object o) { return o is Color c && c == this; }
		public override int GetHashCode() { return (r, g, b, a).GetHashCode(); }
		public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
	}

	public struct Color32
	{
		public byte r, g, b, a;
	}

	public static class Mathf
	{
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static int Min(int a, int b) { return Math.Min(a, b); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Round(float f) { return (float)Math.Round(f); }
	}

	public static class Random
	{
		private static System.Random generator = new System.Random();

		public static void InitState(int seed) { generator = new System.Random(seed); }
		public static float value { get { return (float)generator.NextDouble(); } }
		public static int Range(int min, int max) { return max > min ? generator.Next(min, max) : min; }
		/// <summary>
		/// The upper bound is excluded, where Unity's float Range includes max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
	}

	public static class Time
	{
		/// <summary>
		/// Always 0.02, where Unity reports the last frame's real duration.
		/// </summary>
		public static float deltaTime { get { return 0.02f; } }
		public static float time { get { return (float)Engine.time; } }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static void Log(object message) { Write(message + string.Empty, string.Empty, LogType.Log); }
		public static void LogWarning(object message) { Write(message + string.Empty, string.Empty, LogType.Warning); }
		public static void LogError(object message) { Write(message + string.Empty, string.Empty, LogType.Error); }
		public static void LogException(Exception e) { Write(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception); }

		private static void Write(string condition, string stackTrace, LogType type)
		{
			Console.WriteLine("[" + type + "] " + condition);
			Application.Report(condition, stackTrace, type);
		}
	}

	public enum RuntimePlatform { OSXPlayer, IPhonePlayer, Android, LinuxPlayer }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { English }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		internal static void Report(string condition, string stackTrace, LogType type)
		{
			logMessageReceived?.Invoke(condition, stackTrace, type);
		}

		public static string version { get { return Environment.GetEnvironmentVariable("STUB_VERSION") ?? "1.0.0"; } }
		/// <summary>
		/// Always Android, unlike Unity, which reports the running platform.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// <summary>
		/// Always reachable over the local network, whatever the real connection.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static string identifier { get { return "com.studio.game"; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static int targetFrameRate { get; set; } = -1;

		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("STUB_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-stub");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }

		public static void Quit()
		{
			Console.WriteLine("[Quit]");
			Host.quitRequested = true;
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return Environment.GetEnvironmentVariable("STUB_DEVICE_ID") ?? "device-1"; } }
		public static string deviceModel { get { return "Stand-in device"; } }
	}

	/// <summary>Written to a file under persistentDataPath on Save, so that saves and settings survive a restart.</summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, JsonElement> values;
		private static string loadedFrom;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		private static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(loadedFrom)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedFrom))
						: new Dictionary<string, JsonElement>();
				}
				return values;
			}
		}

		private static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }

		public static int GetInt(string key)
		{
			return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int i) ? i : 0;
		}

		public static float GetFloat(string key)
		{
			return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : 0;
		}

		public static string GetString(string key)
		{
			return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : string.Empty;
		}

		public static void DeleteKey(string key) { Values.Remove(key); }

		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
	}

	public enum KeyCode { Escape, Space, Return }

	public static class Input
	{
		internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1080 by 1920, where Unity reports the real screen.
		/// </summary>
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// One Camera on no GameObject and never null, where Unity looks for an enabled camera
		/// tagged MainCamera and returns null if there is none.
		/// </summary>
		public static Camera main { get; } = new Camera();
		public float aspect { get { return Screen.width / (float)Screen.height; } }
	}

	public static class Handheld
	{
		public static void Vibrate() { Console.WriteLine("[Vibrate]"); }
	}

	public enum TextAnchor { UpperLeft, UpperCenter }

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		private static string shown;

		/// <summary>Prints the label when its text changes (a frame draws it again each time).</summary>
		public static void Label(Rect position, string text, GUIStyle style)
		{
			if (text != shown)
				Console.WriteLine("[GUI] " + text);
			shown = text;
		}
	}
}
