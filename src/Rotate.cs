/*
 * Spins the object about its Y axis each physics step and bobs it up and down, turning back once
 * it is more than 0.1 units from its starting height.
 */
using UnityEngine;

public class Rotate : MonoBehaviour {
	public float RotateSpeed = 0.5f;
	public float FloatSpeed = 0.001f;
	private float Origin;
	
	private bool Up = true;
	
	void Start(){
		Origin = transform.position.y;
	}
	
	void FixedUpdate () {
		transform.Rotate(new Vector3(0, RotateSpeed, 0));
		
		Vector3 pos = transform.position;
		if(Up == true)
			pos.y += FloatSpeed;
		else
			pos.y -= FloatSpeed;
		transform.position = pos;
		
		if(transform.position.y > Origin + 0.1f)
			Up = false;
		
		if(transform.position.y < Origin - 0.1f)
			Up = true;
	}
}
