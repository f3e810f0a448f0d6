// Stand-in for the game engine's 2D physics: bodies, box and circle colliders, contact messages and queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode2D { Force, Impulse }

	public enum RigidbodyType2D { Dynamic, Kinematic, Static }

	public class Rigidbody2D : Component
	{
		internal Vector2 force, moved;
		internal float torque;
		internal float angularDrag = 0.05f;

		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public float gravityScale { get; set; } = 1f;
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public RigidbodyType2D bodyType { get; set; }

		internal bool dynamic { get { return bodyType == RigidbodyType2D.Dynamic; } }

		public void AddForce (Vector2 f, ForceMode2D mode = ForceMode2D.Force)
		{
			if (!dynamic) return;
			if (mode == ForceMode2D.Impulse) velocity += f / mass; else force += f;
		}

		public void AddTorque (float t, ForceMode2D mode = ForceMode2D.Force)
		{
			if (!dynamic) return;
			if (mode == ForceMode2D.Impulse) angularVelocity += t / Inertia() * Mathf.Rad2Deg; else torque += t;
		}

		/// <summary>Moment of inertia from the body's first collider (box or disc about its centre).</summary>
		float Inertia ()
		{
			Collider2D c = gameObject.GetComponentInChildren<Collider2D>();
			if (c == null) return mass;
			Physics2D.Shape s = c.WorldShape();
			return Mathf.Max(1e-4f, s.circle ? mass * s.r * s.r / 2f : mass * (s.h.x * s.h.x + s.h.y * s.h.y) / 3f);
		}

		internal void Integrate (float dt)
		{
			moved = Vector2.zero;
			if (bodyType == RigidbodyType2D.Static) return;
			if (dynamic)
			{
				velocity = (velocity + (Physics2D.gravity * gravityScale + force / mass) * dt) * (1f / (1f + drag * dt));
				if (torque != 0) angularVelocity += torque / Inertia() * Mathf.Rad2Deg * dt;
				angularVelocity *= 1f / (1f + angularDrag * dt);
			}
			force = Vector2.zero; torque = 0;
			moved = velocity * dt;
			if (moved.x != 0 || moved.y != 0) transform.position += (Vector3)moved;
			if (angularVelocity != 0) transform.rotation = Quaternion.Euler(0f, 0f, angularVelocity * dt) * transform.rotation;
		}

		internal override void OnCloned () { velocity = Vector2.zero; angularVelocity = 0; force = Vector2.zero; torque = 0; }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }

		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody2D r = t.gameObject.GetComponent<Rigidbody2D>();
					if (r != null) return r;
				}
				return null;
			}
		}

		internal bool live { get { return !destroyed && enabled && gameObject.live && gameObject.activeInHierarchy; } }

		internal Vector2 Centre () { return transform.localToWorldMatrix.MultiplyPoint(offset); }

		internal Vector2 Scale ()
		{
			Vector3 s = transform.lossyScale;
			return new Vector2(Mathf.Abs(s.x), Mathf.Abs(s.y));
		}

		internal virtual Physics2D.Shape WorldShape () { return new Physics2D.Shape { c = Centre() }; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		internal override Physics2D.Shape WorldShape ()
		{
			Vector2 s = Scale();
			// The transform's rotation is ignored, so every box stays axis-aligned, unlike Unity,
			// where a BoxCollider2D turns with its object.
			return new Physics2D.Shape { c = Centre(), h = new Vector2(size.x * s.x, size.y * s.y) * 0.5f };
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;

		internal override Physics2D.Shape WorldShape ()
		{
			Vector2 s = Scale();
			float r = radius * Mathf.Max(s.x, s.y);
			return new Physics2D.Shape { c = Centre(), h = new Vector2(r, r), r = r, circle = true };
		}
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public Collider2D otherCollider { get; internal set; }
		public Rigidbody2D rigidbody { get; internal set; }
		public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
		public Transform transform { get { return gameObject.transform; } }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }

		public static implicit operator bool (RaycastHit2D hit) { return hit.collider != null; }
	}

	public struct LayerMask
	{
		/// <summary>
		/// Layer names come from this fixed table, not from the project's layer settings as in
		/// Unity.
		/// </summary>
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Ground", "Player", "Enemies", null, "Wrecks" };

		public int value;

		public static implicit operator int (LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask (int value) { return new LayerMask { value = value }; }

		public static int NameToLayer (string layerName) { return layerName == null ? -1 : Array.IndexOf(names, layerName); }

		public static string LayerToName (int layer) { return layer >= 0 && layer < names.Length ? names[layer] ?? "" : ""; }

		public static int GetMask (params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
			return mask;
		}
	}

	public static class Physics2D
	{
		public const int AllLayers = -1;
		public const int DefaultRaycastLayers = ~(1 << 2);
		const float Skin = 0.001f;

		internal struct Shape
		{
			public Vector2 c, h;
			public float r;
			public bool circle;
			public Vector2 min { get { return c - h; } }
			public Vector2 max { get { return c + h; } }
		}

		class Contact { public Collider2D a, b; public bool trigger; }

		static Dictionary<(int, int, bool), Contact> contacts = new Dictionary<(int, int, bool), Contact>();
		static readonly int[] ignored = new int[32];

		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

		public static void IgnoreLayerCollision (int layer1, int layer2, bool ignore = true)
		{
			if (ignore) { ignored[layer1] |= 1 << layer2; ignored[layer2] |= 1 << layer1; }
			else { ignored[layer1] &= ~(1 << layer2); ignored[layer2] &= ~(1 << layer1); }
		}

		static bool Ignored (int a, int b) { return a >= 0 && a < 32 && b >= 0 && b < 32 && (ignored[a] & (1 << b)) != 0; }

		static List<Collider2D> Colliders (int layerMask)
		{
			return Engine.components.OfType<Collider2D>().Where(c => c.live && (layerMask & (1 << c.gameObject.layer)) != 0).ToList();
		}

		internal static bool Overlap (Shape a, Shape b, float skin)
		{
			Vector2 d = a.c - b.c;
			if (a.circle && b.circle) return d.sqrMagnitude < (a.r + b.r + skin) * (a.r + b.r + skin);
			if (!a.circle && !b.circle) return Mathf.Abs(d.x) < a.h.x + b.h.x + skin && Mathf.Abs(d.y) < a.h.y + b.h.y + skin;
			Shape box = a.circle ? b : a, circle = a.circle ? a : b;
			Vector2 near = new Vector2(Mathf.Clamp(circle.c.x, box.min.x, box.max.x), Mathf.Clamp(circle.c.y, box.min.y, box.max.y));
			return (circle.c - near).sqrMagnitude < (circle.r + skin) * (circle.r + skin);
		}

		/// <summary>Fraction along start..end where the segment first meets the shape, or -1.</summary>
		static float Cross (Shape s, Vector2 start, Vector2 end)
		{
			Vector2 d = end - start;
			if (s.circle)
			{
				Vector2 f = start - s.c;
				float c = f.sqrMagnitude - s.r * s.r;
				if (c <= 0) return 0;
				float a = d.sqrMagnitude, b = 2f * Vector2.Dot(f, d), disc = b * b - 4f * a * c;
				if (a == 0 || disc < 0) return -1;
				float t = (-b - Mathf.Sqrt(disc)) / (2f * a);
				return t >= 0 && t <= 1 ? t : -1;
			}
			float tMin = 0, tMax = 1;
			for (int i = 0; i < 2; i++)
			{
				float o = i == 0 ? start.x : start.y, dd = i == 0 ? d.x : d.y;
				float lo = i == 0 ? s.min.x : s.min.y, hi = i == 0 ? s.max.x : s.max.y;
				if (Mathf.Abs(dd) < 1e-9f) { if (o < lo || o > hi) return -1; continue; }
				float t1 = (lo - o) / dd, t2 = (hi - o) / dd;
				tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
				tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
				if (tMin > tMax) return -1;
			}
			return tMin;
		}

		public static RaycastHit2D Linecast (Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit2D hit = new RaycastHit2D();
			float best = float.MaxValue;
			foreach (Collider2D c in Colliders(layerMask))
			{
				float t = Cross(c.WorldShape(), start, end);
				if (t < 0 || t >= best) continue;
				best = t;
				hit = new RaycastHit2D { collider = c, point = start + (end - start) * t, distance = (end - start).magnitude * t };
			}
			return hit;
		}

		public static Collider2D[] OverlapCircleAll (Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			Shape q = new Shape { c = point, h = new Vector2(radius, radius), r = radius, circle = true };
			return Colliders(layerMask).Where(c => Overlap(q, c.WorldShape(), 0)).ToArray();
		}

		/// <summary>
		/// The angle argument is ignored and the query box stays axis-aligned; Unity rotates the
		/// box by that angle.
		/// </summary>
		public static Collider2D[] OverlapBoxAll (Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
		{
			Shape q = new Shape { c = point, h = size * 0.5f };
			return Colliders(layerMask).Where(c => Overlap(q, c.WorldShape(), 0)).ToArray();
		}

		static bool Dynamic (Rigidbody2D r) { return r != null && r.dynamic; }

		internal static void Step (float dt)
		{
			foreach (Rigidbody2D body in Engine.components.OfType<Rigidbody2D>().Where(b => !b.destroyed && b.gameObject.activeInHierarchy).ToList())
				body.Integrate(dt);

			List<Collider2D> cols = Colliders(AllLayers);
			Shape[] shapes = cols.Select(c => c.WorldShape()).ToArray();
			Rigidbody2D[] bodies = cols.Select(c => c.attachedRigidbody).ToArray();
			int[] order = Enumerable.Range(0, cols.Count).OrderBy(i => shapes[i].min.x).ToArray();
			List<(int, int)> found = new List<(int, int)>();
			for (int oi = 0; oi < order.Length; oi++)
				for (int oj = oi + 1; oj < order.Length && shapes[order[oj]].min.x <= shapes[order[oi]].max.x + Skin; oj++)
				{
					int i = Math.Min(order[oi], order[oj]), j = Math.Max(order[oi], order[oj]);
					Rigidbody2D ri = bodies[i], rj = bodies[j];
					if (ri == null && rj == null || ri == rj || Ignored(cols[i].gameObject.layer, cols[j].gameObject.layer)) continue;
					bool trigger = cols[i].isTrigger || cols[j].isTrigger;
					if (!trigger && !Dynamic(ri) && !Dynamic(rj)) continue;
					if (Overlap(shapes[i], shapes[j], Skin)) found.Add((i, j));
				}

			Dictionary<(int, int, bool), Contact> now = new Dictionary<(int, int, bool), Contact>();
			foreach ((int i, int j) in found.OrderBy(p => p.Item1).ThenBy(p => p.Item2))
			{
				Collider2D a = cols[i], b = cols[j];
				bool trigger = a.isTrigger || b.isTrigger;
				now[(a.id, b.id, trigger)] = new Contact { a = a, b = b, trigger = trigger };
				if (trigger) continue;
				// Only a dynamic body against one that is not dynamic is pushed apart. Two
				// overlapping dynamic bodies get their contact messages but are never separated,
				// whereas Unity resolves every solid contact.
				if (Dynamic(bodies[i]) && !Dynamic(bodies[j])) PushOut(a, bodies[i], b, bodies[j]);
				else if (Dynamic(bodies[j]) && !Dynamic(bodies[i])) PushOut(b, bodies[j], a, bodies[i]);
			}

			Dictionary<(int, int, bool), Contact> before = contacts;
			contacts = now;
			foreach (KeyValuePair<(int, int, bool), Contact> p in before)
				if (!now.ContainsKey(p.Key) && p.Value.a && p.Value.b) Notify(p.Value, "Exit");
			foreach (KeyValuePair<(int, int, bool), Contact> p in now)
				Notify(p.Value, before.ContainsKey(p.Key) ? "Stay" : "Enter");

			Physics.Step(dt);
		}

		/// <summary>Moves a dynamic body out of a solid that is not dynamic along the axis of least
		/// penetration (the axis that was already overlapping before this step's move is not used).</summary>
		static void PushOut (Collider2D mine, Rigidbody2D body, Collider2D other, Rigidbody2D otherBody)
		{
			Shape a = mine.WorldShape(), b = other.WorldShape();
			Vector2 d = a.c - b.c;
			// A circle is pushed out as its bounding square (it uses h, not r), whereas Unity
			// resolves the true circle.
			float ox = a.h.x + b.h.x - Mathf.Abs(d.x), oy = a.h.y + b.h.y - Mathf.Abs(d.y);
			if (ox <= 0 || oy <= 0) return;
			Vector2 rel = body.moved - (otherBody != null ? otherBody.moved : Vector2.zero);
			bool wasX = ox - Mathf.Abs(rel.x) > 1e-4f, wasY = oy - Mathf.Abs(rel.y) > 1e-4f;
			bool alongY = wasX != wasY ? wasX : oy <= ox;
			float sign = Mathf.Sign(alongY ? d.y : d.x);
			Vector2 v = body.velocity;
			if (alongY)
			{
				body.transform.position += new Vector3(0f, sign * oy, 0f);
				// No friction or bounce is applied, and only the velocity into the surface is
				// cleared. Unity applies the colliders' physics material instead.
				if (v.y * sign < 0) body.velocity = new Vector2(v.x, 0f);
			}
			else
			{
				body.transform.position += new Vector3(sign * ox, 0f, 0f);
				if (v.x * sign < 0) body.velocity = new Vector2(0f, v.y);
			}
		}

		static void Notify (Contact c, string phase)
		{
			Send(c.a, c.b, c.trigger, phase);
			Send(c.b, c.a, c.trigger, phase);
		}

		/// <summary>Sends the message to the scripts of the collider's object and of its body's object.</summary>
		static void Send (Collider2D self, Collider2D other, bool trigger, string phase)
		{
			if (!self) return;
			string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
			object arg = trigger ? (object)other : new Collision2D { collider = other, otherCollider = self, rigidbody = other ? other.attachedRigidbody : null };
			Rigidbody2D body = self.attachedRigidbody;
			SendTo(self.gameObject, message, arg);
			if (body != null && body.gameObject != self.gameObject) SendTo(body.gameObject, message, arg);
		}

		internal static void SendTo (GameObject go, string message, object arg)
		{
			if (go == null || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToList())
				if (c is MonoBehaviour && !c.destroyed) Engine.Call(c, message, arg);
		}
	}
}
