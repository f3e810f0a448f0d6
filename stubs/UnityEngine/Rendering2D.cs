// Stand-in for the game engine's 2D and UI layout types: rect transforms, canvases, sprites, fonts and GUI styles; nothing is drawn.
namespace UnityEngine
{
	/// <summary>A UI transform with its anchors at the parent's centre: anchoredPosition is localPosition's x and y.</summary>
	public class RectTransform : Transform
	{
		Vector2 sizeDeltaValue = new Vector2(100f, 100f);
		Vector2 pivotValue = new Vector2(0.5f, 0.5f);

		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Vector2 sizeDelta { get { return sizeDeltaValue; } set { sizeDeltaValue = value; } }
		public Vector2 pivot { get { return pivotValue; } set { pivotValue = value; } }

		static Vector2 Scale (Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Scale(sizeDeltaValue, pivotValue); }
			set
			{
				Vector2 change = value - offsetMin;
				sizeDeltaValue -= change;
				anchoredPosition += Scale(change, Vector2.one - pivotValue);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Scale(sizeDeltaValue, Vector2.one - pivotValue); }
			set
			{
				Vector2 change = value - offsetMax;
				sizeDeltaValue += change;
				anchoredPosition += Scale(change, pivotValue);
			}
		}
	}

	public static class RectTransformUtility
	{
		/// <summary>An overlay canvas: world units are screen pixels, so the point is taken into the rect's local space (the camera is not used).</summary>
		public static bool ScreenPointToLocalPointInRectangle (RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = rect.worldToLocalMatrix.MultiplyPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
			return true;
		}
	}

	public class Canvas : Behaviour { }

	public class CanvasRenderer : Component
	{
		float alpha = 1f;

		public void SetAlpha (float alpha) { this.alpha = alpha; }
		public float GetAlpha () { return alpha; }
	}

	public class Sprite : Object
	{
		Vector2 size;

		/// <summary>A blank sprite of 1 x 1 units.</summary>
		public Sprite () : this("Sprite", 1f, 1f) { }

		/// <summary>A placeholder sprite of the given size in world units.</summary>
		public Sprite (string name, float width, float height) { this.name = name; size = new Vector2(width, height); }

		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(size.x, size.y, 0f)); } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		/// <summary>The sprite's box through the transform (position, rotation, lossy scale); a point without a sprite.</summary>
		internal override Bounds WorldBounds ()
		{
			return sprite != null ? WorldBox(sprite.bounds, transform.localToWorldMatrix) : base.WorldBounds();
		}
	}

	public class Font : Object
	{
		public Font () { }
		public Font (string name) { this.name = name; }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public int fontSize;
		public Font font;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();
	}
}
