// Engine stand-in: plain physics. Rigidbodies move by their velocity each step (no gravity, no
// collision response); sphere and box colliders are checked for overlap, which sends the trigger and
// collision messages; rays are tested against enabled colliders.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1;
		public bool isKinematic;
		public void AddForce(Vector3 force) { velocity += force / mass * Time.fixedDeltaTime; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;
		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (t.gameObject.rigidbody != null) return t.gameObject.rigidbody;
				return null;
			}
		}
		internal Vector3 worldCenter { get { return transform.TransformPoint(center); } }
		// The point of this collider nearest to p.
		internal virtual Vector3 Closest(Vector3 p) { return worldCenter; }
		internal virtual bool Ray(Vector3 origin, Vector3 dir, out float distance) { distance = 0; return false; }
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		internal float worldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
		}
		internal override Vector3 Closest(Vector3 p)
		{
			Vector3 d = p - worldCenter;
			return d.magnitude <= worldRadius ? p : worldCenter + d.normalized * worldRadius;
		}
		internal override bool Ray(Vector3 origin, Vector3 dir, out float distance)
		{
			Vector3 oc = origin - worldCenter;
			float r = worldRadius, b = Vector3.Dot(oc, dir), c = oc.sqrMagnitude - r * r;
			distance = 0;
			if (c <= 0) return false;
			float disc = b * b - c;
			if (disc < 0) return false;
			distance = -b - Mathf.Sqrt(disc);
			return distance >= 0;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		Vector3 Half { get { return Vector3.Scale(size, transform.lossyScale) * 0.5f; } }
		Vector3 Local(Vector3 p) { return transform.rotation.Inverse() * (p - worldCenter); }
		internal override Vector3 Closest(Vector3 p)
		{
			Vector3 l = Local(p), h = Half;
			for (int i = 0; i < 3; i++) l[i] = Mathf.Clamp(l[i], -Mathf.Abs(h[i]), Mathf.Abs(h[i]));
			return worldCenter + transform.rotation * l;
		}
		internal override bool Ray(Vector3 origin, Vector3 dir, out float distance)
		{
			Vector3 o = Local(origin), d = transform.rotation.Inverse() * dir, h = Half;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			distance = 0;
			for (int i = 0; i < 3; i++)
			{
				float hi = Mathf.Abs(h[i]);
				if (Mathf.Abs(d[i]) < 1e-8f) { if (o[i] < -hi || o[i] > hi) return false; continue; }
				float t1 = (-hi - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
				near = Mathf.Max(near, Mathf.Min(t1, t2)); far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			if (near > far || near < 0) return false;
			distance = near;
			return true;
		}
	}

	public struct ContactPoint { public Vector3 point; }

	public class Collision
	{
		public Collider collider;
		public Component other { get { return collider; } }
		public Transform transform { get { return collider.transform; } }
		public GameObject gameObject { get { return collider.gameObject; } }
		public ContactPoint[] contacts;
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public class Physics
	{
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		static List<Collider> Colliders()
		{
			var list = new List<Collider>();
			foreach (GameObject go in World.Objects())
				foreach (Component c in go.components)
					if (c is Collider && ((Collider)c).enabled && !c.destroyed) list.Add((Collider)c);
			return list;
		}

		internal static void Step(float dt)
		{
			foreach (GameObject go in World.Objects())
			{
				Rigidbody body = go.rigidbody;
				if (body != null && !body.isKinematic) go.transform.position += body.velocity * dt;
			}
			List<Collider> all = Colliders();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					// Pairs under one root are never tested here, even when they have separate
					// rigidbodies; Unity would test such colliders against each other.
					if (a.attachedRigidbody == null && b.attachedRigidbody == null || a.transform.root == b.transform.root) continue;
					if (!Overlap(a, b)) continue;
					now.Add((a, b));
					if (touching.Contains((a, b))) continue;
					if (a.isTrigger || b.isTrigger) { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); }
					else { Send(a, "OnCollisionEnter", Hit(b, a)); Send(b, "OnCollisionEnter", Hit(a, b)); }
				}
			// Only collision pairs get an exit message here: trigger pairs that stop overlapping
			// send nothing, whereas Unity sends OnTriggerExit; neither the trigger nor the
			// collision stay messages are sent at all.
			foreach (var pair in touching)
				if (!now.Contains(pair) && !pair.Item1.isTrigger && !pair.Item2.isTrigger && !pair.Item1.destroyed && !pair.Item2.destroyed)
				{
					Send(pair.Item1, "OnCollisionExit", Hit(pair.Item2, pair.Item1));
					Send(pair.Item2, "OnCollisionExit", Hit(pair.Item1, pair.Item2));
				}
			touching = now;
		}

		static Collision Hit(Collider other, Collider self)
		{
			return new Collision { collider = other, contacts = new[] { new ContactPoint { point = other.Closest(self.worldCenter) } } };
		}

		static void Send(Collider to, string message, object arg)
		{
			if (to.destroyed) return;
			var receivers = new List<GameObject> { to.gameObject };
			Rigidbody body = to.attachedRigidbody;
			if (body != null && body.gameObject != to.gameObject) receivers.Add(body.gameObject);
			foreach (GameObject go in receivers)
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour && !c.destroyed) World.Call((MonoBehaviour)c, message, new[] { arg }, false);
		}

		static bool Overlap(Collider a, Collider b)
		{
			if (a is SphereCollider) return (a.worldCenter - b.Closest(a.worldCenter)).magnitude <= ((SphereCollider)a).worldRadius;
			if (b is SphereCollider) return Overlap(b, a);
			return (a.worldCenter - b.Closest(a.worldCenter)).sqrMagnitude < 1e-6f || (b.worldCenter - a.Closest(b.worldCenter)).sqrMagnitude < 1e-6f;
		}

		internal static void Forget(GameObject go) { touching.RemoveWhere(p => p.Item1.gameObject == go || p.Item2.gameObject == go); }
		internal static void Reset() { touching.Clear(); }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			Vector3 dir = direction.normalized;
			foreach (Collider c in Colliders())
			{
				float d;
				if (c.Ray(origin, dir, out d) && d <= distance && (!found || d < hitInfo.distance))
				{
					found = true;
					hitInfo = new RaycastHit { collider = c, distance = d, point = origin + dir * d };
				}
			}
			return found;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit hit; return Raycast(origin, direction, out hit, distance); }
	}
}
