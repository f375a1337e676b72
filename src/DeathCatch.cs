/*
 * When this object enters a trigger named "DeathCatch", it plays particles and, for a kart, halts
 * its expected speed. After 0.75 s it makes the body kinematic. A kart is then placed on its
 * current position point, facing the next point. One frame later physics resumes and the particles
 * stop.
 */
using System;
using UnityEngine;
using System.Collections;
[Serializable]
public class DeathCatch : MonoBehaviour
{
    public ParticleSystem DeathParticles;

    public virtual IEnumerator OnTriggerEnter(Collider other)
    {
        if (other.name == "DeathCatch")
        {
            DeathParticles.Play();
            // Only objects with a kartScript have their expected speed zeroed or are repositioned.
            if ((((kartScript) transform.GetComponent(typeof(kartScript))) != null))
            {
                ((kartScript) transform.GetComponent(typeof(kartScript))).ExpectedSpeed = 0;
            } 
            
            yield return new WaitForSeconds(0.75f);
            // While kinematic, physics cannot move the body as it is placed.
            rigidbody.isKinematic = true;
            if ((((kartScript) transform.GetComponent(typeof(kartScript))) != null))
            {
                TrackData td = (TrackData) GameObject.Find("Track Manager").transform.GetComponent(typeof(TrackData));
                Vector3 nPos = td.PositionPoints[((Position_Finding) transform.GetComponent(typeof(Position_Finding))).currentPos].rep.position;
                Vector3 n1Pos;
                // Past the last point the kart faces point 0. With 10 points and currentPos 9, it
                // faces point 0.
                if ((((Position_Finding) transform.GetComponent(typeof(Position_Finding))).currentPos + 1) < td.PositionPoints.Length)
                {
                    n1Pos = td.PositionPoints[((Position_Finding) transform.GetComponent(typeof(Position_Finding))).currentPos + 1].rep.position;
                }
                else
                {
                    n1Pos = td.PositionPoints[0].rep.position;
                } 
                
                transform.position = nPos;
                transform.rotation = Quaternion.Euler(0f, 0f, 0f);
                // The kart faces along the segment to the next point, with world up kept as up.
                transform.rotation = Quaternion.LookRotation((n1Pos - nPos), Vector3.up);
            } 
            
            // It waits one frame while still kinematic, then releases it with a slight downward
            // velocity.
            yield return null;
            rigidbody.isKinematic = false;
            rigidbody.velocity = new Vector3(0f, -0.1f, 0f);
            DeathParticles.Stop();
        } 
        
    }
}
