/*
 * Runs a game's title screen and menu tree, drawn with Unity's immediate-mode GUI. Each OnGUI
 * frame reads the first controller's submit, cancel and vertical input, draws the option images
 * for the current Menu state, and starts coroutines to move between states. ChangeState slides the
 * option column off screen and back in, and while it runs no submit or cancel is read. HideTitles
 * slides the logo and side image away for the credits, character select and tournament screens.
 * Race choices start StartSinglePlayer, which waits for character and track picks on the shared
 * game-data objects; Return backs out of that.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public class Main_Menu : MonoBehaviour
{
	/// <summary>
	/// Game-data component found on the "GameData" object in Start; its BlackOut, gameTag,
	/// unlockedInsane and currentChoices are read or written here.
	/// </summary>
	private CurrentGameData gd;

	/// <summary>
	/// Input manager on the same object. Its controller array c decides whether the menu reacts at
	/// all, and element 0 supplies every axis read.
	/// </summary>
	private InputManager im;

	/// <summary>
	/// Single-player component on the game-data object; StartSinglePlayer polls its nextTrack and
	/// finally enables it.
	/// </summary>
	private SinglePlayer_Script sps;

	/// <summary>
	/// Compared with the downloaded text on the start screen to choose the version label.
	/// </summary>
	public string version;

	public Texture2D Logo;

	/// <summary>
	/// Current screen. Only ChangeState assigns it, at the midpoint of its slide.
	/// </summary>
	public Menu State;

	/// <summary>
	/// Latched on the first nonzero vertical reading and cleared only when the axis returns to 0,
	/// so a held stick moves the selection one step.
	/// </summary>
	public bool VerticalLock;

	/// <summary>
	/// Same latch for the horizontal axis, used only by the Options screen.
	/// </summary>
	public bool HorizontalLock;

	/// <summary>
	/// Index into the options array built this frame. It wraps at both ends and is reset to 0 on
	/// every state change.
	/// </summary>
	public int currentSelection;

	/// <summary>
	/// True while FlashRed runs, so repeated presses on a locked entry don't start overlapping
	/// fades.
	/// </summary>
	public bool Flashing;

	/// <summary>
	/// Colour of the "[Locked]" label. Start zeroes its alpha, so the label is invisible until
	/// FlashRed raises it.
	/// </summary>
	public Color LockedColourAlpha;

	/// <summary>
	/// Stays null until Start has waited its first second, and the start screen shows a fallback
	/// label until then.
	/// </summary>
	private WWW versionCheck;

	/// <summary>
	/// Set when the version download reports an error.
	/// </summary>
	private bool Error;

	/// <summary>
	/// True for the whole of ChangeState. OnGUI reads no submit or cancel while it is set, so one
	/// press can't queue a second transition.
	/// </summary>
	public bool scrolling;

	/// <summary>
	/// Horizontal pixel offset added to the option column: 0 at rest, and -Screen.width/2 at the
	/// midpoint of a transition.
	/// </summary>
	private int sideScroll;

	/// <summary>
	/// Seconds for each half of ChangeState and for a HideTitles slide.
	/// </summary>
	public float scrollTime;

	/// <summary>
	/// Offset for the title art. It is subtracted from the side image's x and added to the logo's
	/// y, so a negative value pushes the image right and the logo up.
	/// </summary>
	public int titlesideScroll;

	/// <summary>
	/// Records which way the titles last slid, so HideTitles starts only once per change of screen
	/// group.
	/// </summary>
	public bool animated;

	/// <summary>
	/// Set while character and track selection run, blocking menu input; Return clears it.
	/// </summary>
	public bool locked;

	public string NetworkIP;

	public int NetworkPort;

	public string NetworkPortText;

	public string NetworkPassword;

	public int HostPort;

	public string HostPortText;

	public string HostPassword;

	public bool WithBots;

	public bool Automatic;

	public bool conscious;

	public int MinPlayers;

	public string MinPlayersText;

	/// <summary>
	/// Pending player name, loaded from PlayerPrefs key "playerName" and written back only by
	/// SaveChanges.
	/// </summary>
	public string playerName;

	/// <summary>
	/// Pending index into Screen.resolutions, applied only on SaveChanges.
	/// </summary>
	private int ScreenR;

	/// <summary>
	/// Pending full-screen flag.
	/// </summary>
	private bool FullScreen;

	/// <summary>
	/// Pending quality level, an index into QualitySettings.names.
	/// </summary>
	private int Quality;

	/// <summary>
	/// Y position of the credits logo. It is set to Screen.height on entry and decreases each
	/// frame, so the credits roll upward.
	/// </summary>
	private float creditsHeight;

	private AudioClip ConfirmSound;

	private AudioClip BackSound;

	private bool vertiLock;

	/// <summary>
	/// The scroll position must be stored across frames because GUILayout.BeginScrollView returns
	/// the updated value.
	/// </summary>
	private Vector2 serverScroll;

	/// <summary>
	/// Defaults for a new component. Public fields can still be replaced by values serialized in
	/// the scene.
	/// </summary>
	public Main_Menu()
	{
		State = Menu.StartScreen;
		LockedColourAlpha = Color.red;
		scrollTime = 5;
		NetworkIP = "127.0.0.1";
		NetworkPort = 25000;
		HostPort = 25000;
		conscious = true;
	}

	/// <summary>
	/// Stretches the first child's GUITexture to the full screen height at a fixed aspect, anchored
	/// at the left. For example, a height of 1080 gives a width of about 1922.
	/// </summary>
	public virtual void Update()
	{
		var background = transform.GetChild(0).guiTexture;
		background.pixelInset = new Rect(0, 0, (Screen.height * 1.7795138f), Screen.height);
	}

	/// <summary>
	/// Asks the master server for hosts under this game type early, so the PollHostList call in
	/// OnGUI has a cached result to return.
	/// </summary>
	public virtual void Awake()
	{
		MasterServer.RequestHostList("YogscartTournament");
	}

	/// <summary>
	/// Coroutine: gets the shared components, holds a one-second blackout with controller changes
	/// disabled, then starts the version download.
	/// </summary>
	public virtual IEnumerator Start()
	{
		gd = (CurrentGameData) GameObject.Find("GameData").GetComponent(typeof(CurrentGameData));
		im = (InputManager) GameObject.Find("GameData").GetComponent(typeof(InputManager));
		sps = (SinglePlayer_Script) gd.GetComponent(typeof(SinglePlayer_Script));
		// Stops the input manager changing controllers during the blackout.
		im.allowedToChange = false;
		gd.BlackOut = true;
		LockedColourAlpha.a = 0;
		// Fills the pending option fields from the live settings.
		GetOptionSettings();
		ConfirmSound = (AudioClip) Resources.Load("Music & Sounds/SFX/confirm", typeof(AudioClip));
		BackSound = (AudioClip) Resources.Load("Music & Sounds/SFX/back", typeof(AudioClip));
		yield return new WaitForSeconds(1);
		gd.BlackOut = false;
		im.allowedToChange = true;
		string url = "https://updates.example/version.txt";
		versionCheck = new WWW(url);
		// Suspends until the download ends; the start screen shows "[Checking]" while isDone is
		// false.
		yield return versionCheck;
		if (!String.IsNullOrEmpty(versionCheck.error))
		{
			Error = true;
		}
	}

	public virtual void OnGUI()
	{
		// Polled every frame; it feeds both the tournament server list and the online indicator on
		// the Multiplayer screen.
		var servers = MasterServer.PollHostList();
		GUI.skin = (GUISkin) Resources.Load("GUISkins/Main Menu", typeof(GUISkin));
		// Scales text by the mean screen side. For example, 1920x1080 gives 1500/30 = 50.
		var fontSize = ((Screen.height + Screen.width) / 2f) / 30f;
		GUI.skin.label.fontSize = (int) fontSize;
		GUI.skin.customStyles[4].fontSize = (int) fontSize;
		var texture = (Texture2D) Resources.Load("UI Textures/New Main Menu/Side Images/" + UnityEngine.Random.Range(0, 1), typeof(Texture2D));
		GUI.DrawTexture(new Rect(((Screen.width / 2f) - titlesideScroll), 10, (Screen.width / 2f), (Screen.height - 20)), texture, ScaleMode.ScaleToFit);
		var logoWidth = Screen.width / 2f;
		var logoRatio = logoWidth / Logo.width;
		// The logo sits Screen.width/20 from the left, its height scaled by the same ratio as its
		// width to keep its aspect.
		var logoPos = new Rect(Screen.width / 20f, ((Screen.width / 20f) + titlesideScroll), logoWidth, Logo.height * logoRatio);
		GUI.DrawTexture(logoPos, Logo);
		// These screens need the full width, so the titles slide away. The animated flag makes
		// each direction start one coroutine only.
		if (((((State == Menu.Credits) || (State == Menu.CharacterSelect)) || (State == Menu.TournamentMenu))))
		{
			if((!animated))
			{
				StartCoroutine_Auto(HideTitles(true));
				animated = true;
			}
		}
		else
		{
			if(animated)
			{
				StartCoroutine_Auto(HideTitles(false));
				animated = false;
			}
		}
		String userType = null;
		if((gd.gameTag == User.Backer))
		{
			userType = "Jingle Jam Backer";
		}
		if((gd.gameTag == User.VIP))
		{
			userType = "VIP";
		}
		if(userType != null)
		{
			// The label width is estimated as half the font size per character, and it is
			// right-aligned 10px from the bottom-right corner. For example, 3 characters at size
			// 50 give 75px.
			OutLineLabel2(new Rect(((Screen.width - 10) - ((userType).Length * (fontSize / 2f))), ((Screen.height - (Screen.height / 20f)) - 10), ((userType).Length * (fontSize / 2f)), (Screen.height / 20f)), userType, 2);
		}
		String[] options = null;
		String currT = null;
		Rect textPos;
		// With no controller registered only this prompt is drawn, and none of the input or menu
		// code below runs.
		if(((im.c == null) || ((im.c).Length == 0)))
		{
			textPos = new Rect((sideScroll + (Screen.width / 20f)), ((Screen.width / 20f) * 6), (Screen.width / 2f), (Screen.height / 4f));
			OutLineLabel2(textPos, "Press start on any controller or keyboard", 2);
		}
		bool submit = false;
		bool cancel = false;
		float width1 = 0;
		float height = 0;
		int index = 0;
		float rowHeight = 0;
		if((im.c != null) && ((im.c).Length > 0))
		{
			// Input is ignored during a slide or while selection is locked.
			if((locked == false) && (scrolling == false))
			{
				var submitInput = im.c[0].GetInput("Submit");
				submit = (!(submitInput == 0));
				var cancelInput = im.c[0].GetInput("Cancel");
				cancel = (!(cancelInput == 0));
			}
			if(submit)
			{
				// Feedback sounds play on the Background child's AudioSource for every submit or
				// cancel, including presses on locked entries.
				transform.FindChild("Background").audio.PlayOneShot((AudioClip) Resources.Load("Music & Sounds/SFX/confirm", typeof(AudioClip)));
			}
			if(cancel)
			{
				transform.FindChild("Background").audio.PlayOneShot((AudioClip) Resources.Load("Music & Sounds/SFX/back", typeof(AudioClip)));
			}
			// Each branch sets options (the image names), currT (the image folder), and the cancel
			// and submit actions for currentSelection. Transitions go through ChangeState, which
			// sets scrolling at once and so blocks input from the next frame on.
			var currentState = State;
			if((currentState == Menu.StartScreen))
			{
				options = new String[0];
				var pressStart = (Texture2D) Resources.Load("UI Textures/New Main Menu/Press Start", typeof(Texture2D));
				var width = Screen.width / 3f;
				var ratio = width / pressStart.width;
				// The "Press Start" art sits at two thirds of the screen height and the version
				// label at five sixths, both the same width of a third of the screen.
				var position = new Rect((sideScroll + ((Screen.width / 20f) * 2.5f)), (Screen.height * 0.6666667f), width, pressStart.height * ratio);
				GUI.DrawTexture(position, pressStart);
				var position1 = new Rect((sideScroll + ((Screen.width / 20f) * 2.5f)), (Screen.height * 0.8333333f), width, pressStart.height * ratio);
				// The label has five outcomes: a fallback before the request exists, "[Checking]",
				// the no-connection text on error, the downloaded text when it matches version, or
				// an update notice otherwise.
				if(versionCheck != null)
				{
					if((versionCheck.isDone == false))
					{
						OutLineLabel(position1, (version + " [Checking]"), 2);
					}
					else
					{
						if(Error)
						{
							OutLineLabel(position1, (version + " [NO Internet Connection]"), 2);
						}
						else
						{
							if((version == versionCheck.text))
							{
								OutLineLabel(position1, versionCheck.text, 2);
							}
							else
							{
								OutLineLabel(position1, (version + " [UPDATE AVAILABLE]"), 2);
							}
						}
					}
				}
				else
				{
					OutLineLabel(position1, (version + " I AM ERROR!"), 2);
				}
				if(submit)
				{
					StartCoroutine_Auto(ChangeState(Menu.MainMenu));
				}
			}
			else if((currentState == Menu.MainMenu))
			{
				options = new String[]{"SinglePlayer", "Multiplayer", "Options", "Credits", "Quit"};
				currT = "State 1";
				if(cancel)
				{
					StartCoroutine_Auto(ChangeState(Menu.StartScreen));
				}
				if(submit)
				{
					var mainChoice = currentSelection;
					if((mainChoice == 0))
					{
						StartCoroutine_Auto(ChangeState(Menu.LocalMenu));
					}
					else if((mainChoice == 1))
					{
						// This entry only flashes the "[Locked]" label.
						StartCoroutine_Auto(FlashRed());
					}
					else if((mainChoice == 2))
					{
						StartCoroutine_Auto(ChangeState(Menu.Options));
					}
					else if((mainChoice == 3))
					{
						// The credits start just below the bottom edge.
						creditsHeight = Screen.height;
						StartCoroutine_Auto(ChangeState(Menu.Credits));
					}
					else if((mainChoice == 4))
					{
						Application.Quit();
					}
				}
			}
			else if((currentState == Menu.LocalMenu))
			{
				options = new String[]{"Grand Prix", "Custom Race", "Time Trial", "Back"};
				currT = "State 2";
				if(cancel)
				{
					StartCoroutine_Auto(ChangeState(Menu.MainMenu));
				}
				if(submit)
				{
					var localChoice = currentSelection;
					if((localChoice == 0))
					{
						((Level_Select) transform.GetComponent(typeof(Level_Select))).GrandPrixOnly = true;
						((SinglePlayer_Script) gd.transform.GetComponent(typeof(SinglePlayer_Script))).type = RaceStyle.GrandPrix;
						StartCoroutine_Auto(ChangeState(Menu.DifficultyMenu));
					}
					else if((localChoice == 1))
					{
						((Level_Select) transform.GetComponent(typeof(Level_Select))).GrandPrixOnly = false;
						((SinglePlayer_Script) gd.transform.GetComponent(typeof(SinglePlayer_Script))).type = RaceStyle.CustomRace;
						StartCoroutine_Auto(ChangeState(Menu.DifficultyMenu));
					}
					else if((localChoice == 2))
					{
						((Level_Select) transform.GetComponent(typeof(Level_Select))).GrandPrixOnly = false;
						((SinglePlayer_Script) gd.transform.GetComponent(typeof(SinglePlayer_Script))).type = RaceStyle.TimeTrial;
						im.RemoveOtherControllers();
						im.allowedToChange = false;
						StartCoroutine("StartSinglePlayer");
						locked = true;
						StartCoroutine_Auto(ChangeState(Menu.CharacterSelect));
					}
					else if((localChoice == 3))
					{
						StartCoroutine_Auto(ChangeState(Menu.MainMenu));
					}
				}
			}
			else if((currentState == Menu.Multiplayer))
			{
				options = new String[]{"Tournament", "Host", "Join", "Back"};
				currT = "State 4";
				if(cancel)
				{
					StartCoroutine_Auto(ChangeState(Menu.MainMenu));
				}
				if(submit)
				{
					var multiplayerChoice = currentSelection;
					if((multiplayerChoice == 0))
					{
						StartCoroutine_Auto(ChangeState(Menu.TournamentMenu));
					}
					else if((multiplayerChoice == 1))
					{
						// Host and Join only flash the "[Locked]" label.
						StartCoroutine_Auto(FlashRed());
					}
					else if((multiplayerChoice == 2))
					{
						StartCoroutine_Auto(FlashRed());
					}
					else if((multiplayerChoice == 3))
					{
						StartCoroutine_Auto(ChangeState(Menu.MainMenu));
					}
				}
			}
			else if((currentState == Menu.TournamentMenu))
			{
				options = new String[]{"Back"};
				currT = "Tournament_Lobby";
				// The list image is a quarter of the screen wide, with its height kept in
				// proportion, and centred vertically.
				var serverList = (Texture2D) Resources.Load(("UI Textures/New Main Menu/" + currT) + "/Server_List", typeof(Texture2D));
				width1 = Screen.width / 4f;
				var ratio1 = width1 / serverList.width;
				height = serverList.height * ratio1;
				var position2 = new Rect((sideScroll + (width1 / 2f)), (Screen.height / 2f) - (height / 2f), width1, height);
				GUI.DrawTexture(position2, serverList);
				if(cancel)
				{
					StartCoroutine_Auto(ChangeState(Menu.Multiplayer));
				}
				// The inner area is inset 10px at the sides, 60px at the top and 10px at the
				// bottom. Each host shows as name, connected and limit, e.g. "Race 3 / 8".
				position2 = new Rect((sideScroll + (width1 / 2f)) + 10, ((Screen.height / 2f) - (height / 2f)) + 60, width1 - 20, height - 70);
				GUILayout.BeginArea(position2);
				serverScroll = GUILayout.BeginScrollView(serverScroll, false, true);
				for (var s = 0; (s < servers.Length); s++)
				{
					var element = servers[s];
					var server = ((element.gameName + " ") + element.connectedPlayers) + " / " + element.playerLimit;
					GUILayout.Label(server);
				}
				GUILayout.EndScrollView();
				GUILayout.EndArea();
				// Back is the only option on this screen.
				if(submit && currentSelection == 0)
				{
					StartCoroutine_Auto(ChangeState(Menu.Multiplayer));
				}
			}
			else if((currentState == Menu.DifficultyMenu))
			{
				if((gd.unlockedInsane))
				{
					// Unlocking Insane adds a fourth speed, which moves Back from index 3 to 4.
					// The check below treats every other index as a difficulty.
					options = new String[]{"50cc", "100cc", "150cc", "Insane", "Back"};
				}
				else
				{
					options = new String[]{"50cc", "100cc", "150cc", "Back"};
				}
				currT = "State 3";
				if(cancel)
				{
					StartCoroutine_Auto(ChangeState(Menu.LocalMenu));
				}
				if(submit)
				{
					if((((gd.unlockedInsane && currentSelection != 4) || (gd.unlockedInsane == false && currentSelection != 3))))
					{
						((SinglePlayer_Script) gd.transform.GetComponent(typeof(SinglePlayer_Script))).Difficulty = currentSelection;
						StartCoroutine("StartSinglePlayer");
						// locked blocks the menu until Return, while the selection coroutine
						// drives other components.
						locked = true;
						StartCoroutine_Auto(ChangeState(Menu.CharacterSelect));
					}
					else
					{
						StartCoroutine_Auto(ChangeState(Menu.LocalMenu));
					}
				}
			}
			else if((currentState == Menu.CharacterSelect))
			{
				options = new String[0];
				// No options here; input is locked and the screen is left through Return.
				currT = "State 14";
			}
			else if((currentState == Menu.Credits))
			{
				options = new String[0];
				currT = "State 9";
				if(cancel)
				{
					StartCoroutine_Auto(ChangeState(Menu.MainMenu));
				}
				if(submit)
				{
					StartCoroutine_Auto(ChangeState(Menu.MainMenu));
				}
				var credits = new String[]{"Sam - Project Manager / Developer", "Gear_Bolt - Lead Programmer / Networking", "Lyra - Level Design / UI", "Whiskerbot - Character Design / Graphics Designer", "Max - Animation", "Juno - Music", "Kiwi (@ExampleHandle) - Community Manager", "AnvilCrabs - Community Manager", "Yogscart is a non-profit fan game and is in no way affiliated with the Yogscast or the Youth Olympic Games", "We hope you enjoyed the alpha"};
				// Each credit line is one logo height below the previous one. Line i sits (i+1)
				// logo heights below the logo's top.
				var creditsWidth = Screen.width / 2f;
				var creditsRatio = creditsWidth / Logo.width;
				var creditsLogoPos = new Rect((Screen.width / 2f) - (creditsWidth / 2f), creditsHeight, creditsWidth, Logo.height * creditsRatio);
				GUI.DrawTexture(creditsLogoPos, Logo);
				{
					for (var i = 0; (i < credits.Length); i++)
					{
						OutLineLabel(new Rect((Screen.width / 2f) - (creditsWidth / 2f), creditsHeight + ((Logo.height * creditsRatio) * (i + 1)), creditsWidth, Logo.height * creditsRatio), credits[i], 2);
					}
				}
				// The credits rise 40 pixels per second and keep moving until the screen is left.
				creditsHeight -= ((Time.deltaTime * 40));
			}
			else if((currentState == Menu.Options))
			{
				// Options edit pending fields only. Cancel and Back reload them from the live
				// settings, discarding any changes.
				options = new String[]{"Resolution", "FullScreen", "Quality", "PlayerName", "ResetEverything", "SaveChanges", "Back"};
				currT = "State 8";
				if(cancel)
				{
					GetOptionSettings();
					StartCoroutine_Auto(ChangeState(Menu.MainMenu));
				}
				if(submit)
				{
					var optionChoice = currentSelection;
					if((optionChoice == 1))
					{
						// This flips only the pending flag; the screen mode changes on
						// SaveChanges.
						if((FullScreen))
						{
							FullScreen = false;
						}
						else
						{
							FullScreen = true;
						}
					}
					else if((optionChoice == 4))
					{
						// Resets the stored progress and the name to "Player", then reloads the
						// pending fields so the screen shows the reset values.
						gd.ResetEverything();
						PlayerPrefs.SetString("playerName", "Player");
						GetOptionSettings();
						gd.Popup("All Grand Prix, Time Trial, Character, Hat, Kart, Wheel and Player data has been reset.");
						Debug.Log("Deleted!");
					}
					else if((optionChoice == 5))
					{
						// Applies the pending resolution, full-screen flag and quality, and stores
						// the name and lapis count.
						Screen.SetResolution(Screen.resolutions[ScreenR].width, Screen.resolutions[ScreenR].height, FullScreen);
						QualitySettings.SetQualityLevel(Quality);
						PlayerPrefs.SetString("playerName", playerName);
						PlayerPrefs.SetInt("overallLapisCount", gd.overallLapisCount);
						gd.Popup("Your changes have been saved!");
						Debug.Log("Done!");
					}
					else if((optionChoice == 6))
					{
						GetOptionSettings();
						StartCoroutine_Auto(ChangeState(Menu.MainMenu));
					}
				}
			}
			// A positive axis value moves the selection toward index 0, with wrap-around. For
			// example, with 5 options, moving up from 0 gives -1, which wraps to 4.
			if(((im.c[0].GetInput("Vertical") != 0) && (VerticalLock == false)))
			{
				VerticalLock = true;
				var toChange = (-Mathf.Sign(im.c[0].GetInput("Vertical")));
				currentSelection = (int) (currentSelection + toChange);
				if((currentSelection < 0))
				{
					currentSelection = options.Length - 1;
				}
				if((currentSelection >= options.Length))
				{
					currentSelection = 0;
				}
			}
			if((im.c[0].GetInput("Vertical") == 0))
			{
				VerticalLock = false;
			}
			// Images load from "UI Textures/New Main Menu/<currT>/<option>" plus a "_Sel" variant.
			// Rows are Screen.height/15 tall and start at row 5, so index 0 sits a third of the
			// way down.
			for (index = 0; (index < options.Length); index++)
			{
				var unsel = (Texture2D) Resources.Load(((("UI Textures/New Main Menu/" + currT) + "/") + options[index]), typeof(Texture2D));
				var sel = (Texture2D) Resources.Load(((("UI Textures/New Main Menu/" + currT) + "/") + options[index]) + "_Sel", typeof(Texture2D));
				rowHeight = Screen.height / 15f;
				var rowRatio = rowHeight / unsel.height;
				Rect optionPos;
				if((State != Menu.TournamentMenu))
				{
					optionPos = new Rect(sideScroll + (Screen.width / 20f), rowHeight * (index + 5), unsel.width * rowRatio, rowHeight);
				}
				else
				{
					// On the tournament screen the single Back entry sits just below the server
					// list.
					optionPos = new Rect(sideScroll + (width1 / 2f), (Screen.height / 2f) + (height / 2f), unsel.width * rowRatio, rowHeight);
				}
				if(currentSelection == index)
				{
					GUI.DrawTexture(optionPos, sel, ScaleMode.ScaleToFit);
				}
				else
				{
					GUI.DrawTexture(optionPos, unsel, ScaleMode.ScaleToFit);
				}
				// When im.WithinBounds reports the row's rect, the selection moves to that row.
				if(im.WithinBounds(optionPos, true))
				{
					currentSelection = index;
				}
				// A status label next to the Tournament row: green if the polled host list has
				// entries, red otherwise.
				if((State == Menu.Multiplayer && index == 0))
				{
					if(((servers).Length > 0))
					{
						OutLineLabel(new Rect(((sideScroll + (Screen.width / 20f)) + (unsel.width * rowRatio)), (rowHeight * (index + 5)), ((GUI.skin.font.fontSize) * 15), rowHeight), "Servers Online", 2, Color.green);
					}
					else
					{
						OutLineLabel(new Rect(((sideScroll + (Screen.width / 20f)) + (unsel.width * rowRatio)), (rowHeight * (index + 5)), ((GUI.skin.font.fontSize) * 15), rowHeight), "Servers Offline", 2, Color.red);
					}
				}
				if(State == Menu.Options)
				{
					// This runs once per row inside the loop, but the latch means one press
					// changes the value only once.
					if(((im.c[0].GetInput("Horizontal") != 0) && (HorizontalLock == false)))
					{
						HorizontalLock = true;
						var toChange2 = (Mathf.Sign(im.c[0].GetInput("Horizontal")));
						if(currentSelection == 0)
						{
							// Cycles the pending resolution with wrap-around.
							ScreenR = (int) (ScreenR + toChange2);
							if((ScreenR < 0))
							{
								ScreenR = Screen.resolutions.Length - 1;
							}
							if((ScreenR >= Screen.resolutions.Length))
							{
								ScreenR = 0;
							}
						}
						if(currentSelection == 2)
						{
							Quality = (int) (Quality + toChange2);
							if((Quality < 0))
							{
								Quality = QualitySettings.names.Length - 1;
							}
							if((Quality >= QualitySettings.names.Length))
							{
								Quality = 0;
							}
						}
					}
					if((im.c[0].GetInput("Horizontal") == 0))
					{
						HorizontalLock = false;
					}
					if((index == 0))
					{
						// The value column starts at Screen.width/10 plus the row image width. The
						// left arrow square ends where the value starts, and the right arrow ends
						// 2.5 row widths past the column base.
						var resPos = new Rect((sideScroll + (Screen.width / 10f)) + (unsel.width * rowRatio), (rowHeight * (index + 5)), (unsel.width * rowRatio), rowHeight);
						if(im.WithinBounds(resPos, true))
						{
							currentSelection = 0;
						}
						OutLineLabel2(resPos, ((Screen.resolutions[ScreenR].width) + " x ") + Screen.resolutions[ScreenR].height, 2, Color.black);
						var leftArrow = new Rect(((sideScroll + (Screen.width / 10f)) + ((unsel.width * rowRatio) - rowHeight)), (rowHeight * (index + 5)), rowHeight, rowHeight);
						var rightArrow = new Rect((((sideScroll + (Screen.width / 10f)) + ((unsel.width * rowRatio) * 2.5f)) - rowHeight), (rowHeight * (index + 5)), rowHeight, rowHeight);
						// An arrow acts only when submit is pressed while im.WithinBounds reports
						// its rect.
						if(im.WithinBounds(leftArrow, true))
						{
							if(submit)
							{
								ScreenR--;
								if((ScreenR < 0))
								{
									ScreenR = Screen.resolutions.Length - 1;
								}
							}
						}
						if(im.WithinBounds(rightArrow, true))
						{
							if(submit)
							{
								ScreenR++;
								if((ScreenR >= Screen.resolutions.Length))
								{
									ScreenR = 0;
								}
							}
						}
						GUI.DrawTexture(leftArrow, (Texture2D) Resources.Load("UI Textures/New Main Menu/Left_Arrow", typeof(Texture2D)));
						GUI.DrawTexture(rightArrow, (Texture2D) Resources.Load("UI Textures/New Main Menu/Right_Arrow", typeof(Texture2D)));
					}
					if((index == 1))
					{
						// Shows a Yes or No image for the pending full-screen flag.
						var yes = (Texture2D) Resources.Load("UI Textures/New Main Menu/State 5/Yes", typeof(Texture2D));
						var no = (Texture2D) Resources.Load("UI Textures/New Main Menu/State 5/No", typeof(Texture2D));
						var resPos1 = new Rect((sideScroll + (Screen.width / 10f)) + (unsel.width * rowRatio), (rowHeight * (index + 5)), (unsel.width * rowRatio), rowHeight);
						if(im.WithinBounds(resPos1, true))
						{
							currentSelection = 1;
						}
						if(FullScreen)
						{
							GUI.DrawTexture(resPos1, yes, ScaleMode.ScaleToFit);
						}
						else
						{
							GUI.DrawTexture(resPos1, no, ScaleMode.ScaleToFit);
						}
					}
					if((index == 2))
					{
						var resPos2 = new Rect((sideScroll + (Screen.width / 10f)) + (unsel.width * rowRatio), (rowHeight * (index + 5)), (unsel.width * rowRatio), rowHeight);
						if(im.WithinBounds(resPos2, true))
						{
							currentSelection = 2;
						}
						OutLineLabel2(resPos2, QualitySettings.names[Quality], 2, Color.black);
						var leftArrow1 = new Rect(((sideScroll + (Screen.width / 10f)) + ((unsel.width * rowRatio) - rowHeight)), (rowHeight * (index + 5)), rowHeight, rowHeight);
						var rightArrow1 = new Rect((((sideScroll + (Screen.width / 10f)) + ((unsel.width * rowRatio) * 2.5f)) - rowHeight), (rowHeight * (index + 5)), rowHeight, rowHeight);
						if(im.WithinBounds(leftArrow1, true))
						{
							if(submit)
							{
								Quality--;
								if((Quality < 0))
								{
									Quality = QualitySettings.names.Length - 1;
								}
							}
						}
						if(im.WithinBounds(rightArrow1, true))
						{
							if(submit)
							{
								Quality++;
								if((Quality >= QualitySettings.names.Length))
								{
									Quality = 0;
								}
							}
						}
						GUI.DrawTexture(leftArrow1, (Texture2D) Resources.Load("UI Textures/New Main Menu/Left_Arrow", typeof(Texture2D)));
						GUI.DrawTexture(rightArrow1, (Texture2D) Resources.Load("UI Textures/New Main Menu/Right_Arrow", typeof(Texture2D)));
					}
					if((index == 3))
					{
						var resPos3 = new Rect((sideScroll + (Screen.width / 10f)) + (unsel.width * rowRatio), (rowHeight * (index + 5)), (unsel.width * rowRatio), rowHeight);
						if(im.WithinBounds(resPos3, true))
						{
							currentSelection = 3;
						}
						// The name is editable only while its row is selected; otherwise it is
						// drawn as a plain label.
						if((currentSelection == 3))
						{
							playerName = GUI.TextField(resPos3, playerName.ToString());
						}
						else
						{
							GUI.Label(resPos3, playerName);
						}
					}
				}
			}
		}
		// After the loop, index equals options.Length, so this label sits one row below the last
		// option. It is invisible unless FlashRed has raised its alpha.
		OutLineLabel(new Rect(rowHeight, (rowHeight * (index + 5)), 100, rowHeight), "[Locked]", 2, LockedColourAlpha);
	}

	/// <summary>
	/// Fades the "[Locked]" alpha from 0 to 1 and back at 2 units per second, about half a second
	/// each way. Calls made during a flash do nothing.
	/// </summary>
	public virtual IEnumerator FlashRed()
	{
		if((Flashing == false))
		{
			Flashing = true;
			while((LockedColourAlpha.a < 1))
			{
				LockedColourAlpha.a = LockedColourAlpha.a + Time.deltaTime * 2;
				yield return null;
			}
			while((LockedColourAlpha.a > 0))
			{
				LockedColourAlpha.a = LockedColourAlpha.a - Time.deltaTime * 2;
				yield return null;
			}
			Flashing = false;
		}
	}

	/// <summary>
	/// Leaves character and track selection. It unlocks the menu, stops the coroutine started by
	/// name, hides both selection components and slides back to the local menu.
	/// </summary>
	public virtual void Return()
	{
		locked = false;
		StopCoroutine("StartSinglePlayer");
		im.allowedToChange = true;
		((newCharacterSelect) transform.GetComponent(typeof(newCharacterSelect))).hidden = true;
		((Level_Select) transform.GetComponent(typeof(Level_Select))).hidden = true;
		StartCoroutine_Auto(ChangeState(Menu.LocalMenu));
	}

	/// <summary>
	/// Shows character select every frame until gd.currentChoices is non-empty, then level select
	/// until sps.nextTrack is no longer -1. It then enables the single-player component and blacks
	/// out the screen.
	/// </summary>
	public virtual IEnumerator StartSinglePlayer()
	{
		StartCoroutine_Auto(gd.CheckforNewStuff());
		while(((gd.currentChoices).Length == 0))
		{
			((newCharacterSelect) transform.GetComponent(typeof(newCharacterSelect))).hidden = false;
			((Level_Select) transform.GetComponent(typeof(Level_Select))).hidden = true;
			yield return null;
		}
		while((sps.nextTrack == -1))
		{
			((Level_Select) transform.GetComponent(typeof(Level_Select))).hidden = false;
			yield return null;
		}
		sps.enabled = true;
		gd.BlackOut = true;
	}

	/// <summary>
	/// Uses black for the outline.
	/// </summary>
	public virtual void OutLineLabel(Rect pos, String text, float Distance)
	{
		OutLineLabel(pos, text, Distance, Color.black);
	}

	/// <summary>
	/// Draws the text four times, offset by Distance right, down, left and up in Colour, then the
	/// style's own colour on top with Colour's alpha. Distance is clamped to at least 1, and an
	/// alpha of 0 hides the whole label.
	/// </summary>
	public virtual void OutLineLabel(Rect pos, String text, float Distance, Color Colour)
	{
		Distance = Mathf.Clamp(Distance, 1, float.PositiveInfinity);
		var outlineStyle = new GUIStyle(GUI.skin.GetStyle("Label"));
		outlineStyle.normal.textColor = Colour;
		var textPos = new Rect(pos.x + Distance, pos.y, pos.width, pos.height);
		GUI.Label(textPos, text, outlineStyle);
		textPos = new Rect(pos.x, pos.y + Distance, pos.width, pos.height);
		GUI.Label(textPos, text, outlineStyle);
		textPos = new Rect(pos.x - Distance, pos.y, pos.width, pos.height);
		GUI.Label(textPos, text, outlineStyle);
		textPos = new Rect(pos.x, pos.y - Distance, pos.width, pos.height);
		GUI.Label(textPos, text, outlineStyle);
		var textStyle = new GUIStyle(GUI.skin.GetStyle("Label"));
		var textColour = textStyle.normal.textColor;
		textColour.a = Colour.a;
		textStyle.normal.textColor = textColour;
		GUI.Label(pos, text, textStyle);
	}

	/// <summary>
	/// Uses black for the outline.
	/// </summary>
	public virtual void OutLineLabel2(Rect pos, String text, float Distance)
	{
		OutLineLabel2(pos, text, Distance, Color.black);
	}

	/// <summary>
	/// Works like OutLineLabel but with the skin's "Special Label" style.
	/// </summary>
	public virtual void OutLineLabel2(Rect pos, String text, float Distance, Color Colour)
	{
		Distance = Mathf.Clamp(Distance, 1, float.PositiveInfinity);
		var outlineStyle = new GUIStyle(GUI.skin.GetStyle("Special Label"));
		outlineStyle.normal.textColor = Colour;
		var textPos = new Rect(pos.x + Distance, pos.y, pos.width, pos.height);
		GUI.Label(textPos, text, outlineStyle);
		textPos = new Rect(pos.x, pos.y + Distance, pos.width, pos.height);
		GUI.Label(textPos, text, outlineStyle);
		textPos = new Rect(pos.x - Distance, pos.y, pos.width, pos.height);
		GUI.Label(textPos, text, outlineStyle);
		textPos = new Rect(pos.x, pos.y - Distance, pos.width, pos.height);
		GUI.Label(textPos, text, outlineStyle);
		var textStyle = new GUIStyle(GUI.skin.GetStyle("Special Label"));
		var textColour = textStyle.normal.textColor;
		textColour.a = Colour.a;
		textStyle.normal.textColor = textColour;
		GUI.Label(pos, text, textStyle);
	}

	/// <summary>
	/// Loads the pending fields from the live settings. If no entry in Screen.resolutions equals
	/// the current resolution, ScreenR keeps its previous value.
	/// </summary>
	public virtual void GetOptionSettings()
	{
		for (var i = 0; (i < Screen.resolutions.Length); i++)
		{
			if(Screen.resolutions[i].Equals(Screen.currentResolution))
			{
				ScreenR = i;
				break;
			}
		}
		FullScreen = Screen.fullScreen;
		Quality = QualitySettings.GetQualityLevel();
		playerName = PlayerPrefs.GetString("playerName", "Player");
	}

	/// <summary>
	/// Lerps titlesideScroll between 0 and -(Screen.width/2 + Screen.width/20) over scrollTime of
	/// real time, so Time.timeScale has no effect. For example, a width of 1920 gives -1056.
	/// </summary>
	public virtual IEnumerator HideTitles(bool hide)
	{
		var startTime = Time.realtimeSinceStartup;
		float toScroll;
		float fromScroll;
		if(hide)
		{
			toScroll = -Screen.width / 2f - (Screen.width / 20f);
			fromScroll = 0;
		}
		else
		{
			toScroll = 0;
			fromScroll = -Screen.width / 2f - (Screen.width / 20f);
		}
		while(((Time.realtimeSinceStartup - startTime) < scrollTime))
		{
			titlesideScroll = ((int) Mathf.Lerp(fromScroll, toScroll, (Time.realtimeSinceStartup - startTime) / scrollTime));
			yield return null;
		}
	}

	/// <summary>
	/// Slides the column out to -Screen.width/2 (-960 at a width of 1920), switches State and
	/// resets the selection while it is off screen, then slides back to 0. Both halves use real
	/// time.
	/// </summary>
	public virtual IEnumerator ChangeState(Menu nextStage)
	{
		scrolling = true;
		var startTime = Time.realtimeSinceStartup;
		var toScroll = -Screen.width / 2f;
		while(((Time.realtimeSinceStartup - startTime) < scrollTime))
		{
			sideScroll = ((int) Mathf.Lerp(0, toScroll, (Time.realtimeSinceStartup - startTime) / scrollTime));
			yield return null;
		}
		sideScroll = ((int) toScroll);
		State = nextStage;
		currentSelection = 0;
		startTime = Time.realtimeSinceStartup;
		while(((Time.realtimeSinceStartup - startTime) < scrollTime))
		{
			sideScroll = ((int) Mathf.Lerp(toScroll, 0, (Time.realtimeSinceStartup - startTime) / scrollTime));
			yield return null;
		}
		sideScroll = 0;
		scrolling = false;
	}
}
