/*
 * On hitting an object tagged Wall, pushes the body away from the first contact point, scaled by
 * its mass and forceAmount.
 */
using UnityEngine;

[System.Serializable]
public class colliderTest : MonoBehaviour {
	
	public float forceAmount = 2.0f;
	
	void OnCollisionEnter(Collision collision)
	{
		if (collision.other.tag == "Wall")
		{
			Vector3 impulse = transform.position - collision.contacts[0].point;
			
			rigidbody.AddForce(rigidbody.mass * (impulse) * forceAmount);
		}
	}
	
	void OnCollisionExit (Collision collision)
	{
		if (collision.other.tag == "Wall")
		{
		}
	}
}
