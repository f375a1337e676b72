/*
 * Drives hosted and joined online sessions. Remote peers are opened with
 * Network.ConnectRemotePlayer, their calls arrive through Online.Rpc, and each outgoing call is
 * checked by its text in Network.sentLog. Online builds the shared steps: reaching the menu,
 * hosting through Program.Host, a peer joining, the local vote, reaching the track and driving
 * laps. Tests chain these steps in that order, because each one waits on the scene or state the
 * previous one left. The tests cover the Host lobby, vote, race and results loop, the Race_Host
 * and Tournament_Server hosts, kart sync between owner and copy, and the rules on votes,
 * readiness, the twelve-racer cap and leaving players.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Online;
using static Play;

// Online play: the local peer hosts (or joins); other players are the stand-in's simulated peers.
static class Online
{
	/// <summary>
	/// Looked up again on every access, so it follows the GameData of the latest start.
	/// </summary>
	public static GameObject Data { get { return GameObject.Find("GameData"); } }

	// The menu, keyboard joined, a racer picked; with a remote host on the master server it starts at the intro.
	public static GameObject ToMenu(string remoteHost = null)
	{
		Play.Start(remoteHost != null ? 0 : 1);
		// The entry reports 3 of 5001 players, and the tournament test reads this back as the
		// listed text.
		if (remoteHost != null) MasterServer.hosts.Add(new HostData { gameName = remoteHost, connectedPlayers = 3, playerLimit = 5001 });
		Menus.Join();
		// The choices are set directly to one loadout with character 1, without going through
		// character select. The AddtoPlay and KartSpawn calls sent later carry this 1.
		Get<CurrentGameData>(Data).currentChoices = new[] { new LoadOut { character = 1 } };
		return Data;
	}

	// Hosting as the start program's host command does, as the locked menu entry would.
	public static Host StartHost(int minPlayers)
	{
		ToMenu();
		Program.Host("Host", minPlayers.ToString());
		var host = Get<Host>(Data);
		// The result of RunUntil is not asserted, so StartHost returns after at most 5 s either
		// way.
		Play.RunUntil(() => Application.loadedLevelName == "Lobby", 5);
		return host;
	}

	// A player connects, waits, is invited and sends its choices.
	public static NetworkPlayer Join()
	{
		// ReadyPlayer puts the peer on the waiting list. The host answers with ComePlay within a
		// second, and AddtoPlay with character 2 then moves the peer among the racers.
		NetworkPlayer p = Network.ConnectRemotePlayer();
		Rpc(p, "ReadyPlayer");
		Play.RunUntil(() => Sent("ComePlay -> player " + p + " ()"), 1);
		Rpc(p, "AddtoPlay", 2, 1, 0, 0);
		Driver.RunFrames(1);
		return p;
	}

	// The local player votes for the second track of the first cup.
	public static void Vote()
	{
		// Waits up to 40 s for Level_Select on GameData before pressing up, then right, then
		// submit.
		Play.RunUntil(() => Get<Level_Select>(Data) != null, 40);
		Play.Press("Key_Vertical");
		Play.Press("Key_Horizontal");
		Play.Press("Key_Submit");
	}

	// A host and one player voted through to the track, the player's kart spawned.
	public static Host ToTrack(out NetworkPlayer p)
	{
		Host host = StartHost(2);
		p = Join();
		Vote();
		// The peer votes for cup 1, track 2. With both racers voted, the host rolls a track and
		// loads it.
		Rpc(p, "LevelChoose", 1, 2);
		Play.RunUntil(() => Application.loadedLevelName != "Lobby", 10);
		Rpc(p, "KartSpawn", default(NetworkViewID), 2, 1, 0, 0, 1);
		return host;
	}

	// Places a kart past each position point in turn, for that many laps.
	public static void Laps(int laps, System.Action<Vector3> place)
	{
		// Starting at k = 1, each step puts the kart a tenth of the way from point k to point k+1,
		// wrapping by modulo. With 10 points and 3 laps that makes 30 placements, the last at k =
		// 30, just past point 0. Each placement is two frames apart.
		PositionPoint[] pts = Get<TrackData>(GameObject.Find("Track Manager")).PositionPoints;
		for (int k = 1; k <= laps * pts.Length; k++)
		{
			place(Vector3.Lerp(pts[k % pts.Length].rep.position, pts[(k + 1) % pts.Length].rep.position, 0.1f));
			Driver.RunFrames(2);
		}
	}

	/// <summary>
	/// Delivers the call to GameData's network view as if the given peer had sent it.
	/// </summary>
	public static void Rpc(NetworkPlayer from, string name, params object[] args) { Network.DeliverRemoteRpc(Data.networkView, from, name, args); }
	/// <summary>
	/// Matches a whole logged line exactly, not a prefix. Tests that need a prefix search sentLog
	/// themselves.
	/// </summary>
	public static bool Sent(string rpc) { return Network.sentLog.Contains(rpc); }
	/// <summary>
	/// Fails if any logged line mentions an exception or a failed RPC call. It is run at the end of
	/// a test so it covers everything the session logged.
	/// </summary>
	public static void NoErrors() { Assert.DoesNotContain(Driver.Log(), l => l.Contains("Exception") || l.Contains("RPC call failed")); }
	/// <summary>
	/// The other kart is the one object tagged Spectated that carries a kartScript. Single fails if
	/// there are none or several.
	/// </summary>
	public static Transform OtherKart() { return GameObject.FindGameObjectsWithTag("Spectated").Select(g => g.transform).Single(t => Get<kartScript>(t) != null); }
	/// <summary>
	/// Each call adds a new LoadedLevels to GameData, so take the list before the load it should
	/// see; earlier loads are not in it.
	/// </summary>
	public static List<string> LevelsToldLoaded() { return ((LoadedLevels)Data.AddComponent(typeof(LoadedLevels))).told; }
}

// Notes the level that is loaded when GameData is told a network level has loaded.
public class LoadedLevels : MonoBehaviour
{
	/// <summary>
	/// Holds the scene name at the moment of each OnNetworkLoadedLevel, so tests can assert both
	/// the order and the count of loads.
	/// </summary>
	public List<string> told = new List<string>();
	void OnNetworkLoadedLevel() { told.Add(Application.loadedLevelName); }
}

public class OnlineHostTests
{
	[Fact]
	public void HostRunsLobbyVoteRaceResultsAndBackToLobby()
	{
		Host host = StartHost(2);
		NetworkPlayer p = Join();
		// After one Join, both the host and the peer are racers and nobody is waiting.
		Assert.Equal(2, host.RacingPlayers.Length);
		Assert.Empty(host.WaitingPlayers);

		Vote();
		List<string> told = LevelsToldLoaded();
		Rpc(p, "LevelChoose", 1, 2);
		Driver.RunFrames(1);
		// After the peer votes, the logos of both votes, the host's and the peer's, are shown.
		Assert.True(Play.Shows("Logos/Harbour Run") && Play.Shows("Logos/Lava Ring"));
		Assert.True(Play.RunUntil(() => Application.loadedLevelName != "Lobby", 10));
		// Setup goes to player 1 with argument 1. The host's own KartSpawn is buffered for others,
		// with its view owned by player 0.
		Assert.True(Sent("SetupYourKart -> player 1 (1)"));
		Assert.True(Play.RunUntil(() => Sent("KartSpawn -> OthersBuffered (ViewID 1 (owner 0), 1, 0, 0, 0, 0)"), 3));
		// No spectator camera exists, because the host races as well.
		Assert.Null(GameObject.Find("SpectatorCam"));

		// The stand-in has no view id of a remote player's own; a default one is a server view.
		Rpc(p, "KartSpawn", default(NetworkViewID), 2, 1, 0, 0, 1);
		Rpc(p, "ReadyToRace");
		// Racing needs the peer's kart and its ReadyToRace. By then told holds exactly one entry,
		// the track.
		Assert.True(Play.RunUntil(() => host.State == Phase.Racing, 20));
		Assert.Equal(new[] { Application.loadedLevelName }, told);
		Transform mine = Get<Client>(Data).me.rep, theirs = OtherKart();
		// SPRacers lists the host's kart first, then the peer's.
		Assert.Equal(new[] { mine, theirs }, Get<Race_Master>(Data).SPRacers.Select(r => r.rep));
		Assert.True(Play.RunUntil(() => !Get<kartScript>(mine).locked, 5));

		Laps(3, at => mine.position = at);
		Assert.True(Play.RunUntil(() => Play.Shows("GrandPrix Positions/Backing"), 1));
		// Once the host has finished, a 60 s countdown goes to all, FinishClient follows within 61
		// s, and the lobby loads within 17 s after that.
		Assert.True(Sent("Countdowner -> All (60)"));
		Assert.True(Play.RunUntil(() => Sent("FinishClient -> All ()"), 61));
		Assert.True(Play.RunUntil(() => Application.loadedLevelName == "Lobby", 17));
		// Both racers are kept for the next lobby.
		Assert.Equal(2, host.RacingPlayers.Length);
		// Back in the lobby a waiting player is invited every half second, as before the race.
		NetworkPlayer q = Network.ConnectRemotePlayer();
		Rpc(q, "ReadyPlayer");
		Driver.RunSeconds(2);
		// Four invites in two seconds means one every half second.
		Assert.Equal(4, Network.sentLog.Count(l => l == "ComePlay -> player " + q + " ()"));

		// The next race's finisher gets the results too.
		Vote();
		Rpc(p, "LevelChoose", 1, 2);
		Assert.True(Play.RunUntil(() => Application.loadedLevelName != "Lobby", 10));
		Rpc(p, "KartSpawn", default(NetworkViewID), 2, 1, 0, 0, 1);
		Rpc(p, "ReadyToRace");
		Assert.True(Play.RunUntil(() => host.State == Phase.Racing, 20));
		mine = Get<Client>(Data).me.rep;
		Assert.True(Play.RunUntil(() => !Get<kartScript>(mine).locked, 5));
		Laps(3, at => mine.position = at);
		// Results show again after the second race as well.
		Assert.True(Play.RunUntil(() => Play.Shows("GrandPrix Positions/Backing"), 1));
		NoErrors();
	}
}

public class OnlineRaceHostTests
{
	[Fact]
	public void EarlierHostRunsJoinVoteSetupAndFinish()
	{
		GameObject data = ToMenu();
		List<string> told = LevelsToldLoaded();
		Program.Host("Race_Host");
		var host = Get<Race_Host>(data);
		// Once hosting has started, the host's character appears as LoadedCharacter0.
		Assert.True(Play.RunUntil(() => GameObject.Find("LoadedCharacter0") != null, 5));

		// A watcher's lobby character goes when it leaves; the others stay.
		NetworkPlayer watcher = Network.ConnectRemotePlayer();
		// The watcher spawns a lobby character but never sends AddRacer. Only p becomes a racer,
		// with character 2.
		Rpc(watcher, "SpawnMe_Lobby", 3, 0);
		NetworkPlayer p = Network.ConnectRemotePlayer();
		Rpc(p, "AddRacer", 2, 1, 0, 0);
		Rpc(p, "SpawnMe_Lobby", 2, 1);
		Driver.RunFrames(1);
		GameObject mine = GameObject.Find("LoadedCharacter0"), theirs = GameObject.Find("LoadedCharacter2");
		Network.DisconnectRemotePlayer(watcher);
		Driver.RunFrames(1);
		// Before the disconnect, p's character was LoadedCharacter2. Afterwards the same object is
		// LoadedCharacter1, so the characters after the one that left are numbered down to close
		// the gap.
		Assert.Equal(new[] { mine, theirs, null }, new[] { 0, 1, 2 }.Select(i => GameObject.Find("LoadedCharacter" + i)));
		// RacingPlayers hold the host's character 1 and p's character 2.
		Assert.Equal(new[] { 1, 2 }, host.RacingPlayers.Select(r => r.Character));
		Assert.True(Sent("YoureRacing -> player " + p + " ()"));

		// Submit starts the vote from the lobby.
		Play.Press("Key_Submit");
		Vote();
		// The last vote comes near the end of the 30 s vote.
		Driver.RunSeconds(27);
		Rpc(p, "LevelChoose", 1, 2);
		Assert.True(Play.RunUntil(() => Application.loadedLevelName != "Lobby", 10));
		// The RaceSetup sent to p begins with the name of the loaded track.
		Assert.Contains(Network.sentLog, l => l.StartsWith("RaceSetup -> player " + p + " (" + Application.loadedLevelName));
		// Race_Master is given the host's RacingPlayers array itself; == compares them by
		// reference.
		Assert.True(Play.RunUntil(() => Get<Race_Master>(data) != null && Get<Race_Master>(data).SPRacers == host.RacingPlayers, 2));
		Assert.Equal(RaceStyle.Online, Get<Race_Master>(data).type);
		// With every vote in, the vote timer is stopped: the track is rolled and loaded once.
		Driver.RunSeconds(10);
		Assert.Single(Network.sentLog, l => l.StartsWith("LoadNetworkLevel -> All (") && !l.Contains("Lobby"));
		Assert.Equal(new[] { "Lobby", Application.loadedLevelName }, told);

		NetworkPlayer late = Network.ConnectRemotePlayer();
		Rpc(late, "AddRacer", 3, 0, 0, 0);
		// A racer who arrives mid-race is put in WaitingRacers instead of joining the race.
		Assert.Equal(late, host.WaitingRacers.Single().networkRep);

		int sent = Network.sentLog.Count;
		// A second FinishRace call sends no second lobby load: exactly one Lobby LoadNetworkLevel
		// follows.
		host.FinishRace();
		host.FinishRace();
		Assert.True(Play.RunUntil(() => Application.loadedLevelName == "Lobby", 3));
		Assert.Equal(Phase.Lobby, host.State);
		Assert.Single(Network.sentLog.Skip(sent), l => l.StartsWith("LoadNetworkLevel") && l.Contains("Lobby"));
		NoErrors();
	}
}

public class OnlineTournamentTests
{
	[Fact]
	public void TournamentListsHostsChecksVersionsAndTakesRacers()
	{
		GameObject data = ToMenu("Main Server");
		var menu = Play.Find<Main_Menu>("Menu");
		// ChangeState is run directly as a coroutine to reach the multiplayer menu, and the submit
		// after it opens the tournament list.
		menu.StartCoroutine(menu.ChangeState(Menu.Multiplayer));
		Driver.RunSeconds(2.1f);
		Play.Press("Key_Submit");
		Driver.RunSeconds(2.1f);
		Assert.Equal(Menu.TournamentMenu, menu.State);
		// The listed entry shows the name, connected players and player limit of the master-server
		// entry added in ToMenu.
		Assert.True(Play.Shows("Main Server 3 / 5001"));

		List<string> told = LevelsToldLoaded();
		Program.Host("Tournament");
		var server = Get<Tournament_Server>(data);
		Assert.True(Play.RunUntil(() => Application.loadedLevelName == "Lobby", 3));
		// Players come once the new lobby is told it has loaded, and it is the one told.
		Assert.True(Play.RunUntil(() => told.Count > 0, 1));
		Assert.Equal(new[] { "Lobby" }, told);
		// Hosting adds a second Main Server entry beside the existing one.
		Assert.Equal(2, MasterServer.hosts.Count(h => h.gameName == "Main Server"));

		NetworkPlayer old = Network.ConnectRemotePlayer(), p = Network.ConnectRemotePlayer();
		// Each new connection is sent a VersionCheck. A reply of 0.9 drops that peer at once,
		// while a reply of 1.0 keeps it connected.
		Assert.True(Sent("VersionCheck -> player " + old + " ()"));
		Rpc(old, "VersionUpdate", "0.9");
		Rpc(p, "VersionUpdate", "1.0");
		Assert.Equal(new[] { p }, Network.connections);
		Driver.RunFrames(1);
		// After one frame the kept peer is a potential player and is asked for its racer with
		// QuizNewRacer. Its reply moves it into RacingPlayers with character 2.
		Assert.Equal(new[] { p }, server.PotentialPlayers);
		Assert.True(Sent("QuizNewRacer -> player " + p + " ()"));
		Rpc(p, "RecievedNewRacer", 2, 1, 0, 0);
		Assert.Empty(server.PotentialPlayers);
		Assert.Equal(2, server.RacingPlayers.Single(r => r.networkRep == p).Character);
		// A racer who leaves frees the place.
		Network.DisconnectRemotePlayer(p);
		Assert.Empty(server.RacingPlayers);
		NoErrors();
	}
}

public class OnlineKartSyncTests
{
	[Fact]
	public void OwnersSendInputsAndPosesOthersEaseToThem()
	{
		GameObject data = ToMenu();
		// The game becomes a client whose first connection is the server. The server's calls then
		// walk it through the invite, the level load, kart setup and the peer kart's spawn.
		Network.BecomeClient();
		var client = (Client)data.AddComponent(typeof(Client));
		NetworkPlayer server = Network.connections[0];
		Rpc(server, "ComePlay");
		Rpc(server, "LoadNetworkLevel", "Lava Ring", 1);
		Rpc(server, "SetupYourKart", 1);
		Rpc(server, "KartSpawn", default(NetworkViewID), 2, 1, 0, 0, 0);
		// Once loaded, the client sends ReadyToRace, its AddtoPlay loadout and its own kart,
		// buffered for others.
		Assert.True(Play.RunUntil(() => Sent("ReadyToRace -> Server ()"), 20));
		Assert.True(Sent("AddtoPlay -> Server (1, 0, 0, 0)"));
		Assert.True(Sent("KartSpawn -> OthersBuffered (ViewID 1 (owner " + Network.player + "), 1, 0, 0, 0, 1)"));
		Transform mine = client.me.rep, theirs = OtherKart();
		Assert.True(mine.networkView.isMine && !theirs.networkView.isMine);

		Rpc(server, "Countdown");
		// Countdown, then MultiplayerRace 4.4 s later, starts the race.
		Driver.RunSeconds(4.4f);
		Rpc(server, "MultiplayerRace");
		// This is the position text at the start of the race; a later KartPosUpdate with a
		// different position shows that the kart moved under throttle.
		string start = "KartPosUpdate -> Others (" + mine.position;
		Driver.SetAxis("Key_Throttle", 1);
		Driver.RunSeconds(1);
		// From the owner's input, KartUpdate carries throttle 1, steering 0 and a false flag.
		Assert.True(Sent("KartUpdate -> Others (1, 0, False)"));
		Assert.Contains(Network.sentLog, l => l.StartsWith("KartPosUpdate -> Others") && !l.StartsWith(start));

		// Inputs received for the copy set its throttle directly.
		Network.DeliverRemoteRpc(theirs.networkView, server, "KartUpdate", 0.5f, -1f, true);
		Assert.Equal(0.5f, Get<kartScript>(theirs).throttle);
		// Once the race has started the copy moves on its owner's synced inputs.
		Vector3 was = theirs.position;
		Driver.RunSeconds(0.5f);
		Assert.True(Vector3.Distance(was, theirs.position) > 1);
		Vector3 target = theirs.position + new Vector3(4, 0, 0);
		Network.DeliverRemoteRpc(theirs.networkView, server, "KartPosUpdate", target, theirs.rotation);
		Driver.RunFrames(1);
		// One frame after a pose 4 units away arrives, the copy is between 0.1 and 3.9 units from
		// it. It eases toward the pose instead of jumping there.
		Assert.InRange(Vector3.Distance(theirs.position, target), 0.1f, 3.9f);

		// KartUpdate is the earlier sync script; nothing attaches it, so both karts get one here.
		mine.gameObject.AddComponent(typeof(KartUpdate));
		theirs.gameObject.AddComponent(typeof(KartUpdate));
		Driver.RunFrames(5);
		// The older script sends IhaveMoved from the owned kart and eases the copy in the same
		// way.
		Assert.Contains(Network.sentLog, l => l.StartsWith("IhaveMoved -> Others"));
		target = theirs.position + new Vector3(0, 0, 4);
		Network.DeliverRemoteRpc(theirs.networkView, server, "IhaveMoved", target, theirs.rotation);
		Driver.RunFrames(3);
		Assert.InRange(Vector3.Distance(theirs.position, target), 0.1f, 3.9f);
		NoErrors();
	}
}

public class OnlineRuleTests
{
	[Fact]
	public void VotesCountTracksAcrossCupsAndEndWhenEveryRacerHasVoted()
	{
		// The host and the two peers make up the three players needed.
		StartHost(3);
		NetworkPlayer a = Join(), b = Join();
		Assert.True(Play.RunUntil(() => Get<Level_Select>(Data) != null, 10));
		Rpc(a, "LevelChoose", 1, 2);
		Rpc(b, "LevelChoose", 2, 0);
		Rpc(b, "LevelChoose", 0, 4);
		Rpc(b, "LevelChoose", 1, 3);
		// Four LevelChoose calls produce only two VoteUpdate lines, one for each voter. b's later
		// calls send none.
		Assert.Equal(new[] { "VoteUpdate -> All (6)", "VoteUpdate -> All (7)" }, Network.sentLog.Where(l => l.StartsWith("VoteUpdate")));

		Vote();
		Assert.True(Play.Shows("Logos/Lava Ring") && Play.Shows("Logos/Sky Track") && Play.Shows("Logos/Harbour Run"));
		// Countdowner with 5 is logged exactly twice once every racer has voted.
		Assert.Equal(2, Network.sentLog.Count(l => l == "Countdowner -> All (5)"));
		Assert.True(Play.RunUntil(() => Application.loadedLevelName != "Lobby", 10));
		string roll = Network.sentLog.Single(l => l.StartsWith("StartRoll"));
		// The second-to-last character of the StartRoll line is the rolled index into the three
		// voted tracks, in the order shown, and it must name the loaded scene.
		Assert.Equal(new[] { "Lava Ring", "Sky Track", "Harbour Run" }[roll[roll.Length - 2] - '0'], Application.loadedLevelName);
	}

	[Fact]
	public void RaceStartsOnlyWhenEveryRacerIsReady()
	{
		NetworkPlayer p;
		Host host = ToTrack(out p);
		// A Ready count of 1 covers the host alone. While the peer is not ready, the state stays
		// BeginRaceLoading and no Countdown is sent. The peer's ReadyToRace switches to Racing and
		// sends Countdown within the same call.
		Assert.True(Play.RunUntil(() => host.Ready == 1, 20));
		Driver.RunSeconds(2);
		Assert.Equal(Phase.BeginRaceLoading, host.State);
		Assert.False(Sent("Countdown -> All ()"));
		Rpc(p, "ReadyToRace");
		Assert.Equal(Phase.Racing, host.State);
		Assert.True(Sent("Countdown -> All ()"));
		Assert.True(Play.RunUntil(() => Sent("MultiplayerRace -> All ()"), 5));
	}

	[Fact]
	public void NoMoreThanTwelveRace()
	{
		StartHost(13);
		NetworkPlayer[] players = Enumerable.Range(0, 13).Select(i => Network.ConnectRemotePlayer()).ToArray();
		foreach (NetworkPlayer p in players) Rpc(p, "ReadyPlayer");
		Driver.RunSeconds(1);
		// Thirteen peers are waiting, but ComePlay goes to only 11 distinct ones; with the host
		// that makes twelve.
		Assert.Equal(11, Network.sentLog.Where(l => l.StartsWith("ComePlay")).Distinct().Count());

		ToMenu();
		Program.Host("Tournament");
		var server = Get<Tournament_Server>(Data);
		Driver.RunFrames(1);
		players = Enumerable.Range(0, 14).Select(i => Network.ConnectRemotePlayer()).ToArray();
		Driver.RunFrames(1);
		// The lists are racing, potential and waiting, in that order.
		System.Func<int[]> lists = () => new[] { server.RacingPlayers.Length, server.PotentialPlayers.Length, server.WaitingPlayers.Length };
		// Fourteen connections put 12 peers into potential and 2 into waiting, and five answers
		// move five of them to racing. Once every peer has answered, racing stops at 12, potential
		// is empty and two still wait. The repeated answers from the first five add nothing.
		foreach (NetworkPlayer p in players.Take(5)) Rpc(p, "RecievedNewRacer", 1, 0, 0, 0);
		Assert.Equal(new[] { 5, 7, 2 }, lists());
		foreach (NetworkPlayer p in players) Rpc(p, "RecievedNewRacer", 1, 0, 0, 0);
		Driver.RunFrames(1);
		Assert.Equal(new[] { 12, 0, 2 }, lists());
	}

	[Fact]
	public void LeavingPlayersAreDroppedFromTheSession()
	{
		NetworkPlayer p;
		Host host = ToTrack(out p);
		NetworkPlayer waiting = Network.ConnectRemotePlayer();
		Rpc(waiting, "ReadyPlayer");
		Rpc(p, "ReadyToRace");
		Assert.True(Play.RunUntil(() => host.State == Phase.Racing, 20));
		var race = Get<Race_Master>(Data);

		int before = Network.sentLog.Count;
		// When the waiting player disconnects, WaitingPlayers empties. When the racer disconnects,
		// the host is left as the only racer in both Host and Race_Master, and no PosUpdate goes
		// to the player who left.
		Network.DisconnectRemotePlayer(waiting);
		Driver.RunFrames(1);
		Assert.Empty(host.WaitingPlayers);
		Network.DisconnectRemotePlayer(p);
		Driver.RunFrames(1);
		Assert.Equal(Network.player, host.RacingPlayers.Single().networkRep);
		Assert.Equal(Network.player, race.SPRacers.Single().networkRep);
		Driver.RunSeconds(1);
		Assert.DoesNotContain(Network.sentLog.Skip(before), l => l.StartsWith("PosUpdate -> player " + p));
	}
}
