using UnityEngine;

[System.Serializable]
public class Position_Finding : MonoBehaviour
{
	// Index of the last position point passed; karts start on the grid behind point 0 with it passed.
	public int currentPos;
	// Points passed in the whole race, so Lap * PositionPoints.Length + currentPos.
	public int currentTotal;
	// Distance to the next point; smaller is further ahead.
	public float currentDistance;
	// Laps completed.
	public int Lap;
	// Race rank, 0 for first, written by Race_Master and the hosts.
	public int position;
	private TrackData td;

	public virtual void Awake () {
		td = (TrackData)GameObject.Find("Track Manager").GetComponent(typeof(TrackData));
	}

	public virtual void Update () {
		int count = td.PositionPoints.Length;
		int next = (currentPos + 1) % count;
		// The next point is passed on crossing, within its RoadWidth of it, the plane through it that
		// faces from the last passed point toward the point after the next one.
		Vector3 along = td.PositionPoints[(next + 1) % count].rep.position - td.PositionPoints[currentPos].rep.position;
		if (Vector3.Dot(transform.position - td.PositionPoints[next].rep.position, along) > 0 && Vector3.Distance(transform.position, td.PositionPoints[next].rep.position) <= td.PositionPoints[next].RoadWidth) {
			currentPos = next;
			currentTotal++;
			if (next == 0)
				Lap++;
			next = (currentPos + 1) % count;
		}
		currentDistance = Vector3.Distance(transform.position, td.PositionPoints[next].rep.position);
	}
}
