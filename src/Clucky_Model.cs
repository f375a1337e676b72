/*
 * Keeps Clucky just ahead of and half a unit above this object in the world-space input direction,
 * facing that way; with no stick input it uses local forward.
 */
using UnityEngine;

public class Clucky_Model : MonoBehaviour {

    public Transform Clucky;

	// Update is called once per frame
	void Update () {

        Vector3 Direction = new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical"));

        if (Direction.magnitude < 0.1f)
            Direction = new Vector3(0f, 0f, 1f);

        Vector3 MoveVector = transform.TransformDirection(Direction).normalized;

        Clucky.LookAt((transform.position + new Vector3(0f, 0.5f, 0f)) + (MoveVector * 2f));
        // The move eases in rather than snapping: at 60 fps the factor is about 0.05, so Clucky
        // closes about 5% of the remaining gap each frame.
        Clucky.position = Vector3.Lerp(Clucky.position, (transform.position + new Vector3(0f, 0.5f, 0f)) + (MoveVector * 1.5f), Time.deltaTime * 3f);
    }
}
