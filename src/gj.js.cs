/// <summary>
/// Moves any object with a kartScript that enters this trigger from this object's position to
/// targetPos over cannonTime seconds of real time. The kart is locked while it moves and unlocked
/// on arrival.
/// </summary>
[System.Serializable]
public class gj : UnityEngine.MonoBehaviour
{
	public UnityEngine.Vector3 targetPos;
	public float cannonTime = 5.0f;
	public virtual void  OnTriggerEnter( UnityEngine.Collider other)
	{
		if (((kartScript)(other.transform.GetComponent(typeof( kartScript)))) != null) {
			UnityEngine.Debug.Log("PUSH!");
			((kartScript)other.transform.GetComponent(typeof( kartScript))).locked = true;
			StartCoroutine(Push(other.transform));
		}
	}
	public virtual System.Collections.IEnumerator  Push( UnityEngine.Transform obj)
	{
		float t = UnityEngine.Time.realtimeSinceStartup;
		// The loop ends once the object is within 0.5 units of targetPos. Each step zeroes
		// ExpectedSpeed and the rigidbody's velocity, so only the scripted motion moves the kart.
		while (UnityEngine.Vector3.Distance(obj.position,targetPos) > 0.5f) {
			// Position comes from elapsed real time, not from frame count. With cannonTime 5, the
			// kart is halfway after 2.5 s. The path starts at this object, not where the kart
			// entered.
			obj.position = UnityEngine.Vector3.Lerp(transform.position,targetPos,(UnityEngine.Time.realtimeSinceStartup - t) / cannonTime);
			((kartScript)obj.GetComponent(typeof( kartScript))).ExpectedSpeed = 0;
			obj.LookAt(targetPos);
			obj.rigidbody.velocity = new UnityEngine.Vector3(0,0,0);
			yield return null;
		}
		((kartScript)obj.GetComponent(typeof( kartScript))).locked = false;
	}
}
