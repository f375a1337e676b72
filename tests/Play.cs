using System;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the start program does, with a save file of the test's own. Tests start at the
// menu (scene 1) unless they test the intro, whose lobby racers reseed Random from the clock.
static class Play
{
	public static void Start(int level = 1, params (string key, string value)[] saved)
	{
		string prefs = Path.Combine(Path.GetTempPath(), "kart-prefs-" + Guid.NewGuid().ToString("N") + ".txt");
		File.WriteAllLines(prefs, saved.Select(p => Uri.EscapeDataString(p.key) + "\t" + Uri.EscapeDataString(p.value)));
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs);
		Debug.output = null;
		Driver.Reset();
		Scenes.Register();
		ToolScenes.Register();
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

	// Full throttle, steering at the next position point as a player holding the road would.
	public static bool Drive(Transform kart, Func<bool> done, float seconds)
	{
		var pf = Get<Position_Finding>(kart);
		var td = Find<TrackData>("Track Manager");
		Driver.SetAxis("Key_Throttle", 1);
		return RunUntil(() =>
		{
			Vector3 to = td.PositionPoints[(pf.currentPos + 1) % td.PositionPoints.Length].rep.position - kart.position;
			Driver.SetAxis("Key_Horizontal", Mathf.Clamp(Vector3.Angle(kart.forward, to) * Mathf.Sign(Vector3.Cross(kart.forward, to).y) / 20, -1, 1));
			return done();
		}, seconds);
	}

	public static T Get<T>(Component c) where T : Component { return (T)c.GetComponent(typeof(T)); }
	public static T Get<T>(GameObject go) where T : Component { return (T)go.GetComponent(typeof(T)); }

	public static T Find<T>(string name) where T : Component
	{
		GameObject go = GameObject.Find(name);
		return go == null ? null : (T)go.GetComponent(typeof(T));
	}
}

// Menu moves as a player makes them, controller "Key_" joined first.
static class Menus
{
	public static void Join()
	{
		Play.RunUntil(() => Application.loadedLevelName == "Main MenuV2", 12);
		Driver.RunSeconds(1.5f);
		Play.Press("Key_Submit");
	}

	public static void Down(int times = 1)
	{
		for (int i = 0; i < times; i++)
		{
			Driver.SetAxis("Key_Vertical", -1);
			Driver.RunFrames(3);
			Driver.SetAxis("Key_Vertical", 0);
			Driver.RunFrames(3);
		}
	}

	// From the start screen to the character select of a local race: 0 Grand Prix, 1 custom, 2 time trial.
	public static void Local(int mode, int difficulty = 0)
	{
		Join();
		Driver.RunSeconds(1);
		Play.Press("Key_Submit");
		Driver.RunSeconds(2.5f);
		Play.Press("Key_Submit");
		Driver.RunSeconds(2.5f);
		Down(mode);
		Play.Press("Key_Submit");
		Driver.RunSeconds(2.5f);
		if (mode == 2) return;
		Down(difficulty);
		Play.Press("Key_Submit");
		Driver.RunSeconds(2.5f);
	}

	// A time trial on the first track, run up to the race clock.
	public static Race_Master TimeTrial()
	{
		Local(2);
		PickDefaults();
		Play.Press("Key_Vertical");
		Play.Press("Key_Submit");
		Play.RunUntil(() => Play.Shows("Lap 1/3"), 30);
		return Play.Find<Race_Master>("GameData");
	}

	// Keeps the first character, hat, kart and wheel for every joined player.
	public static void PickDefaults()
	{
		for (int i = 0; i < 4; i++) { Play.Press("Key_Submit"); Driver.RunSeconds(1); }
	}
}
