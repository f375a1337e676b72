/*
 * Two end-to-end tests drive a time trial through the Play, Menus and Driver helpers, each
 * starting with Play.Start and Menus.TimeTrial to get the race manager. TimeTrialTests drives the
 * single racer to a finish and checks that the best time is written to PlayerPrefs and read back
 * by CurrentGameData.LoadEverything. PauseTests pauses the same race and walks its pause menu:
 * resume, restart, then quit to the main menu. Menu choices go through Pick, which turns key
 * presses into cursor steps.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TimeTrialTests
{
	[Fact]
	public void FinishedTimeIsSavedAsTheNewBestAndShownNextTime()
	{
		Play.Start();
		var rm = Menus.TimeTrial();
		Assert.Single(rm.SPRacers);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Crate"));
		// The lone racer's kartItem starts at 3; PauseTests relies on this same value to show that
		// Key_Item presses were ignored.
		Assert.Equal(3, ((kartItem)rm.SPRacers[0].rep.GetComponent(typeof(kartItem))).heldPowerUp);
		// Drive keeps steering the kart until the best-time banner appears, giving up after 120
		// seconds.
		Assert.True(Play.Drive(rm.SPRacers[0].rep, () => Play.Shows("New Best Time!!!"), 120));
		string saved = PlayerPrefs.GetString("Meadow Loop");
		Timer time = rm.OverallTimer;
		// The saved text joins the fields with colons and no padding, so 1 minute, 5 seconds and
		// 30 milliseconds must read 1:5:30.
		Assert.Equal(time.Minute + ":" + time.Second + ":" + time.milliSecond, saved);

		// The next start loads it back as it was.
		var gd = Play.Find<CurrentGameData>("GameData");
		gd.LoadEverything();
		// Timers are compared through ToString, and tournament 0's track 0 must be the track saved
		// under that key.
		Assert.Equal(time.ToString(), gd.Tournaments[0].Tracks[0].BestTrackTime.ToString());
	}
}

public class PauseTests
{
	/// <summary>
	/// Each step holds the vertical axis at -1 for 2 frames, then releases it for 2, so every step
	/// reaches the menu as a separate press. The last -1 is cleared before any frame runs. Pick(0)
	/// submits the entry already highlighted, and Pick(3) submits the entry three below it.
	/// </summary>
	static void Pick(int down)
	{
		Driver.SetAxis("Key_Vertical", -1);
		for (int i = 0; i < down; i++) { Driver.RunFrames(2); Driver.SetAxis("Key_Vertical", 0); Driver.RunFrames(2); Driver.SetAxis("Key_Vertical", -1); }
		Driver.SetAxis("Key_Vertical", 0);
		Play.Press("Key_Submit");
	}

	[Fact]
	public void PauseFreezesTheRaceResumeRestartAndQuitToTheMenuKeepingPlayers()
	{
		Play.Start();
		var rm = Menus.TimeTrial();
		Play.Press("Key_Pause");
		Assert.Equal(0, Time.timeScale);
		Assert.True(Play.Shows("Next Menu/Resume_Sel"));
		float clock = rm.OverallTimer.Second;
		Driver.RunSeconds(2);
		// With timeScale at 0, two real seconds leave the timer's seconds unchanged.
		Assert.Equal(clock, rm.OverallTimer.Second);
		// The kart reads no controls while paused.
		for (int i = 0; i < 3; i++) Play.Press("Key_Item");
		Driver.SetAxis("Key_Look Behind", 1);
		Driver.RunFrames(2);
		Assert.Equal(3, ((kartItem)rm.SPRacers[0].rep.GetComponent(typeof(kartItem))).heldPowerUp);
		Assert.True(rm.SPRacers[0].cameras.GetChild(1).camera.enabled);
		// Releasing Look Behind here keeps it from carrying over once the game resumes.
		Driver.SetAxis("Key_Look Behind", 0);
		Pick(0);
		Assert.Equal(1, Time.timeScale);

		Play.Press("Key_Pause");
		Pick(1);
		// Restart counts as a race on SinglePlayer_Script. The 30 second wait then covers the race
		// coming back to RaceGUI with time running again.
		Assert.True(Play.RunUntil(() => Play.Find<SinglePlayer_Script>("GameData").totalRaces == 1, 5));
		Assert.True(Play.RunUntil(() => rm.State == Testing.RaceGUI && Time.timeScale == 1, 30));

		Play.Press("Key_Pause");
		Pick(3);
		Assert.True(Play.RunUntil(() => Application.loadedLevelName == "Main MenuV2", 5));
		Driver.RunFrames(2);
		Assert.Null(GameObject.Find("OldGameData"));
		// Single throws unless exactly one controller remains, so quitting must keep the keyboard
		// player and drop none or add none.
		Assert.Equal("Key_", Play.Find<InputManager>("GameData").c.Single().inputName);
	}
}
