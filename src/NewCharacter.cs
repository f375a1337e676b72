using UnityEngine;
using System.Collections;

[System.Serializable]
public class NewCharacter : MonoBehaviour
{
    public Texture test;
    public AudioClip fanfare;

    public float newiconPercent;
    public float NormalPercent = 0.25f;
    public float MaxPercent = 0.3f;

    public bool Done = false;

	// Use this for initialization
	public virtual void Start ()
	{
	    StartCoroutine(NewIcon());
	}
	
    
    /// <summary>
    /// Fanfare plays, then after half a second the icon grows to MaxPercent and shrinks back to
    /// NormalPercent; only then is Done set. The game is paused meanwhile, so the wait and the
    /// growth run on real time.
    /// </summary>
    public virtual IEnumerator NewIcon()
    {
        audio.clip = fanfare;
        audio.Play();
        float last = Time.realtimeSinceStartup + 0.5f;
        while (Time.realtimeSinceStartup < last)
            yield return null;

        while (newiconPercent <= MaxPercent)
        {
            // Grows by a quarter of screen width per second, so 0 to 0.3 takes about 1.2 s.
            newiconPercent += (Time.realtimeSinceStartup - last) / 4;
            last = Time.realtimeSinceStartup;
            yield return null;
        }
        while (newiconPercent >= NormalPercent)
        {
            // Shrinks by 0.2 per second, so 0.3 to 0.25 takes about 0.25 s.
            newiconPercent -= (Time.realtimeSinceStartup - last) / 5;
            last = Time.realtimeSinceStartup;
            yield return null;
        }

        Done = true;
    }

    public virtual void OnGUI()
    {
        float w = Screen.width * newiconPercent;
        // Height keeps the texture's aspect: at 0.25 of a 1920 screen, w is 480, so a 256x128
        // texture draws 240 high.
        float percent = w / test.width;
        float h = test.height * percent;

        Rect TextureRect = new Rect(Screen.width / 2 - w / 2, Screen.height / 2 - h / 2, w, h);
        GUI.DrawTexture(TextureRect, test);

        InputManager inputManager = (InputManager)GameObject.Find("GameData").GetComponent(typeof(InputManager));
        if (Done)
        {
            if (inputManager.c[0].GetRawInput("Submit") != 0 || inputManager.c[0].GetRawInput("Cancel") != 0)
            {
                // Restore time before removing this component, or the game stays paused.
                Time.timeScale = 1;
                Destroy(this);
            }
        }
        else
        {
            // Keeps the game paused every GUI pass until the animation is done.
            Time.timeScale = 0;
        }

    }
}
