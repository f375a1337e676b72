/*
 * Runs the server side of a networked race as a loop: the lobby invites waiting players, a
 * countdown leads into level voting, a track is chosen and loaded, and the race starts once every
 * racer reports ready. After the race, EndRace waits and calls ResetServer to send everyone back
 * to the lobby. State gates each stage, so a repeated call to a coroutine does nothing once the
 * phase has moved on. RacingPlayers and WaitingPlayers are rebuilt as new arrays on each change,
 * and the SearchWait flag holds off level loading while RemoveWait is searching.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class Host : MonoBehaviour {
    public bool DebugMode;
    public Phase State;
    public bool Bots;
    public bool Automatic;
    public int MinPlayers;
    public bool conscious;
    [System.NonSerialized]
    public PlayerRacer[] RacingPlayers;
    /// <summary>
    /// Count of ReadyToRace calls since the last reset.
    /// </summary>
    public int Ready;
    [System.NonSerialized]
    public NetworkPlayer[] WaitingPlayers;
    bool SearchWait;
    /// <summary>
    /// Sent with every level load and raised on each reset.
    /// </summary>
    int lastLevelPrefix;
    CurrentGameData gd;
    /// <summary>
    /// Each vote is stored as (cup, track).
    /// </summary>
    Vector2[] Votes;
    Client cs;
    bool ended;
    int FPS;
    virtual public void ResetServer() {
        gd = (CurrentGameData )gameObject.transform.GetComponent(typeof(CurrentGameData));//just to make sure, again
        cs = (Client )gameObject.transform.GetComponent(typeof(Client));
        lastLevelPrefix++;
        // The prefix is raised before it is sent, so the lobby load carries a new value.
        networkView.RPC("LoadNetworkLevel",RPCMode.All,"Lobby", lastLevelPrefix);
        Votes = new Vector2[0];
        Ready = 0;
        ended = false;
        State = Phase.Lobby;
        StopCoroutine("CalculateFrameRate");
        if (DebugMode)
            StartCoroutine("CalculateFrameRate");
        // Cancelling first keeps a repeated reset from running two copies of the half-second poll.
        CancelInvoke("FalseUpdate");
        InvokeRepeating("FalseUpdate",0,0.5f);
    }
    virtual public IEnumerator EndRace() {
        State = Phase.EndRaceLoading;

        yield return StartCoroutine(StartCountdowner(15));
        // The flag lets only one call do the reset after the countdown.
        if (!ended) {
            ended = true;
            // Takes the racer list from Race_Master before the lobby reload.
            RacingPlayers = ((Race_Master)gameObject.transform.GetComponent(typeof(Race_Master))).SPRacers;

            // Clears this side's buffered RPCs, such as ViewtheVotes, so late joiners do not
            // receive them.
            Network.RemoveRPCs(networkView.owner);

            ResetServer();
        }
    }

    /// <summary>
    /// Called every 0.5 s by ResetServer. With 9 racers, toFill is 3, so the first three waiting
    /// players other than the host are sent ComePlay.
    /// </summary>
    virtual public void FalseUpdate() {
        if (State == Phase.Lobby || State == Phase.LobbyRunning) {
            if (RacingPlayers != null && RacingPlayers.Length < 12) {
                int toFill = 12 - RacingPlayers.Length;
                for (int i = 0; WaitingPlayers != null && WaitingPlayers.Length > 0 && i < WaitingPlayers.Length && i < toFill; i++) {
                    if (WaitingPlayers[i] != networkView.owner)
                        networkView.RPC("ComePlay", WaitingPlayers[i]);
                }
            }
            if (Automatic)
                if (RacingPlayers != null)
                    if (RacingPlayers.Length >= MinPlayers && State == Phase.Lobby)
                        StartCoroutine("StartLevelSelect");
        }
    }

    virtual public IEnumerator StartLevelSelect() {

        State = Phase.LobbyRunning;

        // Every client shows a 5 s countdown while the server waits slightly longer.
        yield return StartCoroutine(StartCountdowner(5));

        networkView.RPC("ViewtheVotes",RPCMode.AllBuffered);

        for (int i = 0; i < RacingPlayers.Length; i++) {
            if (RacingPlayers[i].networkRep != networkView.owner) {
                networkView.RPC("SelectaLevel",RacingPlayers[i].networkRep);
            } else {
                // The host is a local client and is called directly rather than over the network.
                cs.SelectaLevel();
            }
        }

        yield return StartCoroutine(StartCountdowner(30));

        // Runs if not every racer voted within 30 s; DetermineLevel ignores the call once a vote
        // count has already started it.
        StartCoroutine(DetermineLevel());
    }
    [RPC]
    virtual public void LevelChoose(int cup, int track) {

        // Votes with an out-of-range cup or track are dropped.
        if (cup < 0 || cup >= gd.Tournaments.Length)
            return;
        if (track < 0 || track >= gd.Tournaments[cup].Tracks.Length)
            return;

        int toFind = 0;

        // Flattens (cup, track) into one index over all tracks. With 4 tracks per cup, cup 2,
        // track 1 gives 4 + 4 + 1 = 9.
        for (int i = 0; i < cup; i++) {
            toFind += gd.Tournaments[i].Tracks.Length;
        }
        toFind += track;

        List<Vector2> voteList = Votes != null ? new List<Vector2>(Votes) : new List<Vector2>();
        voteList.Add(new Vector2(cup,track ));
        Votes = voteList.ToArray();

        networkView.RPC("VoteUpdate",RPCMode.All,toFind);
        // Once there are as many votes as racers, the 30 s wait is cut short. Stopping by name
        // works because StartLevelSelect is started by name.
        if (Votes.Length>=RacingPlayers.Length) {
            Debug.Log("Votes: " + Votes.Length + " RacingPlayers: " + RacingPlayers.Length);
            StopCoroutine("StartLevelSelect");

            networkView.RPC("Countdowner",RPCMode.All,5);
            StartCoroutine(DetermineLevel());
        }
    }
    virtual public IEnumerator DetermineLevel() {
        if (State == Phase.LobbyRunning) {
            State = Phase.BeginRaceLoading;
            // Random.Range with integers excludes the upper bound, so this picks one stored vote.
            int toRace = Random.Range(0,Votes.Length);
            int cup = 0;
            int track = 0;

            if (Votes.Length > 0) {
                cup = (int)Votes[toRace].x;
                track = (int)Votes[toRace].y;

                networkView.RPC("StartRoll",RPCMode.All,toRace);
            } else {
                cup = Random.Range(0,gd.Tournaments.Length);
                track = Random.Range(0,gd.Tournaments[cup].Tracks.Length);
            }
            // Waits out the roll, then holds while RemoveWait is searching the waiting list.
            yield return new WaitForSeconds(5.1f);
            while (SearchWait) {
                yield return null;
            }

            Network.RemoveRPCs(networkView.owner);

            networkView.RPC("LoadNetworkLevel",RPCMode.All, gd.Tournaments[cup].Tracks[track].SceneID, lastLevelPrefix);
            for (int i = 0; i < RacingPlayers.Length; i++) {
                // Each racer starts the race with a fresh Timer.
                RacingPlayers[i].timer = new Timer();
            }
            for (int i = 0; i < RacingPlayers.Length; i++) {
                if (RacingPlayers[i].networkRep != networkView.owner) {
                    networkView.RPC("SetupYourKart", RacingPlayers[i].networkRep, i);
                } else {
                    // The host's kart index is its position i in RacingPlayers, the same as a
                    // remote client's.
                    StartCoroutine(cs.SetupYourKart(i));
                }
            }
            networkView.RPC("SetyourselfUp",RPCMode.All);
            yield return null;
        }
    }
    virtual public IEnumerator StartCountdowner(int time) {
        networkView.RPC("Countdowner",RPCMode.All,time);
        // The extra 0.1 s keeps the server from moving on before the clients' countdowns end.
        yield return new WaitForSeconds(time + .1f);
    }
    [RPC]
    virtual public void ReadyToRace() {
        Ready++;

        // Only the BeginRaceLoading phase starts the race; Race sets Racing, so later calls start
        // nothing.
        if (Ready >= RacingPlayers.Length && State == Phase.BeginRaceLoading) {
            StartCoroutine(Race());
        }
    }
    virtual public IEnumerator Race() {
        State = Phase.Racing;

        networkView.RPC("Countdown",RPCMode.All);
        // Waits for the countdown on the clients before MultiplayerRace begins.
        yield return new WaitForSeconds(4.3f);
        networkView.RPC("MultiplayerRace",RPCMode.All);
    }
    [RPC]
    virtual public void ReadyPlayer(NetworkMessageInfo info) {

        // A joining player waits first and is told to load whatever level the server has loaded.
        AddtoWait(info.sender);
        networkView.RPC("SetyourselfUp",info.sender);
        networkView.RPC("LoadNetworkLevel",info.sender,Application.loadedLevelName, lastLevelPrefix);
    }
    virtual public void AddtoWait(NetworkPlayer toAdd) {
        if (WaitingPlayers != null && WaitingPlayers.Length > 0) {
            List<NetworkPlayer> waitList = new List<NetworkPlayer>(WaitingPlayers);
            waitList.Add(toAdd);
            WaitingPlayers = waitList.ToArray();
        } else {
            WaitingPlayers = new NetworkPlayer[] {toAdd};
        }
    }
    [RPC]
    virtual public void AddtoPlay(int character, int hat,int kart, int wheel,NetworkMessageInfo info) {//USED ONLY BY METHOD FOR HUMANS WHO ARE ALREADY WAITING

        // Runs as a coroutine, so the sender may stay in WaitingPlayers for a few frames.
        StartCoroutine(RemoveWait(info.sender));

        PlayerRacer toAdd = new PlayerRacer();
        toAdd.Human = true;
        toAdd.Character = character;
        toAdd.Hat = hat;
        toAdd.Kart = kart;
        toAdd.Wheel = wheel;

        toAdd.points = 0;
        toAdd.networkRep = info.sender;

        if (RacingPlayers != null && RacingPlayers.Length > 0) {
            List<PlayerRacer> playList = new List<PlayerRacer>(RacingPlayers);
            playList.Add(toAdd);
            RacingPlayers = playList.ToArray();
        } else {
            RacingPlayers = new PlayerRacer[] {toAdd};
        }

    }
    virtual public void AddHost(int character, int hat, int kart, int wheel) {
        PlayerRacer toAdd = new PlayerRacer();
        toAdd.Human = true;
        toAdd.Character = character;
        toAdd.Hat = hat;
        toAdd.Kart = kart;
        toAdd.Wheel = wheel;

        toAdd.points = 0;
        toAdd.networkRep = networkView.owner;

        // Replaces any existing list, which puts the host at index 0.
        RacingPlayers = new PlayerRacer[] {toAdd};
        cs = (Client )gameObject.transform.GetComponent(typeof(Client));
        cs.Racing = true;
        cs.me.Character = character;
        cs.me.Hat = hat;
        cs.me.Kart = kart;
        cs.me.Wheel = wheel;
    }
    virtual public void OnPlayerDisconnected(NetworkPlayer player) {
        Debug.Log("Clean up after player " + player);
        Network.RemoveRPCs(player);
        Network.DestroyPlayerObjects(player);

        int playerPosition = -1;

        for (int i = 0; i < RacingPlayers.Length; i++) {
            if (RacingPlayers[i].networkRep == player) {
                playerPosition = i;
                break;
            }
        }

        // During loading or racing, the player is also removed from Race_Master.
        if (playerPosition >= 0 && (State == Phase.BeginRaceLoading || State == Phase.Racing))
            if ((Race_Master )gameObject.transform.GetComponent(typeof(Race_Master)) != null)
                    ((Race_Master )gameObject.transform.GetComponent(typeof(Race_Master))).RemovePlay(player);

        // A player who is not racing is looked up in the waiting list.
        if (playerPosition >= 0)
            RemovePlay(playerPosition);
        else
            StartCoroutine(RemoveWait(player));

    }
    virtual public void RemovePlay(int i) {
        List<PlayerRacer> copy = new List<PlayerRacer>(RacingPlayers);
        copy.RemoveAt(i);

        RacingPlayers = copy.ToArray();
    }
    virtual public IEnumerator RemoveWait(NetworkPlayer player) {
        // Stays set across the frames the search may span, so DetermineLevel waits until it ends.
        SearchWait = true;
        int toDelete = -1;

        float startTime = Time.realtimeSinceStartup;
        for (int i = 0; WaitingPlayers != null && i < WaitingPlayers.Length; i++) {
            if (WaitingPlayers[i] == player) {
                toDelete = i;
                break;
            }

            // Gives up the frame once the search has taken more than about 16.7 ms.
            if (Time.realtimeSinceStartup - startTime > 0.0166666675f) {
                yield return null;
            }
        }

        if (toDelete >= 0) {
            List<NetworkPlayer> copy = new List<NetworkPlayer>(WaitingPlayers);
            copy.RemoveAt(toDelete);

            WaitingPlayers = copy.ToArray();
        }

        SearchWait = false;
    }
    virtual public void OnGUI() {
        if (DebugMode) {
            GUI.Label(new Rect(420, 10, 250, 25),"FPS: " + FPS.ToString());

            if (RacingPlayers != null) {
                if (WaitingPlayers != null)
                    GUI.Label(new Rect(10, 10, 400, 25),"Total Players : " + (Network.connections.Length + 1) + " Racing Players : " + RacingPlayers.Length + " Waiting Players: " + WaitingPlayers.Length);
                else
                    GUI.Label(new Rect(10, 10, 400, 25),"Total Players : " + (Network.connections.Length + 1) + " Racing Players : " + RacingPlayers.Length + " Waiting Players: 0");
                if ((Race_Master )gameObject.transform.GetComponent(typeof(Race_Master)) == null) {
                    for (int i = 0; i < RacingPlayers.Length; i++) {
                        if (RacingPlayers[i].Human) {
                            if (RacingPlayers[i].networkRep == networkView.owner)
                                GUI.Label(new Rect(10, 35 + 25 * i, 250, 25),"[HOST]");
                            else
                                GUI.Label(new Rect(10, 35 + 25 * i, 250, 25),"[CLIENT]");
                        } else {
                            GUI.Label(new Rect(10, 35 + 25 * i, 250, 25),"[BOT]");
                        }
                    }
                } else {
                    PlayerRacer[] SP = ((Race_Master )gameObject.transform.GetComponent(typeof(Race_Master))).SPRacers;
                    for (int i = 0; i < SP.Length; i++) {
                        if (SP[i].Human) {
                            if (SP[i].networkRep == networkView.owner)
                                GUI.Label(new Rect(10, 35 + 25 * i, 250, 25),"IN-RACE [HOST]");
                            else
                                GUI.Label(new Rect(10, 35 + 25 * i, 250, 25),"IN-RACE [CLIENT]");
                        } else {
                            GUI.Label(new Rect(10, 35 + 25 * i, 250, 25),"IN-RACE [BOT]");
                        }
                    }
                }
            }
        }

        // Without Automatic, the lobby moves to level selection right away, and it does so once
        // because StartLevelSelect changes State at once.
        if (State == Phase.Lobby)
            if (!Automatic) {
                StartCoroutine("StartLevelSelect");
            }
    }
    virtual public IEnumerator CalculateFrameRate() {
        float startTime = Time.realtimeSinceStartup;
        int frameCount = 0;
        while (true) {
            yield return null;
            frameCount++;
            // FPS is the number of frames counted in each window just over one second.
            if (Time.realtimeSinceStartup - startTime > 1) {
                startTime = Time.realtimeSinceStartup;
                FPS = frameCount;
                frameCount = 0;
            }
        }
    }
}
