// Engine stand-in extra: the driver through which the start program and the tests run the game on
// the stand-in (reset, scenes and assets, frames, input, and what the frame drew).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Driver
	{
		public static void Reset()
		{
			World.Reset(); Time.Reset(); Input.Reset(); Application.Reset(); PlayerPrefs.Reset(); Physics.Reset(); Network.Reset();
			Resources.assets.Clear();
			Debug.lines.Clear();
			Random.seed = 0;
			GUI.ResetState();
			GUI.frame = new List<string>(); GUI.lastFrame = new List<string>();
			Screen.width = 1280; Screen.height = 720; Screen.fullScreen = false; QualitySettings.level = 3;
		}

		public static void AddScene(string name, Action build) { Application.scenes.Add(new KeyValuePair<string, Action>(name, build)); }
		public static void AddAsset(string path, Object asset) { asset.name = path.Substring(path.LastIndexOf('/') + 1); Resources.assets[path] = asset; }

		// Builds an object that stays out of the world, as a prefab does: it gets no messages until instantiated.
		public static GameObject Prefab(Func<GameObject> build)
		{
			World.prefabDepth++;
			try { return build(); }
			finally { World.prefabDepth--; }
		}

		public static void LoadLevel(int index) { Application.LoadLevel(index); Application.FinishLoad(); }
		public static bool Quit { get { return Application.quit; } }
		public static int Frame { get { return World.frame; } }

		public static void RunFrames(int frames)
		{
			for (int i = 0; i < frames && !Application.quit; i++) World.Step();
		}
		public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / Time.FrameSeconds - 1e-4)); }

		public static void SetAxis(string name, float value) { Input.axes[name] = value; }
		public static void MoveMouse(float x, float y) { Input.mousePosition = new Vector3(x, Screen.height - y, 0); }
		public static void Click(float x, float y) { MoveMouse(x, y); Input.pendingClick = new Vector2(x, y); }
		public static void Type(string text) { Input.pendingTyped += text; }
		public static void SetTilt(Vector3 acceleration) { Input.acceleration = acceleration; }
		public static void SetTouches(params Vector2[] positions)
		{
			Input.touches = new Touch[positions.Length];
			for (int i = 0; i < positions.Length; i++)
				Input.touches[i] = new Touch { fingerId = i, position = new Vector2(positions[i].x, Screen.height - positions[i].y) };
		}

		public static List<string> ScreenList() { return GUI.lastFrame; }
		public static List<string> Log() { return Debug.lines; }
	}
}
