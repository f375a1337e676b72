/*
 * Lapis pickup: a Kart-tagged collider adds one to that kart's lapisAmount and starts a hide, sink
 * and respawn sequence, while other colliders are ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Lapis_Script : MonoBehaviour {
	public Transform PhysicsProp;

	void OnTriggerEnter( Collider other ){
		if(other.transform.tag == "Kart"){
			StartCoroutine(Hit());
			((kartScript)other.transform.GetComponent (typeof(kartScript))).lapisAmount += 1;
		}
	}
	
	IEnumerator Hit(){
		Transform Particles = (Transform)Instantiate(PhysicsProp, transform.position, transform.rotation);
		float OriginalHeight = Particles.position.y;
		
		renderer.enabled = false;
		collider.enabled = false;
		yield return new WaitForSeconds(1);
		
		// Sinks 0.5 units at 0.1 units per second, so this takes about five seconds.
		while(Particles.position.y > OriginalHeight - 0.5f ){
			Vector3 pos = Particles.position;
			pos.y -= Time.deltaTime / 10;
			Particles.position = pos;
			yield return null;
		}
		
		Destroy(Particles.gameObject);
		// The pickup stays hidden and untouchable for 50 more seconds before it returns.
		yield return new WaitForSeconds(50);
		renderer.enabled = true;
		collider.enabled = true;
	}
}
