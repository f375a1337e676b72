/// <summary>
/// Serializable data for one camera move: start and end position and rotation, plus travel time.
/// </summary>
[System.Serializable]
public class CameraPoint
{
	public UnityEngine.Vector3 StartPoint;
	public UnityEngine.Vector3 EndPoint;
	public UnityEngine.Vector3 StartRotation;
	public UnityEngine.Vector3 EndRotation;
	public float TravelTime;
}
