/*
 * Runs both ends of an online tournament lobby over Unity's legacy networking: Client_Tournament
 * is the client side and Tournament_Server the host. On start the server opens a session,
 * registers it with the master server and makes every client load the Lobby level through
 * LoadNetworkLevel. Each new connection is placed in WaitingPlayers and asked for its Version, and
 * a mismatch closes it. While in Lobby state, Update moves waiting players into PotentialPlayers
 * and asks each one for its kart choices. Each reply turns that player into a NetworkRacer in
 * RacingPlayers. A disconnect removes the player from all three lists.
 */
using System;
using UnityEngine;

[Serializable]
public class Client_Tournament : MonoBehaviour
{
    /// <summary>
    /// The server compares this string with its own Version, and any difference ends the
    /// connection.
    /// </summary>
    public string Version;
    /// <summary>
    /// Set by Start from the object named "GameData"; the RPC handlers below use it, so they rely
    /// on Start having run first.
    /// </summary>
    private CurrentGameData gd;
    
    public virtual void Start()
    {
        gd = (CurrentGameData) GameObject.Find("GameData").GetComponent(typeof(CurrentGameData));
        // Uses the same game type name that Tournament_Server.Start registers under.
        MasterServer.RequestHostList("YogscartTournament");
    }
    
    [RPC]
    public virtual void VersionCheck()
    {
        // Reply to the server's VersionCheck, handled there by VersionUpdate.
        networkView.RPC("VersionUpdate", RPCMode.Server, new object[] {Version});
    }
    
    [RPC]
    public virtual void QuizNewRacer()
    {
        // Sends the four indexes of the first choice entry, so currentChoices must hold at least
        // one; the server accepts them only if this client is in its PotentialPlayers.
        networkView.RPC("RecievedNewRacer", RPCMode.Server, new object[] {gd.currentChoices[0].character, gd.currentChoices[0].hat, gd.currentChoices[0].kart, gd.currentChoices[0].wheel});
    }
    
    [RPC]
    public virtual System.Collections.IEnumerator LoadNetworkLevel(string level, int levelPrefix)
    {
        // The screen stays blacked out for the whole switch and is cleared only after the final
        // wait.
        gd.BlackOut = true;
        // Each of the four checks removes that component from this object when it is present and
        // skips it otherwise.
        if (transform.GetComponent(typeof(Race_Master)) != null)
        {
            Debug.Log("PURGE IT\'S SOUL!");
            UnityEngine.Object.Destroy(transform.GetComponent(typeof(Race_Master)));
        }
        
        if (transform.GetComponent(typeof(Countdown)) != null)
        {
            Debug.Log("BURN IT!");
            UnityEngine.Object.Destroy(transform.GetComponent(typeof(Countdown)));
        }
        
        if (transform.GetComponent(typeof(VotingScreen)) != null)
        {
            Debug.Log("BURN IT!");
            UnityEngine.Object.Destroy(transform.GetComponent(typeof(VotingScreen)));
        }
        
        if (transform.GetComponent(typeof(Level_Select)) != null)
        {
            Debug.Log("BURN IT!");
            UnityEngine.Object.Destroy(transform.GetComponent(typeof(Level_Select)));
        }
        
        // Loading starts 0.6 seconds after BlackOut is set.
        yield return new WaitForSeconds(0.6f);
        // Sending on group 0 and handling of incoming messages stop before the load;
        // SetLevelPrefix makes messages tagged with a different prefix be ignored afterwards.
        Network.SetSendingEnabled(0, false);
        Network.isMessageQueueRunning = false;
        Network.SetLevelPrefix(levelPrefix);
        Application.LoadLevel(level);
        // The level loads at the end of the frame; handling resumes and the notice goes out once it has.
        yield return null;
        Network.isMessageQueueRunning = true;
        Network.SetSendingEnabled(0, true);
        {
            int i = 0;
            // Every GameObject in the new scene gets OnNetworkLoadedLevel; DontRequireReceiver
            // lets objects without that method skip it without an error.
            UnityEngine.GameObject[] objs = (UnityEngine.GameObject[]) UnityEngine.Object.FindObjectsOfType(typeof(GameObject));
            int count = objs.Length;
            for (; i < count; i++)
            {
                UnityEngine.GameObject obj = objs[i];
                obj.SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
            }
        }
        
        // BlackOut clears two frames plus 0.6 seconds after the notice was sent.
        yield return null;
        yield return null;
        
        yield return new WaitForSeconds(0.6f);
        gd.BlackOut = false;
    }
}

/// <summary>
/// Server-side record of one racer: the constructor stores the four choice indexes and the owning
/// connection, and the remaining fields keep their defaults here.
/// </summary>
[Serializable]
public class NetworkRacer
{
    public int Character;
    public int Hat;
    public int Kart;
    public int Wheel;
    public UnityEngine.Transform rep;
    public UnityEngine.Transform cameras;
    public int TotalDistance;
    public float NextDistance;
    public Timer timer;
    public int points;
    public UnityEngine.NetworkPlayer networkRep;
    
    public NetworkRacer(int c, int h, int k, int w, UnityEngine.NetworkPlayer nr)
    {
        Character = c;
        Hat = h;
        Kart = k;
        Wheel = w;
        networkRep = nr;
    }
}

[Serializable]
public class Tournament_Server : MonoBehaviour
{
    public string Version;
    /// <summary>
    /// Players whose choices have arrived; AddNewRacers keeps this list and PotentialPlayers
    /// together at 12 or fewer.
    /// </summary>
    public NetworkRacer[] RacingPlayers;
    /// <summary>
    /// Players asked through QuizNewRacer and still waiting on a reply.
    /// </summary>
    public UnityEngine.NetworkPlayer[] PotentialPlayers;
    /// <summary>
    /// Connected players in arrival order, not yet promoted.
    /// </summary>
    public UnityEngine.NetworkPlayer[] WaitingPlayers;
    public ServerState serverType;
    /// <summary>
    /// Raised on entry and lowered on exit of the list-changing methods; both racer-adding branches
    /// of Update's condition require it to be zero.
    /// </summary>
    private int workingProcesses;
    
    public Tournament_Server()
    {
        serverType = ServerState.Lobby;
    }
    
    public virtual void Start()
    {
        // Allows up to 5000 connections on port 25002 and uses NAT when the machine has no public
        // address.
        Network.InitializeServer(5000, 25002, !Network.HavePublicAddress());
        MasterServer.RegisterHost("YogscartTournament", "Main Server");
        // AllBuffered stores the call, so players who connect later also receive it and load
        // Lobby; the prefix is the server's current level index.
        networkView.RPC("LoadNetworkLevel", RPCMode.AllBuffered, new object[] {"Lobby", Application.loadedLevel});
    }
    
    public virtual void OnPlayerConnected(UnityEngine.NetworkPlayer player)
    {
        // Each list is grown or shrunk through a UnityScript Array and then turned back into a
        // built-in array with ToBuiltin, a pattern used throughout.
        UnityScript.Lang.Array playerList = new UnityScript.Lang.Array();
        if (WaitingPlayers != null)
        {
            playerList = (UnityScript.Lang.Array) WaitingPlayers;
        }
        
        playerList.Push(player);
        WaitingPlayers = (UnityEngine.NetworkPlayer[]) playerList.ToBuiltin(typeof(UnityEngine.NetworkPlayer));
        // Only the new player is asked, and its answer arrives in VersionUpdate.
        networkView.RPC("VersionCheck", player, new object[] {});
    }
    
    [RPC]
    public virtual void VersionUpdate(string verText, UnityEngine.NetworkMessageInfo info)
    {
        if (verText != Version)
        {
            Network.CloseConnection(info.sender, true);
        }
    }
    
    public virtual void OnPlayerDisconnected(UnityEngine.NetworkPlayer player)
    {
        workingProcesses++;
        Debug.Log("Clean up after player " + player);
        // Clears the player's buffered RPCs and the objects it created over the network.
        Network.RemoveRPCs(player);
        Network.DestroyPlayerObjects(player);
        UnityScript.Lang.Array playerList = new UnityScript.Lang.Array();
        // The player is taken out of each list that exists, and null lists stay null.
        if (PotentialPlayers != null)
        {
            playerList = (UnityScript.Lang.Array) PotentialPlayers;
            playerList.Remove(player);
            PotentialPlayers = (UnityEngine.NetworkPlayer[]) playerList.ToBuiltin(typeof(UnityEngine.NetworkPlayer));
        }
        
        if (WaitingPlayers != null)
        {
            playerList = (UnityScript.Lang.Array) WaitingPlayers;
            playerList.Remove(player);
            WaitingPlayers = (UnityEngine.NetworkPlayer[]) playerList.ToBuiltin(typeof(UnityEngine.NetworkPlayer));
        }
        
        if (RacingPlayers != null)
        {
            playerList = (UnityScript.Lang.Array) RacingPlayers;
            for (int i = 0; i < RacingPlayers.Length; i++)
            {
                if (RacingPlayers[i].networkRep == player)
                {
                    playerList.Remove(RacingPlayers[i]);
                }
            }
            RacingPlayers = (NetworkRacer[]) playerList.ToBuiltin(typeof(NetworkRacer));
        }
        
        workingProcesses--;
    }
    
    public virtual void Update()
    {
        ServerState state = serverType;
        if (state == ServerState.Lobby)
        {
            // Adds racers when RacingPlayers is null, or, with workingProcesses at 0, when racing
            // plus potential is below 12 or racing alone is below 12; for example, 5 racing with
            // no potential list passes. It is checked every frame.
            if ((RacingPlayers == null) || (PotentialPlayers != null && (RacingPlayers.Length + PotentialPlayers.Length) < 12 && workingProcesses == 0 || RacingPlayers.Length < 12 && workingProcesses == 0))
            {
                AddNewRacers();
            }
        }
    }
    
    public virtual void AddNewRacers()
    {
        workingProcesses++;
        // Free slots are 12 minus racing and potential; with 7 racing and 2 potential, up to 3
        // waiting players move over.
        int max = 12;
        if (RacingPlayers != null)
        {
            max -= RacingPlayers.Length;
        }
        
        if (PotentialPlayers != null)
        {
            max -= PotentialPlayers.Length;
        }
        
        UnityScript.Lang.Array potential = new UnityScript.Lang.Array();
        UnityScript.Lang.Array newWaiting = new UnityScript.Lang.Array();
        if (PotentialPlayers != null)
        {
            potential = (UnityScript.Lang.Array) PotentialPlayers;
        }
        
        if (WaitingPlayers != null)
        {
            newWaiting = (UnityScript.Lang.Array) WaitingPlayers;
        }
        
        {
            int i = 0;
            // Stops after max moves or once the waiting list is empty, and a max of zero or less
            // moves nobody.
            for (; i < max; i++)
            {
                if (newWaiting.length <= 0)
                {
                    break;
                }
                
                potential.Add(WaitingPlayers[i]);
                newWaiting.RemoveAt(0);
            }
        }
        
        PotentialPlayers = (UnityEngine.NetworkPlayer[]) potential.ToBuiltin(typeof(UnityEngine.NetworkPlayer));
        WaitingPlayers = (UnityEngine.NetworkPlayer[]) newWaiting.ToBuiltin(typeof(UnityEngine.NetworkPlayer));
        {
            int p = 0;
            for (; p < PotentialPlayers.Length; p++)
            {
                // Every potential player is asked, including those already asked by earlier calls.
                networkView.RPC("QuizNewRacer", PotentialPlayers[p], new object[] {});
            }
        }
        
        workingProcesses--;
    }
    
    [RPC]
    public virtual void RecievedNewRacer(int character, int hat, int kart, int wheel, UnityEngine.NetworkMessageInfo info)
    {
        workingProcesses++;
        // Choices count only in Lobby state and only from a sender found in PotentialPlayers;
        // anything else is ignored.
        if (serverType == ServerState.Lobby)
        {
            {
                int i = 0;
                for (; i < PotentialPlayers.Length; i++)
                {
                    if (PotentialPlayers[i] == info.sender)
                    {
                        UnityScript.Lang.Array racers = new UnityScript.Lang.Array();
                        if (RacingPlayers != null)
                        {
                            racers = (UnityScript.Lang.Array) RacingPlayers;
                        }
                        
                        NetworkRacer newbie = new NetworkRacer(character, hat, kart, wheel, info.sender);
                        racers.Push(newbie);
                        RacingPlayers = (NetworkRacer[]) racers.ToBuiltin(typeof(NetworkRacer));
                        racers = new UnityScript.Lang.Array();
                        if (PotentialPlayers != null)
                        {
                            racers = (UnityScript.Lang.Array) PotentialPlayers;
                        }
                        
                        // Removes the sender at index i so that it appears only in RacingPlayers;
                        // the break stops at the first match.
                        racers.RemoveAt(i);
                        PotentialPlayers = (UnityEngine.NetworkPlayer[]) racers.ToBuiltin(typeof(UnityEngine.NetworkPlayer));
                        break;
                    }
                }
            }
        }
        
        workingProcesses--;
    }
}
