// Engine stand-in: time, application and scene loading, resources, saves, screen, quality and debug output.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class Time
	{
		public const float FrameSeconds = 1f / 60f;
		static float scaledTime, unscaledTime;
		internal static float fixedTime;
		internal static bool inFixedStep;
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;
		public static float time { get { return inFixedStep ? fixedTime : scaledTime; } }
		/// <summary>
		/// Outside the fixed step this is always one sixtieth of a second times timeScale, whereas
		/// Unity measures the real length of the last frame.
		/// </summary>
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : FrameSeconds * timeScale; } }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		internal static void BeginFrame() { unscaledTime += FrameSeconds; scaledTime += FrameSeconds * timeScale; }
		internal static void Reset() { scaledTime = unscaledTime = fixedTime = 0; timeScale = 1; inFixedStep = false; }
	}

	public sealed class Application
	{
		internal static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static int pending = -1;
		public static int loadedLevel = -1;
		public static string loadedLevelName = "";
		public static bool isPlaying { get { return true; } }
		internal static bool quit;
		public static void Quit() { quit = true; }
		public static void LoadLevel(int index)
		{
			if (index < 0 || index >= scenes.Count) { Debug.LogError("Level " + index + " couldn't be loaded"); return; }
			pending = index;
		}
		public static void LoadLevel(string name)
		{
			int index = scenes.FindIndex(s => s.Key == name);
			if (index < 0) Debug.LogError("Level '" + name + "' couldn't be loaded");
			else pending = index;
		}
		internal static void FinishLoad()
		{
			if (pending < 0) return;
			int index = pending;
			pending = -1;
			World.Unload();
			loadedLevel = index;
			loadedLevelName = scenes[index].Key;
			World.BuildScene(scenes[index].Value);
		}
		internal static void Reset() { scenes.Clear(); pending = -1; loadedLevel = -1; loadedLevelName = ""; quit = false; }
	}

	public sealed class Resources
	{
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();
		public static Object Load(string path, Type type)
		{
			Object asset;
			if (assets.TryGetValue(path, out asset)) return type.IsInstanceOfType(asset) ? asset : null;
			Object placeholder = null;
			// A path with no asset yields a new placeholder texture, clip or material that is then
			// stored under that path, whereas Unity's Resources.Load returns null for a path it
			// cannot find.
			if (type == typeof(Texture2D) || type == typeof(Texture)) placeholder = new Texture2D(64, 64);
			else if (type == typeof(AudioClip)) placeholder = new AudioClip();
			else if (type == typeof(Material)) placeholder = new Material((Shader)null);
			if (placeholder != null) { placeholder.name = path; assets[path] = placeholder; }
			return placeholder;
		}
		public static Object Load(string path) { return Load(path, assets.ContainsKey(path) ? typeof(Object) : typeof(Texture2D)); }
	}

	public sealed class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string file;

		static Dictionary<string, string> Values()
		{
			string wanted = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt";
			if (values != null && file == wanted) return values;
			file = wanted;
			values = new Dictionary<string, string>();
			if (File.Exists(file))
				foreach (string line in File.ReadAllLines(file))
				{
					int tab = line.IndexOf('\t');
					if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
				}
			return values;
		}

		static void Set(string key, string value)
		{
			Values()[key] = value;
			var lines = new List<string>();
			foreach (var pair in values) lines.Add(Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(pair.Value));
			// Every set rewrites the whole file at once, whereas Unity keeps changes in memory
			// until PlayerPrefs.Save or a normal quit.
			File.WriteAllLines(file, lines);
		}

		static string Get(string key) { string v; return Values().TryGetValue(key, out v) ? v : null; }
		public static void SetString(string key, string value) { Set(key, value); }
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key) ?? defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int v; return int.TryParse(Get(key), out v) ? v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0); }
		public static float GetFloat(string key, float defaultValue)
		{
			float v;
			return float.TryParse(Get(key), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}
		internal static void Reset() { values = null; }
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
		public override string ToString() { return width + " x " + height; }
	}

	public sealed class Screen
	{
		public static int width = 1280, height = 720;
		public static bool fullScreen;
		public static bool lockCursor;
		public static Resolution[] resolutions = {
			new Resolution { width = 800, height = 600, refreshRate = 60 },
			new Resolution { width = 1280, height = 720, refreshRate = 60 },
			new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public sealed class QualitySettings
	{
		internal static int level = 3;
		public static string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = index; }
	}

	public sealed class Debug
	{
		public static List<string> lines = new List<string>();
		public static Action<string> output = Console.WriteLine;
		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { Write("Error: " + message); }
		public static void LogException(Exception e) { Write("Exception: " + e); }
		static void Write(string line) { lines.Add(line); if (output != null) output(line); }
		/// <summary>
		/// Only adds a line to the frame's screen list, whereas Unity draws debug rays and lines in
		/// the editor's scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { GUI.Record("Ray " + start + " " + dir); }
		public static void DrawRay(Vector3 start, Vector3 dir) { DrawRay(start, dir, Color.white); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { GUI.Record("Line " + start + " " + end); }
		public static void DrawLine(Vector3 start, Vector3 end) { DrawLine(start, end, Color.white); }
	}

	public sealed class Gizmos
	{
		public static Color color;
		public static void DrawSphere(Vector3 center, float radius) { GUI.Record("Sphere " + center + " r" + radius); }
	}
}
