using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Blink_Script : MonoBehaviour
{
	public virtual IEnumerator Start()
	{
		// Waits one frame at a time until an Animator exists on this object.
		while ((UnityEngine.Object)((Animator)((UnityEngine.Component)transform).GetComponent(typeof(Animator)))==(UnityEngine.Object)null)
		{
			yield return (object)null;
		}
		Animator ani = null;
		ani = (Animator)((UnityEngine.Component)transform).GetComponent(typeof(Animator));
		while (true)
		{
			// Integer Random.Range excludes the maximum, so each pause is a whole number of
			// seconds from 5 to 14.
			yield return (object)new WaitForSeconds((float)UnityEngine.Random.Range(5, 15));
			ani.SetBool("Blink", true);
			// Blink stays true for three frames before being cleared.
			yield return (object)null;
			yield return (object)null;
			yield return (object)null;
			ani.SetBool("Blink", false);
		}
	}

	public virtual void Main()
	{
	}
}
