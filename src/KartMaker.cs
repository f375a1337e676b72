/*
 * Builds a kart from the model lists in the CurrentGameData on this same object: the kart body, a
 * wheel at each anchor, the character in the seat and an optional hat on the character's head.
 * Display karts stop at the model. Other karts gain the tag, physics and race components that the
 * race scripts look for, and online karts also get network syncing.
 */
using UnityEngine;

[System.Serializable]
public class KartMaker : MonoBehaviour
{
	public virtual Transform SpawnKart (KartType type, int kart, int wheel, int character, int hat) {
		CurrentGameData gd = (CurrentGameData)transform.GetComponent(typeof(CurrentGameData));
		Transform newKart = (Transform)Instantiate(gd.Karts[kart].model);
		// The kart model's QA holds the seat first, then one anchor per wheel.
		QA seats = (QA)newKart.GetComponent(typeof(QA));
		for (int i = 1; i < seats.objects.Length; i++) {
			Transform newWheel = (Transform)Instantiate(gd.Wheels[wheel].model, seats.objects[i].position, seats.objects[i].rotation);
			newWheel.parent = seats.objects[i];
		}
		Transform newCharacter = (Transform)Instantiate(gd.Characters[character].model, seats.objects[0].position, seats.objects[0].rotation);
		newCharacter.parent = seats.objects[0];
		// A hat without a model adds nothing, so the character's QA is read only when a hat is
		// drawn; its first object is where the hat sits.
		if (gd.Hats[hat].Model != null) {
			QA head = (QA)newCharacter.GetComponent(typeof(QA));
			Transform newHat = (Transform)Instantiate(gd.Hats[hat].Model, head.objects[0].position, head.objects[0].rotation);
			newHat.parent = head.objects[0];
		}
		// Display karts return here with no rigidbody, collider or scripts.
		if (type == KartType.Display)
			return newKart;

		GameObject obj = newKart.gameObject;
		obj.tag = "Kart";
		obj.AddComponent(typeof(Rigidbody));
		obj.AddComponent(typeof(SphereCollider));
		obj.AddComponent(typeof(Position_Finding));
		obj.AddComponent(typeof(kartScript));
		obj.AddComponent(typeof(kartItem));
		obj.AddComponent(typeof(ColliderForce));
		((ColliderForce)obj.GetComponent(typeof(ColliderForce))).farther = newKart;
		obj.AddComponent(typeof(colliderTest));
		obj.AddComponent(typeof(kartAnimation));
		((kartAnimation)obj.GetComponent(typeof(kartAnimation))).ani = (Animator)newCharacter.GetComponent(typeof(Animator));
		obj.AddComponent(typeof(ParticleSystem));
		obj.AddComponent(typeof(DeathCatch));
		((DeathCatch)obj.GetComponent(typeof(DeathCatch))).DeathParticles = (ParticleSystem)obj.GetComponent(typeof(ParticleSystem));
		// Only online karts get a NetworkView and NetworkUpdate.
		if (type == KartType.Online) {
			obj.AddComponent(typeof(NetworkView));
			obj.AddComponent(typeof(NetworkUpdate));
		}
		return newKart;
	}
}
