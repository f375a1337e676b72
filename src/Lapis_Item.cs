/*
 * Adds three to the parent kart's lapisAmount, then destroys itself one frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Lapis_Item : MonoBehaviour {
	IEnumerator Start(){
		kartScript ks = ((kartScript)transform.parent.GetComponent (typeof(kartScript)));
		ks.lapisAmount += 3;
		yield return null;
		Destroy (this.gameObject);
	}
}
