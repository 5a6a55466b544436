// Part of the engine stand-in (stands in for UnityEngine.Camera): main camera lookup and plain projection math.

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		/// <summary>
		/// Here aspect is read-only and always pixelWidth over pixelHeight, falling back to 1 when
		/// the height is 0, while Unity's aspect can also be set, overriding that ratio until
		/// ResetAspect is called.
		/// </summary>
		public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }
		public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
		public int pixelHeight { get { return (int)(Screen.height * rect.height); } }
		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject g in EngineHost.AllActiveObjects())
				{
					if (g.tag != "MainCamera") continue;
					Camera c = g.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		// camera space: x right, y up, z forward (distance in front of the camera)
		Vector3 ToViewport(Vector3 world)
		{
			Vector3 c = transform.InverseTransformDirection(world - transform.position);
			if (orthographic)
			{
				float h = orthographicSize, w = h * aspect;
				return new Vector3(c.x / (2f * w) + 0.5f, c.y / (2f * h) + 0.5f, c.z);
			}
			float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float z = c.z == 0f ? 1e-6f : c.z;
			return new Vector3(c.x / (z * t * aspect) * 0.5f + 0.5f, c.y / (z * t) * 0.5f + 0.5f, c.z);
		}
		Vector3 FromViewport(Vector3 v)
		{
			Vector3 c;
			if (orthographic)
			{
				float h = orthographicSize, w = h * aspect;
				c = new Vector3((v.x - 0.5f) * 2f * w, (v.y - 0.5f) * 2f * h, v.z);
			}
			else
			{
				float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				c = new Vector3((v.x - 0.5f) * 2f * v.z * t * aspect, (v.y - 0.5f) * 2f * v.z * t, v.z);
			}
			return transform.position + transform.TransformDirection(c);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(ToViewport(position)); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
		public Vector3 ScreenToViewportPoint(Vector3 s) { Rect r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = FromViewport(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = FromViewport(new Vector3(position.x, position.y, nearClipPlane + 1f));
			return new Ray(near, far - near);
		}
	}
}
