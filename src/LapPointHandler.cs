/*
 * Marks a lap point in the scene view with a small green sphere.
 */
using System;
using UnityEngine;
[Serializable]
public class LapPointHandler : MonoBehaviour
{
    private TrackData td;

    public virtual void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(transform.position, 0.2f);
    }
}
