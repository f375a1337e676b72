/*
 * Picks a random target orientation every three seconds and eases the object toward it each frame.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CY_Light : MonoBehaviour
{
    public float Speed = 0.2f;
    private Quaternion NewRot;
    public virtual IEnumerator Start()
	{
	    while (true)
	    {
            NewRot = Quaternion.Euler(Random.Range(-20, 20), Random.Range(160, 200), Random.Range(-20, 20));

	        yield return new WaitForSeconds(3);
	    }   
	}

    public virtual void Update()
    {
        // Speed times frame time is the fraction of the remaining rotation closed per frame.
        transform.rotation = Quaternion.Lerp(transform.rotation, NewRot, Speed*Time.deltaTime);
    }
}
