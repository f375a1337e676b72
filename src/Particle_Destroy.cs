/*
 * Destroys its GameObject on the first Update after its particle system reports stopped.
 */
using System;
using UnityEngine;

[Serializable]
public class Particle_Destroy : MonoBehaviour
{
    public virtual void Update()
    {
        if (particleSystem.isStopped)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
