// Engine stand-in: the immediate-mode GUI. Nothing is drawn; each call is recorded in the frame's
// screen list, buttons answer the driver's click and text fields take what the driver typed.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public class Font : Object { public int fontSize = 16; }

	public class GUIStyleState { public Color textColor = Color.white; public Texture2D background; }

	public class GUIStyle
	{
		public string name = "";
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			name = other.name; fontSize = other.fontSize;
			normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
		}
	}

	public class GUISkin : Object
	{
		public Font font = new Font();
		public GUIStyle label = new GUIStyle { name = "label" };
		public GUIStyle[] customStyles = new GUIStyle[0];
		public GUIStyle GetStyle(string styleName)
		{
			if (styleName == "label" || styleName == "Label") return label;
			foreach (GUIStyle s in customStyles) if (s.name == styleName) return s;
			Debug.Log("Unable to find style '" + styleName + "' in skin '" + name + "'");
			return new GUIStyle { name = styleName };
		}
	}

	public class GUI
	{
		public static GUISkin skin;
		public static Color color = Color.white;
		public static int depth;
		internal static List<string> frame = new List<string>(), lastFrame = new List<string>();
		static Stack<Vector2> groups = new Stack<Vector2>();
		static Vector2 offset;
		static float rotation;

		static readonly GUISkin defaultSkin = new GUISkin();
		internal static void BeginFrame() { frame = new List<string>(); }
		// Each script's OnGUI starts from the default state, as in the engine.
		internal static void ResetState() { skin = defaultSkin; groups.Clear(); offset = Vector2.zero; rotation = 0; color = Color.white; }
		internal static void EndFrame() { lastFrame = frame; }
		internal static void Record(string line) { frame.Add(line); }

		static Rect Place(Rect r) { return new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height); }
		static void Draw(string kind, Rect r, string what) { Draw(kind, r, what, null); }
		static void Draw(string kind, Rect r, string what, GUIStyle style)
		{
			float a = Mathf.Clamp01(color.a * (style == null ? 1 : style.normal.textColor.a));
			string alpha = a < 0.999f ? " alpha=" + a.ToString("0.00") : "";
			string turn = rotation != 0 ? " rot=" + rotation.ToString("0") : "";
			Record(kind + " " + Place(r) + " " + what + alpha + turn);
		}
		static string Name(Texture t) { return t == null ? "(none)" : "[" + t.name + "]"; }
		static bool Clicked(Rect r) { return Input.click.HasValue && Place(r).Contains(Input.click.Value); }

		public static void DrawTexture(Rect position, Texture image) { Draw("Texture", position, Name(image)); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { DrawTexture(position, image); }
		public static void Label(Rect position, string text) { Draw("Label", position, "\"" + text + "\""); }
		public static void Label(Rect position, string text, GUIStyle style) { Draw("Label", position, "\"" + text + "\"", style); }
		public static void Label(Rect position, Texture image) { Draw("Label", position, Name(image)); }
		public static void Box(Rect position, string text) { Draw("Box", position, "\"" + text + "\""); }
		public static void Box(Rect position, Texture image) { Draw("Box", position, Name(image)); }
		public static bool Button(Rect position, string text) { Draw("Button", position, "\"" + text + "\""); return Clicked(position); }
		/// <summary>
		/// The style is ignored, so a styled button records the same line as a plain one, whereas
		/// Unity draws it with that style.
		/// </summary>
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, text); }
		public static string TextField(Rect position, string text)
		{
			text = (text ?? "") + Input.typed;
			Draw("TextField", position, "\"" + text + "\"");
			return text;
		}
		public static void BeginGroup(Rect position) { groups.Push(offset); offset = new Vector2(offset.x + position.x, offset.y + position.y); }
		public static void EndGroup() { offset = groups.Count > 0 ? groups.Pop() : Vector2.zero; }
		internal static void Rotate(float angle) { rotation += angle; }
	}

	public class GUILayout
	{
		static Rect area;
		static float line;
		public static void BeginArea(Rect screenRect) { area = screenRect; line = 0; }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical) { return scrollPosition; }
		public static void EndScrollView() { }
		/// <summary>
		/// Each label takes a fixed 20-pixel row of the area, whereas Unity's layout sizes it from
		/// the text and the style.
		/// </summary>
		public static void Label(string text)
		{
			GUI.Label(new Rect(area.x, area.y + line, area.width, 20), text);
			line += 20;
		}
	}

	public class GUIUtility
	{
		/// <summary>
		/// Only the angle is kept and the pivot is ignored, whereas Unity rotates the GUI matrix
		/// about that pivot point.
		/// </summary>
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { GUI.Rotate(angle); }
	}
}
