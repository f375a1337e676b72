/*
 * Tracks up to four players, one per input prefix, who join by pressing that prefix's Submit and
 * leave with its Leave axis. OnGUI handles joining and leaving, slides a player icon up briefly
 * when a slot changes, clears each controller's button locks once its buttons are released, and
 * locks the cursor unless the keyboard player has joined. The controller array c is rebuilt on
 * every change, so its order gives the player numbers.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class InputManager : MonoBehaviour {
	bool inputLock = false;
	public bool allowedToChange;
	public InputController[] c;
	/// <summary>
	/// Per slot, whether its icon is raised; ShowInput sets it for one second.
	/// </summary>
	bool[] showIcon;
	float[] iconHeights;
	
	public void Awake(){
		showIcon = new bool[4];
		iconHeights = new float[4];
	}
	
	public void OnGUI(){
		GUI.skin = (GUISkin)Resources.Load("GUISkins/Main Menu", typeof(GUISkin));
		if(!inputLock && allowedToChange){
			// New players are accepted only while fewer than four are joined. A prefix that is
			// already joined is ignored in AddController.
			if(c == null || c.Length < 4){
				if(Input.GetAxis("Key_Submit") != 0 && !inputLock)
					AddController("Key_");
				if(Input.GetAxis("C1_Submit") != 0 && !inputLock)
					AddController("C1_");
				if(Input.GetAxis("C2_Submit") != 0 && !inputLock)
					AddController("C2_");
				if(Input.GetAxis("C3_Submit") != 0 && !inputLock)
					AddController("C3_");
				if(Input.GetAxis("C4_Submit") != 0 && !inputLock)
					AddController("C4_");
			}
			if(c != null){
				if(Input.GetAxis("Key_Leave") != 0 && !inputLock)
					RemoveController("Key_");
				if(Input.GetAxis("C1_Leave") != 0 && !inputLock)
					RemoveController("C1_");
				if(Input.GetAxis("C2_Leave") != 0 && !inputLock)
					RemoveController("C2_");
				if(Input.GetAxis("C3_Leave") != 0 && !inputLock)
					RemoveController("C3_");
				if(Input.GetAxis("C4_Leave") != 0 && !inputLock)
					RemoveController("C4_");
			}
		}
		float height;
		Rect PlayerIconBounds;
		Texture2D InputType;
		for(int i = 0; i < 4; i++){
			height = Screen.height / 6f;
			if(showIcon[i])
				iconHeights[i] =Mathf.Lerp(iconHeights[i],height,Time.deltaTime * 3);
			else
				iconHeights[i] =Mathf.Lerp(iconHeights[i],0,Time.deltaTime*3);
			PlayerIconBounds = new Rect(10 + i * height, Screen.height - iconHeights[i], height, height);
			if(c != null && c.Length > i){
				InputType = null;
				if(c[i].inputName == "Key_")
					InputType = (Texture2D)Resources.Load("UI Textures/Controls/Keyboard", typeof(Texture2D));
				else
					InputType = (Texture2D)Resources.Load("UI Textures/Controls/Xbox", typeof(Texture2D));
				GUI.Box(PlayerIconBounds, InputType);
			}else{
				GUI.Box(PlayerIconBounds, "Player " + (i + 1) + " has left!"); 
			}
		}
		bool keyboardJoined = false;
		for(int i = 0; c != null && i < c.Length; i++){
			if(c[i].inputName == "Key_")
				keyboardJoined = true;
			// Locks are cleared only once both Submit and Cancel read zero, so a held button gives
			// one press.
			if(Input.GetAxisRaw(c[i].inputName + "Submit") == 0 && Input.GetAxisRaw(c[i].inputName + "Cancel") == 0)
				c[i].buttonLock = false;
			if(Input.GetAxisRaw(c[i].inputName + "Pause") == 0)
				c[i].pauseLock = false;
		}
		if(!keyboardJoined)
			Screen.lockCursor = true;
		else
			Screen.lockCursor = false;
	}
	
	public IEnumerator ShowInput(int i){
		showIcon[i] = true;
		yield return new WaitForSeconds(1);
		showIcon[i] = false;
	}
	
	public void AddController(string input){
		inputLock = true;
		bool outFlag = false;
		for(int i = 0; c != null && i < c.Length; i++){
			if(c[i].inputName == input){
				outFlag = true;
				break;
			}
		}
		if(!outFlag)
		{
			// The new controller takes slot c.Length, so that slot's icon is raised.
			StartCoroutine(ShowInput(c == null ? 0 : c.Length));
			UnityScript.Lang.Array NewList = new UnityScript.Lang.Array();
			if(c != null)
				NewList = (UnityScript.Lang.Array)c;
			InputController IC = new InputController(input);
			NewList.Push(IC);
			c = (InputController[])NewList.ToBuiltin(typeof(InputController));
		}
		inputLock = false;
	}
	
	public void RemoveController(string input){
		inputLock = true;
		UnityScript.Lang.Array NewList = new UnityScript.Lang.Array();
		int index = -1;
		for(int i = 0; i < c.Length; i++){
			if(c[i].inputName != input)
				NewList.Push(c[i]);
			else
				index = i;
		}
		if(index != -1)
			StartCoroutine(ShowInput(NewList.length));
		c = (InputController[])NewList.ToBuiltin(typeof(InputController));
		inputLock = false;
	}
	
	public bool WithinBounds(Rect Area,bool p1required){
		// Input.mousePosition counts y from the bottom, while GUI rects count from the top, hence
		// the flip. With p1required, only a keyboard player one may use the mouse.
		if((!p1required || (p1required && c.Length > 0 && c[0].inputName == "Key_")) && Input.mousePosition.x >= Area.x && Input.mousePosition.x <= Area.x + Area.width
				   && Screen.height - Input.mousePosition.y >= Area.y && Screen.height - Input.mousePosition.y <= Area.y + Area.height)
				return true;
		return false;		
	}
	
	public void RemoveOtherControllers(){
		// Going from the end keeps the remaining indices valid as c is rebuilt, and leaves player
		// one in place.
		for(int i = c.Length - 1; i >= 1; i--){
			RemoveController(c[i].inputName);
		}
	}
}
