/*
 * Reads one player's axes, named by a prefix such as "Key_" or "C1_" joined to the axis name, and
 * turns Submit, Cancel and Pause into one-shot presses.
 */
using System;
using UnityEngine;

[Serializable]
public class InputController {
	
	public string inputName;
	/// <summary>
	/// Both locks start set, so the press that joined the player is not also read as Submit.
	/// InputManager clears them once the buttons are released, and any nonzero read sets them
	/// again.
	/// </summary>
	public bool buttonLock = true;
	public bool pauseLock = true;
	
	public InputController(string inputString){
		inputName = inputString;
	}
	
	public virtual float GetInput(string axis){
		float input = 0;
		// While time is stopped, every axis reads 0 here.
		if(Time.timeScale != 0){
			if((axis != "Submit" && axis != "Cancel" && axis != "Pause") || ((axis == "Submit" || axis == "Cancel") && !buttonLock)
				|| (axis == "Pause" && !pauseLock))
			input = Input.GetAxis(inputName + axis);
			if(axis == "Submit" || axis == "Cancel")
				if(input != 0)
					buttonLock = true;
			if(axis == "Pause" && input != 0){
				pauseLock = true;
				buttonLock = true;
			}
		}
		return input;
	}
	
	
	public virtual float GetRawInput(string axis){
		float input = 0;
		if((axis != "Submit" && axis != "Cancel" && axis != "Pause") || ((axis == "Submit" || axis == "Cancel") && !buttonLock)
			|| (axis == "Pause" && !pauseLock))
		input = Input.GetAxisRaw(inputName + axis);
		if(axis == "Submit" || axis == "Cancel")
			if(input != 0)
				buttonLock = true;
		if(axis == "Pause" && input != 0){
			pauseLock = true;
			buttonLock = true;
		}
		return input;
	}
}
