// Stand-in for Unity's UnityEngine.Camera (the engine is not on this machine): orthographic, looking along +z, no rendering.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		internal static Camera cached;

		// the first enabled camera on an active object (one tagged "MainCamera" first)
		public static Camera main
		{
			get
			{
				if (cached != null && cached.enabled && !cached.gameObject.isPrefab && cached.gameObject.activeInHierarchy) return cached;
				cached = null;
				var all = Host.Live<Camera>();
				foreach (Camera c in all)
					if (c.enabled && c.tag == "MainCamera") return cached = c;
				foreach (Camera c in all)
					if (c.enabled) return cached = c;
				return null;
			}
		}

		// screen (0,0) is the bottom left corner
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float h = orthographicSize, w = h * aspect;
			return new Vector3(c.x + (p.x / Screen.width * 2f - 1f) * w, c.y + (p.y / Screen.height * 2f - 1f) * h, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float h = orthographicSize, w = h * aspect;
			return new Vector3(((p.x - c.x) / w + 1f) * 0.5f * Screen.width, ((p.y - c.y) / h + 1f) * 0.5f * Screen.height, p.z - c.z);
		}

		// from the world point under the pixel, at the camera's z, along +z
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), Vector3.forward); }

		// OnBecameVisible / OnBecameInvisible as an enabled Renderer's position enters or leaves the main camera's view
		internal static void SendVisibility()
		{
			Camera cam = main;
			foreach (Renderer r in Host.Live<Renderer>())
			{
				if (r.destroyed || !r.gameObject.activeInHierarchy) continue;
				bool now = false;
				if (r.enabled && cam != null)
				{
					Vector3 s = cam.WorldToScreenPoint(r.transform.position);
					now = s.x >= 0f && s.x <= Screen.width && s.y >= 0f && s.y <= Screen.height;
				}
				if (now == r.isVisible) continue;
				r.isVisible = now;
				r.gameObject.SendMessage(now ? "OnBecameVisible" : "OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
