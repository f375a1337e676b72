/// <summary>
/// Runs a timed intro. After half a second the disclaimer image starts to fade in and each lobby AI
/// is sent 100 units along x. Seven seconds later the image fades out, and scene index 1 loads one
/// second after that. Start drives the timing through BlackOut, and OnGUI turns that flag into the
/// alpha value BlackOutC.
/// </summary>
[System.Serializable]
public class IntroScript : UnityEngine.MonoBehaviour
{
	public LobbyAI[] AIs;
	public bool BlackOut = true;
	/// <summary>
	/// Alpha of the drawn image on a 0 to 255 scale. It starts at 0, so nothing shows until
	/// BlackOut is cleared.
	/// </summary>
	private float BlackOutC;
	public virtual System.Collections.IEnumerator  Start()
	{
		yield return new UnityEngine.WaitForSeconds(0.5f);
		BlackOut = false;
		for (int i = 0;i < AIs.Length;i++)AIs[i].TraveltoPos = AIs[i].transform.position + new UnityEngine.Vector3(100,0,0);
		yield return new UnityEngine.WaitForSeconds(7);
		BlackOut = true;
		yield return new UnityEngine.WaitForSeconds(1);
		UnityEngine.Application.LoadLevel(1);
	}
	public virtual void  OnGUI()
	{
		UnityEngine.GUI.skin = ((UnityEngine.GUISkin)(UnityEngine.Resources.Load("GUISkins/Main Menu",typeof( UnityEngine.GUISkin))));
		var logo = ((UnityEngine.Texture2D)(UnityEngine.Resources.Load("UI Textures/Disclaimer",typeof( UnityEngine.Texture2D))));
		UnityEngine.GUI.color = new UnityEngine.Color32(255,255,255,(byte)BlackOutC);
		var cred = new UnityEngine.Rect(20,20,UnityEngine.Screen.width - 40,UnityEngine.Screen.height / 2f);
		UnityEngine.GUI.DrawTexture(cred,logo,UnityEngine.ScaleMode.ScaleToFit);
		// The fade in eases toward 256 without reaching it, so the byte cast above stays at 255 or
		// less. The fade out truncates to int on each call, which lets it settle at exactly 0.
		if (!BlackOut) BlackOutC = UnityEngine.Mathf.Lerp(BlackOutC,256,UnityEngine.Time.deltaTime);
		else BlackOutC = ((int)(UnityEngine.Mathf.Lerp(BlackOutC,0,UnityEngine.Time.deltaTime)));
	}
}
