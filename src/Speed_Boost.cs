/*
 * Starts the parent kart's Boost coroutine with argument 2, then destroys itself one frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Speed_Boost : MonoBehaviour {
	IEnumerator Start(){
		kartScript ks = ((kartScript)transform.parent.GetComponent (typeof(kartScript)));
		ks.StartCoroutine ("Boost", 2);
		yield return null;
		Destroy (this.gameObject);
	}
}
