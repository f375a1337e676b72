/*
 * Moves an egg projectile flat across the ground at flightSpeed, following the terrain, and
 * destroys it on contact or after 15 seconds. A JR component on the same object can steer it and
 * keep it from hitting its thrower.
 */
using System.Collections;
using System;
using UnityEngine;

[Serializable]
public class Egg : MonoBehaviour
{
    public UnityEngine.Vector3 direction;
    public float flightSpeed;
    public float nextHeight;
    
    public Egg()
    {
        flightSpeed = 10f;
    }
    
    public virtual System.Collections.IEnumerator Start()
    {
        // The parent must exist here: the flight direction is the horizontal offset from the
        // parent, and height is handled separately through nextHeight.
        direction = transform.position - transform.parent.position;
        direction.y = 0;
        // Without JR the egg detaches here; otherwise JR.Start records the parent and then
        // detaches it.
        if (transform.GetComponent(typeof(JR)) == null)
        {
            transform.parent = null;
        }
        
        nextHeight = transform.position.y;
        yield return new WaitForSeconds(15);
        UnityEngine.Object.Destroy(gameObject);
    }
    
    public virtual void FixedUpdate()
    {
        transform.position = new UnityEngine.Vector3(transform.position.x, nextHeight, transform.position.z);
        transform.position += (direction.normalized * flightSpeed) * Time.fixedDeltaTime;
        transform.rotation *= UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(1, 1, 1) * flightSpeed * Time.fixedDeltaTime * 5f);
        RaycastHit hit = new RaycastHit();
        // Casts 15 units down from where the next step will land and keeps the egg 1 unit above
        // any hit; with no hit the height stays the same.
        if (Physics.Raycast((transform.position + direction.normalized * flightSpeed * Time.fixedDeltaTime), Vector3.down, out hit, 15))
        {
            nextHeight = hit.point.y + 1;
        }
    }
    
    public virtual void OnTriggerEnter(UnityEngine.Collider other)
    {
        // With JR, the recorded parent kart is ignored; any other trigger destroys the egg and
        // spins out karts tagged Kart.
        if (transform.GetComponent(typeof(JR)) == null || other.transform != ((JR) transform.GetComponent(typeof(JR))).parent)
        {
            if (other.tag == "Kart")
            {
                ((kartScript) other.transform.GetComponent(typeof(kartScript))).SpinOut();
            }
            
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
