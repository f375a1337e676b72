using System.Collections;
using System;
using UnityEngine;

/// <summary>
/// Projectile that skims along the ground, spins out a kart it touches and removes itself after 15
/// seconds.
/// </summary>
[Serializable]
public class Egg : MonoBehaviour
{
    public UnityEngine.Vector3 direction;
    public System.Single flightSpeed;
    public System.Single nextHeight;
    
    public Egg()
    {
        flightSpeed = 10f;
    }
    
    public virtual System.Collections.IEnumerator Start()
    {
        // The heading points away from the parent and is flattened to horizontal, so a parent is
        // required at Start.
        direction = transform.position - transform.parent.position;
        direction.y = 0;
        // When JR is present it keeps the parent long enough to record it and detaches the egg
        // itself.
        if (((UnityEngine.Component) transform).GetComponent(typeof(JR)) == null)
        {
            transform.parent = null;
        }
        
        nextHeight = transform.position.y;
        yield return new WaitForSeconds(((System.Single) (15)));
        UnityEngine.Object.Destroy(gameObject);
    }
    
    public virtual void FixedUpdate()
    {
        // Height comes only from nextHeight, which keeps the egg 1 unit above the last ground hit.
        transform.position = new UnityEngine.Vector3(((UnityEngine.Vector3) (transform.position)).x, nextHeight, ((UnityEngine.Vector3) (transform.position)).z);
        transform.position += (direction.normalized * flightSpeed) * Time.fixedDeltaTime;
        transform.rotation *= UnityEngine.Quaternion.Euler(((UnityEngine.Vector3) ((new UnityEngine.Vector3(((System.Single) (1)), ((System.Single) (1)), ((System.Single) (1))) * flightSpeed) * Time.fixedDeltaTime)) * 5f);
        RaycastHit hit = new RaycastHit();
        // Probes one step ahead, up to 15 units down. With no hit the previous height is kept.
        if (Physics.Raycast((transform.position + direction.normalized * flightSpeed * Time.fixedDeltaTime), Vector3.down, out hit, ((System.Single) (15))))
        {
            nextHeight = hit.point.y + 1;
        }
    }
    
    public virtual void OnTriggerEnter(UnityEngine.Collider other)
    {
        // A homing egg passes through the kart stored in JR.parent. Any other trigger destroys the
        // egg.
        if (((UnityEngine.Component) transform).GetComponent(typeof(JR)) == null || !(Boo.Lang.Runtime.RuntimeServices.EqualityOperator(other.transform, (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(((JR) ((UnityEngine.Component) transform).GetComponent(typeof(JR))).parent, null) ? null : ((JR) ((UnityEngine.Component) transform).GetComponent(typeof(JR))).parent))))
        {
            if (((UnityEngine.Component) other).tag == "Kart")
            {
                ((kartScript) ((UnityEngine.Component) other.transform).GetComponent(typeof(kartScript))).SpinOut();
            }
            
            UnityEngine.Object.Destroy(gameObject);
        }
    }
    
    public virtual void Main()
    {
    }
}
