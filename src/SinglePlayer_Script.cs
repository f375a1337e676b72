/*
 * On its first Update, starts a single-player race. It loads the chosen track scene from GameData
 * and records the cup and track. If there is no Race_Master on this object, it adds one and fills
 * it with AI racers followed by humans. It then resets the Race_Master's counters and starts its
 * race coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SinglePlayer_Script : MonoBehaviour {
    /// <summary>
    /// These index gd.Tournaments and its Tracks, so they must hold valid indices before the first
    /// Update.
    /// </summary>
    public int nextCup = -1;
    public int nextTrack = -1;
    public int totalRaces;
    public RaceStyle type;
    public int Difficulty;

    private CurrentGameData gd;
    private InputManager im;

    [HideInInspector]
    public bool RaceStarted = false;

    void Awake()
    {
        gd = (CurrentGameData)GameObject.Find("GameData").GetComponent(typeof(CurrentGameData));
        im = (InputManager)GameObject.Find("GameData").GetComponent(typeof(InputManager));
    }

    void Update()
    {
        // The flag keeps the coroutine from being started again on later frames.
        if (RaceStarted == false)
        {
            StartCoroutine(StartRacing());
            RaceStarted = true;
        }
    }

    public IEnumerator StartRacing()
    {
        yield return new WaitForSeconds(0.5f);
        // Application.LoadLevel takes effect at the end of the frame, so the lines after it still
        // run in the current scene.
        Application.LoadLevel(gd.Tournaments[nextCup].Tracks[nextTrack].SceneID);
        gd.currentCup = nextCup;
        gd.currentTrack = nextTrack;
        yield return new WaitForSeconds(0.2f);
        if ((Race_Master)transform.GetComponent(typeof(Race_Master)) == null)
        {
            gameObject.AddComponent(typeof(Race_Master));
            Race_Master rm = (Race_Master)transform.GetComponent(typeof(Race_Master));
            rm.DebugMode = false;
            rm.type = type;
            UnityScript.Lang.Array racers = new UnityScript.Lang.Array();

            if (type != RaceStyle.TimeTrial)
            {
                int z = 0;
                // Fills twelve slots minus one per controller; with two controllers this adds ten
                // AI racers.
                while (z < 12 - im.c.Length)
                {
                    PlayerRacer AIRacer = new PlayerRacer();
                    AIRacer.Human = false;
                    AIRacer.HumanID = -1;
                    // Higher Difficulty gives lower aiStupidity. Integer Random.Range excludes its
                    // upper bound, so Difficulty 0 yields 5 to 9. Other values leave the field
                    // unset here.
                    if (Difficulty == 0)
                        AIRacer.aiStupidity = Random.Range(5, 10);
                    if (Difficulty == 1)
                        AIRacer.aiStupidity = Random.Range(3, 8);
                    if (Difficulty == 2)
                        AIRacer.aiStupidity = Random.Range(1, 5);
                    if (Difficulty == 3)
                        AIRacer.aiStupidity = 1;
                    AIRacer.Character = Random.Range(0, gd.Characters.Length);
                    AIRacer.Kart = Random.Range(0, gd.Karts.Length);
                    AIRacer.Hat = Random.Range(0, gd.Hats.Length);
                    AIRacer.Wheel = Random.Range(0, gd.Wheels.Length);
                    AIRacer.timer = new Timer();
                    racers.Push(AIRacer);
                    z++;
                }
            }

            for (int i = 0; i < im.c.Length; i++)
                if (type != RaceStyle.TimeTrial || (type == RaceStyle.TimeTrial && i == 0))
                {
                    PlayerRacer nRacer = new PlayerRacer();
                    nRacer.Human = true;
                    nRacer.HumanID = i;
                    nRacer.Character = gd.currentChoices[i].character;
                    nRacer.Hat = gd.currentChoices[i].hat;
                    nRacer.Kart = gd.currentChoices[i].kart;
                    nRacer.Wheel = gd.currentChoices[i].wheel;
                    nRacer.timer = new Timer();
                    racers.Push(nRacer);
                }

            // AI racers come first in the array, then humans in controller order.
            rm.SPRacers = (PlayerRacer[])racers.ToBuiltin(typeof(PlayerRacer));
        }
        Race_Master rMaster = (Race_Master)transform.GetComponent(typeof(Race_Master));
        // These counters are reset whether the Race_Master was just added or already existed.
        rMaster.finishedSPRacers = new int[0];
        rMaster.Players = 0;
        rMaster.finishedPlayers = 0;
        rMaster.currentSelection = 0;
        StartCoroutine(rMaster.SinglePlayerRace());
        Debug.Log("Done the RACE loading!");
    }
}
