/*
 * Plays an end-of-grand-prix scene. Start takes Race_Master, CurrentGameData and InputManager from
 * the GameData object and spawns twelve racer models in fixed spots. It then moves the camera
 * through each Pans entry in turn, walking the top three models forward partway through. OnGUI
 * meanwhile draws the standings with points and a rank for the first human player, fading them in
 * once skipScene is set. skipScene is set when the pans end or on a Submit press, and a later
 * Submit press starts gd.Exit.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Ending_CutScene : MonoBehaviour
{
	private Race_Master rm;
	private CurrentGameData gd;
	private InputManager im;
	public CameraPoint[] Pans;
	public Transform[] rep;
	private bool skipScene;
	/// <summary>
	/// Kept on a 0–255 scale because it is cast to byte for GUI.color, so the GUI stays invisible
	/// until skipScene starts the fade.
	/// </summary>
	private float Alpha;

	public virtual void OnGUI()
	{
		GUI.skin = (GUISkin)Resources.Load("GUISkins/Main Menu", typeof(GUISkin));
		GUI.color = new Color32(255, 255, 255, (byte)Alpha);
		int HumanPos = 0;
		// Finds the first racer with Human set and HumanID 0; setting i to 13 ends the search. If
		// none matches, HumanPos stays 0 and the first row is highlighted.
		for (var i = 0; i < rm.SPRacers.Length; i++) {
						if (rm.SPRacers [i].Human && rm.SPRacers [i].HumanID == 0) {
								HumanPos = i;
								i = 13;
						}	
				}
		// skip end scene
				if (skipScene && im.c [0].GetInput ("Submit") != 0)
						StartCoroutine (gd.Exit ());
		
				// Checked after the exit test, so the press that sets skipScene does not reach
				// gd.Exit in the same pass.
				if (!skipScene && im.c [0].GetInput ("Submit") != 0)
						skipScene = true;
		
				if (skipScene)
						Alpha = Mathf.Lerp (Alpha, 255, Time.deltaTime * 10);
		
				Texture2D BackingAsset = (Texture2D)Resources.Load ("UI Textures/GrandPrix Positions/Backing", typeof(Texture2D));
				// Worked example at 1920x1080: one sixteenth of the height is 67.5, giving a
				// backing rect of (892.5, 67.5, 960, 945).
				Rect BackingArea = new Rect (Screen.width / 2f - Screen.height / 16f, Screen.height / 16f, Screen.width / 2f, Screen.height / 16f * 14f);
				GUI.DrawTexture (BackingArea, BackingAsset);
		
					
					Color fontcolour = Color.black;
					GUI.BeginGroup (BackingArea);
					// The loop index is both the printed position and the SPRacers index, so
					// SPRacers order is shown as the finishing order. Rows sit at (i+1)/16 of the
					// screen height inside the group.
					for (var i = 0; i < 12; i++) {
							Texture2D NumberTex = (Texture2D)Resources.Load ("UI Textures/GrandPrix Positions/" + (i + 1), typeof(Texture2D));
							Texture2D NumberSelTex = (Texture2D)Resources.Load ("UI Textures/GrandPrix Positions/" + (i + 1) + "_Sel", typeof(Texture2D));
							Texture2D NameTex = (Texture2D)Resources.Load ("UI Textures/GrandPrix Positions/" + gd.Characters [rm.SPRacers [i].Character].Name, typeof(Texture2D));
							Texture2D NameSelTex = (Texture2D)Resources.Load ("UI Textures/GrandPrix Positions/" + gd.Characters [rm.SPRacers [i].Character].Name + "_Sel", typeof(Texture2D));
				
							// Scales textures to one sixteenth of the screen height while keeping
							// their aspect ratio: a 135 px tall texture on a 1080 screen gets 0.5.
							float Asize = Screen.height / 16f / NumberTex.height;
							float Bsize = Screen.height / 16f / NameTex.height;
				
							if (i == HumanPos) {
									GUI.DrawTexture (new Rect (20, (i + 1) * Screen.height / 16f, NumberTex.width * Asize, Screen.height / 16f), NumberSelTex);
					
									GUI.DrawTexture (new Rect (20 + NumberTex.width * Asize, (i + 1) * Screen.height / 16f, NameTex.width * Bsize, Screen.height / 16f), NameSelTex);
									// Grey marks the human's points; other rows are black.
									fontcolour = Color.grey;
							} else {
									GUI.DrawTexture (new Rect (20, (i + 1) * Screen.height / 16f, NumberTex.width * Asize, Screen.height / 16f), NumberTex);
					
									GUI.DrawTexture (new Rect (20 + NumberTex.width * Asize, (i + 1) * Screen.height / 16f, NameTex.width * Bsize, Screen.height / 16f), NameTex);
									fontcolour = Color.black;
									
							}
							Texture2D HeadTex = gd.Characters [rm.SPRacers [i].Character].Icon;
				
							GUI.DrawTexture (new Rect (10 + NumberTex.width * Asize + NameTex.width * Bsize, (i + 1) * Screen.height / 16f, Screen.height / 16f, Screen.height / 16f), HeadTex);
							// The points label starts 1.5 name-widths past the number, beyond the
							// head icon.
							OutLineLabel (new Rect (20 + NumberTex.width * Asize + NameTex.width * Bsize * 1.5f, 3 + (i + 1) * Screen.height / 16f, NameTex.width * Bsize, Screen.height / 16f), (rm.SPRacers [i].points).ToString (), 2, fontcolour);
						
					
					}
					GUI.EndGroup ();
		

				// Same area as the backing but pinned 10 px from the top, used for the rank line.
				Rect Rank = new Rect (Screen.width / 2f - Screen.height / 16f, 10, Screen.width / 2f, Screen.height / 16f * 14f);

				OutLineLabel (Rank, CalculateRank (), 2, Color.black);
					Texture2D START = (Texture2D)Resources.Load ("UI Textures/Main Menu/Press Start", typeof(Texture2D));
					Texture2D A = (Texture2D)Resources.Load ("UI Textures/Main Menu/Press A", typeof(Texture2D));
					// Any connected joystick switches the prompt from Start to A.
					if (Input.GetJoystickNames ().Length > 0)
							GUI.DrawTexture (new Rect (Screen.width / 2f - Screen.height / 16f, Screen.height / 16f * 14.4f, Screen.width / 2f, Screen.height / 16f * 1.75f), A, ScaleMode.ScaleToFit);
					else
							GUI.DrawTexture (new Rect (Screen.width / 2f - Screen.height / 16f, Screen.height / 16f * 14.4f, Screen.width / 2f, Screen.height / 16f * 1.75f), START, ScaleMode.ScaleToFit);
		}

	public virtual IEnumerator Start()
	{
		rm = (Race_Master)GameObject.Find ("GameData").GetComponent (typeof(Race_Master));
		gd = (CurrentGameData)GameObject.Find ("GameData").GetComponent (typeof(CurrentGameData));
		im = (InputManager)GameObject.Find("GameData").GetComponent(typeof(InputManager));
		
		// Replaces any inspector-assigned array with twelve empty slots before spawning.
		rep = new Transform[12];
		SetUpCharacters ();
		for( var i = 0;i < Pans.Length; i++)
		{
			// At pans 5, 6 and 7 the third, second and first placed models get a LobbyAI. Each
			// keeps its spawn x (-2, 2, 0) and has TraveltoPos z set to 3.
			if(i == 5)
			{
				rep[2].gameObject.AddComponent(typeof(LobbyAI));
				((LobbyAI)(rep[2].GetComponent(typeof(LobbyAI)))).locked = true;
				((LobbyAI)(rep[2].GetComponent(typeof(LobbyAI)))).cantRun = true;
				((LobbyAI)(rep[2].GetComponent(typeof(LobbyAI)))).TraveltoPos = new Vector3(-2,1,3);
			}
			if(i == 6)
			{
				rep[1].gameObject.AddComponent(typeof(LobbyAI));
				((LobbyAI)(rep[1].GetComponent(typeof(LobbyAI)))).locked = true;
				((LobbyAI)(rep[1].GetComponent(typeof(LobbyAI)))).cantRun = true;
				((LobbyAI)(rep[1].GetComponent(typeof(LobbyAI)))).TraveltoPos = new Vector3(2,1,3);
			}
			if(i == 7)
			{
				rep[0].gameObject.AddComponent(typeof(LobbyAI));
				((LobbyAI)(rep[0].GetComponent(typeof(LobbyAI)))).locked = true;
				((LobbyAI)(rep[0].GetComponent(typeof(LobbyAI)))).cantRun = true;
				((LobbyAI)(rep[0].GetComponent(typeof(LobbyAI)))).TraveltoPos = new Vector3(0,1,3);
			}
			// Waiting on each Play coroutine runs the pans one after another.
			yield return (StartCoroutine(Play(transform, Pans[i])));
		}
		// Reached only after the last pan, so the standings fade in even without input.
		skipScene = true;
	}

	public virtual void SetUpCharacters()
	{
		// Spawn Racers
		for( int i = 0; i < 12; i++)
		{
			// rep[i] holds the model for finishing slot i, which Start later indexes.
			rep[i] = SpawnCharacter(rm.SPRacers[i].Character, rm.SPRacers[i].Hat, i);
		}

	}

	public virtual Transform SpawnCharacter(int character, int hat, int pos)
	{

		//pick where to stand
		Vector3 SpawnPos = new Vector3();
		Vector3 Rot = new Vector3();
		//front row
		if(pos < 3)
		{
			// Slots 0–2 stand in the front row at z -21, facing along +z.
			if(pos == 0)
				SpawnPos = new Vector3(0, 1, -21);
			if(pos == 1)
				SpawnPos = new Vector3(2, 1, -21);
			if(pos == 2)
				SpawnPos = new Vector3(-2, 1, -21);
			Rot = new Vector3(0, 0, 0);
		}
		//left side
		else if (pos > 6)
		{
			// Slots 7–11 go on the left, facing +90. z = (pos%5)*-2 gives 7→-4, 8→-6, 9→-8, 10→0,
			// 11→-2.
			SpawnPos = new Vector3(-4, 1, (pos%5)*-2);
			Rot = new Vector3(0, 90, 0);
		}
		else
		{
			// Slots 3–6 go on the right, facing -90. z = (pos%4)*-2 gives 3→-6, 4→0, 5→-2, 6→-4.
			SpawnPos = new Vector3(4, 1, (pos%4)*-2);
			Rot = new Vector3(0, -90, 0);
		}

		
		
		//add character
		Transform newCharacter = (Transform)Object.Instantiate(gd.Characters[character].CharacterModel_Standing, SpawnPos, Quaternion.Euler(Rot));
		//add hat
		if(hat != 0)
		{
			// A hat of 0 means none. Otherwise the hat is moved onto the model's first QA object
			// and parented to it so it follows that object.
			Transform newHat = (Transform)Object.Instantiate(gd.Hats[hat].Model, newCharacter.position, Quaternion.identity);
			newHat.position = ((QA)newCharacter.GetComponent(typeof(QA))).objects[0].position;
			newHat.rotation = ((QA)newCharacter.GetComponent(typeof(QA))).objects[0].rotation;
			newHat.parent = ((QA)newCharacter.GetComponent(typeof(QA))).objects[0];
		}
		
		// Every model outside the top three claps.
		if(pos > 2)
			((Animator)newCharacter.GetComponent(typeof(Animator))).SetBool("Clap", true);
		return newCharacter;
	}

	public virtual IEnumerator Play(Transform cam, CameraPoint Clip)
	{
		// Uses real time, so the pan is unaffected by Time.timeScale. A TravelTime of zero or less
		// skips the loop, leaving the camera where it is.
		float startTime = Time.realtimeSinceStartup;
		while((Time.realtimeSinceStartup - startTime) < Clip.TravelTime)  
		{

			
			
			// The fraction runs from 0 toward 1 as time passes: 1 s into a 4 s clip places the
			// camera a quarter of the way.
			cam.position = Vector3.Lerp(Clip.StartPoint, Clip.EndPoint, (Time.realtimeSinceStartup - startTime) / Clip.TravelTime);
			cam.rotation = Quaternion.Slerp(Quaternion.Euler(Clip.StartRotation), Quaternion.Euler(Clip.EndRotation), ((Time.realtimeSinceStartup)- startTime) / Clip.TravelTime);
			
			yield return null;
		}
	}
	
	public virtual string CalculateRank()
	{
		int HumanPos = 0;
		for (var i = 0; i < rm.SPRacers.Length; i++) {
						if (rm.SPRacers [i].Human && rm.SPRacers [i].HumanID == 0) {
								HumanPos = i;
								i = 13;
						}	
				}
		string rank = "No Rank";
		// Ranks come from the human's slot. Exactly 60 points at slot 0 gives Perfect, and slots
		// beyond 2 keep "No Rank".
		if(HumanPos == 0)
		{

			if(rm.SPRacers[HumanPos].points == 60)
				rank = "Perfect";
			else
				rank = "Gold";
		}
		if(HumanPos == 1)
		{
			rank = "Silver";

		}
		if(HumanPos == 2)
		{
			rank = "Bronze";
		}
		return rank;
	}

	public virtual void OutLineLabel(Rect pos, string text, float Distance, Color Colour)
	{
		// Distance is clamped to at least 1 so the outline never collapses onto the text.
		Distance = Mathf.Clamp(Distance,1, Mathf.Infinity);
		
		GUIStyle backStyle = new GUIStyle(GUI.skin.GetStyle("Label"));
		backStyle.normal.textColor = Colour;
		// Four copies shifted right, down, left and up in Colour form the outline.
		GUI.Label(new Rect(pos.x+Distance,pos.y, pos.width, pos.height), text, backStyle);
		GUI.Label(new Rect(pos.x,pos.y+Distance, pos.width, pos.height), text, backStyle);
		GUI.Label(new Rect(pos.x-Distance,pos.y, pos.width, pos.height), text, backStyle);
		GUI.Label(new Rect(pos.x,pos.y-Distance, pos.width, pos.height), text, backStyle);
		
		GUIStyle frontStyle = new GUIStyle(GUI.skin.GetStyle("Label"));
		// The front label keeps the skin's text colour but takes Colour's alpha, so it fades with
		// the outline.
		float alpha = Colour.a;
		Color textColour = frontStyle.normal.textColor;
		textColour.a = alpha;
		frontStyle.normal.textColor = textColour;
		GUI.Label(pos, text, frontStyle);
	}
}
