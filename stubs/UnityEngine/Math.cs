// Stand-in for Unity's math value types (Vector2/3, Quaternion, Color, Rect, Bounds, Mathf, Random) and small enums.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		/// <summary>
		/// Components print with default float formatting, as "(0, 1, 2)", while Unity's
		/// Vector3.ToString prints fixed decimals.
		/// </summary>
		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion Euler(Vector3 e)
		{
			double r = Math.PI / 360;
			double cx = Math.Cos(e.x * r), sx = Math.Sin(e.x * r), cy = Math.Cos(e.y * r), sy = Math.Sin(e.y * r), cz = Math.Cos(e.z * r), sz = Math.Sin(e.z * r);
			// Unity's order: z, then x, then y
			return new Quaternion((float)(sx * cy * cz + cx * sy * sz), (float)(cx * sy * cz - sx * cy * sz), (float)(cx * cy * sz - sx * sy * cz), (float)(cx * cy * cz + sx * sy * sz));
		}

		public Vector3 eulerAngles
		{
			get
			{
				double d = 180 / Math.PI, sinx = 2 * (w * x - y * z);
				double ex = Math.Abs(sinx) >= 1 ? Math.Sign(sinx) * 90 : Math.Asin(sinx) * d;
				double ey = Math.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y)) * d;
				double ez = Math.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z)) * d;
				return new Vector3((float)((ex + 360) % 360), (float)((ey + 360) % 360), (float)((ez + 360) % 360));
			}
		}

	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b) : this(r, g, b, 1) { }
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color red { get { return new Color(1, 0, 0); } }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) { return new Rect(xmin, ymin, xmax - xmin, ymax - ymin); }
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size { get; set; }
		public Bounds(Vector3 center, Vector3 size) : this() { this.center = center; this.size = size; }
	}

	public struct Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public static int Min(int a, int b) { return Math.Min(a, b); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Clamp01(float f) { return f < 0 ? 0 : f > 1 ? 1 : f; }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
	}

	public sealed class Random
	{
		static System.Random rng = new System.Random();
		/// <summary>
		/// Seeds System.Random, so a given seed yields other numbers than the same seed does in
		/// Unity.
		/// </summary>
		public static void InitState(int seed) { rng = new System.Random(seed); }
		/// <summary>
		/// NextDouble stays below 1, so max itself is never returned, unlike Unity's float Range,
		/// which includes max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
	}

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
	public enum KeyCode { None, Escape = 27 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum TransparencySortMode { Default, Perspective, Orthographic }

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
