/*
 * Scrolls the material's main texture vertically; the offset is -(Time.time × scrollSpeed), e.g.
 * -2 at 4 seconds with 0.5.
 */
using System;
using UnityEngine;

[Serializable]
public class Scrolling_Texture : MonoBehaviour
{
    public float scrollSpeed;
    
    public Scrolling_Texture()
    {
        scrollSpeed = 0.5f;
    }
    
    public virtual void FixedUpdate()
    {
        renderer.material.SetTextureOffset("_MainTex", new UnityEngine.Vector2(0, -(Time.time * scrollSpeed)));
    }
}
