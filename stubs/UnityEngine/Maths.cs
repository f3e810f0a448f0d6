// Stand-in for the game engine's maths types: only the members the scripts call.
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero => new Vector2(0f, 0f);
		public static Vector2 one => new Vector2(1f, 1f);
		public static Vector2 up => new Vector2(0f, 1f);
		public static Vector2 down => new Vector2(0f, -1f);
		public static Vector2 left => new Vector2(-1f, 0f);
		public static Vector2 right => new Vector2(1f, 0f);

		public float sqrMagnitude => x * x + y * y;
		public float magnitude => System.MathF.Sqrt(x * x + y * y);

		public Vector2 normalized
		{
			get { Vector2 v = this; v.Normalize(); return v; }
		}

		public void Normalize()
		{
			float m = magnitude;
			if (m > 1e-5f) { x /= m; y /= m; }
			else { x = 0f; y = 0f; }
		}

		public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
		public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;

		public static float Angle(Vector2 from, Vector2 to)
		{
			float d = System.MathF.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
			if (d < 1e-15f) return 0f;
			return System.MathF.Acos(Mathf.Clamp(Dot(from, to) / d, -1f, 1f)) * Mathf.Rad2Deg;
		}

		public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
		}

		public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
		{
			Vector2 diff = target - current;
			float d = diff.magnitude;
			if (d == 0f || (maxDistanceDelta >= 0f && d <= maxDistanceDelta)) return target;
			return current + diff / d * maxDistanceDelta;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static Vector2 operator *(float d, Vector2 a) => new Vector2(a.x * d, a.y * d);
		public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
		public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 1e-10f;
		public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

		public bool Equals(Vector2 other) => x.Equals(other.x) && y.Equals(other.y);
		public override bool Equals(object other) => other is Vector2 v && Equals(v);
		public override int GetHashCode() => System.HashCode.Combine(x, y);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) { this.x = x; this.y = y; z = 0f; }

		public static Vector3 zero => new Vector3(0f, 0f, 0f);
		public static Vector3 one => new Vector3(1f, 1f, 1f);
		public static Vector3 up => new Vector3(0f, 1f, 0f);
		public static Vector3 down => new Vector3(0f, -1f, 0f);
		public static Vector3 left => new Vector3(-1f, 0f, 0f);
		public static Vector3 right => new Vector3(1f, 0f, 0f);
		public static Vector3 forward => new Vector3(0f, 0f, 1f);
		public static Vector3 back => new Vector3(0f, 0f, -1f);

		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => System.MathF.Sqrt(x * x + y * y + z * z);

		public Vector3 normalized
		{
			get { Vector3 v = this; v.Normalize(); return v; }
		}

		public void Normalize()
		{
			float m = magnitude;
			if (m > 1e-5f) { x /= m; y /= m; z /= m; }
			else { x = 0f; y = 0f; z = 0f; }
		}

		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

		public static Vector3 Cross(Vector3 a, Vector3 b) =>
			new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

		public static float Angle(Vector3 from, Vector3 to)
		{
			float d = System.MathF.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
			if (d < 1e-15f) return 0f;
			return System.MathF.Acos(Mathf.Clamp(Dot(from, to) / d, -1f, 1f)) * Mathf.Rad2Deg;
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 diff = target - current;
			float d = diff.magnitude;
			if (d == 0f || (maxDistanceDelta >= 0f && d <= maxDistanceDelta)) return target;
			return current + diff / d * maxDistanceDelta;
		}

		// Treats a and b as directions: the direction turns at constant angular speed, the length is interpolated linearly.
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			float la = a.magnitude, lb = b.magnitude;
			if (la < 1e-6f || lb < 1e-6f) return Lerp(a, b, t);
			Vector3 na = a / la, nb = b / lb;
			float len = la + (lb - la) * t;
			float dot = Mathf.Clamp(Dot(na, nb), -1f, 1f);
			Vector3 axis = Cross(na, nb);
			if (axis.sqrMagnitude < 1e-12f)
			{
				if (dot > 0f) return Lerp(a, b, t);
				axis = Cross(na, System.MathF.Abs(na.x) < 0.9f ? right : up);
			}
			axis.Normalize();
			float angle = System.MathF.Acos(dot) * Mathf.Rad2Deg;
			return (Quaternion.AngleAxis(angle * t, axis) * na) * len;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

		public bool Equals(Vector3 other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
		public override bool Equals(object other) => other is Vector3 v && Equals(v);
		public override int GetHashCode() => System.HashCode.Combine(x, y, z);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

		// Degrees; applied about Z first, then X, then Y.
		public static Quaternion Euler(float x, float y, float z)
		{
			float hx = x * Mathf.Deg2Rad * 0.5f, hy = y * Mathf.Deg2Rad * 0.5f, hz = z * Mathf.Deg2Rad * 0.5f;
			Quaternion qx = new Quaternion(System.MathF.Sin(hx), 0f, 0f, System.MathF.Cos(hx));
			Quaternion qy = new Quaternion(0f, System.MathF.Sin(hy), 0f, System.MathF.Cos(hy));
			Quaternion qz = new Quaternion(0f, 0f, System.MathF.Sin(hz), System.MathF.Cos(hz));
			return qy * qx * qz;
		}

		public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

		public Vector3 eulerAngles
		{
			get
			{
				float n = System.MathF.Sqrt(x * x + y * y + z * z + w * w);
				if (n < 1e-12f) return Vector3.zero;
				float qx = x / n, qy = y / n, qz = z / n, qw = w / n;
				// Rotation matrix R = Ry * Rx * Rz: m12 = -sin(x), m02/m22 give y, m10/m11 give z.
				float m12 = 2f * (qy * qz - qw * qx);
				float ex, ey, ez;
				if (System.MathF.Abs(m12) < 0.999999f)
				{
					ex = System.MathF.Asin(-m12);
					ey = System.MathF.Atan2(2f * (qx * qz + qw * qy), 1f - 2f * (qx * qx + qy * qy));
					ez = System.MathF.Atan2(2f * (qx * qy + qw * qz), 1f - 2f * (qx * qx + qz * qz));
				}
				else
				{
					// Gimbal lock: put the whole remaining turn into y.
					ex = m12 < 0f ? Mathf.PI * 0.5f : -Mathf.PI * 0.5f;
					ey = System.MathF.Atan2(-2f * (qx * qz - qw * qy), 1f - 2f * (qy * qy + qz * qz));
					ez = 0f;
				}
				return new Vector3(Wrap360(ex * Mathf.Rad2Deg), Wrap360(ey * Mathf.Rad2Deg), Wrap360(ez * Mathf.Rad2Deg));
			}
			set { this = Euler(value); }
		}

		static float Wrap360(float a)
		{
			a %= 360f;
			if (a < 0f) a += 360f;
			if (a >= 360f || a == 0f) a = 0f;
			return a;
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			float m = axis.magnitude;
			if (m < 1e-6f) return identity;
			float h = angle * Mathf.Deg2Rad * 0.5f;
			float s = System.MathF.Sin(h) / m;
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, System.MathF.Cos(h));
		}

		/// <summary>
		/// A zero forward vector gives a non-unit result here. The direction normalizes to zero, x
		/// falls back to right, y is the cross of zero and right (zero), and the trace is 1, so s
		/// is about 2.83 and the result is (0, 0, 0, 0.707). Unity logs a message and returns
		/// identity instead.
		/// </summary>
		public static Quaternion LookRotation(Vector3 forward)
		{
			Vector3 z = forward.normalized;
			Vector3 x = Vector3.Cross(Vector3.up, z);
			x = x.sqrMagnitude < 1e-10f ? Vector3.right : x.normalized;
			Vector3 y = Vector3.Cross(z, x);
			float trace = x.x + y.y + z.z;
			if (trace > 0f)
			{
				float s = Mathf.Sqrt(trace + 1f) * 2f;
				return new Quaternion((y.z - z.y) / s, (z.x - x.z) / s, (x.y - y.x) / s, 0.25f * s);
			}
			if (x.x > y.y && x.x > z.z)
			{
				float s = Mathf.Sqrt(1f + x.x - y.y - z.z) * 2f;
				return new Quaternion(0.25f * s, (y.x + x.y) / s, (z.x + x.z) / s, (y.z - z.y) / s);
			}
			if (y.y > z.z)
			{
				float s = Mathf.Sqrt(1f + y.y - x.x - z.z) * 2f;
				return new Quaternion((y.x + x.y) / s, 0.25f * s, (z.y + y.z) / s, (z.x - x.z) / s);
			}
			float t = Mathf.Sqrt(1f + z.z - x.x - y.y) * 2f;
			return new Quaternion((z.x + x.z) / t, (z.y + y.z) / t, 0.25f * t, (x.y - y.x) / t);
		}

		public static Quaternion Inverse(Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			if (n < 1e-20f) return q;
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

		static Quaternion Normalized(Quaternion q)
		{
			float n = System.MathF.Sqrt(Dot(q, q));
			if (n < 1e-12f) return identity;
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

		public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float s = Dot(a, b) < 0f ? -1f : 1f;
			return Normalized(new Quaternion(
				a.x + (s * b.x - a.x) * t, a.y + (s * b.y - a.y) * t,
				a.z + (s * b.z - a.z) * t, a.w + (s * b.w - a.w) * t));
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			a = Normalized(a);
			b = Normalized(b);
			float d = Dot(a, b);
			if (d < 0f) { d = -d; b = new Quaternion(-b.x, -b.y, -b.z, -b.w); }
			if (d > 0.9995f) return Lerp(a, b, t);
			float theta = System.MathF.Acos(d);
			float sn = System.MathF.Sin(theta);
			float wa = System.MathF.Sin((1f - t) * theta) / sn;
			float wb = System.MathF.Sin(t * theta) / sn;
			return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2f;
			return v + t * q.w + Vector3.Cross(u, t);
		}

		public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
		public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

		public bool Equals(Quaternion other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
		public override bool Equals(object other) => other is Quaternion q && Equals(q);
		public override int GetHashCode() => System.HashCode.Combine(x, y, z, w);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
	}

	public struct Matrix4x4
	{
		// Field mRC is row R, column C.
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		public static Matrix4x4 zero => new Matrix4x4();

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = 1f; m.m11 = 1f; m.m22 = 1f; m.m33 = 1f;
				return m;
			}
		}

		float[] ToArray() => new float[] { m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33 };

		static Matrix4x4 FromArray(float[] a)
		{
			Matrix4x4 m;
			m.m00 = a[0]; m.m01 = a[1]; m.m02 = a[2]; m.m03 = a[3];
			m.m10 = a[4]; m.m11 = a[5]; m.m12 = a[6]; m.m13 = a[7];
			m.m20 = a[8]; m.m21 = a[9]; m.m22 = a[10]; m.m23 = a[11];
			m.m30 = a[12]; m.m31 = a[13]; m.m32 = a[14]; m.m33 = a[15];
			return m;
		}

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			float n = System.MathF.Sqrt(Quaternion.Dot(q, q));
			float x = 0f, y = 0f, z = 0f, w = 1f;
			if (n > 1e-12f) { x = q.x / n; y = q.y / n; z = q.z / n; w = q.w / n; }
			Matrix4x4 m;
			m.m00 = (1f - 2f * (y * y + z * z)) * s.x;
			m.m10 = 2f * (x * y + w * z) * s.x;
			m.m20 = 2f * (x * z - w * y) * s.x;
			m.m30 = 0f;
			m.m01 = 2f * (x * y - w * z) * s.y;
			m.m11 = (1f - 2f * (x * x + z * z)) * s.y;
			m.m21 = 2f * (y * z + w * x) * s.y;
			m.m31 = 0f;
			m.m02 = 2f * (x * z + w * y) * s.z;
			m.m12 = 2f * (y * z - w * x) * s.z;
			m.m22 = (1f - 2f * (x * x + y * y)) * s.z;
			m.m32 = 0f;
			m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z; m.m33 = 1f;
			return m;
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			float[] x = a.ToArray(), y = b.ToArray(), r = new float[16];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
				{
					float s = 0f;
					for (int k = 0; k < 4; k++) s += x[i * 4 + k] * y[k * 4 + j];
					r[i * 4 + j] = s;
				}
			return FromArray(r);
		}

		public Vector3 MultiplyPoint(Vector3 p)
		{
			float rx = m00 * p.x + m01 * p.y + m02 * p.z + m03;
			float ry = m10 * p.x + m11 * p.y + m12 * p.z + m13;
			float rz = m20 * p.x + m21 * p.y + m22 * p.z + m23;
			float rw = m30 * p.x + m31 * p.y + m32 * p.z + m33;
			// A zero w term divides by 1 here, so the point comes back unprojected. Unity divides
			// by that zero and gives infinities or NaN.
			if (rw == 0f) rw = 1f;
			return new Vector3(rx / rw, ry / rw, rz / rw);
		}

		public Vector3 MultiplyPoint3x4(Vector3 p) => new Vector3(
			m00 * p.x + m01 * p.y + m02 * p.z + m03,
			m10 * p.x + m11 * p.y + m12 * p.z + m13,
			m20 * p.x + m21 * p.y + m22 * p.z + m23);

		public Vector3 MultiplyVector(Vector3 v) => new Vector3(
			m00 * v.x + m01 * v.y + m02 * v.z,
			m10 * v.x + m11 * v.y + m12 * v.z,
			m20 * v.x + m21 * v.y + m22 * v.z);

		// General inverse by Gauss-Jordan elimination with partial pivoting; a singular matrix gives zero.
		public Matrix4x4 inverse
		{
			get
			{
				double[,] a = new double[4, 8];
				float[] src = ToArray();
				for (int i = 0; i < 4; i++)
				{
					for (int j = 0; j < 4; j++) a[i, j] = src[i * 4 + j];
					a[i, 4 + i] = 1.0;
				}
				for (int c = 0; c < 4; c++)
				{
					int p = c;
					for (int r = c + 1; r < 4; r++)
						if (System.Math.Abs(a[r, c]) > System.Math.Abs(a[p, c])) p = r;
					if (System.Math.Abs(a[p, c]) < 1e-30) return zero;
					if (p != c)
						for (int j = 0; j < 8; j++) { double t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t; }
					double inv = 1.0 / a[c, c];
					for (int j = 0; j < 8; j++) a[c, j] *= inv;
					for (int r = 0; r < 4; r++)
					{
						if (r == c || a[r, c] == 0.0) continue;
						double f = a[r, c];
						for (int j = 0; j < 8; j++) a[r, j] -= f * a[c, j];
					}
				}
				float[] res = new float[16];
				for (int i = 0; i < 4; i++)
					for (int j = 0; j < 4; j++) res[i * 4 + j] = (float)a[i, 4 + j];
				return FromArray(res);
			}
		}

		/// <summary>
		/// This compares all sixteen floats exactly, so two matrices that differ by 1e-7 in one
		/// entry are unequal. Unity compares column by column with the approximate Vector4
		/// equality, which treats such matrices as equal.
		/// </summary>
		public static bool operator ==(Matrix4x4 a, Matrix4x4 b) => a.Equals(b);
		public static bool operator !=(Matrix4x4 a, Matrix4x4 b) => !a.Equals(b);

		public bool Equals(Matrix4x4 other)
		{
			float[] x = ToArray(), y = other.ToArray();
			for (int i = 0; i < 16; i++) if (!x[i].Equals(y[i])) return false;
			return true;
		}

		public override bool Equals(object other) => other is Matrix4x4 m && Equals(m);

		public override int GetHashCode()
		{
			System.HashCode h = new System.HashCode();
			foreach (float f in ToArray()) h.Add(f);
			return h.ToHashCode();
		}

		public override string ToString()
		{
			float[] a = ToArray();
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0; i < 4; i++)
				sb.Append(string.Format(CultureInfo.InvariantCulture, "{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n", a[i * 4], a[i * 4 + 1], a[i * 4 + 2], a[i * 4 + 3]));
			return sb.ToString();
		}
	}

	public static class Mathf
	{
		public const float PI = 3.14159265358979f;
		public const float Infinity = float.PositiveInfinity;
		public const float NegativeInfinity = float.NegativeInfinity;
		public const float Epsilon = float.Epsilon;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f) => System.MathF.Abs(f);
		public static int Abs(int v) => System.Math.Abs(v);
		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;

		public static float Clamp(float value, float min, float max) => value < min ? min : (value > max ? max : value);
		public static int Clamp(int value, int min, int max) => value < min ? min : (value > max ? max : value);
		public static float Clamp01(float value) => value < 0f ? 0f : (value > 1f ? 1f : value);

		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
		public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0f;

		public static float MoveTowards(float current, float target, float maxDelta)
		{
			if (Abs(target - current) <= maxDelta) return target;
			return current + Sign(target - current) * maxDelta;
		}

		public static float Sin(float f) => System.MathF.Sin(f);
		public static float Cos(float f) => System.MathF.Cos(f);
		public static float Atan2(float y, float x) => System.MathF.Atan2(y, x);
		public static float Sqrt(float f) => System.MathF.Sqrt(f);
		public static float Pow(float f, float p) => System.MathF.Pow(f, p);
		public static float Round(float f) => System.MathF.Round(f);
		public static float Floor(float f) => System.MathF.Floor(f);
		public static float Ceil(float f) => System.MathF.Ceiling(f);
		public static int RoundToInt(float f) => (int)System.MathF.Round(f);
		public static int FloorToInt(float f) => (int)System.MathF.Floor(f);
		public static int CeilToInt(float f) => (int)System.MathF.Ceiling(f);
		public static float Sign(float f) => f >= 0f ? 1f : -1f;

		public static bool Approximately(float a, float b) =>
			Abs(b - a) < Max(1e-6f * Max(Abs(a), Abs(b)), Epsilon * 8f);

		public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);

		public static float PingPong(float t, float length)
		{
			t = Repeat(t, length * 2f);
			return length - Abs(t - length);
		}
	}
}
