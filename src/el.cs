/*
 * On hitting a Kart-tagged object, it detaches from its parent, spins that kart out, hides itself
 * and is destroyed two seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class el : MonoBehaviour {
	IEnumerator OnCollisionEnter(Collision collision){
		if (collision.other.tag == "Kart") {
            this.transform.parent = null;
			((kartScript)collision.other.GetComponent (typeof(kartScript))).SpinOut ();

			collider.enabled = false;
			renderer.enabled = false;
			yield return new WaitForSeconds (2f);
			Destroy(this.gameObject);
		}
	}
}
