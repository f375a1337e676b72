// The host's part for the scene scripts and test tools that the game's own scenes do not
// hold: one small scene each, registered after the game's scenes (Scenes.Register() runs first).
using UnityEngine;

public static class ToolScenes
{
	public static void Register()
	{
		Driver.AddScene("Effects Test", Effects);
		Driver.AddScene("Camera Test", Cameras);
		Driver.AddScene("Touch Test", () => Scenes.Get<kartScript>(Scenes.Obj("Touch Kart", null, Vector3.zero, typeof(Rigidbody), typeof(kartScript), typeof(mobileInput))).locked = false);
		Driver.AddScene("Mech Base Test", MechBase);
		Driver.AddScene("UI Test", () =>
		{
			Scenes.Get<UITesting>(Scenes.Obj("Team Screen", null, Vector3.zero, typeof(UITesting))).ScreenType = 1;
			Scenes.Get<UITesting>(Scenes.Obj("Top Bar", null, Vector3.zero, typeof(UITesting))).ScreenType = 2;
		});
		Driver.AddScene("Track Tools Test", TrackTools);
		Driver.AddScene("Race Test", () => RaceTest(RaceStyle.CustomRace));
		Driver.AddScene("Time Trial Test", () => RaceTest(RaceStyle.TimeTrial));
		// The fanfare popup reads player 1's Submit and Cancel, so load it from the menu with a controller joined.
		Driver.AddScene("New Character Fanfare", () =>
		{
			NewCharacter nc = Scenes.Get<NewCharacter>(Scenes.Obj("New Character", null, Vector3.zero, typeof(AudioSource), typeof(NewCharacter)));
			nc.test = (Texture)Resources.Load("UI Textures/New Character/Icon", typeof(Texture2D));
			nc.fanfare = (AudioClip)Resources.Load("Music & Sounds/Fanfare", typeof(AudioClip));
		});
		Driver.AddScene("New Character Test", () =>
		{
			NewCharacter_Test nc = Scenes.Get<NewCharacter_Test>(Scenes.Obj("New Character", null, Vector3.zero, typeof(AudioSource), typeof(NewCharacter_Test)));
			nc.test = (Texture)Resources.Load("UI Textures/New Character/Icon", typeof(Texture2D));
			nc.fanfare = (AudioClip)Resources.Load("Music & Sounds/Fanfare", typeof(AudioClip));
		});
	}

	// The effects that no scene of the game holds.
	static void Effects()
	{
		GameObject board = Scenes.Obj("Billboard", null, new Vector3(10, 0, 0), typeof(MeshRenderer), typeof(Billboard));
		Scenes.Get<Billboard>(board).board = board.renderer;
		Scenes.Get<FisheyeEffect>(Scenes.Obj("Fisheye Camera", null, new Vector3(0, 2, -10), typeof(IndieEffects), typeof(FisheyeEffect))).fishEyeShader = new Shader { name = "Indie Effects/Fisheye" };
		GameObject dust = Scenes.Obj("Dust", null, new Vector3(12, 0, 0), typeof(ParticleEmitter), typeof(ParticleAnimator), typeof(ParticleScale));
		dust.transform.localScale = new Vector3(2, 2, 2);
		dust.particleEmitter.minSize = 1;
		dust.particleEmitter.maxSize = 2;
		Scenes.Get<ParticleAnimator>(dust).force = new Vector3(0, 1, 0);
		ParticleScale scale = Scenes.Get<ParticleScale>(dust);
		scale.isSizeControll = scale.isForceControll = true;
		ParticleSystem sparks = Scenes.Obj("Sparks", null, new Vector3(14, 0, 0), typeof(ParticleSystem), typeof(Particle_Destroy)).particleSystem;
		sparks.loop = false;
		sparks.duration = 1;
		sparks.Play();
		// Clucky's egg: a holder with the egg ahead of it, so that the egg flies off away from it.
		Transform egg = Driver.Prefab(() =>
		{
			GameObject holder = Scenes.Obj("Egg Holder", null, Vector3.zero);
			Scenes.Obj("Egg", holder.transform, Vector3.forward, typeof(SphereCollider), typeof(MeshRenderer), typeof(Egg));
			return holder;
		}).transform;
		GameObject launcher = Scenes.Obj("Clucky Launcher", null, new Vector3(18, 0, 0));
		launcher.transform.rotation = Quaternion.Euler(0, 90, 0);
		((Clucky_FireEgg)launcher.AddComponent(typeof(Clucky_FireEgg))).egg = egg;
		Scenes.Get<Clucky_Model>(Scenes.Obj("Clucky Rider", null, new Vector3(16, 0, 0), typeof(Clucky_Model))).Clucky = Scenes.Obj("Clucky", null, new Vector3(16, 0, 0)).transform;
	}

	// A test race on a track, run by Race_Test on the GameData kept from the main menu.
	static void RaceTest(RaceStyle type)
	{
		Scenes.RaceTrack();
		((Race_Test)GameObject.Find("GameData").AddComponent(typeof(Race_Test))).type = type;
	}

	static void Cameras()
	{
		CameraPoint pan = new CameraPoint { StartPoint = new Vector3(0, 5, -10), EndPoint = new Vector3(20, 5, -10), EndRotation = new Vector3(0, 90, 0), TravelTime = 2 };
		Scenes.Get<Camera_Test>(Scenes.Obj("Main Camera", null, Vector3.zero, typeof(Camera_Test))).TestPan = pan;
		Scenes.Get<Camera_Test>(Scenes.Obj("Second Camera", null, Vector3.zero, typeof(Camera_Test))).TestPan = pan;
		Scenes.Obj("Path Camera", null, Vector3.zero, typeof(DynamiCamera));
		Camera_Control rig = Scenes.Get<Camera_Control>(Scenes.Obj("Camera Rig", null, Vector3.zero, typeof(Camera_Control)));
		rig.frontCamera = Scenes.Obj("Rig Front", null, Vector3.zero, typeof(Camera)).camera;
		rig.backCamera = Scenes.Obj("Rig Back", null, Vector3.zero, typeof(Camera)).camera;
	}

	static void MechBase()
	{
		Scenes.Obj("Mech", null, Vector3.zero, typeof(Rigidbody), typeof(SphereCollider), typeof(MechBase_MechScript), typeof(MechBsseMechCollisions));
		Scenes.Obj("Mech Base End", null, new Vector3(0, 0, 3), typeof(BoxCollider)).tag = "MBEND";
	}

	// The track tools on a track of the game: the manager draws the track line, the points their markers.
	static void TrackTools()
	{
		Scenes.RaceTrack();
		GameObject manager = GameObject.Find("Track Manager");
		manager.AddComponent(typeof(InEngineRender));
		foreach (PositionPoint p in Scenes.Get<TrackData>(manager).PositionPoints)
			p.rep.gameObject.AddComponent(p.type == Point.Lap ? typeof(LapPointHandler) : typeof(PositionPointHandler));
		Scenes.Obj("Scene View", null, Vector3.zero, typeof(SceneView));
	}

	// The editor's Scene view, which draws each object's gizmos every frame.
	class SceneView : MonoBehaviour
	{
		void Update()
		{
			foreach (GameObject go in FindObjectsOfType(typeof(GameObject))) go.SendMessage("OnDrawGizmos", SendMessageOptions.DontRequireReceiver);
		}
	}
}
