/*
 * Drives the game from the intro through the start screen, controller joining, main-menu states,
 * the update check, options and saved progress. The tests assert on the drawn screen list, menu
 * state, input values and saved preferences. Each test starts its own game through Play.Start,
 * optionally with a table of saved preferences, and reaches the start screen through Menus.Join.
 * It then moves time forward with Driver and presses axes through Play.Press and Menus.Down. Waits
 * of about 2.5 s after a submit or cancel let a menu change finish before the next assertion reads
 * the state.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class IntroTests
{
	[Fact]
	public void DisclaimerFadesWhileRacersDriveOffThenTheMenuLoads()
	{
		Play.Start(0);
		var racer = GameObject.Find("Intro Racer 0").transform;
		Vector3 start = racer.position;
		Driver.RunSeconds(0.4f);
		// At 0.4 s the disclaimer is drawn fully transparent, so the fade starts from alpha 0.
		Assert.Contains(Driver.ScreenList(), d => d.Contains("UI Textures/Disclaimer") && d.Contains("alpha=0.00"));
		Driver.RunSeconds(4);
		// Four seconds later the disclaimer is drawn either at alpha 0.9x or with no alpha tag at
		// all, and both count as faded in.
		Assert.Contains(Driver.ScreenList(), d => d.Contains("UI Textures/Disclaimer") && (d.Contains("alpha=0.9") || !d.Contains("alpha=")));
		// The first intro racer must have moved more than 5 units along x, so the racers drive off
		// while the disclaimer fades.
		Assert.True(racer.position.x > start.x + 5);
		// The menu scene must load within 5 s with no input at all.
		Assert.True(Play.RunUntil(() => Application.loadedLevelName == "Main MenuV2", 5));
		Driver.RunFrames(2);
		Assert.True(Play.Shows("Press start on any controller or keyboard"));
	}
}

public class ControllerTests
{
	[Fact]
	public void DevicesJoinWithSubmitUpToFourAndLeaveWithLeave()
	{
		Play.Start();
		Menus.Join();
		var im = Play.Find<InputManager>("GameData");
		// Menus.Join has just pressed Key_Submit, so the keyboard is the only controller in
		// InputManager.c.
		Assert.Equal(new[] { "Key_" }, im.c.Select(c => c.inputName));
		Assert.True(Play.Shows("Box (10,600 120x120) [UI Textures/Controls/Keyboard]") || Play.Shows("[UI Textures/Controls/Keyboard]"));
		// The keyboard and three pads already fill four places, so C4_ is turned away, and the
		// second C1_ submit adds no duplicate.
		foreach (string pad in new[] { "C1_", "C2_", "C3_", "C4_", "C1_" }) Play.Press(pad + "Submit");
		Assert.Equal(new[] { "Key_", "C1_", "C2_", "C3_" }, im.c.Select(c => c.inputName));
		Play.Press("C1_Leave");
		// Leaving removes only that controller, and the others keep their order.
		Assert.Equal(new[] { "Key_", "C2_", "C3_" }, im.c.Select(c => c.inputName));
		Driver.RunFrames(1);
		// One frame later a leave notice is drawn, and the box at x 130 now shows an Xbox pad
		// icon.
		Assert.True(Play.Shows("\"Player 4 has left!\""));
		Assert.Contains(Driver.ScreenList(), d => d.StartsWith("Box (130,") && d.Contains("Controls/Xbox"));
	}

	[Fact]
	public void SubmitCancelAndPauseFireOncePerPressAndNotWhilePaused()
	{
		// The controller is built directly with both locks cleared, so GetInput can be read
		// without any menu or scene.
		var pad = new InputController("C1_");
		pad.buttonLock = pad.pauseLock = false;
		Driver.Reset();
		Driver.SetAxis("C1_Submit", 1);
		// The first read of a held Submit gives 1 and the next read gives 0 while the axis is
		// still held, so one press fires once. Cancel was never pressed and reads 0.
		Assert.Equal(1, pad.GetInput("Submit"));
		Assert.Equal(0, pad.GetInput("Submit"));
		Assert.Equal(0, pad.GetInput("Cancel"));
		Driver.SetAxis("C1_Pause", 1);
		Assert.Equal(1, pad.GetInput("Pause"));
		// Once Pause has fired, GetRawInput for Pause also reads 0 while the axis is still held.
		Assert.Equal(0, pad.GetRawInput("Pause"));
		Driver.SetAxis("C1_Vertical", -1);
		Assert.Equal(-1, pad.GetInput("Vertical"));
		// With timeScale at 0, GetInput for Vertical returns 0, but GetRawInput still returns the
		// held -1.
		Time.timeScale = 0;
		Assert.Equal(0, pad.GetInput("Vertical"));
		Assert.Equal(-1, pad.GetRawInput("Vertical"));
	}
}

public class MainMenuTests
{
	static Main_Menu MenuScript() { return Play.Find<Main_Menu>("Menu"); }

	/// <summary>
	/// The 2.5 s default covers a full menu change; a shorter wait checks something mid-change.
	/// </summary>
	static void Submit(float wait = 2.5f) { Play.Press("Key_Submit"); Driver.RunSeconds(wait); }

	[Fact]
	public void StatesFollowSubmitAndCancelMultiplayerOnlyFlashesAndQuitEnds()
	{
		Play.Start();
		Menus.Join();
		Driver.RunSeconds(1);
		// The first submit goes from the start screen to the main menu, with the first entry
		// highlighted.
		Submit();
		Assert.Equal(Menu.MainMenu, MenuScript().State);
		Assert.True(Play.Shows("State 1/SinglePlayer_Sel"));
		Menus.Down();
		// Entry 1 is locked: submitting it keeps the main menu and flashes a visible [Locked]
		// label, which is gone two seconds later.
		Submit(0.3f);
		Assert.Equal(Menu.MainMenu, MenuScript().State);
		Assert.Contains(Driver.ScreenList(), d => d.Contains("\"[Locked]\"") && !d.Contains("alpha=0.00"));
		Driver.RunSeconds(2);
		Assert.DoesNotContain(Driver.ScreenList(), d => d.Contains("\"[Locked]\"") && !d.Contains("alpha=0.00"));
		Menus.Down(2);
		Submit();
		Assert.Equal(Menu.Credits, MenuScript().State);
		Play.Press("Key_Cancel");
		Driver.RunSeconds(2.5f);
		// Cancel puts the highlight back on entry 0, so two downs now reach Options. The entries
		// run 0 single player, 1 locked, 2 options, 3 credits, 4 quit.
		Menus.Down(2);
		Submit();
		Assert.Equal(Menu.Options, MenuScript().State);
		Play.Press("Key_Cancel");
		Driver.RunSeconds(2.5f);
		Submit();
		Assert.Equal(Menu.LocalMenu, MenuScript().State);
		Submit();
		// On a fresh save the difficulty list shows 150cc but not Insane.
		Assert.Equal(Menu.DifficultyMenu, MenuScript().State);
		Assert.True(Play.Shows("State 3/150cc"));
		Assert.False(Play.Shows("State 3/Insane"));
		// With Insane hidden, the fourth difficulty entry leads back to LocalMenu.
		Menus.Down(3);
		Submit();
		Assert.Equal(Menu.LocalMenu, MenuScript().State);
		Play.Press("Key_Cancel");
		Driver.RunSeconds(2.5f);
		// Quit is entry 4, and Driver.Quit is checked right after the press with no wait.
		Menus.Down(4);
		Play.Press("Key_Submit");
		Assert.True(Driver.Quit);
	}

	[Fact]
	public void SelectionWrapsAtBothEnds()
	{
		Play.Start();
		Menus.Join();
		Driver.RunSeconds(1);
		Submit();
		// A positive Vertical moves up, so from entry 0 it wraps to the last entry, 4, and one
		// down wraps back to 0.
		Play.Press("Key_Vertical");
		Assert.Equal(4, MenuScript().currentSelection);
		Menus.Down();
		Assert.Equal(0, MenuScript().currentSelection);
	}
}

public class VersionCheckTests
{
	/// <summary>
	/// Starts a fresh game with a version file in a new temporary folder, or with no file when
	/// serverText is null. Returns the last label drawn at (160,600), the version line of the start
	/// screen.
	/// </summary>
	static string Check(string serverText)
	{
		string folder = Path.Combine(Path.GetTempPath(), "kart-update-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		if (serverText != null) File.WriteAllText(Path.Combine(folder, "version.txt"), serverText);
		// WWW_MAP pairs the update address with the temporary folder. The asserts below show that
		// the label then follows the text written there.
		Environment.SetEnvironmentVariable("WWW_MAP", "https://updates.example/=file://" + folder + "/");
		try
		{
			Play.Start();
			Menus.Join();
			// The request runs in real time, which the simulated frames outpace.
			var clock = System.Diagnostics.Stopwatch.StartNew();
			// A frame is run for every 5 ms of wall time until the checking label is gone or 10 s
			// have passed.
			while (Play.Shows("[Checking]") && clock.Elapsed.TotalSeconds < 10) { System.Threading.Thread.Sleep(5); Driver.RunFrames(1); }
			return Driver.ScreenList().Last(d => d.StartsWith("Label (160,600"));
		}
		finally { Environment.SetEnvironmentVariable("WWW_MAP", null); }
	}

	[Fact]
	public void StartScreenShowsTheVersionOrAnUpdateOrNoConnection()
	{
		// The installed version reads 1.0 in every case. The same text shows it plainly, a newer
		// text adds an update notice, and no file adds the no-connection notice.
		Assert.Contains("\"1.0\"", Check("1.0"));
		Assert.Contains("\"1.0 [UPDATE AVAILABLE]\"", Check("1.1"));
		Assert.Contains("\"1.0 [NO Internet Connection]\"", Check(null));
	}
}

public class OptionsTests
{
	[Fact]
	public void ChangesApplyOnlyOnSaveAndResetClearsProgressWithAPopup()
	{
		// The saved rank, lap time, unlocked Nova and lapis count give the reset something to
		// clear.
		Play.Start(1, ("Acorn Cup[50cc]", "Gold"), ("Meadow Loop", "0:50:100"), ("Nova", "1"), ("overallLapisCount", "70"));
		Menus.Join();
		Driver.RunSeconds(1);
		Play.Press("Key_Submit");
		Driver.RunSeconds(2.5f);
		Menus.Down(2);
		Play.Press("Key_Submit");
		Driver.RunSeconds(2.5f);
		var menu = Play.Find<Main_Menu>("Menu");
		Assert.Equal(Menu.Options, menu.State);
		// Going down the rows: a horizontal change, a toggle on submit, another horizontal change,
		// then the typed name. None of these changes the screen or the quality until Save, two
		// rows below the name.
		Play.Press("Key_Horizontal");
		Menus.Down();
		Play.Press("Key_Submit");
		Menus.Down();
		Play.Press("Key_Horizontal");
		Menus.Down();
		Driver.Type("Zed");
		Driver.RunFrames(2);
		Assert.Equal(1280, Screen.width);
		Assert.False(Screen.fullScreen);
		Assert.Equal(3, QualitySettings.GetQualityLevel());
		Menus.Down(2);
		Play.Press("Key_Submit");
		Assert.Equal(1920, Screen.width);
		Assert.True(Screen.fullScreen);
		Assert.Equal(4, QualitySettings.GetQualityLevel());
		// Typed text is added to the existing name, Player, so the saved name is PlayerZed.
		Assert.Equal("PlayerZed", PlayerPrefs.GetString("playerName"));
		Assert.True(Play.Shows("Your changes have been saved!"));
		// The saved popup holds timeScale at 0 until a submit closes it.
		Assert.Equal(0, Time.timeScale);
		Play.Press("Key_Submit");
		Assert.Equal(1, Time.timeScale);

		// One step up from Save reaches the reset entry.
		Driver.SetAxis("Key_Vertical", 1);
		Driver.RunFrames(3);
		Driver.SetAxis("Key_Vertical", 0);
		Driver.RunFrames(3);
		Play.Press("Key_Submit");
		Assert.True(Play.Shows("has been reset."));
		var gd = Play.Find<CurrentGameData>("GameData");
		// Reset returns cup ranks to No Rank and lap times to 0:0:0, locks Nova again and restores
		// the default name.
		Assert.Equal("No Rank", gd.Tournaments[0].LastRank[0]);
		Assert.Equal("0:0:0", PlayerPrefs.GetString("Meadow Loop"));
		Assert.False(gd.Characters.Single(c => c.Name == "Nova").Unlocked);
		Assert.Equal("Player", PlayerPrefs.GetString("playerName"));
	}
}

public class ProgressTests
{
	[Fact]
	public void SavedProgressLoadsAndACupWinAnd50LapisUnlockWithPopupsThatPauseUntilSubmit()
	{
		// The lapis count of 60 and the NewCharacter? flag are what the later popups respond to.
		// The Gold and Cap entries check that a save loads.
		Play.Start(1, ("NewCharacter?", "1"), ("overallLapisCount", "60"), ("Acorn Cup[100cc]", "Gold"), ("Cap", "1"));
		Menus.Join();
		var gd = Play.Find<CurrentGameData>("GameData");
		Assert.Equal("Gold", gd.Tournaments[0].LastRank[1]);
		Assert.Equal(60, gd.overallLapisCount);
		Assert.True(gd.Hats.Single(h => h.Name == "Cap").Unlocked);
		var locked = gd.Characters.Where(c => !c.Unlocked).Select(c => c.Name).ToList();
		var lockedHats = gd.Hats.Where(h => !h.Unlocked).Select(h => h.Name).ToList();

		// Four submits, with menu waits between them, walk on from the start screen. The unlock
		// popups appear within five seconds of the last one.
		Driver.RunSeconds(1);
		Play.Press("Key_Submit");
		Driver.RunSeconds(2.5f);
		Play.Press("Key_Submit");
		Driver.RunSeconds(2.5f);
		Play.Press("Key_Submit");
		Driver.RunSeconds(2.5f);
		Play.Press("Key_Submit");
		Assert.True(Play.RunUntil(() => Play.Shows("You have unlocked a new Character!"), 5));
		// While the character popup is shown, timeScale is 0. The hat popup follows on submit, and
		// only closing it brings timeScale back to 1.
		Assert.Equal(0, Time.timeScale);
		Play.Press("Key_Submit");
		Assert.True(Play.Shows("You have unlocked a new Hat!"));
		Play.Press("Key_Submit");
		Assert.Equal(1, Time.timeScale);
		Driver.RunFrames(2);

		// Exactly one character and one hat that were locked are saved as 1. lastoverallLapisCount
		// becomes 50, not the saved 60, and the new-character flag is cleared.
		Assert.Single(locked, n => PlayerPrefs.GetInt(n) == 1);
		Assert.Single(gd.Characters, c => locked.Contains(c.Name) && c.Unlocked);
		Assert.Single(lockedHats, n => PlayerPrefs.GetInt(n) == 1);
		Assert.Equal(50, PlayerPrefs.GetInt("lastoverallLapisCount"));
		Assert.Equal(0f, PlayerPrefs.GetFloat("NewCharacter?"));
	}
}
