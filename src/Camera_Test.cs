/*
 * Keeps a single camera named "Test Camera" in the scene and, during play, sweeps it repeatedly
 * along the TestPan path. Update runs in the editor and in play to enforce the name. Start loops
 * forever, launching a Play pass every TravelTime seconds. Play moves and turns the camera by the
 * share of real time elapsed.
 */
using System;
using UnityEngine;
using System.Collections;
[Serializable]
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class Camera_Test : MonoBehaviour
{
    public CameraPoint TestPan;
    private float t;

    public virtual void Update()
    {
        // If no active object has the name, this one takes it; any other instance then removes its
        // own component, not its GameObject.
        if ((GameObject.Find("Test Camera") == null))
        {
            transform.name = "Test Camera";
        }
        else
        {
            if ((transform.name != "Test Camera"))
            {
                Debug.Log("You may only have one Test Camera per scene.");
                UnityEngine.Object.DestroyImmediate(this);
            } 
             
        } 
        
    }

    public virtual IEnumerator Start()
    {
        if (Application.isPlaying)
        {
            // A new pass starts every TravelTime seconds of scaled time, and each pass begins
            // again at StartPoint.
            while (true)
            {
                StartCoroutine_Auto(Play());
                yield return new WaitForSeconds(TestPan.TravelTime);
            }
        } 
        
    }

    public virtual IEnumerator Play()
    {
        Debug.Log(TestPan.TravelTime);
        float startTime = Time.realtimeSinceStartup;
        while (((Time.realtimeSinceStartup - startTime) < TestPan.TravelTime))
        {
            // The fraction is the share of TravelTime elapsed in real time, so Time.timeScale has
            // no effect. For example, 1.5 s of a 3 s pan gives 0.5, which is halfway.
            transform.position = Vector3.Lerp(TestPan.StartPoint, TestPan.EndPoint, ((Time.realtimeSinceStartup - startTime) / TestPan.TravelTime));
            transform.rotation = Quaternion.Slerp(Quaternion.Euler(TestPan.StartRotation), Quaternion.Euler(TestPan.EndRotation), ((Time.realtimeSinceStartup - startTime) / TestPan.TravelTime));
            yield return null;
        }

        Debug.Log((Time.realtimeSinceStartup - startTime));
    }
}
