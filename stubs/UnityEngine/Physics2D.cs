// Stand-in for Unity's 2D physics queries: Physics2D, RaycastHit2D, Collider2D, BoxCollider2D (the engine is not on this machine).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public float fraction { get; internal set; }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 center { get; set; }
		public Vector2 size { get; set; } = Vector2.one;

		// position + center * lossyScale, size * |lossyScale|
		internal void WorldBox(out Vector2 min, out Vector2 max)
		{
			Vector3 s = transform.lossyScale, p = transform.position;
			Vector2 c = new Vector2(p.x + center.x * s.x, p.y + center.y * s.y);
			Vector2 h = new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) * 0.5f;
			min = c - h;
			max = c + h;
		}
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = -5;

		// enabled BoxCollider2Ds of active objects that the line touches, nearest first;
		// the point is where the line enters the box, or the start if it starts inside
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit2D>();
			Vector2 d = end - start;
			foreach (BoxCollider2D box in Host.Live<BoxCollider2D>())
			{
				if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
				box.WorldBox(out Vector2 min, out Vector2 max);
				float t0 = 0f, t1 = 1f;
				if (Physics.Axis(start.x, d.x, min.x, max.x, ref t0, ref t1) && Physics.Axis(start.y, d.y, min.y, max.y, ref t0, ref t1))
					hits.Add(new RaycastHit2D { collider = box, point = start + d * t0, fraction = t0 });
			}
			return hits.OrderBy(h => h.fraction).ToArray();
		}
	}
}
