/*
 * Draws a cup-and-track selection menu with immediate-mode GUI and reads the first controller from
 * InputManager to move between cup tabs and track slots. Vertical input switches focus between the
 * cup row and the track row. With GrandPrixOnly set, the track row cannot get focus, and
 * submitting picks track 0 of the chosen cup. Finished passes the chosen cup and track to the
 * server by RPC in a network session, or to SinglePlayer_Script fields offline. Short coroutines
 * clear the stick locks, so holding a stick steps the selection at most once every 0.2 seconds.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class Level_Select : MonoBehaviour{
  /// <summary>
  /// Index into gd.Tournaments; stepping with the horizontal axis wraps it at both ends.
  /// </summary>
  private int currentCup;
  /// <summary>
  /// Stick stepping wraps this within 0 to 3, while mouse hover can set it to any drawn track
  /// index.
  /// </summary>
  private int currentTrack;
  /// <summary>
  /// True while the track row has focus, false while the cup tabs have it.
  /// </summary>
  public bool TypeSelecion = false;
  public bool hidden = true;
  public bool GrandPrixOnly = false;
  private CurrentGameData gd;
  private InputManager im;
  private SinglePlayer_Script sps;
  private bool stickLockH;
  private bool stickLockV;
  private float Alpha;
  public void Awake(){
    // All three components come from the one object named "GameData", and OnGUI uses them on every
    // call, so Awake must find them before any drawing.
    gd = (CurrentGameData) GameObject.Find("GameData").GetComponent(typeof(CurrentGameData));
    im = (InputManager) GameObject.Find("GameData").GetComponent(typeof(InputManager));
    sps = (SinglePlayer_Script) GameObject.Find("GameData").GetComponent(typeof(SinglePlayer_Script));
  }
  public void OnGUI(){
    if(!hidden){
      // Alpha eases toward 1 when shown and toward 0 when hidden, and drawing goes on while
      // hidden, so the menu fades rather than vanishing.
      Alpha = Mathf.Lerp(Alpha,1, Time.deltaTime * 5);
    }else{
      Alpha = Mathf.Lerp(Alpha,0, Time.deltaTime * 5);
    }
    GUI.skin  = ((GUISkin) Resources.Load("GUISkins/Main Menu",typeof(GUISkin)));
    GUI.color = new Color(256,256,256,Alpha);
    bool SubmitDown = false;
    bool BackDown = false;
    // Input is read only while the menu is visible, and any nonzero axis value counts as a press.
    if(!hidden){
      float submitInput = im.c[0].GetInput("Submit");
      SubmitDown = submitInput != 0;
      float cancelInput = im.c[0].GetInput("Cancel");
      BackDown = cancelInput != 0;
    }
    if(!hidden){
      // stickLockV blocks further vertical flips until ButtonWaitV clears it 0.2 seconds later.
      if(im.c[0].GetInput("Vertical") != 0 && !stickLockV && !GrandPrixOnly){
        stickLockV = true;
        StartCoroutine(ButtonWaitV());
        TypeSelecion = !TypeSelecion;
      }
      // Cancel acts only when a newCharacterSelect sits on the same object. It clears the
      // loadouts, resets character selection and restarts StartSinglePlayer, stopping it first so
      // only one copy runs.
      if(BackDown){
        newCharacterSelect characterSelect = (newCharacterSelect)this.transform.GetComponent(typeof(newCharacterSelect));
        if(characterSelect != null){
          gd.currentChoices = new LoadOut[0];
          ((newCharacterSelect)this.transform.GetComponent(typeof(newCharacterSelect))).ResetEverything();
          ((Main_Menu)this.transform.GetComponent(typeof(Main_Menu))).StopCoroutine("StartSinglePlayer");
          ((Main_Menu)this.transform.GetComponent(typeof(Main_Menu))).StartCoroutine("StartSinglePlayer");
        }
      }
      if(TypeSelecion){
        if(im.c[0].GetInput("Horizontal") != 0 && !stickLockH){
          // With currentTrack at 3, pushing right gives 4, which wraps to 0, and pushing left from
          // 0 gives -1, which wraps to 3.
          currentTrack = currentTrack + (int)Mathf.Sign(im.c[0].GetInput("Horizontal"));
          if(currentTrack < 0){
            currentTrack = 3;
          }
          if(currentTrack > 3){
            currentTrack = 0;
          }
          stickLockH = true;
          StartCoroutine(ButtonWaitH());
        }
        if(SubmitDown){
          Finished();
        }
      }else{
        if(im.c[0].GetInput("Horizontal") != 0 && !stickLockH){
          // With 4 cups, pushing left from 0 gives -1, which wraps to Tournaments.Length - 1, that
          // is 3.
          currentCup = currentCup + (int)Mathf.Sign(im.c[0].GetInput("Horizontal"));
          if(currentCup < 0){
            currentCup = gd.Tournaments.Length - 1;
          }
          if(currentCup >= gd.Tournaments.Length){
            currentCup = 0;
          }
          stickLockH = true;
          StartCoroutine(ButtonWaitH());
        }
        if(GrandPrixOnly){
          if(SubmitDown){
            currentTrack = 0;
            Finished();
          }
        }
      }
    }
    Texture2D LevelHolder = (Texture2D) Resources.Load("UI Textures/Level Selection/LevelHolder",typeof(Texture2D));
    Texture2D Selected = (Texture2D) Resources.Load("UI Textures/Level Selection/Selected",typeof(Texture2D));
    Texture2D Tab = (Texture2D) Resources.Load("UI Textures/Level Selection/Tab",typeof(Texture2D));
    Texture2D SelectedTab = (Texture2D) Resources.Load("UI Textures/Level Selection/SelectedTab",typeof(Texture2D));
    // The menu keeps a 75 px margin on each side, and ScreenScale fits the holder texture into
    // that width. A 1430 px screen with a 1280 px wide holder gives a scale of 1.
    float ScreenWidth = Screen.width - 150;
    float ScreenScale = ScreenWidth / LevelHolder.width;
    int MainHeight = (int) (LevelHolder.height * ScreenScale);
    int trackIndex;
    for(trackIndex = 0;trackIndex < gd.Tournaments[currentCup].Tracks.Length; trackIndex++){
      // Slots are 239 by 210 holder pixels, and each slot's x moves on by 238 + 14.5 scaled
      // pixels. At scale 1, track 0 sits at x 89.5 and track 1 at 75 + 29 + 238 = 342.
      Rect Stage = new Rect(75 + (trackIndex + 1) * 14.5f * ScreenScale + trackIndex * 238 * ScreenScale,Screen.height / 2f + 16 * ScreenScale,239 * ScreenScale,210 * ScreenScale);
      GUI.DrawTexture(Stage,gd.Tournaments[currentCup].Tracks[trackIndex].Logo);
      if(TypeSelecion && currentTrack == trackIndex){
        GUI.DrawTexture(Stage,Selected);
      }
      // Hovering a slot selects that track and moves focus to the track row, but not in
      // GrandPrixOnly mode.
      if(!hidden && !GrandPrixOnly && im.WithinBounds(Stage,true)){
        currentTrack = trackIndex;
        TypeSelecion = true;
      }
    }
    // The width is shared among the cups with 10 px gaps, then capped. With ScreenWidth 1280 and 4
    // cups, (1280 - 20 - 40) / 4 = 305 is clamped to (1280 - 140) / 12 = 95.
    int tabSize = (int) ((ScreenWidth - 20 - gd.Tournaments.Length * 10) / gd.Tournaments.Length);
    tabSize = (int) Mathf.Clamp(tabSize,0,(ScreenWidth - 20 - 120) / 12);
    int cupIndex;
    for(cupIndex = 0; cupIndex < gd.Tournaments.Length; cupIndex++){
      // Each tab's bottom edge lies on the screen midline, where the holder's top edge starts.
      Rect cupTab = new Rect(85 + cupIndex * 10 + cupIndex * tabSize,Screen.height / 2f - tabSize,tabSize,tabSize);
      if(currentCup == cupIndex && !TypeSelecion){
        GUI.DrawTexture(cupTab,SelectedTab);
      }else{
        GUI.DrawTexture(cupTab,Tab);
      }
      GUI.DrawTexture(cupTab,gd.Tournaments[cupIndex].Icon);
      // Hovering a tab selects that cup and gives focus back to the cup row, in GrandPrixOnly mode
      // too.
      if(!hidden && im.WithinBounds(cupTab,true)){
        currentCup = cupIndex;
        TypeSelecion = false;
      }
    }
    Rect LevelMenu = new Rect(75,Screen.height / 2,ScreenWidth,MainHeight);
    // The holder is drawn after the slots and tabs, so it lies on top of them.
    GUI.DrawTexture(LevelMenu,LevelHolder);
    if(GrandPrixOnly){
      int rankIndex;
      for(rankIndex = 0;rankIndex < gd.Tournaments.Length; rankIndex++){
        // Shows the last rank stored for the current cup at the index sps.Difficulty.
        string Rank = gd.Tournaments[currentCup].LastRank[sps.Difficulty];
        Rect Pos = new Rect(75, Screen.height / 2 + 10 + MainHeight / 1.5f, ScreenWidth, MainHeight);
        OutLineLabel(Pos,Rank,2, Color.black);
      }
    }

  }
  public void Finished(){
    // A server or client sends the choice to the server, while offline play stores it as nextCup
    // and nextTrack.
    if(Network.isServer || Network.isClient){
      SendRPC();
    }else{
      ((SinglePlayer_Script) GameObject.Find("GameData").GetComponent(typeof(SinglePlayer_Script))).nextCup = currentCup;
      ((SinglePlayer_Script) GameObject.Find("GameData").GetComponent(typeof(SinglePlayer_Script))).nextTrack = currentTrack;
    }
  }
  public void SendRPC(){
    Debug.Log("Send me a RPC");
    // On the host itself this runs its own LevelChoose (Host or Race_Host) at once.
    networkView.RPC("LevelChoose",RPCMode.Server,currentCup,currentTrack);
    ((VotingScreen) this.transform.GetComponent(typeof(VotingScreen) )).hidden = false;
    // Removing this component stops its input and drawing, and the VotingScreen shown above takes
    // its place.
    Destroy(this);
  }
  public bool WithinBounds(Rect Area){
    // Mouse y is flipped into GUI space, whose origin is top-left, by Screen.height - y, and
    // points on an edge count as inside.
    return !(Input.mousePosition.x < Area.x) && !(Input.mousePosition.x > Area.x + Area.width) && !(Screen.height - Input.mousePosition.y < Area.y) && !(Screen.height - Input.mousePosition.y > Area.y + Area.height);
  }
  public IEnumerator ButtonWaitH(){

    yield return new WaitForSeconds(0.2f);
    stickLockH = false;
  }
  public IEnumerator ButtonWaitV(){

    yield return new WaitForSeconds(0.2f);
    stickLockV = false;
  }
  public void OutLineLabel(Rect pos, string text, float Distance, Color Colour){
    // Distance is raised to at least 1 pixel.
    Distance = Mathf.Clamp(Distance,1,float.PositiveInfinity);
    GUIStyle Black = new GUIStyle(GUI.skin.GetStyle("Label"));
    Black.normal.textColor = Colour;
    // Four offset copies in Colour form the outline. The skin-coloured label is then drawn over
    // them with Colour's alpha, so both fade together.
    GUI.Label(new Rect(pos.x + Distance,pos.y,pos.width,pos.height),text,Black);
    GUI.Label(new Rect(pos.x,pos.y + Distance,pos.width,pos.height),text,Black);
    GUI.Label(new Rect(pos.x - Distance,pos.y,pos.width,pos.height),text,Black);
    GUI.Label(new Rect(pos.x,pos.y - Distance,pos.width,pos.height),text,Black);
    GUIStyle Front = new GUIStyle(GUI.skin.GetStyle("Label"));
    Color frontColour = Front.normal.textColor;
    frontColour.a = Colour.a;
    Front.normal.textColor = frontColour;
    GUI.Label(pos,text,Front);
  }
}
