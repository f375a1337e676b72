using UnityEngine;

[System.Serializable]
public class TrackData : MonoBehaviour
{
	// In driving order; point 0 is the start line and the last point leads back to it.
	public PositionPoint[] PositionPoints;
	public CameraPoint[] IntroPans;
	public int Laps = 3;
	public float Scale = 1;
	public bool LoopedTrack;
	public AudioClip backgroundMusic;
}
