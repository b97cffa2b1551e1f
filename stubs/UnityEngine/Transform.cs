// Stand-in for Unity's UnityEngine.Transform (the engine is not on this machine).
using System.Collections.Generic;

namespace UnityEngine
{
	// World = parent's world applied to local: scale, then rotate, then translate.
	public class Transform : Component
	{
		internal Transform parentRaw;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }

		// normalized on the way in, as Unity does
		public Quaternion localRotation
		{
			get { return localRot; }
			set
			{
				float n = Mathf.Sqrt(value.x * value.x + value.y * value.y + value.z * value.z + value.w * value.w);
				localRot = n > 1e-6f ? new Quaternion(value.x / n, value.y / n, value.z / n, value.w / n) : Quaternion.identity;
			}
		}

		public Vector3 position
		{
			get { return parentRaw == null ? localPos : parentRaw.TransformPoint(localPos); }
			set { localPos = parentRaw == null ? value : parentRaw.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentRaw == null ? localRot : parentRaw.rotation * localRot; }
			set { localRotation = parentRaw == null ? value : Quaternion.Inverse(parentRaw.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		/// <summary>
		/// The product of the local scales, axis by axis, with rotation ignored; Unity derives it
		/// from the world matrix, so a child turned 90° about z under a parent scaled (2,1,1) reads
		/// about (1,2,1) there but (2,1,1) here.
		/// </summary>
		public Vector3 lossyScale { get { return parentRaw == null ? localScl : Vector3.Scale(parentRaw.lossyScale, localScl); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 inParent = localPos + localRot * Vector3.Scale(localScl, p);
			return parentRaw == null ? inParent : parentRaw.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 inParent = parentRaw == null ? p : parentRaw.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRot) * (inParent - localPos);
			return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
		}

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		// keeps the world position, rotation and scale
		public Transform parent
		{
			get { return parentRaw; }
			set
			{
				Transform p = value == null ? null : value;
				if (ReferenceEquals(p, parentRaw)) return;
				for (Transform t = p; t != null; t = t.parentRaw)
					if (ReferenceEquals(t, this)) { Debug.LogError("Transform " + name + " can't be parented under its own child " + p.name); return; }
				Vector3 wp = position, ws = lossyScale;
				Quaternion wr = rotation;
				bool was = gameObject.activeInHierarchy;
				Detach();
				if (p != null) Attach(p);
				position = wp;
				rotation = wr;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScl = new Vector3(ps.x == 0f ? localScl.x : ws.x / ps.x, ps.y == 0f ? localScl.y : ws.y / ps.y, ps.z == 0f ? localScl.z : ws.z / ps.z);
				if (p != null && p.gameObject.isPrefab) Host.MakePrefab(gameObject);
				else Host.ActiveChanged(gameObject, was);
			}
		}

		internal void Attach(Transform p) { parentRaw = p; p.children.Add(this); }
		internal void Detach() { if (parentRaw != null) parentRaw.children.RemoveAll(t => ReferenceEquals(t, this)); parentRaw = null; }

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentRaw != null) t = t.parentRaw;
				return t;
			}
		}


		// a child by name, or a path of names "a/b"
		public Transform Find(string name)
		{
			Transform at = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in at.children)
					if (c.name == part) { next = c; break; }
				if (next == null) return null;
				at = next;
			}
			return at;
		}
	}
}
