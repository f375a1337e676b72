/// <summary>
/// Serializable data for one selectable character: name, models, icon, sounds for selection, hits
/// and taunts, and an unlocked flag that starts false.
/// </summary>
[System.Serializable]
public class Character
{
	public string Name;
	public UnityEngine.Transform model;
	public UnityEngine.Transform CharacterModel_Standing;
	public UnityEngine.AudioClip selectedSound;
	public UnityEngine.AudioClip[] hitSounds;
	public UnityEngine.AudioClip[] tauntSounds;
	public bool Unlocked = false;
	public UnityEngine.Texture2D Icon;
}
