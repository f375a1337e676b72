using UnityEngine;
using System.Collections;

[System.Serializable]
public class kartItem : MonoBehaviour
{
	// Index into GameData's PowerUps, -1 for none.
	public int heldPowerUp = -1;
	public bool input;
	// A MultipleUses item has been started; it lasts three uses.
	public bool inUse;

	private int uses;
	private bool lastInput;
	private Transform shield;
	private CurrentGameData gd;
	private Position_Finding pf;

	public virtual void Start()
	{
		gd = (CurrentGameData)GameObject.Find("GameData").GetComponent(typeof(CurrentGameData));
		pf = (Position_Finding)transform.GetComponent(typeof(Position_Finding));
	}

	public virtual void Update()
	{
		if (input && !lastInput && heldPowerUp != -1)
			UseItem();
		// A shield trails the kart while input is held and is dropped on release.
		if (!input && shield != null)
		{
			shield.parent = null;
			shield = null;
		}
		lastInput = input;
	}

	private void UseItem()
	{
		PowerUp p = gd.PowerUps[heldPowerUp];
		// Items are spawned as children of the kart: projectiles ahead, shields behind.
		Vector3 pos = transform.position;
		if (p.type == ItemType.Projectile)
			pos += transform.forward * 2;
		if (p.type == ItemType.UsableAsShield)
			pos -= transform.forward * 2;
		Transform item = (Transform)Instantiate(p.Model, pos, transform.rotation);
		item.parent = transform;
		if (p.type == ItemType.UsableAsShield)
			shield = item;

		if (p.MultipleUses)
		{
			inUse = true;
			uses++;
		}
		if (!p.MultipleUses || uses >= 3)
		{
			heldPowerUp = -1;
			inUse = false;
			uses = 0;
		}
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Crate" && heldPowerUp == -1)
		{
			// Picks an item with the odds for the kart's race position.
			int total = 0;
			for (int i = 0; i < gd.PowerUps.Length; i++)
				total += gd.PowerUps[i].likelihood[pf.position];
			int r = Random.Range(0, total);
			for (int i = 0; i < gd.PowerUps.Length; i++)
			{
				r -= gd.PowerUps[i].likelihood[pf.position];
				if (r < 0)
				{
					heldPowerUp = i;
					break;
				}
			}
		}
	}
}
