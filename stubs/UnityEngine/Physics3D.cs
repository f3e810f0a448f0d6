// Stand-in for the game engine's 3D physics: free bodies fall, axis-aligned trigger overlaps send OnTriggerEnter.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public Vector3 velocity { get; set; }

		internal override void OnCloned () { velocity = Vector3.zero; }
	}

	public class Collider : Behaviour
	{
		public bool isTrigger { get; set; }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.gameObject.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}

		internal bool live { get { return !destroyed && enabled && gameObject.live && gameObject.activeInHierarchy; } }

		/// <summary>World box: centre through the transform, extents scaled by |lossyScale|, rotation ignored.</summary>
		internal Bounds WorldBounds (Vector3 centre, Vector3 size)
		{
			Vector3 s = transform.lossyScale;
			return new Bounds(transform.localToWorldMatrix.MultiplyPoint(centre), new Vector3(size.x * Mathf.Abs(s.x), size.y * Mathf.Abs(s.y), size.z * Mathf.Abs(s.z)));
		}

		internal virtual Bounds WorldBounds () { return WorldBounds(Vector3.zero, Vector3.zero); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds WorldBounds () { return WorldBounds(center, size); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override Bounds WorldBounds ()
		{
			Vector3 s = transform.lossyScale;
			float d = 2f * radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			return new Bounds(transform.localToWorldMatrix.MultiplyPoint(center), new Vector3(d, d, d));
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;

		internal override Bounds WorldBounds ()
		{
			float d = 2f * radius, h = Mathf.Max(height, d);
			return WorldBounds(center, new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d));
		}
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		static HashSet<(int, int)> triggers = new HashSet<(int, int)>();

		static int Depth (Transform t) { int d = 0; for (; t.parent != null; t = t.parent) d++; return d; }

		static bool Overlap (Bounds a, Bounds b)
		{
			Vector3 d = a.center - b.center, e = a.extents + b.extents;
			return Mathf.Abs(d.x) < e.x && Mathf.Abs(d.y) < e.y && Mathf.Abs(d.z) < e.z;
		}

		/// <summary>Free bodies fall by gravity and move by velocity; each body's new world position is
		/// worked out first and set parents first, so a free child is not moved twice.</summary>
		internal static void Step (float dt)
		{
			List<Rigidbody> free = Engine.components.OfType<Rigidbody>().Where(b => !b.destroyed && !b.isKinematic && b.gameObject.activeInHierarchy)
				.OrderBy(b => Depth(b.transform)).ToList();
			List<Vector3> targets = new List<Vector3>();
			foreach (Rigidbody b in free)
			{
				if (b.useGravity) b.velocity += gravity * dt;
				targets.Add(b.transform.position + b.velocity * dt);
			}
			for (int i = 0; i < free.Count; i++) if (free[i].velocity != Vector3.zero) free[i].transform.position = targets[i];

			List<Collider> cols = Engine.components.OfType<Collider>().Where(c => c.live).ToList();
			if (cols.Count == 0 && triggers.Count == 0) return;
			Bounds[] boxes = cols.Select(c => c.WorldBounds()).ToArray();
			Rigidbody[] bodies = cols.Select(c => c.attachedRigidbody).ToArray();
			HashSet<(int, int)> now = new HashSet<(int, int)>();
			List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					// Only pairs with a trigger are checked, and only OnTriggerEnter is ever sent.
					// Solid colliders never stop a body, and OnTriggerStay and OnTriggerExit never
					// come, unlike Unity.
					if (!cols[i].isTrigger && !cols[j].isTrigger || bodies[i] == null && bodies[j] == null || bodies[i] == bodies[j]) continue;
					if (!Overlap(boxes[i], boxes[j])) continue;
					now.Add((cols[i].id, cols[j].id));
					if (!triggers.Contains((cols[i].id, cols[j].id))) entered.Add((cols[i], cols[j]));
				}
			triggers = now;
			foreach ((Collider a, Collider b) in entered)
			{
				Send(a, b);
				Send(b, a);
			}
		}

		static void Send (Collider self, Collider other)
		{
			if (!self) return;
			Rigidbody body = self.attachedRigidbody;
			Physics2D.SendTo(self.gameObject, "OnTriggerEnter", other);
			if (body != null && body.gameObject != self.gameObject) Physics2D.SendTo(body.gameObject, "OnTriggerEnter", other);
		}
	}
}
