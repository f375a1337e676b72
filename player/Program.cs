// The start: the host's part. It registers the game's scenes (Scenes.cs), loads scene 0 and runs the
// player loop on the engine stand-in, reading an input script from the file named as the first
// argument, or from standard input. Commands, one a line ('#' starts a comment):
//   axis NAME VALUE    set an input axis        release NAME    set it back to 0
//   press NAME [N]     hold an axis at 1 for N frames (default 3), then release it
//                      (an axis name may hold spaces: the value or N is the last word)
//   mouse X Y          move the mouse (screen coordinates, y down)   click X Y   click there
//   type TEXT          type text into the focused text field
//   touch [X Y ...]    fingers held on the screen (none: lifted)    tilt X   the device's sideways tilt
//   wait SECONDS       run the game that long    frames N    run N frames
//   waitfor TEXT [S]   run until the screen or the log shows TEXT (at most S seconds, default 60)
//   screen             print what the last frame drew, then each enabled camera
//   show NAME          print each object of that name: its pose and each component's state
//   load SCENE         load a scene by name (the test tools' scenes are loaded this way)
// Online play is locked in the game's menu; these commands start it as the menu entries would, on
// the stand-in's in-process network, whose other players are simulated:
//   menu STATE         move the main menu to a state (Multiplayer, TournamentMenu, ...)
//   host KIND [MIN]    host a session on GameData: Host (MIN players to start), Race_Host or Tournament
//   client             join a simulated server as a client (Client on GameData)
//   connect            a simulated player connects; its number is printed
//   leave N            simulated player N disconnects
//   rpc N NAME [ARGS]  player N sends the RPC NAME to GameData, or else to the object whose view
//                      player N owns (ARGS as the RPC's parameters take them: "quoted" text,
//                      x,y,z vectors, x,y,z Euler angles for rotations, view for a new view id
//                      of player N's)
//   sent               print what was sent to the other players
//   register NAME PLAYERS LIMIT
//                      a simulated remote host registers on the master server, of the kind the
//                      game asks for, with that many players and that player limit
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
		// An axis name may hold spaces; the value, or press's frame count, is the last word.
		int last = rest.LastIndexOf(' ');
		string axis = last > 0 ? rest.Substring(0, last) : rest;
		switch (words[0])
		{
			case "axis": Driver.SetAxis(axis, Number(parts[parts.Length - 1])); return true;
			case "release": Driver.SetAxis(rest, 0); return true;
			case "press":
				int frames;
				if (!int.TryParse(parts[parts.Length - 1], out frames) || parts.Length == 1) { axis = rest; frames = 3; }
				Driver.SetAxis(axis, 1);
				Driver.RunFrames(frames);
				Driver.SetAxis(axis, 0);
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
				Choices();
				Network.BecomeClient();
				GameData().AddComponent(typeof(Client));
				return true;
			case "connect": Console.WriteLine("player " + Network.ConnectRemotePlayer() + " connected"); return true;
			case "leave": Network.DisconnectRemotePlayer(Remote(parts[0])); return true;
			case "rpc": return Rpc(rest);
			case "register":
				MasterServer.hosts.Add(new HostData { gameName = string.Join(" ", parts.Take(parts.Length - 2)), connectedPlayers = int.Parse(parts[parts.Length - 2]), playerLimit = int.Parse(parts[parts.Length - 1]) });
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
				foreach (Camera cam in UnityEngine.Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).OrderBy(c => c.depth))
					Console.WriteLine("  Camera " + cam.name + " viewport " + string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.##},{1:0.##} {2:0.##}x{3:0.##})", cam.rect.x, cam.rect.y, cam.rect.width, cam.rect.height) + " at " + cam.transform.position + " facing " + cam.transform.forward);
				return true;
			case "show":
				var shown = Driver.Show(rest);
				if (shown.Count == 0) Console.WriteLine("no object is named " + rest);
				foreach (string state in shown) Console.WriteLine(state);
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

	// Player N's RPC goes to GameData's scripts, or else to the object whose view player N owns; each
	// argument is read as the type of that parameter of the receiving method.
	static bool Rpc(string rest)
	{
		string[] args = System.Text.RegularExpressions.Regex.Matches(rest, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
		if (args.Length < 2 || !Network.connections.Any(p => p.ToString() == args[0])) { Console.WriteLine("no player " + (args.Length > 0 ? args[0] : "") + " is connected"); return false; }
		NetworkPlayer from = Remote(args[0]);
		Func<GameObject, System.Reflection.MethodInfo> receiver = go => UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)).Cast<MonoBehaviour>()
			.Where(c => c.gameObject == go).SelectMany(c => c.GetType().GetMethods()).FirstOrDefault(m => m.Name == args[1] && m.IsDefined(typeof(RPC), true));
		NetworkView view = new[] { GameData().networkView }.Concat(UnityEngine.Object.FindObjectsOfType(typeof(NetworkView)).Cast<NetworkView>().Where(v => v.owner == from))
			.FirstOrDefault(v => v != null && receiver(v.gameObject) != null);
		if (view == null) { Console.WriteLine("no script receives the RPC " + args[1] + " from player " + from); return false; }
		var parameters = receiver(view.gameObject).GetParameters();
		var values = new object[args.Length - 2];
		for (int i = 0; i < values.Length; i++)
		{
			System.Type type = i < parameters.Length ? parameters[i].ParameterType : typeof(string);
			string arg = args[i + 2];
			try
			{
				// Vectors and rotations (as Euler angles, the form the sent log shows) are x,y,z.
				float[] n = type == typeof(Vector3) || type == typeof(Quaternion) ? arg.Split(',').Select(Number).ToArray() : null;
				if (n != null && n.Length != 3) throw new FormatException();
				if (type == typeof(NetworkViewID) && arg == "view") values[i] = Network.AllocateRemoteViewID(from);
				else if (type == typeof(Vector3)) values[i] = new Vector3(n[0], n[1], n[2]);
				else if (type == typeof(Quaternion)) values[i] = Quaternion.Euler(n[0], n[1], n[2]);
				else values[i] = Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
			{
				Console.WriteLine("argument " + (i + 1) + " of " + args[1] + " is not a " + type.Name + ": " + arg);
				return false;
			}
		}
		Network.DeliverRemoteRpc(view, from, args[1], values);
		return true;
	}

	// The first player's choices, the first of each unless a character select has made them.
	static LoadOut Choices()
	{
		var gd = (CurrentGameData)GameData().GetComponent(typeof(CurrentGameData));
		if (gd.currentChoices.Length == 0) gd.currentChoices = new[] { new LoadOut() };
		return gd.currentChoices[0];
	}

	// A session hosted as the locked menu entries would start it, with the first player's choices.
	public static void Host(params string[] parts)
	{
		GameObject data = GameData();
		LoadOut me = Choices();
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
