/*
 * Drives a computer-controlled kart every frame by writing steering, throttle and drift into
 * kartScript and item presses into kartItem. Awake caches the components. Update then aims at a
 * jittered point beside the position point after pf.currentPos and sets steering, drift and
 * throttle from the angle between that point and the kart's flattened right vector. A reversing
 * state takes over when forward speed stays under 1 while ks.ExpectedSpeed is above 1. Holding an
 * item starts one coroutine, chosen by Stupidity and item type, and usedItem blocks new starts
 * until that coroutine clears it.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Racer_AI : MonoBehaviour
{
	private TrackData td;
	private Position_Finding pf;
	private kartScript ks;
	private kartItem ki;
	private CurrentGameData gd;	
	
	// Difficulty of the AI.
	public int Difficulty;	
	// Stupidity is the AI's mistakes. Lower values make the AI use items, drift and start boosts more cleverly.
	public int Stupidity;
	
	/// <summary>
	/// Half-width in degrees of the band around 90 where steering is 0; with 10, angles from 80 to
	/// 100 steer straight.
	/// </summary>
	public float angleRequired = 10;
	private int steering;
	private Vector3 nTarget;
	private int targetPos = -1;
	private bool usedItem = false;
	private float lastAngle;
	public bool reversing;
	
	void Awake ()
	{
		td = (TrackData)GameObject.Find("Track Manager").GetComponent (typeof(TrackData));
		pf = (Position_Finding)transform.GetComponent(typeof(Position_Finding));
		ks = (kartScript)transform.GetComponent(typeof(kartScript));
		ki = (kartItem)transform.GetComponent(typeof(kartItem));
		gd = (CurrentGameData)GameObject.Find("GameData").GetComponent(typeof(CurrentGameData));
	}
	
	void Update ()
	{
		// usedItem stays true until the started coroutine finishes, so only one item routine runs
		// at a time.
		if (ki.heldPowerUp != -1 && !usedItem)
		{
			if (Stupidity < 5)
				if (gd.PowerUps[ki.heldPowerUp].type == ItemType.UsableAsShield)
					StartCoroutine (useShield());
				else if (gd.PowerUps[ki.heldPowerUp].type == ItemType.Projectile)
					StartCoroutine (FireProjectile());
				else
					StartCoroutine (useItemRandom());
			else
			StartCoroutine (useItemRandom());
			usedItem = true;
		}
		
		// A new target is chosen only when the wrapped next index changes; e.g. on the last of 10
		// points, currentPos 9 gives 10, which wraps to 0.
		if (NumClamp(pf.currentPos + 1, 0, td.PositionPoints.Length) != targetPos)
		{
			int target;
			if (pf.currentPos + 1 < td.PositionPoints.Length)
				target = pf.currentPos + 1;
			else
				target = 0;
			Vector3 tPos = td.PositionPoints[target].rep.position;
			Vector3 oPos = td.PositionPoints[pf.currentPos].rep.position;
			// The offset is perpendicular to the segment between the two points and reaches up to
			// 3 units either side.
			Vector3 diff = (Vector3.Cross ((tPos - oPos).normalized, transform.up)) * Random.Range(-1f, 1f) * 3;
			nTarget = tPos + diff;
			targetPos = target;
		}
		
		float angle = 0;
		if (!ks.locked)
		{
		Vector3 Direction = nTarget - transform.position;
		Direction.y = 0;
		Vector3 flatRight = transform.right;
		flatRight.y = 0;
		// Measured against the right vector, an angle above 90 means the target lies to the left.
		angle = Vector3.Angle (flatRight, Direction);
		Debug.DrawRay (transform.position, transform.forward * 5, Color.red);
		Debug.DrawRay (transform.position, Direction, Color.green);
	
		if (angle > (90 + angleRequired))
		{
			steering = -1;
		}
		else if (angle < (90 - angleRequired))
		{
			steering = 1;
		}
		else
		{
			steering = 0;
			ks.drift = false;
		}
		
		if (steering != 0)
			ks.throttle = .75f;
		
		if (angle >= 120 || angle <= 60)
		{
			if (Stupidity < 6)
				ks.drift = true;
			ks.throttle = .5f;
		}
		else ks.throttle = 1;
			
		// Ends a drift on any frame where the angle grew since the previous frame.
		if (ks.drift == true && lastAngle < angle)
			ks.drift = false;

		float forwardAngle = Vector3.Angle (transform.forward, Direction);
		
		// At 135 degrees or more from forward the target is behind, so the kart turns right
		// slowly.
		if (forwardAngle >= 135) {
			steering = 1;
			ks.throttle = 0.25f;
		};
		
		Vector3 localVel = transform.InverseTransformDirection (rigidbody.velocity);

		if (ks.ExpectedSpeed > 1 && localVel.z < 1)
			reversing = true;
		
		if (reversing)
		{
			Debug.DrawRay (transform.position, transform.forward * 6, Color.green);
			Debug.DrawRay (transform.position + transform.right, transform.forward * 6, Color.green);
			Debug.DrawRay (transform.position - transform.right, transform.forward * 6, Color.green);
			// Reversing ends only when all three rays, from the centre and one unit either side,
			// hit nothing within 6 units.
			if (!Physics.Raycast (transform.position, transform.forward, 6))
				if (!Physics.Raycast (transform.position + transform.right, transform.forward, 6))
					if (!Physics.Raycast (transform.position - transform.right, transform.forward, 6))
				reversing = false;
			steering = -steering;
			ks.throttle = -1;
		}
		
		
		ks.steer = steering;		
		}

		if (ks.startBoosting != -1)
		{
			// With lower Stupidity, throttle is forced to 1 only once startBoosting is at 2 or
			// below.
			if (Stupidity < 4 && ks.startBoosting <= 2)
				ks.throttle = 1;
			if (Stupidity > 7 && ks.startBoosting <= 3)
				ks.throttle = 1;
		}
		
		lastAngle = angle;
	}
	
	#region ItemFire
	
	// For use with weapons
	IEnumerator useItemRandom()
	{	
		Debug.Log ("Started Iteming!");
		// Integer Random.Range excludes its maximum, so the wait is 5 to 19 whole seconds; input
		// then stays held for two frames.
		yield return new WaitForSeconds(Random.Range(5, 20));
		ki.input = true;
		yield return null;
		yield return null;
		Debug.Log ("Done Iteming!");
		ki.input = false;
		usedItem = false;
	}
	
	// Just activate the shield then leave
	IEnumerator useShield()
	{	
		Debug.Log ("Started Iteming!");
		ki.input = true;
		// Keeps the button held until the item is gone.
		while (ki.heldPowerUp != -1)
		yield return null;
		Debug.Log ("Done Iteming!");
		ki.input = false;
		usedItem = false;
	}
	
	//  Just fire the projectile any time there's a kart ahead
	IEnumerator FireProjectile()
	{		
		while (true)
		{
			RaycastHit hit = new RaycastHit();
			// Presses only when a 25-unit forward ray hits an object tagged Kart; otherwise it
			// checks again next frame.
			if (Physics.Raycast(transform.position, transform.forward, out hit, 25) && hit.transform.tag == "Kart")
			{
				ki.input = true;
				break;
			}
			yield return null;
		}
		yield return null;
		ki.input = false;
		usedItem = false;
	}
	
#endregion	

	/// <summary>
	/// Wraps val into the range min to max-1 by repeatedly stepping by max-min; e.g. (12, 0, 10)
	/// becomes 2.
	/// </summary>
	public int NumClamp ( int val, int min, int max)
	{
	    while (val > max-1)
	        val -= max - min;
	    while (val < min)
	        val += max - min;
	    return val;
	}
}
