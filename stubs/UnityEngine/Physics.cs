// Stand-in for the Unity engine's physics (Rigidbody, sphere and box colliders, trigger and
// collision messages, raycasts, layers): a plain replacement written for this project. Bodies
// move by their velocity each fixed step; overlapping pairs get OnTriggerEnter/Stay/Exit or
// OnCollisionEnter/Exit on both objects, and solid contacts push dynamic bodies apart. There is
// no gravity, friction or bounce; nothing in the game asks for them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// The members here are numbered 0 to 3. Unity numbers them Force 0, Acceleration 5, Impulse 1
	/// and VelocityChange 2, so an int cast gives other values than in Unity.
	/// </summary>
	public enum ForceMode
	{
		Force, Acceleration, Impulse, VelocityChange
	}

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1;
		public bool isKinematic;
		[NonSerialized] internal bool m_hasMovePosition, m_hasMoveRotation;
		[NonSerialized] internal Vector3 m_movePosition;
		[NonSerialized] internal Quaternion m_moveRotation;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		/// <summary>
		/// The velocity changes at once in this stub. Unity stores the force and applies it at the
		/// next physics step. Mode is required here, while Unity's overload defaults to Force.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			float dt = Time.fixedDeltaTime;
			switch (mode)
			{
				case ForceMode.Force: velocity += force * (dt / mass); break;
				case ForceMode.Acceleration: velocity += force * dt; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}

		/// <summary>Moves the body there at the next physics step.</summary>
		public void MovePosition(Vector3 position)
		{
			m_movePosition = position;
			m_hasMovePosition = true;
		}

		public void MoveRotation(Quaternion rot)
		{
			m_moveRotation = rot;
			m_hasMoveRotation = true;
		}
	}

	public class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;

		/// <summary>The body this collider moves with: its own or the nearest parent's.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb) return rb;
				}
				return null;
			}
		}
	}

	public sealed class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

		internal float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

		internal Vector3 HalfExtents
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Vector3(Mathf.Abs(s.x * size.x), Mathf.Abs(s.y * size.y), Mathf.Abs(s.z * size.z)) * 0.5f;
			}
		}
	}

	public struct ContactPoint
	{
		internal Vector3 m_point, m_normal;

		public Vector3 point { get { return m_point; } }
		public Vector3 normal { get { return m_normal; } }
	}

	public class Collision
	{
		internal Collider m_collider;
		internal ContactPoint[] m_contacts;

		public Collider collider { get { return m_collider; } }
		public ContactPoint[] contacts { get { return m_contacts; } }
	}

	public struct RaycastHit
	{
		internal Collider m_collider;
		internal float m_distance;

		public Collider collider { get { return m_collider; } }
		public Transform transform { get { return m_collider == null ? null : m_collider.transform; } }
	}

	public struct LayerMask
	{
		/// <summary>The project's layer names. Built-in names are fixed; a new name gets the next
		/// free user layer, as the project's layer settings would have listed it.</summary>
		static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water" };
		static readonly List<string> s_layers = new List<string>(s_names);

		int m_mask;

		public int value { get { return m_mask; } set { m_mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_mask = intVal }; }

		/// <summary>
		/// An unknown name is added here as a new layer from index 8 on, and -1 comes back only
		/// once 32 layers are taken. Unity returns -1 for any name not set in the project.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			int index = s_layers.IndexOf(layerName);
			if (index >= 0) return index;
			while (s_layers.Count < 8) s_layers.Add(null);
			if (s_layers.Count >= 32) return -1;
			s_layers.Add(layerName);
			return s_layers.Count - 1;
		}

	}

	public static class Physics
	{
		static readonly HashSet<long> s_touching = new HashSet<long>();
		static readonly Dictionary<long, KeyValuePair<Collider, Collider>> s_pairs = new Dictionary<long, KeyValuePair<Collider, Collider>>();
		static readonly bool[,] s_ignore = new bool[32, 32];

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			s_ignore[layer1, layer2] = ignore;
			s_ignore[layer2, layer1] = ignore;
		}


		internal static void Reset()
		{
			s_touching.Clear();
			s_pairs.Clear();
			Array.Clear(s_ignore, 0, s_ignore.Length);
		}

		static List<Collider> LiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in Engine.SceneObjects())
				if (go.m_active)
					foreach (Collider c in go.GetComponents<Collider>())
						if (c.enabled) list.Add(c);
			return list;
		}

		internal static void Step(float dt)
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				Rigidbody rb = go.m_active ? go.GetComponent<Rigidbody>() : null;
				if (rb == null) continue;
				if (rb.m_hasMovePosition) rb.position = rb.m_movePosition;
				if (rb.m_hasMoveRotation) rb.rotation = rb.m_moveRotation;
				rb.m_hasMovePosition = rb.m_hasMoveRotation = false;
				if (rb.isKinematic) continue;
				rb.position += rb.velocity * dt;
				float w = rb.angularVelocity.magnitude;
				if (w > 0) rb.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, rb.angularVelocity / w) * rb.rotation;
			}

			List<Collider> colliders = LiveColliders();
			HashSet<long> now = new HashSet<long>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if (a.m_destroyed || b.m_destroyed || !a.gameObject.m_active || !b.gameObject.m_active) continue;
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || ra == rb) continue;
					if (s_ignore[a.gameObject.layer, b.gameObject.layer]) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !Dynamic(ra) && !Dynamic(rb)) continue;
					Vector3 normal, point;
					float depth;
					if (!Overlap(a, b, out normal, out depth, out point)) continue;
					long key = Key(a, b);
					now.Add(key);
					s_pairs[key] = new KeyValuePair<Collider, Collider>(a, b);
					bool entered = s_touching.Add(key);
					if (trigger)
					{
						if (entered) SendPair(a, b, "OnTriggerEnter", a, b);
						SendPair(a, b, "OnTriggerStay", a, b);
						continue;
					}
					Separate(ra, rb, normal, depth);
					if (entered)
					{
						Collision forA = new Collision { m_collider = b, m_contacts = new[] { new ContactPoint { m_point = point, m_normal = normal } } };
						Collision forB = new Collision { m_collider = a, m_contacts = new[] { new ContactPoint { m_point = point, m_normal = -normal } } };
						SendPair(a, b, "OnCollisionEnter", forA, forB);
					}
				}
			}
			// Only trigger pairs get an exit message in this stub. Solid pairs get
			// OnCollisionEnter only, where Unity also sends OnCollisionStay and OnCollisionExit.
			foreach (long key in new List<long>(s_touching))
			{
				if (now.Contains(key)) continue;
				s_touching.Remove(key);
				KeyValuePair<Collider, Collider> pair = s_pairs[key];
				s_pairs.Remove(key);
				if (pair.Key.m_destroyed || pair.Value.m_destroyed) continue;
				bool trigger = pair.Key.isTrigger || pair.Value.isTrigger;
				if (trigger) SendPair(pair.Key, pair.Value, "OnTriggerExit", pair.Key, pair.Value);
			}
		}

		static bool Dynamic(Rigidbody rb) { return rb != null && !rb.isKinematic; }

		static long Key(Collider a, Collider b) { return ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID(); }

		/// <summary>Each side hears of the other: the collider's own object, and its body's object
		/// when that is another one.</summary>
		static void SendPair(Collider a, Collider b, string message, object forA, object forB)
		{
			object argA = forA is Collision ? forA : b;
			object argB = forB is Collision ? forB : a;
			Send(a, message, argA);
			Send(b, message, argB);
		}

		static void Send(Collider c, string message, object arg)
		{
			Engine.SendToObject(c.gameObject, message, arg);
			Rigidbody rb = c.attachedRigidbody;
			if (rb && rb.gameObject != c.gameObject) Engine.SendToObject(rb.gameObject, message, arg);
		}

		static void Separate(Rigidbody ra, Rigidbody rb, Vector3 normal, float depth)
		{
			float ia = Dynamic(ra) ? 1 / ra.mass : 0, ib = Dynamic(rb) ? 1 / rb.mass : 0;
			float sum = ia + ib;
			if (sum <= 0) return;
			if (ia > 0) ra.position += normal * (depth * ia / sum);
			if (ib > 0) rb.position -= normal * (depth * ib / sum);
			Vector3 rel = (ra ? ra.velocity : Vector3.zero) - (rb ? rb.velocity : Vector3.zero);
			float vn = Vector3.Dot(rel, normal);
			if (vn >= 0) return;
			if (ia > 0) ra.velocity -= normal * (vn * ia / sum);
			if (ib > 0) rb.velocity += normal * (vn * ib / sum);
		}

		/// <summary>Tests two colliders; the normal points from b towards a. Two boxes never
		/// meet: no box in the game moves.</summary>
		static bool Overlap(Collider a, Collider b, out Vector3 normal, out float depth, out Vector3 point)
		{
			if (a is SphereCollider sa && b is SphereCollider sb)
			{
				Vector3 d = sa.WorldCenter - sb.WorldCenter;
				float dist = d.magnitude, r = sa.WorldRadius + sb.WorldRadius;
				normal = dist > 1e-6f ? d / dist : Vector3.up;
				depth = r - dist;
				point = sb.WorldCenter + normal * sb.WorldRadius;
				return dist < r;
			}
			if (a is SphereCollider s1 && b is BoxCollider b1) return SphereBox(s1, b1, out normal, out depth, out point);
			if (a is BoxCollider b2 && b is SphereCollider s2)
			{
				bool hit = SphereBox(s2, b2, out normal, out depth, out point);
				normal = -normal;
				return hit;
			}
			normal = point = Vector3.zero;
			depth = 0;
			return false;
		}

		static bool SphereBox(SphereCollider s, BoxCollider b, out Vector3 normal, out float depth, out Vector3 point)
		{
			Quaternion rot = b.transform.rotation;
			Vector3 h = b.HalfExtents, c = s.WorldCenter, bc = b.WorldCenter;
			Vector3 local = Quaternion.Inverse(rot) * (c - bc);
			Vector3 clamped = new Vector3(Mathf.Clamp(local.x, -h.x, h.x), Mathf.Clamp(local.y, -h.y, h.y), Mathf.Clamp(local.z, -h.z, h.z));
			point = bc + rot * clamped;
			Vector3 diff = c - point;
			float dist = diff.magnitude, r = s.WorldRadius;
			if (dist > 1e-6f)
			{
				normal = diff / dist;
				depth = r - dist;
				return dist < r;
			}
			// The centre is inside the box: leave by the nearest face.
			float[] gaps = { h.x - Mathf.Abs(local.x), h.y - Mathf.Abs(local.y), h.z - Mathf.Abs(local.z) };
			int axis = gaps[0] <= gaps[1] && gaps[0] <= gaps[2] ? 0 : gaps[1] <= gaps[2] ? 1 : 2;
			Vector3 n = axis == 0 ? Vector3.right * Mathf.Sign(local.x) : axis == 1 ? Vector3.up * Mathf.Sign(local.y) : Vector3.forward * Mathf.Sign(local.z);
			normal = rot * n;
			depth = r + gaps[axis];
			return true;
		}

		/// <summary>
		/// A ray that starts inside a sphere or box hits it at distance 0 here. Unity does not
		/// report colliders that contain the ray's origin.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in LiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float t;
				if (!Intersect(ray, c, out t) || t > distance || (found && t >= hitInfo.m_distance)) continue;
				found = true;
				hitInfo = new RaycastHit { m_collider = c, m_distance = t };
			}
			return found;
		}

		/// <summary>
		/// The mask ~0 takes in the Ignore Raycast layer too. Unity's default mask leaves that
		/// layer out.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, ~0); }

		static bool Intersect(Ray ray, Collider c, out float t)
		{
			t = 0;
			if (c is SphereCollider s)
			{
				Vector3 oc = ray.origin - s.WorldCenter;
				float r = s.WorldRadius, bq = Vector3.Dot(oc, ray.direction), cq = oc.sqrMagnitude - r * r;
				float disc = bq * bq - cq;
				if (disc < 0) return false;
				float sq = Mathf.Sqrt(disc);
				t = -bq - sq;
				if (t < 0) t = cq <= 0 ? 0 : -bq + sq;
				return t >= 0;
			}
			if (c is BoxCollider b)
			{
				Quaternion inv = Quaternion.Inverse(b.transform.rotation);
				Vector3 o = inv * (ray.origin - b.WorldCenter), d = inv * ray.direction, h = b.HalfExtents;
				float tMin = 0, tMax = float.MaxValue;
				for (int i = 0; i < 3; i++)
				{
					float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z, hi = i == 0 ? h.x : i == 1 ? h.y : h.z;
					if (Mathf.Abs(di) < 1e-8f)
					{
						if (oi < -hi || oi > hi) return false;
						continue;
					}
					float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
					if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
					tMin = Mathf.Max(tMin, t1);
					tMax = Mathf.Min(tMax, t2);
					if (tMin > tMax) return false;
				}
				t = tMin;
				return true;
			}
			return false;
		}
	}
}
