/*
 * Chase camera that follows Target from behind at a set distance, height and yaw offset. It eases
 * toward that spot, turns to aim at the target, and widens its field of view as the target speeds
 * up.
 */
using System;
using UnityEngine;

[Serializable]
public class Kart_Camera : MonoBehaviour
{
	public Transform Target;

	public float Distance;

	public float Height;

	public float PlayerHeight;

	public float Angle;

	public float sideAmount;

	public float smoothTime;

	public float rotsmoothTime;

	private Vector3 velocity;

	public bool Locked;

	public Kart_Camera()
	{
		Distance = 1.6f;
		Height = 0.6f;
		PlayerHeight = 0.6f;
		smoothTime = 0.1f;
		rotsmoothTime = 5;
		velocity = Vector3.zero;
	}

	public virtual void Update()
	{
		// Seeding SmoothDamp's velocity with the target's velocity each frame lets the camera keep
		// pace instead of catching up from rest.
		velocity = Target.rigidbody.velocity;
		Quaternion quaternion = Quaternion.AngleAxis(Angle, Vector3.up);
		Vector3 vector = quaternion * (-Target.forward * Distance);
		Vector3 position = (Target.position + vector) + Vector3.up * Height;
		transform.position = Vector3.SmoothDamp(transform.position, position, ref velocity, smoothTime);
		Vector3 vec = Target.position - (transform.position - Vector3.up * PlayerHeight + transform.right * sideAmount);
		transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(vec), UnityEngine.Time.deltaTime * rotsmoothTime);
		// The target field of view is 60 plus a quarter of the speed, so 40 units per second aims
		// at 70; the small blend rate makes the change gradual.
		camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, 60 + Target.rigidbody.velocity.magnitude / 4, UnityEngine.Time.deltaTime / 50f);
	}
}
