// Engine stand-in: sound, animation, cameras, rendering, textures and particles. They keep their
// state and are otherwise silent: nothing is drawn or played.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Vector4
	{
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Vector4 Lerp(Vector4 a, Vector4 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector4(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
		}
	}

	public class Texture : Object
	{
		/// <summary>
		/// Every texture reports 64 here, whatever it holds; Unity's Texture gives the real width
		/// and height of the image.
		/// </summary>
		public virtual int width { get { return 64; } }
		public virtual int height { get { return 64; } }
	}

	public class Texture2D : Texture
	{
		int w, h;
		Color[] pixels;
		public Texture2D(int width, int height) { w = width; h = height; pixels = new Color[width * height]; }
		public override int width { get { return w; } }
		public override int height { get { return h; } }
		public void SetPixel(int x, int y, Color color) { pixels[y * w + x] = color; }
		/// <summary>
		/// Does nothing in this stub; in Unity, Apply uploads the pixels set so far to the graphics
		/// card, and without it SetPixel changes are not seen when rendering.
		/// </summary>
		public void Apply() { }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop;
		public bool isPlaying;
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		/// <summary>
		/// Both PlayOneShot overloads are empty here, so no clip plays and isPlaying stays
		/// unchanged; Unity plays the given clip once over whatever the source is playing.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class AudioListener : Behaviour { }

	public class Animator : Behaviour
	{
		internal Dictionary<string, object> parameters = new Dictionary<string, object>();
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) ? (float)v : 0; }
	}

	public class Camera : Behaviour
	{
		public float depth, fieldOfView = 60;
		public Rect rect = new Rect(0, 0, 1, 1);
	}

	public class Shader : Object { }

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		internal Dictionary<string, object> properties = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { properties[propertyName + "_Offset"] = offset; }
		public void SetTextureScale(string propertyName, Vector2 scale) { properties[propertyName + "_Scale"] = scale; }
		public Vector2 GetTextureOffset(string propertyName) { object v; return properties.TryGetValue(propertyName + "_Offset", out v) ? (Vector2)v : Vector2.zero; }
		public void SetVector(string propertyName, Vector4 vector) { properties[propertyName] = vector; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material mat;
		public Material material { get { return mat ?? (mat = new Material((Shader)null)); } set { mat = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Color color = Color.grey;
		public Rect pixelInset;
	}

	// As in the engine, a system that does not loop stops by itself once its duration has run.
	public class ParticleSystem : Component
	{
		public float duration = 5;
		public bool loop = true;
		bool playing;
		float started;
		public bool isStopped { get { return !playing || !loop && Time.time - started >= duration; } }
		public void Play() { playing = true; started = Time.time; }
		public void Stop() { playing = false; }
	}

	public class ParticleEmitter : Component
	{
		public float minSize, maxSize, minEmission, maxEmission;
		public Vector3 worldVelocity, localVelocity;
	}

	public class ParticleAnimator : Component
	{
		public float damping, sizeGrow;
		public Vector3 force, rndForce;
	}
}
