/*
 * Steers a kart at full throttle toward a point beside the next position point. Whenever the
 * wrapped next index changes, it picks a new target shifted sideways by up to td.Scale. It then
 * sets steer from the angle between the kart's right vector and the target.
 */
using UnityEngine;
using System;

[Serializable]
public class kartAI : MonoBehaviour
{
	private TrackData td;
	private Position_Finding pf;
	private kartScript ks;
	private kartItem ki;
	
	// Difficulty of the AI.
	public int Difficulty;
	
	private Vector3 nTarget;
	private int targetPos = -1;
	
	private int steering;
	
	
	void Awake ()
	{
		td = (TrackData)GameObject.Find("Track Manager").GetComponent (typeof(TrackData));
		pf = (Position_Finding)transform.GetComponent(typeof(Position_Finding));
		ks = (kartScript)transform.GetComponent(typeof(kartScript));
		ki = (kartItem)transform.GetComponent(typeof(kartItem));
	}
	
	void Update ()
	{
		ks.throttle = 1;
		
		// The modulo wraps past the last point; e.g. currentPos 9 of 10 points gives 0.
		if ((pf.currentPos + 1) % td.PositionPoints.Length != targetPos)
		{
			int target;
			if (pf.currentPos + 1 < td.PositionPoints.Length)
				target = pf.currentPos + 1;
			else
				target = 0;
			Vector3 tPos = td.PositionPoints[target].rep.position;
			Vector3 oPos = td.PositionPoints[pf.currentPos].rep.position;
			Vector3 diff = (Vector3.Cross ((tPos - oPos).normalized, transform.up)) * UnityEngine.Random.Range(-1f, 1f) * td.Scale;
			nTarget = tPos + diff;
			targetPos = target;
		}
		
		Vector3 Direction = nTarget - transform.position;
		float angle = Vector3.Angle (transform.right, Direction);
		Debug.DrawRay (transform.position, transform.forward * 5, Color.red);
		Debug.DrawRay (transform.position, Direction, Color.green);
	
		// There is no dead zone, so steering is 0 only when the angle is exactly 90.
		if (angle > 90)
		{
			steering = -1;
		}
		else if (angle < 90)
		{
			steering = 1;
		}
		else
		{
			steering = 0;
		}

		ks.steer = steering;		
		
		
	}
}
