using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class VotingScreen : MonoBehaviour
{
	public bool hidden = true;
	private CurrentGameData gd;
	// Each vote is a track index counted across all cups.
	private List<int> votes = new List<int>();
	private int selected = -1;

	public virtual void Awake () {
		gd = (CurrentGameData)transform.GetComponent(typeof(CurrentGameData));
	}

	[RPC]
	public virtual void VoteUpdate (int track) {
		votes.Add(track);
	}

	[RPC]
	public virtual IEnumerator StartRoll (int winner) {
		// The highlight runs twice round the votes and stops on the winner, in three seconds,
		// inside the hosts' five second wait before loading.
		int steps = votes.Count * 2 + winner;
		for (int i = 0; i <= steps; i++) {
			selected = i % votes.Count;
			yield return new WaitForSeconds(3f / (steps + 1));
		}
	}

	public virtual void OnGUI () {
		if (hidden)
			return;
		Texture2D Selected = (Texture2D)Resources.Load("UI Textures/Level Selection/Selected", typeof(Texture2D));
		float size = Screen.width / 8f;
		for (int i = 0; i < votes.Count; i++) {
			int cup = 0;
			int track = votes[i];
			while (track >= gd.Tournaments[cup].Tracks.Length) {
				track -= gd.Tournaments[cup].Tracks.Length;
				cup++;
			}
			// Six votes to a row, at most twelve racers.
			Rect Stage = new Rect(Screen.width / 2f - 3 * (size + 10) + (i % 6) * (size + 10), Screen.height / 2f - size + (i / 6) * (size + 10), size, size);
			GUI.DrawTexture(Stage, gd.Tournaments[cup].Tracks[track].Logo);
			if (i == selected)
				GUI.DrawTexture(Stage, Selected);
		}
	}
}
