/*
 * When any collider enters the trigger, the box spawns a copy of PhysicsProp and hides itself.
 * After one second the copy sinks one unit and is destroyed. The box is then shown and made
 * touchable again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Item_Box : MonoBehaviour {
	public Transform PhysicsProp;
	
	void OnTriggerEnter( Collider other ){
		StartCoroutine(Hit());
	}
	
	IEnumerator Hit(){
		Transform Particles = (Transform)Instantiate(PhysicsProp, transform.position, transform.rotation);
		float OriginalHeight = Particles.position.y;
		
		renderer.enabled = false;
		collider.enabled = false;
		yield return new WaitForSeconds(1);
		
		// Sinking at 0.2 units per second, the one-unit drop takes about five seconds.
		while(Particles.position.y > OriginalHeight - 1 ){
			Vector3 pos = Particles.position;
			pos.y -= Time.deltaTime / 5;
			Particles.position = pos;
			yield return null;
		}
		
		Destroy(Particles.gameObject);
		
		renderer.enabled = true;
		collider.enabled = true;
	}
}
