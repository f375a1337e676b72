/// <summary>
/// When a collider tagged Kart enters this trigger, starts that kart's Boost coroutine with
/// argument 2.
/// </summary>
[System.Serializable]
public class BoostPad : UnityEngine.MonoBehaviour
{
	public virtual void  OnTriggerEnter( UnityEngine.Collider other)
	{
		if (other.transform.tag == "Kart") ((kartScript)other.transform.GetComponent(typeof( kartScript))).StartCoroutine("Boost",2);
	}
}
