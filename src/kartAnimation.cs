/*
 * Copies the kart's drift, steer and item-held state into Animator parameters every frame, finding
 * kartScript once it exists and kartItem on each Update.
 */
using System;
using UnityEngine;

[Serializable]
public class kartAnimation : MonoBehaviour
{
	private kartScript ks;	
	public Animator ani;
	
	void Update ()
	{		
		if (ks == null)
			ks = (kartScript)transform.GetComponent(typeof(kartScript));
				
		if (ks != null && ani != null)
		{
			ani.SetBool ("Drift", ks.drift);
			ani.SetFloat ("Steer", ks.steer);
		}
		
		kartItem ki = (kartItem)transform.GetComponent (typeof(kartItem));
		if (ki != null && ani != null)
		if (ki.heldPowerUp == -1)
			ani.SetBool ("Item", false);
		else
			ani.SetBool ("Item", true);
	}
}
