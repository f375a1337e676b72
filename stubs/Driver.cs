// Engine stand-in extra: the driver through which the start program and the tests run the game on
// the stand-in (reset, scenes and assets, frames, input, what the frame drew and what objects hold).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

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

		// Each object of that name: its pose, then each component with the state it keeps.
		public static List<string> Show(string name)
		{
			var lines = new List<string>();
			foreach (GameObject go in World.Objects())
			{
				if (go.name != name) continue;
				Transform t = go.transform;
				lines.Add(name + " at " + Text(t.position) + " rotation " + Text(t.eulerAngles) + " scale " + Text(t.localScale));
				foreach (Component c in go.components)
					if (!(c is Transform) && !c.destroyed) lines.Add("  " + c.GetType().Name + ": " + string.Join(", ", State(c)));
			}
			return lines;
		}

		static IEnumerable<string> State(Component c)
		{
			var flags = BindingFlags.Public | BindingFlags.Instance;
			var state = new List<string>();
			if (c is Behaviour) state.Add("enabled=" + ((Behaviour)c).enabled);
			// The members that the script or engine part declares itself, not those every component has.
			for (Type t = c.GetType(); t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(flags | BindingFlags.DeclaredOnly)) state.Add(f.Name + "=" + Text(f.GetValue(c)));
				foreach (PropertyInfo p in t.GetProperties(flags | BindingFlags.DeclaredOnly))
					if (p.CanRead && p.GetIndexParameters().Length == 0 && p.Name != "material") state.Add(p.Name + "=" + Text(p.GetValue(c)));
			}
			if (c is Renderer)
			{
				Material m = ((Renderer)c).material;
				state.Add("material colour=" + m.color + " texture=" + Text(m.mainTexture));
				foreach (var p in m.properties) state.Add(p.Key + "=" + Text(p.Value));
			}
			if (c is Animator) foreach (var p in ((Animator)c).parameters) state.Add(p.Key + "=" + Text(p.Value));
			return state;
		}

		static string Text(object v)
		{
			if (v == null || v is Object && (Object)v == null) return "null";
			if (v is Object) return ((Object)v).name;
			if (v is string) return "\"" + v + "\"";
			var inv = System.Globalization.CultureInfo.InvariantCulture;
			if (v is Vector2) return string.Format(inv, "({0:0.###}, {1:0.###})", ((Vector2)v).x, ((Vector2)v).y);
			if (v is Vector3) return string.Format(inv, "({0:0.###}, {1:0.###}, {2:0.###})", ((Vector3)v).x, ((Vector3)v).y, ((Vector3)v).z);
			if (v is IFormattable) return ((IFormattable)v).ToString(null, inv);
			if (v is IEnumerable)
			{
				var items = new List<string>();
				foreach (object item in (IEnumerable)v) items.Add(Text(item));
				return "[" + string.Join(" ", items) + "]";
			}
			return v.ToString();
		}
	}
}
