/*
 * Counts cdTime down by one per second and then destroys this component, while OnGUI draws a
 * spinning timer texture with the remaining seconds as outlined text. A caller must start
 * StartCountDown; nothing is drawn once cdTime is zero.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Countdown : MonoBehaviour {
    public int cdTime;
	/// <summary>
	/// Spin angle in degrees, growing by 50 per second while drawing.
	/// </summary>
	private float rotation=0;

    virtual public IEnumerator StartCountDown() {
        while (cdTime > 0) {
            yield return new WaitForSeconds(1);
            cdTime--;
        }
        Endit();
    }
    virtual public void Endit() {
        // Removes only this component, not its GameObject.
        Object.Destroy(this);
    }
    virtual public void OnGUI() {
        GUI.skin = (GUISkin)Resources.Load("GUISkins/Main Menu", typeof(GUISkin));
        Texture2D timer = (Texture2D)Resources.Load("UI Textures/Main Menu/Timer", typeof(Texture2D));
        if (cdTime > 0) {
            GUIUtility.RotateAroundPivot (rotation, new Vector2(60,35));
            GUI.DrawTexture(new Rect(20,-5,80,80), timer);
			// Undoes the rotation so the number below is drawn upright.
			GUIUtility.RotateAroundPivot (-rotation, new Vector2(60,35));
			rotation += Time.deltaTime*50;
            OutLineLabel(new Rect(20, 20, 75, 75), cdTime.ToString(),1);
        }

    }
    virtual public void OutLineLabel( Rect pos ,   string text , float Distance)
    {
        // At least 1, so the black copies never sit under the text.
        Distance = Mathf.Clamp(Distance,1, Mathf.Infinity);

        GUIStyle outlinestyle = new GUIStyle(GUI.skin.GetStyle("label"));
        outlinestyle.normal.textColor = Color.black;

        // Black copies shifted right, down, left and up make the outline, and the plain label
        // drawn last covers their centre.
        GUI.Label(new Rect(pos.x+Distance,pos.y,pos.width,pos.height), text, outlinestyle);
        GUI.Label(new Rect(pos.x,pos.y+Distance,pos.width,pos.height), text, outlinestyle);
        GUI.Label(new Rect(pos.x-Distance,pos.y,pos.width,pos.height), text, outlinestyle);
        GUI.Label(new Rect(pos.x,pos.y-Distance,pos.width,pos.height), text, outlinestyle);

        GUI.Label(pos, text);
    }
}
