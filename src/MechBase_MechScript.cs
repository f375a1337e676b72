/*
 * Moves the object along world Z at Speed units per second every frame. Two on-screen buttons set
 * Speed to a slow or a fast value.
 */
using System;
using UnityEngine;

[Serializable]
public class MechBase_MechScript : MonoBehaviour
{
	public  	float Speed = 1f;
	public  	bool Move = true;
	
	public 	virtual 	void  Start (){
		// Resets Speed to 1, overriding any value set in the Inspector.
		Speed = 1f;
	}
	
	public 	virtual 	void  Update (){
		// Scaling by Time.deltaTime keeps speed independent of frame rate.
		transform.position = transform.position + new Vector3(0f, 0f,Speed*Time.deltaTime);
	}
	
	public 	virtual 	void  SlowDown ( float NewSpeed  ){
		Speed = NewSpeed;
	}
	
	public 	virtual 	void  SpeedUp ( float NewFastSpeed  ){
		Speed = NewFastSpeed;
	}
	
	public 	virtual 	void  OnGUI (){
		if (GUI.Button(new Rect(10,30,100,30), "Slow"))
		{
			SlowDown(0.1f);
		}
		
		if (GUI.Button(new Rect(10,70,100,30), "Fast"))
		{
			SpeedUp(0.5f);
		}
		
	}
	
}
