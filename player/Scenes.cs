// The game's scenes in build order, its prefabs and its GUI skin, built in code for the engine
// stand-in in place of the scene and prefab files.
using UnityEngine;

/// <summary>
/// Register builds every prefab into the static fields, then gives the driver a GUI skin, the kart
/// camera prefab and one builder per scene; the builders run later, each when its scene loads. The
/// main menu's builder creates GameData and fills its cups, tracks, characters, gear and power-ups
/// from the name tables and those prefab fields, so MakePrefabs must have run first. Every track
/// name maps to the same RaceTrack builder, which lays out a 12-point circle and places pickups, a
/// boost pad, a wall and props on it with At. The tool scenes reuse Obj, Get and RaceTrack.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Cups and Tracks are parallel: Tracks[c] holds cup c's tracks, and FillGameData reads exactly
	/// four per cup.
	/// </summary>
	public static readonly string[] Cups = { "Acorn Cup", "Star Cup" };
	/// <summary>
	/// Each track name is both a scene name in Register and its Track's SceneID, so loading a
	/// SceneID finds the RaceTrack builder.
	/// </summary>
	public static readonly string[][] Tracks = {
		new[] { "Meadow Loop", "Harbour Run", "Quarry Ring", "Castle Circuit" },
		new[] { "Desert Dash", "Frost Oval", "Lava Ring", "Sky Track" } };
	/// <summary>
	/// The order here is the order of characterModels, standingModels and gd.Characters, so an
	/// index means the same character in all three.
	/// </summary>
	public static readonly string[] Characters = { "Pip", "Bolt", "Moss", "Rook", "Nova", "Flint" };
	/// <summary>
	/// Index 0, No Hat, gets no model: MakePrefabs starts at 1, so hatModels[0] and that Hat's
	/// Model stay null.
	/// </summary>
	public static readonly string[] Hats = { "No Hat", "Top Hat", "Cap", "Crown", "Beanie" };
	/// <summary>
	/// Karts and Wheels must keep the same length, because FillGameData fills both in one loop over
	/// Karts, and MakePrefabs builds exactly two of each.
	/// </summary>
	public static readonly string[] Karts = { "Standard Kart", "Speedster" };
	public static readonly string[] Wheels = { "Standard Wheels", "Off-Road Wheels" };

	/// <summary>
	/// MakePrefabs fills these, and FillGameData and RaceTrack read them when their scenes load;
	/// itemModels follows the PowerUps order.
	/// </summary>
	static Transform[] characterModels, standingModels, hatModels, kartModels, wheelModels, itemModels;
	static Transform boxPieces, lapisPieces;

	public static void Register()
	{
		// Runs first, so the model fields are set before any scene builder reads them.
		MakePrefabs();
		var skin = new GUISkin();
		// Each name gets an otherwise default GUIStyle, so a lookup of the style by name finds it.
		string[] styles = { "Special Label", "Special Box", "Title", "Small Label", "Menu Label" };
		skin.customStyles = new GUIStyle[styles.Length];
		for (int i = 0; i < styles.Length; i++) skin.customStyles[i] = new GUIStyle { name = styles[i] };
		skin.font.fontSize = 24;
		Driver.AddAsset("GUISkins/Main Menu", skin);
		Driver.AddAsset("Prefabs/Cameras", CamerasPrefab());
		// Registration order is scene order: Intro, the main menu, Lobby, WinScreen, then the
		// eight tracks cup by cup.
		Driver.AddScene("Intro", Intro);
		Driver.AddScene("Main MenuV2", MainMenu);
		Driver.AddScene("Lobby", Lobby);
		Driver.AddScene("WinScreen", WinScreen);
		foreach (string[] cup in Tracks)
			foreach (string track in cup) Driver.AddScene(track, RaceTrack);
	}

	/// <summary>
	/// The parent is set before localPosition, so the position is relative to the parent, or in
	/// world space when parent is null; components are added in the order given.
	/// </summary>
	internal static GameObject Obj(string name, Transform parent, Vector3 localPosition, params System.Type[] components)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		foreach (System.Type t in components) go.AddComponent(t);
		return go;
	}

	internal static T Get<T>(GameObject go) where T : Component { return (T)go.GetComponent(typeof(T)); }
	static Texture2D Tex(string path) { return (Texture2D)Resources.Load(path, typeof(Texture2D)); }
	static AudioClip Clip(string path) { return (AudioClip)Resources.Load(path, typeof(AudioClip)); }
	/// <summary>
	/// Gives Driver.Prefab a builder for an unparented object at the origin and returns the
	/// transform of what it returns.
	/// </summary>
	static Transform Prefab(string name, params System.Type[] components) { return Driver.Prefab(() => Obj(name, null, Vector3.zero, components)).transform; }

	/// <summary>
	/// The object must already hold a SphereCollider, which this makes a trigger of the given
	/// radius.
	/// </summary>
	static void Trigger(GameObject go, float radius)
	{
		var c = Get<SphereCollider>(go);
		c.isTrigger = true;
		c.radius = radius;
	}

	// Walking figures of the intro, the lobby and the win screen move by LobbyAI.
	static GameObject Walker(string name, Vector3 position)
	{
		return Obj(name, null, position, typeof(Rigidbody), typeof(Animator), typeof(LobbyAI));
	}

	// ---------------------------------------------------------------- prefabs

	// A character figure: QA objects[0] is the hat anchor on its head.
	static Transform Figure(string name, params System.Type[] components)
	{
		// The given components come first, then Animator and QA; Head is a child 1.6 up, so it
		// moves with the figure.
		return Driver.Prefab(() =>
		{
			GameObject go = Obj(name, null, Vector3.zero, components);
			go.AddComponent(typeof(Animator));
			((QA)go.AddComponent(typeof(QA))).objects = new[] { Obj("Head", go.transform, new Vector3(0, 1.6f, 0)).transform };
			return go;
		}).transform;
	}

	// A kart body: QA objects[0] is the seat, objects[1..4] the wheel anchors.
	static Transform KartModel(string name)
	{
		return Driver.Prefab(() =>
		{
			GameObject go = Obj(name, null, Vector3.zero, typeof(MeshRenderer));
			string[] names = { "Seat", "Wheel FL", "Wheel FR", "Wheel BL", "Wheel BR" };
			// Offsets pair with names by index: wheels sit 0.6 to each side and 0.7 fore and aft,
			// with the front at positive z, and the seat sits 0.5 up and 0.2 back.
			Vector3[] at = { new Vector3(0, 0.5f, -0.2f), new Vector3(-0.6f, 0.2f, 0.7f), new Vector3(0.6f, 0.2f, 0.7f), new Vector3(-0.6f, 0.2f, -0.7f), new Vector3(0.6f, 0.2f, -0.7f) };
			var qa = (QA)go.AddComponent(typeof(QA));
			qa.objects = new Transform[names.Length];
			for (int i = 0; i < names.Length; i++) qa.objects[i] = Obj(names[i], go.transform, at[i]).transform;
			return go;
		}).transform;
	}

	// Child 0 looks back at the kart from in front (Look Behind), child 1 chases it.
	static Transform CamerasPrefab()
	{
		return Driver.Prefab(() =>
		{
			var go = new GameObject("Cameras");
			GameObject back = Obj("Back Camera", go.transform, Vector3.zero, typeof(Camera), typeof(Kart_Camera));
			// Disabled, so only the Front Camera renders at first; the Front Camera also holds the
			// prefab's one AudioListener.
			back.camera.enabled = false;
			Get<Kart_Camera>(back).Angle = 180;
			// Far enough ahead to stay in front of the kart at racing speed, as the chase lags behind.
			Get<Kart_Camera>(back).Distance = 4;
			Obj("Front Camera", go.transform, Vector3.zero, typeof(Camera), typeof(AudioListener), typeof(Kart_Camera));
			return go;
		}).transform;
	}

	static void MakePrefabs()
	{
		characterModels = new Transform[Characters.Length];
		standingModels = new Transform[Characters.Length];
		for (int i = 0; i < Characters.Length; i++)
		{
			characterModels[i] = Figure(Characters[i]);
			standingModels[i] = Figure(Characters[i] + " Standing", typeof(Rigidbody), typeof(Blink_Script));
		}
		hatModels = new Transform[Hats.Length];
		for (int i = 1; i < Hats.Length; i++) hatModels[i] = Prefab(Hats[i], typeof(MeshRenderer));
		// Built one by one, so a new kart name also needs its own KartModel call here.
		kartModels = new[] { KartModel(Karts[0]), KartModel(Karts[1]) };
		wheelModels = new[] { Prefab(Wheels[0], typeof(MeshRenderer)), Prefab(Wheels[1], typeof(MeshRenderer)) };
		// The order must match the PowerUps list in FillGameData, which reads itemModels 0 to 4 by
		// index.
		itemModels = new[] {
			Prefab("Egg", typeof(SphereCollider), typeof(MeshRenderer), typeof(Egg)),
			Prefab("Homing Egg", typeof(SphereCollider), typeof(MeshRenderer), typeof(Egg), typeof(JR)),
			Prefab("Hazard", typeof(SphereCollider), typeof(MeshRenderer), typeof(el)),
			Prefab("Speed Boost", typeof(Speed_Boost)),
			Prefab("Lapis Item", typeof(Lapis_Item)) };
		// Only the first two prefabs, the two eggs, hold an Egg and a SphereCollider to set.
		for (int i = 0; i < 2; i++)
		{
			Trigger(itemModels[i].gameObject, 0.5f);
			// Faster than a boosted kart, so the thrower does not run into its own egg.
			Get<Egg>(itemModels[i].gameObject).flightSpeed = 40;
		}
		boxPieces = Prefab("Item Box Pieces", typeof(ParticleSystem));
		lapisPieces = Prefab("Lapis Pieces", typeof(ParticleSystem));
	}

	// ---------------------------------------------------------------- game data

	static PowerUp Item(string name, ItemType type, bool multipleUses, Transform model, params int[] likelihood)
	{
		return new PowerUp { Name = name, Icon = Tex("UI Textures/Power Ups/" + name), Model = model, type = type, MultipleUses = multipleUses, likelihood = likelihood };
	}

	/// <summary>
	/// The main menu's builder calls this after Register has run MakePrefabs, so every model field
	/// it reads is already set.
	/// </summary>
	static void FillGameData(CurrentGameData gd)
	{
		gd.Tournaments = new Tournament[Cups.Length];
		for (int c = 0; c < Cups.Length; c++)
		{
			// LastRank and Tracks are sized four, to match four tracks per cup; each Track gets a
			// fresh Timer for its best time.
			gd.Tournaments[c] = new Tournament { Name = Cups[c], Icon = Tex("UI Textures/Cups/" + Cups[c]), LastRank = new string[4], Unlocked = true, Tracks = new Track[4] };
			for (int t = 0; t < 4; t++)
			{
				string name = Tracks[c][t];
				gd.Tournaments[c].Tracks[t] = new Track { Name = name, SceneID = name, BestTrackTime = new Timer(),
					Logo = Tex("UI Textures/Level Selection/Logos/" + name), Preview = Tex("UI Textures/Level Selection/Previews/" + name) };
			}
		}
		// The last two characters start locked; a cup win unlocks one of them.
		gd.Characters = new Character[Characters.Length];
		for (int i = 0; i < Characters.Length; i++)
			gd.Characters[i] = new Character { Name = Characters[i], model = characterModels[i], CharacterModel_Standing = standingModels[i],
				Icon = Tex("UI Textures/Character Icons/" + Characters[i]), selectedSound = Clip("Music & Sounds/Characters/" + Characters[i]), Unlocked = i < 4 };
		gd.Hats = new Hat[Hats.Length];
		// Only No Hat starts unlocked, as do only the first kart and the first wheel below.
		for (int i = 0; i < Hats.Length; i++)
			gd.Hats[i] = new Hat { Name = Hats[i], Icon = Tex("UI Textures/Hats/" + Hats[i]), Model = hatModels[i], Unlocked = i == 0 };
		gd.Karts = new Kart[Karts.Length];
		gd.Wheels = new Wheel[Wheels.Length];
		for (int i = 0; i < Karts.Length; i++)
		{
			gd.Karts[i] = new Kart { Name = Karts[i], Icon = Tex("UI Textures/Karts/" + Karts[i]), model = kartModels[i], Unlocked = i == 0 };
			gd.Wheels[i] = new Wheel { Name = Wheels[i], Icon = Tex("UI Textures/Wheels/" + Wheels[i]), model = wheelModels[i], Unlocked = i == 0 };
		}
		// Odds by race place, first to twelfth; item 3 is the time trial's boost.
		gd.PowerUps = new[] {
			Item("Egg", ItemType.Projectile, false, itemModels[0], 3, 3, 3, 3, 3, 2, 2, 2, 1, 1, 1, 1),
			Item("Homing Egg", ItemType.Projectile, false, itemModels[1], 0, 0, 1, 1, 2, 2, 3, 3, 3, 3, 3, 3),
			Item("Hazard", ItemType.UsableAsShield, false, itemModels[2], 4, 4, 3, 3, 2, 2, 1, 1, 1, 0, 0, 0),
			Item("Speed Boost", ItemType.AffectsPlayer, true, itemModels[3], 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5),
			Item("Lapis", ItemType.AffectsPlayer, false, itemModels[4], 3, 3, 2, 2, 1, 1, 1, 1, 0, 0, 0, 0) };
		// Empty until a character select fills it; Program's Choices adds one default LoadOut
		// while it is still empty.
		gd.currentChoices = new LoadOut[0];
	}

	// ---------------------------------------------------------------- scenes

	static void Intro()
	{
		Obj("Main Camera", null, new Vector3(-30, 3, -35), typeof(Camera), typeof(AudioListener)).transform.LookAt(new Vector3(-30, 0, -20));
		var racers = new LobbyAI[4];
		for (int i = 0; i < racers.Length; i++)
		{
			// The four stand in a line at x -40, with z at -24, -22, -20 and -18.
			GameObject racer = Walker("Intro Racer " + i, new Vector3(-40, 0, -24 + 2 * i));
			racers[i] = Get<LobbyAI>(racer);
			// Locked racers stand still until IntroScript sends them off.
			racers[i].locked = true;
			// Each target is the racer's own position, so it has nowhere to walk until that
			// changes.
			racers[i].TraveltoPos = racer.transform.position;
		}
		Get<IntroScript>(Obj("Intro", null, Vector3.zero, typeof(IntroScript))).AIs = racers;
	}

	static void MainMenu()
	{
		// No other scene builder here creates GameData; RaceTest and Program's commands find it by
		// this name afterwards.
		GameObject data = Obj("GameData", null, Vector3.zero, typeof(CurrentGameData), typeof(InputManager), typeof(SinglePlayer_Script), typeof(KartMaker), typeof(NetworkView));
		FillGameData(Get<CurrentGameData>(data));
		// No controllers at start: an empty array, not null.
		Get<InputManager>(data).c = new InputController[0];
		Get<SinglePlayer_Script>(data).enabled = false;
		Obj("Main Camera", null, new Vector3(0, 1, -10), typeof(Camera), typeof(AudioListener));

		var platforms = new Transform[4];
		for (int i = 0; i < platforms.Length; i++)
		{
			// Platforms stand 20 apart on x (0, 20, 40, 60) at z 20, each with a Spawn 0.5 up and
			// a camera 4 behind and 1.5 up, aimed at that Spawn.
			platforms[i] = Obj("Platform " + i, null, new Vector3(20 * i, 0, 20), typeof(MeshRenderer)).transform;
			Transform spawn = Obj("Spawn", platforms[i], new Vector3(0, 0.5f, 0)).transform;
			GameObject cam = Obj("Camera", platforms[i], new Vector3(0, 1.5f, -4), typeof(Camera));
			cam.transform.LookAt(spawn);
			// An x of 1.5 lies right of the 0 to 1 viewport range; the width of 0.5 is half the
			// screen.
			cam.camera.rect = new Rect(1.5f, 0, 0.5f, 1);
		}

		GameObject menu = Obj("Menu", null, Vector3.zero, typeof(Main_Menu), typeof(Level_Select), typeof(newCharacterSelect), typeof(AudioSource));
		// Child 0: the backdrop picture and the menu music.
		GameObject background = Obj("Background", menu.transform, Vector3.zero, typeof(GUITexture), typeof(AudioSource));
		background.guiTexture.texture = Tex("UI Textures/New Main Menu/Background");
		background.audio.clip = Clip("Music & Sounds/Main Menu");
		background.audio.loop = true;
		background.audio.Play();
		var mm = Get<Main_Menu>(menu);
		// Program's tournament host copies this version into both Client_Tournament and
		// Tournament_Server.
		mm.version = "1.0";
		mm.Logo = Tex("UI Textures/New Main Menu/Logo");
		mm.scrollTime = 1;
		var cs = Get<newCharacterSelect>(menu);
		cs.Platforms = platforms;
		cs.hidden = true;
	}

	static void Lobby()
	{
		// The camera starts above and behind the first room and eases in to it.
		GameObject cam = Obj("Lobby Camera", null, new Vector3(-36, 15, -55), typeof(Camera), typeof(AudioListener));
		var rooms = new Transform[3];
		for (int i = 0; i < rooms.Length; i++)
		{
			// Rooms sit 30 apart at x -36, -6 and 24, each 5 up and 15 back from the ground spot
			// it faces, which gives each room the same view.
			rooms[i] = Obj("Room " + i, null, new Vector3(-36 + 30 * i, 5, -35)).transform;
			rooms[i].LookAt(new Vector3(-36 + 30 * i, 0, -20));
		}
		var lh = Get<LobbyHandler>(Obj("Lobby", null, Vector3.zero, typeof(LobbyHandler)));
		lh.lobbyCamera = cam.transform;
		lh.Rooms = rooms;
		// The same spot that room 0 faces.
		lh.SpawnLocation = Obj("Spawn Location", null, new Vector3(-36, 0, -20)).transform;
		// Racers at x -44, -39, -34 and -29.
		for (int i = 0; i < 4; i++) Walker("Lobby Racer " + i, new Vector3(-44 + 5 * i, 0, -20));
		Walker("Walker", Vector3.zero).AddComponent(typeof(e));
	}

	static void WinScreen()
	{
		// Eight pans, as Ending_CutScene walks the top three to the podium during pans 5 to 7.
		var pans = new CameraPoint[8];
		// Pan i runs from z -30+3i to z -27+3i, so each pan ends where the next starts: one
		// continuous move from z -30 to z -6 at a 10 degree pitch, one second per pan.
		for (int i = 0; i < pans.Length; i++)
			pans[i] = new CameraPoint { StartPoint = new Vector3(0, 3, -30 + 3 * i), EndPoint = new Vector3(0, 3, -27 + 3 * i),
				StartRotation = new Vector3(10, 0, 0), EndRotation = new Vector3(10, 0, 0), TravelTime = 1 };
		GameObject cam = Obj("Win Camera", null, pans[0].StartPoint, typeof(Camera), typeof(AudioListener), typeof(Ending_CutScene));
		Get<Ending_CutScene>(cam).Pans = pans;
		Obj("Podium", null, new Vector3(0, 0, 3), typeof(MeshRenderer));
	}

	// A point across the track: fraction f along segment i, offset sideways (positive is outside).
	static Vector3 At(Vector3[] p, int i, float f, float across)
	{
		// The index wraps to point 0 after the last point, so the final segment closes the loop.
		Vector3 a = p[i], b = p[(i + 1) % p.Length];
		// For d = (dx,0,dz), Cross(up, d) is (dz,0,-dx), the right side of travel, which is
		// outward on an anticlockwise circle; on segment 0, d is about (0.97,0,0.26) and the
		// offset runs along (0.26,0,-0.97), away from the centre.
		return Vector3.Lerp(a, b, f) + Vector3.Cross(Vector3.up, (b - a).normalized) * across;
	}

	// Every track: a flat 12-point circle of radius 60, driven anticlockwise from point 0, so a
	// steady left steer holds the line.
	internal static void RaceTrack()
	{
		const int n = 12;
		var p = new Vector3[n];
		for (int i = 0; i < n; i++)
		{
			// The -π/2 offset puts point 0, the lap point, at (0,0,-60); the angle rises with i,
			// so point 1 is at about (30,0,-52).
			float a = 2 * Mathf.PI * i / n - Mathf.PI / 2;
			p[i] = new Vector3(60 * Mathf.Cos(a), 0, 60 * Mathf.Sin(a));
		}
		GameObject manager = Obj("Track Manager", null, Vector3.zero, typeof(TrackData));
		TrackData td = Get<TrackData>(manager);
		td.PositionPoints = new PositionPoint[n];
		for (int i = 0; i < n; i++)
		{
			// Next minus previous approximates the tangent: at point 0 it is (60,0,0), and the
			// extra 90 degree yaw leaves the point facing (0,0,-1), outward.
			Transform rep = Obj("Point " + i, manager.transform, p[i]).transform;
			// Race_Master turns karts -90 degrees from a point's rotation, so the point's left faces along the track.
			rep.rotation = Quaternion.LookRotation(p[(i + 1) % n] - p[(i + n - 1) % n]) * Quaternion.Euler(0, 90, 0);
			// A width of 14 gives 7 on each side of the line; each chord is about 31 long, and a
			// segment's middle lies about 58 from the centre.
			td.PositionPoints[i] = new PositionPoint { rep = rep, type = i == 0 ? Point.Lap : Point.Position, RoadWidth = 14 };
		}
		td.IntroPans = new CameraPoint[3];
		// Pan i flies 10 above from point 4i to point 4i+2 while its yaw turns from 90i to 90i+45;
		// 4i+2 is not wrapped, so a fourth pan would index past point 11.
		for (int i = 0; i < td.IntroPans.Length; i++)
			td.IntroPans[i] = new CameraPoint { StartPoint = p[4 * i] + new Vector3(0, 10, 0), EndPoint = p[4 * i + 2] + new Vector3(0, 10, 0),
				StartRotation = new Vector3(30, 90 * i, 0), EndRotation = new Vector3(30, 90 * i + 45, 0), TravelTime = 1.5f };
		td.Laps = 3;
		td.Scale = 2;
		td.LoopedTrack = true;
		td.backgroundMusic = Clip("Music & Sounds/Tracks/" + Application.loadedLevelName);

		// Four boxes cross segments 2 and 8 at offsets -4.5, -1.5, 1.5 and 4.5, inside the
		// half-width of 7; the two rows face each other across the circle.
		foreach (int segment in new[] { 2, 8 })
			for (int k = 0; k < 4; k++)
			{
				GameObject box = Obj("Item Box", null, At(p, segment, 0.5f, -4.5f + 3 * k) + Vector3.up * 0.5f, typeof(MeshRenderer), typeof(SphereCollider), typeof(Item_Box), typeof(Rotate));
				box.tag = "Crate";
				Trigger(box, 1.25f);
				Get<Item_Box>(box).PhysicsProp = boxPieces;
			}
		// Three gems cross segments 4 and 10 at offsets -3, 0 and 3.
		foreach (int segment in new[] { 4, 10 })
			for (int k = 0; k < 3; k++)
			{
				GameObject gem = Obj("Lapis", null, At(p, segment, 0.5f, -3 + 3 * k) + Vector3.up * 0.5f, typeof(MeshRenderer), typeof(SphereCollider), typeof(Lapis_Script), typeof(Pulse));
				Trigger(gem, 1);
				Get<Lapis_Script>(gem).PhysicsProp = lapisPieces;
			}

		// Centred on segment 6 and turned along it, so the pad's 12-wide x side spans most of the
		// 14-wide road and its 3-deep z side runs along the road.
		GameObject pad = Obj("Boost Pad", null, At(p, 6, 0.5f, 0), typeof(MeshRenderer), typeof(BoxCollider), typeof(BoostPad), typeof(Scrolling_Texture));
		pad.transform.rotation = Quaternion.LookRotation(p[7] - p[6]);
		Get<BoxCollider>(pad).size = new Vector3(12, 2, 3);
		Get<BoxCollider>(pad).isTrigger = true;

		// The infield, at road level and clear of the road: a kart that leaves the road inward drives into it.
		GameObject pit = Obj("DeathCatch", null, Vector3.zero, typeof(BoxCollider));
		// A half-size of 32 puts the corners about 45 from the centre, while the road's inner edge
		// is about 51 away at segment middles and 53 at the points.
		Get<BoxCollider>(pit).size = new Vector3(64, 4, 64);
		Get<BoxCollider>(pit).isTrigger = true;

		// A barrier along the outside of segment 1, beyond the road's edge.
		GameObject wall = Obj("Wall", null, At(p, 1, 0.5f, 9), typeof(BoxCollider));
		// Placed 9 out, 2 past the road's edge; its 20-long z side runs along segment 1, whose
		// chord is about 31.
		wall.tag = "Wall";
		wall.transform.rotation = Quaternion.LookRotation(p[2] - p[1]);
		Get<BoxCollider>(wall).size = new Vector3(1, 2, 20);

		// Off the racing line beside segment 3; it carries a kart that drives in to segment 5.
		GameObject cannon = Obj("Cannon", null, At(p, 3, 0.5f, 20), typeof(SphereCollider), typeof(Animator), typeof(gj), typeof(Event_Cannon));
		// At 20 out from segment 3's middle, 13 past the road's edge.
		Trigger(cannon, 3);
		Get<gj>(cannon).targetPos = At(p, 5, 0.5f, 0);
		Get<gj>(cannon).cannonTime = 3;
		Get<Event_Cannon>(cannon).Cannon = cannon;

		Obj("Waterfall", null, At(p, 0, 0.5f, 30), typeof(MeshRenderer), typeof(AnimatedTextureUV));
		Obj("Stage Light", null, new Vector3(0, 20, 0), typeof(CY_Light));
		// What the spectator camera of a three-player race cycles through.
		foreach (int i in new[] { 3, 9 })
		{
			// p[i + 1] is not wrapped, so a view at point 11 would index past the array; at points
			// 3 and 9, each view faces along its segment.
			GameObject view = Obj("Spectator View " + i, null, At(p, i, 0, 0), typeof(Rigidbody));
			view.tag = "Spectated";
			view.rigidbody.isKinematic = true;
			view.transform.rotation = Quaternion.LookRotation(p[i + 1] - p[i]);
		}
	}
}
