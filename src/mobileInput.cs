using UnityEngine;
using System;

[Serializable]
public class mobileInput : MonoBehaviour
{
	private kartScript ks;
	
	public int IconSize = 200;
	 
	void OnGUI ()
	{	
		// Each call overwrites the inspector value, so buttons are always a fifth of screen
		// height.
		IconSize = Screen.height / 5;
		
		if (ks == null)
			ks = (kartScript)transform.GetComponent(typeof(kartScript));
			
		// Throttle is reset each call, so it is only nonzero while a button is touched. Backward
		// is checked second, so it wins if both are held.
		ks.throttle = 0;
		
		Rect ThrottleForward = new Rect (Screen.width - IconSize - 10, Screen.height - IconSize - 10, IconSize, IconSize);	// The dimensions of the area buttons can be pressed in
		Rect ThrottleBackward = new Rect (Screen.width - (IconSize * 2) - 20, Screen.height - IconSize - 10, IconSize, IconSize);	// The dimensions of the area buttons can be pressed in
		
		Rect Drift = new Rect (10, Screen.height - IconSize - 10, IconSize, IconSize);	// The dimensions of the area buttons can be pressed in
		
		GUI.Box (ThrottleForward, "GO!");
		GUI.Box (ThrottleBackward, "Stop!");
		GUI.Box (Drift, "DRIFT!");
		
		if (WithinBounds(ThrottleForward))
			ks.throttle = 1;
		if (WithinBounds(ThrottleBackward))
			ks.throttle = -1;
		if (WithinBounds(Drift))
			ks.drift = true;
		else
			ks.drift = false;
		
		
		float steerMove = Input.acceleration.x;
		steerMove = Mathf.Clamp (steerMove, -1, 1);
		// Tilt is clamped to ±1 and then tripled, giving steer from -3 to 3.
		ks.steer = steerMove * 3f;
	}
	
	public bool WithinBounds (Rect Area)
	{
		for (int i = 0; i < Input.touches.Length; i++)
			if (Input.GetTouch(i).position.x >= Area.x)
				if (Input.GetTouch(i).position.x <= Area.x + Area.width) // Boundary Check
					if (Screen.height - Input.GetTouch(i).position.y >= Area.y)
						if (Screen.height - Input.GetTouch(i).position.y <= Area.y + Area.height)
				return true;
		return false;
	}
}
