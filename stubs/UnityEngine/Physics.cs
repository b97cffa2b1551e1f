// Stand-in for Unity's 3D physics: Physics, RaycastHit, Collider, BoxCollider, Rigidbody, SpringJoint, LayerMask (the engine is not on this machine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		// on this object or a parent
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null) return body;
				}
				return null;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		// position + center * lossyScale, size * |lossyScale|
		internal void WorldBox(out Vector3 min, out Vector3 max)
		{
			Vector3 s = transform.lossyScale;
			Vector3 c = transform.position + Vector3.Scale(center, s);
			Vector3 h = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
			min = c - h;
			max = c + h;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public float mass { get; set; } = 1f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }

		// forces (ForceMode.Force, as in Unity) act over the next physics step
		[NonSerialized] internal Vector3 force, torque;

		public void AddForce(Vector3 f) { force += f; }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
		public void AddTorque(Vector3 t) { torque += t; }
		public void AddTorque(float x, float y, float z) { AddTorque(new Vector3(x, y, z)); }

		// away from the position, falling off linearly to 0 at the radius
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			Vector3 away = transform.position - explosionPosition;
			float distance = away.magnitude;
			if (explosionRadius > 0f && distance >= explosionRadius) return;
			float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			AddForce(away.normalized * (explosionForce * falloff));
		}
	}

	public class SpringJoint : Component
	{
		public Rigidbody connectedBody { get; set; }
		public float spring { get; set; } = 10f;
		public float damper { get; set; } = 0.2f;
	}

	// Not a physics engine: bodies move by their velocity, boxes are axis aligned (rotation ignored), no collisions are resolved.
	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		const float maxAngularVelocity = 7f;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }

		// the nearest enabled BoxCollider of an active object that the ray enters within the distance
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = default;
			bool hit = false;
			foreach (BoxCollider box in Host.Live<BoxCollider>())
			{
				if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
				box.WorldBox(out Vector3 min, out Vector3 max);
				Vector3 o = ray.origin, d = ray.direction;
				float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
				if (!Axis(o.x, d.x, min.x, max.x, ref t0, ref t1) || !Axis(o.y, d.y, min.y, max.y, ref t0, ref t1) || !Axis(o.z, d.z, min.z, max.z, ref t0, ref t1)) continue;
				if (t0 < 0f || t0 > distance || (hit && t0 >= hitInfo.distance)) continue;
				hit = true;
				hitInfo = new RaycastHit { collider = box, point = ray.GetPoint(t0), distance = t0 };
			}
			return hit;
		}

		// one axis of a ray/box test: narrows [t0, t1] to where the line is inside the slab
		internal static bool Axis(float o, float d, float min, float max, ref float t0, ref float t1)
		{
			if (Math.Abs(d) < 1e-9f) return o >= min && o <= max;
			float a = (min - o) / d, b = (max - o) / d;
			if (a > b) { float s = a; a = b; b = s; }
			if (a > t0) t0 = a;
			if (b < t1) t1 = b;
			return t0 <= t1;
		}

		// springs pull, then gravity, drag and forces change velocities, which move the bodies
		internal static void Simulate(float dt)
		{
			foreach (SpringJoint joint in Host.Live<SpringJoint>())
			{
				Rigidbody body = joint.connectedBody;
				if (body == null || body.isKinematic) continue;
				Vector3 pull = (joint.transform.position - body.transform.position) * joint.spring - body.velocity * joint.damper;
				body.velocity += pull / body.mass * dt;
			}
			foreach (Rigidbody body in Host.Live<Rigidbody>())
			{
				Vector3 force = body.force, torque = body.torque;
				body.force = body.torque = Vector3.zero;
				if (body.isKinematic) continue;
				Vector3 v = body.velocity + force / body.mass * dt;
				if (body.useGravity) v += gravity * dt;
				v *= Math.Max(0f, 1f - body.drag * dt);
				Vector3 w = (body.angularVelocity + torque / body.mass * dt) * Math.Max(0f, 1f - body.angularDrag * dt);
				if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;
				body.velocity = v;
				body.angularVelocity = w;
				Transform t = body.transform;
				t.position += v * dt;
				if (w.sqrMagnitude > 0f) t.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * t.rotation;
			}
		}

		internal static readonly HashSet<long> touching = new HashSet<long>();

		// OnTriggerEnter(other) to both objects the first frame two boxes overlap
		// (one a trigger, one with a Rigidbody, not both on the same Rigidbody; enabled, on active objects)
		internal static void DetectTriggers()
		{
			List<BoxCollider> boxes = Host.Live<BoxCollider>().FindAll(b => b.enabled);
			var now = new HashSet<long>();
			var entered = new List<(BoxCollider, BoxCollider)>();
			for (int i = 0; i < boxes.Count; i++)
				for (int j = i + 1; j < boxes.Count; j++)
				{
					BoxCollider a = boxes[i], b = boxes[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (ra == null && rb == null || ReferenceEquals(ra, rb)) continue;
					a.WorldBox(out Vector3 amin, out Vector3 amax);
					b.WorldBox(out Vector3 bmin, out Vector3 bmax);
					if (amin.x > bmax.x || bmin.x > amax.x || amin.y > bmax.y || bmin.y > amax.y || amin.z > bmax.z || bmin.z > amax.z) continue;
					long key = ((long)Math.Min(a.id, b.id) << 32) | (uint)Math.Max(a.id, b.id);
					now.Add(key);
					if (!touching.Contains(key)) entered.Add((a, b));
				}
			touching.Clear();
			touching.UnionWith(now);
			foreach (var (a, b) in entered)
			{
				Trigger(a, b);
				Trigger(b, a);
			}
		}

		// to the collider's object, and to its Rigidbody's object if that is another
		static void Trigger(Collider self, Collider other)
		{
			if (self == null || !self.gameObject.activeInHierarchy) return;
			self.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && !ReferenceEquals(body.gameObject, self.gameObject) && body.gameObject.activeInHierarchy)
				body.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
		}
	}

	public struct LayerMask
	{
		int mask;
		public int value { get { return mask; } set { mask = value; } }
		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }

		internal static string[] names = BuiltIn();
		static string[] BuiltIn()
		{
			var n = new string[32];
			n[0] = "Default";
			n[1] = "TransparentFX";
			n[2] = "Ignore Raycast";
			n[4] = "Water";
			return n;
		}
		internal static void ResetNames() { names = BuiltIn(); }

		public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName); }
	}
}
