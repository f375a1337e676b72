/*
 * Runs one kart race from setup to results: it spawns karts, plays an intro flythrough and a
 * 3-2-1-GO countdown, times the race, ranks racers, detects finishers and draws every race screen
 * through OnGUI. Control runs as a chain of coroutines (SinglePlayerRace → SetUpKarts →
 * PlayCutscene → Countdown → BeginRace), and the State field tells OnGUI which screen to draw at
 * each step. Once the race starts, SortArray and CheckPlayer repeat every 0.2 s on timers.
 * SortArray reorders the shared SPRacers array in place, so an index into it names a racing
 * position, not a fixed racer. Online, the server ranks and detects finishers, and clients react
 * through RPCs.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Race_Master : MonoBehaviour
{
	/// <summary>
	/// When set, Start builds a random 12-racer field by itself, and OnGUI skips the race-number
	/// banner and the next-round menu.
	/// </summary>
	public bool DebugMode = false;
	/// <summary>
	/// Race mode. It selects spawn layout, whether crates and live ranking are used, scoreboard
	/// layout, menu options and how the race ends.
	/// </summary>
	public RaceStyle type;
	/// <summary>
	/// Current phase. OnGUI draws only the screens whose branch matches it, and the coroutines
	/// advance it from CutScene through RaceInfo, Countdown and RaceGUI to ScoreBoard and NextMenu.
	/// </summary>
	public Testing State = Testing.Race;
	/// <summary>
	/// Track layout: spawn points, intro camera pans, lap count, scale and music.
	/// </summary>
	TrackData td;
	/// <summary>
	/// Shared game data: character, kart and tournament tables, the BlackOut fade flag and Exit.
	/// </summary>
	CurrentGameData gd;
	/// <summary>
	/// Controller list. im.c[0] drives every menu, and im.c[HumanID] is bound to each human kart.
	/// </summary>
	InputManager im;
	
	//GUI-----------
	int CountdownText;
	/// <summary>
	/// Screen rect of the countdown digit. Countdown resets it each second, then OnGUI eases it
	/// toward a smaller centred square.
	/// </summary>
	Rect CountdownRect;
	/// <summary>
	/// True while a countdown digit should fade in and false while it fades out. OnGUI eases
	/// CountdownAlpha toward 255 or 0 to match.
	/// </summary>
	bool CountdownShow;
	float CountdownAlpha;
	/// <summary>
	/// Target for raceGUIAlpha: true eases it up, false eases it down to 0. It is used as the alpha
	/// of the cutscene preview and the race banner.
	/// </summary>
	bool activeraceAlpha;
	float raceGUIAlpha;
	/// <summary>
	/// Width of the track preview picture. Start and OnGUI set it again from the current screen
	/// size.
	/// </summary>
	float idealWidth = Screen.width/3f;
	//---------------
	
	[HideInInspector]
	public Timer OverallTimer;
	
	/// <summary>
	/// Racers in the current order. After SortArray runs, index 0 is the leader. Each entry holds
	/// the spawned kart (rep), its finish timer and its cup points.
	/// </summary>
	[System.NonSerialized]
	public PlayerRacer[] SPRacers;
	/// <summary>
	/// Indices of racers that have finished, rebuilt by CheckPlayer on every call.
	/// </summary>
	[System.NonSerialized]
	public int[] finishedSPRacers;

	/// <summary>
	/// Number of human karts. SetUpKarts counts them, and CheckPlayer compares finishedPlayers with
	/// it to end an offline race.
	/// </summary>
	[HideInInspector]
	public int Players;
	[HideInInspector]
	public int finishedPlayers;
	/// <summary>
	/// Counts calls to FinishAI.
	/// </summary>
	[HideInInspector]
	public int finishedAI;
	/// <summary>
	/// After the last race of a cup, the index of controller 0's racer in the table sorted by
	/// points. 0 is first place. The start boost in OnGUI also uses it to pick a kart.
	/// </summary>
	[HideInInspector]
	public int Player1;
	
	/// <summary>
	/// Set on the server when the first human finishes while others still race, so AutoEndRace is
	/// started only once.
	/// </summary>
	bool minuteTimer; //One minute timer while online racing
	
	/// <summary>
	/// Highlighted entry in the next-round or pause menu. Both menus share it, so each resets it to
	/// 0 when it opens.
	/// </summary>
	[HideInInspector]
	public int currentSelection;
	/// <summary>
	/// Blocks further menu steps until it is released: by keyWait after 0.2 s in the next-round
	/// menu, or when the stick returns to centre in the pause menu.
	/// </summary>
	bool keyLock;
	/// <summary>
	/// Start-boost amount. OnGUI applies it once to Player1's kart when the race GUI first shows,
	/// and missOut then blocks a repeat. SinglePlayerRace resets both fields.
	/// </summary>
	float addBoost;
	bool missOut;
	
	float lastTime; //To calculate pause time, so it can be removed from final time
	
	bool Paused; //Race is paused
	bool pausedLock; //Dont allow pause button to be thrown again while locked (DIFFERENT TO KEYLOCK)
	
	/// <summary>
	/// Gets the sibling components and the track. In debug mode it also starts a test race on its
	/// own.
	/// </summary>
	public virtual void Start () {
		gd = (CurrentGameData)transform.GetComponent(typeof(CurrentGameData));
		im = (InputManager)transform.GetComponent(typeof(InputManager));
		td = (TrackData)GameObject.Find("Track Manager").GetComponent(typeof(TrackData));
		idealWidth = Screen.width/3f;
		
		if( DebugMode){
			// A test race needs at least one intro pan and one spawn point, because PlayCutscene
			// and SetUpKarts read element 0 of each.
			if((td.IntroPans != null && td.IntroPans.Length > 0) && (td.PositionPoints != null && td.PositionPoints.Length > 0))
			{
				if(State == Testing.Race)
				{
					//Create a random character race array.. 12 times
					SPRacers = new PlayerRacer[12];
					// Index 11 is made the only human and is bound to controller 0. The other 11
					// are AI racers with random character, hat, kart and wheel.
					for(int i=0;i<12;i++){
						SPRacers[i] = new PlayerRacer();
						if(i==11){
							SPRacers[i].Human=true;
							SPRacers[i].HumanID=0;
						}else{
							SPRacers[i].Human=false;
						}
						CurrentGameData _gd = (CurrentGameData)GameObject.Find("GameData").GetComponent(typeof(CurrentGameData));
						// Random.Range with integer bounds excludes the upper bound, so each pick
						// is a valid index into its table.
						SPRacers[i].Character = Random.Range(0, _gd.Characters.Length);
						SPRacers[i].Hat = Random.Range(0, _gd.Hats.Length);
						SPRacers[i].Kart = Random.Range(0, _gd.Karts.Length);
						SPRacers[i].Wheel = Random.Range(0, _gd.Wheels.Length);
						SPRacers[i].timer = new Timer();
					}
					// Started only for State Race. Other debug states load the references and stop
					// there.
					StartCoroutine(SinglePlayerRace());
				}
			}else{
				Debug.Log("Track Error! Make sure everything is set up!");
			}
		}
	}
	
	/// <summary>
	/// Online start, called by RPC. It skips kart setup, the cutscene and the countdown, and starts
	/// live ranking and the race clock at once.
	/// </summary>
	[RPC]
	public virtual void MultiplayerRace () {
		
		gd = (CurrentGameData)transform.GetComponent(typeof(CurrentGameData));
		td = (TrackData)GameObject.Find("Track Manager").GetComponent(typeof(TrackData));
		OverallTimer = new Timer();
		// SortArray runs immediately and then every 0.2 s until FinishRace or FinishNetworkRace
		// cancels it.
		InvokeRepeating("SortArray", 0, 0.2f);
		BeginRace();
	}
	
	/// <summary>
	/// Main offline race sequence. Each yield waits for the previous stage to end, so karts exist
	/// before the cutscene and the countdown ends before BeginRace unlocks them.
	/// </summary>
	public virtual IEnumerator SinglePlayerRace () {
		
		gd = (CurrentGameData)transform.GetComponent(typeof(CurrentGameData));
		td = (TrackData)GameObject.Find("Track Manager").GetComponent(typeof(TrackData));
		if(type == RaceStyle.TimeTrial){
			// Time trials remove every object tagged Crate.
			GameObject[] objs = GameObject.FindGameObjectsWithTag("Crate"); 
			for (int i=0;i<objs.Length;i++) Destroy(objs[i]); 
		}
		// A fresh clock each race. BeginTick counts up from whatever this Timer holds.
		OverallTimer = new Timer();
		//Secret Kart Boost
		addBoost=0;
		missOut=false;
		
		// Waits one frame before spawning.
		yield return null;
		yield return StartCoroutine(SetUpKarts());
		yield return StartCoroutine(PlayCutscene());
		if(type != RaceStyle.TimeTrial){
			// Time trials skip live ranking, because with one racer there is nothing to sort.
			InvokeRepeating("SortArray", 0, 0.2f);
		}
		yield return StartCoroutine(Countdown());
		BeginRace();
		// In a time trial only SPRacers[0] is given a held power-up, value 3.
		if(type == RaceStyle.TimeTrial){
			((kartItem)SPRacers[0].rep.GetComponent(typeof(kartItem))).inUse = true;
			((kartItem)SPRacers[0].rep.GetComponent(typeof(kartItem))).heldPowerUp = 3;
		}
		
		yield return new WaitForSeconds(1);
		// Removes the AudioSource that Countdown added for the countdown sound.
		Destroy((AudioSource)transform.GetComponent(typeof(AudioSource)));
	}
	
	/// <summary>
	/// Draws the screen for the current State each GUI event. It also handles menu input, the start
	/// boost and the pause toggle. Timer-driven easing is done here, scaled by Time.deltaTime.
	/// </summary>
	public virtual void OnGUI(){
		GUI.skin = (GUISkin)Resources.Load("GUISkins/Main Menu", typeof(GUISkin));
		
		// Single-player script that holds the race counter, next cup and track, and difficulty.
		// The screens below read it.
		SinglePlayer_Script ts = (SinglePlayer_Script)transform.GetComponent(typeof(SinglePlayer_Script));
		if(activeraceAlpha){
			// Eases toward 256 at a rate of 5 × deltaTime. The value is cast to a byte for the
			// colour alpha.
			raceGUIAlpha = Mathf.Lerp(raceGUIAlpha, 256, Time.deltaTime*5);
		}else{
			raceGUIAlpha = Mathf.Lerp(raceGUIAlpha, 0, Time.deltaTime*5);
		}
		Texture2D texture;
		float aspect;
		Rect position;
		if(State == Testing.CutScene){
			GUI.color = new Color32(255,255,255,(byte)raceGUIAlpha);
			idealWidth = Screen.width/3f;
			// -1 means no current track, so no preview is drawn.
			if(gd.currentTrack != -1)
			{
				texture = gd.Tournaments[gd.currentCup].Tracks[gd.currentTrack].Preview;
				aspect = idealWidth / texture.width;
				// Scaled to a third of the screen width and placed 20 px from the right edge. The
				// y value puts the picture's bottom one picture-height above the screen bottom.
				position = new Rect(Screen.width - idealWidth - 20, Screen.height - (texture.height * aspect)*2,idealWidth, texture.height * aspect);
				
				UnityEngine.GUI.DrawTexture(position, texture);
			}
		}
		if(State == Testing.RaceInfo){
			if(!DebugMode){
				GUI.color = new Color32(255,255,255,(byte)raceGUIAlpha);
				// Banner for the race number in the cup. totalRaces counts races already finished,
				// so the first race loads texture "1".
				if(type != RaceStyle.TimeTrial)
					texture = (Texture2D)Resources.Load("UI Textures/Level Selection/"+(ts.totalRaces+1), typeof(Texture2D));
				else
					texture = (Texture2D)Resources.Load("UI Textures/Level Selection/TimeTrial", typeof(Texture2D));
				// The banner spans the width less 10 px on each side and sits on the bottom edge.
				idealWidth = Screen.width-20;
				aspect = idealWidth / texture.width;
				position = new Rect(10, Screen.height - (texture.height * aspect),(Screen.width-20), texture.height * aspect);
				
				UnityEngine.GUI.DrawTexture(position, texture);
			}
		}
		if(State == Testing.Countdown){
			GUI.color = new Color32(255,255,255,(byte)CountdownAlpha);
			Texture2D cText = null;
			// CountdownText runs 3, 2, 1, 0 during Countdown, and 0 shows GO. -1, set when the
			// countdown ends, draws nothing.
			if(CountdownText == 0){
				cText = (Texture2D)Resources.Load("UI Textures/CountDown/GO", typeof(Texture2D));
			}else if (CountdownText != -1) {
				cText = (Texture2D)Resources.Load("UI Textures/CountDown/"+CountdownText, typeof(Texture2D));
			}
			if(cText != null){
				UnityEngine.GUI.DrawTexture(CountdownRect, cText, ScaleMode.ScaleToFit);
			}
			// Both rects are centred squares, so this shrink stays centred. On a 1920×1080 screen
			// the rect starts as 720×720 at (600,180) and eases toward 360×360 at (780,360).
			CountdownRect.x = Mathf.Lerp(CountdownRect.x, Screen.width/2 - ((Screen.height/6f)),Time.deltaTime);
			CountdownRect.y = Mathf.Lerp(CountdownRect.y, Screen.height/2 - ((Screen.height/6f)),Time.deltaTime);
			CountdownRect.width = Mathf.Lerp(CountdownRect.width, Screen.height/3f,Time.deltaTime);
			CountdownRect.height = Mathf.Lerp(CountdownRect.height, Screen.height/3f,Time.deltaTime);
			if(CountdownShow){
				CountdownAlpha = Mathf.Lerp(CountdownAlpha, 255, Time.deltaTime*10);
			}else{
				CountdownAlpha = Mathf.Lerp(CountdownAlpha, 0, Time.deltaTime*10);
			}
			// Fades the looping track music in from the 0 volume Countdown sets. It rises by
			// deltaTime/4 on each call until it reaches 0.25.
			if((GameObject.Find("Music Holder") != null) 
				&& (((AudioSource)GameObject.Find("Music Holder").GetComponent(typeof(AudioSource))).volume < 0.25f)){
				((AudioSource)GameObject.Find("Music Holder").GetComponent(typeof(AudioSource))).volume = ((AudioSource)GameObject.Find("Music Holder").GetComponent(typeof(AudioSource))).volume + Time.deltaTime/4;
			}
		}
		if(State == Testing.RaceGUI){
			activeraceAlpha = true;
			//SECRET RACE CHEAT
			if(addBoost != 0  && !missOut){
				Debug.Log("START BOOST!");
				((kartScript)SPRacers[Player1].rep.GetComponent(typeof(kartScript))).Boost(addBoost);
				missOut = true;
			}
			//--------------
			
			GUIStyle style = new GUIStyle(GUI.skin.GetStyle("Special Box"));
			
			float width = Screen.width/10f;
			float height = Screen.height/16f;
			
			// Only time trials show the running clock on screen. Other modes leave the race HUD to
			// the kart components.
			if(type == RaceStyle.TimeTrial){
				OutLineLabel(new Rect(20+(width/2), Screen.height-20 - (height*1.5f),(width*1.75f)+10, height), OverallTimer.ToString(), 2f);
			}
		}
		
		
		//Race Scoreboard
		if(State == Testing.ScoreBoard){
			// Backing panel: half the screen wide, 14/16 of the screen tall, starting one
			// sixteenth down.
			texture = (Texture2D)Resources.Load("UI Textures/GrandPrix Positions/Backing", typeof(Texture2D));
			position = new Rect(Screen.width/2f - Screen.height/16f, Screen.height/16f, Screen.width/2f, (Screen.height/16f)*14);
			UnityEngine.GUI.DrawTexture(position, texture);
			Color txtColour = Color.black;
			// A time trial compares with the track's stored best. After FinishRace saves a new
			// best, tT holds the same time, so the all-≤ clause matches and still reports a new
			// best.
			if(type == RaceStyle.TimeTrial)
			{
				// Best time for the track just raced. An all-zero timer means none is recorded
				// yet.
				Timer tT = gd.Tournaments[ts.nextCup].Tracks[ts.nextTrack].BestTrackTime;
				if(isEmpty(tT) || OverallTimer.Minute<tT.Minute || (OverallTimer.Minute <= tT.Minute && OverallTimer.Second < tT.Second)
					|| (OverallTimer.Minute <= tT.Minute && OverallTimer.Second <= tT.Second && OverallTimer.milliSecond <= tT.milliSecond))
				{
					OutLineLabel2(new Rect(Screen.width/2f, 2 * (Screen.height/16f), Screen.width/2f - Screen.height/16f, (Screen.height/16f)*14), ("New Best Time!!!"),2, Color.green);
				}else{
					OutLineLabel2(new Rect(Screen.width/2f, 2 * (Screen.height/16f), Screen.width/2f - Screen.height/16f, (Screen.height/16f)*14), ("You Lost!!!"),2, Color.red);
				}
				OutLineLabel2(new Rect(Screen.width/2f, 3 * (Screen.height/16f), Screen.width/2f - Screen.height/16f, (Screen.height/16f)*14), ("Best Time"),2, txtColour);
				OutLineLabel2(new Rect(Screen.width/2f, 4 * (Screen.height/16f), Screen.width/2f - Screen.height/16f, (Screen.height/16f)*14), (tT.ToString()),2, txtColour);
				OutLineLabel2(new Rect(Screen.width/2f, 5 * (Screen.height/16f), Screen.width/2f - Screen.height/16f, (Screen.height/16f)*14), ("Your Time"),2, txtColour);
				OutLineLabel2(new Rect(Screen.width/2f, 6 * (Screen.height/16f), Screen.width/2f - Screen.height/16f, (Screen.height/16f)*14), (OverallTimer.ToString()),2, txtColour);
			}else{
				// The group makes the row rects below relative to the panel.
				UnityEngine.GUI.BeginGroup(position);
				
				// SPRacers is in finishing order after FinishRace's final sort, so row i is place
				// i+1.
				for(int i=0;i<SPRacers.Length;i++){
					Texture2D Pos = (Texture2D)Resources.Load("UI Textures/GrandPrix Positions/"+(i+1), typeof(Texture2D));
					Texture2D PosSel = (Texture2D)Resources.Load("UI Textures/GrandPrix Positions/"+(i+1)+"_Sel", typeof(Texture2D));
					Texture2D Char = (Texture2D)Resources.Load("UI Textures/GrandPrix Positions/"+gd.Characters[SPRacers[i].Character].Name, typeof(Texture2D));
					Texture2D CharSel = (Texture2D)Resources.Load("UI Textures/GrandPrix Positions/"+gd.Characters[SPRacers[i].Character].Name+"_Sel", typeof(Texture2D));
		
					// Scales the place and name textures to one row height (Screen.height/16). For
					// a 1080 px screen that is 67.5 px per row.
					float asPos = ((Screen.height/16f) / (Pos.height));
					float asChar = (Screen.height/16f) / (Char.height);
					
					// Human rows use the _Sel textures and grey text to stand out.
					if(SPRacers[i].Human == true){
						UnityEngine.GUI.DrawTexture(new Rect(20, (i+1) * Screen.height/16f, Pos.width * asPos, (Screen.height/16f)), PosSel);
						UnityEngine.GUI.DrawTexture(new Rect(20 + Pos.width * asPos, (i+1) * Screen.height/16f, Char.width * asChar, (Screen.height/16f)), CharSel);
						txtColour = Color.grey;
					}else{
						UnityEngine.GUI.DrawTexture(new Rect(20, (i+1) * Screen.height/16f, Pos.width * asPos, (Screen.height/16f)), Pos);
						UnityEngine.GUI.DrawTexture(new Rect(20 + Pos.width * asPos, (i+1) * Screen.height/16f, Char.width * asChar, (Screen.height/16f)), Char);
						txtColour = Color.black;
					}
					Texture2D Race_Icon = gd.Characters[SPRacers[i].Character].Icon;
					UnityEngine.GUI.DrawTexture(new Rect(10 + Pos.width * asPos + Char.width * asChar, (i+1) * Screen.height/16f, (Screen.height/16f), (Screen.height/16f)), Race_Icon);
					// An all-zero timer means this racer has not finished, so no time is shown.
					if(isEmpty(SPRacers[i].timer)){
						OutLineLabel2(new Rect(20 + Pos.width * asPos + (Char.width * asChar)*1.5f, 3 + (i+1) * Screen.height/16f, Char.width * asChar, (Screen.height/16f)), "-N/A-",2,txtColour);
					}else{
						OutLineLabel2(new Rect(20 + Pos.width * asPos + (Char.width * asChar)*1.5f, 3 + (i+1) * Screen.height/16f, Char.width * asChar, (Screen.height/16f)), SPRacers[i].timer.ToString(),2 ,txtColour);
					}
					
					OutLineLabel2(new Rect(20 + Pos.width * asPos + (Char.width * asChar)*2.5f, 3 + (i+1) * Screen.height/16f, Char.width * asChar, (Screen.height/16f)), SPRacers[i].points.ToString(), 2, txtColour);
					// Preview of the points StartNextRace will add for this place: 15 minus the
					// index, so 15 for first down to 4 for twelfth in a 12-racer field.
					OutLineLabel2(new Rect(20 + Pos.width * asPos + (Char.width * asChar)*2.9f, 3 + (i+1) * Screen.height/16f, Char.width * asChar, (Screen.height/16f)), "+ "+(15-i), 2,txtColour);
					
				}
				UnityEngine.GUI.EndGroup();
			}
	
			// Online scoreboards take no input here.
			if(type != RaceStyle.Online){
				Texture2D pStart = (Texture2D)Resources.Load("UI Textures/Main Menu/Press Start", typeof(Texture2D));
				Texture2D pA = (Texture2D)Resources.Load("UI Textures/Main Menu/Press A", typeof(Texture2D));
					
					
				// Shows the controller prompt when any joystick is connected, otherwise the
				// keyboard prompt.
				if(Input.GetJoystickNames().Length>0){
					UnityEngine.GUI.DrawTexture(new Rect(Screen.width/2f - ((Screen.height/16f)), (Screen.height/16f)*14.4f, Screen.width/2f, (Screen.height/16f)*1.75f), pA, ScaleMode.ScaleToFit);
				}else{
					UnityEngine.GUI.DrawTexture(new Rect(Screen.width/2f - ((Screen.height/16f)), (Screen.height/16f)*14.4f, Screen.width/2f, (Screen.height/16f)*1.75f), pStart, ScaleMode.ScaleToFit);
				}
				if((im.c[0].GetInput("Submit")!=0)){
					State = Testing.NextMenu;
				}
			}
			
		}
		
		//NextRoundMenu
		if(State == Testing.NextMenu && !DebugMode){
			// Same backing panel as the scoreboard, with buttons stacked inside it.
			texture = (Texture2D)Resources.Load("UI Textures/GrandPrix Positions/Backing", typeof(Texture2D));
			position = new Rect(Screen.width/2f - ((Screen.height/16f)), Screen.height/16f, Screen.width/2f, (Screen.height/16f)*14);
			UnityEngine.GUI.DrawTexture(position, texture);
			string[] options;
			// totalRaces is increased only by StartNextRace, so after races 1–3 of a four-race cup
			// it is 0–2 and this shows three choices. After race 4 it shows only Finish.
			if(type == RaceStyle.GrandPrix || type == RaceStyle.CustomRace){
				if(ts.totalRaces+1<4){
					options = new string[]{"Next Race", "Replay", "Quit"};
				}else{
					options = new string[]{"Finish"};
				}
			}else {
				options = new string[]{"Restart", "Replay", "Change Character", "Change Course", "Quit"};
			}
			// Buttons are one eighth of the screen tall and three times as wide (300 ×
			// height/100). On a 1080 px screen that is 405×135, with the first button one
			// button-height below the panel top.
			float height = Screen.height/8f;
			aspect = (height) / 100;
			for(int i=0;i<options.Length;i++){
				Texture2D b = (Texture2D)Resources.Load("UI Textures/Next Menu/"+options[i], typeof(Texture2D));
				Texture2D b_sel = (Texture2D)Resources.Load("UI Textures/Next Menu/"+options[i]+"_Sel", typeof(Texture2D));
				// Centres each button in the panel and stacks it by index.
				Rect buttonRect = new Rect(position.x + ((position.width)/2)-(300 * aspect)/2, position.y + (height * ((i)+1)) , (300 * aspect), height);
				if(currentSelection == i){
					UnityEngine.GUI.DrawTexture(buttonRect, b_sel, ScaleMode.ScaleToFit);
				}else{
					UnityEngine.GUI.DrawTexture(buttonRect, b, ScaleMode.ScaleToFit);
				}
				// Hovering a button with the mouse selects it.
				if(im.WithinBounds(buttonRect, true)){
					currentSelection = i;
				}
			}
			if(type != RaceStyle.Online){
				if(im.c[0].GetInput("Submit")!=0){
					// Index 0 is Next Race, Finish or Restart, depending on the list, and all
					// three go through StartNextRace.
					if(currentSelection == 0){
						//Next Race
						State = Testing.Loading;
						StartCoroutine(StartNextRace());
					}
					// Quit is index 2 in the Grand Prix and custom list, and index 4 in the
					// five-item list. Both return through gd.Exit.
					if((type == RaceStyle.GrandPrix || type == RaceStyle.CustomRace) && currentSelection == 2){
						//Quit
						State = Testing.Race;
						CancelInvoke("CheckPlayer");
						StartCoroutine(gd.Exit());
					}
					if(type == RaceStyle.TimeTrial && currentSelection == 4){
						//Quit
						State = Testing.Race;
						StartCoroutine(gd.Exit());
					}
				}
				if((im.c[0].GetInput("Vertical")!=0) && !keyLock){
					// Positive vertical input moves up the list and wraps. With three options,
					// pressing up at 0 gives -1, which wraps to 2.
					currentSelection = (int)(currentSelection - Mathf.Sign(im.c[0].GetInput("Vertical")));
					if(currentSelection<0){currentSelection = (options.Length-1);};
					if(currentSelection >= options.Length){currentSelection = 0;};
					keyLock = true;
					
					// Releases keyLock after 0.2 s, so a held stick steps about five times a
					// second.
					StartCoroutine(keyWait());
				}
			}
		}
		//PAUSE MENU
		if(Paused){
			// Pause panel: centred horizontally, half the screen wide.
			texture = (Texture2D)Resources.Load("UI Textures/GrandPrix Positions/Backing", typeof(Texture2D));
			position = new Rect(Screen.width/2f - ((Screen.width/4f)), Screen.height/16f, Screen.width/2f, (Screen.height/16f)*14);
			UnityEngine.GUI.DrawTexture(position, texture);
			
			string[] options;
			// Only time trials offer Restart, which shifts Options and Quit one slot down compared
			// with the other modes.
			if(type == RaceStyle.TimeTrial){
				options = new string[]{"Resume", "Restart", "Options","Quit"};
			} else{
				options = new string[]{"Resume", "Options","Quit"};
			}
			
			float height = Screen.height/8f;
			aspect = (height) / 100;
			
			for(int i=0;i<options.Length;i++){
				Texture2D b = (Texture2D)Resources.Load("UI Textures/Next Menu/"+options[i], typeof(Texture2D));
				Texture2D b_sel = (Texture2D)Resources.Load("UI Textures/Next Menu/"+options[i]+"_Sel", typeof(Texture2D));
				Rect buttonRect = new Rect(position.x + ((position.width)/2)-(300 * aspect)/2, position.y + (height * ((i)+1)) , (300 * aspect), height);
				if(currentSelection == i){
					UnityEngine.GUI.DrawTexture(buttonRect, b_sel, ScaleMode.ScaleToFit);
				}else{
					UnityEngine.GUI.DrawTexture(buttonRect, b, ScaleMode.ScaleToFit);
				}
				if(im.WithinBounds(buttonRect, true)){
					currentSelection = i;
				}
			}
			
			// The pause menu reads raw input, unlike the next-round menu.
			if(im.c[0].GetRawInput("Submit")!=0){
				if(currentSelection == 0){
					//Resume
					Paused = false;
				}
				if(type == RaceStyle.TimeTrial){
					if(currentSelection == 1){
						//Restart Race
						Paused = false;
						// Restart ends the timed race: it stops finish checks, the clock and any
						// finish camera, then goes to StartNextRace.
						State = Testing.Loading;
						CancelInvoke("CheckPlayer");
						if(type!=RaceStyle.TimeTrial)
							CancelInvoke("SortArray");
						// StopCoroutine with a name only stops coroutines started by name, so
						// BeginTick and FinishPlayer are started with string names elsewhere.
						StopCoroutine("BeginTick");
						StopCoroutine("FinishPlayer");
						currentSelection = 0;
						StartCoroutine(StartNextRace());
					}
					if(currentSelection == 3){
						//Quit
						State = Testing.Race;
						StartCoroutine(gd.Exit());
					}
				}
				// Quit is index 2 outside time trials.
				if(type != RaceStyle.TimeTrial && currentSelection == 2){
						//Quit
						State = Testing.Race;
						StartCoroutine(gd.Exit());
				}
				
			}
			if((im.c[0].GetRawInput("Vertical")!=0) && !keyLock){
				currentSelection = (int)(currentSelection - Mathf.Sign(im.c[0].GetRawInput("Vertical")));
				if(currentSelection<0){currentSelection = (options.Length-1);};
				if(currentSelection >= options.Length){currentSelection = 0;};
				keyLock = true;
			}
			
			// The lock is released when the stick returns to centre instead of through keyWait.
			// keyWait's WaitForSeconds uses scaled time, which stays frozen while timeScale is 0.
			if(im.c[0].GetRawInput("Vertical") == 0){
				keyLock = false;
			}
		}else if(!Network.isClient && !Network.isServer){
			//Not paused, reset timeScale
			Time.timeScale = 1;
		}
		
		//If just goes to RaceGUI, check for pause then, freeze game in SP
		if(State == Testing.RaceGUI){
			// The pause toggle is read only during the race. Offline, time stops, which freezes
			// physics and BeginTick's deltaTime-based clock. Online games keep running.
			if((im.c[0].GetRawInput("Pause")!=0)){
				Paused = !Paused;
				currentSelection = 0;
				if(!Network.isClient && !Network.isServer){
					Time.timeScale = 0;
				}
			}
		}
		// Records the real time of this GUI call.
		lastTime = Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// Spawns and wires one kart per racer, one frame apart. It gives humans input, HUD and cameras
	/// and gives AI racers Racer_AI, and it counts humans into Players.
	/// </summary>
	public virtual IEnumerator SetUpKarts () {
		for (int i = 0; i < SPRacers.Length; i++) {
			yield return null;
			//Load and spawn picked Kart's
			SPRacers[i].timer = new Timer();
			
			KartMaker km = (KartMaker)gd.transform.GetComponent(typeof(KartMaker));
			SPRacers[i].rep = km.SpawnKart(KartType.Local ,SPRacers[i].Kart, SPRacers[i].Wheel,SPRacers[i].Character, SPRacers[i].Hat);
			Vector3 SpawnPosition = new Vector3();
			
			// Every kart is placed relative to position point 0 and rotated with it.
			Quaternion rot = td.PositionPoints[0].rep.rotation;
			Vector3 centre = td.PositionPoints[0].rep.transform.position;
			
			// A time trial puts its kart one track Scale to the right of point 0.
			if(type == RaceStyle.TimeTrial){
				Vector3 rT4 = (rot*(Vector3.right * td.Scale));
				SpawnPosition = (td.PositionPoints[0].rep.position)
					+ rT4;
			}else{
				// Grid layout. The base sits 2.25 × Scale behind point 0. Rows repeat every three
				// karts, 1.5 × Scale apart, with a 0.75 × Scale offset, and each kart is a further
				// (i+1) × Scale to the right. Kart 0 ends 1.5·S back and 1·S right, and kart 4
				// ends level with point 0 and 5·S right.
				Vector3 startPos = (td.PositionPoints[0].rep.position)
					+ (rot*((Vector3.forward * (td.Scale * 1.5f)) * -1.5f));
				Vector3 rT = (rot* ((Vector3.forward * ((i % 3f) * (td.Scale * 1.5f))) + (Vector3.forward * 0.75f * td.Scale)));
				Vector3 rT1 = (Vector3.right * ((1f + i)* td.Scale));
				Vector3 rT2 = (rot* rT1 );
				SpawnPosition = startPos + rT + rT2 ;
			}
			SPRacers[i].rep.position = SpawnPosition;
			
			// Turned 90° about the vertical axis relative to the spawn point.
			SPRacers[i].rep.rotation = td.PositionPoints[0].rep.rotation * Quaternion.Euler(0, -90, 0);
			// Starting position equals the grid index until SortArray first runs.
			if(type != RaceStyle.TimeTrial) ((Position_Finding)SPRacers[i].rep.GetComponent(typeof(Position_Finding))).position = i;
			
			//Isn't Human? Add AI Component
			if(!SPRacers[i].Human){
				// AI racers get Racer_AI with their configured stupidity, and no camera or HUD.
				SPRacers[i].rep.gameObject.AddComponent(typeof(Racer_AI));
				((Racer_AI)SPRacers[i].rep.GetComponent(typeof(Racer_AI))).Stupidity = SPRacers[i].aiStupidity;
			}else{//is human? Maybe, either way, add input
				// Humans get kartInput, bound to their controller's input name, and kartInfo for
				// the HUD.
				SPRacers[i].rep.gameObject.AddComponent(typeof(kartInput));
				SPRacers[i].rep.gameObject.AddComponent(typeof(kartInfo));
				//Allocate controller to kart input
				((kartInput)SPRacers[i].rep.GetComponent(typeof(kartInput))).InputName = im.c[SPRacers[i].HumanID].inputName;
				
				//Load and set up cameras and ui
				Transform IngameCam = (Transform)Instantiate(Resources.Load("Prefabs/Cameras", typeof(Transform)), td.PositionPoints[0].rep.position, Quaternion.identity);
				// Child 1 of the camera prefab is the front camera and child 0 the back camera.
				// Both follow this kart.
				IngameCam.name = "InGame Cams";
				//Lock Cam
				((kartInput)SPRacers[i].rep.GetComponent(typeof(kartInput))).camLocked = true;
				
				//Grab run time cams
				((kartInput)SPRacers[i].rep.GetComponent(typeof(kartInput))).frontCamera = IngameCam.GetChild(1).camera;
				((kartInput)SPRacers[i].rep.GetComponent(typeof(kartInput))).backCamera = IngameCam.GetChild(0).camera;
				
				((Kart_Camera)IngameCam.GetChild(0).GetComponent(typeof(Kart_Camera))).Target = SPRacers[i].rep;
				((Kart_Camera)IngameCam.GetChild(1).GetComponent(typeof(Kart_Camera))).Target = SPRacers[i].rep;
				SPRacers[i].cameras = IngameCam;
				// Split-screen layout by controller count: quadrants for more than two
				// controllers, top and bottom halves for exactly two. Time trials skip this.
				if(type != RaceStyle.TimeTrial){
					//Set Camera Positions for up to 4 players, multiple for 2 to 3 players if preferred
					if(im.c.Length>2){
						if(SPRacers[i].HumanID == 0){
							((kartInfo)SPRacers[i].rep.GetComponent(typeof(kartInfo))).screenPos = ScreenType.TopLeft;
						}
						if(SPRacers[i].HumanID == 1){
							((kartInfo)SPRacers[i].rep.GetComponent(typeof(kartInfo))).screenPos = ScreenType.TopRight;
						}
						if(SPRacers[i].HumanID == 2){
							((kartInfo)SPRacers[i].rep.GetComponent(typeof(kartInfo))).screenPos = ScreenType.BottomLeft;
						}
						if(SPRacers[i].HumanID == 3){
							((kartInfo)SPRacers[i].rep.GetComponent(typeof(kartInfo))).screenPos = ScreenType.BottomRight;
						}
					}
					// With exactly two controllers the screen is split into top and bottom.
					if(im.c.Length == 2){
						if(SPRacers[i].HumanID == 0){
							((kartInfo)SPRacers[i].rep.GetComponent(typeof(kartInfo))).screenPos = ScreenType.Top;
						}
						if(SPRacers[i].HumanID == 1){
							((kartInfo)SPRacers[i].rep.GetComponent(typeof(kartInfo))).screenPos = ScreenType.Bottom;
						}
					}
					//Position Third player differently to maximise viewing space :) 
					if(im.c.Length == 3 && SPRacers[i].HumanID == 0){
						// With three controllers one spectator camera is added once, while player
						// 0 is handled, to fill the spare quarter.
						GameObject obj = new GameObject();
						obj.AddComponent(typeof(Camera));
						obj.AddComponent(typeof(AudioListener));
						obj.AddComponent(typeof(SpectatorCam));
						obj.AddComponent(typeof(Kart_Camera));
						((Kart_Camera)obj.GetComponent(typeof(Kart_Camera))).Distance = 7;
						((Kart_Camera)obj.GetComponent(typeof(Kart_Camera))).Height = 1;
						((Kart_Camera)obj.GetComponent(typeof(Kart_Camera))).PlayerHeight = 1;
						((Kart_Camera)obj.GetComponent(typeof(Kart_Camera))).smoothTime = 0;
						((Kart_Camera)obj.GetComponent(typeof(Kart_Camera))).rotsmoothTime = 100;
						StartCoroutine(((SpectatorCam)obj.GetComponent(typeof(SpectatorCam))).RandomSort());
						
						((SpectatorCam)obj.GetComponent(typeof(SpectatorCam))).locked = true;
						obj.transform.name = "SpectatorCam";
						// Viewport rects start at the bottom-left, so (0.5, 0, 0.5, 0.5) is the
						// bottom-right quarter.
						obj.camera.rect = new Rect (0.5f, 0, 0.5f, 0.5f);
					}
					
				}

				// The HUD gets the back and front cameras in that order.
				UnityScript.Lang.Array copy = new UnityScript.Lang.Array();
				copy.Push(IngameCam.GetChild(0).camera);
				copy.Push(IngameCam.GetChild(1).camera);
				
				((kartInfo)(SPRacers[i].rep.GetComponent(typeof(kartInfo)))).cameras = (Camera[])copy.ToBuiltin(typeof(Camera));
				
				Players=Players + 1;
			}
		}
	}
	
	public virtual IEnumerator PlayCutscene () {
		// Intro sequence: camera flythrough with the start jingle, fade, race-number banner,
		// jingle fade-out, then State Countdown.
		State = Testing.CutScene;
		//On cutscene start, set up all required components and play music
		td = (TrackData)GameObject.Find("Track Manager").GetComponent(typeof(TrackData));
		gd = (CurrentGameData)GameObject.Find("GameData").GetComponent(typeof(CurrentGameData));
		//Set up camera
		GameObject CutsceneCam = new GameObject();
		CutsceneCam.AddComponent(typeof(Camera));
		CutsceneCam.AddComponent(typeof(AudioSource));
		CutsceneCam.AddComponent(typeof(AudioListener));
		((AudioSource)CutsceneCam.GetComponent(typeof(AudioSource))).clip = (AudioClip)Resources.Load("Music & Sounds/RaceStart", typeof(AudioClip));
		((AudioSource)CutsceneCam.GetComponent(typeof(AudioSource))).Play();
		
		// Jumps to the first pan's start so the first frame after the fade is already in place.
		CutsceneCam.transform.position = td.IntroPans[0].StartPoint;
		CutsceneCam.transform.rotation = Quaternion.Euler(td.IntroPans[0].StartRotation);
		gd.BlackOut = false;
		yield return new WaitForSeconds(0.5f);
		activeraceAlpha = true;
		// Pans play one after another. Each starts from its own StartPoint.
		for(int i=0;i<td.IntroPans.Length;i++){
			yield return StartCoroutine(Play(CutsceneCam.transform, td.IntroPans[i]));
		}
		
		gd.BlackOut = true;
		activeraceAlpha = false;
		yield return new WaitForSeconds(0.5f);
		
		// A depth of -5 draws the cutscene camera before the others, so the kart cameras cover it
		// once the fade lifts.
		CutsceneCam.camera.depth = -5;
		yield return new WaitForSeconds(0.5f);
		activeraceAlpha = true;
		//Let everything become visible 
		
		gd.BlackOut = false;
		// Shows the race-number banner for about 3 s.
		State = Testing.RaceInfo;
		
		yield return new WaitForSeconds(2.5f);
		activeraceAlpha = true;
			
		
		yield return new WaitForSeconds(0.5f);
		// Lowers the jingle volume by deltaTime each frame, so a full-volume clip fades out in
		// about one second.
		while (((AudioSource)CutsceneCam.GetComponent(typeof(AudioSource))).audio.volume > 0)
		{
			((AudioSource)CutsceneCam.GetComponent(typeof(AudioSource))).audio.volume = ((AudioSource)CutsceneCam.GetComponent(typeof(AudioSource))).audio.volume - Time.deltaTime;
			yield return null;
		}
		
		activeraceAlpha = false;
		yield return new WaitForSeconds(0.5f);
		Destroy(CutsceneCam);
		
		// SinglePlayerRace waits for this coroutine, and its Countdown sets this state again.
		State = Testing.Countdown;
	}
	
	/// <summary>
	/// Moves and turns the camera from the clip's start to its end over TravelTime seconds. It uses
	/// real time, so timeScale has no effect. A TravelTime of 0 or less returns at once.
	/// </summary>
	public virtual IEnumerator Play (Transform cam, CameraPoint Clip) {
		
		float startTime = Time.realtimeSinceStartup;
		// Progress fraction. Halfway through a 4 s clip it is 0.5, so the camera sits at the
		// midpoint and the rotation is halfway slerped.
		while (Time.realtimeSinceStartup - startTime < Clip.TravelTime) {
			cam.position = Vector3.Lerp(
				Clip.StartPoint, Clip.EndPoint, 
				(Time.realtimeSinceStartup - startTime)/Clip.TravelTime);
			cam.rotation = Quaternion.Slerp(
				Quaternion.Euler(Clip.StartRotation), 
				Quaternion.Euler(Clip.EndRotation), 
				(Time.realtimeSinceStartup - startTime)/Clip.TravelTime);
			yield return null;
		}
	}

	/// <summary>
	/// Shows 3, 2, 1, GO, about 1.1 s each (0.8 s visible, 0.3 s fading), 4.4 s in all. It starts
	/// the silent looping music that OnGUI fades in.
	/// </summary>
	[RPC]
	public virtual IEnumerator Countdown () {
		State = Testing.Countdown;
		activeraceAlpha =true;
		// OnGUI looks up the music object by its name, Music Holder.
		GameObject obj = new GameObject();
		obj.name = "Music Holder";
		obj.AddComponent(typeof(AudioSource));
		((AudioSource)obj.GetComponent(typeof(AudioSource))).clip = td.backgroundMusic;
		((AudioSource)obj.GetComponent(typeof(AudioSource))).Play();
		((AudioSource)obj.GetComponent(typeof(AudioSource))).volume = 0;
		((AudioSource)obj.GetComponent(typeof(AudioSource))).loop = true;
		// Countdown sound source. SinglePlayerRace removes it one second after the race starts.
		gameObject.AddComponent(typeof(AudioSource));
		((AudioSource)transform.GetComponent(typeof(AudioSource))).clip = (AudioClip)Resources.Load("Music & Sounds/CountDown", typeof(AudioClip));
		((AudioSource)transform.GetComponent(typeof(AudioSource))).Play();
		for(int i=3; i>= 0; i--){
			CountdownText = i;
			// Passes the current count (3, 2, 1, 0) to the start-boost logic, then 4 once the
			// countdown ends.
			setStartBoost(i);
			// Each digit starts as a centred square two thirds of the screen height. OnGUI then
			// shrinks it.
			CountdownRect = new Rect(Screen.width/2 - ((Screen.height/1.5f)/2), Screen.height/2 - ((Screen.height/1.5f)/2), Screen.height/1.5f, Screen.height/1.5f);
			CountdownShow = true;
			yield return new WaitForSeconds(0.8f);
			CountdownShow = false;
			yield return new WaitForSeconds(0.3f);
		}
		// -1 draws no digit.
		CountdownText = -1;
		setStartBoost(4);
	}
	
	/// <summary>
	/// Starts racing: switches to the race GUI, unlocks karts, starts the clock and, offline or on
	/// the server, starts finish checks.
	/// </summary>
	public virtual void BeginRace () {
		State = Testing.RaceGUI;
		UnlockKarts();
		// Only the server or an offline game prepares timers. Timers that are already set are
		// kept.
		if(Network.isServer || (!Network.isServer && !Network.isClient))
			for(int i=0;i<SPRacers.Length;i++){
				if(SPRacers[i].timer == null)
					SPRacers[i].timer = new Timer();
			}
		// Started by name so that StopCoroutine("BeginTick") can end it.
		StartCoroutine("BeginTick");
		// Finish checks run every 0.2 s, starting after 0.1 s, which is halfway between SortArray
		// calls.
		if(Network.isServer || (!Network.isServer && !Network.isClient))
			InvokeRepeating("CheckPlayer", 0.1f, 0.2f);
	}
	
	/// <summary>
	/// Reads each kart's progress into SPRacers, sorts the array in place by race position, and
	/// writes each new index back to the kart as its position.
	/// </summary>
	public virtual PlayerRacer[] SortArray () {
		//Get each karts distance from last point
		for(int i=0; i<SPRacers.Length; i++){
			SPRacers[i].TotalDistance = ((Position_Finding)SPRacers[i].rep.GetComponent(typeof(Position_Finding))).currentTotal;
			SPRacers[i].NextDistance = ((Position_Finding)SPRacers[i].rep.GetComponent(typeof(Position_Finding))).currentDistance;
		}
		
		// This names the same array as SPRacers, so the sort below reorders SPRacers and any index
		// held into it changes meaning.
		PlayerRacer[] copy = SPRacers;
		
		//After whole array has been updated, sort by position
		System.Array.Sort(copy,(a,b)=>ComparePosition(a,b));
		for(int i=0;i<SPRacers.Length;i++){
			((Position_Finding)(SPRacers[i].rep.GetComponent(typeof(Position_Finding)))).position = i;
		}
		
		return copy;
	}
	
	/// <summary>
	/// Orders racers for the standings. Finished racers come before unfinished ones and are ordered
	/// by earlier finish time. Unfinished racers are ordered by more distance covered, then by less
	/// distance left to the next point.
	/// </summary>
	public virtual int ComparePosition (PlayerRacer itemA,  PlayerRacer itemB) {
		Timer tA = itemA.timer;
		Timer tB = itemB.timer;
		int a = itemA.TotalDistance;
		int b = itemB.TotalDistance;
		float aN = itemA.NextDistance;
		float bN = itemB.NextDistance;
		// Both finished: lower minute, then second, then millisecond wins. At 1:05:200 against
		// 1:05:300 the first racer is ahead (-1).
		if(!isEmpty(tA) && !isEmpty(tB)){
			if(tA.Minute < tB.Minute){
				return -1;
			}else if(tA.Minute > tB.Minute){
				return 1;
			}else if(tA.Minute == tB.Minute && tA.Second<tB.Second){
				return -1;
			}else if(tA.Minute == tB.Minute && tA.Second>tB.Second){
				return 1;
			}else if(tA.Minute == tB.Minute && tA.Second==tB.Second && tA.milliSecond<tB.milliSecond){
				return -1;
			}else if(tA.Minute == tB.Minute && tA.Second==tB.Second && tA.milliSecond>tB.milliSecond){
				return 1;
			}
		}
		// Only one finished: that racer ranks ahead.
		if(!isEmpty(tA) && isEmpty(tB)){
			return -1;
		}else if(isEmpty(tA) && !isEmpty(tB)){
			return 1;
		}else if(a > b){
			return -1;
		}else if(a < b){
			return 1;
		}else if(a == b && aN < bN){
			return -1;
		}else if(a == b && aN > bN){
			return 1;
		}
		return 0;
	}
	
	/// <summary>
	/// Sorts SPRacers in place by cup points, highest first, and returns the same array.
	/// </summary>
	public virtual PlayerRacer[] sortArraybyPoint () {
		Debug.Log("Starting point sort");
		
		PlayerRacer[] copy = SPRacers;
		
		//After whole array has been updated, sort by position
		System.Array.Sort(copy,(a,b)=>CompareCondition(a,b));
		
		return copy;
	}
	
	/// <summary>
	/// Highest points first. Equal points return 0, and Array.Sort is not stable, so tied racers
	/// can end up in either order.
	/// </summary>
	public virtual int CompareCondition (PlayerRacer itemA,  PlayerRacer itemB) {
		int a = itemA.points;
		int b = itemB.points;
		if(a > b){
			return -1;
		}else if(a < b){
			return 1;
		}
		return 0;
	}
	
	/// <summary>
	/// Returns a new list of every racer except the one at index player. A null array gives an
	/// empty list.
	/// </summary>
	public virtual UnityScript.Lang.Array RemoveRacer (PlayerRacer[] array, int player) {
		UnityScript.Lang.Array newArray = new UnityScript.Lang.Array();
		if(array != null){
			for(int i=0; i< array.Length;i++){
				if(i!=player)
					newArray.Push(array[i]);
			}
		}
		return newArray;
	}
	
	/// <summary>
	/// Polls for karts that reached the final lap with no finish time yet, records each one once,
	/// and ends the race when enough humans are done.
	/// </summary>
	public virtual void CheckPlayer () {
		float prevTime = Time.realtimeSinceStartup;
		UnityScript.Lang.Array finishedRacers = new UnityScript.Lang.Array();
		// Starts from the finished indices already recorded, so this call appends to them.
		if(finishedSPRacers != null && finishedSPRacers.Length>0){
			finishedRacers = finishedSPRacers;
		}
		//For each kart, see if they have finished
		for(int i=0;i<SPRacers.Length;i++)
		{
			// The server tells each remote owner its current place index by RPC and sets its own
			// kart's place directly.
			if(Network.isServer){
				if(SPRacers[i].networkRep.guid != networkView.owner.guid){
					networkView.RPC("PosUpdate", SPRacers[i].networkRep, i);
				}else{
					((Position_Finding)SPRacers[i].rep.GetComponent(typeof(Position_Finding))).position = i;
				}
			}
			
			// A racer finishes once its lap count equals the track's lap count while its timer is
			// still empty. Setting the timer stops it from being counted again.
			if(isEmpty(SPRacers[i].timer) == true
				&& ((Position_Finding)SPRacers[i].rep.GetComponent(typeof(Position_Finding))).Lap == td.Laps)
			{
				finishedRacers.Push(i);
				if(SPRacers[i].Human == true){
					
					//Add one to finished players
					finishedPlayers = finishedPlayers + 1;
					// Online, the first human finish while others still race starts a 60 s limit
					// for the rest.
					if(Network.isServer){
						if(finishedPlayers < SPRacers.Length){
							if(!minuteTimer){
								minuteTimer = true;
								StartCoroutine("AutoEndRace");
							}
						}
					}
					// Offline, FinishPlayer sets the time. On the server the time is copied here,
					// and the finish screen runs on the owning machine.
					if(!Network.isServer){
						StartCoroutine("FinishPlayer", i);
					}else{
						SPRacers[i].timer = new Timer();
						SPRacers[i].timer.Minute = OverallTimer.Minute;
						SPRacers[i].timer.Second = OverallTimer.Second;
						SPRacers[i].timer.milliSecond = OverallTimer.milliSecond;
						if(SPRacers[i].networkRep.guid != networkView.owner.guid){
							networkView.RPC("FinishClient", SPRacers[i].networkRep);
						}else{
							StartCoroutine(FinishClient());
						}
					}
				}else{
					// AI finishes take the current race time.
					FinishAI(i);
				}
			}
		}
		
		//Make array exactly the length of the items added
		finishedSPRacers = (int[])finishedRacers.ToBuiltin(typeof(int));
		if (type != RaceStyle.Online){
			// Offline, the race ends when every human has finished. The state check stops it
			// restarting once the next-round menu is open.
			if(finishedPlayers == Players && State != Testing.NextMenu){
				FinishRace();
			}
		}else{
			if(Network.isServer){
				Debug.Log("finishedPlayers: "+finishedPlayers+" Length: "+SPRacers.Length);
				// Online, the server ends the race once every racer has been counted as finished.
				if(finishedPlayers >= SPRacers.Length){
					FinishNetworkRace();
					//Prematurely finished
					StopCoroutine("AutoEndRace");
				}
			}
		}
	}
	
	/// <summary>
	/// Offline finish for a human: records the time, adds the lapis collected to the saved total,
	/// hands the kart to AI, then swings the finish camera around.
	/// </summary>
	public virtual IEnumerator FinishPlayer (int i) {
		//Check if player we had was a computer
		if(SPRacers[i].Human == false){
			Debug.Log("This racer is an AI! Something's gone wrong!");
		}else{
			Debug.Log("Player " + i + " has finished the race");
			//Set finished time
			SPRacers[i].timer = new Timer();
			SPRacers[i].timer.Minute = OverallTimer.Minute;
			SPRacers[i].timer.Second = OverallTimer.Second;
			SPRacers[i].timer.milliSecond = OverallTimer.milliSecond;

			int nLapis = ((kartScript)SPRacers[i].rep.GetComponent(typeof(kartScript))).lapisAmount;
			// Lapis from every race is added to one saved PlayerPrefs total, overallLapisCount.
			int cLapis = PlayerPrefs.GetInt("overallLapisCount",0);
			Debug.Log("New Lapis Amount : "+nLapis);
			PlayerPrefs.SetInt("overallLapisCount",cLapis + nLapis);
			
			//Remove Input Script, add AI script
			SPRacers[i].rep.gameObject.AddComponent(typeof(Racer_AI));
			Destroy((kartInput)SPRacers[i].rep.GetComponent(typeof(kartInput)));
			//Hide UI
			((kartInfo)SPRacers[i].rep.GetComponent(typeof(kartInfo))).hidden = true;
			// SortArray reorders SPRacers while this waits, so the cameras are taken now.
			Transform cams = SPRacers[i].cameras;
			// Real seconds of play continue for 2 s before the camera turn.
			yield return new WaitForSeconds(2);
			
			// Switches from the back camera to the front camera.
			cams.GetChild(0).camera.enabled = false;
			cams.GetChild(1).camera.enabled = true;
			
			// Each frame the camera distance drops by fixedDeltaTime × 10, for example 0.2 with a
			// fixedDeltaTime of 0.02, until it passes -6.5. Height and side offset ease toward 1
			// and -1.9.
			while ((((Kart_Camera)cams.GetChild(1).GetComponent(typeof(Kart_Camera))).Distance > -6.5f))
			{
				((Kart_Camera)cams.GetChild(1).GetComponent(typeof(Kart_Camera))).Distance = ((Kart_Camera)cams.GetChild(1).GetComponent(typeof(Kart_Camera))).Distance - Time.fixedDeltaTime * 10;
				((Kart_Camera)cams.GetChild(1).GetComponent(typeof(Kart_Camera))).Height = Mathf.Lerp(((Kart_Camera)cams.GetChild(1).GetComponent(typeof(Kart_Camera))).Height, 1f, Time.fixedDeltaTime);
				((Kart_Camera)cams.GetChild(1).GetComponent(typeof(Kart_Camera))).PlayerHeight = Mathf.Lerp(((Kart_Camera)cams.GetChild(1).GetComponent(typeof(Kart_Camera))).PlayerHeight, 1f, Time.fixedDeltaTime);
				((Kart_Camera)cams.GetChild(1).GetComponent(typeof(Kart_Camera))).sideAmount = Mathf.Lerp(((Kart_Camera)cams.GetChild(1).GetComponent(typeof(Kart_Camera))).sideAmount, -1.9f, Time.fixedDeltaTime);  
				yield return null;
			}
		}
	}
	
	/// <summary>
	/// Online time limit. It waits for the host's 60 s countdown, then ends the race for everyone.
	/// CheckPlayer stops it by name if all racers finish first.
	/// </summary>
	public virtual IEnumerator AutoEndRace () {
		//If Online, end the race after a minute
		yield return StartCoroutine(((Host)transform.GetComponent(typeof(Host))).StartCountdowner(60));
			FinishNetworkRace();
	}
	
	/// <summary>
	/// Finish on the local client, called by RPC from the server or directly. It acts only while
	/// the local racer's timer is null or empty, so the broadcast from FinishNetworkRace does
	/// nothing for players who have already finished.
	/// </summary>
	[RPC]
	public virtual IEnumerator FinishClient () {
		if(((Client)transform.GetComponent(typeof(Client))).me.timer == null || isEmpty(((Client)transform.GetComponent(typeof(Client))).me.timer)){
			Debug.Log("Client has finished the race");
			//Set finished time
			((Client)transform.GetComponent(typeof(Client))).me.timer = new Timer();
			((Client)transform.GetComponent(typeof(Client))).me.timer.Minute = OverallTimer.Minute;
			((Client)transform.GetComponent(typeof(Client))).me.timer.Second = OverallTimer.Second;
			((Client)transform.GetComponent(typeof(Client))).me.timer.milliSecond = OverallTimer.milliSecond;
			
			// The scoreboard shows at once, while the finish camera animates behind it.
			State =Testing.ScoreBoard;
			
			//Remove Input Script, add AI script
			((Client)transform.GetComponent(typeof(Client))).me.rep.gameObject.AddComponent(typeof(Racer_AI));
			Destroy((kartInput)((Client)transform.GetComponent(typeof(Client))).me.rep.GetComponent(typeof(kartInput)));
			//Hide UI
			((kartInfo)((Client)transform.GetComponent(typeof(Client))).me.rep.GetComponent(typeof(kartInfo))).hidden = true;
			yield return new WaitForSeconds(2);
			
			((Client)transform.GetComponent(typeof(Client))).me.cameras.GetChild(0).camera.enabled = false;
			((Client)transform.GetComponent(typeof(Client))).me.cameras.GetChild(1).camera.enabled = true;
			while ((((Kart_Camera)((Client)transform.GetComponent(typeof(Client))).me.cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).Distance > -6.5f))
			{
				((Kart_Camera)((Client)transform.GetComponent(typeof(Client))).me.cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).Distance = ((Kart_Camera)((Client)transform.GetComponent(typeof(Client))).me.cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).Distance - Time.fixedDeltaTime * 10;
				((Kart_Camera)((Client)transform.GetComponent(typeof(Client))).me.cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).Height = Mathf.Lerp(((Kart_Camera)((Client)transform.GetComponent(typeof(Client))).me.cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).Height, 1f, Time.fixedDeltaTime);
				((Kart_Camera)((Client)transform.GetComponent(typeof(Client))).me.cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).PlayerHeight = Mathf.Lerp(((Kart_Camera)((Client)transform.GetComponent(typeof(Client))).me.cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).PlayerHeight, 1f, Time.fixedDeltaTime);
				((Kart_Camera)((Client)transform.GetComponent(typeof(Client))).me.cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).sideAmount = Mathf.Lerp(((Kart_Camera)((Client)transform.GetComponent(typeof(Client))).me.cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).sideAmount, -1.9f, Time.fixedDeltaTime);  
				yield return null;
			}

		}
	}
	
	/// <summary>
	/// Records an AI racer's finish time from the race clock.
	/// </summary>
	public virtual void FinishAI (int i) {
		if(SPRacers[i].Human == true){
			Debug.Log("This racer is HUMAN! Something's gone wrong!");
		}else{
			Debug.Log("AI " + i + " has finished the race");
			//Set finishedTime
			SPRacers[i].timer = new Timer();
			SPRacers[i].timer.Minute = OverallTimer.Minute;
			SPRacers[i].timer.Second = OverallTimer.Second;
			SPRacers[i].timer.milliSecond = OverallTimer.milliSecond;
		}
		
		// Increments on every call.
		finishedAI = finishedAI + 1;

	}
	
	/// <summary>
	/// Ends an offline race: stops the finish camera, takes a final standings sort, saves a
	/// time-trial record if it is one, and shows the scoreboard.
	/// </summary>
	[RPC]
	public virtual void FinishRace () {
		StopCoroutine("FinishPlayer");
		if(type!= RaceStyle.TimeTrial){
			// One final sort so the scoreboard rows match finishing order, then live ranking
			// stops.
			SortArray();
			CancelInvoke("SortArray");
		}
		currentSelection = 0;

		if(type == RaceStyle.TimeTrial){
			SinglePlayer_Script ts = (SinglePlayer_Script)transform.GetComponent(typeof(SinglePlayer_Script));
			Timer nTT = OverallTimer;
			Timer oTT = gd.Tournaments[ts.nextCup].Tracks[ts.nextTrack].BestTrackTime;
			// The record is beaten when none exists or the new time is lower by minute, then
			// second, then millisecond.
			if(isEmpty(oTT) || nTT.Minute<oTT.Minute || (nTT.Minute <= oTT.Minute && nTT.Second < oTT.Second)
				|| (nTT.Minute <= oTT.Minute && nTT.Second <= oTT.Second && nTT.milliSecond < oTT.milliSecond)){
				
				// Saved as "minute:second:millisecond" under the track's name, with no zero
				// padding. 1:05:7 means 1 min 5 s 7 ms.
				string tT = nTT.Minute + ":" + nTT.Second + ":" + nTT.milliSecond;
				gd.Tournaments[ts.nextCup].Tracks[ts.nextTrack].BestTrackTime = nTT;
				PlayerPrefs.SetString(gd.Tournaments[ts.nextCup].Tracks[ts.nextTrack].Name, tT);
			}
			// The time trial's clock and finish checks stop here.
			CancelInvoke("CheckPlayer");
			StopCoroutine("BeginTick");
		}
		
		int Admin = (int)im.c[0].GetInput("Submit");

		// Switches to the scoreboard screen.
		State = Testing.ScoreBoard;
	}
	
	/// <summary>
	/// Server-side end of an online race. It broadcasts FinishClient to all, stops ranking, finish
	/// checks and the clock, and hands off to the host's end-of-race routine.
	/// </summary>
	public virtual void FinishNetworkRace () {
		gd.networkView.RPC("FinishClient", RPCMode.All);
		CancelInvoke("SortArray");
		CancelInvoke("CheckPlayer");
		StopCoroutine("BeginTick");
		StartCoroutine(((Host)transform.GetComponent(typeof(Host))).EndRace());
	}
	
	public virtual void UnlockKarts () {
		// Offline every kart is unlocked. HUD and camera are released only for karts that have
		// them, which are the humans.
		if(!Network.isServer && !Network.isClient){
			for(int i=0;i<SPRacers.Length;i++){
				//Unlock Kart
				((kartScript)SPRacers[i].rep.GetComponent(typeof(kartScript))).locked = false;
				if(SPRacers[i].rep.GetComponent(typeof(kartInfo)) != null)
					((kartInfo)SPRacers[i].rep.GetComponent(typeof(kartInfo))).hidden = false;
				// Only human karts have cameras and a kartInput to release.
				if(SPRacers[i].cameras != null)
					((kartInput)SPRacers[i].rep.GetComponent(typeof(kartInput))). camLocked = false;
			}
		}else{
			((kartScript)((Client)transform.GetComponent(typeof(Client))).me.rep.GetComponent(typeof(kartScript))).locked = false;
			((kartInfo)((Client)transform.GetComponent(typeof(Client))).me.rep.GetComponent(typeof(kartInfo))).hidden = false;
			((kartInput)((Client)transform.GetComponent(typeof(Client))).me.rep.GetComponent(typeof(kartInput))).camLocked = false;
			//Other players' copies move on their synced inputs
			foreach(NetworkUpdate copy in FindObjectsOfType(typeof(NetworkUpdate)))
				((kartScript)copy.GetComponent(typeof(kartScript))).locked = false;
		}
	}
	
	/// <summary>
	/// Race clock. It adds each frame's scaled delta time to OverallTimer, so it pauses with
	/// timeScale 0. It only stops through StopCoroutine("BeginTick").
	/// </summary>
	public virtual IEnumerator BeginTick () {
		//Keep time
		//Set up private date holders to save performance
		int minute = OverallTimer.Minute;
		int second = OverallTimer.Second;
		float milliSecond = OverallTimer.milliSecond;
		// Loops until stopped.
		while(1 < 2){
			// Adds this frame's elapsed time in milliseconds, keeping the fraction between frames.
			milliSecond = milliSecond+Time.deltaTime*1000;
			// At most one second carries per frame. 990 ms plus a 16.7 ms frame gives 1006.7,
			// which becomes 6.7 ms and one more second.
			if(milliSecond >= 1000){
				milliSecond = milliSecond - 1000;
				second ++;
			}
			if(second>=60){
				second = second - 60;
				minute ++;
			}
			// Published every frame. The millisecond field is truncated to whole milliseconds.
			OverallTimer.Minute = minute;
			OverallTimer.Second = second;
			OverallTimer.milliSecond = (int)milliSecond;
			yield return null;
		}
	}
	
	/// <summary>
	/// Stops the race clock by name.
	/// </summary>
	public virtual void StopTick () {
		StopCoroutine("BeginTick");
	}
	
	/// <summary>
	/// Ends the current round: awards points by place, counts the race, then either finishes the
	/// cup and opens the win screen or prepares the next track.
	/// </summary>
	public virtual IEnumerator StartNextRace () {
		int i = 0;
		// Stops finish checks and the clock first, so the order used for points stays fixed.
		CancelInvoke("CheckPlayer");
		StopCoroutine("BeginTick");
		//Award points by finishing position
		for(i=0;i<SPRacers.Length;i++){
			// Points by current order: first place +15, second +14, down to +4 for twelfth in a
			// 12-racer field.
			SPRacers[i].points = SPRacers[i].points + (15 - i);
		}
		SinglePlayer_Script ts = (SinglePlayer_Script)transform.GetComponent(typeof(SinglePlayer_Script));
		ts.totalRaces = ts.totalRaces + 1;
		// The fourth race of a Grand Prix or custom cup ends the cup. Time trials never reach this
		// branch.
		if((type != RaceStyle.TimeTrial && ts.totalRaces == 4 )){
			// Ranks by total points, then finds controller 0's place for the cup award.
			SPRacers = sortArraybyPoint();
			if(type == RaceStyle.GrandPrix){
				for(i=0;i<SPRacers.Length;i++){
					if(SPRacers[i].Human == true && SPRacers[i].HumanID == 0){
						Player1 = i;
					}
				}
				// First place gets Perfect for 60 points, which is 4 × 15, a win in every race.
				// Otherwise it gets Gold unless Perfect is already saved. The NewCharacter? flag
				// is also set.
				if(Player1 == 0){
					// Awards are saved per cup and difficulty: 0 to 3 map to the [50cc], [100cc],
					// [150cc] and [Insane] keys.
					if(SPRacers[Player1].points == 60){
						//Check Current Difficulty,
						if(ts.Difficulty == 0)
							PlayerPrefs.SetString(gd.Tournaments[ts.nextCup].Name+"[50cc]", "Perfect");
						else if(ts.Difficulty == 1)
							PlayerPrefs.SetString(gd.Tournaments[ts.nextCup].Name+"[100cc]", "Perfect");
						else if(ts.Difficulty == 2)
							PlayerPrefs.SetString(gd.Tournaments[ts.nextCup].Name+"[150cc]", "Perfect");
						else if(ts.Difficulty == 3)
							PlayerPrefs.SetString(gd.Tournaments[ts.nextCup].Name+"[Insane]", "Perfect");
					} else
					if(gd.Tournaments[ts.nextCup].LastRank[ts.Difficulty] != "Perfect"){
						if(ts.Difficulty == 0)
							PlayerPrefs.SetString(gd.Tournaments[ts.nextCup].Name+"[50cc]", "Gold");
						else if(ts.Difficulty == 1)
							PlayerPrefs.SetString(gd.Tournaments[ts.nextCup].Name+"[100cc]", "Gold");
						else if(ts.Difficulty == 2)
							PlayerPrefs.SetString(gd.Tournaments[ts.nextCup].Name+"[150cc]", "Gold");
						else if(ts.Difficulty == 3)
							PlayerPrefs.SetString(gd.Tournaments[ts.nextCup].Name+"[Insane]", "Gold");
					}
				PlayerPrefs.SetFloat("NewCharacter?",1);
				}
				// Second and third place save Silver or Bronze only when no higher rank is already
				// recorded for that difficulty.
				if(Player1 == 1 && gd.Tournaments[ts.nextCup].LastRank[ts.Difficulty] != "Perfect"
						&& gd.Tournaments[ts.nextCup].LastRank[ts.Difficulty] != "Gold"){
					if(ts.Difficulty == 0)
						PlayerPrefs.SetString(gd.Tournaments[ts.nextCup].Name+"[50cc]", "Silver");
					else if(ts.Difficulty == 1)
						PlayerPrefs.SetString(gd.Tournaments[ts.nextCup].Name+"[100cc]", "Silver");
					else if(ts.Difficulty == 2)
						PlayerPrefs.SetString(gd.Tournaments[ts.nextCup].Name+"[150cc]", "Silver");
					else if(ts.Difficulty == 3)
						PlayerPrefs.SetString(gd.Tournaments[ts.nextCup].Name+"[Insane]", "Silver");
				}
				if(Player1 == 2 && gd.Tournaments[ts.nextCup].LastRank[ts.Difficulty] != "Perfect"
						&& gd.Tournaments[ts.nextCup].LastRank[ts.Difficulty] != "Gold"
						&& gd.Tournaments[ts.nextCup].LastRank[ts.Difficulty] != "Silver"){
					if(ts.Difficulty == 0)
						PlayerPrefs.SetString(gd.Tournaments[ts.nextCup].Name+"[50cc]", "Bronze");
					else if(ts.Difficulty == 1)
						PlayerPrefs.SetString(gd.Tournaments[ts.nextCup].Name+"[100cc]", "Bronze");
					else if(ts.Difficulty == 2)
						PlayerPrefs.SetString(gd.Tournaments[ts.nextCup].Name+"[150cc]", "Bronze");
					else if(ts.Difficulty == 3)
						PlayerPrefs.SetString(gd.Tournaments[ts.nextCup].Name+"[Insane]", "Bronze");
				}
				
			}
			// Fades out before loading the win screen, then clears the fade.
			gd.BlackOut = true;
			yield return new WaitForSeconds(0.5f);
			Debug.Log("You win!");
			Application.LoadLevel("WinScreen");
			yield return new WaitForSeconds(0.5f);
			gd.BlackOut = false;
		}else{
			// Grand Prix moves on to the cup's next track.
			if(type == RaceStyle.GrandPrix)
				ts.nextTrack = ts.nextTrack + 1;
			//Custom Race should ask for new level!
			if(type == RaceStyle.CustomRace){
				// A custom race sets nextTrack to -1 and shows Level_Select each frame until
				// nextTrack changes, then removes it.
				ts.nextTrack = -1;
				transform.gameObject.AddComponent(typeof(Level_Select));
				yield return null;
				while(ts.nextTrack == -1){
					((Level_Select)transform.GetComponent(typeof(Level_Select))).hidden = false;
					yield return null;
				}
				Destroy((Level_Select)transform.GetComponent(typeof(Level_Select)));
			}
			
			//Fade out, then let the next race start
			gd.BlackOut = true;
			yield return new WaitForSeconds(0.5f);
			Debug.Log("SPRacers length:"+SPRacers.Length);
			// Clears RaceStarted on the single-player script after the fade-out.
			ts.RaceStarted = false;
		}
	}

	/// <summary>
	/// Outlined label in black.
	/// </summary>
	public virtual void OutLineLabel (Rect pos, string text, float Distance) {
		OutLineLabel(pos, text, Distance, Color.black);
	}

	/// <summary>
	/// Draws text four times, offset by Distance (at least 1 px) right, down, left and up, in
	/// Colour. It then draws the text on top in the style's own colour with Colour's alpha. Uses
	/// the skin's Special Label style.
	/// </summary>
	public virtual void OutLineLabel (Rect pos, string text, float Distance,	Color Colour) {
		Distance = Mathf.Clamp(Distance, 1, Mathf.Infinity);
		GUIStyle outLine = new GUIStyle(UnityEngine.GUI.skin.GetStyle("Special Label"));
		outLine.normal.textColor = Colour;
		//Draw backing text
		UnityEngine.GUI.Label(new Rect(pos.x + Distance, pos.y, pos.width, pos.height), text, outLine);
		UnityEngine.GUI.Label(new Rect(pos.x, pos.y + Distance, pos.width, pos.height), text, outLine);
		UnityEngine.GUI.Label(new Rect(pos.x - Distance, pos.y, pos.width, pos.height), text, outLine);
		UnityEngine.GUI.Label(new Rect(pos.x, pos.y - Distance, pos.width, pos.height), text, outLine);
		
		//Draw Text
		GUIStyle inLine = new GUIStyle(UnityEngine.GUI.skin.GetStyle("Special Label"));
		inLine.normal.textColor = new Color(inLine.normal.textColor.r,inLine.normal.textColor.g,inLine.normal.textColor.b,Colour.a);
		UnityEngine.GUI.Label(pos, text, inLine);

	}
	/// <summary>
	/// Same as OutLineLabel but with the skin's plain Label style.
	/// </summary>
	public virtual void OutLineLabel2 (Rect pos, string text, float Distance,	Color Colour) {
		Distance = Mathf.Clamp(Distance, 1, Mathf.Infinity);
		GUIStyle outLine = new GUIStyle(UnityEngine.GUI.skin.GetStyle("Label"));
		outLine.normal.textColor = Colour;
		//Draw backing text
		UnityEngine.GUI.Label(new Rect(pos.x + Distance, pos.y, pos.width, pos.height), text, outLine);
		UnityEngine.GUI.Label(new Rect(pos.x, pos.y + Distance, pos.width, pos.height), text, outLine);
		UnityEngine.GUI.Label(new Rect(pos.x - Distance, pos.y, pos.width, pos.height), text, outLine);
		UnityEngine.GUI.Label(new Rect(pos.x, pos.y - Distance, pos.width, pos.height), text, outLine);
		
		//Draw Text
		GUIStyle inLine = new GUIStyle(UnityEngine.GUI.skin.GetStyle("Label"));
		inLine.normal.textColor = new Color(inLine.normal.textColor.r,inLine.normal.textColor.g,inLine.normal.textColor.b,Colour.a);
		UnityEngine.GUI.Label(pos, text, inLine);
		
	}
	
	/// <summary>
	/// Tests whether the mouse is inside a GUI rect.
	/// </summary>
	public virtual bool WithinBounds (Rect Area){
		// Input.mousePosition has its origin at the bottom-left and GUI rects at the top-left, so
		// y is flipped. On a 1080 px screen, mouse y 1000 is GUI y 80.
		if( (Input.mousePosition.x >= Area.x) && 
			   (Input.mousePosition.x <= (Area.x + Area.width)) &&
			   ((Screen.height - Input.mousePosition.y) >= Area.y) && 
			   ((Screen.height - Input.mousePosition.y) <= (Area.y + Area.height))){
			return true;	
		}else{
			return false;	
		}
	}
	
	/// <summary>
	/// Treats a timer of exactly 0:00:000 as not set. Every check for unfinished racers and missing
	/// best times depends on this.
	/// </summary>
	public virtual bool isEmpty (Timer timer) {
		int a= timer.Minute;
		int b= timer.Second;
		int c= timer.milliSecond;
		if(a == 0 && b == 0 && c == 0){
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Releases the menu key lock after 0.2 s of scaled time.
	/// </summary>
	public virtual IEnumerator keyWait () {
		yield return new WaitForSeconds(0.2f);
		keyLock = false;
	}
	
	/// <summary>
	/// Passes the countdown value to start-boost logic: to every kart offline, or only to the local
	/// player's kart online.
	/// </summary>
	public virtual void setStartBoost (int val) {
		if(!Network.isServer && !Network.isClient){
			for(int i=0;i<SPRacers.Length;i++){
				((kartScript)SPRacers[i].rep.GetComponent(typeof(kartScript))).startBoosting = val;
			}
		}else{
			((kartScript)((Client)transform.GetComponent(typeof(Client))).me.rep.GetComponent(typeof(kartScript))).startBoosting = val;
		}
	}
	
	/// <summary>
	/// Removes the racer owned by the given network player and rebuilds SPRacers one shorter.
	/// </summary>
	public virtual void RemovePlay (NetworkPlayer player) {
		int cP = -1;
		for(int i = 0; i< SPRacers.Length; i ++){
			if(SPRacers[i].networkRep == player)
			{
				cP = i;
				break;
			}
		}
		
		UnityScript.Lang.Array newArray = SPRacers;
		newArray.RemoveAt(cP);
		SPRacers = (PlayerRacer[]) newArray.ToBuiltin(typeof(PlayerRacer));
	}
}
