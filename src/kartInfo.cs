/*
 * Draws one kart's HUD inside that kart's share of the screen: the held item icon, the lap count,
 * the lapis count and the race place. Each frame it also sizes the kart's cameras to that same
 * share. Start caches the track, the game data and the kart's own race components, so the kart
 * needs Position_Finding, kartScript and kartItem, and objects named Track Manager and GameData
 * must exist.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class kartInfo : MonoBehaviour
{
	// The HUD shows from GO until the kart finishes.
	public bool hidden = true;
	public ScreenType screenPos = ScreenType.Full;
	public Camera[] cameras;

	private TrackData td;
	private CurrentGameData gd;
	private Position_Finding pf;
	private kartScript ks;
	private kartItem ki;

	public virtual void Start()
	{
		td = (TrackData)GameObject.Find("Track Manager").GetComponent(typeof(TrackData));
		gd = (CurrentGameData)GameObject.Find("GameData").GetComponent(typeof(CurrentGameData));
		pf = (Position_Finding)transform.GetComponent(typeof(Position_Finding));
		ks = (kartScript)transform.GetComponent(typeof(kartScript));
		ki = (kartItem)transform.GetComponent(typeof(kartItem));
	}

	public virtual void Update()
	{
		// Online karts get no cameras here.
		if (cameras != null)
			for (int i = 0; i < cameras.Length; i++)
				cameras[i].rect = ScreenArea();
	}

	public virtual void OnGUI()
	{
		if (hidden)
			return;
		// Camera.rect counts y from the bottom, the GUI from the top.
		Rect area = ScreenArea();
		float w = area.width * Screen.width;
		float h = area.height * Screen.height;
		GUI.BeginGroup(new Rect(area.x * Screen.width, (1 - area.y - area.height) * Screen.height, w, h));
		float s = h / 5f;

		if (ki.heldPowerUp != -1)
			GUI.DrawTexture(new Rect(10, 10, s, s), gd.PowerUps[ki.heldPowerUp].Icon, ScaleMode.ScaleToFit);
		// The shown lap is Lap + 1 clamped to the track's laps, so after the last lap of three it
		// still reads 3/3, not 4/3.
		GUI.Label(new Rect(w - s * 2 - 10, 10, s * 2, s / 2), "Lap " + Mathf.Clamp(pf.Lap + 1, 1, td.Laps) + "/" + td.Laps);
		GUI.Label(new Rect(10, h - s / 2 - 10, s * 2, s / 2), "Lapis " + ks.lapisAmount);
		// position is 0 for first, so the place textures are named from 1.
		Texture2D place = (Texture2D)Resources.Load("UI Textures/GrandPrix Positions/" + (pf.position + 1), typeof(Texture2D));
		GUI.DrawTexture(new Rect(w - s - 10, h - s - 10, s, s), place, ScaleMode.ScaleToFit);

		GUI.EndGroup();
	}

	private Rect ScreenArea()
	{
		// For example, BottomRight gives x 0.5, y 0 and a size of 0.5 by 0.5, which is the lower
		// right quarter in camera coordinates.
		float x = (screenPos == ScreenType.TopRight || screenPos == ScreenType.BottomRight) ? 0.5f : 0;
		float y = (screenPos == ScreenType.TopLeft || screenPos == ScreenType.TopRight || screenPos == ScreenType.Top) ? 0.5f : 0;
		float width = (screenPos == ScreenType.Full || screenPos == ScreenType.Top || screenPos == ScreenType.Bottom) ? 1 : 0.5f;
		float height = screenPos == ScreenType.Full ? 1 : 0.5f;
		return new Rect(x, y, width, height);
	}
}
