/*
 * On each collision, sets the farther body's velocity directly away from the other collider, at
 * 100 times that body's mass.
 */
using System;
using UnityEngine;

[Serializable]
public class ColliderForce : MonoBehaviour
{
	public Transform farther;

	public virtual void OnCollisionEnter(Collision collision)
	{
		Vector3 vector = -(collision.collider.transform.position - transform.position).normalized;
		farther.rigidbody.velocity = vector * farther.rigidbody.mass * 100;
	}
}
