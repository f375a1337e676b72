using UnityEngine;

public class Clucky_FireEgg : MonoBehaviour {

    public Transform egg;

	// Use this for initialization
	void Start () {
        // Fires once, on spawn, using this object's position and rotation.
        Instantiate(egg, transform.position, transform.rotation);
	}
}
