/*
 * Draws a test layout with Unity's immediate-mode GUI, chosen by ScreenType. A value of 1 draws
 * two team boxes side by side with player boxes beneath them. A value of 2 draws one empty box
 * along the top, and any other value draws nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class UITesting : MonoBehaviour
{
	public int ScreenType;
	
	public 	virtual 	void  Start (){
	}
	
	public 	virtual 	void  Update (){
	}
	
	public 	virtual 	void  OnGUI (){
		// The textures are reloaded from Resources on every OnGUI call, which can run several
		// times per frame.
		Texture2D black = (Texture2D)Resources.Load("UI Textures/MechBase/player_box", typeof(Texture2D));
		Texture2D orange = (Texture2D)Resources.Load("UI Textures/MechBase/team_honeydewinc_box", typeof(Texture2D));
		Texture2D green = (Texture2D)Resources.Load("UI Textures/MechBase/team_sipsco_box", typeof(Texture2D));
		if (ScreenType == 1)
		{
			// Screen.width / 2 is integer division. At width 1000 the left column starts at
			// 500-400-2.5 = 97.5, and each box is 1000-606.06 = about 394 wide. The right column
			// starts at 502.5.
			GUI.DrawTexture(new Rect((Screen.width / 2) - (Screen.width / 2.5f) - 2.5f,(Screen.height / 2) - (Screen.height / 4),Screen.width - (Screen.width / 1.65f),Screen.height / 8), green, ScaleMode.StretchToFill, true, 1f);
			GUI.DrawTexture(new Rect((Screen.width / 2) + 2.5f,(Screen.height / 2) - (Screen.height / 4),Screen.width - (Screen.width / 1.65f),Screen.height / 8), orange, ScaleMode.StretchToFill, true, 1f);
			GUI.DrawTexture(new Rect((Screen.width / 2) - (Screen.width / 2.5f) - 2.5f,(Screen.height / 2) - (Screen.height / 6.5f),Screen.width - (Screen.width / 1.65f),Screen.height / 10), black, ScaleMode.StretchToFill, true, 1f);
			GUI.DrawTexture(new Rect((Screen.width / 2) - (Screen.width / 2.5f) - 2.5f,(Screen.height / 2) - (Screen.height / 11),Screen.width - (Screen.width / 1.65f),Screen.height / 10), black, ScaleMode.StretchToFill, true, 1f);
			GUI.DrawTexture(new Rect((Screen.width / 2) - (Screen.width / 2.5f) - 2.5f,Screen.height / 2,Screen.width - (Screen.width / 1.65f),Screen.height / 10), black, ScaleMode.StretchToFill, true, 1f);
			GUI.DrawTexture(new Rect((Screen.width / 2) + 2.5f,(Screen.height / 2) - (Screen.height / 6.5f),Screen.width - (Screen.width / 1.65f),Screen.height / 10), black, ScaleMode.StretchToFill, true, 1f);
		}
		
		if (ScreenType == 2)
		{
			// At width 900 the box starts at 450-300-25 = 125 and is 600 wide.
			GUI.Box(new Rect((Screen.width / 2) - (Screen.width / 3) - 25,5,Screen.width - (Screen.width / 3),50), string.Empty);
		}
		
	}
	
}
