/// <summary>
/// Serializable data for one wheel set: name, icon, model and an unlocked flag.
/// </summary>
[System.Serializable]
public class Wheel
{
	public string Name;
	public UnityEngine.Texture2D Icon;
	public UnityEngine.Transform model;
	public bool Unlocked = false;
}
