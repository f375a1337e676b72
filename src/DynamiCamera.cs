/*
 * Holds inspector settings for a camera: type, path ends, travel area, rotation mode and speeds.
 * Its only behaviour, in the editor and in play, is to rename its GameObject to "DynamiCamera".
 */
using System;
using UnityEngine;
[Serializable]
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class DynamiCamera : MonoBehaviour
{
    public Type cameraType = Type.Fixed;
    public bool FixedRotaton = false;
    public Vector3 PathStart;
    public Vector3 PathEnd;
    public bool Automatic = false;
    public float FixedSpeed = 3;
    public Vector3 TravelAreaCentre;
    public Vector3 TravelAreaScale = new Vector3(1, 1, 1);
    public RotationType RotationTypes = RotationType.Fixed;
    public float RotateSpeed = 3;

    public virtual void Update()
    {
        // The name is assigned only when it differs.
        if ((transform.name != "DynamiCamera"))
        {
            transform.name = "DynamiCamera";
        } 
        
    }
}
