// Stand-in for the Unity engine's math types (Vector2, Vector3, Quaternion, Mathf, Random, Time,
// Rect, AnimationCurve): plain C#, enough for the scripts in src/.
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new(0f, 0f);
		public static Vector2 one => new(1f, 1f);
		public static Vector2 down => new(0f, -1f);
		public float magnitude => MathF.Sqrt(x * x + y * y);
		public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
		public static Vector2 operator -(Vector2 a) => new(-a.x, -a.y);
		public static Vector2 operator *(Vector2 a, float f) => new(a.x * f, a.y * f);
		public static Vector2 operator *(float f, Vector2 a) => a * f;
		public static Vector2 operator /(Vector2 a, float f) => new(a.x / f, a.y / f);
		public static bool operator ==(Vector2 a, Vector2 b) => (a - b).magnitude < 1e-5f;
		public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
		public override bool Equals(object o) => o is Vector2 v && this == v;
		public override int GetHashCode() => HashCode.Combine(x, y);
		public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0f);
		public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
		public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
		public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
		public static float Angle(Vector2 a, Vector2 b) {
			float m = a.magnitude * b.magnitude;
			return m == 0f ? 0f : MathF.Acos(Math.Clamp(Dot(a, b) / m, -1f, 1f)) * 180f / MathF.PI;
		}
		public void Scale(Vector2 s) { x *= s.x; y *= s.y; }
		public override string ToString() => $"({x:F2}, {y:F2})";
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) : this(x, y, 0f) { }
		public static Vector3 zero => new(0f, 0f, 0f);
		public static Vector3 one => new(1f, 1f, 1f);
		public static Vector3 up => new(0f, 1f, 0f);
		public static Vector3 down => new(0f, -1f, 0f);
		public static Vector3 right => new(1f, 0f, 0f);
		internal static Vector3 forward => new(0f, 0f, 1f);
		public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float f) => new(a.x * f, a.y * f, a.z * f);
		public static Vector3 operator *(float f, Vector3 a) => a * f;
		public static Vector3 operator /(Vector3 a, float f) => new(a.x / f, a.y / f, a.z / f);
		public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals(object o) => o is Vector3 v && this == v;
		public override int GetHashCode() => HashCode.Combine(x, y, z);
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
		internal static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new(0f, 0f, 0f, 1f);

		static Quaternion AngleAxis(float degrees, Vector3 axis) {
			float half = degrees * MathF.PI / 360f, s = MathF.Sin(half);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(half));
		}

		/// <summary>Unity's order: z first, then x, then y.</summary>
		public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);

		public static Quaternion operator *(Quaternion a, Quaternion b) => new(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v) {
			Vector3 u = new(q.x, q.y, q.z);
			Vector3 t = 2f * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}

		public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);

		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) {
			t = Mathf.Clamp01(t);
			float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f ? -1f : 1f;
			Quaternion r = new(a.x + (sign * b.x - a.x) * t, a.y + (sign * b.y - a.y) * t, a.z + (sign * b.z - a.z) * t, a.w + (sign * b.w - a.w) * t);
			float n = MathF.Sqrt(r.x * r.x + r.y * r.y + r.z * r.z + r.w * r.w);
			return new Quaternion(r.x / n, r.y / n, r.z / n, r.w / n);
		}

		/// <summary>Degrees in 0..360, read back in the z-x-y order of Euler.</summary>
		public Vector3 eulerAngles {
			get {
				float ex = MathF.Asin(Math.Clamp(-2f * (y * z - w * x), -1f, 1f));
				float ey = MathF.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
				float ez = MathF.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
				static float Deg(float r) => ((r * 180f / MathF.PI) % 360f + 360f) % 360f;
				return new Vector3(Deg(ex), Deg(ey), Deg(ez));
			}
		}
	}

	public static class Mathf {
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
		public static float Max(float a, float b) => Math.Max(a, b);
		public static float Min(float a, float b) => Math.Min(a, b);
		public static float Abs(float f) => Math.Abs(f);
		public static float Clamp01(float f) => Math.Clamp(f, 0f, 1f);
	}

	public static class Random {
		static System.Random rand = new();
		/// <summary>
		/// Seeding feeds System.Random, so a seed yields different numbers than Unity's own
		/// generator would.
		/// </summary>
		public static void InitState(int seed) => rand = new System.Random(seed);
		/// <summary>max is exclusive.</summary>
		public static int Range(int min, int max) => rand.Next(min, max);
		/// <summary>
		/// max can't be returned here, since NextDouble stays below 1 (float rounding aside), while
		/// Unity's float Range includes max.
		/// </summary>
		public static float Range(float min, float max) => min + (float)rand.NextDouble() * (max - min);
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public float xMin => x;
		public float yMin => y;
		public Vector2 size => new(width, height);
	}

	public struct Keyframe {
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	public class AnimationCurve {
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		/// <summary>Linear between the keys, held flat before the first and after the last.</summary>
		public float Evaluate(float time) {
			// An empty curve throws here on keys[0], while Unity's Evaluate returns 0 for it.
			if (time <= keys[0].time) {
				return keys[0].value;
			}
			for (int i = 1; i < keys.Length; i++) {
				if (time <= keys[i].time) {
					Keyframe a = keys[i - 1], b = keys[i];
					// Unity interpolates with each key's tangents instead. A Keyframe made from
					// time and value alone has flat tangents there, which gives an eased curve
					// rather than this straight line.
					return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
				}
			}
			return keys[^1].value;
		}
	}

	public class SpaceAttribute : Attribute {
		public SpaceAttribute(float height) { }
	}

	public class HideInInspectorAttribute : Attribute {
	}
}
