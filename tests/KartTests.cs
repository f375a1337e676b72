using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// Driving, race progress, items, AI racers, hazards in races started from the menus, and the lobby.
public class KartTests
{
	static T[] All<T>() { return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	static Vector3 Local(Transform kart) { return kart.InverseTransformDirection(kart.rigidbody.velocity); }
	// Heading in degrees, clockwise from above, and the signed turn between two headings.
	static float Yaw(Transform t) { return (float)(Math.Atan2(t.forward.x, t.forward.z) * 180 / Math.PI); }
	static float Turn(float from, float to) { return ((to - from) % 360 + 540) % 360 - 180; }
	static int Ms(Timer t) { return (t.Minute * 60 + t.Second) * 1000 + t.milliSecond; }
	static Transform Human(Race_Master rm) { return rm.SPRacers.First(r => r.Human).rep; }
	static Vector3 Point(int i) { return Play.Find<TrackData>("Track Manager").PositionPoints[i].rep.position; }
	static void Speed(Component kart, float low, float high) { Assert.InRange(Get<kartScript>(kart).ExpectedSpeed, low, high); }

	// Mode 0 Grand Prix, 2 time trial, on the first track; returns at GO.
	static Race_Master Race(int mode, int difficulty = 0, Action<Race_Master> beforeGo = null)
	{
		Play.Start();
		Menus.Local(mode, difficulty);
		Menus.PickDefaults();
		Play.Press("Key_Vertical");
		Play.Press("Key_Submit");
		Race_Master rm = null;
		Assert.True(Play.RunUntil(() => (rm = Play.Find<Race_Master>("GameData")) != null && rm.State == Testing.Countdown, 60));
		beforeGo?.Invoke(rm);
		Assert.True(Play.RunUntil(() => rm.State == Testing.RaceGUI, 10));
		return rm;
	}

	// Puts a kart somewhere facing a way, as a fall, a shove or a shortcut would.
	static void Place(Transform kart, Vector3 at, Vector3 forward) { kart.position = at; kart.rotation = Quaternion.LookRotation(forward); }
	static void Drive(float throttle, float steer) { Driver.SetAxis("Key_Throttle", throttle); Driver.SetAxis("Key_Horizontal", steer); }

	// Stopped and turned well away from its heading.
	static bool SpinsOut(Transform kart, float seconds)
	{
		float yaw = Yaw(kart);
		return Play.RunUntil(() => Get<kartScript>(kart).ExpectedSpeed == 0 && Math.Abs(Turn(yaw, Yaw(kart))) > 90, seconds);
	}

	[Fact]
	public void ThrottleSteerDriftReverseBoostLookBehindAndChaseCameras()
	{
		Race_Master rm = Race(2);
		Transform kart = rm.SPRacers[0].rep;
		var input = Get<kartInput>(kart);
		Drive(1, 0);
		Driver.RunSeconds(2.5f);
		Assert.InRange(Local(kart).z, 19.5f, 20.5f);

		Transform front = input.frontCamera.transform, back = input.backCamera.transform;
		Assert.True(input.frontCamera.enabled && !input.backCamera.enabled && Vector3.Dot(front.position - kart.position, kart.forward) < -1 && Vector3.Dot(front.forward, kart.forward) > 0.8f);
		Driver.SetAxis("Key_Look Behind", 1);
		Driver.RunFrames(2);
		Assert.True(input.backCamera.enabled && !input.frontCamera.enabled && Vector3.Dot(back.position - kart.position, kart.forward) > 0 && Vector3.Dot(back.forward, kart.forward) < -0.8f);
		Driver.SetAxis("Key_Look Behind", 0);
		Driver.RunFrames(2);
		Assert.True(input.frontCamera.enabled && !input.backCamera.enabled);

		// Left steer turns left; a drift turns sharper and slides (away from the wall of segment 1).
		Place(kart, Point(9), kart.forward);
		float yaw = Yaw(kart);
		Driver.SetAxis("Key_Horizontal", -1);
		Driver.RunSeconds(0.5f);
		float turned = Turn(Yaw(kart), yaw);
		Assert.InRange(turned, 30, 60);
		yaw = Yaw(kart);
		Driver.SetAxis("Key_Drift", 1);
		Driver.RunSeconds(0.5f);
		Assert.True(Turn(Yaw(kart), yaw) > turned * 1.3f && Math.Abs(Local(kart).x) > 3);
		Driver.SetAxis("Key_Drift", 0);

		// Brake into reverse, forward again, then the time trial's boost.
		Drive(-1, 0);
		Driver.RunSeconds(4.5f);
		Assert.InRange(Local(kart).z, -20.5f, -19.5f);
		Drive(1, 0);
		Driver.RunSeconds(4.5f);
		Play.Press("Key_Item");
		Assert.InRange(Local(kart).z, 29.5f, 30.5f);
		Driver.RunSeconds(3.5f);
		Speed(kart, 19.5f, 20.5f);
	}

	[Fact]
	public void PointsPassedCountLapsRankRacersAndFinishAtTheLapCount()
	{
		Race_Master rm = Race(0);
		int n = Play.Find<TrackData>("Track Manager").PositionPoints.Length;
		PlayerRacer me = rm.SPRacers.First(r => r.Human);
		var pf = Get<Position_Finding>(me.rep);
		var totals = rm.SPRacers.ToDictionary(r => r, r => 0);
		var finishedAt = rm.SPRacers.ToDictionary(r => r, r => -1f);
		int sorted = 0;
		bool hud = false;
		Assert.True(Play.Drive(me.rep, () =>
		{
			bool live = true;
			for (int i = 0; i < rm.SPRacers.Length; i++)
			{
				PlayerRacer r = rm.SPRacers[i], a = i > 0 ? rm.SPRacers[i - 1] : null;
				var p = Get<Position_Finding>(r.rep);
				Assert.Equal(p.Lap * n + p.currentPos, p.currentTotal);
				Assert.InRange(p.currentTotal - totals[r], 0, 1);
				totals[r] = p.currentTotal;
				Assert.Equal(i, p.position);
				live &= r.TotalDistance == p.currentTotal && r.NextDistance == p.currentDistance;
				if (Ms(r.timer) > 0 && finishedAt[r] < 0) finishedAt[r] = Time.time;
				// Finishers lead by time, the rest by points passed, then nearness to the next point.
				if (a == null) continue;
				if (Ms(a.timer) > 0 && Ms(r.timer) > 0) Assert.True(Ms(a.timer) <= Ms(r.timer));
				else if (Ms(r.timer) > 0) Assert.True(Time.time - finishedAt[r] < 0.25f);
				else if (Ms(a.timer) == 0) Assert.True(a.TotalDistance > r.TotalDistance || a.TotalDistance == r.TotalDistance && a.NextDistance <= r.NextDistance);
			}
			if (live) sorted++;
			hud |= pf.Lap == 1 && Play.Shows("\"Lap 2/3\"") && Play.Shows("GrandPrix Positions/" + (pf.position + 1) + "]");
			return Ms(me.timer) > 0;
		}, 120));
		Assert.True(sorted > 100 && hud);
		Assert.Equal(3, pf.Lap);
		Assert.Equal(Testing.ScoreBoard, rm.State);
		Assert.All(finishedAt.Where(f => f.Value >= 0), f => Assert.Equal(3, Get<Position_Finding>(f.Key.rep).Lap));
	}

	[Fact]
	public void PointsCountOnceEachGoingForward()
	{
		Race_Master rm = Race(2);
		Transform kart = rm.SPRacers[0].rep;
		var pf = Get<Position_Finding>(kart);
		Assert.True(Play.Drive(kart, () => pf.currentTotal == 2, 10));
		// Back over points 2 and 1, then forward over them again.
		Drive(-1, -0.22f);
		Assert.True(Play.RunUntil(() => Vector3.Dot(kart.position - Point(1), Point(2) - Point(0)) < -5, 10));
		Assert.True(Play.Drive(kart, () => pf.currentTotal != 2, 15));
		Assert.Equal(3, pf.currentTotal);
		Assert.True(Vector3.Dot(kart.position - Point(3), Point(4) - Point(2)) > 0);

		// Off the road, past the next points' lines but far from them, nothing counts.
		Drive(0, 0);
		Place(kart, Point(5) * 1.5f, kart.forward);
		Driver.RunFrames(3);
		Assert.Equal(3, pf.currentTotal);
	}

	[Fact]
	public void AnItemBoxGivesAnItemTheHudShowsAndUsingItSpawnsIt()
	{
		Race_Master rm = Race(0);
		Transform me = Human(rm);
		var ki = Get<kartItem>(me);
		var gd = Play.Find<CurrentGameData>("GameData");
		Vector3 along = Point(3) - Point(2);
		Place(me, GameObject.FindGameObjectsWithTag("Crate")[0].transform.position - Vector3.up * 0.5f - along.normalized * 4, along);
		Driver.SetAxis("Key_Throttle", 1);
		Assert.True(Play.RunUntil(() => ki.heldPowerUp != -1, 2));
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
		Assert.Single(All<Egg>());
		Assert.True(SpinsOut(other, 1));
		Assert.Empty(All<Egg>());
	}

	[Fact]
	public void ItemOddsFollowTheRacePosition()
	{
		Race_Master rm = Race(0);
		Transform me = Human(rm);
		var ki = Get<kartItem>(me);
		PowerUp[] items = Play.Find<CurrentGameData>("GameData").PowerUps;
		Collider crate = GameObject.FindGameObjectsWithTag("Crate")[0].collider;
		foreach (int place in new[] { 0, 11 })
		{
			Get<Position_Finding>(me).position = place;
			int[] count = new int[items.Length];
			for (int i = 0; i < 2000; i++)
			{
				ki.heldPowerUp = -1;
				me.gameObject.SendMessage("OnTriggerEnter", crate);
				count[ki.heldPowerUp]++;
			}
			float total = items.Sum(p => p.likelihood[place]);
			for (int i = 0; i < count.Length; i++)
			{
				float odds = items[i].likelihood[place] / total;
				if (odds == 0) Assert.Equal(0, count[i]);
				else Assert.InRange(count[i] / 2000f, odds - 0.05f, odds + 0.05f);
			}
		}
	}

	[Fact]
	public void ItemEffectsHomingEggHazardBoostsAndLapis()
	{
		Race_Master rm = Race(0);
		Transform me = Human(rm), victim = rm.SPRacers.First(r => !r.Human).rep;
		var ks = Get<kartScript>(me);
		var ki = Get<kartItem>(me);
		Driver.RunSeconds(1.5f);

		// Away from the field, a homing egg goes for the nearest other kart.
		Vector3 along = Point(7) - Point(6);
		Place(me, Point(6), along);
		Place(victim, Point(6) + Vector3.Cross(Vector3.up, along).normalized * 6, along);
		ki.heldPowerUp = 1;
		Play.Press("Key_Item");
		Assert.Same(victim, All<JR>().Single().target);
		Assert.True(SpinsOut(victim, 2));

		// A hazard trails the kart while Item is held, stays where dropped and spins out the next kart into it.
		Driver.RunSeconds(1);
		ki.heldPowerUp = 2;
		Driver.SetAxis("Key_Item", 1);
		Driver.RunFrames(3);
		el hazard = All<el>().Single(h => h.transform.parent == me);
		Driver.SetAxis("Key_Item", 0);
		Driver.RunFrames(2);
		Assert.Null(hazard.transform.parent);
		Place(victim, hazard.transform.position - me.forward, me.forward);
		Assert.True(SpinsOut(victim, 1));
		Assert.False(hazard.collider.enabled);

		// A boost pad gives a boost of two seconds, a speed boost three of them.
		Transform pad = GameObject.Find("Boost Pad").transform;
		Place(me, pad.position - pad.forward * 3, pad.forward);
		Driver.SetAxis("Key_Throttle", 1);
		for (int use = 0; use < 4; use++)
		{
			if (use == 1) ki.heldPowerUp = 3;
			if (use > 0)
			{
				Assert.NotEqual(-1, ki.heldPowerUp);
				Play.Press("Key_Item");
			}
			Driver.RunSeconds(1.5f);
			Speed(me, 29.5f, 30.5f);
			Driver.RunSeconds(1.5f);
			Speed(me, 20, 29.5f);
		}
		Assert.Equal(-1, ki.heldPowerUp);

		// A lapis gem on the track adds one, the lapis item three, up to ten.
		Collider gem = All<Lapis_Script>().Select(g => g.collider).First(c => c.enabled);
		int lapis = ks.lapisAmount + 1;
		Place(me, gem.transform.position - Vector3.up * 0.5f, me.forward);
		Driver.RunFrames(2);
		Assert.Equal(lapis, ks.lapisAmount);
		Assert.False(gem.enabled);
		Assert.True(Play.Shows("\"Lapis " + lapis + "\""));
		for (int i = 1; i <= 4; i++)
		{
			ki.heldPowerUp = 4;
			Play.Press("Key_Item");
			Assert.Equal(Math.Min(lapis + 3 * i, 10), ks.lapisAmount);
		}
	}

	[Fact]
	public void AiRacersStartBoostDriveThePointsUseItemsAndReverseWhenStuck()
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
		// Throttle from 2 earns a boost at GO, from 3 a spin; 4 to 7 wait for GO.
		Driver.RunSeconds(0.3f);
		foreach (Racer_AI ai in ais)
			if (ai.Stupidity < 4) Speed(ai, 29.5f, 30.5f);
			else if (ai.Stupidity > 7) Speed(ai, 0, 0);
			else Speed(ai, 1, 5);

		// A careless racer holds an item five seconds or more.
		kartItem careless = Get<kartItem>(ais[0]);
		careless.heldPowerUp = 4;
		float given = Time.time, used = 0;
		bool left = false, right = false, drift = false;
		Play.RunUntil(() =>
		{
			foreach (kartScript ks in ais.Select(a => Get<kartScript>(a)))
			{
				left |= ks.steer < 0; right |= ks.steer > 0; drift |= ks.drift;
			}
			if (used == 0 && careless.heldPowerUp != 4) used = Time.time - given;
			return false;
		}, 20);
		Assert.True(left && right && drift);
		Assert.InRange(used, 5, 19.5f);
		Assert.All(ais.Select(a => a.transform).Append(simple), k => Assert.True(Get<Position_Finding>(k).currentTotal >= 8));

		// A careful racer drops a hazard at once.
		Racer_AI careful = ais.First(a => a.Stupidity < 5 && Get<kartItem>(a).heldPowerUp == -1);
		Get<kartItem>(careful).heldPowerUp = 2;
		Assert.True(Play.RunUntil(() => Get<kartItem>(careful).heldPowerUp == -1, 0.5f));
		Assert.Contains(All<el>(), h => (h.transform.position - careful.transform.position).magnitude < 3);

		// Run into the stopped human kart, a racer backs up until the way ahead is clear.
		Racer_AI stuck = ais.Skip(1).First(a => Local(a.transform).z > 15);
		Place(Human(rm), stuck.transform.position + stuck.transform.forward * 3, stuck.transform.forward);
		Assert.True(Play.RunUntil(() => stuck.reversing && Get<kartScript>(stuck).throttle == -1, 2));
		Assert.True(Play.RunUntil(() => !stuck.reversing, 5));
	}

	[Fact]
	public void PitPutsTheKartBackCannonCarriesItWallPushesIt()
	{
		Race_Master rm = Race(2);
		Transform kart = rm.SPRacers[0].rep;
		var ks = Get<kartScript>(kart);
		var pf = Get<Position_Finding>(kart);
		Assert.True(Play.Drive(kart, () => pf.currentPos == 3, 15));

		// Off the road into the infield: back on the last point passed, facing the next.
		Drive(1, -0.5f);
		Assert.True(Play.RunUntil(() => ks.ExpectedSpeed < 0.5f, 5));
		int last = pf.currentPos;
		Driver.RunSeconds(0.8f);
		Assert.True((kart.position - Point(last)).magnitude < 1 && Vector3.Angle(kart.forward, Point(last + 1) - Point(last)) < 5);

		// Into the cannon: locked and carried to its target.
		Transform cannon = GameObject.Find("Cannon").transform;
		Place(kart, cannon.position - Vector3.right * 4, Vector3.right);
		Assert.True(Play.RunUntil(() => ks.locked, 1));
		Assert.True(Play.RunUntil(() => !ks.locked, 3.5f));
		Assert.True((kart.position - Get<gj>(cannon).targetPos).magnitude <= 0.6f && pf.currentPos == 5);

		// Into the wall: pushed back off it.
		Transform wall = GameObject.Find("Wall").transform;
		Place(kart, wall.position - wall.right * 3, wall.right);
		Assert.True(Play.RunUntil(() => Vector3.Dot(kart.rigidbody.velocity, wall.right) < -10, 2));
	}

	[Fact]
	public void LobbyCameraEasesBetweenRoomsCharactersWanderAndTheWalkerKeepsItsRound()
	{
		Play.Start();
		Menus.Join();
		Application.LoadLevel("Lobby");
		Driver.RunFrames(1);
		float start = Time.time;
		var lh = Play.Find<LobbyHandler>("Lobby");
		Assert.NotNull(lh.gd);
		float away = (lh.lobbyCamera.position - lh.Rooms[0].position).magnitude;
		Driver.RunSeconds(0.2f);
		Assert.InRange((lh.lobbyCamera.position - lh.Rooms[0].position).magnitude, 1, away - 1);
		lh.currentRoom = 2;
		Driver.RunSeconds(0.2f);
		Assert.InRange((lh.lobbyCamera.position - lh.Rooms[2].position).magnitude, 5, 50);
		Driver.RunSeconds(2);
		Assert.True((lh.lobbyCamera.position - lh.Rooms[2].position).magnitude < 0.01f && Quaternion.Angle(lh.lobbyCamera.rotation, lh.Rooms[2].rotation) < 0.1f);

		// The scripted walker goes out along x, steps aside, and walks back.
		Transform walker = GameObject.Find("Walker").transform;
		foreach (var stop in new[] { (7f, new Vector3(10, 0, 0)), (10.5f, new Vector3(10, 0, -0.75f)), (18.5f, Vector3.zero) })
		{
			Driver.RunSeconds(stop.Item1 - (Time.time - start));
			Assert.True((walker.position - stop.Item2).magnitude <= 0.1f);
		}

		// Characters head for spots in the room: far away they run, near they walk, there they stop.
		foreach (Vector3 to in Enumerable.Range(0, 4).Select(i => Play.Find<LobbyAI>("Lobby Racer " + i).TraveltoPos))
			Assert.True(to.x >= -46 && to.x <= -26 && to.z >= -27 && to.z <= -13);
		LobbyAI one = Play.Find<LobbyAI>("Lobby Racer 0");
		var animator = Get<Animator>(one);
		one.locked = true;
		one.TraveltoPos = one.transform.position + new Vector3(15, 0, 0);
		foreach (float speed in new[] { 2f, 1f, 0f })
		{
			Assert.True(Play.RunUntil(() => animator.GetFloat("Speed") == speed, 6));
			Assert.Equal(speed == 0 ? 0 : speed * 4 - 2, one.rigidbody.velocity.magnitude, 2);
		}
		Assert.True((one.transform.position - one.TraveltoPos).magnitude <= 0.1f);

		// Without GameData the lobby falls back to the first scene.
		Play.Start(2);
		Driver.RunFrames(1);
		Assert.Equal("Intro", Application.loadedLevelName);
	}
}
