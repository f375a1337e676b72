// Engine stand-in: the IndieEffects class of the third-party effects package that FisheyeEffect and
// Billboard call. Its render texture is a placeholder and a full-screen quad is only recorded.
namespace UnityEngine
{
	public class IndieEffects : MonoBehaviour
	{
		public static Texture2D renderTexture = new Texture2D(64, 64) { name = "IndieEffects.renderTexture" };
		public static void FullScreenQuad(Material material) { GUI.Record("FullScreenQuad [" + material.name + "]"); }
	}
}
