// Engine stand-in: input as the driver sets it (axes, mouse, touches, tilt); no pads are attached by name.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public sealed class Input
	{
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition = new Vector3(-1, -1, 0);
		public static Vector3 acceleration;
		public static Touch[] touches = new Touch[0];
		internal static Vector2? click, pendingClick;
		internal static string typed = "", pendingTyped = "";

		/// <summary>
		/// An axis that was never set gives 0, whereas Unity throws an ArgumentException for an
		/// axis name that is not set up.
		/// </summary>
		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0; }
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
		public static string[] GetJoystickNames() { return new string[0]; }
		public static Touch GetTouch(int index) { return touches[index]; }
		internal static void BeginFrame()
		{
			click = pendingClick; pendingClick = null;
			typed = pendingTyped; pendingTyped = "";
		}
		internal static void Reset()
		{
			axes.Clear(); mousePosition = new Vector3(-1, -1, 0); acceleration = Vector3.zero; touches = new Touch[0];
			click = pendingClick = null; typed = pendingTyped = "";
		}
	}
}
