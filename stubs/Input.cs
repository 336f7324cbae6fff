// Stand-in for Unity's input, screen, orthographic camera and 2D point hits: the host sets each frame's touches.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Ended }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Touch[] touches_ = new Touch[0];

		/// <summary>The host's call: the touches of the coming frame.</summary>
		public static void SetTouches(params Touch[] touches) { touches_ = touches; }

		public static int touchCount { get { return touches_.Length; } }
		public static Touch GetTouch(int index) { return touches_[index]; }
		public static Vector3 mousePosition { get { return touches_.Length > 0 ? (Vector3)touches_[0].position : Vector3.zero; } }
		public static bool GetMouseButtonDown(int button) { return button == 0 && touches_.Length > 0 && touches_[0].phase == TouchPhase.Began; }
	}

	public static class Screen
	{
		/// <summary>
		/// These are fixed at 720 by 1280 unless code sets them. In Unity, Screen.width and
		/// Screen.height are read-only and follow the real window.
		/// </summary>
		public static int width = 720;
		public static int height = 1280;
	}

	public struct Ray
	{
		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public class Camera : Behaviour
	{
		public static Camera main;
		public float orthographicSize = 5.0f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>
		/// Camera rotation is ignored: the mapping is orthographic around the camera's position
		/// only. The ray from ScreenPointToRay always points along world forward, whereas Unity
		/// follows the camera's own rotation.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float h = orthographicSize, w = h * aspect;
			return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * w, c.y + (p.y / Screen.height * 2 - 1) * h, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float h = orthographicSize, w = h * aspect;
			return new Vector3(((p.x - c.x) / w + 1) / 2 * Screen.width, ((p.y - c.y) / h + 1) / 2 * Screen.height, p.z - c.z);
		}

		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), Vector3.forward); }
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector3 center = transform.TransformPoint(offset);
				return new Bounds(new Vector3(center.x, center.y, 0), new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0));
			}
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics2D
	{
		/// <summary>With a zero-length direction: the first box on an active object in the mask that holds the point.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			foreach (GameObject go in Engine.SceneObjects())
				if (go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
					foreach (BoxCollider2D box in go.GetComponents<BoxCollider2D>())
					{
						Bounds b = box.bounds;
						if (box.enabled && origin.x >= b.min.x && origin.x <= b.max.x && origin.y >= b.min.y && origin.y <= b.max.y)
							return new RaycastHit2D { collider = box };
					}
			return new RaycastHit2D();
		}
	}

	public static class LayerMask
	{
		static readonly Dictionary<string, int> layers_ = new Dictionary<string, int> {
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
			{ "PuzzleGridItem", 8 }, { "Building", 9 } };

		public static int NameToLayer(string layerName) { return layers_.TryGetValue(layerName, out int l) ? l : -1; }
	}
}
