/*
 * Prints "hit" when this object collides with a collider tagged MBEND. Other collisions are
 * ignored.
 */
using System;
using UnityEngine;

[Serializable]
public class MechBsseMechCollisions : MonoBehaviour
{
	public 	virtual 	void  Start (){
	}
	
	public 	virtual 	void  Update (){
	}
	
	public 	virtual 	void  OnCollisionEnter ( UnityEngine.Collision collision  ){
		if (collision.collider.tag == "MBEND")
		{
			MonoBehaviour.print("hit");
		}
		
	}
	
}
