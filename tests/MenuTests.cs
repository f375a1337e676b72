using System.Linq;
using UnityEngine;
using Xunit;

public class IntroTests
{
	[Fact]
	public void DisclaimerFadesWhileRacersDriveOffThenTheMenuLoads()
	{
		Play.Start();
		var racer = GameObject.Find("Intro Racer 0").transform;
		Vector3 start = racer.position;
		Driver.RunSeconds(0.4f);
		Assert.Contains(Driver.ScreenList(), d => d.Contains("UI Textures/Disclaimer") && d.Contains("alpha=0.00"));
		Driver.RunSeconds(4);
		Assert.Contains(Driver.ScreenList(), d => d.Contains("UI Textures/Disclaimer") && !d.Contains("alpha=0.0"));
		Assert.True(racer.position.x > start.x + 5);
		Assert.True(Play.RunUntil(() => Application.loadedLevelName == "Main MenuV2", 5));
		Driver.RunFrames(2);
		Assert.True(Play.Shows("Press start on any controller or keyboard"));
	}
}
