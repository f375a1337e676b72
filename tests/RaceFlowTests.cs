/*
 * Plays local races from the main menu: character select, cup and track selection, Grand Prix,
 * custom race, split screen and race ranking. The tests press axes and read the screen list and
 * Race_Master's racer array. Helpers find racers by HumanID in SPRacers and end a racer's race by
 * setting its lap count, leaving Race_Master to notice the finish. ThreePlayers and
 * FinishedRaceToNextMenu are reused to reach the first race and the menu after it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Character and level select, Grand Prix, custom race and the race flow, played from the main menu.
public class RaceFlowTests
{
	/// <summary>
	/// Looked up on every use, so these follow the GameData of the current start.
	/// </summary>
	static Race_Master Rm { get { return Play.Find<Race_Master>("GameData"); } }
	static SinglePlayer_Script Sps { get { return Play.Find<SinglePlayer_Script>("GameData"); } }
	static T Get<T>(PlayerRacer r) where T : Component { return (T)r.rep.GetComponent(typeof(T)); }
	/// <summary>
	/// Returns the first human with that HumanID; First throws if there is none.
	/// </summary>
	static PlayerRacer Human(int id) { return Rm.SPRacers.First(r => r.Human && r.HumanID == id); }
	// Laps are counted by Position_Finding; a racer on its last lap count is finished by Race_Master.CheckPlayer.
	static void Finish(PlayerRacer r) { Get<Position_Finding>(r).Lap = 3; }

	/// <summary>
	/// Holds the axis for three frames, a quarter second less than Play.Press waits afterwards; a
	/// value of -1 taps the other way.
	/// </summary>
	static void Tap(string axis, float value = 1)
	{
		Driver.SetAxis(axis, value);
		Driver.RunFrames(3);
		Driver.SetAxis(axis, 0);
		Driver.RunSeconds(0.25f);
	}

	// Every listed controller presses at once.
	static void All(string axis, params string[] pads)
	{
		// All the axes are set before any frame runs, so every press lands in the same frames.
		foreach (string p in pads) Driver.SetAxis(p + axis, 1);
		Driver.RunFrames(3);
		foreach (string p in pads) Driver.SetAxis(p + axis, 0);
		Driver.RunSeconds(1);
	}

	// A Grand Prix on the first cup with three players, up to the first race.
	static void ThreePlayers()
	{
		Play.Start(1);
		Menus.Local(0);
		// C1_ and C2_ join at character select. Four rounds of all three submitting pick
		// character, hat, kart and wheel, and the last keyboard submit confirms the cup.
		Play.Press("C1_Submit");
		Play.Press("C2_Submit");
		for (int i = 0; i < 4; i++) All("Submit", "Key_", "C1_", "C2_");
		Play.Press("Key_Submit");
	}

	static void FinishedRaceToNextMenu(params PlayerRacer[] humans)
	{
		// Waits for the race HUD, finishes the given humans or else human 0, then submits past the
		// results.
		Assert.True(Play.RunUntil(() => Play.Shows("Lap 1/3"), 40));
		foreach (PlayerRacer h in humans.Length > 0 ? humans : new[] { Human(0) }) Finish(h);
		Assert.True(Play.RunUntil(() => Play.Shows("GrandPrix Positions/Backing"), 5));
		Play.Press("Key_Submit");
		Assert.True(Play.RunUntil(() => Play.Shows("Next Menu/"), 2));
	}

	[Fact]
	public void PlayersPickUnlockedPartsAndCancelStepsBack()
	{
		Play.Start(1);
		Menus.Local(0);
		Play.Press("C1_Submit");
		var cs = Play.Find<newCharacterSelect>("Menu");
		Driver.RunFrames(2);
		// A fresh save has only the first character and no hat unlocked.
		Assert.Equal(5, Driver.ScreenList().Count(d => d.Contains("Character Icons/question_mark")));
		Tap("C1_Horizontal");
		// C1 has moved onto a locked character, so when both submit the state stays at 0.
		All("Submit", "Key_", "C1_");
		Assert.Equal(0, cs.state);
		Tap("C1_Horizontal", -1);
		Play.Press("C1_Submit");
		// The state moves on to 1 only once every joined player has a valid pick, and the
		// question-mark count drops to four.
		Assert.Equal(1, cs.state);
		Assert.Equal(4, Driver.ScreenList().Count(d => d.Contains("Character Icons/question_mark")));
		// In state 1 a locked hat is refused in the same way.
		Tap("Key_Horizontal");
		All("Submit", "Key_", "C1_");
		Assert.Equal(1, cs.state);
		Tap("Key_Horizontal", -1);
		All("Submit", "Key_", "C1_");
		Assert.Equal(2, cs.state);

		// KartMaker's display karts, with the picked character aboard, stand on both players' platforms.
		for (int p = 0; p < 2; p++)
		{
			// A display kart stands one unit above each platform's Spawn with Pip(Clone) attached.
			Vector3 spot = GameObject.Find("Platform " + p).transform.FindChild("Spawn").position + Vector3.up;
			Assert.Contains(Object.FindObjectsOfType(typeof(QA)).Cast<QA>(), q => q.name == "Standard Kart(Clone)"
				&& Vector3.Distance(q.transform.position, spot) < 0.01f && q.objects[0].FindChild("Pip(Clone)") != null);
		}
		// Cancel takes back the kart, then goes to the hats, the characters, and out to the menu.
		Play.Press("Key_Submit");
		Play.Press("Key_Cancel");
		Play.Press("Key_Cancel");
		Assert.Equal(1, cs.state);
		Play.Press("Key_Cancel");
		Assert.Equal(0, cs.state);
		Assert.False(cs.hidden);
		Play.Press("Key_Cancel");
		Assert.True(cs.hidden);
		// Leaving character select clears every player's choices.
		Assert.Empty(Play.Find<CurrentGameData>("GameData").currentChoices);
	}

	[Fact]
	public void GrandPrixCupShowsItsRankAndCancelReturnsToCharacterSelect()
	{
		Play.Start(1, ("Acorn Cup[50cc]", "Gold"));
		Menus.Local(0);
		Menus.PickDefaults();
		// The saved Gold shows for the first cup, and the next cup, which has no saved rank, shows
		// No Rank.
		Assert.True(Play.Shows("\"Gold\""));
		Tap("Key_Horizontal");
		Assert.True(Play.Shows("\"No Rank\"") && !Play.Shows("\"Gold\""));
		Play.Press("Key_Cancel");
		var cs = Play.Find<newCharacterSelect>("Menu");
		Assert.False(cs.hidden);
		Assert.True(Play.Find<Level_Select>("Menu").hidden);
		// Picking again and confirming the cup loads its first track, Desert Dash.
		Play.Press("Key_Submit");
		Play.Press("Key_Submit");
		Driver.RunSeconds(0.5f);
		Play.Press("Key_Submit");
		Assert.True(Play.RunUntil(() => Application.loadedLevelName == "Desert Dash", 3));
	}

	[Fact]
	public void GrandPrixRacesTheCupAndSavesTheRankThatUnlocksInsane()
	{
		Play.Start(1, ("Acorn Cup[150cc]", "Silver"));
		Assert.False(Play.Find<CurrentGameData>("GameData").unlockedInsane);
		// Difficulty 2 is 150cc, with Silver saved on the first cup. The horizontal tap picks the
		// second cup, whose tracks Scenes.Tracks[1] lists in race order.
		Menus.Local(0, 2);
		Menus.PickDefaults();
		Tap("Key_Horizontal");
		Play.Press("Key_Submit");
		for (int race = 0; race < 4; race++)
		{
			FinishedRaceToNextMenu();
			Assert.Equal(Scenes.Tracks[1][race], Application.loadedLevelName);
			// Eleven AI racers fill the field, each with a Stupidity from 1 to 4.
			Assert.Equal(11, Rm.SPRacers.Count(r => !r.Human));
			Assert.All(Rm.SPRacers.Where(r => !r.Human), r => Assert.InRange(Get<Racer_AI>(r).Stupidity, 1, 4));
			Assert.Equal(race < 3, Play.Shows("Next Menu/Next Race_Sel"));
			Play.Press("Key_Submit");
			// First place scores 15 in each race, so after race n the human has 15 × n, and 60
			// after four.
			Assert.Equal(15 * (race + 1), Human(0).points);
		}
		Assert.True(Play.RunUntil(() => Application.loadedLevelName == "WinScreen", 3));
		Play.Press("Key_Submit");
		Driver.RunSeconds(0.5f);
		// Winning all four races gives Perfect, saved under the key of the cup and class.
		Assert.True(Play.Shows("GrandPrix Positions/1_Sel") && Play.Shows("\"60\"") && Play.Shows("\"Perfect\""));
		Assert.Equal("Perfect", PlayerPrefs.GetString("Star Cup[150cc]"));
		Play.Press("Key_Submit");
		Assert.True(Play.RunUntil(() => Application.loadedLevelName == "Main MenuV2", 3));
		Driver.RunFrames(2);
		// Acorn Cup has a saved Silver and Star Cup now has Perfect at 150cc, so Insane is
		// unlocked.
		Assert.True(Play.Find<CurrentGameData>("GameData").unlockedInsane);
	}

	[Fact]
	public void CustomRacePicksTheTrackAgainBeforeEachRace()
	{
		Play.Start(1);
		Menus.Local(1);
		Menus.PickDefaults();
		Tap("Key_Vertical");
		Tap("Key_Horizontal");
		Tap("Key_Horizontal");
		Play.Press("Key_Submit");
		FinishedRaceToNextMenu();
		// The taps choose Quarry Ring. After the race the level select appears again on GameData
		// for the next track.
		Assert.Equal("Quarry Ring", Application.loadedLevelName);
		Play.Press("Key_Submit");
		Assert.True(Play.RunUntil(() => Play.Find<Level_Select>("GameData") != null && Play.Shows("Logos/Meadow Loop"), 3));
		Tap("Key_Horizontal");
		Tap("Key_Vertical");
		Tap("Key_Horizontal");
		Play.Press("Key_Submit");
		Assert.True(Play.RunUntil(() => Application.loadedLevelName == "Frost Oval", 3));
		// Points from the first race carry over, and totalRaces counts the one race finished.
		Assert.Equal(15, Human(0).points);
		Assert.Equal(1, Sps.totalRaces);
	}

	[Fact]
	public void RaceFlowsFromCutsceneToNextRaceMenuOnASplitScreen()
	{
		ThreePlayers();
		Assert.True(Play.RunUntil(() => Play.Shows("Previews/Meadow Loop"), 10));
		// The preview pan is the one camera with an AudioSource, and it must move within a second.
		Transform pan = Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().Single(c => c.GetComponent(typeof(AudioSource)) != null).transform;
		Vector3 from = pan.position;
		Driver.RunSeconds(1);
		Assert.NotEqual(from, pan.position);
		foreach (string shown in new[] { "Level Selection/1]", "CountDown/3]", "CountDown/2]", "CountDown/1]", "CountDown/GO]" })
			Assert.True(Play.RunUntil(() => Play.Shows(shown), 15), shown);
		Assert.True(Play.RunUntil(() => Play.Shows("Lap 1/3"), 3));
		Driver.RunSeconds(1);
		Assert.Equal(3, Driver.ScreenList().Count(d => d.Contains("\"Lap 1/3\"")));
		// In viewport coordinates, with y pointing up, the three players take the top-left,
		// top-right and bottom-left quarters; the spectator camera fills the fourth.
		Rect[] quarters = { new Rect(0, 0.5f, 0.5f, 0.5f), new Rect(0.5f, 0.5f, 0.5f, 0.5f), new Rect(0, 0, 0.5f, 0.5f) };
		for (int id = 0; id < 3; id++)
		{
			Assert.Equal(quarters[id], Human(id).cameras.GetChild(1).camera.rect);
			// The live rank, kept by Race_Master's sort, shows on each player's HUD.
			Assert.Equal(System.Array.IndexOf(Rm.SPRacers, Human(id)), Get<Position_Finding>(Human(id)).position);
			Assert.True(Play.Shows("GrandPrix Positions/" + (Get<Position_Finding>(Human(id)).position + 1) + "]"));
		}
		Assert.Equal(new Rect(0.5f, 0, 0.5f, 0.5f), ((Component)Assert.Single(Object.FindObjectsOfType(typeof(SpectatorCam)))).camera.rect);
		// The race clock must advance during half a second of play.
		string clock = Rm.OverallTimer.ToString();
		Driver.RunSeconds(0.5f);
		Assert.NotEqual(clock, Rm.OverallTimer.ToString());

		// The first to finish hands the kart to the AI and turns the camera round, while the others race on.
		PlayerRacer first = Human(1);
		Finish(first);
		Driver.RunSeconds(3);
		Assert.False(Play.Shows("GrandPrix Positions/Backing"));
		// A finished human's kart gets Racer_AI, its HUD is hidden and its camera distance turns
		// negative, while the results wait for the other humans.
		Assert.True(Get<kartInfo>(first).hidden && Get<Racer_AI>(first) != null);
		Assert.True(((Kart_Camera)first.cameras.GetChild(1).GetComponent(typeof(Kart_Camera))).Distance < 0);
		FinishedRaceToNextMenu(Human(0), Human(2));
		// The first human to finish leads SPRacers.
		Assert.Same(first, Rm.SPRacers[0]);
		Assert.True(Play.Shows("Next Menu/Next Race_Sel") && Play.Shows("Next Menu/Replay") && Play.Shows("Next Menu/Quit"));
	}

	[Fact]
	public void FinishedRacersRankByTimeAheadOfTheRestAndTheRaceEndsWhenAllHumansFinish()
	{
		Play.Start(1);
		Menus.Local(0);
		Menus.PickDefaults();
		Play.Press("Key_Submit");
		Assert.True(Play.RunUntil(() => Play.Shows("Lap 1/3"), 40));
		Driver.RunSeconds(2);
		PlayerRacer[] order = Rm.SPRacers;
		// Unfinished racers are sorted by TotalDistance, largest first, with ties broken by
		// NextDistance, smallest first.
		for (int i = 1; i < order.Length; i++)
			Assert.True(order[i - 1].TotalDistance > order[i].TotalDistance
				|| order[i - 1].TotalDistance == order[i].TotalDistance && order[i - 1].NextDistance <= order[i].NextDistance);
		PlayerRacer ai = order.Last(r => !r.Human), human = Human(0);
		// A finished AI moves to first place even though it was last. The race goes on until the
		// human finishes; then the human is second by time and the racers behind have no time.
		Finish(ai);
		Driver.RunSeconds(1);
		Assert.Same(ai, Rm.SPRacers[0]);
		Assert.False(Play.Shows("GrandPrix Positions/Backing"));
		Finish(human);
		Assert.True(Play.RunUntil(() => Play.Shows("GrandPrix Positions/Backing"), 1));
		Assert.Same(human, Rm.SPRacers[1]);
		Assert.True(Play.Shows("GrandPrix Positions/2_Sel") && Play.Shows("\"" + human.timer + "\""));
		Assert.All(Rm.SPRacers.Skip(2), r => Assert.True(Rm.isEmpty(r.timer)));
	}

	[Fact]
	public void PointsGoFifteenDownByPlaceAndTheBestRankIsKept()
	{
		Play.Start(1);
		Menus.Local(0, 1);
		Menus.PickDefaults();
		Play.Press("Key_Submit");
		// Waits until all twelve racers have karts.
		Assert.True(Play.RunUntil(() => Rm != null && Rm.SPRacers[11].rep != null, 30));
		var gd = Play.Find<CurrentGameData>("GameData");
		// The fourth race ends with the human in that place on points.
		System.Func<int, int, string> lastRace = (place, points) =>
		{
			// Swaps the human into place and gives the others 30 − 3 × index points. StartNextRace
			// on the fourth race then adds 15 − index to each racer; for example, place 2 with 24
			// points ends on 37.
			PlayerRacer[] r = Rm.SPRacers;
			int h = System.Array.IndexOf(r, Human(0));
			(r[h], r[place]) = (r[place], r[h]);
			for (int i = 0; i < r.Length; i++) r[i].points = 30 - 3 * i;
			r[place].points = points;
			PlayerRacer[] before = (PlayerRacer[])r.Clone();
			Sps.totalRaces = 3;
			Rm.StartCoroutine(Rm.StartNextRace());
			for (int i = 0; i < r.Length; i++) Assert.Equal((i == place ? points : 30 - 3 * i) + 15 - i, before[i].points);
			gd.LoadEverything();
			return gd.Tournaments[0].LastRank[1];
		};
		// The final place sets the rank: fourth is No Rank, third Bronze, second Silver and first
		// Gold. Perfect needs 45 before the last race, 60 in total. A worse later result keeps the
		// best saved rank, and the first Gold sets NewCharacter?.
		Assert.Equal("No Rank", lastRace(3, 21));
		Assert.Equal("Bronze", lastRace(2, 24));
		Assert.Equal("Silver", lastRace(1, 27));
		Assert.Equal("Silver", lastRace(2, 24));
		Assert.Equal(0, PlayerPrefs.GetFloat("NewCharacter?"));
		Assert.Equal("Gold", lastRace(0, 40));
		Assert.Equal(1, PlayerPrefs.GetFloat("NewCharacter?"));
		Assert.Equal("Gold", lastRace(1, 27));
		Assert.Equal("Perfect", lastRace(0, 45));
		Assert.Equal("Perfect", lastRace(0, 40));
		// Only the 100cc slot, index 1, changed; the 50cc slot stays No Rank.
		Assert.Equal("No Rank", gd.Tournaments[0].LastRank[0]);
	}

	[Fact]
	public void InsaneIsOfferedOnlyOnceEveryCupHasA150ccRank()
	{
		// Star Cup has only 100cc and Insane ranks, so difficulty 3 is not offered and character
		// select stays hidden. With both cups ranked at 150cc, difficulty 3 opens it.
		Play.Start(1, ("Acorn Cup[150cc]", "Bronze"), ("Star Cup[100cc]", "Perfect"), ("Star Cup[Insane]", "Gold"));
		Menus.Local(0, 3);
		Assert.True(Play.Find<newCharacterSelect>("Menu").hidden);
		Play.Start(1, ("Acorn Cup[150cc]", "Bronze"), ("Star Cup[150cc]", "Bronze"));
		Menus.Local(0, 3);
		Assert.False(Play.Find<newCharacterSelect>("Menu").hidden);
		Assert.Equal(3, Sps.Difficulty);
	}

	[Fact]
	public void ThrottleHeldFromTwoBoostsAtGoAndThrottleAtThreeSpins()
	{
		ThreePlayers();
		Assert.True(Play.RunUntil(() => Play.Shows("CountDown/3]"), 30));
		// C1 holds throttle from 3, the keyboard from 2 and C2 from 1. After GO the keyboard
		// boosts above 25, C1 sits at 0, and C2 starts normally at a speed from 1 to 10.
		Driver.SetAxis("C1_Throttle", 1);
		Assert.True(Play.RunUntil(() => Play.Shows("CountDown/2]"), 2));
		Driver.SetAxis("Key_Throttle", 1);
		Assert.True(Play.RunUntil(() => Play.Shows("CountDown/1]"), 2));
		Driver.SetAxis("C2_Throttle", 1);
		Assert.True(Play.RunUntil(() => !Get<kartScript>(Human(0)).locked, 3));
		Driver.RunSeconds(0.5f);
		Assert.True(Get<kartScript>(Human(0)).ExpectedSpeed > 25);
		Assert.Equal(0, Get<kartScript>(Human(1)).ExpectedSpeed);
		Assert.InRange(Get<kartScript>(Human(2)).ExpectedSpeed, 1, 10);
	}
}
