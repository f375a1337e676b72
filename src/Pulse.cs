/// <summary>
/// Makes the material's color pulse forever between its starting color and the same color at 0.1
/// alpha. Each direction takes duration seconds.
/// </summary>
[System.Serializable]
public class Pulse : UnityEngine.MonoBehaviour
{
	public UnityEngine.Color colorStart;
	public UnityEngine.Color colorEnd;
	public float duration = 2.0f;
	public virtual void  Start()
	{
		// Replaces any colorStart set in the inspector with the material's current color.
		colorStart = renderer.material.color;
		colorEnd = new UnityEngine.Color(colorStart.r,colorStart.g,colorStart.b,0.1f);
		StartCoroutine(Fade());
	}
	public virtual System.Collections.IEnumerator  Fade()
	{
		for (; ; ) {
			float t = 0;
			while (t < duration) {
				renderer.material.color = UnityEngine.Color.Lerp(colorStart,colorEnd,t / duration);
				yield return null;
				// The time is added after the yield, so each pass shows its start color exactly on
				// its first frame.
				t += UnityEngine.Time.deltaTime;
			}
			t = 0;
			while (t < duration) {
				renderer.material.color = UnityEngine.Color.Lerp(colorEnd,colorStart,t / duration);
				yield return null;
				t += UnityEngine.Time.deltaTime;
			}
		}
	}
}
