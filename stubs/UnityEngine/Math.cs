// Stand-in for Unity's math types (Vector3, Quaternion, Color, Mathf, Random); System.Numerics does the rotation work.
using System;
using Numeric = System.Numerics;

namespace UnityEngine
{
	public struct Vector3
	{
		public	float	x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x	=	x;
			this.y	=	y;
			this.z	=	z;
		}

		public	static	Vector3	zero	=>	new Vector3(0, 0, 0);
		public	static	Vector3	one	=>	new Vector3(1, 1, 1);
		public	static	Vector3	up	=>	new Vector3(0, 1, 0);
		public	static	Vector3	forward	=>	new Vector3(0, 0, 1);
		public	float	magnitude	=>	Numeric.Vector3.Distance(this, default);

		public static implicit operator Numeric.Vector3(Vector3 v)	=>	new Numeric.Vector3(v.x, v.y, v.z);
		public static implicit operator Vector3(Numeric.Vector3 v)	=>	new Vector3(v.X, v.Y, v.Z);
		public static Vector3 operator +(Vector3 a, Vector3 b)	=>	Numeric.Vector3.Add(a, b);
		public static Vector3 operator -(Vector3 a, Vector3 b)	=>	Numeric.Vector3.Subtract(a, b);
		public static Vector3 operator *(Vector3 a, float d)	=>	Numeric.Vector3.Multiply(a, d);

		public static float Distance(Vector3 a, Vector3 b)	=>	Numeric.Vector3.Distance(a, b);
		public static float Dot(Vector3 a, Vector3 b)	=>	Numeric.Vector3.Dot(a, b);
		public static Vector3 Cross(Vector3 a, Vector3 b)	=>	Numeric.Vector3.Cross(a, b);

		// Unsigned degrees, 0..180.
		public static float Angle(Vector3 from, Vector3 to)	=>	MathF.Acos(Math.Clamp(Dot(from, to) / (from.magnitude * to.magnitude), -1, 1)) * 180 / MathF.PI;

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			var	distance	=	Distance(current, target);
			// When current equals target and maxDistanceDelta is negative, this divides by zero
			// and gives NaN; Unity returns the target whenever the two points coincide.
			return	distance <= maxDistanceDelta ? target : current + (target - current) * (maxDistanceDelta / distance);
		}

		public override string ToString()	=>	$"({x:F1}, {y:F1}, {z:F1})";
	}

	public struct Quaternion
	{
		Numeric.Quaternion	value;

		Quaternion(Numeric.Quaternion value)
		{
			this.value	=	value;
		}

		public	static	Quaternion	identity	=>	new Quaternion(Numeric.Quaternion.Identity);

		public static Quaternion AngleAxis(float angle, Vector3 axis)	=>	new Quaternion(Numeric.Quaternion.CreateFromAxisAngle(Numeric.Vector3.Normalize(axis), angle * MathF.PI / 180));

		// Turns about the up axis only: the scripts hand it level directions.
		public static Quaternion LookRotation(Vector3 forward)	=>	AngleAxis(MathF.Atan2(forward.x, forward.z) * 180 / MathF.PI, Vector3.up);

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)	=>	new Quaternion(Numeric.Quaternion.Slerp(a.value, b.value, Math.Clamp(t, 0, 1)));
		public static Quaternion operator *(Quaternion a, Quaternion b)	=>	new Quaternion(a.value * b.value);
		public static Vector3 operator *(Quaternion rotation, Vector3 point)	=>	Numeric.Vector3.Transform(point, rotation.value);
	}

	/// <summary>
	/// As a record struct, this Color's == compares the four floats exactly, whereas Unity's Color
	/// == tolerates a tiny difference; Equals is exact in both.
	/// </summary>
	public record struct Color(float r, float g, float b, float a)
	{
		public	static	Color	red	=>	new Color(1, 0, 0, 1);
	}

	public static class Mathf
	{
		public static int RoundToInt(float f)	=>	(int)MathF.Round(f);
		public static float Clamp(float value, float min, float max)	=>	Math.Clamp(value, min, max);

		// 1 for f >= 0, else -1.
		public static float Sign(float f)	=>	f >= 0 ? 1 : -1;
	}

	public static class Random
	{
		static	readonly	System.Random	generator	=	new System.Random();

		// Both ends included.
		public static float Range(float min, float max)	=>	min + (max - min) * generator.Next(0x1000001) / 0x1000000;

		// The max is excluded.
		public static int Range(int min, int max)	=>	generator.Next(min, max);
	}
}
