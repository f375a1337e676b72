/*
 * Locks the sibling LobbyAI, then loops forever, cycling its TraveltoPos through four points. It
 * waits 8 or 3 seconds at each point, so the agent paces between x 10 and x 0 with short z
 * sidesteps.
 */
using System;
using UnityEngine;

[Serializable]
public class e : MonoBehaviour
{
	/// <summary>
	/// Runs as a coroutine, so it stops only when the object is destroyed or deactivated.
	/// </summary>
	public 	virtual 	System.Collections.IEnumerator  Start (){
		((LobbyAI)transform.GetComponent(typeof(LobbyAI))).locked = true;
		while (true)
		{
			((LobbyAI)transform.GetComponent(typeof(LobbyAI))).TraveltoPos = new Vector3(10,0,0);
			yield return new WaitForSeconds(8);
			((LobbyAI)transform.GetComponent(typeof(LobbyAI))).TraveltoPos = new Vector3(10,0,-0.75f);
			yield return new WaitForSeconds(3);
			((LobbyAI)transform.GetComponent(typeof(LobbyAI))).TraveltoPos = new Vector3(0,0,0);
			yield return new WaitForSeconds(8);
			((LobbyAI)transform.GetComponent(typeof(LobbyAI))).TraveltoPos = new Vector3(0,0,-0.75f);
			yield return new WaitForSeconds(3);
		}
	}
	
}
