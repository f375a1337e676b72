using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Driving, race progress, items, AI racers, hazards and the lobby (J13 to J17, J19) in races
// started from the menus.
public class KartTests
{
	static T Get<T>(Component c) where T : Component { return (T)c.GetComponent(typeof(T)); }
	static Vector3 LocalVelocity(Transform kart) { return kart.InverseTransformDirection(kart.rigidbody.velocity); }
	// Heading in degrees, clockwise seen from above, and the signed turn between two headings.
	static float Yaw(Transform t) { return (float)(Math.Atan2(t.forward.x, t.forward.z) * 180 / Math.PI); }
	static float Turned(float from, float to) { return ((to - from) % 360 + 540) % 360 - 180; }
	static int Ms(Timer t) { return (t.Minute * 60 + t.Second) * 1000 + t.milliSecond; }
	static Transform Human(Race_Master rm) { return rm.SPRacers.First(r => r.Human).rep; }
	static Vector3 Point(int i) { return Play.Find<TrackData>("Track Manager").PositionPoints[i].rep.position; }

	// 0 Grand Prix, 2 time trial; returns at GO.
	static Race_Master Race(int mode, int difficulty = 0, Action<Race_Master> beforeGo = null)
	{
		Play.Start();
		Menus.Local(mode, difficulty);
		Menus.PickDefaults();
		Play.Press("Key_Vertical");
		Play.Press("Key_Submit");
		Race_Master rm = null;
		Assert.True(Play.RunUntil(() => (rm = Play.Find<Race_Master>("GameData")) != null && rm.State == Testing.Countdown, 60));
		if (beforeGo != null) beforeGo(rm);
		Assert.True(Play.RunUntil(() => rm.State == Testing.RaceGUI, 10));
		return rm;
	}

	// Puts a kart somewhere facing a way, as a fall, a shove or a shortcut would.
	static void Place(Transform kart, Vector3 position, Vector3 forward)
	{
		kart.position = position;
		kart.rotation = Quaternion.LookRotation(forward);
	}

	// True once the kart spins out: stopped and turned well away from its heading.
	static bool SpinsOut(Transform kart, float seconds)
	{
		float yaw = Yaw(kart);
		return Play.RunUntil(() => Get<kartScript>(kart).ExpectedSpeed == 0 && Math.Abs(Turned(yaw, Yaw(kart))) > 90, seconds);
	}

	[Fact]
	public void J13_ThrottleSteerDriftReverseBoostLookBehindAndChaseCameras()
	{
		Race_Master rm = Race(2);
		Transform kart = rm.SPRacers[0].rep;
		var ks = Get<kartScript>(kart);
		var input = Get<kartInput>(kart);
		Driver.SetAxis("Key_Throttle", 1);
		Driver.RunSeconds(2.5f);
		Assert.InRange(LocalVelocity(kart).z, 19.5f, 20.5f);

		Transform front = input.frontCamera.transform, back = input.backCamera.transform;
		Assert.True(input.frontCamera.enabled && !input.backCamera.enabled);
		Assert.True(Vector3.Dot(front.position - kart.position, kart.forward) < -1 && Vector3.Dot(front.forward, kart.forward) > 0.8f);
		Driver.SetAxis("Key_Look Behind", 1);
		Driver.RunFrames(2);
		Assert.True(input.backCamera.enabled && !input.frontCamera.enabled);
		Assert.True(Vector3.Dot(back.position - kart.position, kart.forward) > 0 && Vector3.Dot(back.forward, kart.forward) < -0.8f);
		Driver.SetAxis("Key_Look Behind", 0);
		Driver.RunFrames(2);
		Assert.True(input.frontCamera.enabled && !input.backCamera.enabled);

		// Left steer turns left; drifting turns sharper and slides sideways.
		float yaw = Yaw(kart);
		Driver.SetAxis("Key_Horizontal", -1);
		Driver.RunSeconds(0.5f);
		float turned = Turned(Yaw(kart), yaw);
		Assert.InRange(turned, 30, 60);
		yaw = Yaw(kart);
		Driver.SetAxis("Key_Drift", 1);
		Driver.RunSeconds(0.5f);
		Assert.True(Turned(Yaw(kart), yaw) > turned * 1.3f);
		Assert.True(Math.Abs(LocalVelocity(kart).x) > 3);
		Driver.SetAxis("Key_Drift", 0);
		Driver.SetAxis("Key_Horizontal", 0);

		// Brake into reverse, forward again, then boost with the time trial's item.
		Driver.SetAxis("Key_Throttle", -1);
		Driver.RunSeconds(4.5f);
		Assert.InRange(LocalVelocity(kart).z, -20.5f, -19.5f);
		Driver.SetAxis("Key_Throttle", 1);
		Driver.RunSeconds(4.5f);
		Play.Press("Key_Item");
		Assert.InRange(LocalVelocity(kart).z, 29.5f, 30.5f);
		Driver.RunSeconds(3.5f);
		Assert.InRange(ks.ExpectedSpeed, 19.5f, 20.5f);
	}

	[Fact]
	public void J14_PointsPassedCountLapsRankRacersAndFinishAtTheLapCount()
	{
		Race_Master rm = Race(0);
		var td = Play.Find<TrackData>("Track Manager");
		int n = td.PositionPoints.Length;
		PlayerRacer me = rm.SPRacers.First(r => r.Human);
		var pf = Get<Position_Finding>(me.rep);
		var totals = rm.SPRacers.ToDictionary(r => r, r => 0);
		var finishedAt = new Dictionary<PlayerRacer, float>();
		bool hudShown = false;
		Driver.SetAxis("Key_Throttle", 1);
		Driver.SetAxis("Key_Horizontal", -0.22f);
		Assert.True(Play.RunUntil(() =>
		{
			for (int i = 0; i < rm.SPRacers.Length; i++)
			{
				PlayerRacer r = rm.SPRacers[i];
				var p = Get<Position_Finding>(r.rep);
				Assert.Equal(p.Lap * n + p.currentPos, p.currentTotal);
				Assert.InRange(p.currentTotal - totals[r], 0, 1);
				totals[r] = p.currentTotal;
				Assert.Equal(i, p.position);
				Assert.True(r.TotalDistance >= p.currentTotal - 1 && r.TotalDistance <= p.currentTotal, "DIAG " + r.Human + " " + r.TotalDistance + " " + p.currentTotal + " t=" + Time.time + " pos=" + r.rep.position + " lap " + p.Lap + " cp " + p.currentPos + " timer " + r.timer + " state " + rm.State);
				if (Ms(r.timer) > 0 && !finishedAt.ContainsKey(r)) finishedAt[r] = Time.time;
				if (i == 0) continue;
				// Finished racers lead by time; the rest by points passed, then nearness to the next.
				PlayerRacer a = rm.SPRacers[i - 1];
				if (Ms(a.timer) > 0 && Ms(r.timer) > 0) Assert.True(Ms(a.timer) <= Ms(r.timer));
				else if (Ms(r.timer) > 0) Assert.True(Time.time - finishedAt[r] < 0.25f);
				else if (Ms(a.timer) == 0) Assert.True(a.TotalDistance > r.TotalDistance || a.TotalDistance == r.TotalDistance && a.NextDistance <= r.NextDistance);
			}
			hudShown |= pf.Lap == 1 && Play.Shows("\"Lap 2/3\"") && Play.Shows("GrandPrix Positions/" + (pf.position + 1) + "]");
			return Ms(me.timer) > 0;
		}, 120));
		Assert.True(hudShown);
		Assert.Equal(td.Laps, pf.Lap);
		Assert.Equal(Testing.ScoreBoard, rm.State);
		Assert.All(finishedAt.Keys, r => Assert.Equal(td.Laps, Get<Position_Finding>(r.rep).Lap));
	}

	[Fact]
	public void PointsCountOnceEachGoingForward()
	{
		Race_Master rm = Race(2);
		Transform kart = rm.SPRacers[0].rep;
		var pf = Get<Position_Finding>(kart);
		Driver.SetAxis("Key_Throttle", 1);
		Driver.SetAxis("Key_Horizontal", -0.22f);
		Assert.True(Play.RunUntil(() => pf.currentTotal == 2, 10));
		// Back over points 2 and 1, then forward over them again.
		Driver.SetAxis("Key_Throttle", -1);
		Assert.True(Play.RunUntil(() => Vector3.Dot(kart.position - Point(1), Point(2) - Point(0)) < -5, 10));
		Driver.SetAxis("Key_Throttle", 1);
		Assert.True(Play.RunUntil(() => pf.currentTotal != 2, 15));
		Assert.Equal(3, pf.currentTotal);
		Assert.True(Vector3.Dot(kart.position - Point(3), Point(4) - Point(2)) > 0);
	}

	[Fact]
	public void J15_AnItemBoxGivesAnItemTheHudShowsAndUsingItSpawnsIt()
	{
		Race_Master rm = Race(0);
		Transform me = Human(rm);
		var ki = Get<kartItem>(me);
		var gd = Play.Find<CurrentGameData>("GameData");
		Vector3 along = Point(3) - Point(2);
		Vector3 box = GameObject.FindGameObjectsWithTag("Crate")[0].transform.position;
		Place(me, box - Vector3.up * 0.5f - along.normalized * 4, along);
		Driver.SetAxis("Key_Throttle", 1);
		Assert.True(Play.RunUntil(() => ki.heldPowerUp != -1, 2));
		Driver.RunFrames(1);
		Assert.True(Play.Shows("[UI Textures/Power Ups/" + gd.PowerUps[ki.heldPowerUp].Name + "]"));

		// Away from the field, an egg flies ahead and spins out the kart it hits.
		Transform other = rm.SPRacers.First(r => !r.Human).rep;
		Place(other, Point(6), Point(7) - Point(6));
		Driver.RunSeconds(0.5f);
		Place(me, other.position - other.forward * 8, other.forward);
		ki.heldPowerUp = 0;
		Play.Press("Key_Item");
		Assert.Equal(-1, ki.heldPowerUp);
		Assert.False(Play.Shows("UI Textures/Power Ups/"));
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(Egg)));
		Assert.True(SpinsOut(other, 1));
		Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(Egg)));
	}

	[Fact]
	public void ItemOddsFollowTheRacePosition()
	{
		Race_Master rm = Race(0);
		Transform me = Human(rm);
		var ki = Get<kartItem>(me);
		var gd = Play.Find<CurrentGameData>("GameData");
		Collider crate = GameObject.FindGameObjectsWithTag("Crate")[0].collider;
		foreach (int place in new[] { 0, 11 })
		{
			Get<Position_Finding>(me).position = place;
			int[] count = new int[gd.PowerUps.Length];
			for (int i = 0; i < 2000; i++)
			{
				ki.heldPowerUp = -1;
				me.gameObject.SendMessage("OnTriggerEnter", crate);
				count[ki.heldPowerUp]++;
			}
			float total = gd.PowerUps.Sum(p => p.likelihood[place]);
			for (int i = 0; i < count.Length; i++)
				Assert.InRange(count[i] / 2000f, gd.PowerUps[i].likelihood[place] / total - 0.05f, gd.PowerUps[i].likelihood[place] / total + 0.05f);
			Assert.Equal(0, count.Where((c, i) => gd.PowerUps[i].likelihood[place] == 0).Sum());
		}
		// Holding an item, a box gives nothing more.
		ki.heldPowerUp = 2;
		me.gameObject.SendMessage("OnTriggerEnter", crate);
		Assert.Equal(2, ki.heldPowerUp);
	}

	[Fact]
	public void ItemEffectsHomingEggHazardBoostsAndLapis()
	{
		Race_Master rm = Race(0);
		Transform me = Human(rm);
		var ks = Get<kartScript>(me);
		var ki = Get<kartItem>(me);
		Driver.RunSeconds(1.5f);

		// Away from the field, a homing egg goes for the nearest other kart.
		Vector3 along = Point(7) - Point(6);
		Transform victim = rm.SPRacers.First(r => !r.Human).rep;
		Place(me, Point(6), along);
		Place(victim, Point(6) + Vector3.Cross(Vector3.up, along).normalized * 6, along);
		ki.heldPowerUp = 1;
		Play.Press("Key_Item");
		var jr = (JR)UnityEngine.Object.FindObjectsOfType(typeof(JR)).Single();
		Assert.Same(victim, jr.target);
		Assert.True(SpinsOut(victim, 2));

		// A hazard trails the kart while Item is held, stays where it is dropped and spins out the next kart into it.
		Driver.RunSeconds(1);
		ki.heldPowerUp = 2;
		Driver.SetAxis("Key_Item", 1);
		Driver.RunFrames(3);
		var hazard = (el)UnityEngine.Object.FindObjectsOfType(typeof(el)).Single();
		Assert.Same(me, hazard.transform.parent);
		Driver.SetAxis("Key_Item", 0);
		Driver.RunFrames(2);
		Assert.Null(hazard.transform.parent);
		Place(victim, hazard.transform.position - me.forward * 3, me.forward);
		Assert.True(SpinsOut(victim, 1));
		Assert.False(hazard.collider.enabled);

		// A boost pad gives two seconds of boost, a speed boost three uses of two seconds.
		Transform pad = GameObject.Find("Boost Pad").transform;
		Place(me, pad.position - pad.forward * 3, pad.forward);
		Driver.SetAxis("Key_Throttle", 1);
		Driver.RunSeconds(1.5f);
		Assert.InRange(ks.ExpectedSpeed, 29.5f, 30.5f);
		Driver.RunSeconds(1.5f);
		Assert.InRange(ks.ExpectedSpeed, 20, 29.5f);
		ki.heldPowerUp = 3;
		for (int use = 0; use < 3; use++)
		{
			Assert.NotEqual(-1, ki.heldPowerUp);
			Play.Press("Key_Item");
			Driver.RunSeconds(1.5f);
			Assert.InRange(ks.ExpectedSpeed, 29.5f, 30.5f);
			Driver.RunSeconds(1);
			Assert.InRange(ks.ExpectedSpeed, 20, 29.5f);
		}
		Assert.Equal(-1, ki.heldPowerUp);

		// A lapis gem on the track adds one, the lapis item three, up to ten.
		Collider gem = UnityEngine.Object.FindObjectsOfType(typeof(Lapis_Script)).Select(g => ((Component)g).collider).First(c => c.enabled);
		int lapis = ks.lapisAmount;
		Place(me, gem.transform.position - Vector3.up * 0.5f, me.forward);
		Driver.RunFrames(2);
		Assert.Equal(lapis + 1, ks.lapisAmount);
		Assert.False(gem.enabled);
		Assert.True(Play.Shows("\"Lapis " + (lapis + 1) + "\""));
		for (int i = 1; i <= 4; i++)
		{
			ki.heldPowerUp = 4;
			Play.Press("Key_Item");
			Assert.Equal(Math.Min(lapis + 1 + 3 * i, 10), ks.lapisAmount);
		}
	}

	[Fact]
	public void J16_AiRacersStartBoostDriveThePointsUseItemsAndReverseWhenStuck()
	{
		Racer_AI[] ais = null;
		Transform simple = null;
		Race_Master rm = Race(0, 2, r =>
		{
			ais = r.SPRacers.Where(p => !p.Human).Select(p => Get<Racer_AI>(p.rep)).ToArray();
			ais[0].Stupidity = 9;
			// One racer drives by the simpler kartAI instead.
			simple = ais[1].transform;
			UnityEngine.Object.Destroy(ais[1]);
			simple.gameObject.AddComponent(typeof(kartAI));
			ais = ais.Where(a => a.transform != simple).ToArray();
		});
		Assert.Contains(ais, a => a.Stupidity < 4);
		Driver.RunSeconds(0.3f);
		// Throttle from 2 earns a boost at GO, from 3 a spin; 4 to 7 wait for GO.
		foreach (Racer_AI ai in ais)
		{
			float speed = Get<kartScript>(ai).ExpectedSpeed;
			if (ai.Stupidity < 4) Assert.InRange(speed, 29.5f, 30.5f);
			else if (ai.Stupidity > 7) Assert.Equal(0, speed);
			else Assert.InRange(speed, 1, 5);
		}

		bool left = false, right = false, drift = false;
		Play.RunUntil(() =>
		{
			foreach (Racer_AI ai in ais)
			{
				var ks = Get<kartScript>(ai);
				left |= ks.steer < 0; right |= ks.steer > 0; drift |= ks.drift;
			}
			return false;
		}, 20);
		Assert.True(left && right && drift);
		Assert.All(ais.Select(a => a.transform).Append(simple), k => Assert.True(Get<Position_Finding>(k).currentTotal >= 8));

		// A careful racer drops a hazard at once; a careless one holds an item for five seconds or more.
		Racer_AI careful = ais.First(a => a.Stupidity < 5 && Get<kartItem>(a).heldPowerUp == -1);
		Get<kartItem>(careful).heldPowerUp = 2;
		Assert.True(Play.RunUntil(() => Get<kartItem>(careful).heldPowerUp == -1, 0.5f));
		Assert.Contains(UnityEngine.Object.FindObjectsOfType(typeof(el)), h => (((Component)h).transform.position - careful.transform.position).magnitude < 3);
		Racer_AI careless = ais[0];
		Assert.True(Play.RunUntil(() => Get<kartItem>(careless).heldPowerUp == -1, 20));
		Driver.RunFrames(3);
		Get<kartItem>(careless).heldPowerUp = 4;
		Driver.RunSeconds(4.5f);
		Assert.Equal(4, Get<kartItem>(careless).heldPowerUp);
		Assert.True(Play.RunUntil(() => Get<kartItem>(careless).heldPowerUp == -1, 16));

		// Run into the stopped human kart, a racer backs up until the way ahead is clear.
		Racer_AI stuck = ais.First(a => a != careless);
		Transform me = Human(rm);
		Place(me, stuck.transform.position + stuck.transform.forward * 3, stuck.transform.forward);
		Assert.True(Play.RunUntil(() => stuck.reversing && Get<kartScript>(stuck).throttle == -1, 1));
		Assert.True(Play.RunUntil(() => !stuck.reversing, 5));
	}

	[Fact]
	public void J17_PitPutsTheKartBackCannonCarriesItWallPushesIt()
	{
		Race_Master rm = Race(2);
		Transform kart = rm.SPRacers[0].rep;
		var ks = Get<kartScript>(kart);
		var pf = Get<Position_Finding>(kart);
		Driver.SetAxis("Key_Throttle", 1);
		Driver.SetAxis("Key_Horizontal", -0.22f);
		Assert.True(Play.RunUntil(() => pf.currentPos == 3, 15));

		// Down into the pit: back on the last point passed, facing the next.
		kart.position += Vector3.down * 30;
		Assert.True(Play.RunUntil(() => ks.ExpectedSpeed < 0.5f, 0.1f));
		Driver.RunSeconds(0.8f);
		Assert.True((kart.position - Point(3)).magnitude < 1);
		Assert.True(Vector3.Angle(kart.forward, Point(4) - Point(3)) < 5);

		// Into the cannon: locked and carried to its target.
		Transform cannon = GameObject.Find("Cannon").transform;
		Vector3 target = Get<gj>(cannon).targetPos;
		Place(kart, cannon.position - Vector3.right * 4, Vector3.right);
		Assert.True(Play.RunUntil(() => ks.locked, 1));
		Assert.True(Play.RunUntil(() => !ks.locked, 3.5f));
		Assert.True((kart.position - target).magnitude <= 0.6f);
		Assert.Equal(5, pf.currentPos);

		// Into the wall: pushed back off it.
		Transform wall = GameObject.Find("Wall").transform;
		Place(kart, wall.position - wall.right * 3, wall.right);
		Assert.True(Play.RunUntil(() => Vector3.Dot(kart.rigidbody.velocity, wall.right) < -10, 2));
	}

	[Fact]
	public void J19_LobbyCameraEasesBetweenRoomsCharactersWanderAndTheWalkerKeepsItsRound()
	{
		Play.Start();
		Menus.Join();
		Application.LoadLevel("Lobby");
		Driver.RunFrames(1);
		float start = Time.time;
		var lh = Play.Find<LobbyHandler>("Lobby");
		Assert.NotNull(lh.gd);
		lh.currentRoom = 2;
		Driver.RunSeconds(0.2f);
		Assert.InRange((lh.lobbyCamera.position - lh.Rooms[2].position).magnitude, 5, 50);
		Driver.RunSeconds(2);
		Assert.True((lh.lobbyCamera.position - lh.Rooms[2].position).magnitude < 0.01f);
		Assert.True(Quaternion.Angle(lh.lobbyCamera.rotation, lh.Rooms[2].rotation) < 0.1f);

		// The scripted walker goes out along x, steps aside, and walks back.
		Transform walker = GameObject.Find("Walker").transform;
		foreach (var stop in new[] { (7f, new Vector3(10, 0, 0)), (10.5f, new Vector3(10, 0, -0.75f)), (18.5f, Vector3.zero) })
		{
			Driver.RunSeconds(stop.Item1 - (Time.time - start));
			Assert.True((walker.position - stop.Item2).magnitude <= 0.1f);
		}

		// Wandering characters head for spots in the room; far away they run, near they walk, there they stop.
		var racers = Enumerable.Range(0, 4).Select(i => Play.Find<LobbyAI>("Lobby Racer " + i)).ToArray();
		Assert.All(racers, a => Assert.True(a.TraveltoPos.x >= -46 && a.TraveltoPos.x <= -26 && a.TraveltoPos.z >= -27 && a.TraveltoPos.z <= -13));
		LobbyAI one = racers[0];
		Assert.Equal("Lobby", Application.loadedLevelName);
		one.locked = true;
		one.TraveltoPos = one.transform.position + new Vector3(15, 0, 0);
		Driver.RunFrames(2);
		var animator = Get<Animator>(one);
		Assert.Equal(2, animator.GetFloat("Speed"));
		Assert.Equal(6, one.rigidbody.velocity.magnitude, 2);
		Assert.True(Play.RunUntil(() => animator.GetFloat("Speed") == 1, 2), Application.loadedLevelName + " " + one.transform.position + " " + one.TraveltoPos + " " + one.rigidbody.velocity + " " + (one == null));
		Assert.Equal(2, one.rigidbody.velocity.magnitude, 2);
		Assert.True(Play.RunUntil(() => animator.GetFloat("Speed") == 0, 6));
		Assert.True((one.transform.position - one.TraveltoPos).magnitude <= 0.1f);

		// Without GameData the lobby falls back to the first scene.
		Play.Start(2);
		Driver.RunFrames(1);
		Assert.Equal("Intro", Application.loadedLevelName);
	}
}
