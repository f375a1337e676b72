/// <summary>
/// Serializable data for one track point: a transform, its Point type and the road width there.
/// </summary>
[System.Serializable]
public class PositionPoint
{
	public UnityEngine.Transform rep;
	public Point type;
	public float RoadWidth;
}
