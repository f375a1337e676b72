using System;
using UnityEngine;

[Serializable]
public class Particle_Destroy : MonoBehaviour
{
    public Particle_Destroy()
    {
    }
    
    public virtual void Update()
    {
        // Needs a ParticleSystem on this object. The whole object is removed once it stops.
        if (((UnityEngine.ParticleSystem) ((UnityEngine.Component) transform).particleSystem).isStopped)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }
    
    public virtual void Main()
    {
    }
}
