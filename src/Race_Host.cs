/*
 * Runs the host side of a networked kart race: it collects joining players into racing or waiting
 * lists, then moves through lobby, level voting, loading, countdown and finish before returning to
 * the lobby. Clients reach it through RPCs such as AddRacer, LevelChoose and ReadytoStart. The
 * host replies with broadcast RPCs such as LoadNetworkLevel, Countdowner and BeginRace. Coroutines
 * carry the timed steps. Coroutines started by name (LevelSelectingTimer, Timer60) can be
 * cancelled early once every racer has voted or finished.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
public class PlayerRacer
{
	public bool Human;
	/// <summary>
	/// Stays -1 until AddRacer assigns the running humanCount, so the first human gets 0.
	/// </summary>
	public int HumanID = -1;
	public int aiStupidity = -1;
	public int Character;
	public int Hat;
	public int Kart;
	public int Wheel;
	public Transform rep; // kart object instanced
	public Transform cameras; // two splitscreen camera objects
	public int TotalDistance;
	public float NextDistance;
	public Timer timer;
	public int points;
	public NetworkPlayer networkRep;
}

[System.Serializable]
public class Race_Host : MonoBehaviour
{
	/// <summary>
	/// Sent with every LoadNetworkLevel broadcast and then incremented, so each full level load
	/// carries a new value; late joiners get the current value without an increment.
	/// </summary>
	private int lastLevelPrefix = 0;
	
	//----------------------------------------
	//DEBUG
	//----------------------------------------
	public bool DebugMode = false;

	//----------------------------------------
	//STATE
	//----------------------------------------
	public Phase State;
	public bool Bots = false;
	public bool Automatic = false;
	public int MinPlayers = 0;
	/// <summary>
	/// When true the host also races: it adds itself as a racer and receives SelectaLevel like the
	/// clients.
	/// </summary>
	public bool conscious = false;
	
	public int ReadyCount = 0;
	private int humanCount = 0;
	
	[System.NonSerialized]
	public PlayerRacer[] RacingPlayers;
	
	[System.NonSerialized]
	public PlayerRacer[] WaitingRacers;

	/// <summary>
	/// Each entry is one vote, with x as the cup index and y as the track index.
	/// </summary>
	private Vector2[] Votes;
	
	/// <summary>
	/// Set after a Submit or Cancel is handled and cleared only when both axes read zero, so a held
	/// button acts once.
	/// </summary>
	private bool controlLock;
	
	private CurrentGameData gd;
	private InputManager im;
	private TrackData td;
	private Race_Client rc;
	
	/// <summary>
	/// Set once the host has started level selection, so Submit cannot start it a second time.
	/// </summary>
	private bool Ready;
	
	//Lobby functions
	public virtual void ResetServer () // For initial setup
	{
		// All collaborators live on the same object as this component.
		gd = (CurrentGameData)transform.GetComponent(typeof(CurrentGameData));
		im = (InputManager)transform.GetComponent(typeof(InputManager));
		rc = (Race_Client)transform.GetComponent(typeof(Race_Client));
		
		humanCount = 0;
		finishedCount = 0;
		controlLock = true;
		
		Votes = new Vector2[0];
		
		State = Phase.Lobby;
		
		if (conscious) {
			// Loopback overload: the host joins with its own first set of choices and starts its
			// client racing routine directly instead of by RPC.
			AddRacer(gd.currentChoices[0].character, gd.currentChoices[0].hat, gd.currentChoices[0].kart, gd.currentChoices[0].wheel);
			StartCoroutine(rc.YoureRacing());
		}
			
		if (DebugMode) StartCoroutine(CalculateFrameRate());

		networkView.RPC( "LoadNetworkLevel", RPCMode.All, "Lobby", lastLevelPrefix);
		lastLevelPrefix++;
	}
	
	public virtual void rerunServer ()
	{
		humanCount = 0;
		finishedCount = 0;
		
		ReadyCount = 0;
		Ready = false;
		
		controlLock = true;
		
		Votes = new Vector2[0];
		State = Phase.Lobby;
		
		finishedRestart = false;
		ended = false;
		finishedCount = 0;

		networkView.RPC( "LoadNetworkLevel", RPCMode.All, "Lobby", lastLevelPrefix);
		lastLevelPrefix++;
	}
	
	public virtual void OnGUI () // Debug data only
	{
		
		// Releases controlLock only after both buttons are let go.
		if (Input.GetAxis(im.c[0].inputName + "Submit") == 0 && Input.GetAxis(im.c[0].inputName + "Cancel") == 0) controlLock = false;
		
		if (DebugMode) {
			
			GUI.Label(new Rect(420,10,250,25), "FPS: " + FPS); // In any case
			
			if (RacingPlayers != null) { //Temporary, counters and character types
				if (WaitingRacers != null)
					GUI.Label(new Rect(10,10,400,25), "Total Players : " + (Network.connections.Length + 1) + " Racing Players : " + RacingPlayers.Length + " Waiting Players: " + WaitingRacers.Length);
				else
					GUI.Label(new Rect(10,10,400,25), "Total Players : " + (Network.connections.Length + 1) + " Racing Players : " + RacingPlayers.Length + " Waiting Players: 0");
				
				for (int i = 0; i < RacingPlayers.Length; i++) {
					if (RacingPlayers[i].Human) GUI.Label(new Rect(10,35 + (25 * i),250,25), "[CLIENT]"); else GUI.Label(new Rect(10,35 + (25 * i),250,25), "[BOT]");	
				}
			}
			
		
			if (State == Phase.Lobby) {// Temporary, forced transition
				// The lobby-to-vote transition is driven from here, so it only happens while
				// DebugMode is on.
				if (!Ready && Input.GetAxis(im.c[0].inputName + "Submit") != 0 && !controlLock){
					Ready = true;
					networkView.RPC("Countdowner", RPCMode.All, 5);
					StartCoroutine(LevelSelectTimer());
					controlLock = true;
				}
				
				if (Input.GetAxis(im.c[0].inputName + "Cancel") != 0 && !controlLock) {
					CloseServer();
					controlLock = true;
				}
			}
		}
	}
	
	public virtual IEnumerator LevelSelectTimer()
	{
		// The 0.1 s margin lets the 5-second Countdowner finish on clients before voting opens.
		yield return new WaitForSeconds(5.1f);
		Debug.Log("Select a level!");
		if (conscious) networkView.RPC("SelectaLevel", RPCMode.All);
		else {
			networkView.RPC("SelectaLevel", RPCMode.Others);
			// When the host does not race, it adds its own VotingScreen locally and sends
			// SelectaLevel only to the others.
			gameObject.AddComponent(typeof(VotingScreen));
			((VotingScreen)transform.GetComponent(typeof(VotingScreen))).hidden = false;
		}
		networkView.RPC("Countdowner", RPCMode.All, 30);
		// Started by name so LevelChoose can stop it with StopCoroutine once all votes are in.
		StartCoroutine("LevelSelectingTimer");
	}
	
	public virtual IEnumerator LevelSelectingTimer()
	{
		yield return new WaitForSeconds(30.1f);
		StartCoroutine(DetermineLevel());
	}
	
	public virtual IEnumerator DetermineLevel()
	{
		// The Lobby check keeps this from running outside the lobby; State leaves Lobby after the
		// 5.1 s roll delay.
		if (State == Phase.Lobby) {
			networkView.RPC("ToTheVote", RPCMode.All); // tell clients to 'stop'. existing for a reason, ha!
			
			// The integer Random.Range excludes its upper bound, so with 3 votes toRace is 0, 1 or
			// 2. Each vote is one entry, which weights tracks by how many players chose them.
			int toRace = Random.Range(0, Votes.Length);
			
			int cup = 0;
			int track = 0;
		
			if (Votes.Length > 0) {
				cup = (int)Votes[toRace].x;
				track = (int)Votes[toRace].y;
				networkView.RPC("StartRoll", RPCMode.All, toRace);
			} else {
				cup = Random.Range(0, gd.Tournaments.Length);
				track = Random.Range(0, gd.Tournaments[cup].Tracks.Length);
			}
			
			yield return new WaitForSeconds(5.1f); // for selection purposes

			State = Phase.BeginRaceLoading;
			Network.RemoveRPCs( networkView.owner );
			networkView.RPC("LoadNetworkLevel", RPCMode.All, gd.Tournaments[cup].Tracks[track].SceneID, lastLevelPrefix);
		
		
			int x;
			for (x = 0; x < RacingPlayers.Length; x++) {
				
				// Only humans get setup: remote players by RPC, the host's own slot by a direct
				// coroutine call. Slot x is passed along as the racer's index.
				if (RacingPlayers[x].Human) {
					if (RacingPlayers[x].networkRep != networkView.owner) {
						networkView.RPC("RaceSetup", RacingPlayers[x].networkRep, gd.Tournaments[cup].Tracks[track].SceneID, cup, track, x );
					} else StartCoroutine(((Race_Client)transform.GetComponent(typeof(Race_Client))).RaceSetup(gd.Tournaments[cup].Tracks[track].SceneID, cup, track, x));
				}
			}
			
			while(Application.loadedLevelName != gd.Tournaments[gd.currentCup].Tracks[gd.currentTrack].SceneID) yield return null;
			// The track's TrackData can only be found after the scene has finished loading.
			td = (TrackData)GameObject.Find("Track Manager").GetComponent(typeof(TrackData));
			
			while (((Race_Master)this.transform.GetComponent(typeof(Race_Master))) == null) yield return null;
			
			((Race_Master)transform.GetComponent(typeof(Race_Master))).SPRacers = RacingPlayers;

		}
	}
	
	//Race functions
	[RPC]
	public virtual void LevelChoose(int cup, int track)
	{
		// Out-of-range votes are ignored without counting.
		if (cup < 0 || cup >= gd.Tournaments.Length) return;
		if (track < 0 || track >= gd.Tournaments[cup].Tracks.Length) return;
		
		int s = 0;
		int i;
		// Flattens cup and track into one index across all tracks. With 4 tracks per cup, cup 2
		// track 1 gives s = 4 + 4 + 1 = 9.
		for (i = 0; i < cup; i++) s += gd.Tournaments[i].Tracks.Length;
		
		s += track;
		
		Array a = Votes;
		a.Push(new Vector2(cup, track));
		Votes = (Vector2[])a.ToBuiltin(typeof(Vector2));
		
		
		networkView.RPC("VoteUpdate", RPCMode.All, s);
		
		// Once there are as many votes as racers, voting ends early with a 5-second countdown
		// instead of waiting out the 30 s timer.
		if (Votes.Length >= RacingPlayers.Length) {
			Debug.Log("Votes: " + Votes.Length + " RacingPlayers: " + RacingPlayers.Length);
			StopCoroutine("LevelSelectingTimer");
			networkView.RPC("Countdowner", RPCMode.All, 5);
			StartCoroutine(DetermineLevel());
		}
	}
	
	[RPC]
	public virtual IEnumerator ReadytoStart() // triggered by clients
	{
		ReadyCount++;

		// Only the call that brings the count up to the racer total starts the countdown; the 4.4
		// s wait spans the Countdown RPC before BeginRace.
		if (ReadyCount >= RacingPlayers.Length)
		{
			networkView.RPC("Countdown", RPCMode.All);
			yield return new WaitForSeconds(4.4f);
			networkView.RPC("BeginRace", RPCMode.All);
			State = Phase.Racing;
			
		}
	}
	
	//End of race functions
	private int finishedCount;
	bool finishedRestart = false, ended = false;
	public virtual void FinishRace() // triggered by client functions FinishRace()
	{
		finishedCount++;
		// The first finisher starts the 60 s fallback timer, and only once per race.
		if (!finishedRestart) {
			StartCoroutine("Timer60");
			finishedRestart = true;
		}
		// When every racer has finished, the timer is cancelled and the race ends at once.
		if (finishedCount >= RacingPlayers.Length) {
			StopCoroutine("Timer60");
			EndRace();
		}
	}
	
	public virtual void EndRace()
	{
		// Blocks a second EndRace from running rerunServer again; rerunServer clears the flag for
		// the next race.
		if (!ended) {
			ended = true;
		//game over, clients wait for results RPC and then wait for user input
		//if given game over, reload to lobby screen and rerun setup
			Network.RemoveRPCs( networkView.owner );			
			Ready = false;
			rerunServer();
		}
	}
	
	public virtual IEnumerator Timer60() // if everyone doesn't press continue, override
	{
		networkView.RPC("Countdowner", RPCMode.All, 60);
		yield return new WaitForSeconds(60.1f);
		EndRace();
	}
	
	//Utility Functions
	private int FPS = 0;
	public virtual IEnumerator CalculateFrameRate() // HUD
	{
		float startTime = Time.realtimeSinceStartup;
        int frameCount = 0;
        while (true)
        {
            yield return null;
            frameCount += 1;
 
            // FPS holds the number of frames counted over each period of just over one real-time
            // second.
            if (Time.realtimeSinceStartup - startTime > 1) 
            {
                startTime = Time.realtimeSinceStartup;
                FPS = frameCount;
                frameCount = 0;
            }
        }
	}
	
	public virtual void CloseServer()
	{
		Network.Disconnect();
		MasterServer.UnregisterHost();
		// Drops all connections and removes the game from the master server list before exiting.
		StartCoroutine(gd.Exit());
	}
	
	//Connection functions
	
	[RPC]
	public virtual void AddRacer (int character, int hat, int kart, int wheel, NetworkMessageInfo info)
	{
		var a = new PlayerRacer();
		a.Human = true;
		a.HumanID = humanCount;
		a.Character = character;
		a.Hat = hat;
		a.Kart = kart;
		a.Wheel = wheel;
		a.networkRep = info.sender;
		
		humanCount++;
		
		var Temp = new Array();
		
		// Joiners go to the race only while in the lobby and only while fewer than 12 are racing;
		// everyone else waits.
		if (State == Phase.Lobby && (RacingPlayers == null || RacingPlayers.Length < 12)) {
			if (RacingPlayers != null) Temp = (Array)RacingPlayers;
			Temp.Push(a);
			RacingPlayers = (PlayerRacer[])Temp.ToBuiltin(typeof(PlayerRacer));
			
			// Only racing joiners are told YoureRacing.
			networkView.RPC("YoureRacing", info.sender);
		} else {
			if (WaitingRacers != null) Temp = (Array)WaitingRacers;
			Temp.Push(a);
			WaitingRacers = (PlayerRacer[])Temp.ToBuiltin(typeof(PlayerRacer));
		}
		
		// Brings the sender into the scene the host has loaded now, using the current prefix
		// without incrementing it.
		networkView.RPC( "LoadNetworkLevel", info.sender, Application.loadedLevelName, lastLevelPrefix);
		
	}
	
	public virtual void AddRacer (int character, int hat, int kart, int wheel) // overload for loopback
	{
		var a = new PlayerRacer();
		a.Human = true;
		a.HumanID = humanCount;
		a.Character = character;
		a.Hat = hat;
		a.Kart = kart;
		a.Wheel = wheel;
		// The host's own racer is keyed by the view owner and gets no RPCs. This overload has no
		// 12-racer limit.
		a.networkRep = networkView.owner;
		
		humanCount++;
		
		var Temp = new Array();
		
		if (State == Phase.Lobby) {
			if (RacingPlayers != null) Temp = (Array)RacingPlayers;
			Temp.Push(a);
			RacingPlayers = (PlayerRacer[])Temp.ToBuiltin(typeof(PlayerRacer));
		} else {
			if (WaitingRacers != null) Temp = (Array)WaitingRacers;
			Temp.Push(a);
			WaitingRacers = (PlayerRacer[])Temp.ToBuiltin(typeof(PlayerRacer));
		}
			
	}

	public virtual Array RemoveRacer(int i, PlayerRacer[] arr) // returns new racers array
	{
		// Wraps the array in a UnityScript Array to remove index i; callers convert the result
		// back with ToBuiltin.
		Array Temp = arr;
		Temp.RemoveAt(i);
		return Temp;
	}
	
	public virtual void OnPlayerConnected(NetworkPlayer player)
	{
	}
	
	public virtual void OnPlayerDisconnected(NetworkPlayer player)
	{
		// Clean up after the player when disconnected
		Debug.Log("Clean up after player " + player);
		bool removed = false;
		if (RacingPlayers != null) {
			int i;
			for (i = 0; i < RacingPlayers.Length; i++) {
				if (RacingPlayers[i].networkRep == player) {
					RacingPlayers = (PlayerRacer[])RemoveRacer(i, RacingPlayers).ToBuiltin(typeof(PlayerRacer));
					// Setting i to the new length ends the loop after the first match.
					i = RacingPlayers.Length;
					removed = true;
				}
			}
		}
		
		// The waiting list is searched only if the player was not found among the racers.
		if (WaitingRacers != null && !removed) {
			int i;
			for (i = 0; i < WaitingRacers.Length; i++) {
				if (WaitingRacers[i].networkRep == player) {
					WaitingRacers = (PlayerRacer[])RemoveRacer(i, WaitingRacers).ToBuiltin(typeof(PlayerRacer));
					i = WaitingRacers.Length;
				}
			}
		}
		
		// Removes the player's buffered RPCs and network-instantiated objects so they are not
		// replayed to others.
		Network.RemoveRPCs(player);
		Network.DestroyPlayerObjects(player);
	}	
}
