/*
 * Plays a fanfare, waits half a second, then grows a centred icon to MaxPercent of the screen
 * width and shrinks it back to NormalPercent, drawing it on each GUI pass.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class NewCharacter_Test : MonoBehaviour
{
    public Texture test;
    public AudioClip fanfare;

    public float newiconPercent;
    public float NormalPercent = 0.25f;
    public float MaxPercent = 0.3f;

    // Use this for initialization
    public virtual void Start ()
	{
        StartCoroutine(NewIcon());
	}
	
    
    public virtual IEnumerator NewIcon()
    {
        audio.clip = fanfare;
        audio.Play();
        yield return new WaitForSeconds(0.5f);

        while (newiconPercent <= MaxPercent)
        {
            // Uses scaled frame time at 0.25 per second, so growing from zero to 0.3 takes about
            // 1.2 seconds.
            newiconPercent += Time.deltaTime / 4;
            yield return null;
        }
        while (newiconPercent >= NormalPercent)
        {
            newiconPercent -= Time.deltaTime / 5;
            yield return null;
        }
    }

    public virtual void OnGUI()
    {
        float w = Screen.width * newiconPercent;
        float percent = w / test.width;
        // Height keeps the texture's aspect ratio: a 1000-pixel screen at 0.25 gives w 250, so a
        // 500x250 texture draws at 250x125.
        float h = test.height * percent;

        Rect TextureRect = new Rect(Screen.width / 2 - w / 2, Screen.height / 2 - h / 2, w, h);
        GUI.DrawTexture(TextureRect, test);
    }
}
