// Stand-in for Unity's math types: Vector2, Vector3, Quaternion, Color, Rect, Ray, RaycastHit, Mathf, Random.
using System;
using System.Globalization;

namespace UnityEngine;

public struct Vector2 {
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
	public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
	public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
	public static Vector2 operator *(float d, Vector2 a) => a * d;
}

public struct Vector3 {
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public static Vector3 zero => new(0, 0, 0);
	public static Vector3 one => new(1, 1, 1);
	public static Vector3 up => new(0, 1, 0);
	public static Vector3 forward => new(0, 0, 1);
	public static Vector3 right => new(1, 0, 0);
	/// <summary>
	/// Any index other than 0 or 1 gives z here, while Unity throws for an index outside 0 to 2.
	/// </summary>
	internal float this[int i] => i == 0 ? x : i == 1 ? y : z;
	public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
	public Vector3 normalized => Normalize(this);
	public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
	public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
	public static Vector3 operator *(float d, Vector3 a) => a * d;
	public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
	public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
	public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
	public override bool Equals(object o) => o is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
	public override int GetHashCode() => HashCode.Combine(x, y, z);
	public static Vector3 Normalize(Vector3 v) => v.magnitude > 1e-5f ? v / v.magnitude : zero;
	public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
	public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
	public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
	public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
	public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	internal static Vector3 Min(Vector3 a, Vector3 b) => new(MathF.Min(a.x, b.x), MathF.Min(a.y, b.y), MathF.Min(a.z, b.z));
	internal static Vector3 Max(Vector3 a, Vector3 b) => -Min(-a, -b);
	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
}

public struct Quaternion {
	public float x, y, z, w;
	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static Quaternion identity => new(0, 0, 0, 1);
	public static Quaternion AngleAxis(float angle, Vector3 axis) {
		Vector3 a = axis.normalized;
		float h = angle * Mathf.Deg2Rad / 2, s = MathF.Sin(h);
		return new(a.x * s, a.y * s, a.z * s, MathF.Cos(h));
	}
	// Unity's order: z about forward, then x about right, then y about up.
	public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
	public static Quaternion Euler(Vector3 v) => Euler(v.x, v.y, v.z);
	public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);
	public static Quaternion operator *(Quaternion a, Quaternion b) => new(
		a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
		a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
	public static Vector3 operator *(Quaternion q, Vector3 v) {
		Vector3 u = new(q.x, q.y, q.z), t = 2 * Vector3.Cross(u, v);
		return v + q.w * t + Vector3.Cross(u, t);
	}
	static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
	static Quaternion Norm(Quaternion q) { float m = MathF.Sqrt(Dot(q, q)); return new(q.x / m, q.y / m, q.z / m, q.w / m); }
	public static float Angle(Quaternion a, Quaternion b) {
		Quaternion r = Inverse(a) * b;
		return 2 * MathF.Atan2(new Vector3(r.x, r.y, r.z).magnitude, MathF.Abs(r.w)) * Mathf.Rad2Deg;
	}
	public static Quaternion FromToRotation(Vector3 a, Vector3 b) {
		Vector3 c = Vector3.Cross(a, b);
		// For opposite vectors the cross product and w are both zero, so Norm divides by zero and
		// the result is NaN here. Unity returns a half turn about a perpendicular axis instead.
		return Norm(new(c.x, c.y, c.z, a.magnitude * b.magnitude + Vector3.Dot(a, b)));
	}
	public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
		t = Mathf.Clamp01(t);
		float d = Dot(a, b), u = 1 - t, v = t;
		if (d < 0) { d = -d; b = new(-b.x, -b.y, -b.z, -b.w); }
		if (d < 0.9995f) { float th = MathF.Acos(d), s = MathF.Sin(th); u = MathF.Sin(u * th) / s; v = MathF.Sin(t * th) / s; }
		return Norm(new(a.x * u + b.x * v, a.y * u + b.y * v, a.z * u + b.z * v, a.w * u + b.w * v));
	}
	// From q = AngleAxis(y, up) * AngleAxis(x, right) * AngleAxis(z, forward): w+x, y-z give (y-z)/2; w-x, y+z give (y+z)/2.
	// At x = +-90 (gimbal lock) z is 0 and y takes the whole turn.
	public Vector3 eulerAngles { get {
		double a = w + (double)x, b = y - (double)z, c = w - (double)x, e = y + (double)z, p = Math.Sqrt(a * a + b * b), m = Math.Sqrt(c * c + e * e);
		double s = Math.Atan2(e, c), d = Math.Atan2(b, a);
		if (m < 1e-6) s = d; else if (p < 1e-6) d = s;
		return new(Deg(2 * Math.Atan2(p - m, p + m)), Deg(s + d), Deg(s - d));
	} }
	static float Deg(double a) { a = a * 180 / Math.PI % 360; if (a <= 0) a += 360; return a > 359.9995 ? 0 : (float)a; }
}

public struct Color {
	public float r, g, b, a;
	public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public static Color white => new(1, 1, 1);
	public static Color operator +(Color p, Color q) => new(p.r + q.r, p.g + q.g, p.b + q.b, p.a + q.a);
	public static Color operator -(Color p, Color q) => new(p.r - q.r, p.g - q.g, p.b - q.b, p.a - q.a);
}

public struct Rect {
	public float x, y, width, height;
	public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
}

public struct Ray {
	public Vector3 origin, direction;
	public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
}

public struct RaycastHit {
	public Collider collider;
	public float distance;
}

public static class Mathf {
	public const float PI = MathF.PI;
	internal const float Deg2Rad = PI / 180, Rad2Deg = 180 / PI;
	public static float Sin(float f) => MathF.Sin(f);
	public static float Cos(float f) => MathF.Cos(f);
	public static float Pow(float f, float p) => MathF.Pow(f, p);
	public static float Floor(float f) => MathF.Floor(f);
	public static float Min(float a, float b) => a < b ? a : b;
	public static float Abs(float f) => Math.Abs(f);
	public static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;
	public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
}

public static class Random {
	static readonly System.Random r = new();
	public static int Range(int min, int max) => r.Next(min, max);
	/// <summary>
	/// NextDouble is below 1, so max is never returned here, while Unity's float Range includes
	/// max.
	/// </summary>
	public static float Range(float min, float max) => min + (float)r.NextDouble() * (max - min);
}
