/// <summary>
/// Serializable data for one hat: name, icon, model and an unlocked flag.
/// </summary>
[System.Serializable]
public class Hat
{
	public string Name;
	public UnityEngine.Texture2D Icon;
	public UnityEngine.Transform Model;
	public bool Unlocked = false;
}
