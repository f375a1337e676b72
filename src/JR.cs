using System;
using UnityEngine;

/// <summary>
/// Homing for an Egg on the same object. It picks the nearest Kart other than its parent at Start,
/// then aims the Egg's direction at that kart every physics step.
/// </summary>
[Serializable]
public class JR : MonoBehaviour
{
    public UnityEngine.Transform target;
    [HideInInspector]
    public UnityEngine.Transform parent;
    private System.Single closetDistance;
    
    public JR()
    {
    }
    
    public virtual void Start()
    {
        parent = transform.parent;
        closetDistance = Mathf.Infinity;
        // If no other kart is found, target keeps its previous value; with none the egg flies straight.
        UnityEngine.GameObject[] players = GameObject.FindGameObjectsWithTag("Kart");
        for (int i = 0; i < ((System.Array) players).Length; i++)
        {
            if (players[i].transform != parent)
            {
                if (Vector3.Distance(transform.position, players[i].transform.position) < closetDistance)
                {
                    target = players[i].transform;
                    closetDistance = Vector3.Distance(transform.position, players[i].transform.position);
                }
            }
        }
        
        // The parent is recorded above before detaching, so the firing kart stays excluded.
        transform.parent = null;
    }
    
    public virtual void FixedUpdate()
    {
        Egg temp = (Egg) ((UnityEngine.Component) transform).GetComponent(typeof(Egg));
        if (target != null)
            temp.direction = (target.position - transform.position).normalized;
    }
    
    public virtual void Main()
    {
    }
}
