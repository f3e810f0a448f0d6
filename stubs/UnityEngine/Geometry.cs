// Stand-in for the game engine's rectangle and bounding-box types: only the members the scripts call.
using System.Globalization;

namespace UnityEngine
{
	public struct Rect
	{
		float m_X, m_Y, m_Width, m_Height;

		public Rect(float x, float y, float width, float height) { m_X = x; m_Y = y; m_Width = width; m_Height = height; }
		public Rect(Vector2 position, Vector2 size) { m_X = position.x; m_Y = position.y; m_Width = size.x; m_Height = size.y; }

		public float x { get => m_X; set => m_X = value; }
		public float y { get => m_Y; set => m_Y = value; }
		public float width { get => m_Width; set => m_Width = value; }
		public float height { get => m_Height; set => m_Height = value; }

		public float xMin { get => m_X; set { float max = xMax; m_X = value; m_Width = max - m_X; } }
		public float yMin { get => m_Y; set { float max = yMax; m_Y = value; m_Height = max - m_Y; } }
		public float xMax { get => m_X + m_Width; set => m_Width = value - m_X; }
		public float yMax { get => m_Y + m_Height; set => m_Height = value - m_Y; }

		public Vector2 position
		{
			get => new Vector2(m_X, m_Y);
			set { m_X = value.x; m_Y = value.y; }
		}

		public Vector2 size
		{
			get => new Vector2(m_Width, m_Height);
			set { m_Width = value.x; m_Height = value.y; }
		}

		public Vector2 center
		{
			get => new Vector2(m_X + m_Width * 0.5f, m_Y + m_Height * 0.5f);
			set { m_X = value.x - m_Width * 0.5f; m_Y = value.y - m_Height * 0.5f; }
		}

		public static bool operator ==(Rect a, Rect b) => a.Equals(b);
		public static bool operator !=(Rect a, Rect b) => !a.Equals(b);

		public bool Equals(Rect o) => m_X.Equals(o.m_X) && m_Y.Equals(o.m_Y) && m_Width.Equals(o.m_Width) && m_Height.Equals(o.m_Height);
		public override bool Equals(object other) => other is Rect r && Equals(r);
		public override int GetHashCode() => System.HashCode.Combine(m_X, m_Y, m_Width, m_Height);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_X, m_Y, m_Width, m_Height);
	}

	public struct Bounds
	{
		Vector3 m_Center, m_Extents;

		public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

		public Vector3 center { get => m_Center; set => m_Center = value; }
		public Vector3 extents { get => m_Extents; set => m_Extents = value; }
		public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }
		public Vector3 min { get => m_Center - m_Extents; set => SetMinMax(value, max); }
		public Vector3 max { get => m_Center + m_Extents; set => SetMinMax(min, value); }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			m_Extents = (max - min) * 0.5f;
			m_Center = min + m_Extents;
		}

		public static bool operator ==(Bounds a, Bounds b) => a.m_Center == b.m_Center && a.m_Extents == b.m_Extents;
		public static bool operator !=(Bounds a, Bounds b) => !(a == b);

		public bool Equals(Bounds o) => m_Center.Equals(o.m_Center) && m_Extents.Equals(o.m_Extents);
		public override bool Equals(object other) => other is Bounds b && Equals(b);
		public override int GetHashCode() => System.HashCode.Combine(m_Center, m_Extents);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_Center, m_Extents);
	}
}
