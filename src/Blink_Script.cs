/*
 * Makes the character blink at random intervals by briefly raising the Animator's Blink flag,
 * waiting first until an Animator is attached.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Blink_Script : MonoBehaviour
{
	public virtual IEnumerator Start()
	{
		while ((Animator)transform.GetComponent(typeof(Animator)) == null)
		{
			yield return null;
		}
		Animator ani = (Animator)transform.GetComponent(typeof(Animator));
		while (true)
		{
			// The int overload of Random.Range excludes its upper bound, so each wait is 5 to 14
			// whole seconds.
			yield return new WaitForSeconds(UnityEngine.Random.Range(5, 15));
			ani.SetBool("Blink", true);
			// Holding the flag for three frames gives the Animator time to see it.
			yield return null;
			yield return null;
			yield return null;
			ani.SetBool("Blink", false);
		}
	}
}
