/*
 * Steers a thrown egg toward the nearest kart other than its thrower by rewriting the Egg's
 * direction every physics step.
 */
using System;
using UnityEngine;

[Serializable]
public class JR : MonoBehaviour
{
    public UnityEngine.Transform target;
    [HideInInspector]
    public UnityEngine.Transform parent;
    private float closestDistance;
    
    public virtual void Start()
    {
        parent = transform.parent;
        closestDistance = Mathf.Infinity;
        // If no other kart is found, target keeps its previous value; with none the egg flies straight.
        UnityEngine.GameObject[] players = GameObject.FindGameObjectsWithTag("Kart");
        for (int i = 0; i < players.Length; i++)
        {
            // The thrower is skipped, and the closest of the remaining karts becomes the target.
            if (players[i].transform != parent)
            {
                if (Vector3.Distance(transform.position, players[i].transform.position) < closestDistance)
                {
                    target = players[i].transform;
                    closestDistance = Vector3.Distance(transform.position, players[i].transform.position);
                }
            }
        }
        
        transform.parent = null;
    }
    
    public virtual void FixedUpdate()
    {
        // Needs an Egg on the same object; the direction is overwritten each step, so it follows a
        // moving target.
        Egg egg = (Egg) transform.GetComponent(typeof(Egg));
        if (target != null)
            egg.direction = (target.position - transform.position).normalized;
    }
}
