/// <summary>
/// Runs one player's side of a networked race as a set of RPC handlers on the object that also
/// holds CurrentGameData. LoadNetworkLevel removes the previous round's race and menu components,
/// loads the new scene with network traffic paused, then finds the track's TrackData and clears
/// loadingLevel. SetupYourKart, KartSpawn and SetyourselfUp poll that flag, so they can arrive
/// during a load and still act only once the scene is ready. ComePlay records the player's choices
/// in me, and SetupYourKart later spawns that kart and tells the server it is ready; KartSpawn
/// builds the karts of other players.
/// </summary>
[System.Serializable]
public class Client : UnityEngine.MonoBehaviour {
  private CurrentGameData gd;
  private TrackData td;
  private int lastLevelPrefix;
  /// <summary>
  /// Starts true, so spawn RPCs that arrive before the first LoadNetworkLevel finishes wait instead
  /// of using a missing td.
  /// </summary>
  public bool loadingLevel = true;
  public bool Racing;
  [UnityEngine.HideInInspector]
  public PlayerRacer me = new PlayerRacer();
  public virtual void Awake() {
    // Every later method reads gd, so CurrentGameData must sit on this same object.
    gd = (CurrentGameData)transform.GetComponent(typeof(CurrentGameData));
  }
  
  [UnityEngine.RPC]
  public virtual System.Collections.IEnumerator LoadNetworkLevel(string level, int levelPrefix) {
    loadingLevel = true;
    gd.BlackOut = true;
    // Destroy takes effect at the end of the frame; the 0.6 s wait below lets these removals
    // finish and the blackout show before the scene changes.
    if (((Race_Master)transform.GetComponent(typeof(Race_Master))) != null) {
      UnityEngine.Debug.Log("PURGE IT\'S SOUL!");
      UnityEngine.Object.Destroy((Race_Master)transform.GetComponent(typeof(Race_Master)));
    }
    if (((Countdown)transform.GetComponent(typeof(Countdown))) != null) {
      UnityEngine.Debug.Log("BURN IT!");
      UnityEngine.Object.Destroy((Countdown)transform.GetComponent(typeof(Countdown)));
    }
    if (((VotingScreen)transform.GetComponent(typeof(VotingScreen))) != null) {
      UnityEngine.Debug.Log("BURN IT!");
      UnityEngine.Object.Destroy((VotingScreen)transform.GetComponent(typeof(VotingScreen)));
    }
    if (((Level_Select)transform.GetComponent(typeof(Level_Select))) != null) {
      UnityEngine.Debug.Log("BURN IT!");
      UnityEngine.Object.Destroy((Level_Select)transform.GetComponent(typeof(Level_Select)));
    }
    yield return new UnityEngine.WaitForSeconds(0.6f);
    lastLevelPrefix = levelPrefix;
    // Sending on group 0 and the incoming queue stay off during the load, so messages for the new
    // level are not delivered to objects of the old scene; the prefix keeps view IDs of different
    // levels apart.
    UnityEngine.Network.SetSendingEnabled(0, false);
    UnityEngine.Network.isMessageQueueRunning = false;
    UnityEngine.Network.SetLevelPrefix(levelPrefix);
    UnityEngine.Application.LoadLevel(level);
    // The level loads at the end of this frame.
    yield return null;
    // Resumed one frame after LoadLevel, when the new scene exists.
    UnityEngine.Network.isMessageQueueRunning = true;
    UnityEngine.Network.SetSendingEnabled(0, true);
    UnityEngine.GameObject[] objects = ((UnityEngine.GameObject[])(UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.GameObject))));
    {
      int index = 0;
      int count = objects.Length;
      for (; index < count; ++index) {
        // DontRequireReceiver keeps objects without an OnNetworkLoadedLevel handler from raising
        // errors.
        objects[index].SendMessage("OnNetworkLoadedLevel", UnityEngine.SendMessageOptions.DontRequireReceiver);
      }
    }
    yield return new UnityEngine.WaitForSeconds(0.6f);
    // If no "Track Manager" exists, td keeps its previous value, and SpawnKart will read that
    // older track's points.
    if (UnityEngine.GameObject.Find("Track Manager") != null) {
      td = ((TrackData)(UnityEngine.GameObject.Find("Track Manager").GetComponent(typeof(TrackData))));
    }
    gd.BlackOut = false;
    // Releases every coroutine waiting on loadingLevel.
    loadingLevel = false;
  }
  
  [UnityEngine.RPC]
  public virtual void ComePlay() {
    Racing = true;
    // Only the first choice slot is sent; the same values are kept in me for SetupYourKart.
    transform.networkView.RPC("AddtoPlay", UnityEngine.RPCMode.Server, new object[] {gd.currentChoices[0].character, gd.currentChoices[0].hat, gd.currentChoices[0].kart, gd.currentChoices[0].wheel});
    me.Character = gd.currentChoices[0].character;
    me.Hat = gd.currentChoices[0].hat;
    me.Kart = gd.currentChoices[0].kart;
    me.Wheel = gd.currentChoices[0].wheel;
  }
  
  [UnityEngine.RPC]
  public virtual void StopPlaying() {
    Racing = false;
  }
  
  [UnityEngine.RPC]
  public virtual System.Collections.IEnumerator SetyourselfUp() {
    while (loadingLevel) {
      yield return null;
    }
    UnityEngine.Debug.Log(("Racing is: " + Racing));
    // Players not flagged by ComePlay, or cleared by StopPlaying, only get a spectator camera.
    if (Racing == false) {
      UnityEngine.Debug.Log(("Racing is: " + Racing));
      SetupSpectatorCam();
    }
  }
  
  public virtual void SetupSpectatorCam() {
    // SpectatorCam is added before Kart_Camera; the Kart_Camera values below are set on the new
    // object directly.
    UnityEngine.GameObject hold = new UnityEngine.GameObject();
    hold.AddComponent(typeof(UnityEngine.Camera));
    hold.AddComponent(typeof(UnityEngine.AudioListener));
    hold.AddComponent(typeof(SpectatorCam));
    hold.AddComponent(typeof(Kart_Camera));
    ((Kart_Camera)(hold.GetComponent(typeof(Kart_Camera)))).Distance = 7;
    ((Kart_Camera)(hold.GetComponent(typeof(Kart_Camera)))).Height = 1;
    ((Kart_Camera)(hold.GetComponent(typeof(Kart_Camera)))).PlayerHeight = 1;
    ((Kart_Camera)(hold.GetComponent(typeof(Kart_Camera)))).smoothTime = 0;
    ((Kart_Camera)(hold.GetComponent(typeof(Kart_Camera)))).rotsmoothTime = 100;
    // A depth of -5 makes this camera draw beneath cameras with a higher depth.
    hold.camera.depth = -5;
    hold.transform.name = "SpectatorCam";
  }
  
  [UnityEngine.RPC]
  public virtual void PosUpdate(int i) {
    ((Position_Finding)(this.me.rep.GetComponent(typeof(Position_Finding)))).position = i;
  }
  
  [UnityEngine.RPC]
  public virtual System.Collections.IEnumerator SetupYourKart(int i) {
    while (loadingLevel) {
      yield return null;
    }
    // Online Race_Master for this round; its SPRacers is filled below.
    gameObject.AddComponent(typeof(Race_Master));
    ((Race_Master)transform.GetComponent(typeof(Race_Master))).type = RaceStyle.Online;
    this.me.rep = SpawnKart(me.Character, me.Hat, me.Kart, me.Wheel, i);
    me.timer = null;
    // This ID is sent in KartSpawn so every remote copy of the kart shares it and receives its
    // state.
    UnityEngine.NetworkViewID viewID = UnityEngine.Network.AllocateViewID();
    ((UnityEngine.NetworkView)(this.me.rep.GetComponent(typeof(UnityEngine.NetworkView)))).viewID = viewID;
    this.me.rep.transform.gameObject.AddComponent(typeof(kartInput));
    this.me.rep.transform.gameObject.AddComponent(typeof(kartInfo));
    ((Position_Finding)(this.me.rep.GetComponent(typeof(Position_Finding)))).position = i;
    // On the server SPRacers becomes Host's RacingPlayers array itself, so filling slot i updates
    // Host's table too.
    if (UnityEngine.Network.isServer) {
      ((Race_Master)transform.GetComponent(typeof(Race_Master))).SPRacers = ((Host)transform.GetComponent(typeof(Host))).RacingPlayers;
      if (((Race_Master)transform.GetComponent(typeof(Race_Master))).SPRacers != null && i >= 0 && i < ((Race_Master)transform.GetComponent(typeof(Race_Master))).SPRacers.Length) {
        ((Race_Master)transform.GetComponent(typeof(Race_Master))).SPRacers[i].rep = this.me.rep;
      }
    } else {
      // Only the server holds the racer table; a client's place comes by PosUpdate.
      ((Race_Master)transform.GetComponent(typeof(Race_Master))).SPRacers = new PlayerRacer[0];
    }
    // The camera rig spawns at the first grid point; child 1 is used as the front camera and child
    // 0 as the back one.
    UnityEngine.Transform IngameCam = (((UnityEngine.Transform)(UnityEngine.Object.Instantiate(((UnityEngine.Transform)(UnityEngine.Resources.Load("Prefabs/Cameras", typeof(UnityEngine.Transform)))), td.PositionPoints[0].rep.position, UnityEngine.Quaternion.identity))));
    IngameCam.name = "InGame Cams";
    ((kartInput)(this.me.rep.GetComponent(typeof(kartInput)))).InputName = gd.im.c[0].inputName;
    ((kartInput)(this.me.rep.GetComponent(typeof(kartInput)))).camLocked = true;
    ((kartInput)(this.me.rep.GetComponent(typeof(kartInput)))).frontCamera = IngameCam.GetChild(1).transform.camera;
    ((kartInput)(this.me.rep.GetComponent(typeof(kartInput)))).backCamera = IngameCam.GetChild(0).transform.camera;
    ((Kart_Camera)(IngameCam.GetChild(0).GetComponent(typeof(Kart_Camera)))).Target = this.me.rep;
    ((Kart_Camera)(IngameCam.GetChild(1).GetComponent(typeof(Kart_Camera)))).Target = this.me.rep;
    this.me.cameras = IngameCam;
    // OthersBuffered keeps the call stored, so players who connect later also spawn this kart.
    transform.networkView.RPC("KartSpawn", UnityEngine.RPCMode.OthersBuffered, new object[] {viewID, me.Character, me.Hat, me.Kart, me.Wheel, i});
    // Readiness is reported only after the cutscene; the server calls Host directly instead of
    // sending an RPC to itself.
    yield return StartCoroutine_Auto(((Race_Master)transform.GetComponent(typeof(Race_Master))).PlayCutscene());
    if (UnityEngine.Network.isClient) {
      transform.networkView.RPC("ReadyToRace", UnityEngine.RPCMode.Server, new object[] {});
    } else {
      ((Host)transform.GetComponent(typeof(Host))).ReadyToRace();
    }
  }

  [UnityEngine.RPC]
  public virtual System.Collections.IEnumerator KartSpawn(UnityEngine.NetworkViewID viewID, int character, int hat, int kart, int wheel, int pos) {
    while (loadingLevel) {
      yield return null;
    }
    UnityEngine.Transform toWatch = SpawnKart(character, hat, kart, wheel, pos);
    // Tagged so spectator cameras can find the karts of other players.
    toWatch.tag = "Spectated";
    ((UnityEngine.NetworkView)(toWatch.transform.GetComponent(typeof(UnityEngine.NetworkView)))).viewID = viewID;
    if (UnityEngine.Network.isServer) {
      // KartSpawn can run before this machine's own SetupYourKart has created Race_Master and set
      // SPRacers, so it waits for both.
      while (((Race_Master)transform.GetComponent(typeof(Race_Master))) == null || ((Race_Master)transform.GetComponent(typeof(Race_Master))).SPRacers == null) {
        yield return null;
      }
      UnityEngine.Debug.Log(("LENGTH: " + ((Race_Master)transform.GetComponent(typeof(Race_Master))).SPRacers.Length));
      if (pos >= 0 && pos < ((Race_Master)transform.GetComponent(typeof(Race_Master))).SPRacers.Length) {
        ((Race_Master)transform.GetComponent(typeof(Race_Master))).SPRacers[pos].rep = toWatch;
      }
    }
  }
  
  // A kart at grid slot i, placed as Race_Master.SetUpKarts places it.
  private UnityEngine.Transform SpawnKart(int character, int hat, int kart, int wheel, int i) {
    // Offsets scale with td.Scale. With Scale 1 and i = 0, forward is -2.25 + 0 + 0.75 = -1.5 and
    // right is 1; with i = 4, forward is -2.25 + 1.5 + 0.75 = 0 and right is 5. The forward offset
    // repeats every three slots while each slot moves one Scale further right.
    UnityEngine.Transform newKart = ((KartMaker)(gd.GetComponent(typeof(KartMaker)))).SpawnKart(KartType.Online, kart, wheel, character, hat);
    UnityEngine.Quaternion rot = td.PositionPoints[0].rep.rotation;
    newKart.position = td.PositionPoints[0].rep.position + rot * (UnityEngine.Vector3.forward * (td.Scale * 1.5f) * -1.5f) + rot * (UnityEngine.Vector3.forward * ((i % 3) * (td.Scale * 1.5f)) + UnityEngine.Vector3.forward * 0.75f * td.Scale) + rot * (UnityEngine.Vector3.right * ((1 + i) * td.Scale));
    // Turns the kart -90 degrees in yaw relative to the grid point.
    newKart.rotation = rot * UnityEngine.Quaternion.Euler(0, -90, 0);
    return newKart;
  }
  
  [UnityEngine.RPC]
  public virtual System.Collections.IEnumerator Countdowner(int time) {
    // A running Countdown is replaced rather than reused.
    if (((Countdown)transform.GetComponent(typeof(Countdown))) != null) {
      UnityEngine.Debug.Log("BURN IT!");
      UnityEngine.Object.Destroy((Countdown)transform.GetComponent(typeof(Countdown)));
    }
    // Waiting one frame lets the Destroy finish, so GetComponent below finds the new Countdown,
    // not the old one.
    yield return null;
    gameObject.AddComponent(typeof(Countdown));
    ((Countdown)transform.GetComponent(typeof(Countdown))).cdTime = time;
    StartCoroutine_Auto(((Countdown)transform.GetComponent(typeof(Countdown))).StartCountDown());
  }
  
  [UnityEngine.RPC]
  public virtual void SelectaLevel() {
    // Requires a VotingScreen already added by ViewtheVotes, which is then hidden.
    gameObject.AddComponent(typeof(Level_Select));
    ((Level_Select)transform.GetComponent(typeof(Level_Select))).hidden = false;
    ((VotingScreen)transform.GetComponent(typeof(VotingScreen))).hidden = true;
  }
  
  [UnityEngine.RPC]
  public virtual void ViewtheVotes() {
    gameObject.AddComponent(typeof(VotingScreen));
    ((VotingScreen)transform.GetComponent(typeof(VotingScreen))).hidden = false;
  }
  
  public virtual void OnDisconnectedFromServer(UnityEngine.NetworkDisconnection info) {
    // Losing the server ends the session through gd.Exit.
    StartCoroutine_Auto(gd.Exit());
  }
}
