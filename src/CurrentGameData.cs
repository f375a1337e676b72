/*
 * Keeps the game's lasting state across scene loads: the current cup, track, loadout and race
 * settings, the tournament, character, kart, wheel and hat lists, and saved progress.
 * LoadEverything copies ranks, best times, unlock flags and lapis totals from PlayerPrefs into
 * those lists. CheckforNewStuff, UnlockNewCharacter, UnlockNewHat and ResetEverything write
 * PlayerPrefs first and then reload through it. OnGUI draws a black fade overlay with a looping
 * loading icon while BlackOut is set, and shows queued popup messages one at a time, pausing time
 * until player one presses Submit. Exit renames this object so the copy in the next scene can take
 * over its controllers.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CurrentGameData : MonoBehaviour{
	public User gameTag;
	public int overallLapisCount = 0;
	/// <summary>
	/// Lapis total at which the last hat was granted; a new hat is due each time overallLapisCount
	/// gets 50 past it.
	/// </summary>
	public int lastoverallLapisCount = 0;

	[HideInInspector]
	public int currentCup = -1,currentTrack = -1;
	public int currentKart = -1, currentCharacter = -1, currentHat = -1, currentWheel = -1;
	public RaceStyle type;
	public LoadOut[] currentChoices;
	
	[HideInInspector]
	public int currentPosition;
	[HideInInspector]
	public Transform Ingame;
	
	public Tournament[] Tournaments;
	[HideInInspector]
	public bool unlockedInsane;
	public Character[] Characters;
	public PowerUp[] PowerUps;
	public Kart[] Karts;
	public Wheel[] Wheels;
	public Hat[] Hats;

	public int RaceState = -1;
	public int Difficulty;
		
	public InputManager im;
	/// <summary>
	/// Queue of popup messages; only element 0 is drawn, and removePopUp drops it.
	/// </summary>
	public string[] popupText;
	public bool BlackOut = true;
	private bool isPlaying = false;
	public float PlayBackSpeed = 0.5f;
	/// <summary>
	/// Loading animation frame, cycling 0 to 22; it picks textures "1" to "23".
	/// </summary>
	private int currentFrame= 0;
	private Color ColourAlpha = Color.white;
	
	int[] iconHeights;
	Texture2D TextureLabel;
	bool inputLock = false;
	
	public void Awake(){
		// Keeps this object alive across scene loads, which is why Start must destroy the instance
		// left by Exit.
		DontDestroyOnLoad(transform.gameObject);
		LoadEverything();
		im = (InputManager)transform.GetComponent(typeof(InputManager));
	}
	
	public IEnumerator PlayAnimation(){
		while(true){
			yield return new WaitForSeconds(PlayBackSpeed);
			currentFrame++;
			if(currentFrame > 22)
				currentFrame = 0;
		}
	}
	
	public void Start(){
		// Exit renamed the previous instance "OldGameData"; its joined controllers are copied here
		// before it is destroyed. This needs im, so Awake must have run first.
		if(GameObject.Find("OldGameData") != null){
			CurrentGameData OldGameData = (CurrentGameData)GameObject.Find("OldGameData").GetComponent(typeof(CurrentGameData));
			im.c = ((InputManager)OldGameData.transform.GetComponent(typeof(InputManager))).c;
			Destroy(OldGameData.gameObject);
		}
	}

	public void OnGUI(){
		GUI.skin = (GUISkin)Resources.Load("GUISkins/Main Menu", typeof(GUISkin));
		GUI.depth = -5;
		if(TextureLabel == null)
			TextureLabel = new Texture2D(1,1);
		// Alpha rises by Time.deltaTime per call while BlackOut is set and falls otherwise, fading
		// the full-screen black texture in or out.
		if(!BlackOut && ColourAlpha.a > 0)
			ColourAlpha.a -= Time.deltaTime;
		if(BlackOut && ColourAlpha.a < 1)
			ColourAlpha.a += Time.deltaTime;
		TextureLabel.SetPixel(0,0,Color.black);
		TextureLabel.Apply();
		GUI.color = ColourAlpha;
		GUI.DrawTexture(new Rect(-5,-5,Screen.width + 5, Screen.height + 5),TextureLabel);
		// Icon size is an eighth of the mean screen side: at 1920x1080, (1080 + 1920) / 2 / 8 =
		// 187.5 pixels, placed 10 pixels from the bottom-right corner.
		float iSize = (Screen.height + Screen.width) / 2f / 8f;
		Rect loadingIconRect = new Rect(Screen.width - 10 - iSize, Screen.height - 10 - iSize, iSize, iSize);
		GUI.DrawTexture(loadingIconRect, (Texture)Resources.Load("UI Textures/Loading/" + (currentFrame + 1)));
		GUI.color = Color.white;
		
		// isPlaying makes sure the named coroutine is started once per blackout and stopped once
		// it ends.
		if(BlackOut){
			if(!isPlaying){
				StartCoroutine("PlayAnimation");
				isPlaying = true;
			}
		}else if(isPlaying){
			StopCoroutine("PlayAnimation");
			isPlaying = false;
		}
		
		if(popupText != null && popupText.Length > 0){
			// Stops game time while any popup is queued; removePopUp sets it back to 1.
			Time.timeScale = 0;
			int width = (int)(Screen.width / 3f);
			int height = (int)(Screen.height / 3f);
			Rect window = new Rect(Screen.width / 2f - width / 2f, Screen.height / 2f - height / 2f, width, height);
			GUI.Box(window, popupText[0]);
			// Raw input is used because GetInput returns 0 while timeScale is 0. The button lock
			// lets one press dismiss only one popup.
			if(im.c != null && im.c.Length > 0 && im.c[0].GetRawInput("Submit") != 0)
				removePopUp();
		}
	}
	
	public void LoadEverything(){
		// Insane counts as unlocked only if every tournament has a 150cc rank; with no tournaments
		// it stays true.
		bool unlockedInsane = true;
		for(int i = 0; i < Tournaments.Length; i++){
			Tournaments[i].LastRank = new string[4];
			Tournaments[i].LastRank[0] = PlayerPrefs.GetString(Tournaments[i].Name + "[50cc]","No Rank");
			Tournaments[i].LastRank[1] = PlayerPrefs.GetString(Tournaments[i].Name + "[100cc]","No Rank");
			Tournaments[i].LastRank[2] = PlayerPrefs.GetString(Tournaments[i].Name + "[150cc]","No Rank");
			Tournaments[i].LastRank[3] = PlayerPrefs.GetString(Tournaments[i].Name + "[Insane]","No Rank");
			if(Tournaments[i].LastRank[2] == "No Rank")
				unlockedInsane = false;
			for(int j = 0; j < Tournaments[i].Tracks.Length; j++){
				// Best times are stored as "minutes:seconds:milliseconds", so "1:23:456" gives 1,
				// 23 and 456; a missing key gives "0:0:0".
				string[] BestTime = PlayerPrefs.GetString(Tournaments[i].Tracks[j].Name,"0:0:0").Split(":"[0]);
				Tournaments[i].Tracks[j].BestTrackTime.Minute = int.Parse(BestTime[0]);
				Tournaments[i].Tracks[j].BestTrackTime.Second = int.Parse(BestTime[1]);
				Tournaments[i].Tracks[j].BestTrackTime.milliSecond = int.Parse(BestTime[2]);
			}
		}
		this.unlockedInsane = unlockedInsane;
		int isUnlocked = 0;
		// These loops start at 1, so entry 0 of each list keeps its inspector Unlocked value.
		for(int i = 1; i < Characters.Length;i++){
			isUnlocked = PlayerPrefs.GetInt(Characters[i].Name,0);
			if(isUnlocked == 1){
				Characters[i].Unlocked = true;
				Debug.Log(Characters[i].Name+" is unlocked!");
			}else{
				Characters[i].Unlocked = false;
				Debug.Log(Characters[i].Name+" is not unlocked!");
			}
		}
		for(int i = 1;i < Hats.Length;i++){
			isUnlocked = PlayerPrefs.GetInt(Hats[i].Name,0);
			if(isUnlocked == 1)
				Hats[i].Unlocked = true;
			else
				Hats[i].Unlocked = false;
		}
		for(int i = 1;i < Karts.Length;i++){
			isUnlocked = PlayerPrefs.GetInt(Karts[i].Name,0);
			if(isUnlocked == 1)
				Karts[i].Unlocked = true;
			else
				Karts[i].Unlocked = false;
		}
		for(int i = 1;i < Wheels.Length;i++){
			isUnlocked = PlayerPrefs.GetInt(Wheels[i].Name,0);
			if(isUnlocked == 1)
				Wheels[i].Unlocked = true;
			else
				Wheels[i].Unlocked = false;
		}
		
		overallLapisCount = PlayerPrefs.GetInt("overallLapisCount",0);
		lastoverallLapisCount = PlayerPrefs.GetInt("lastoverallLapisCount",0);
	}
	
	public IEnumerator CheckforNewStuff(){
		// Each reward waits until the blackout has been cleared so its popup appears on screen.
		if(PlayerPrefs.GetFloat("NewCharacter?",0) == 1){
			while(BlackOut)
			{
				yield return null;
			}
			PlayerPrefs.SetFloat("NewCharacter?",0);
			UnlockNewCharacter();
		}
		// With 120 lapis and a last mark of 50, 120 >= 100 grants one hat and stores 100; only one
		// step is taken per call, and the field itself updates in LoadEverything.
		if(overallLapisCount >= lastoverallLapisCount + 50){
			while(BlackOut)
			{
				yield return null;
			}
			UnlockNewHat();
			PlayerPrefs.SetInt("lastoverallLapisCount",lastoverallLapisCount + 50);
		}
		LoadEverything();
	}
	
	public void UnlockNewCharacter()
	{
		// Collects the indices of all still-locked characters to pick one at random.
		UnityScript.Lang.Array list = new UnityScript.Lang.Array();
		for(int i = 0; i < Characters.Length; i++){
			if(!Characters[i].Unlocked){list.Push(i);}
		}
		if(list.length > 0)
		{
			
			// Integer Random.Range excludes the maximum, so index is always a valid position in
			// list.
			int index = Random.Range(0,list.length);
			// Only PlayerPrefs is written here; the Unlocked flag changes on the next
			// LoadEverything.
			PlayerPrefs.SetInt(Characters[(int)list[index]].Name,1);
			Popup("You have unlocked a new Character!");
		}
	}
	
	public void UnlockNewHat()
	{
		UnityScript.Lang.Array list = new UnityScript.Lang.Array();
		for(int i = 0; i < Hats.Length; i++){
			if(!Hats[i].Unlocked){list.Push(i);}
		}
		if(list.length > 0)
		{
		
			int index = Random.Range(0,list.length);
			PlayerPrefs.SetInt(Hats[(int)list[index]].Name,1);
			Popup("You have unlocked a new Hat!");
		}
	}
	
	/// <summary>
	/// Writes the default values LoadEverything uses for missing keys, then reloads so the lists
	/// match.
	/// </summary>
	public void ResetEverything(){
		for(int i = 0; i < Tournaments.Length; i++){
			PlayerPrefs.SetString(Tournaments[i].Name + "[50cc]","No Rank");
			PlayerPrefs.SetString(Tournaments[i].Name + "[100cc]","No Rank");
			PlayerPrefs.SetString(Tournaments[i].Name + "[150cc]","No Rank");
			PlayerPrefs.SetString(Tournaments[i].Name + "[Insane]","No Rank");
			for(int j = 0; j < Tournaments[i].Tracks.Length; j++){
				PlayerPrefs.SetString(Tournaments[i].Tracks[j].Name,"0:0:0");
			}
		}
		unlockedInsane = false;
		for(int i = 1; i < Characters.Length;i++){
			PlayerPrefs.SetInt(Characters[i].Name,0);
		}
		for(int i = 1;i < Hats.Length;i++){
			PlayerPrefs.SetInt(Hats[i].Name,0);
		}
		for(int i = 1;i < Karts.Length;i++){
			PlayerPrefs.SetInt(Karts[i].Name,0);
		}
		for(int i = 1;i < Wheels.Length;i++){
			PlayerPrefs.SetInt(Wheels[i].Name,0);
		}
		PlayerPrefs.SetInt("overallLapisCount",0);
		PlayerPrefs.SetInt("lastoverallLapisCount",0);
		LoadEverything();
	}
	
	/// <summary>
	/// Appends to the end of the queue, so messages show in the order they were raised.
	/// </summary>
	public void Popup(string promptText){
		UnityScript.Lang.Array newList = new UnityScript.Lang.Array();
		if(popupText != null)
			newList = (UnityScript.Lang.Array)popupText;
		newList.Push(promptText);
		popupText = (string[])newList.ToBuiltin(typeof(string));
	}
	
	/// <summary>
	/// Dequeues the shown message and resumes game time.
	/// </summary>
	public void removePopUp(){
		UnityScript.Lang.Array newList = new UnityScript.Lang.Array();
		newList = (UnityScript.Lang.Array)popupText;
		newList.RemoveAt(0);
		popupText = (string[])newList.ToBuiltin(typeof(string));
		Time.timeScale = 1;
	}
	
	/// <summary>
	/// Fades to black, clears the network level prefix, and loads scene 1 after one second; the new
	/// scene's instance then finds this one by its new name.
	/// </summary>
	public IEnumerator Exit(){
		Time.timeScale = 1;
		BlackOut = true;
		Network.SetLevelPrefix(0);
		transform.name = "OldGameData";
		yield return new WaitForSeconds(1);
		Application.LoadLevel(1);
		yield return null;
	}
}
