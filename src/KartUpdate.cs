/*
 * Shares a kart's movement over the network: the owner sends its position and rotation every five
 * frames, and the other peers ease their copy toward the last value received. Smoothing starts
 * only after the first message arrives.
 */
using UnityEngine;

[System.Serializable]
public class KartUpdate : MonoBehaviour {
    Vector3 pos;
    Quaternion rot;
    bool ready;
	[RPC]
    virtual public void IhaveMoved(Vector3 position, Quaternion rotation, NetworkMessageInfo info) {
        // Messages from this peer itself are ignored, but they still switch on smoothing.
        if (info.sender != Network.player) {
            pos = position;
            rot = rotation;
        }
        if (!ready)
            ready = true;
    }
	virtual public void FixedUpdate() {
        if (ready) {
            // Moves a deltaTime share of the gap each physics step. With a 0.02 s step, that is 2%
            // of the remaining distance.
            transform.position = Vector3.Lerp(transform.position, pos, Time.deltaTime);
            transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime);
        }
    }
    virtual public void Awake() {
        StartCoroutine("SendUpdate");
    }
	virtual public System.Collections.IEnumerator SendUpdate() {

        while (true) {
            // Only the owning peer sends updates.
            if (networkView.owner == Network.player)
                networkView.RPC("IhaveMoved",RPCMode.Others,transform.position, transform.rotation);

            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
        }
    }
}
