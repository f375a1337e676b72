using UnityEngine;
using System.Collections;

[System.Serializable]
public class kartInput : MonoBehaviour
{
	// The controller's axis prefix, as InputController.inputName ("Key_", "C1_", ...).
	public string InputName;
	public bool camLocked;
	public Camera frontCamera;
	public Camera backCamera;

	private kartScript ks;
	private kartItem ki;

	public virtual void Start()
	{
		ks = (kartScript)transform.GetComponent(typeof(kartScript));
		ki = (kartItem)transform.GetComponent(typeof(kartItem));
	}

	public virtual void Update()
	{
		// No input is read while the game is paused, as InputController does.
		if (Time.timeScale == 0)
			return;
		ks.throttle = Input.GetAxis(InputName + "Throttle");
		ks.steer = Input.GetAxis(InputName + "Horizontal");
		ks.drift = Input.GetAxis(InputName + "Drift") != 0;
		ki.input = Input.GetAxis(InputName + "Item") != 0;

		bool lookBehind = Input.GetAxis(InputName + "Look Behind") != 0 && !camLocked;
		backCamera.enabled = lookBehind;
		frontCamera.enabled = !lookBehind;
	}
}
