/*
 * A mutable 3d point or direction held in three public doubles, with arithmetic operators that
 * each build a new Vertex, a cross product, an in-place Normalize and a call that hands the point
 * to OpenGL.
 */
using System;
using Tao.OpenGl;

namespace Talnetec.Math3d
{
	/// <summary>
	/// A point or direction in 3d space.
	/// </summary>
	[Serializable]
	public class Vertex
	{
		public double X;
		public double Y;
		public double Z;

		public Vertex()
		{
		}

		public Vertex(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		/// <summary>
		/// The operators never change their operands; a null operand throws NullReferenceException
		/// when its fields are read.
		/// </summary>
		public static Vertex operator +(Vertex a, Vertex b)
		{
			return new Vertex(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}

		public static Vertex operator -(Vertex a, Vertex b)
		{
			return new Vertex(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}

		public static Vertex operator -(Vertex v)
		{
			return new Vertex(-v.X, -v.Y, -v.Z);
		}

		public static Vertex operator *(Vertex v, double scale)
		{
			return new Vertex(v.X * scale, v.Y * scale, v.Z * scale);
		}

		public static Vertex operator *(double scale, Vertex v)
		{
			return v * scale;
		}

		public static Vertex operator /(Vertex v, double scale)
		{
			return new Vertex(v.X / scale, v.Y / scale, v.Z / scale);
		}

		/// <summary>
		/// Right-handed cross product: Cross((1,0,0), (0,1,0)) gives (0·0−0·1, 0·0−1·0, 1·1−0·0) =
		/// (0,0,1).
		/// </summary>
		public static Vertex Cross(Vertex a, Vertex b)
		{
			return new Vertex(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}

		/// <summary>
		/// Scales this vertex to length 1 and returns it.
		/// </summary>
		public Vertex Normalize()
		{
			// Normalize changes this instance and returns it; a zero vector gives length 0, so
			// each component becomes 0/0, NaN.
			double length = Math.Sqrt(X * X + Y * Y + Z * Z);
			X /= length;
			Y /= length;
			Z /= length;
			return this;
		}

		public void glLoad()
		{
			// Only meaningful between glBegin and glEnd, as in Mesh.MakeDisplayList.
			Gl.glVertex3d(X, Y, Z);
		}

		public override string ToString()
		{
			// The numbers use the current culture, so 0.5 prints as 0,5 under de-DE; the tests
			// compare whole values only.
			return "x:" + X + " y:" + Y + " z:" + Z;
		}
	}
}
