using System;
using UnityEngine;

[Serializable]
public class Race_Client : MonoBehaviour
{
	public virtual void Awake()
	{
		gd = (CurrentGameData)GameObject.Find("GameData").GetComponent(typeof(CurrentGameData));
	}

	public virtual void OnConnectedToServer()
	{
		// Sends the saved choices to the host; the host answers with YoureRacing or
		// YoureNotRacing.
		networkView.RPC("AddRacer", RPCMode.Server, gd.currentChoices[0].character, gd.currentChoices[0].hat, gd.currentChoices[0].kart, gd.currentChoices[0].wheel);
	}

	[RPC]
	public virtual System.Collections.IEnumerator YoureRacing()
	{
		// WaitforLoad
		while (Application.loadedLevelName == "Main MenuV2")
		{
			yield return null;
		}
		// IM ON LOBEH!
		if (Application.loadedLevelName == "Lobby")
		{
			me = new PlayerRacer();
			me.Human = true;
			me.Character = gd.currentChoices[0].character;
			me.Hat = gd.currentChoices[0].hat;
			me.Kart = gd.currentChoices[0].kart;
			me.Wheel = gd.currentChoices[0].wheel;
			networkView.RPC("SpawnMe_Lobby", RPCMode.AllBuffered, me.Character, me.Hat);
		}
		else
		{
			Debug.Log(Application.loadedLevelName);
		}
		takingPart = true;
	}

	[RPC]
	public virtual void YoureNotRacing()
	{
		takingPart = false;
	}

	[RPC]
	public virtual System.Collections.IEnumerator RaceSetup(string track, int cup, int tracknum, int pos)
	{
		gd.currentCup = cup;
		gd.currentTrack = tracknum;
		// Yield for the LOAD
		while (Application.loadedLevelName != track)
		{
			yield return null;
		}
		// The extra frame lets objects in the freshly loaded track finish Awake/Start before
		// Race_Master is added and set to online.
		yield return null;
		myPos = pos;
		gameObject.AddComponent(typeof(Race_Master));
		Race_Master rm = (Race_Master)transform.GetComponent(typeof(Race_Master));
		rm.type = RaceStyle.Online;
	}

	[RPC]
	public virtual void PosUpdate(int i)
	{
		Position_Finding posF = (Position_Finding)me.rep.GetComponent(typeof(Position_Finding));
		posF.position = i;
	}

	[RPC]
	public virtual System.Collections.IEnumerator LoadNetworkLevel(string level, int levelPrefix)
	{
		// Apply blackout
		gd.BlackOut = true;
		
		// The lobby roster is emptied on every level change, so a later SpawnMe_Lobby spawns each
		// player's character again instead of treating them as already shown.
		LoadedCharacters = new NetworkPlayer[0];
		
		// NUKE THE RACE
		if ((Race_Master)transform.GetComponent(typeof(Race_Master)) != null)
		{
			Debug.Log("PURGE IT'S SOUL!");
			Destroy((Race_Master)transform.GetComponent(typeof(Race_Master)));
		}
		if ((Countdown)transform.GetComponent(typeof(Countdown)) != null)
		{
			Debug.Log("BURN IT!");
			Destroy((Countdown)transform.GetComponent(typeof(Countdown)));
		}
		if ((VotingScreen)transform.GetComponent(typeof(VotingScreen)) != null)
		{
			Debug.Log("BURN IT!");
			Destroy((VotingScreen)transform.GetComponent(typeof(VotingScreen)));
		}
		if ((Level_Select)transform.GetComponent(typeof(Level_Select)) != null)
		{
			Debug.Log("BURN IT!");
			Destroy((Level_Select)transform.GetComponent(typeof(Level_Select)));
		}
			// WAITFORSECONDS!
		yield return new WaitForSeconds(0.6f);

		lastLevelPrefix = levelPrefix;
		// There is no reason to send any more data over the network on the default channel,
		// because we are about to load the level, thus all those objects will get deleted anyway
		Network.SetSendingEnabled(0, false);
		// We need to stop receiving because first the level gets loaded.
		// Once the level is loaded, rpc's and other state update attached to objects in the level are allowed to fire
		Network.isMessageQueueRunning = false;
		// All network views loaded from a level will get a prefix into their NetworkViewID.
		// This will prevent old updates from clients leaking into a newly created scene.
		Network.SetLevelPrefix(levelPrefix);
		// Receiving stays paused until the level has loaded at the end of this frame, so RPCs and
		// state updates for the new scene are processed only after its objects exist under the new prefix.
		Application.LoadLevel(level);
		yield return null;
		// Allow receiving data again
		Network.isMessageQueueRunning = true;
		// Now the level has been loaded and we can start sending out data to clients
		Network.SetSendingEnabled(0, true);
		GameObject[] go = (GameObject[])GameObject.FindObjectsOfType(typeof(GameObject));
		for (int i = 0; i < go.Length; i++)
		{
			go[i].SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
		}
		// Two frames pass before the blackout lifts, giving OnNetworkLoadedLevel handlers time to
		// run their first updates.
		yield return null;
		yield return null;
		// WAITFORSECONDS!
		yield return new WaitForSeconds(0.6f);

		// ApplycustomLogic
		gd.BlackOut = false;
	}

	public virtual void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		Application.LoadLevel("Main MenuV2");
		Destroy(gameObject);
	}

	[RPC]
	public virtual System.Collections.IEnumerator Countdowner(int time)
	{
		if ((Countdown)transform.GetComponent(typeof(Countdown)) != null)
		{
			Debug.Log("BURN IT!");
			Destroy((Countdown)transform.GetComponent(typeof(Countdown)));
		}
		// Destroy takes effect at the end of the frame; waiting one frame stops GetComponent below
		// from returning the old Countdown.
		yield return null;
		gameObject.AddComponent(typeof(Countdown));
		((Countdown)transform.GetComponent(typeof(Countdown))).cdTime = time;
		StartCoroutine(((Countdown)transform.GetComponent(typeof(Countdown))).StartCountDown());
	}
	//
	// LEVEL SELECT ZONE
	//
	
	[RPC]
	public virtual void SelectaLevel()
	{
		Debug.Log("Select me a Level");
		LevelSelection = true;
		gameObject.AddComponent(typeof(Level_Select));
		((Level_Select)transform.GetComponent(typeof(Level_Select))).hidden = false;
		gameObject.AddComponent(typeof(VotingScreen));
	}

	[RPC]
	public virtual void ToTheVote()
	{
		// A player who has voted has no Level_Select left; it destroys itself on the vote.
		if ((Level_Select)transform.GetComponent(typeof(Level_Select)) != null)
			((Level_Select)transform.GetComponent(typeof(Level_Select))).hidden = true;
		((VotingScreen)transform.GetComponent(typeof(VotingScreen))).hidden = false;
	}

	public virtual void OnGUI()
	{
		// The lock clears only once both Submit and Cancel are released, so a held Cancel triggers
		// a single disconnect.
		if (Input.GetAxis("Submit") == 0 && Input.GetAxis("Cancel") == 0)
			controlLock = false;

		if (Application.loadedLevelName == "Lobby" && Input.GetAxis("Cancel") != 0 && !controlLock)
		{
			// The client's only connection is the host, so closing it leaves the lobby and leads
			// to OnDisconnectedFromServer.
			Network.CloseConnection(Network.connections[0], true);
			controlLock = true;
		}
	}
	
	//
	// NETWORKING IN THE LOBBY
	//
	
	[RPC]
	public virtual System.Collections.IEnumerator SpawnMe_Lobby(int character, int hat, NetworkMessageInfo info)
	{
		// Indexes arrive from the network, so out-of-range values are dropped before they are used
		// to index Characters or Hats.
		if (character < 0 || character >= gd.Characters.Length || hat < 0 || hat >= gd.Hats.Length)
		{
			Debug.Log("Ignoring lobby spawn with unknown character or hat");
			yield break;
		}
	
		// The duplicate check runs before waiting for the lobby, so a roster reset by a level load
		// during the wait is not seen here.
		bool loadedCharacter = false;
		if (LoadedCharacters != null)
		{
			for (int i = 0; i < LoadedCharacters.Length; i++)
			{
				if (LoadedCharacters[i].guid == info.sender.guid)
					loadedCharacter = true;
			}
		}
	
	
	
		// WaitforLoad
		while (Application.loadedLevelName !=  "Lobby")
		{
			yield return null;
		}
	
		if (!loadedCharacter)
		{
			Debug.Log(character);
			Transform Char = (Transform)Instantiate(gd.Characters[character].CharacterModel_Standing, new Vector3(0,1,0), Quaternion.identity);
			Char.gameObject.AddComponent(typeof(LobbyAI));
	
			Char.gameObject.layer = 0;
	
			// The name is taken from the roster length before this sender is added, so the first
			// character is "LoadedCharacter0", the next "LoadedCharacter1", and so on.
			if (LoadedCharacters != null)
				Char.name = "LoadedCharacter" + LoadedCharacters.Length;
			else
				Char.name = "LoadedCharacter0";
	
			var copy = new global::UnityScript.Lang.Array();
			if(LoadedCharacters != null)
				copy = (global::UnityScript.Lang.Array) LoadedCharacters;
			copy.Push(info.sender);
			LoadedCharacters = (NetworkPlayer[]) copy.ToBuiltin(typeof(NetworkPlayer));
	
			if(gd.Hats[hat].Model != null)
			{
				Transform CharHat = (Transform)Instantiate(gd.Hats[hat].Model, Char.position, Quaternion.identity);
				Debug.Log("Hat:" + gd.Hats[hat].Model.name);
				// The hat is placed on and parented to the first QA anchor, so it follows the
				// character; the character prefab must carry QA with at least one object.
				CharHat.position = ((QA)Char.GetComponent(typeof(QA))).objects[0].position;
				CharHat.rotation = ((QA)Char.GetComponent(typeof(QA))).objects[0].rotation;
				CharHat.parent = ((QA)Char.GetComponent(typeof(QA))).objects[0];	
			}
		}
	}

	public virtual void OnPlayerDisconnected(NetworkPlayer player)
	{
		if (Application.loadedLevelName == "Lobby")
		{
			Debug.Log("Clean up after player " + player);

			DeletePlayer(player);

			if (Network.isServer)
			{
				Network.RemoveRPCs(player);
				Network.DestroyPlayerObjects(player);
			}
		}
	}

	//
	// DESTROY LOBBY CHARACTER
	//

	[RPC]
	public virtual void DeletePlayer(NetworkPlayer player)
	{
		if(LoadedCharacters != null)
		{
			Debug.Log("LoadedCharacters:" + LoadedCharacters.Length);

			var temp = new global::UnityScript.Lang.Array();
			int i = -1;
			if(LoadedCharacters != null)
			{
				for(int j = 0; j < LoadedCharacters.Length; j++)
				{
					if(LoadedCharacters[j].guid != player.guid)
						temp.Push(LoadedCharacters[j]);
					else
						i = j;
				}
			}

			LoadedCharacters = (NetworkPlayer[]) temp.ToBuiltin(typeof(NetworkPlayer));
			// i is the leaving player's place in the roster, which names its character; the
			// characters after it move down a place, so names keep following the roster.
			Destroy(GameObject.Find("LoadedCharacter" + i));
			for(int k = i + 1; i >= 0 && k <= LoadedCharacters.Length; k++)
				GameObject.Find("LoadedCharacter" + k).name = "LoadedCharacter" + (k - 1);
			Debug.Log("Deleted Lobby Player");
		}
	}

	public Race_Client()
	{
		// Starts locked so a Cancel still held from the menu does not disconnect on entering the
		// lobby.
		controlLock = true;
	}
	private int lastLevelPrefix;
	
	public bool LevelSelection;
	private CurrentGameData gd;
	
	private NetworkPlayer[] LoadedCharacters;
	private bool takingPart;
	
	public PlayerRacer me;
	
	[HideInInspector]
	public int myPos;

	private bool controlLock;
}
