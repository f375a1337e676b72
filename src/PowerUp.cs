/// <summary>
/// Serializable data for one item: name, icon, model, ItemType, a multiple-use flag and likelihood
/// values.
/// </summary>
[System.Serializable]
public class PowerUp
{
	public string Name;
	public UnityEngine.Texture2D Icon;
	public UnityEngine.Transform Model;
	public ItemType type;
	public bool MultipleUses = false;
	public int[] likelihood;
}
