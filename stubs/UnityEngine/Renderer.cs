// Stand-in for the Unity engine: renderers (values kept, nothing drawn), MeshFilter and the orthographic Camera.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material mMaterial;
		bool mOwned;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public Material sharedMaterial { get => mMaterial; set { mMaterial = value; mOwned = false; } }
		// the first read makes this renderer's own copy, like Unity's
		public Material material {
			get {
				if (!mOwned || (object)mMaterial == null) {
					mMaterial = (object)mMaterial == null ? new Material(Shader.Find("Standard")) { name = "Default-Material (Instance)" }
						: new Material(mMaterial) { name = mMaterial.name + " (Instance)" };
					mOwned = true;
				}
				return mMaterial;
			}
			set => sharedMaterial = value;
		}
	}

	public class MeshRenderer : Renderer { }

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		/// <summary>
		/// This hands back sharedMesh itself and makes a new mesh only when none is set; Unity's
		/// mesh getter instead gives this filter its own copy of the shared mesh the first time it
		/// is read.
		/// </summary>
		public Mesh mesh { get { if ((object)sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; } set => sharedMesh = value; }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public SpriteRenderer() { sharedMaterial = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" }; }
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
	}

	public sealed class LineRenderer : Renderer
	{
		Vector3[] mPositions = { Vector3.zero, Vector3.forward };

		public int positionCount { get => mPositions.Length; set => Array.Resize(ref mPositions, Math.Max(0, value)); }
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= mPositions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
			mPositions[index] = position;
		}
		public Vector3 GetPosition(int index) => index >= 0 && index < mPositions.Length ? mPositions[index] : Vector3.zero;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public bool useWorldSpace { get; set; } = true;
	}

	public sealed class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
	}

	// orthographic, looking along +z; the screen is Screen.width x Screen.height, y up
	public sealed class Camera : Behaviour
	{
		internal static readonly List<Camera> sCameras = new List<Camera>();

		/// <summary>
		/// This is the first enabled camera on an active object, with no tag check; Unity's
		/// Camera.main is the first enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main {
			get {
				foreach (var c in sCameras) if (!c.mDestroyed && c.enabled && c.mGameObject.mActive) return c;
				return null;
			}
		}
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		public float aspect => (float)pixelWidth / pixelHeight;

		/// <summary>
		/// Both conversions always use an orthographic projection and ignore the camera's rotation,
		/// whatever orthographic says; Unity projects with perspective when orthographic is false.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(((p.x - c.x) / (orthographicSize * aspect * 2f) + 0.5f) * pixelWidth,
				((p.y - c.y) / (orthographicSize * 2f) + 0.5f) * pixelHeight, p.z - c.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (s.x / pixelWidth - 0.5f) * orthographicSize * aspect * 2f,
				c.y + (s.y / pixelHeight - 0.5f) * orthographicSize * 2f, c.z + s.z);
		}
	}
}
