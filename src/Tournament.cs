/// <summary>
/// Serializable data for one tournament: name, icon, trophy models, last ranks, its tracks and an
/// unlocked flag.
/// </summary>
[System.Serializable]
public class Tournament
{
	public string Name;
	public UnityEngine.Texture2D Icon;
	public UnityEngine.Transform[] TrophyModels;
	public string[] LastRank;
	public Track[] Tracks;
	public bool Unlocked = false;
}
