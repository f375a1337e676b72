/// <summary>
/// Serializable data for one kart body: name, icon, model and an unlocked flag.
/// </summary>
[System.Serializable]
public class Kart
{
	public string Name;
	public UnityEngine.Texture2D Icon;
	public UnityEngine.Transform model;
	public bool Unlocked = false;
}
