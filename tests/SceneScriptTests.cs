/*
 * Checks scene scripts and tool scenes by loading each scene by name and then asserting on
 * objects, the log and the drawn-screen list. Open loads a scene after Play.Start(0) with nobody
 * joined. Race starts from the menu with Play.Start(1), joins one player per controller prefix,
 * then loads the scene and returns its Race_Test on GameData. Get and Count are short forms for
 * finding a component and counting screen entries by prefix.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The scene scripts and test tools, in the game's scenes and in the tool scenes of player/.
public class SceneScriptTests
{
	static void Open(string scene)
	{
		Play.Start(0);
		Application.LoadLevel(scene);
		// LoadLevel takes effect on a later frame, so these frames let the new scene load before
		// the test looks at it.
		Driver.RunFrames(2);
	}

	// A test race on the GameData of the main menu, with these controllers joined there.
	static Race_Test Race(string scene, params string[] controllers)
	{
		Play.Start(1);
		Driver.RunSeconds(1.2f);
		// A prefix plus "Submit" names the join input, so "C1_" presses "C1_Submit".
		foreach (string c in controllers) Play.Press(c + "Submit");
		Application.LoadLevel(scene);
		Driver.RunFrames(5);
		return Get<Race_Test>("GameData");
	}

	static T Get<T>(string name) where T : Component { return Play.Find<T>(name); }
	/// <summary>
	/// Count works by prefix, so Count("Sphere") also counts every "Sphere ... r0.2" entry.
	/// </summary>
	static int Count(string draw) { return Driver.ScreenList().Count(d => d.StartsWith(draw)); }

	[Fact]
	public void EffectsToolSceneBillboardFisheyeParticlesAndClucky()
	{
		Open("Effects Test");
		Driver.SetAxis("Horizontal", 1);
		Driver.RunSeconds(1);
		Assert.Same(IndieEffects.renderTexture, Get<Renderer>("Billboard").material.mainTexture);
		Assert.True(Play.Shows("FullScreenQuad"));
		ParticleEmitter dust = Get<ParticleEmitter>("Dust");
		Assert.Equal(new[] { 2f, 4f, 2f }, new[] { dust.minSize, dust.maxSize, Get<ParticleAnimator>("Dust").force.y });
		dust.transform.localScale = new Vector3(3, 3, 3);
		Driver.RunFrames(1);
		// The particle sizes start at 2 and 4, and after the object is scaled by 3 the minimum
		// size reads 3.
		Assert.Equal(3f, dust.minSize, 4);
		// The sparks do not loop: they stop once their duration has run, and their object goes.
		Assert.Null(GameObject.Find("Sparks"));
		Vector3 rider = GameObject.Find("Clucky Rider").transform.position;
		// Clucky must sit within 0.2 of the rider's position plus (1.5, 0.5, 0).
		Assert.True((GameObject.Find("Clucky").transform.position - rider - new Vector3(1.5f, 0.5f, 0)).magnitude < 0.2f);
		// Clucky's egg flies off the way the launcher faces, and is gone after its 15 s.
		Transform egg = ((Egg)Object.FindObjectsOfType(typeof(Egg)).Single()).transform;
		// The egg must have left its parent and passed x = 27, which is 18 + 9.
		Assert.True(egg.parent == null && egg.position.x > 18 + 9);
		// A destroyed Unity object compares equal to null, so this waits up to 15 seconds for the
		// egg to be removed.
		Assert.True(Play.RunUntil(() => egg == null, 15));
	}

	[Fact]
	public void TrackEffectsKartAnimatorAndBlinkInTheGamesScenes()
	{
		Race("Race Test", "Key_");
		Driver.SetAxis("Key_Drift", 1);
		Driver.SetAxis("Key_Horizontal", -1);
		Driver.RunSeconds(1);
		// The waterfall steps through 24 frames at ten per second. At time 1.05, (int)10.5 gives
		// 10, so the offset is 10/24, about 0.4167. At 2.45 it wraps to 0.
		Assert.Equal((int)(Time.time * 10) % 24 / 24f, Get<Renderer>("Waterfall").material.GetTextureOffset("_MainTex").x, 4);
		// The boost pad scrolls at minus half the time. At time 1.0 its offset must lie between
		// -0.5 and -0.48.
		Assert.InRange(Get<Renderer>("Boost Pad").material.GetTextureOffset("_MainTex").y + Time.time / 2, 0, 0.02f);
		Assert.InRange(Get<Renderer>("Lapis").material.color.a, 0.5f, 0.6f);
		Assert.InRange(Get<Transform>("Item Box").eulerAngles.y, 20, 30);
		Assert.True(Quaternion.Angle(Get<Transform>("Stage Light").rotation, Quaternion.identity) > 5);
		Animator ani = ((kartAnimation)((kartInput)Object.FindObjectsOfType(typeof(kartInput))[0]).GetComponent(typeof(kartAnimation))).ani;
		// The animator mirrors the held drift and full left steer, with no item in use.
		Assert.True(ani.GetBool("Drift") && ani.GetFloat("Steer") == -1 && !ani.GetBool("Item"));
		// Each kart's figure has its own parameters, also among figures of one character.
		Assert.Contains(Object.FindObjectsOfType(typeof(kartAnimation)).Select(k => ((kartAnimation)k).ani).Where(a => a != ani && a.name == ani.name),
			a => !a.GetBool("Drift") || a.GetFloat("Steer") != -1);
		// A kart whose figure has no animator still drives on.
		((kartAnimation)Object.FindObjectsOfType(typeof(kartAnimation))[1]).ani = null;
		Driver.RunFrames(2);
		// With one animator set to null, two more frames must log no exception.
		Assert.DoesNotContain(Driver.Log(), l => l.Contains("Exception"));
		// A standing figure, as the character select and the win screen place it, blinks now and then.
		Transform figure = (Transform)Object.Instantiate(Get<CurrentGameData>("GameData").Characters[0].CharacterModel_Standing);
		// The cast means CharacterModel_Standing must be a Transform. Blink only needs to turn on
		// once within 15 seconds.
		Assert.True(Play.RunUntil(() => ((Animator)figure.GetComponent(typeof(Animator))).GetBool("Blink"), 15));
	}

	[Fact]
	public void CamerasPanAndNameThemselvesAndTheSpectatorCycles()
	{
		Open("Camera Test");
		Driver.RunSeconds(1);
		Assert.InRange(GameObject.Find("Test Camera").transform.position.x, 9, 11);
		// A second test camera loses its Camera_Test script and logs the one-per-scene message.
		Assert.Null(Get<Camera_Test>("Second Camera"));
		Assert.Contains("You may only have one Test Camera per scene.", Driver.Log());
		Assert.NotNull(Get<DynamiCamera>("DynamiCamera"));
		Driver.SetAxis("Look Behind", 1);
		Driver.RunFrames(2);
		Assert.True(GameObject.Find("Rig Back").camera.enabled && !GameObject.Find("Rig Front").camera.enabled);
		Driver.SetAxis("Look Behind", 0);
		Driver.RunFrames(2);
		// Releasing Look Behind switches the rig back to its front camera.
		Assert.True(!GameObject.Find("Rig Back").camera.enabled && GameObject.Find("Rig Front").camera.enabled);

		Race("Race Test", "Key_", "C1_", "C2_");
		Kart_Camera spectator = Get<Kart_Camera>("SpectatorCam");
		Assert.True(spectator.enabled && spectator.camera.enabled);
		Assert.Equal("Spectator View 3", spectator.Target.name);
		// With three players joined, the spectator starts on view 3 and must reach view 9 within
		// 25 seconds.
		Assert.True(Play.RunUntil(() => spectator.Target.name == "Spectator View 9", 25));
	}

	[Fact]
	public void TouchAreasAndTiltDriveTheKart()
	{
		Open("Touch Test");
		kartScript kart = Get<kartScript>("Touch Kart");
		Driver.SetTouches(new Vector2(1198, 638));
		Driver.SetTilt(new Vector3(0.5f, 0, 0));
		Driver.RunSeconds(1);
		Assert.True(Play.Shows("\"GO!\"") && Play.Shows("\"Stop!\"") && Play.Shows("\"DRIFT!\""));
		// One touch at (1198, 638) with tilt 0.5 gives full throttle, steer 1.5 and no drift.
		Assert.True(kart.throttle == 1 && kart.steer == 1.5f && !kart.drift);
		Assert.True(kart.transform.position.magnitude > 1 && kart.transform.eulerAngles.y > 1);
		Driver.SetTouches(new Vector2(1044, 638), new Vector2(82, 638));
		Driver.SetTilt(new Vector3(-2, 0, 0));
		Driver.RunFrames(1);
		// Two touches give reverse and drift, and tilt -2 gives steer -3.
		Assert.True(kart.throttle == -1 && kart.steer == -3 && kart.drift);
		Driver.SetTouches();
		Driver.RunFrames(1);
		// With every touch lifted, throttle drops to 0 and drift ends. Steer is left to the tilt.
		Assert.True(kart.throttle == 0 && !kart.drift);
	}

	[Fact]
	public void RaceTestRunsACustomRaceAndATimeTrial()
	{
		Race_Test race = Race("Race Test", "Key_");
		Assert.Equal(12, GameObject.FindGameObjectsWithTag("Kart").Length);
		// Twelve karts, eleven of them AI, leaves one player kart.
		Assert.Equal(11, Object.FindObjectsOfType(typeof(Racer_AI)).Length);
		Assert.True(Play.RunUntil(() => race.State == Testing.RaceGUI, 20));
		Driver.RunSeconds(1);
		// Every place from 0 to 11 must be held exactly once.
		Assert.Equal(Enumerable.Range(0, 12), Object.FindObjectsOfType(typeof(Position_Finding)).Select(p => ((Position_Finding)p).position).OrderBy(p => p));

		race = Race("Time Trial Test", "Key_");
		Assert.Single(GameObject.FindGameObjectsWithTag("Kart"));
		Assert.Empty(GameObject.FindGameObjectsWithTag("Crate"));
		Assert.True(Play.RunUntil(() => race.State == Testing.RaceGUI, 20));
		Driver.RunSeconds(1.5f);
		Assert.Equal(3, ((kartItem)race.SPRacers[0].rep.GetComponent(typeof(kartItem))).heldPowerUp);
		// The timer's own ToString text must appear on screen in quotes.
		Assert.True(Play.Shows("\"" + race.OverallTimer + "\"") && race.OverallTimer.Second >= 1);

		// Pause and Resume with Submit; the finish's scoreboard moves on to the next-race menu with Submit.
		Play.Press("Key_Pause");
		Assert.Equal(0, Time.timeScale);
		Play.Press("Key_Submit");
		// Submit on the freshly opened pause menu resumes the race and removes the menu.
		Assert.True(Time.timeScale == 1 && !Play.Shows("Next Menu/Resume"));
		Assert.True(Play.Drive(race.SPRacers[0].rep, () => race.State == Testing.ScoreBoard, 90));
		Play.Press("Key_Submit");
		// From the scoreboard, Submit opens the next-race menu with Restart highlighted.
		Assert.True(Play.Shows("Next Menu/Restart_Sel"));
	}

	[Fact]
	public void ToolScenesMechBaseUILayoutsTrackLinesMarkersAndNewCharacter()
	{
		Open("Mech Base Test");
		MechBase_MechScript mech = Get<MechBase_MechScript>("Mech");
		Driver.Click(60, 45);
		Driver.RunFrames(1);
		Assert.Equal(0.1f, mech.Speed);
		Driver.Click(60, 85);
		Assert.True(Play.RunUntil(() => Driver.Log().Contains("hit"), 6));
		// The second click ends once "hit" is logged, leaving speed 0.5 and the mech near z = 2.
		Assert.Equal(0.5f, mech.Speed);
		Assert.InRange(mech.transform.position.z, 1.9f, 2.1f);

		Open("UI Test");
		Assert.Equal(new[] { "(126,180 504x90) [UI Textures/MechBase/team_sipsco_box]", "(642,180 504x90) [UI Textures/MechBase/team_honeydewinc_box]",
			"(126,249 504x72) [UI Textures/MechBase/player_box]", "(126,295 504x72) [UI Textures/MechBase/player_box]", "(126,360 504x72) [UI Textures/MechBase/player_box]",
			"(642,249 504x72) [UI Textures/MechBase/player_box]", "(189,5 854x50) \"\"" }, Driver.ScreenList().Select(d => d.Substring(d.IndexOf('('))));

		Open("Track Tools Test");
		PositionPoint[] points = Get<TrackData>("Track Manager").PositionPoints;
		Assert.Equal(27, Count("Line "));
		Assert.Contains("Line " + points[0].rep.position + " " + points[1].rep.position, Driver.ScreenList());
		// Of the spheres, exactly one is a 0.2-radius sphere at point 0, and eleven are others.
		Assert.Equal(new[] { 11, 1 }, new[] { Count("Sphere") - Count("Sphere " + points[0].rep.position + " r0.2"), Count("Sphere " + points[0].rep.position + " r0.2") });

		// The fanfare pauses the game while its icon grows and shrinks, and until Submit.
		Play.Start(1);
		Driver.RunSeconds(1.2f);
		Play.Press("Key_Submit");
		Application.LoadLevel("New Character Fanfare");
		Driver.RunFrames(2);
		NewCharacter fanfare = Get<NewCharacter>("New Character");
		// The icon grows past 0.3 and finishes while timeScale stays 0.
		Assert.True(Play.RunUntil(() => fanfare.newiconPercent > 0.3f, 2) && Time.timeScale == 0);
		Assert.True(Play.RunUntil(() => fanfare.Done, 1) && Time.timeScale == 0);
		Driver.RunSeconds(1);
		Play.Press("Key_Submit");
		// Submit after the animation restores timeScale and removes the fanfare object.
		Assert.True(Time.timeScale == 1 && Get<NewCharacter>("New Character") == null);

		Open("New Character Test");
		Assert.True(Get<AudioSource>("New Character").isPlaying);
		Assert.True(Play.RunUntil(() => Get<NewCharacter_Test>("New Character").newiconPercent > 0.3f, 3));
		Driver.RunSeconds(1);
		// The icon settles at a 317 by 317 rectangle at (482, 202).
		Assert.True(Play.Shows("Texture (482,202 317x317) [UI Textures/New Character/Icon]"));
	}
}
