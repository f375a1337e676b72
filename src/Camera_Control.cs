/*
 * Shows the rear camera only while the Look Behind axis is nonzero and Locked is false; otherwise
 * the front camera is shown.
 */
using System;
using UnityEngine;

[Serializable]
public class Camera_Control : MonoBehaviour
{
	public Camera frontCamera;

	public Camera backCamera;

	public bool Locked;

	public virtual void FixedUpdate()
	{
		if (UnityEngine.Input.GetAxis("Look Behind") != 0 && !Locked)
		{
			backCamera.enabled = true;
			frontCamera.enabled = false;
		}
		else
		{
			backCamera.enabled = false;
			frontCamera.enabled = true;
		}
	}
}
