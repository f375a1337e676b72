/// <summary>
/// Plays a sprite-sheet animation by setting the main texture's offset and scale every frame. The
/// tile shown is picked from the elapsed time and the tile grid size.
/// </summary>
[System.Serializable]
public class AnimatedTextureUV : UnityEngine.MonoBehaviour
{
	public int uvAnimationTileX = 24;
	public int uvAnimationTileY = 1;
	public float framesPerSecond = 10.0f;
	public virtual void  Update()
	{
		int index = ((int)(UnityEngine.Time.time * framesPerSecond));
		// Repeat when exhausting all frames
		index = index % (uvAnimationTileX * uvAnimationTileY);
		var size = new UnityEngine.Vector2(1.0f / uvAnimationTileX,1.0f / uvAnimationTileY);
		var uIndex = index % uvAnimationTileX;
		var vIndex = index / uvAnimationTileX;
		UnityEngine.Vector2 offset;
		// Rows are counted from the top. With 24x1 tiles at 10 fps, at 3.5 s the index is 35 % 24
		// = 11, so the offset is (11/24, 0).
		offset = new UnityEngine.Vector2(uIndex * size.x,1.0f - size.y - vIndex * size.y);
		renderer.material.SetTextureOffset("_MainTex",offset);
		renderer.material.SetTextureScale("_MainTex",size);
	}
}
