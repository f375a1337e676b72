using System.Linq;
using UnityEngine;
using Xunit;

public class TimeTrialTests
{
	[Fact]
	public void FinishedTimeIsSavedAsTheNewBestAndShownNextTime()
	{
		Play.Start();
		Menus.Local(2);
		Menus.PickDefaults();
		Play.Press("Key_Vertical");
		Play.Press("Key_Submit");
		Assert.True(Play.RunUntil(() => Play.Shows("Lap 1/3"), 30));
		var rm = Play.Find<Race_Master>("GameData");
		Assert.Single(rm.SPRacers);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Crate"));
		Assert.Equal(3, ((kartItem)rm.SPRacers[0].rep.GetComponent(typeof(kartItem))).heldPowerUp);
		Driver.SetAxis("Key_Throttle", 1);
		Driver.SetAxis("Key_Horizontal", -0.22f);
		Assert.True(Play.RunUntil(() => Play.Shows("New Best Time!!!"), 120));
		string saved = PlayerPrefs.GetString("Meadow Loop");
		Timer time = rm.OverallTimer;
		Assert.Equal(time.Minute + ":" + time.Second + ":" + time.milliSecond, saved);

		// The next start loads it back as it was.
		var gd = Play.Find<CurrentGameData>("GameData");
		gd.LoadEverything();
		Assert.Equal(time.ToString(), gd.Tournaments[0].Tracks[0].BestTrackTime.ToString());
	}
}
