// Unity engine stand-in: Camera (perspective/orthographic projection from its transform), CameraClearFlags, RenderingPath, written from the game's callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }

	public class Camera : Behaviour
	{
		float? aspectOverride;

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
		public float orthographicSize { get; set; } = 5f;
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
		public bool useOcclusionCulling { get; set; } = true;
		public bool clearStencilAfterLightingPass { get; set; }
		public RenderTexture targetTexture { get; set; }
		// normalized viewport rect on the screen (or on the target texture)
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				Rect r = rect;
				return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
			}
		}
		public float aspect
		{
			get
			{
				if (aspectOverride.HasValue) return aspectOverride.Value;
				Rect r = pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
			set { aspectOverride = value; }
		}

		// the enabled cameras of the active objects, in creation order
		static IEnumerable<Camera> Enabled()
		{
			return FindObjectsOfType(typeof(Camera)).Cast<Camera>().Where(c => c.enabled);
		}
		// the first enabled camera tagged MainCamera, else the first enabled camera
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in Enabled())
				{
					if (c.CompareTag("MainCamera")) return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		// nothing is drawn by the stand-in
		// draws nothing; a target texture learns which texts of the culled layers were in view
		public void Render()
		{
			if (targetTexture == null) return;
			System.Collections.Generic.List<string> texts = new System.Collections.Generic.List<string>();
			foreach (TextMesh text in Object.FindObjectsOfType<TextMesh>())
			{
				Vector3 local = ToCameraSpace(text.transform.position);
				if ((cullingMask & (1 << text.gameObject.layer)) != 0 && local.z >= nearClipPlane && local.z <= farClipPlane && !string.IsNullOrEmpty(text.text))
					texts.Add(text.text);
			}
			targetTexture.drawnText = texts.Count > 0 ? string.Join(" ", texts) : null;
		}

		// --- projection: camera space is the transform's right/up/forward from its position
		Vector3 ToCameraSpace(Vector3 world)
		{
			Transform t = transform;
			Vector3 d = world - t.position;
			return new Vector3(Vector3.Dot(d, t.right), Vector3.Dot(d, t.up), Vector3.Dot(d, t.forward));
		}
		Vector3 FromCameraSpace(Vector3 local)
		{
			Transform t = transform;
			return t.position + t.right * local.x + t.up * local.y + t.forward * local.z;
		}
		// half the height of the view at distance z in front of the camera
		float HalfHeightAt(float z)
		{
			if (orthographic) return orthographicSize;
			return z * (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 l = ToCameraSpace(position);
			float hy = HalfHeightAt(l.z);
			if (hy == 0f) hy = 1e-6f;
			float hx = hy * aspect;
			return new Vector3(0.5f + 0.5f * l.x / hx, 0.5f + 0.5f * l.y / hy, l.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float hy = HalfHeightAt(position.z);
			float hx = hy * aspect;
			return FromCameraSpace(new Vector3((position.x - 0.5f) * 2f * hx, (position.y - 0.5f) * 2f * hy, position.z));
		}
		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

		// a ray from the near plane through the point
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 direction = orthographic ? transform.forward : origin - transform.position;
			return new Ray(origin, direction);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}
}
