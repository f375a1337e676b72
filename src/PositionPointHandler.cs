/*
 * Marks a position point in the scene view with a white sphere of radius 1.
 */
using System;
using UnityEngine;
[Serializable]
public class PositionPointHandler : MonoBehaviour
{
    public virtual void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawSphere(transform.position, 1f);
    }
}
