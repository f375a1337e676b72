using System;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the start program does, with a save file of the test's own.
static class Play
{
	public static void Start(int level = 0, params (string key, string value)[] saved)
	{
		string prefs = Path.Combine(Path.GetTempPath(), "kart-prefs-" + Guid.NewGuid().ToString("N") + ".txt");
		File.WriteAllLines(prefs, saved.Select(p => Uri.EscapeDataString(p.key) + "\t" + Uri.EscapeDataString(p.value)));
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
		Debug.output = null;
		Driver.Reset();
		Scenes.Register();
		Driver.LoadLevel(level);
	}

	public static void Press(string axis, int frames = 3)
	{
		Driver.SetAxis(axis, 1);
		Driver.RunFrames(frames);
		Driver.SetAxis(axis, 0);
		Driver.RunFrames(2);
	}

	public static bool Shows(string text) { return Driver.ScreenList().Any(d => d.Contains(text)); }

	public static bool RunUntil(Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds; t += Time.FrameSeconds)
		{
			if (done()) return true;
			Driver.RunFrames(1);
		}
		return done();
	}

	public static T Find<T>(string name) where T : Component
	{
		GameObject go = GameObject.Find(name);
		return go == null ? null : (T)go.GetComponent(typeof(T));
	}
}
