using UnityEngine;
using System.Collections;

[System.Serializable]
public class kartScript : MonoBehaviour
{
	// Karts start locked; Race_Master unlocks them at GO.
	public bool locked = true;
	public float throttle;
	public float steer;
	public bool drift;
	// The forward speed the kart is driving at.
	public float ExpectedSpeed;
	// Set by the countdown to 3, 2, 1, 0 (GO) and 4 after GO; -1 when no start boost is pending.
	public int startBoosting = -1;

	private int lapis;
	private int boosting;
	private bool spinning;
	private bool startHeld;
	private bool startTooEarly;

	private float maxSpeed = 20;
	private float acceleration = 10;
	private float turnSpeed = 90;

	public int lapisAmount
	{
		get { return lapis; }
		set { lapis = Mathf.Clamp(value, 0, 10); }
	}

	public virtual void FixedUpdate()
	{
		// Throttle pressed at 3 is too early; throttle held from 2 until GO earns the boost.
		if (startBoosting == 3 && throttle > 0)
			startTooEarly = true;
		if (startBoosting == 2)
			startHeld = throttle > 0;
		if (startBoosting == 1 || startBoosting == 0)
			startHeld = startHeld && throttle > 0;
		if (startBoosting == 4)
		{
			if (startTooEarly)
				SpinOut();
			else if (startHeld)
				StartCoroutine("Boost", 1f);
			startTooEarly = false;
			startHeld = false;
			startBoosting = -1;
		}

		if (locked)
			return;

		// Each lapis raises top speed by 1%.
		float top = maxSpeed * (1 + lapis * 0.01f);
		if (spinning)
			ExpectedSpeed = 0;
		else if (boosting > 0)
			ExpectedSpeed = top * 1.5f;
		else
			ExpectedSpeed = Mathf.Clamp(throttle * top, ExpectedSpeed - acceleration * Time.fixedDeltaTime, ExpectedSpeed + acceleration * Time.fixedDeltaTime);

		// Turning scales with speed and flips when reversing; drifting turns sharper and slides.
		float turn = steer * turnSpeed * Mathf.Clamp(ExpectedSpeed / 5, -1, 1);
		if (drift)
			turn *= 1.5f;
		transform.Rotate(new Vector3(0, turn * Time.fixedDeltaTime, 0));

		float grip = drift ? 0.9f : 0.5f;
		Vector3 local = transform.InverseTransformDirection(rigidbody.velocity);
		rigidbody.velocity = transform.TransformDirection(new Vector3(local.x * grip, local.y * grip, ExpectedSpeed));
	}

	public virtual IEnumerator Boost(float seconds)
	{
		boosting++;
		yield return new WaitForSeconds(seconds);
		boosting--;
	}

	public virtual void SpinOut()
	{
		if (!spinning)
		{
			spinning = true;
			ExpectedSpeed = 0;
			StartCoroutine(Spin());
		}
	}

	// One full turn in a second, ending on the heading it started from.
	private IEnumerator Spin()
	{
		Quaternion start = transform.rotation;
		for (float t = 0; t < 1; t += Time.deltaTime)
		{
			transform.rotation = start * Quaternion.Euler(0, 360 * t, 0);
			yield return null;
		}
		transform.rotation = start;
		spinning = false;
	}
}
