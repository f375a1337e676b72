/// <summary>
/// Serializable data for one track: name, logo, preview image, best time and scene ID.
/// </summary>
[System.Serializable]
public class Track
{
	public string Name;
	public UnityEngine.Texture2D Logo;
	public UnityEngine.Texture2D Preview;
	public Timer BestTrackTime;
	public string SceneID;
}
