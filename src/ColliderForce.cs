using System;
using UnityEngine;

[Serializable]
public class ColliderForce : MonoBehaviour
{
	public Transform farther;

	/// <summary>
	/// On any collision, farther's velocity is replaced, not added to, and its size grows with
	/// farther's mass times 100.
	/// </summary>
	public virtual void OnCollisionEnter(Collision collision)
	{
		Vector3 vector = default(Vector3);
        vector = -(((UnityEngine.Component)collision.collider).transform.position - ((UnityEngine.Component)this).transform.position).normalized;
		((UnityEngine.Component)farther).rigidbody.velocity = vector * farther.rigidbody.mass * (float)100;
	}

	public virtual void Main()
	{
	}
}
