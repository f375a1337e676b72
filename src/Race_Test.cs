/*
 * Runs one race in a Unity scene, from kart setup to the results menus. Start builds the racer
 * list only when the track has intro pans and position points and State is Race, then starts
 * SinglePlayerRace, which spawns karts, plays the intro cutscene and the countdown, and begins the
 * race. During the race, BeginTick advances OverallTimer. In non-time-trial races SortArray
 * reorders SPRacers by progress, and on the server or offline CheckPlayer records finishers. OnGUI
 * reads State on every GUI event to draw the current screen and handle menu input. StartNextRace
 * awards points by array index and either ends the cup or prepares the next track.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class Race_Test : MonoBehaviour {
	/// <summary>
	/// Race mode. The code branches on CustomRace, TimeTrial, GrandPrix and Online.
	/// </summary>
	public RaceStyle type;
	/// <summary>
	/// Current phase. OnGUI draws by it, and Start proceeds only while it is Race; the race then
	/// moves through CutScene, RaceInfo, Countdown, RaceGUI, ScoreBoard, NextMenu and Loading.
	/// </summary>
	public Testing State = Testing.Race;
	private TrackData td;
	private CurrentGameData gd;
	private InputManager im;
	/// <summary>
	/// Countdown digit shown by OnGUI: 3 to 1 load numbered textures, 0 loads GO, -1 draws nothing.
	/// </summary>
	private int CountdownText;
	/// <summary>
	/// Reset to a large centred square at each countdown step, then shrunk every GUI event by
	/// OnGUI.
	/// </summary>
	private Rect CountdownRect;
	/// <summary>
	/// Fade target for CountdownAlpha: toward 256 while true, toward 0 while false.
	/// </summary>
	private bool CountdownShow;
	private float CountdownAlpha;
	/// <summary>
	/// Fade target for raceGUIAlpha, which sets the alpha of the track preview and the race info
	/// banner.
	/// </summary>
	private bool activeraceAlpha;
	private float raceGUIAlpha;
	[HideInInspector]
	public Timer OverallTimer;
	[System.NonSerialized]
	public PlayerRacer[] SPRacers;
	[System.NonSerialized]
	public int[] finishedSPRacers;
	[HideInInspector]
	public int Players;
	[HideInInspector]
	public int finishedPlayers;
	[HideInInspector]
	public int finishedAI;
	[HideInInspector]
	public int Player1;
	[HideInInspector]
	public int currentSelection;
	/// <summary>
	/// Blocks repeated vertical menu moves. keyWait releases it in the next-race menu, and a
	/// released stick releases it in the pause menu.
	/// </summary>
	private bool keyLock;
	private float lastTime;
	private bool Paused;
	/// <summary>
	/// Builds SPRacers for custom races and time trials and starts the race sequence. For other
	/// race styles SPRacers is not built here, so it has to be set before SinglePlayerRace reaches
	/// SetUpKarts.
	/// </summary>
	public virtual void Start()
	{
		gd = (CurrentGameData)transform.GetComponent(typeof(CurrentGameData));
		im = (InputManager)transform.GetComponent(typeof(InputManager));
		td = (TrackData)GameObject.Find("Track Manager").GetComponent(typeof(TrackData));
		// Without intro pans or position points the race never starts, because PlayCutscene and
		// SetUpKarts index element 0 of these arrays.
		if (td.IntroPans != null && td.IntroPans.Length > 0 && td.PositionPoints != null && td.PositionPoints.Length > 0 && State == Testing.Race)
		{
			if (type == RaceStyle.CustomRace)
			{
				// Twelve racers with random parts. Random.Range with ints excludes the upper
				// bound, so each choice is a valid index.
				SPRacers = new PlayerRacer[12];
				for (int i = 0; i < 12; i++)
				{
					SPRacers[i] = new PlayerRacer();
					// Only the last slot is human, with controller 0. The other eleven are AI with
					// aiStupidity equal to their index, 0 to 10.
					if (i == 11)
					{
						SPRacers[i].Human = true;
						SPRacers[i].HumanID = 0;
					}
					else
						SPRacers[i].Human = false;
					SPRacers[i].Character = Random.Range(0, gd.Characters.Length);
					SPRacers[i].Hat = Random.Range(0, gd.Hats.Length);
					SPRacers[i].Kart = Random.Range(0, gd.Karts.Length);
					SPRacers[i].Wheel = Random.Range(0, gd.Wheels.Length);
					SPRacers[i].timer = new Timer();
					SPRacers[i].aiStupidity = i;
				}
			}
			if (type == RaceStyle.TimeTrial)
			{
				// A time trial has one human racer, and every part choice is index 0.
				SPRacers = new PlayerRacer[1];
				SPRacers[0] = new PlayerRacer();
				SPRacers[0].Human = true;
				SPRacers[0].HumanID = 0;
				SPRacers[0].Character = 0;
				SPRacers[0].Hat = 0;
				SPRacers[0].Kart = 0;
				SPRacers[0].Wheel = 0;
				SPRacers[0].timer = new Timer();
			}
			StartCoroutine(SinglePlayerRace());
		}
	}
	/// <summary>
	/// Runs the race sequence in order: clear crates (time trial), create the clock, spawn karts,
	/// cutscene, countdown, start. Each phase waits for the one before it.
	/// </summary>
	public virtual System.Collections.IEnumerator SinglePlayerRace()
	{
		gd = (CurrentGameData)transform.GetComponent(typeof(CurrentGameData));
		td = (TrackData)GameObject.Find("Track Manager").GetComponent(typeof(TrackData));
		if (type == RaceStyle.TimeTrial)
		{
			// Time trials remove every object tagged Crate before the karts are placed.
			GameObject[] objs = GameObject.FindGameObjectsWithTag("Crate");
			for (int i = 0; i < objs.Length; i++)
				Destroy(objs[i]);
		}
		OverallTimer = new Timer();
		// Waits one frame; Unity removes destroyed objects at the end of the current frame.
		yield return null;
		SetUpKarts();
		yield return StartCoroutine(PlayCutscene());
		if (type != RaceStyle.TimeTrial)
			InvokeRepeating("SortArray", 0, 0.2f);
		yield return StartCoroutine(Countdown());
		BeginRace();
		// The lone time-trial kart gets its kartItem marked in use, with heldPowerUp set to 3.
		if (type == RaceStyle.TimeTrial)
		{
			((kartItem)SPRacers[0].rep.GetComponent(typeof(kartItem))).inUse = true;
			((kartItem)SPRacers[0].rep.GetComponent(typeof(kartItem))).heldPowerUp = 3;
		}
		// One second after the start, the countdown AudioSource that Countdown added to this
		// object is removed.
		yield return new WaitForSeconds(1);
		Destroy((AudioSource)transform.GetComponent(typeof(AudioSource)));
	}
	/// <summary>
	/// Draws the screen for the current State and handles menu input. Unity calls OnGUI several
	/// times per frame (layout, repaint and input events), so the Lerp fades and volume steps here
	/// advance once per event, not once per frame.
	/// </summary>
	public virtual void OnGUI()
	{
		GUI.skin = (GUISkin)Resources.Load("GUISkins/Main Menu", typeof(GUISkin));
		SinglePlayer_Script sps = (SinglePlayer_Script)transform.GetComponent(typeof(SinglePlayer_Script));
		// Each call moves the alpha 5×deltaTime of the remaining way; at 60 fps that is about 8%
		// per call.
		if (activeraceAlpha)
			raceGUIAlpha = Mathf.Lerp(raceGUIAlpha, 256, Time.deltaTime * 5);
		else
			raceGUIAlpha = Mathf.Lerp(raceGUIAlpha, 0, Time.deltaTime * 5);
		if (State == Testing.CutScene)
		{
			GUI.color = new Color32(255, 255, 255, (byte)raceGUIAlpha);
			// A currentTrack of -1 means there is no preview to draw.
			if (gd.currentTrack != -1)
			{
				Texture2D t = gd.Tournaments[gd.currentCup].Tracks[gd.currentTrack].Preview;
				// Preview at a third of the screen width, kept at its aspect ratio, near the lower
				// right. For a 1920×1080 screen and a 320×180 texture: width 640, ratio 2, height
				// 360, rect at x 1260, y 360.
				float width = Screen.width / 3f;
				float ratio = width / t.width;
				Rect screen = new Rect(Screen.width - width - 20, Screen.height - (t.height * ratio) * 2, width, t.height * ratio);
				GUI.DrawTexture(screen, t);
			}
		}
		if (State == Testing.RaceInfo)
		{
			GUI.color = new Color32(255, 255, 255, (byte)raceGUIAlpha);
			Texture2D InfoTex;
			// Non-time-trial races load the texture named "1"; the integer is appended to the path
			// string.
			if (type != RaceStyle.TimeTrial)
				InfoTex = (Texture2D)Resources.Load(("UI Textures/Level Selection/" + 1), typeof(Texture2D));
			else
				InfoTex = (Texture2D)Resources.Load("UI Textures/Level Selection/TimeTrial", typeof(Texture2D));
			// Banner spans the screen width minus 10 px margins, scaled to keep its aspect ratio,
			// and sits on the bottom edge.
			float width = Screen.width - 20;
			float ratio = width / InfoTex.width;
			Rect screen = new Rect(10, Screen.height - InfoTex.height * ratio, Screen.width - 20, InfoTex.height * ratio);
			GUI.DrawTexture(screen, InfoTex);
		}
		if (State == Testing.Countdown)
		{
			GUI.color = new Color32(255, 255, 255, (byte)CountdownAlpha);
			Texture2D CountText = null;
			if (CountdownText == 0)
				CountText = (Texture2D)Resources.Load("UI Textures/CountDown/GO", typeof(Texture2D));
			else if (CountdownText != -1)
				CountText = (Texture2D)Resources.Load(("UI Textures/CountDown/" + CountdownText), typeof(Texture2D));
			if (CountText != null)
				GUI.DrawTexture(CountdownRect, CountText, ScaleMode.ScaleToFit);
			// The rect eases toward a centred square a third of the screen height across. At
			// 1920×1080 the target is x 780, y 360, size 360, starting from Countdown's 720 square
			// at x 600, y 180.
			CountdownRect.x = Mathf.Lerp(CountdownRect.x, (Screen.width / 2) - Screen.height / 6f, Time.deltaTime);
			CountdownRect.y = Mathf.Lerp(CountdownRect.y, (Screen.height / 2) - Screen.height / 6f, Time.deltaTime);
			CountdownRect.width = Mathf.Lerp(CountdownRect.width, Screen.height / 3f, Time.deltaTime);
			CountdownRect.height = Mathf.Lerp(CountdownRect.height, Screen.height / 3f, Time.deltaTime);
			if (CountdownShow)
				CountdownAlpha = Mathf.Lerp(CountdownAlpha, 256, Time.deltaTime * 10);
			else
				CountdownAlpha = Mathf.Lerp(CountdownAlpha, 0, Time.deltaTime * 10);
			// Music Holder is the object Countdown creates. Its volume rises by deltaTime/4 per
			// call until it reaches at least 0.25.
			if (!(((AudioSource)GameObject.Find("Music Holder").GetComponent(typeof(AudioSource))).volume >= 0.25f))
				((AudioSource)GameObject.Find("Music Holder").GetComponent(typeof(AudioSource))).volume = ((AudioSource)GameObject.Find("Music Holder").GetComponent(typeof(AudioSource))).volume + Time.deltaTime / 4;
		}
		if (State == Testing.RaceGUI)
		{
			activeraceAlpha = true;
			// Also sets activeraceAlpha so any later fading GUI stays visible during the race.
			GUIStyle RedBox = new GUIStyle(GUI.skin.GetStyle("Special Box"));
			float ItemWidth = Screen.width / 10f;
			float ItemHeight = Screen.height / 16f;
			// In time trials, the running clock is drawn in the lower left with a 2 px outline.
			if (type == RaceStyle.TimeTrial)
				OutLineLabel(new Rect(20 + ItemWidth / 2, Screen.height - 20 - (ItemHeight * 1.5f), (ItemWidth * 1.75f) + 10, ItemHeight), OverallTimer.ToString(), 2);
			// Pause toggles Paused. The time scale is frozen only offline; when networked the game
			// keeps running behind the menu.
			if (im.c[0].GetRawInput("Pause") != 0)
			{
				Paused = !Paused;
				if (!Network.isClient && !Network.isServer)
				{
					if (Paused)
						Time.timeScale = 0;
					else
						Time.timeScale = 1;
				}
			}
		}
		// Results table: one row per SPRacers entry in its current order, so row index is final
		// place. Each row is 1/16 of the screen height, with its y offset by one row inside the
		// group.
		if (State == Testing.ScoreBoard)
		{
			Texture2D BackingTex = (Texture2D)Resources.Load("UI Textures/GrandPrix Positions/Backing", typeof(Texture2D));
			Rect FinalPos = new Rect((Screen.width / 2f) - Screen.height / 16f, Screen.height / 16f, Screen.width / 2f, (Screen.height / 16f) * 14);
			GUI.DrawTexture(FinalPos, BackingTex);
			Color Colour = Color.black;
			GUI.BeginGroup(FinalPos);
			int place;
			for (place = 0; place < SPRacers.Length; place++)
			{
				Texture2D Pos = (Texture2D)Resources.Load(("UI Textures/GrandPrix Positions/" + (place + 1)), typeof(Texture2D));
				Texture2D PosHigh = (Texture2D)Resources.Load(("UI Textures/GrandPrix Positions/" + (place + 1) + "_Sel"), typeof(Texture2D));
				Texture2D CharBox = (Texture2D)Resources.Load(("UI Textures/GrandPrix Positions/" + gd.Characters[SPRacers[place].Character].Name), typeof(Texture2D));
				Texture2D CharBoxHigh = (Texture2D)Resources.Load(("UI Textures/GrandPrix Positions/" + gd.Characters[SPRacers[place].Character].Name + "_Sel"), typeof(Texture2D));
				float height0 = (Screen.height / 16f) / Pos.height;
				float height1 = (Screen.height / 16f) / CharBox.height;
				// The human's row uses the _Sel textures and grey text; AI rows use the plain
				// textures and black text.
				if (SPRacers[place].Human)
				{
					GUI.DrawTexture(new Rect(20, (place + 1) * Screen.height / 16f, Pos.width * height0, Screen.height / 16f), PosHigh);
					GUI.DrawTexture(new Rect(20 + Pos.width * height0, (place + 1) * Screen.height / 16f, CharBox.width * height1, Screen.height / 16f), CharBoxHigh);
					Colour = Color.grey;
				}
				else
				{
					GUI.DrawTexture(new Rect(20, (place + 1) * Screen.height / 16f, Pos.width * height0, Screen.height / 16f), Pos);
					GUI.DrawTexture(new Rect(20 + Pos.width * height0, (place + 1) * Screen.height / 16f, CharBox.width * height1, Screen.height / 16f), CharBox);
					Colour = Color.black;
				}
				Texture2D Char = gd.Characters[SPRacers[place].Character].Icon;
				GUI.DrawTexture(new Rect(10 + Pos.width * height0 + CharBox.width * height1, (place + 1) * Screen.height / 16f, Screen.height / 16f, Screen.height / 16f), Char);
				// An all-zero timer means no finish was recorded, so "-N/A-" is shown instead of a
				// time.
				if (isEmpty(SPRacers[place].timer))
					OutLineLabel2(new Rect(20 + Pos.width * height0 + CharBox.width * height1 * 1.5f, 3 + ((place + 1) * Screen.height / 16f), CharBox.width * height1, Screen.height / 16f), "-N/A-", 2, Colour);
				else
					OutLineLabel2(new Rect(20 + Pos.width * height0 + CharBox.width * height1 * 1.5f, 3 + ((place + 1) * Screen.height / 16f), CharBox.width * height1, Screen.height / 16f), SPRacers[place].timer.ToString(), 2, Colour);
				OutLineLabel2(new Rect(20 + Pos.width * height0 + CharBox.width * height1 * 2.5f, 3 + ((place + 1) * Screen.height / 16f), CharBox.width * height1, Screen.height / 16f), SPRacers[place].points.ToString(), 2, Colour);
				// Shows the points this place will earn, 15 minus the place: first gets +15 and
				// twelfth +4. StartNextRace awards the same amount.
				OutLineLabel2(new Rect(20 + Pos.width * height0 + CharBox.width * height1 * 2.9f, 3 + ((place + 1) * Screen.height / 16f), CharBox.width * height1, Screen.height / 16f), "+ " + (15 - place), 2, Colour);
			}
			GUI.EndGroup();
			// Submit moves on to the next-race menu; this uses GetInput, while the pause menu uses
			// GetRawInput.
			if (im.c[0].GetInput("Submit") != 0)
				State = Testing.NextMenu;
		}
		// Next-race menu. Button textures are loaded by the option text, with a _Sel variant for
		// the highlighted one.
		if (State == Testing.NextMenu)
		{
			Texture2D BackingTex = (Texture2D)Resources.Load("UI Textures/GrandPrix Positions/Backing", typeof(Texture2D));
			Rect FinalPos = new Rect((Screen.width / 2f) - Screen.height / 16f, Screen.height / 16f, Screen.width / 2f, (Screen.height / 16f) * 14);
			GUI.DrawTexture(FinalPos, BackingTex);
			string[] ArraySting = { "" };
			// Grand prix and custom races offer Finish once totalRaces + 1 reaches 4. With
			// totalRaces 2 the sum is 3, so Next Race is offered; with 3, Finish. All other modes
			// get the five-item list.
			if ((type == RaceStyle.GrandPrix || type == RaceStyle.CustomRace))
				if (sps.totalRaces + 1 < 4)
					ArraySting = new string[] { "Next Race", "Replay", "Quit" };
				else
					ArraySting = new string[] { "Finish" };
			else
				ArraySting = new string[] { "Restart", "Replay", "Change Character", "Change Course", "Quit" };
			// Buttons are ItemHeight tall and 3× that wide (300 × ItemHeight/100). At 1080 px
			// height that gives 135 by 405 px, stacked one per row below the top of the backing.
			float ItemHeight = Screen.height / 8f;
			float ratio0 = ItemHeight / 100;
			for (int ns = 0; ns < ArraySting.Length; ns++)
			{
				Texture2D Normal = (Texture2D)Resources.Load(("UI Textures/Next Menu/" + ArraySting[ns]), typeof(Texture2D));
				Texture2D Selected = (Texture2D)Resources.Load(("UI Textures/Next Menu/" + ArraySting[ns] + "_Sel"), typeof(Texture2D));
				Rect ButtonPosition = new Rect(FinalPos.x + FinalPos.width / 2 - (300 * ratio0 / 2), FinalPos.y + (ItemHeight * (ns + 1)), 300 * ratio0, ItemHeight);
				if (currentSelection == ns)
					GUI.DrawTexture(ButtonPosition, Selected, ScaleMode.ScaleToFit);
				else
					GUI.DrawTexture(ButtonPosition, Normal, ScaleMode.ScaleToFit);
			}
			// Online races take no input from this menu here.
			if (type != RaceStyle.Online)
			{
				if (im.c[0].GetInput("Submit") != 0)
				{
					// Item 0 (Next Race, Finish or Restart) moves to Loading and runs
					// StartNextRace.
					if (currentSelection == 0)
					{
						State = Testing.Loading;
						StartCoroutine(StartNextRace());
					}
					// In grand prix and custom races item 2 is Quit; in time trials Quit is item
					// 4.
					if (type == RaceStyle.GrandPrix || type == RaceStyle.CustomRace)
						if (currentSelection == 2)
						{
							State = Testing.Race;
							StartCoroutine(gd.Exit());
						}
					if (type == RaceStyle.TimeTrial && currentSelection == 4)
					{
						State = Testing.Race;
						StartCoroutine(gd.Exit());
					}
				}
				// Up (positive input) lowers the index and down raises it, wrapping at both ends:
				// from 0, up goes to the last item. keyLock holds further moves for 0.2 s through
				// keyWait.
				if (im.c[0].GetInput("Vertical") != 0 && !keyLock)
				{
					currentSelection = (int)(currentSelection - Mathf.Sign(im.c[0].GetInput("Vertical")));
					if (currentSelection < 0)
						currentSelection = ArraySting.Length - 1;
					if (currentSelection >= ArraySting.Length)
						currentSelection = 0;
					keyLock = true;
					StartCoroutine(keyWait());
				}
			}
		}
		// Pause menu, drawn over whatever State shows. Time trials add Restart as item 1, which
		// shifts Options and Quit down by one.
		if (Paused)
		{
			Texture2D BackingTex = (Texture2D)Resources.Load("UI Textures/GrandPrix Positions/Backing", typeof(Texture2D));
			Rect FinalPos = new Rect((Screen.width / 2f) - Screen.width / 4f, Screen.height / 16f, Screen.width / 2f, (Screen.height / 16f) * 14);
			GUI.DrawTexture(FinalPos, BackingTex);
			string[] ArraySting = { "" };
			if (type == RaceStyle.TimeTrial)
				ArraySting = new string[] { "Resume", "Restart", "Options", "Quit" };
			else
				ArraySting = new string[] { "Resume", "Options", "Quit" };
			float ItemHeight = Screen.height / 8f;
			float ratio0 = ItemHeight / 100;
			for (int ns = 0; ns < ArraySting.Length; ns++)
			{
				Texture2D Normal = (Texture2D)Resources.Load(("UI Textures/Next Menu/" + ArraySting[ns]), typeof(Texture2D));
				Texture2D Selected = (Texture2D)Resources.Load(("UI Textures/Next Menu/" + ArraySting[ns] + "_Sel"), typeof(Texture2D));
				Rect ButtonPosition = new Rect(FinalPos.x + FinalPos.width / 2 - (300 * ratio0 / 2), FinalPos.y + (ItemHeight * (ns + 1)), 300 * ratio0, ItemHeight);
				if (currentSelection == ns)
					GUI.DrawTexture(ButtonPosition, Selected, ScaleMode.ScaleToFit);
				else
					GUI.DrawTexture(ButtonPosition, Normal, ScaleMode.ScaleToFit);
			}
			if (im.c[0].GetRawInput("Submit") != 0)
			{
				// Item 0 resumes and restores the normal time scale.
				if (currentSelection == 0)
				{
					Paused = !Paused;
					Time.timeScale = 1;
				}
				if (type == RaceStyle.TimeTrial)
				{
					// Time-trial Restart stops the finish checks, the clock and any finish-camera
					// coroutine, then runs StartNextRace. StopCoroutine with a name only stops
					// coroutines started by that name, as BeginTick and FinishPlayer are.
					if (currentSelection == 1)
					{
						Paused = false;
						Time.timeScale = 1;
						State = Testing.Loading;
						CancelInvoke("CheckPlayer");
						if (type != RaceStyle.TimeTrial)
							CancelInvoke("SortArray");
						StopCoroutine("BeginTick");
						StopCoroutine("FinishPlayer");
						currentSelection = 0;
						StartCoroutine(StartNextRace());
					}
					if (currentSelection == 3)
					{
						State = Testing.Race;
						Time.timeScale = 1;
						StartCoroutine(gd.Exit());
					}
				}
				if (type != RaceStyle.TimeTrial && currentSelection == 2)
				{
					State = Testing.Race;
					Time.timeScale = 1;
					StartCoroutine(gd.Exit());
				}
			}
			// The pause menu unlocks on a released stick instead of keyWait, because
			// WaitForSeconds uses scaled time and would never end while timeScale is 0.
			if (im.c[0].GetRawInput("Vertical") != 0 && !keyLock)
			{
				currentSelection = (int)(currentSelection - Mathf.Sign(im.c[0].GetRawInput("Vertical")));
				if (currentSelection < 0)
					currentSelection = ArraySting.Length - 1;
				if (currentSelection >= ArraySting.Length)
					currentSelection = 0;
				keyLock = true;
			}
			if (im.c[0].GetRawInput("Vertical") == 0)
				keyLock = false;
		}
		lastTime = Time.realtimeSinceStartup;
	}
	/// <summary>
	/// Spawns a kart for each racer, places it on the grid at position point 0, and attaches AI or
	/// human control. A human gets input, info display and a camera rig. Runs before the cutscene,
	/// so karts are visible during the pans.
	/// </summary>
	public virtual void SetUpKarts()
	{
		for (int i = 0; i < SPRacers.Length; i++)
		{
			SPRacers[i].timer = new Timer();
			KartMaker km = (KartMaker)gd.transform.GetComponent(typeof(KartMaker));
			SPRacers[i].rep = km.SpawnKart(KartType.Local, SPRacers[i].Kart, SPRacers[i].Wheel, SPRacers[i].Character, SPRacers[i].Hat);
			Vector3 forces = new Vector3();
			Quaternion CurrentPointRot = td.PositionPoints[0].rep.rotation;
			Vector3 CurrentPointPos = td.PositionPoints[0].rep.transform.position;
			Vector3 TargetPoint = CurrentPointPos + CurrentPointRot * Vector3.forward * (td.Scale * 1.5f) * 1.5f;
			// A time trial puts its single kart one Scale to the right of the first position
			// point.
			if (type == RaceStyle.TimeTrial)
			{
				Vector3 Side = CurrentPointRot * (Vector3.right * td.Scale);
				forces = td.PositionPoints[0].rep.position + Side;
			}
			else
			{
				// Grid slot: start 2.25×Scale behind the point, move forward (i%3)×1.5×Scale +
				// 0.75×Scale, and move (i+1)×Scale to the right. With Scale 1: i=0 is 1.5 back, 1
				// right; i=4 is level with the point, 5 right. Rows repeat every three karts while
				// each kart steps further right.
				Vector3 newPos = td.PositionPoints[0].rep.position + CurrentPointRot * Vector3.forward * (td.Scale * 1.5f) * -1.5f;
				Vector3 nextRow = CurrentPointRot * (Vector3.forward * (i % 3) * (td.Scale * 1.5f) + Vector3.forward * 0.75f * td.Scale);
				Vector3 NextCol = CurrentPointRot * (Vector3.right * (i + 1) * td.Scale);
				forces = newPos + nextRow + NextCol;
			}
			SPRacers[i].rep.position = forces;
			// Karts face 90° to the left of the point's rotation.
			SPRacers[i].rep.rotation = td.PositionPoints[0].rep.rotation * Quaternion.Euler(0, -90, 0);
			// Starting position is the array index until SortArray first runs.
			if (type != RaceStyle.TimeTrial)
				((Position_Finding)SPRacers[i].rep.GetComponent(typeof(Position_Finding))).position = i;
			if (SPRacers[i].Human == false)
			{
				((Racer_AI)SPRacers[i].rep.gameObject.AddComponent(typeof(Racer_AI))).Stupidity = SPRacers[i].aiStupidity;
			}
			else
			{
				// Humans get controller input from the InputManager entry matching HumanID, plus
				// their own camera rig.
				SPRacers[i].rep.gameObject.AddComponent(typeof(kartInput));
				SPRacers[i].rep.gameObject.AddComponent(typeof(kartInfo));
				((kartInput)SPRacers[i].rep.GetComponent(typeof(kartInput))).InputName = im.c[SPRacers[i].HumanID].inputName;
				// In the camera prefab, child 0 is the back camera and child 1 the front camera;
				// both follow this kart.
				Transform cams = (Transform)UnityEngine.Object.Instantiate((Transform)Resources.Load("Prefabs/Cameras", typeof(Transform)), td.PositionPoints[0].rep.position, Quaternion.identity);
				cams.name = "InGame Cams";
				((kartInput)SPRacers[i].rep.GetComponent(typeof(kartInput))).camLocked = true;
				((kartInput)SPRacers[i].rep.GetComponent(typeof(kartInput))).frontCamera = cams.GetChild(1).camera;
				((kartInput)SPRacers[i].rep.GetComponent(typeof(kartInput))).backCamera = cams.GetChild(0).camera;
				((Kart_Camera)cams.GetChild(0).GetComponent(typeof(Kart_Camera))).Target = SPRacers[i].rep;
				((Kart_Camera)cams.GetChild(1).GetComponent(typeof(Kart_Camera))).Target = SPRacers[i].rep;
				SPRacers[i].cameras = cams;
				// Split-screen layout depends on the controller count: more than two gives
				// quadrants, exactly two gives top and bottom halves.
				if (type != RaceStyle.TimeTrial)
				{
					if (im.c.Length > 2)
					{
						if (SPRacers[i].HumanID == 0)
							((kartInfo)SPRacers[i].rep.GetComponent(typeof(kartInfo))).screenPos = ScreenType.TopLeft;
						if (SPRacers[i].HumanID == 1)
							((kartInfo)SPRacers[i].rep.GetComponent(typeof(kartInfo))).screenPos = ScreenType.TopRight;
						if (SPRacers[i].HumanID == 2)
							((kartInfo)SPRacers[i].rep.GetComponent(typeof(kartInfo))).screenPos = ScreenType.BottomLeft;
						if (SPRacers[i].HumanID == 3)
							((kartInfo)SPRacers[i].rep.GetComponent(typeof(kartInfo))).screenPos = ScreenType.BottomRight;
					}
					if (im.c.Length == 2)
					{
						if (SPRacers[i].HumanID == 0)
							((kartInfo)SPRacers[i].rep.GetComponent(typeof(kartInfo))).screenPos = ScreenType.Top;
						if (SPRacers[i].HumanID == 1)
							((kartInfo)SPRacers[i].rep.GetComponent(typeof(kartInfo))).screenPos = ScreenType.Bottom;
					}
					// With three controllers the spare lower-right viewport (x 0.5, y 0, half
					// size) gets a spectator camera.
					if (im.c.Length == 3)
					{
						GameObject Spec = new GameObject();
						Spec.AddComponent(typeof(Camera));
						Spec.AddComponent(typeof(AudioListener));
						Spec.AddComponent(typeof(SpectatorCam));
						Spec.AddComponent(typeof(Kart_Camera));
						((Kart_Camera)Spec.GetComponent(typeof(Kart_Camera))).Distance = 7;
						((Kart_Camera)Spec.GetComponent(typeof(Kart_Camera))).Height = 1;
						((Kart_Camera)Spec.GetComponent(typeof(Kart_Camera))).PlayerHeight = 1;
						((Kart_Camera)Spec.GetComponent(typeof(Kart_Camera))).smoothTime = 0;
						((Kart_Camera)Spec.GetComponent(typeof(Kart_Camera))).rotsmoothTime = 100;
						StartCoroutine(((SpectatorCam)Spec.GetComponent(typeof(SpectatorCam))).RandomSort());
						((SpectatorCam)Spec.GetComponent(typeof(SpectatorCam))).locked = true;
						Spec.transform.name = "SpectatorCam";
						Spec.camera.rect = new Rect(0.5f, 0, 0.5f, 0.5f);
					}
				}
				// The kart's info display gets both cameras, back then front.
				Array cameraList = new Array();
				cameraList.Push(cams.GetChild(0).camera);
				cameraList.Push(cams.GetChild(1).camera);
				((kartInfo)SPRacers[i].rep.GetComponent(typeof(kartInfo))).cameras = (Camera[])cameraList.ToBuiltin(typeof(Camera));
				Players = Players + 1;
			}
		}
	}
	/// <summary>
	/// Intro sequence. A temporary camera plays the start jingle and runs every intro pan in turn,
	/// then blacks out. It then shows the race info banner for about 3 s, fades the jingle over
	/// about 1 s, and finally destroys the camera and switches State to Countdown.
	/// </summary>
	public virtual System.Collections.IEnumerator PlayCutscene()
	{
		State = Testing.CutScene;
		GameObject CutsceneCam = new GameObject();
		CutsceneCam.AddComponent(typeof(Camera));
		CutsceneCam.AddComponent(typeof(AudioSource));
		CutsceneCam.AddComponent(typeof(AudioListener));
		((AudioSource)CutsceneCam.GetComponent(typeof(AudioSource))).audio.clip = (AudioClip)Resources.Load("Music & Sounds/RaceStart", typeof(AudioClip));
		((AudioSource)CutsceneCam.GetComponent(typeof(AudioSource))).audio.Play();
		CutsceneCam.transform.position = td.IntroPans[0].StartPoint;
		CutsceneCam.transform.rotation = Quaternion.Euler(td.IntroPans[0].StartRotation);
		gd.BlackOut = false;
		// Short wait before the first pan so the fade-in from blackout is seen.
		yield return new WaitForSeconds(0.5f);
		activeraceAlpha = true;
		for (int p = 0; p < td.IntroPans.Length; p++)
		{
			yield return StartCoroutine(Play(CutsceneCam.transform, td.IntroPans[p]));
		}
		gd.BlackOut = true;
		activeraceAlpha = false;
		yield return new WaitForSeconds(0.5f);
		// A lower depth makes the race cameras render over this one while it still plays audio.
		CutsceneCam.camera.depth = -5;
		yield return new WaitForSeconds(0.5f);
		activeraceAlpha = true;
		gd.BlackOut = false;
		State = Testing.RaceInfo;
		yield return new WaitForSeconds(2.5f);
		activeraceAlpha = true;
		yield return new WaitForSeconds(0.5f);
		// Volume falls by deltaTime per frame, so from full volume this takes about one second.
		while (((AudioSource)CutsceneCam.GetComponent(typeof(AudioSource))).audio.volume > 0)
		{
			((AudioSource)CutsceneCam.GetComponent(typeof(AudioSource))).audio.volume = ((AudioSource)CutsceneCam.GetComponent(typeof(AudioSource))).audio.volume - Time.deltaTime;
			yield return null;
		}
		activeraceAlpha = false;
		yield return new WaitForSeconds(0.5f);
		Destroy(CutsceneCam);
		State = Testing.Countdown;
	}
	/// <summary>
	/// Moves cam from the pan's start pose to its end pose over TravelTime using real time, so pans
	/// run whatever the time scale. The loop stops before the fraction reaches 1, so the last frame
	/// can end just short of EndPoint; with TravelTime 0 or less nothing moves.
	/// </summary>
	public virtual System.Collections.IEnumerator Play(Transform cam, CameraPoint Clip)
	{
		float startTime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - startTime < Clip.TravelTime)
		{
			// Example: TravelTime 4 and 2 s elapsed gives fraction 0.5, the midpoint.
			cam.position = Vector3.Lerp(Clip.StartPoint, Clip.EndPoint, (Time.realtimeSinceStartup - startTime) / Clip.TravelTime);
			cam.rotation = Quaternion.Slerp(Quaternion.Euler(Clip.StartRotation), Quaternion.Euler(Clip.EndRotation), (Time.realtimeSinceStartup - startTime) / Clip.TravelTime);
			yield return null;
		}
	}
	[RPC]
	public virtual System.Collections.IEnumerator Countdown()
	{
		State = Testing.Countdown;
		activeraceAlpha = true;
		GameObject MusicHolder = new GameObject();
		MusicHolder.name = "Music Holder";
		MusicHolder.AddComponent(typeof(AudioSource));
		((AudioSource)MusicHolder.GetComponent(typeof(AudioSource))).audio.clip = td.backgroundMusic;
		((AudioSource)MusicHolder.GetComponent(typeof(AudioSource))).audio.Play();
		((AudioSource)MusicHolder.GetComponent(typeof(AudioSource))).volume = 0;
		((AudioSource)MusicHolder.GetComponent(typeof(AudioSource))).audio.loop = true;
		// The countdown sound plays from an AudioSource added to this object; SinglePlayerRace
		// destroys it a second after the start.
		gameObject.AddComponent(typeof(AudioSource));
		((AudioSource)transform.GetComponent(typeof(AudioSource))).audio.clip = (AudioClip)Resources.Load("Music & Sounds/CountDown", typeof(AudioClip));
		((AudioSource)transform.GetComponent(typeof(AudioSource))).audio.Play();
		for (int i = 3; i >= 0; i--)
		{
			CountdownText = i;
			// Each kart's startBoosting follows the count (3, 2, 1, 0), then 4 after GO.
			setStartBoost(i);
			CountdownRect = new Rect((Screen.width / 2) - (Screen.height / 1.5f / 2), (Screen.height / 2) - (Screen.height / 1.5f / 2), Screen.height / 1.5f, Screen.height / 1.5f);
			CountdownShow = true;
			yield return new WaitForSeconds(0.8f);
			CountdownShow = false;
			yield return new WaitForSeconds(0.3f);
		}
		CountdownText = -1;
		setStartBoost(4);
	}
	[RPC]
	public virtual void BeginRace()
	{
		State = Testing.RaceGUI;
		UnlockKarts();
		StartCoroutine("BeginTick");
		if (Network.isServer || (!Network.isServer && !Network.isClient))
			InvokeRepeating("CheckPlayer", 0.1f, 0.2f);
	}
	/// <summary>
	/// Copies each kart's progress from Position_Finding into its racer, then sorts SPRacers into
	/// race order. Each kart's position is then set to its new index.
	/// </summary>
	public virtual PlayerRacer[] SortArray()
	{
		Debug.Log("Starting sort");
		for (int i = 0; i < SPRacers.Length; i++)
		{
			SPRacers[i].TotalDistance = ((Position_Finding)SPRacers[i].rep.GetComponent(typeof(Position_Finding))).currentTotal;
			SPRacers[i].NextDistance = ((Position_Finding)SPRacers[i].rep.GetComponent(typeof(Position_Finding))).currentDistance;
		}
		// originalArray is the same array object as SPRacers, so sorting it reorders SPRacers in
		// place; after this, index i in SPRacers is the racer in place i.
		PlayerRacer[] originalArray = SPRacers;
		// Array.Sort is not stable, so racers that compare equal may swap order between calls.
		System.Array.Sort(originalArray, ComparePosition);
		for (int shortCar = 0; shortCar < SPRacers.Length; shortCar++)
		{
			((Position_Finding)SPRacers[shortCar].rep.GetComponent(typeof(Position_Finding))).position = shortCar;
		}
		return originalArray;
	}
	/// <summary>
	/// Race-order comparer; negative puts itemA first. Two finished racers are ranked by earlier
	/// time (minute, then second, then millisecond), and a finished racer ranks before an
	/// unfinished one. Otherwise the higher TotalDistance leads, then the lower NextDistance.
	/// Example: 3:05.200 beats 3:05.900; unfinished with totals 12 and 12 and next distances 4.5
	/// and 7.0 ranks the 4.5 one first. Equal finish times fall through to the distance checks.
	/// </summary>
	public virtual int ComparePosition(PlayerRacer itemA, PlayerRacer itemB)
	{
		Timer VA = itemA.timer;
		Timer VB = itemB.timer;
		int intA = itemA.TotalDistance;
		int intB = itemB.TotalDistance;
		float floatA = itemA.NextDistance;
		float floatB = itemB.NextDistance;
		if (!isEmpty(VA) && !isEmpty(VB))
		{
			if (VA.Minute < VB.Minute)
				return -1;
			if (VA.Minute > VB.Minute)
				return 1;
			if (VA.Minute == VB.Minute && VA.Second < VB.Second)
				return -1;
			if (VA.Minute == VB.Minute && VA.Second > VB.Second)
				return 1;
			if (VA.Minute == VB.Minute && VA.Second == VB.Second && VA.milliSecond < VB.milliSecond)
				return -1;
			if (VA.Minute == VB.Minute && VA.Second == VB.Second && VA.milliSecond > VB.milliSecond)
				return 1;
		}
		if (!isEmpty(VA) && isEmpty(VB))
			return -1;
		if (isEmpty(VA) && !isEmpty(VB))
			return 1;
		if (intA > intB)
			return -1;
		if (intA < intB)
			return 1;
		if (intA == intB && floatA < floatB)
			return -1;
		if (intA == intB && floatA > floatB)
			return 1;
		return 0;
	}
	/// <summary>
	/// Sorts SPRacers itself by points, highest first, and returns that same array.
	/// </summary>
	public virtual PlayerRacer[] sortArraybyPoint()
	{
		Debug.Log("Starting point sort");
		PlayerRacer[] points = SPRacers;
		System.Array.Sort(points, CompareCondition);
		return points;
	}
	public virtual int CompareCondition(PlayerRacer itemA, PlayerRacer itemB)
	{
		int PA = itemA.points;
		int PB = itemB.points;
		if (PA > PB)
			return -1;
		if (PA < PB)
			return 1;
		return 0;
	}
	/// <summary>
	/// Returns a UnityScript Array of every element except index player. A null input gives an
	/// empty Array, and an index outside the range keeps every element.
	/// </summary>
	public virtual Array RemoveRacer(PlayerRacer[] array, int player)
	{
		Array newArray = new Array();
		if (array != null)
		{
			for (int i = 0; i < array.Length; i++)
			{
				if (i != player)
					newArray.Push(array[i]);
			}
		}
		return newArray;
	}
	/// <summary>
	/// Runs every 0.2 s after the start. On the server it sends each remote owner its car's place
	/// and sets the local car's place directly. It records a car as finished when its lap count
	/// equals td.Laps and it has no time yet. It ends the race once every human has finished.
	/// </summary>
	public virtual void CheckPlayer()
	{
		Array newFinished = new Array();
		if (finishedSPRacers != null && finishedSPRacers.Length > 0)
			newFinished = (Array)finishedSPRacers;
		int carNumb;
		for (carNumb = 0; carNumb < SPRacers.Length; carNumb++)
		{
			if (Network.isServer)
			{
				if (SPRacers[carNumb].networkRep.guid != networkView.owner.guid)
					networkView.RPC("PosUpdate", SPRacers[carNumb].networkRep, new object[] { carNumb });
				else
					((Position_Finding)SPRacers[carNumb].rep.GetComponent(typeof(Position_Finding))).position = carNumb;
			}
			// A finished car gets a non-zero timer in the same call (StartCoroutine runs
			// FinishPlayer up to its first yield at once), so the empty-timer test counts each car
			// only once.
			if (isEmpty(SPRacers[carNumb].timer) && ((Position_Finding)SPRacers[carNumb].rep.GetComponent(typeof(Position_Finding))).Lap == td.Laps)
			{
				newFinished.Push(carNumb);
				if (SPRacers[carNumb].Human)
				{
					finishedPlayers = finishedPlayers + 1;
					// Offline, the finish is handled locally. On the server, the time is stored
					// here and FinishClient runs on the owning machine, by RPC or directly.
					if (!Network.isServer)
						StartCoroutine("FinishPlayer", carNumb);
					else
					{
						SPRacers[carNumb].timer = new Timer();
						SPRacers[carNumb].timer.Minute = OverallTimer.Minute;
						SPRacers[carNumb].timer.Second = OverallTimer.Second;
						SPRacers[carNumb].timer.milliSecond = OverallTimer.milliSecond;
						if (SPRacers[carNumb].networkRep.guid != networkView.owner.guid)
							networkView.RPC("FinishClient", SPRacers[carNumb].networkRep);
						else
							StartCoroutine(FinishClient());
					}
				}
				else
					FinishAI(carNumb);
			}
		}
		finishedSPRacers = (int[])newFinished.ToBuiltin(typeof(int));
		// Outside time trials CheckPlayer keeps running after the scoreboard opens, so this keeps
		// calling FinishRace until Submit changes State to NextMenu.
		if (finishedPlayers == Players && State != Testing.NextMenu)
			FinishRace();
	}
	/// <summary>
	/// Finishes a local human: stores the overall time, hands the kart to AI control, and hides its
	/// info. After 2 s it swings the front camera round until Distance passes -6.5. Each frame
	/// takes off 10×fixedDeltaTime; with 0.02 that is 0.2, so a Distance of 5 needs about 58
	/// frames.
	/// </summary>
	public virtual System.Collections.IEnumerator FinishPlayer(int i)
	{
		if (!SPRacers[i].Human)
			Debug.Log("This racer is an AI! Something's gone wrong!");
		else
		{
			Debug.Log(("Player " + i + " has finished the race"));
			SPRacers[i].timer = new Timer();
			SPRacers[i].timer.Minute = OverallTimer.Minute;
			SPRacers[i].timer.Second = OverallTimer.Second;
			SPRacers[i].timer.milliSecond = OverallTimer.milliSecond;
			SPRacers[i].rep.gameObject.AddComponent(typeof(Racer_AI));
			Destroy((kartInput)SPRacers[i].rep.GetComponent(typeof(kartInput)));
			((kartInfo)SPRacers[i].rep.GetComponent(typeof(kartInfo))).hidden = true;
			yield return new WaitForSeconds(2);
			SPRacers[i].cameras.GetChild(0).camera.enabled = false;
			SPRacers[i].cameras.GetChild(1).camera.enabled = true;
			while (((Kart_Camera)SPRacers[i].cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).Distance > -6.5f)
			{
				((Kart_Camera)SPRacers[i].cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).Distance = ((Kart_Camera)SPRacers[i].cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).Distance - Time.fixedDeltaTime * 10;
				((Kart_Camera)SPRacers[i].cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).Height = Mathf.Lerp(((Kart_Camera)SPRacers[i].cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).Height, 1, Time.fixedDeltaTime);
				((Kart_Camera)SPRacers[i].cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).PlayerHeight = Mathf.Lerp(((Kart_Camera)SPRacers[i].cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).PlayerHeight, 1, Time.fixedDeltaTime);
				((Kart_Camera)SPRacers[i].cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).sideAmount = Mathf.Lerp(((Kart_Camera)SPRacers[i].cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).sideAmount, -1.9f, Time.fixedDeltaTime);
				yield return null;
			}
		}
	}
	/// <summary>
	/// Same finish sequence as FinishPlayer, applied to the Race_Client's own racer. It is started
	/// by reference, so StopCoroutine("FinishPlayer") does not stop it.
	/// </summary>
	public virtual System.Collections.IEnumerator FinishClient()
	{
		Debug.Log("Client has finished the race");
		((Race_Client)transform.GetComponent(typeof(Race_Client))).me.timer = new Timer();
		((Race_Client)transform.GetComponent(typeof(Race_Client))).me.timer.Minute = OverallTimer.Minute;
		((Race_Client)transform.GetComponent(typeof(Race_Client))).me.timer.Second = OverallTimer.Second;
		((Race_Client)transform.GetComponent(typeof(Race_Client))).me.timer.milliSecond = OverallTimer.milliSecond;
		((Race_Client)transform.GetComponent(typeof(Race_Client))).me.rep.gameObject.AddComponent(typeof(Racer_AI));
		Destroy((kartInput)((Race_Client)transform.GetComponent(typeof(Race_Client))).me.rep.GetComponent(typeof(kartInput)));
		((kartInfo)((Race_Client)transform.GetComponent(typeof(Race_Client))).me.rep.GetComponent(typeof(kartInfo))).hidden = true;
		yield return new WaitForSeconds(2);
		((Race_Client)transform.GetComponent(typeof(Race_Client))).me.cameras.GetChild(0).camera.enabled = false;
		((Race_Client)transform.GetComponent(typeof(Race_Client))).me.cameras.GetChild(1).camera.enabled = true;
		while (((Kart_Camera)((Race_Client)transform.GetComponent(typeof(Race_Client))).me.cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).Distance > -6.5f)
		{
			((Kart_Camera)((Race_Client)transform.GetComponent(typeof(Race_Client))).me.cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).Distance = ((Kart_Camera)((Race_Client)transform.GetComponent(typeof(Race_Client))).me.cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).Distance - Time.fixedDeltaTime * 10;
			((Kart_Camera)((Race_Client)transform.GetComponent(typeof(Race_Client))).me.cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).Height = Mathf.Lerp(((Kart_Camera)((Race_Client)transform.GetComponent(typeof(Race_Client))).me.cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).Height, 1, Time.fixedDeltaTime);
			((Kart_Camera)((Race_Client)transform.GetComponent(typeof(Race_Client))).me.cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).PlayerHeight = Mathf.Lerp(((Kart_Camera)((Race_Client)transform.GetComponent(typeof(Race_Client))).me.cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).PlayerHeight, 1, Time.fixedDeltaTime);
			((Kart_Camera)((Race_Client)transform.GetComponent(typeof(Race_Client))).me.cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).sideAmount = Mathf.Lerp(((Kart_Camera)((Race_Client)transform.GetComponent(typeof(Race_Client))).me.cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).sideAmount, -1.9f, Time.fixedDeltaTime);
			yield return null;
		}
	}
	/// <summary>
	/// Stores the overall time as an AI racer's finish time; finishedAI counts up in both branches.
	/// </summary>
	public virtual void FinishAI(int i)
	{
		if (SPRacers[i].Human)
			Debug.Log("This racer is HUMAN! Something's gone wrong!");
		else
		{
			Debug.Log("AI " + i + " has finished the race");
			SPRacers[i].timer = new Timer();
			SPRacers[i].timer.Minute = OverallTimer.Minute;
			SPRacers[i].timer.Second = OverallTimer.Second;
			SPRacers[i].timer.milliSecond = OverallTimer.milliSecond;
		}
		finishedAI = finishedAI + 1;
	}
	[RPC]
	public virtual void FinishRace()
	{
		StopCoroutine("FinishPlayer");
		currentSelection = 0;
		if (type == RaceStyle.TimeTrial)
		{
			CancelInvoke("CheckPlayer");
			StopCoroutine("BeginTick");
		}
		State = Testing.ScoreBoard;
	}
	/// <summary>
	/// Releases every kart. Only humans have kartInfo and cameras, and those checks keep the
	/// kartInput access to human karts.
	/// </summary>
	public virtual void UnlockKarts()
	{
		for (int i = 0; i < SPRacers.Length; i++)
		{
			((kartScript)SPRacers[i].rep.GetComponent(typeof(kartScript))).locked = false;
			if ((kartInfo)SPRacers[i].rep.GetComponent(typeof(kartInfo)) != null)
				((kartInfo)SPRacers[i].rep.GetComponent(typeof(kartInfo))).hidden = false;
			if (SPRacers[i].cameras != null)
				((kartInput)SPRacers[i].rep.GetComponent(typeof(kartInput))).camLocked = false;
		}
	}
	/// <summary>
	/// Advances OverallTimer each frame from local copies of its starting value, so other writes to
	/// OverallTimer while this runs are overwritten. Example: 59 s 990 ms plus a 16.7 ms frame
	/// gives 1006 ms, then 6 ms and 60 s, then minute + 1 and 0 s.
	/// </summary>
	public virtual System.Collections.IEnumerator BeginTick()
	{
		int minutes = OverallTimer.Minute;
		int seconds = OverallTimer.Second;
		int milliseconds = OverallTimer.milliSecond;
		while (true)
		{
			// The time is built up from Time.deltaTime, so it stops while timeScale is 0 during a
			// pause. The cast drops fractions of a millisecond each frame. With a frame over one
			// second, milliseconds could stay at 1000 or more after a single subtraction.
			milliseconds = (int)(milliseconds + Time.deltaTime * 1000);
			if (milliseconds >= 1000)
			{
				milliseconds = milliseconds - 1000;
				seconds = seconds + 1;
			}
			if (seconds >= 60)
			{
				seconds = seconds - 60;
				minutes = minutes + 1;
			}
			OverallTimer.Minute = minutes;
			OverallTimer.Second = seconds;
			OverallTimer.milliSecond = milliseconds;
			yield return null;
		}
	}
	public virtual void StopTick()
	{
		StopCoroutine("BeginTick");
	}
	/// <summary>
	/// Ends the current race. It stops sorting, finish checks and the clock, and adds 15 minus the
	/// array index to each racer's points (first +15, twelfth +4). It then counts the race and
	/// either closes the cup after the fourth or prepares the next track. Points follow the order
	/// left by the last SortArray.
	/// </summary>
	public virtual System.Collections.IEnumerator StartNextRace()
	{
		if (type != RaceStyle.TimeTrial)
			CancelInvoke("SortArray");
		CancelInvoke("CheckPlayer");
		StopCoroutine("BeginTick");
		for (int i = 0; i < SPRacers.Length; i++)
			SPRacers[i].points = SPRacers[i].points + (15 - i);
		SinglePlayer_Script sps = (SinglePlayer_Script)transform.GetComponent(typeof(SinglePlayer_Script));
		sps.totalRaces = sps.totalRaces + 1;
		// After the fourth non-time-trial race the racers are sorted by points. Four races at most
		// 15 each make 60 the highest total reachable from these awards.
		if (type != RaceStyle.TimeTrial && sps.totalRaces == 4)
		{
			SPRacers = sortArraybyPoint();
			if (type == RaceStyle.GrandPrix)
			{
				for (int pos = 0; pos < SPRacers.Length; pos++)
				{
					// Setting pos to 13 ends the loop once the first human is found.
					if (SPRacers[pos].Human == true && SPRacers[pos].HumanID == 0)
					{
						Player1 = pos;
						pos = 13;
					}
				}
				// First place saves Perfect with 60 points, otherwise Gold unless Perfect is
				// already stored. Second saves Silver and third Bronze, only when no higher rank
				// is stored. The key is the cup name plus a class tag for Difficulty 0 to 3.
				if (Player1 == 0)
				{
					if (SPRacers[Player1].points == 60)
					{
						if (sps.Difficulty == 0)
							PlayerPrefs.SetString((gd.Tournaments[sps.nextCup].Name + "[50cc]"), "Perfect");
						if (sps.Difficulty == 1)
							PlayerPrefs.SetString((gd.Tournaments[sps.nextCup].Name + "[100cc]"), "Perfect");
						if (sps.Difficulty == 2)
							PlayerPrefs.SetString((gd.Tournaments[sps.nextCup].Name + "[150cc]"), "Perfect");
						if (sps.Difficulty == 3)
							PlayerPrefs.SetString((gd.Tournaments[sps.nextCup].Name + "[Insane]"), "Perfect");
					}
					else if (gd.Tournaments[sps.nextCup].LastRank[sps.Difficulty] != "Perfect")
					{
						if (sps.Difficulty == 0)
							PlayerPrefs.SetString((gd.Tournaments[sps.nextCup].Name + "[50cc]"), "Gold");
						if (sps.Difficulty == 1)
							PlayerPrefs.SetString((gd.Tournaments[sps.nextCup].Name + "[100cc]"), "Gold");
						if (sps.Difficulty == 2)
							PlayerPrefs.SetString((gd.Tournaments[sps.nextCup].Name + "[150cc]"), "Gold");
						if (sps.Difficulty == 3)
							PlayerPrefs.SetString((gd.Tournaments[sps.nextCup].Name + "[Insane]"), "Gold");
					}
				}
				if (Player1 == 1 && gd.Tournaments[sps.nextCup].LastRank[sps.Difficulty] != "Perfect" && gd.Tournaments[sps.nextCup].LastRank[sps.Difficulty] != "Gold")
				{
					if (sps.Difficulty == 0)
						PlayerPrefs.SetString((gd.Tournaments[sps.nextCup].Name + "[50cc]"), "Silver");
					if (sps.Difficulty == 1)
						PlayerPrefs.SetString((gd.Tournaments[sps.nextCup].Name + "[100cc]"), "Silver");
					if (sps.Difficulty == 2)
						PlayerPrefs.SetString((gd.Tournaments[sps.nextCup].Name + "[150cc]"), "Silver");
					if (sps.Difficulty == 3)
						PlayerPrefs.SetString((gd.Tournaments[sps.nextCup].Name + "[Insane]"), "Silver");
				}
				if (Player1 == 2 && gd.Tournaments[sps.nextCup].LastRank[sps.Difficulty] != "Perfect" && gd.Tournaments[sps.nextCup].LastRank[sps.Difficulty] != "Gold" && gd.Tournaments[sps.nextCup].LastRank[sps.Difficulty] != "Silver")
				{
					if (sps.Difficulty == 0)
						PlayerPrefs.SetString((gd.Tournaments[sps.nextCup].Name + "[50cc]"), "Bronze");
					if (sps.Difficulty == 1)
						PlayerPrefs.SetString((gd.Tournaments[sps.nextCup].Name + "[100cc]"), "Bronze");
					if (sps.Difficulty == 2)
						PlayerPrefs.SetString((gd.Tournaments[sps.nextCup].Name + "[150cc]"), "Bronze");
					if (sps.Difficulty == 3)
						PlayerPrefs.SetString((gd.Tournaments[sps.nextCup].Name + "[Insane]"), "Bronze");
				}
			}
			// Blacks out for 0.5 s, then loads the WinScreen scene.
			gd.BlackOut = true;
			yield return new WaitForSeconds(0.5f);
			Debug.Log("You win!");
			Application.LoadLevel("WinScreen");
			yield return new WaitForSeconds(0.5f);
			gd.BlackOut = false;
		}
		else
		{
			// Grand prix moves to the following track. A custom race clears nextTrack to -1 and
			// shows Level_Select until something sets a track.
			if (type == RaceStyle.GrandPrix)
				sps.nextTrack = sps.nextTrack + 1;
			if (type == RaceStyle.CustomRace)
			{
				sps.nextTrack = -1;
				transform.gameObject.AddComponent(typeof(Level_Select));
				yield return null;
				while (sps.nextTrack == -1)
				{
					((Level_Select)transform.GetComponent(typeof(Level_Select))).hidden = false;
					yield return null;
				}
				Destroy((Level_Select)transform.GetComponent(typeof(Level_Select)));
			}
			gd.BlackOut = true;
			yield return new WaitForSeconds(0.5f);
			Debug.Log(("SPRacers length:" + SPRacers.Length));
			// Blacks out, then clears RaceStarted on the SinglePlayer_Script.
			sps.RaceStarted = false;
		}
	}
	public virtual void OutLineLabel(Rect pos, string text, float Distance)
	{
		OutLineLabel(pos, text, Distance, Color.black);
	}
	/// <summary>
	/// Draws an outline by drawing the text four times, offset Distance px (at least 1) right,
	/// down, left and up, in Colour. It then draws the text on top in the style's own colour with
	/// Colour's alpha. Example: Distance 2 gives ±2 px offsets.
	/// </summary>
	public virtual void OutLineLabel(Rect pos, string text, float Distance, Color Colour)
	{
		Distance = Mathf.Clamp(Distance, 1, float.PositiveInfinity);
		GUIStyle sil = new GUIStyle(GUI.skin.GetStyle("Special Label"));
		sil.normal.textColor = Colour;
		GUI.Label(new Rect(pos.x + Distance, pos.y, pos.width, pos.height), text, sil);
		GUI.Label(new Rect(pos.x, pos.y + Distance, pos.width, pos.height), text, sil);
		GUI.Label(new Rect(pos.x - Distance, pos.y, pos.width, pos.height), text, sil);
		GUI.Label(new Rect(pos.x, pos.y - Distance, pos.width, pos.height), text, sil);
		GUIStyle sil0 = new GUIStyle(GUI.skin.GetStyle("Special Label"));
		sil0.normal.textColor = new Color(sil0.normal.textColor.r, sil0.normal.textColor.g, sil0.normal.textColor.b, Colour.a);
		GUI.Label(pos, text, sil0);
	}
	/// <summary>
	/// Same outline drawing as OutLineLabel, but with the skin's plain Label style.
	/// </summary>
	public virtual void OutLineLabel2(Rect pos, string text, float Distance, Color Colour)
	{
		Distance = Mathf.Clamp(Distance, 1, float.PositiveInfinity);
		GUIStyle sil = new GUIStyle(GUI.skin.GetStyle("Label"));
		sil.normal.textColor = Colour;
		GUI.Label(new Rect(pos.x + Distance, pos.y, pos.width, pos.height), text, sil);
		GUI.Label(new Rect(pos.x, pos.y + Distance, pos.width, pos.height), text, sil);
		GUI.Label(new Rect(pos.x - Distance, pos.y, pos.width, pos.height), text, sil);
		GUI.Label(new Rect(pos.x, pos.y - Distance, pos.width, pos.height), text, sil);
		GUIStyle sil0 = new GUIStyle(GUI.skin.GetStyle("Label"));
		sil0.normal.textColor = new Color(sil0.normal.textColor.r, sil0.normal.textColor.g, sil0.normal.textColor.b, Colour.a);
		GUI.Label(pos, text, sil0);
	}
	/// <summary>
	/// Tests whether the mouse lies inside a GUI rect, edges included. Mouse y counts from the
	/// bottom and GUI y from the top, so it is flipped: at 1080 px height, mouse y 1000 is GUI y
	/// 80.
	/// </summary>
	public virtual bool WithinBounds(Rect Area)
	{
		if (Input.mousePosition.x >= Area.x && Input.mousePosition.x <= Area.x + Area.width && Screen.height - Input.mousePosition.y >= Area.y && Screen.height - Input.mousePosition.y <= Area.y + Area.height)
			return true;
		else
			return false;
	}
	/// <summary>
	/// A time of 0:00.000 means no finish was recorded; ComparePosition, CheckPlayer and the
	/// scoreboard all rely on this.
	/// </summary>
	public virtual bool isEmpty(Timer timer)
	{
		int a = timer.Minute;
		int b = timer.Second;
		int c = timer.milliSecond;
		if (a == 0 && b == 0 && c == 0)
			return true;
		else
			return false;
	}
	/// <summary>
	/// Releases keyLock after 0.2 s of scaled time.
	/// </summary>
	public virtual System.Collections.IEnumerator keyWait()
	{
		yield return new WaitForSeconds(0.2f);
		keyLock = false;
	}
	/// <summary>
	/// Offline, every kart gets the value; when networked, only this machine's own kart does.
	/// </summary>
	public virtual void setStartBoost(int val)
	{
		if (!Network.isServer && !Network.isClient)
		{
			for (int i = 0; i < SPRacers.Length; i++)
				((kartScript)SPRacers[i].rep.GetComponent(typeof(kartScript))).startBoosting = val;
		}
		else
			((kartScript)((Race_Client)transform.GetComponent(typeof(Race_Client))).me.rep.GetComponent(typeof(kartScript))).startBoosting = val;
	}
}
