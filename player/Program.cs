// The start: the host's part. It registers the game's scenes (Scenes.cs), loads scene 0 and runs the
// player loop on the engine stand-in, reading an input script from the file named as the first
// argument, or from standard input. Commands, one a line ('#' starts a comment):
//   axis NAME VALUE    set an input axis        release NAME    set it back to 0
//   press NAME [N]     hold an axis at 1 for N frames (default 3), then release it
//   mouse X Y          move the mouse (screen coordinates, y down)   click X Y   click there
//   type TEXT          type text into the focused text field
//   touch [X Y ...]    fingers held on the screen (none: lifted)    tilt X   the device's sideways tilt
//   wait SECONDS       run the game that long    frames N    run N frames
//   waitfor TEXT [S]   run until the screen or the log shows TEXT (at most S seconds, default 60)
//   screen             print what the last frame drew
//   load SCENE         load a scene by name (the test tools' scenes are loaded this way)
// Online play is locked in the game's menu; these commands start it as the menu entries would, on
// the stand-in's in-process network, whose other players are simulated:
//   menu STATE         move the main menu to a state (Multiplayer, TournamentMenu, ...)
//   host KIND [MIN]    host a session on GameData: Host (MIN players to start), Race_Host or Tournament
//   client             join a simulated server as a client (Client on GameData)
//   connect            a simulated player connects; its number is printed
//   leave N            simulated player N disconnects
//   rpc N NAME [ARGS]  player N sends the RPC NAME to GameData (ARGS as the RPC's parameters take
//                      them; view for a scene's view id)
//   sent               print what was sent to the other players
//   call SCRIPT.METHOD call a method of a script on GameData that no part of the game calls yet
//                      (Race_Host.FinishRace, the finish its clients would report)
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		Driver.Reset();
		Scenes.Register();
		ToolScenes.Register();
		Driver.LoadLevel(0);
		string line;
		int number = 0;
		while ((line = input.ReadLine()) != null && !Driver.Quit)
		{
			number++;
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			if (!Run(line))
			{
				Console.WriteLine("script line " + number + " failed: " + line);
				return 1;
			}
		}
		Console.WriteLine(Driver.Quit ? "The game quit." : "End of script.");
		return 0;
	}

	static bool Run(string line)
	{
		string[] words = line.Split(' ', 2);
		string rest = words.Length > 1 ? words[1] : "";
		string[] parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (words[0])
		{
			case "axis": Driver.SetAxis(parts[0], Number(parts[1])); return true;
			case "release": Driver.SetAxis(parts[0], 0); return true;
			case "press":
				Driver.SetAxis(parts[0], 1);
				Driver.RunFrames(parts.Length > 1 ? int.Parse(parts[1]) : 3);
				Driver.SetAxis(parts[0], 0);
				return true;
			case "mouse": Driver.MoveMouse(Number(parts[0]), Number(parts[1])); return true;
			case "click": Driver.Click(Number(parts[0]), Number(parts[1])); return true;
			case "type": Driver.Type(rest); return true;
			case "touch":
				var fingers = new Vector2[parts.Length / 2];
				for (int i = 0; i < fingers.Length; i++) fingers[i] = new Vector2(Number(parts[2 * i]), Number(parts[2 * i + 1]));
				Driver.SetTouches(fingers);
				return true;
			case "tilt": Driver.SetTilt(new Vector3(Number(parts[0]), 0, 0)); return true;
			case "load": Application.LoadLevel(rest); return true;
			case "menu":
				var menu = (Main_Menu)GameObject.Find("Menu").GetComponent(typeof(Main_Menu));
				menu.StartCoroutine(menu.ChangeState((Menu)Enum.Parse(typeof(Menu), rest)));
				return true;
			case "host": Host(parts); return true;
			case "client":
				Network.BecomeClient();
				GameData().AddComponent(typeof(Client));
				return true;
			case "connect": Console.WriteLine("player " + Network.ConnectRemotePlayer() + " connected"); return true;
			case "leave": Network.DisconnectRemotePlayer(Remote(parts[0])); return true;
			case "rpc":
				// Each word is read as the type of that parameter of the receiving method.
				var receiver = UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)).Cast<MonoBehaviour>().Where(c => c.gameObject == GameData())
					.SelectMany(c => c.GetType().GetMethods()).First(m => m.Name == parts[1] && m.IsDefined(typeof(RPC), true)).GetParameters();
				object[] values = parts.Skip(2).Select((a, i) => a == "view" ? default(NetworkViewID) : Convert.ChangeType(a, receiver[i].ParameterType, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
				Network.DeliverRemoteRpc(GameData().networkView, Remote(parts[0]), parts[1], values);
				return true;
			case "call":
				string[] named = rest.Split('.');
				Component script = GameData().GetComponent(named[0]);
				script.GetType().GetMethod(named[1]).Invoke(script, null);
				return true;
			case "sent":
				foreach (string sent in Network.sentLog) Console.WriteLine("  sent " + sent);
				return true;
			case "wait": Driver.RunSeconds(Number(parts[0])); return true;
			case "frames": Driver.RunFrames(int.Parse(parts[0])); return true;
			case "screen":
				Console.WriteLine("--- screen at frame " + Driver.Frame + ", " + Application.loadedLevelName);
				foreach (string draw in Driver.ScreenList()) Console.WriteLine("  " + draw);
				return true;
			case "waitfor":
				string text = rest;
				float seconds = 60;
				int space = rest.LastIndexOf(' ');
				if (space > 0 && float.TryParse(rest.Substring(space + 1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
					text = rest.Substring(0, space);
				else seconds = 60;
				int logStart = Driver.Log().Count;
				for (float t = 0; t < seconds && !Driver.Quit; t += Time.FrameSeconds)
				{
					Driver.RunFrames(1);
					if (Driver.ScreenList().Any(d => d.Contains(text)) || Driver.Log().Skip(logStart).Any(l => l.Contains(text))) return true;
				}
				return false;
		}
		Console.WriteLine("unknown command: " + words[0]);
		return false;
	}

	static GameObject GameData() { return GameObject.Find("GameData"); }

	static NetworkPlayer Remote(string number) { return Network.connections.First(p => p.ToString() == number); }

	// A session hosted as the locked menu entries would start it, with the first player's choices.
	public static void Host(params string[] parts)
	{
		GameObject data = GameData();
		var gd = (CurrentGameData)data.GetComponent(typeof(CurrentGameData));
		LoadOut me = gd.currentChoices.Length > 0 ? gd.currentChoices[0] : new LoadOut();
		if (gd.currentChoices.Length == 0) gd.currentChoices = new[] { me };
		if (parts[0] == "Tournament")
		{
			// Both sides carry the game's version, which the server checks each player against.
			string version = ((Main_Menu)GameObject.Find("Menu").GetComponent(typeof(Main_Menu))).version;
			((Client_Tournament)data.AddComponent(typeof(Client_Tournament))).Version = version;
			((Tournament_Server)data.AddComponent(typeof(Tournament_Server))).Version = version;
			return;
		}
		Network.InitializeServer(11, 25000, false);
		if (parts[0] == "Host")
		{
			data.AddComponent(typeof(Client));
			var host = (Host)data.AddComponent(typeof(Host));
			host.Automatic = true;
			host.MinPlayers = parts.Length > 1 ? int.Parse(parts[1]) : 2;
			host.AddHost(me.character, me.hat, me.kart, me.wheel);
			host.ResetServer();
		}
		else
		{
			data.AddComponent(typeof(Race_Client));
			var host = (Race_Host)data.AddComponent(typeof(Race_Host));
			host.conscious = true;
			host.DebugMode = true;
			host.ResetServer();
		}
	}

	static float Number(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }
}
