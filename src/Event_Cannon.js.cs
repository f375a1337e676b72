/// <summary>
/// Plays a cannon's Fire animation when a Player-tagged object enters the trigger, and turns that
/// object's Animator on. The Animator is turned off when a Player-tagged collision ends.
/// </summary>
[System.Serializable]
public class Event_Cannon : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject Cannon;
	public UnityEngine.Animator anim;
	public bool Fix;
	public virtual void  Start()
	{
		// If Cannon has no Animator, anim stays null and OnTriggerEnter throws when it sets Fire.
		anim = ((UnityEngine.Animator)(Cannon.GetComponent("Animator")));
	}
	public virtual void  Update()
	{
	}
	public virtual void  OnTriggerEnter( UnityEngine.Collider other)
	{
		if (other.gameObject.tag == "Player") {
			anim.SetBool("Fire",true);
			StartCoroutine(Reset());
			UnityEngine.MonoBehaviour.print("Collision");
			((UnityEngine.Animator)other.GetComponent(typeof( UnityEngine.Animator))).enabled = true;
		}
	}
	public virtual void  OnCollisionExit( UnityEngine.Collision pl)
	{
		if (pl.gameObject.tag == "Player") ((UnityEngine.Animator)pl.gameObject.GetComponent(typeof( UnityEngine.Animator))).enabled = false;
	}
	/// <summary>
	/// Clears Fire one second after firing, then sets Fix after one more second. Each trigger entry
	/// starts its own copy of this sequence.
	/// </summary>
	public virtual System.Collections.IEnumerator  Reset()
	{
		yield return new UnityEngine.WaitForSeconds(1);
		anim.SetBool("Fire",false);
		yield return new UnityEngine.WaitForSeconds(1);
		Fix = true;
	}
}
