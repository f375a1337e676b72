/*
 * Keeps a kart in step across a Unity network session. The owning instance sends throttle, steer
 * and drift every physics step, and its position and rotation every 0.3 seconds. Remote copies
 * write the inputs into their kartScript and, for 0.1 seconds after each position message, ease
 * toward the received pose. Outside a session the component turns itself off.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class NetworkUpdate : MonoBehaviour
{
	private kartScript ks;

	private kartInput ki;

	private Vector3 tpos;

	private Quaternion trot;

	private bool unlocked;

	public float smoothTime;

	public NetworkUpdate()
	{
		unlocked = true;
		smoothTime = 5f;
	}

	public virtual void FixedUpdate()
	{
		if (!UnityEngine.Network.isClient && !UnityEngine.Network.isServer)
		{
			enabled = false;
		}
		// The kartScript is fetched lazily, so inputs are first sent on the physics step after it
		// is found.
		if (ks == null)
		{
			ks = (kartScript)transform.GetComponent(typeof(kartScript));
		}
		else if (networkView.isMine)
		{
			this.SendUpdate();
		}
	}

	public virtual void Start()
	{
		if ((UnityEngine.Network.isClient || UnityEngine.Network.isServer) && networkView.isMine)
		{
			// Only the owner broadcasts its pose, starting half a second in.
			InvokeRepeating("PosUpdate", 0.5f, 0.3f);
		}
	}

	public virtual void SendUpdate()
	{
		if (networkView.isMine && !ks.locked)
		{
			networkView.RPC("KartUpdate", RPCMode.Others, new object[] { ks.throttle, ks.steer, ks.drift });
		}
	}

	public virtual void PosUpdate()
	{
		networkView.RPC("KartPosUpdate", RPCMode.Others, new object[] { transform.position, transform.rotation });
	}

	[UnityEngine.RPC]
	public virtual void KartUpdate(float throttle, float steer, bool drift)
	{
		if (!networkView.isMine)
		{
			ks.throttle = throttle;
			ks.steer = steer;
			ks.drift = drift;
		}
	}

	[UnityEngine.RPC]
	public virtual IEnumerator KartPosUpdate(Vector3 pos, Quaternion rot)
	{
		if (!networkView.isMine)
		{
			tpos = pos;
			trot = rot;
			// Clearing unlocked opens a 0.1 second window in which Update moves toward this pose.
			unlocked = false;
			yield return new WaitForSeconds(0.1f);
			unlocked = true;
		}
	}

	public virtual void Update()
	{
		if (!networkView.isMine && !unlocked)
		{
			// Gaps over 10 units or 30 degrees snap at once rather than slide.
			if (Vector3.Distance(tpos, transform.position) <= 10)
			{
				transform.position = Vector3.Lerp(transform.position, tpos, UnityEngine.Time.deltaTime * smoothTime);
			}
			else
			{
				transform.position = tpos;
			}
			if (Quaternion.Angle(transform.rotation, trot) <= 30)
			{
				transform.rotation = Quaternion.Lerp(transform.rotation, trot, UnityEngine.Time.deltaTime * smoothTime);
			}
			else
			{
				transform.rotation = trot;
			}
		}
	}
}
