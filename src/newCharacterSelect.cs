/*
 * Runs a multi-step loadout menu for up to four local players: a character grid, then a hat grid,
 * then a kart and wheel picker, with each player's picks kept in choice[i]. OnGUI draws the grids
 * and cursors, reads each controller in im.c, edits choice and ready, and advances state once
 * every active player is ready. FixedUpdate compares choice with the loaded* arrays and respawns
 * the preview model on Platforms[i] when they differ. It also eases each platform camera's
 * viewport into a layout for the current player count. Start has to run first, because
 * ResetEverything allocates the per-player arrays that both loops index. When state reaches 3, the
 * choices go to gd.currentChoices and the menu hides itself.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class newCharacterSelect : MonoBehaviour{

// state values: 0 - character; 1 - hat; 2 - kart.

public int state;

/// <summary>
/// Rate at which a cursor eases toward its grid cell, multiplied by Time.deltaTime in the Lerp
/// factor.
/// </summary>
public float cursorSpeed = 2.5f;
/// <summary>
/// Degrees per second of preview spin at full "Rotate" input; with 15 and a 0.02 s fixed step, one
/// step turns 0.3 degrees.
/// </summary>
public float rotSpeed = 15;

/// <summary>
/// One entry per player slot, and each must have child objects named "Spawn" and "Camera", which
/// FindChild looks up by name.
/// </summary>
public Transform[] Platforms;

/// <summary>
/// While true, no input is read, the panel slides out to the left and every platform camera slides
/// off to the right.
/// </summary>
public bool hidden;

/// <summary>
/// Per-player loadout that the menu edits, indexed by controller position in im.c.
/// </summary>
LoadOut[] choice;
/// <summary>
/// ready marks a player as done with the current state; kartSelected records whether the player's
/// kart-screen focus has moved from the kart to the wheel.
/// </summary>
bool[] ready, kartSelected;
/// <summary>
/// Fractional grid column (x) and row (y) of each cursor, eased toward the chosen cell so the
/// cursor glides between icons.
/// </summary>
Vector2[] cursorPosition;
/// <summary>
/// Set after one grid step and cleared only when both axes return to zero, so holding a stick moves
/// one cell instead of one cell per frame.
/// </summary>
public bool[] inputLock;

/// <summary>
/// Number of grid rows needed for gd.Characters at five icons per row, and it is also used as the
/// row limit for the hat grid.
/// </summary>
int choicesPerColumn;

/// <summary>
/// What is currently spawned on each platform; -1 matches no valid index, so it forces FixedUpdate
/// to spawn a model.
/// </summary>
int[] loadedCharacter, loadedHat, loadedKart, loadedWheel;
Transform[] loadedModels;

CurrentGameData gd;
InputManager im;

/// <summary>
/// Width of one square icon; five icons span half the screen.
/// </summary>
float iconWidth;

/// <summary>
/// Horizontal offset of the selection panel, animated by HideTitles between 10 (shown) and minus
/// six icon widths (off screen).
/// </summary>
public float hiddenFloat;

/// <summary>
/// Records which way the panel last slid, so OnGUI starts HideTitles only once per change of
/// hidden.
/// </summary>
bool animated;
/// <summary>
/// Seconds the panel slide takes.
/// </summary>
public float scrollTime = 0.5f;

 /// <summary>
 /// Finds the shared game data and input components on the "GameData" object, then builds fresh
 /// per-player state with every loaded* entry set to -1.
 /// </summary>
 IEnumerator Start(){
	gd = (CurrentGameData)GameObject.Find("GameData").GetComponent(typeof(CurrentGameData));
	im = (InputManager)GameObject.Find("GameData").GetComponent(typeof(InputManager));
        hiddenFloat = -(iconWidth * 6);
	
	// For example, a 1920-pixel screen gives 1920 / 2 / 5 = 192-pixel icons.
	iconWidth = Screen.width/2f/ 5;
	
	choice = new LoadOut[4];
	loadedModels = new Transform[4];
	
	// Must run before the loop, because it allocates the loaded* arrays the loop writes; it sets
	// state to 2, which the assignment below replaces with 0.
	ResetEverything();
	for (int i = 0; i < 4; i ++){
		choice[i] = new LoadOut();
		loadedCharacter[i] = -1;
                loadedHat[i] = -1;
                loadedKart[i] = -1;
                loadedWheel[i] = -1;
	}

	state = 0;
	yield return new WaitForSeconds(0.5f);
}

 /// <summary>
 /// Keeps each player's 3D preview in step with their current choice, and eases the platform camera
 /// viewports toward a layout for the player count.
 /// </summary>
 void FixedUpdate(){
	Quaternion q = default(Quaternion);
	if (!hidden){
		for (int i = 0; i < im.c.Length; i ++){
			if (state == 0){

				// Player joining (allowedToChange) stays enabled only on the character screen and
				// never for TimeTrial races; OnGUI turns it off on the hat screen.
				if (((SinglePlayer_Script)gd.transform.GetComponent(typeof(SinglePlayer_Script))).type != RaceStyle.TimeTrial)im.allowedToChange = true;
				else im.allowedToChange = false;

				// Respawns only when the choice changes, carrying over the old model's rotation so
				// the preview keeps facing the way the player turned it.
				if (loadedCharacter[i] != choice[i].character) {
					Quaternion rot = new Quaternion();
					if (loadedModels[i] != null) {
						rot = loadedModels[i].rotation;
						Destroy(loadedModels[i].gameObject);
					} else rot = Quaternion.identity;
					
					// A locked character leaves the platform empty, but loadedCharacter is still
					// updated, so the spawn is not retried every step.
					if (gd.Characters[choice[i].character].Unlocked == true) {
						loadedModels[i] = (Transform)(Instantiate(gd.Characters[choice[i].character].CharacterModel_Standing, Platforms[i].FindChild("Spawn").position, rot));
						// Kinematic, so physics cannot make the preview model fall or drift.
						loadedModels[i].rigidbody.isKinematic = true;
					}
					loadedCharacter[i] = choice[i].character;
				}
				// Spins the preview about the world up axis from the player's "Rotate" input,
				// scaled by the fixed step so the speed does not depend on the step rate.
				if (loadedModels[i] != null) loadedModels[i].Rotate(Vector3.up, -im.c[i].GetInput("Rotate") * Time.fixedDeltaTime * rotSpeed);
			}
			if (state == 1) {
				if (loadedHat[i] != choice[i].hat) {
					Quaternion rot = loadedModels[i].rotation;
					if (loadedModels[i] != null) Destroy(loadedModels[i].gameObject);
					// A fresh character model is spawned for each hat change, so the previous hat
					// goes away with the destroyed model.
					loadedModels[i] = (Transform)(Instantiate(gd.Characters[choice[i].character].CharacterModel_Standing, Platforms[i].FindChild("Spawn").position, rot));
					loadedModels[i].rigidbody.isKinematic = true;
					if (gd.Hats[choice[i].hat].Unlocked == true && gd.Hats[choice[i].hat].Model != null){
						Transform newHat = (Transform)(Instantiate(gd.Hats[choice[i].hat].Model, loadedModels[i].position, Quaternion.identity));
  						// The QA component's first object acts as the hat anchor: the hat takes
  						// its pose and is parented to it, so it follows the model's spin and is
  						// destroyed with it.
  						if (((QA)loadedModels[i].GetComponent(typeof(QA))).objects[0] !=null){
  							newHat.position = ((QA)loadedModels[i].GetComponent(typeof(QA))).objects[0].position;
  							newHat.rotation = ((QA)loadedModels[i].GetComponent(typeof(QA))).objects[0].rotation;
  							newHat.parent = ((QA)loadedModels[i].GetComponent(typeof(QA))).objects[0];
  						}
					}
					loadedHat[i] = choice[i].hat;
				}
				if (loadedModels[i] != null) loadedModels[i].Rotate(Vector3.up, -im.c[i].GetInput("Rotate") * Time.fixedDeltaTime * rotSpeed);
			}
			if (state == 2) {
				// A change of either the kart or the wheel rebuilds the whole display kart.
				if (loadedKart[i] != choice[i].kart || loadedWheel[i] != choice[i].wheel) {
                    if (loadedModels[i] != null) {
                        q = loadedModels[i].rotation;
                        Destroy(loadedModels[i].gameObject);
                    }


                    KartMaker kartMaker = (KartMaker)gd.transform.GetComponent(typeof(KartMaker));

                    // The character and hat are passed along as well, so the display kart shows
                    // the full loadout chosen so far.
                    loadedModels[i] = kartMaker.SpawnKart(KartType.Display, choice[i].kart, choice[i].wheel, choice[i].character, choice[i].hat);

                    // Placed one unit above the spawn point.
                    loadedModels[i].position = Platforms[i].FindChild("Spawn").position + Vector3.up;
                    loadedModels[i].rotation = q;

					loadedKart[i] = choice[i].kart;
					loadedWheel[i] = choice[i].wheel;
				}
				if (loadedModels[i] != null) loadedModels[i].Rotate(Vector3.up, -im.c[i].GetInput("Rotate") * Time.fixedDeltaTime * rotSpeed);
			}
		}
	}
	
	//Camera Rect States
	Vector4 startRect = new Vector4();
	Vector4 toRect = new Vector4();
	Vector4 lerpRect = new Vector4();
	
	Camera cam = null;
	
	// Each platform with no player (and every platform while hidden) has its viewport x eased
	// toward 1.5, which slides it past the right screen edge.
	if (im.c.Length == 0 || hidden) {
		cam = Platforms[0].FindChild("Camera").camera;
		startRect = new Vector4(cam.rect.x, cam.rect.y, cam.rect.width, cam.rect.height);
		toRect = new Vector4(1.5f, 0, startRect.z, startRect.w);
		// In FixedUpdate, Time.deltaTime returns the fixed step, so at 50 steps per second the
		// rect covers a tenth of the remaining distance each step.
		lerpRect = Vector4.Lerp(startRect, toRect, Time.deltaTime * 5);
		cam.rect = new Rect(lerpRect.x, lerpRect.y, lerpRect.z, lerpRect.w);
	}
	
	
	// Platform 1 is unused when there are fewer than two players; the next two blocks apply the
	// same rule for three and four players.
	if (im.c.Length <= 1 || hidden){
		cam = Platforms[1].FindChild("Camera").camera;
                startRect = new Vector4(cam.rect.x, cam.rect.y, cam.rect.width, cam.rect.height);
                toRect = new Vector4(1.5f, 0, startRect.z, startRect.w);
                lerpRect = Vector4.Lerp(startRect, toRect, Time.deltaTime * 5);
                cam.rect = new Rect(lerpRect.x, lerpRect.y, lerpRect.z, lerpRect.w);
	}
	if (im.c.Length <= 2 || hidden){
		cam = Platforms[2].FindChild("Camera").camera;
                startRect = new Vector4(cam.rect.x, cam.rect.y, cam.rect.width, cam.rect.height);
                toRect = new Vector4(1.5f, 0, startRect.z, startRect.w);
                lerpRect = Vector4.Lerp(startRect, toRect, Time.deltaTime * 5);
                cam.rect = new Rect(lerpRect.x, lerpRect.y, lerpRect.z, lerpRect.w);
	}
	if (im.c.Length <= 3 || hidden){
		cam = Platforms[3].FindChild("Camera").camera;
                startRect = new Vector4(cam.rect.x, cam.rect.y, cam.rect.width, cam.rect.height);
                toRect = new Vector4(1.5f, 0, startRect.z, startRect.w);
                lerpRect = Vector4.Lerp(startRect, toRect, Time.deltaTime * 5);
                cam.rect = new Rect(lerpRect.x, lerpRect.y, lerpRect.z, lerpRect.w);
	}
	
	
	// Active players share the right half of the screen, since the selection panel fills the left
	// half.
	if (!hidden){
		// One player: the whole right half (x 0.5, width 0.5, full height).
		if (im.c.Length == 1) {
			cam = Platforms[0].FindChild("Camera").camera;
			startRect = new Vector4(cam.rect.x, cam.rect.y, cam.rect.width, cam.rect.height);
			toRect = new Vector4(0.5f, 0f, 0.5f, 1.0f);
			lerpRect = Vector4.Lerp(startRect, toRect, Time.deltaTime * 5);
			cam.rect = new Rect(lerpRect.x, lerpRect.y, lerpRect.z, lerpRect.w);
		}
		// Two players: right half split top and bottom, with player one on top because viewport y
		// counts up from the bottom.
		if (im.c.Length == 2) {
			cam = Platforms[0].FindChild("Camera").camera;
			startRect = new Vector4(cam.rect.x, cam.rect.y, cam.rect.width, cam.rect.height);
			toRect = new Vector4(0.5f, 0.5f, 0.5f, 0.5f);
			lerpRect = Vector4.Lerp(startRect, toRect, Time.deltaTime * 5);
			cam.rect = new Rect(lerpRect.x, lerpRect.y, lerpRect.z, lerpRect.w);
			
			cam = Platforms[1].FindChild("Camera").camera;
			startRect = new Vector4(cam.rect.x, cam.rect.y, cam.rect.width, cam.rect.height);
			toRect = new Vector4(0.5f, 0f, 0.5f, 0.5f);
			lerpRect = Vector4.Lerp(startRect, toRect, Time.deltaTime * 5);
			cam.rect = new Rect(lerpRect.x, lerpRect.y, lerpRect.z, lerpRect.w);
		}
		// Three players: quarter-screen tiles in the right half, two on top and one below.
		if (im.c.Length == 3) {
			cam = Platforms[0].FindChild("Camera").camera;
			startRect = new Vector4(cam.rect.x, cam.rect.y, cam.rect.width, cam.rect.height);
			toRect = new Vector4(0.5f, 0.5f, 0.25f, 0.5f);
			lerpRect = Vector4.Lerp(startRect, toRect, Time.deltaTime * 5);
			cam.rect = new Rect(lerpRect.x, lerpRect.y, lerpRect.z, lerpRect.w);
	
			cam = Platforms[1].FindChild("Camera").camera;
			startRect = new Vector4(cam.rect.x, cam.rect.y, cam.rect.width, cam.rect.height);
			toRect = new Vector4(0.75f, 0.5f, 0.25f, 0.5f);
			lerpRect = Vector4.Lerp(startRect, toRect, Time.deltaTime * 5);
			cam.rect = new Rect(lerpRect.x, lerpRect.y, lerpRect.z, lerpRect.w);
	
			cam = Platforms[2].FindChild("Camera").camera;
			startRect = new Vector4(cam.rect.x, cam.rect.y, cam.rect.width, cam.rect.height);
			toRect = new Vector4(0.5f, 0f, 0.25f, 0.5f);
			lerpRect = Vector4.Lerp(startRect, toRect, Time.deltaTime * 5);
			cam.rect = new Rect(lerpRect.x, lerpRect.y, lerpRect.z, lerpRect.w);
		}
		// Four players: the same quarters, with player four bottom right.
		if (im.c.Length == 4) {
			cam = Platforms[0].FindChild("Camera").camera;
			startRect = new Vector4(cam.rect.x, cam.rect.y, cam.rect.width, cam.rect.height);
			toRect = new Vector4(0.5f, 0.5f, 0.25f, 0.5f);
			lerpRect = Vector4.Lerp(startRect, toRect, Time.deltaTime * 5);
			cam.rect = new Rect(lerpRect.x, lerpRect.y, lerpRect.z, lerpRect.w);
	
			cam = Platforms[1].FindChild("Camera").camera;
			startRect = new Vector4(cam.rect.x, cam.rect.y, cam.rect.width, cam.rect.height);
			toRect = new Vector4(0.75f, 0.5f, 0.25f, 0.5f);
			lerpRect = Vector4.Lerp(startRect, toRect, Time.deltaTime * 5);
			cam.rect = new Rect(lerpRect.x, lerpRect.y, lerpRect.z, lerpRect.w);
	
			cam = Platforms[2].FindChild("Camera").camera;
			startRect = new Vector4(cam.rect.x, cam.rect.y, cam.rect.width, cam.rect.height);
			toRect = new Vector4(0.5f, 0f, 0.25f, 0.5f);
			lerpRect = Vector4.Lerp(startRect, toRect, Time.deltaTime * 5);
			cam.rect = new Rect(lerpRect.x, lerpRect.y, lerpRect.z, lerpRect.w);
	
			cam = Platforms[3].FindChild("Camera").camera;
			startRect = new Vector4(cam.rect.x, cam.rect.y, cam.rect.width, cam.rect.height);
			toRect = new Vector4(0.75f, 0f, 0.25f, 0.5f);
			lerpRect = Vector4.Lerp(startRect, toRect, Time.deltaTime * 5);
			cam.rect = new Rect(lerpRect.x, lerpRect.y, lerpRect.z, lerpRect.w);
		}
	}
}



 /// <summary>
 /// Slides the panel offset from shown to hidden or back over scrollTime seconds. It uses real
 /// time, so the slide runs even when Time.timeScale is changed, and it snaps to the exact end
 /// value afterwards.
 /// </summary>
 IEnumerator HideTitles (bool hide) {
	float startTime = Time.realtimeSinceStartup;

	float toScroll;
	float fromScroll;

	if (hide) {
		toScroll = -(iconWidth * 6);
		fromScroll = 10;
	} else {
		toScroll = 10;
		fromScroll = -(iconWidth * 6);
	}
	
	while (Time.realtimeSinceStartup - startTime < scrollTime){
		// Progress is elapsed time divided by scrollTime; halfway through a 0.5 s slide the offset
		// is midway between the two ends.
		hiddenFloat = Mathf.Lerp(fromScroll, toScroll, (Time.realtimeSinceStartup - startTime)/scrollTime);
		yield return null;
	}
	if (hide) hiddenFloat = -(iconWidth * 6);
	else hiddenFloat = 10;
}

 /// <summary>
 /// Draws the panel and the grid for the current state, applies each controller's input to choice
 /// and ready, and moves state forward when every player is ready or back when a player cancels.
 /// </summary>
 void OnGUI(){
	// Font size is the average screen side divided by 30; for example, 1920x1080 gives 1500 / 30 =
	// 50.
	float fontSize = (Screen.height + Screen.width)/2f/30f;
	GUI.skin = (GUISkin)Resources.Load("GUISkins/Main Menu", typeof(GUISkin));
	
	GUI.skin.label.fontSize = (int)(fontSize);
	
	GUI.skin.customStyles[4].fontSize = (int)(fontSize);
	
	// Starts a slide only when hidden differs from the last animated direction.
	if (hidden) {
		if (!animated){
			StartCoroutine(HideTitles(true));
			animated = true;
		}
	}
	else if (animated) {
		StartCoroutine(HideTitles(false));
		animated = false;
	}
	
	GUI.skin = (GUISkin)Resources.Load("GUISkins/Main Menu", typeof(GUISkin));
	
	Texture2D choiceTitle = null;
	
	iconWidth = Screen.width/2f/5;

	// Space left above the grid for the title image, one fifteenth of the screen width (128 pixels
	// at 1920 wide).
	float addDown = Screen.width/3f/1000f * 200f;

	Texture2D paper = (Texture2D)Resources.Load("UI Textures/GrandPrix Positions/Backing2", typeof(Texture2D));
	
	float height = iconWidth * 6 + 10;
	// The backing spans five icons plus margins and moves with hiddenFloat, so it slides together
	// with the icons.
	GUI.DrawTexture(new Rect(hiddenFloat + 10, Screen.height/2f - height/2f + addDown, iconWidth*5 + 20, height - addDown), paper);
	float top = Screen.height/2f - height/2f + 10 + addDown;
	
	if (!hidden){
		bool selected = false;
		bool cancel = false;
		
		if (state == 0) {
			choiceTitle = (Texture2D)Resources.Load("UI Textures/New Character Select/char", typeof(Texture2D));
			// The prompt shows while connected joysticks plus the keyboard outnumber the active
			// controllers and there is room for another player.
			if (Input.GetJoystickNames().Length + 1 > im.c.Length && im.c.Length < 4) {
				OutLineLabel(new Rect(Screen.width/2f, Screen.height-fontSize*2, Screen.width/2f, fontSize), "Multiple Controllers Detected", 2);
				OutLineLabel(new Rect(Screen.width/2f, Screen.height-fontSize, Screen.width/2f, fontSize), "Press Start to Join", 2);
			}
			
			int k = 0;
			// Lays the icons out row by row, five per row; k equals j * 5 + i, so it is the index
			// of the icon being drawn.
			for (int j = 0; j < choicesPerColumn; j ++) {
				for (int i = 0; i < 5; i ++) {
					if (j * 5 + i < gd.Characters.Length){
						Rect choiceRect = new Rect(hiddenFloat + 20 + i * iconWidth, top + j * iconWidth, iconWidth, iconWidth);
						Texture2D icon = null;
						if (gd.Characters[k].Unlocked == true) icon = gd.Characters[k].Icon;
						else icon = (Texture2D)Resources.Load("UI Textures/Character Icons/question_mark", typeof(Texture2D));
						GUI.DrawTexture(choiceRect, icon);
						
						// A keyboard-and-mouse player picks by hovering: the icon under the
						// pointer becomes their choice unless they are already ready.
						for (int q = 0; q < im.c.Length; q++) if (im.c[q].inputName == "Key_" && im.WithinBounds(choiceRect, false) && !ready[q]) choice[q].character = k;
						
						k++;
					} else break;
				}
			}
			
			for (int i = 0; i < im.c.Length; i ++) {
				float down;
				if (!hidden) {
					down = im.c[i].GetInput("Submit");
                                	selected = (down == 0) ? false : true;
                                	float back = im.c[i].GetInput("Cancel");
                               		cancel = (back == 0) ? false : true;
				}
				
				int num = choice[i].character;
				// Converts the index to a column and row; for example, index 7 is column 2, row 1.
				Vector2 pos = new Vector2(num%5, num/5);
				cursorPosition[i] = Vector2.Lerp(cursorPosition[i], pos, Time.deltaTime * cursorSpeed);
				Rect cursorRect = new Rect(hiddenFloat + 20 + cursorPosition[i].x * iconWidth, top + cursorPosition[i].y * iconWidth, iconWidth, iconWidth);
				Texture2D cursor = (Texture2D)Resources.Load("UI Textures/Cursors/Cursor_" + i, typeof(Texture2D));
				GUI.DrawTexture(cursorRect, cursor);

                           

				// Releases the step lock once the stick is centred, before this frame's movement
				// is handled.
				if (im.c[i].GetInput("Horizontal") == 0 && im.c[i].GetInput("Vertical") == 0) inputLock[i] = false;
				if (!ready[i]) {
					if (im.c[i].GetInput("Horizontal") != 0 && !inputLock[i]) {
						inputLock[i] = true;
						float dir = Mathf.Sign(im.c[i].GetInput("Horizontal"));
						int maxX;
						// maxX is the number of icons in the cursor's row; with 12 characters, row
						// 2 holds 12 - 10 = 2.
						if ((pos.y+1) * 5 <= gd.Characters.Length){
							maxX = 5;
						}
						else maxX = (int)(gd.Characters.Length - pos.y  * 5);;

						// Horizontal moves wrap inside the row: with 12 characters, right from 11
						// passes the row end and goes to 10, and left from 10 goes to 10 + 2 - 1 =
						// 11.
						if (choice[i].character + dir >= pos.y  * 5 + maxX|| choice[i].character + dir < pos.y  * 5){
							if (!(choice[i].character + dir < pos.y  * 5)){
								choice[i].character = (int)(pos.y  * 5);
							} else choice[i].character = (int)(pos.y  * 5 + maxX - 1);
						}
						else choice[i].character = (int)(choice[i].character + dir);
					}
					if (im.c[i].GetInput("Vertical") != 0 && !inputLock[i]) {
						inputLock[i] = true;
						// The sign is flipped, so positive Vertical (up) gives a negative dir and
						// moves up a row, while negative Vertical moves down.
						float dir = -Mathf.Sign(im.c[i].GetInput("Vertical"));
						if (dir > 0) {
							// Moving down from the last row, or onto an empty cell, wraps to the
							// same column in the top row; with 12 characters, down from 8 goes to
							// 3.
							if (pos.y == choicesPerColumn-1 || choice[i].character + 5 >= gd.Characters.Length) { choice[i].character = (int)(dir * (choice[i].character%5));}
							else choice[i].character = (int)(choice[i].character + dir * 5);
						}
						if (dir < 0) {
							// Moving up from the top row wraps to the bottom, with the final
							// NumClamp turning the result back into a valid index: with 12
							// characters, up from 1 gives -1, which wraps to 11, and up from 3
							// gives -4, which wraps to 8.
							if (pos.y == 0) { if (choice[i].character  >= gd.Characters.Length%5) choice[i].character = choice[i].character - 5; choice[i].character = (int)(choice[i].character + dir * (gd.Characters.Length%5));}
							else choice[i].character = (int)(choice[i].character + dir * 5);
						}
					}
					// Only unlocked characters can be confirmed, and the character's selection
					// sound plays if it has one.
					if (selected && gd.Characters[choice[i].character].Unlocked == true) {
						if (gd.Characters[choice[i].character].selectedSound != null) audio.PlayOneShot(gd.Characters[choice[i].character].selectedSound, 10);
						ready[i] = true;
					}
					
					// Cancel while not ready leaves the whole menu: it clears readiness, hands
					// control back to Main_Menu and hides this panel.
					if (cancel) {
						Resetready();
						((Main_Menu)gameObject.transform.GetComponent(typeof(Main_Menu))).Return();
						hidden = true;
					}
				} else if (cancel) ready[i] = false;

				// Wraps the index into range, so -1 becomes the last character.
				choice[i].character = NumClamp(choice[i].character, 0, gd.Characters.Length);
			}
		}


		if (state == 1) {
			// Player joining is turned off from the hat screen onward.
			im.allowedToChange = false;
			choiceTitle = (Texture2D)Resources.Load("UI Textures/New Character Select/hat", typeof(Texture2D));
			
			int k = 0;
			for (int j = 0; j < choicesPerColumn; j ++) {
				for (int i = 0; i < 5; i ++) {
					if (j * 5 + i < gd.Hats.Length){
						// The hat grid follows the same layout and navigation rules as the
						// character grid, but its rects have no hiddenFloat offset.
						Rect r1 = new Rect(20 + i * iconWidth, top + j * iconWidth, iconWidth, iconWidth);
						Texture2D icon = null;
						if (gd.Hats[k].Unlocked == true) icon = gd.Hats[k].Icon;
						else icon = (Texture2D)Resources.Load("UI Textures/Character Icons/question_mark", typeof(Texture2D));
						GUI.DrawTexture(r1, icon);
						for (int q = 0; q < im.c.Length; q++) if (im.c[q].inputName == "Key_" && im.WithinBounds(r1, false) && !ready[q]) choice[q].hat = k;
						
						k++;
					} else break;
				}
			}
			
			for (int i = 0; i < im.c.Length; i ++) {
				float down;
				
				if (!hidden) {
					down = im.c[i].GetInput("Submit");
					selected = (down == 0) ? false : true;
	                        	float back = im.c[i].GetInput("Cancel");
				       cancel = (back == 0) ? false : true;
				}

				int num = choice[i].hat;
				Vector2 pos = new Vector2(num%5, num/5);
				cursorPosition[i] = Vector2.Lerp(cursorPosition[i], pos, Time.deltaTime * cursorSpeed);
				Rect r2 = new Rect(20 + cursorPosition[i].x * iconWidth, top + cursorPosition[i].y * iconWidth, iconWidth, iconWidth);
				Texture2D cursor = (Texture2D)Resources.Load("UI Textures/Cursors/Cursor_" + i, typeof(Texture2D));
				GUI.DrawTexture(r2, cursor);


				if (!ready[i]) {
					if (im.c[i].GetInput("Horizontal") != 0 && !inputLock[i]) {
						inputLock[i] = true;
						float dir = Mathf.Sign(im.c[i].GetInput("Horizontal"));
						int maxX;
						if ((pos.y+1) * 5 <= gd.Hats.Length){
							maxX = 5;
						}
						else maxX = (int)(gd.Hats.Length - pos.y  * 5);;
						if (choice[i].hat + dir >= pos.y  * 5 + maxX|| choice[i].hat + dir < pos.y  * 5){
							if (!(choice[i].hat + dir < pos.y  * 5)){
								choice[i].hat = (int)(pos.y  * 5);
							} else choice[i].hat = (int)(pos.y  * 5 + maxX - 1);
						}
						else choice[i].hat = (int)(choice[i].hat + dir);
					}
					if (im.c[i].GetInput("Vertical") != 0 && !inputLock[i]) {
						inputLock[i] = true;
						float dir = -Mathf.Sign(im.c[i].GetInput("Vertical"));
						if (dir > 0) {
							if (pos.y == choicesPerColumn-1 || choice[i].hat + 5 >= gd.Hats.Length) choice[i].hat = (int)(dir * (choice[i].hat%5));
							else choice[i].hat = (int)(choice[i].hat + dir * 5);
						}
						if (dir < 0) {
							if (pos.y == 0) {if (choice[i].hat  >= gd.Hats.Length%5) choice[i].hat = choice[i].hat - 5; choice[i].hat = (int)(choice[i].hat + dir * (gd.Hats.Length%5));}
							else choice[i].hat = (int)(choice[i].hat + dir * 5);
						}
					}
					if (selected && gd.Hats[choice[i].hat].Unlocked == true){
						ready[i] = true;
					}
					
					if (cancel) {
						// Cancel while not ready on the hat screen goes back to the character
						// screen.
						Resetready();
						state = 0;
					}
				} else if (cancel) ready[i] = false;

				choice[i].hat = NumClamp(choice[i].hat, 0, gd.Hats.Length);
				// Here the step lock is released after movement has been handled, at the end of
				// the player's turn.
				if (im.c[i].GetInput("Horizontal") == 0 && im.c[i].GetInput("Vertical") == 0) inputLock[i] = false;
			}
		}
		if (state == 2) {
			for (int i = 0; i < im.c.Length; i++){
				// Picks a screen slot for kartSelect: slot 0 for one player, slots 1-2 for two
				// players, and quadrant slots 3-6 for three or four players.
				if (im.c.Length == 1) kartSelect(i, 0);
				if (im.c.Length == 2) kartSelect(i, i+1);
				if (im.c.Length > 2) kartSelect(i, 3+i);
			}
		}
	// State 3 is reached after every player confirms a kart; the loadouts are handed to the game
	// data and the menu hides.
	if (state == 3){
		gd.currentChoices = choice;
		hidden = true;
	}
		
		if (choiceTitle != null) {
			// The title is scaled to a third of the screen width while keeping its aspect ratio.
			float ratio = Screen.width/3f/choiceTitle.width;
			GUI.DrawTexture(new Rect(10, 10, Screen.width/3f, choiceTitle.height * ratio), choiceTitle, ScaleMode.ScaleToFit);
		}
		
		// Advances to the next state only when every active controller is ready; Resetready also
		// clears loaded*, so FixedUpdate rebuilds the previews for the new state.
		if (im.c.Length > 0) {
			bool allReady = true;
                        for (int i = 0; i < im.c.Length; i++) if (!ready[i]) allReady = false;
                        if (allReady) {
                                Resetready();
                                state ++;
                        }
		} else Resetready();
	}

}


 /// <summary>
 /// Draws one player's kart and wheel picker in a screen slot and handles its input. Arrow clicks
 /// change the kart or wheel directly; otherwise Submit first moves focus from kart to wheel, then
 /// readies the player. Cancel undoes these steps in reverse order.
 /// </summary>
 void kartSelect(int c, int pos) {
	iconWidth = Screen.width/2f/5;
	float addDown = Screen.width/3f/1000f * 200f;
	
	Rect r = new Rect();
	// The panel is split by slot: 0 is the full panel, 1 and 2 are the top and bottom halves, and
	// 3 to 6 are its quarters.
	if (pos == 0) r = new Rect(20, 10 + addDown/2 + Screen.height/2f -(iconWidth*6+10-addDown)/2, iconWidth*5, iconWidth*6+10-addDown - 20);
	if (pos == 1) r = new Rect(20, 10 + addDown/2 + (Screen.height/2f -(iconWidth*6+10-addDown)/2), iconWidth*5, (iconWidth*6+10-addDown)/2 - 20);
	if (pos == 2) r = new Rect(20, 10 + addDown/2 + Screen.height/2f, iconWidth*5, (iconWidth*6+10-addDown)/2 - 20);
	if (pos == 3) r = new Rect(20, 10 + addDown/2 + (Screen.height/2f -(iconWidth*6+10-addDown)/2), (iconWidth*5 + 20)/2 - 20, (iconWidth*6+10-addDown)/2 - 20);
	if (pos == 4) r = new Rect(20 + (iconWidth*5 + 20)/2, 10 + addDown/2 + (Screen.height/2f -(iconWidth*6+10-addDown)/2), (iconWidth*5 + 20)/2 - 20, (iconWidth*6+10-addDown)/2 - 20);
	if (pos == 5) r = new Rect(20, 10 + addDown/2 + Screen.height/2f, (iconWidth*5 + 20)/2 - 20, (iconWidth*6+10-addDown)/2 - 20);
	if (pos == 6) r = new Rect(20 + (iconWidth*5 + 20)/2, 10 + addDown/2 + Screen.height/2f, (iconWidth*5 + 20)/2 - 20, (iconWidth*6+10-addDown)/2 - 20);
	
	// Inside the group, drawing coordinates are relative to r's top-left corner.
	GUI.BeginGroup(r);
	Texture2D k = gd.Karts[choice[c].kart].Icon;
	Texture2D w = gd.Wheels[choice[c].wheel].Icon;
	
	float width = r.width/2;
	// The kart icon's aspect ratio sets the row height used for both icons.
	float ratio = width/k.width;
	
	float height = k.height*ratio;
	Rect kRect = new Rect(0, r.height/2 - height/2, width, height);
	Rect wRect = new Rect(r.width/2, r.height/2 - height/2, width, height);
	
	GUI.DrawTexture(kRect, k, ScaleMode.ScaleToFit);
	GUI.DrawTexture(wRect, w, ScaleMode.ScaleToFit);
	
	Rect r1 = new Rect(0, r.height/2 - height/2 - height/4, width, height/4);
	Rect r2 = new Rect(0, r.height/2 + height/2, width, height/4);
	GUI.DrawTexture(r1, (Texture2D)Resources.Load("UI Textures/New Main Menu/Up_Arrow", typeof(Texture2D)), ScaleMode.ScaleToFit);
	GUI.DrawTexture(r2, (Texture2D)Resources.Load("UI Textures/New Main Menu/Down_Arrow", typeof(Texture2D)), ScaleMode.ScaleToFit);
	
	Rect r3 = new Rect(r.width/2, r.height/2 - height/2 - height/4, width, height/4);
	Rect r4 = new Rect(r.width/2, r.height/2 + height/2, width, height/4);
	// The arrow rects are group-relative, so they are shifted by r's position for the pointer test
	// outside the group.
	bool kUp = im.WithinBounds(new Rect(r.x + r1.x, r.y + r1.y, r1.width, r1.height), false);
	bool kDown = im.WithinBounds(new Rect(r.x + r2.x, r.y + r2.y, r2.width, r2.height), false);
	bool wUp = im.WithinBounds(new Rect(r.x + r3.x, r.y + r3.y, r3.width, r3.height), false);
	bool wDown = im.WithinBounds(new Rect(r.x + r4.x, r.y + r4.y, r4.width, r4.height), false);
	// Clicking an arrow steps the kart or wheel with wraparound, so up from the last kart goes
	// back to kart 0.
	if (kUp && im.c[c].GetInput("Submit") != 0) choice[c].kart = NumClamp(choice[c].kart + 1, 0, gd.Karts.Length);
	if (kDown && im.c[c].GetInput("Submit") != 0) choice[c].kart = NumClamp(choice[c].kart - 1, 0, gd.Karts.Length);
	if (wUp && im.c[c].GetInput("Submit") != 0) choice[c].wheel = NumClamp(choice[c].wheel + 1, 0, gd.Wheels.Length);
	if (wDown && im.c[c].GetInput("Submit") != 0) choice[c].wheel = NumClamp(choice[c].wheel - 1, 0, gd.Wheels.Length);
	
	Texture2D cursor = (Texture2D)Resources.Load("UI Textures/Cursors/Cursor_" + c, typeof(Texture2D));
	if (!kartSelected[c]) GUI.DrawTexture(kRect, cursor);
	else GUI.DrawTexture(wRect, cursor);
	
	GUI.EndGroup();
	
	float down = im.c[c].GetInput("Submit");
        bool selected = (down == 0) ? false : true;
        float back = im.c[c].GetInput("Cancel");
        bool cancel = (back == 0) ? false : true;

	if (im.c[c].GetInput("Horizontal") == 0 && im.c[c].GetInput("Vertical") == 0) inputLock[c] = false;
        // Up (positive Vertical) gives dir -1, and subtracting it adds one to the index of
        // whichever item has focus.
        if (im.c[c].GetInput("Vertical") != 0 && !inputLock[c] && !ready[c]) {
        	inputLock[c] = true;
                float dir = -Mathf.Sign(im.c[c].GetInput("Vertical"));
                if (!kartSelected[c]) {
                	choice[c].kart -= (int)dir;
                	choice[c].kart = NumClamp(choice[c].kart, 0, gd.Karts.Length);
                } else {
			choice[c].wheel -= (int)dir;
			choice[c].wheel = NumClamp(choice[c].wheel, 0, gd.Wheels.Length);

		}
	}
	
	// A Submit that is not on an arrow moves focus from kart to wheel on the first press and
	// readies the player on the second.
	if (selected && !kUp && !kDown && !wUp && !wDown){
		if (!kartSelected[c]){
			kartSelected[c] = true;
		} else {ready[c] = true;
		}
	}
	
        // Each Cancel undoes one step: first readiness, then wheel focus, and finally the kart
        // screen itself, which returns to the hat screen.
        if (cancel) {
                if (ready[c] == true) ready[c] = false;
		else if (kartSelected[c]) kartSelected[c] = false;
                else {
			Resetready();
                        state = 1;
                }
        }
}

 /// <summary>
 /// Clears readiness and kart focus for all four slots and sets every loaded* entry to -1, so the
 /// next FixedUpdate spawns the model for the current state.
 /// </summary>
 void Resetready(){
	for (int i = 0; i < 4; i ++){
		ready[i] = false;
		kartSelected[i] = false;

		loadedCharacter[i] = -1;
		loadedHat[i] = -1;
		loadedKart[i] = -1;
		loadedWheel[i] = -1;
	}
}

/// <summary>
/// Allocates the four-slot per-player arrays and counts grid rows from gd.Characters; it sets state
/// to 2 itself.
/// </summary>
public void  ResetEverything() {
	state = 2;
	ready = new bool[4];
	inputLock = new bool[4];
	kartSelected = new bool[4];
	cursorPosition = new Vector2[4];
	loadedCharacter = new int[4];
	loadedHat = new int[4];
	loadedKart = new int[4];
	loadedWheel = new int[4];
	
	gd = (CurrentGameData)GameObject.Find("GameData").GetComponent(typeof(CurrentGameData));
	
	// Adds one row for each index that starts a new row of five; for example, 12 characters give
	// rows at 0, 5 and 10, so 3.
	for (int i = 0; i < gd.Characters.Length; i ++) if (i % 5 == 0) choicesPerColumn += 1;
}

 /// <summary>
 /// Wraps val into the range min to max - 1 by adding or subtracting the range size; with min 0 and
 /// max 5, 5 becomes 0 and -1 becomes 4.
 /// </summary>
 int NumClamp(int val, int min, int max) {
	while (val > max-1) val -= (max - min);
	while (val < min) val += (max - min);
	return val;
}

 void OutLineLabel (Rect pos, string text, float Distance) { OutLineLabel(pos, text, Distance, Color.black); }
 /// <summary>
 /// Draws text with an outline in Colour (black by default) by drawing it four times, offset by
 /// Distance in each direction, under a centred copy in the skin's own colour.
 /// </summary>
 void OutLineLabel (Rect pos, string text, float Distance, Color Colour){
	// The offset is at least one pixel, so the outline always shows.
	Distance = Mathf.Clamp(Distance, 1, float.PositiveInfinity);
	
	GUIStyle outerStyle = new GUIStyle(GUI.skin.GetStyle("Label"));
	outerStyle.normal.textColor = Colour;
	
	GUI.Label(new Rect(pos.x + Distance, pos.y, pos.width, pos.height), text, outerStyle);
	GUI.Label(new Rect(pos.x, pos.y + Distance, pos.width, pos.height), text, outerStyle);
	GUI.Label(new Rect(pos.x - Distance, pos.y, pos.width, pos.height), text, outerStyle);
	GUI.Label(new Rect(pos.x, pos.y - Distance, pos.width, pos.height), text, outerStyle);
	
	GUIStyle innerStyle = new GUIStyle(GUI.skin.GetStyle("Label"));
	Color innerColour = innerStyle.normal.textColor;
	// The centre text uses the outline colour's alpha, so both parts fade together.
	innerColour.a = Colour.a;
	innerStyle.normal.textColor = innerColour;
	
	GUI.Label(new Rect(pos.x, pos.y, pos.width, pos.height), text, innerStyle);
}

}
