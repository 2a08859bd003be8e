/*
 * Stores keyframe lists for positions, look-at points, roll values and rotations, and evaluates
 * smooth paths through them with Catmull-Rom splines. The double overloads map a parameter from 0
 * to 1 onto the keyframes by scaling with Count - 1, using the integer part as the segment and the
 * rest as the fraction; the int overloads take both directly. Neighbour indices outside a list
 * clamp to its ends, so the first and last segments reuse the endpoint keyframes. Draw renders the
 * position path as a red line strip and then as white points.
 */
using System;
using System.Collections.Generic;
using Tao.OpenGl;

namespace Talnetec.Math3d
{
	[Serializable]
	public class KeyFramer
	{
		private List<Vertex> position;
		private List<Vertex> lookAt;
		private List<double> roll;
		private List<Rotation> rotation = new List<Rotation>();

		public string Method;

		public KeyFramer()
		{
			position = new List<Vertex>();
			lookAt = new List<Vertex>();
			roll = new List<double>();
		}

		public void AddRoll(double v)
		{
			roll.Add(v);
		}

		public void AddPosition(Vertex y)
		{
			position.Add(y);
		}

		public void AddLookat(Vertex y)
		{
			lookAt.Add(y);
		}

		public void AddRotation(Rotation y)
		{
			rotation.Add(y);
		}

		/// <summary>
		/// Clamps the index: negative gives the first keyframe, Count - 1 or more the last. A
		/// single keyframe is returned for any index, and an empty list throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private Vertex getKeyFrame(int pos, List<Vertex> keyFrames)
		{
			if (keyFrames.Count > 1)
			{
				if (pos < 0)
				{
					pos = 0;
				}
				else if (pos >= keyFrames.Count - 1)
				{
					return keyFrames[keyFrames.Count - 1];
				}
				return keyFrames[pos];
			}
			else
			{
				return keyFrames[0];
			}
		}

		/// <summary>
		/// Same clamping as the Vertex version, except that an empty list yields 0, so Roll works
		/// with no roll keyframes.
		/// </summary>
		private double getKeyFrame(int pos, List<double> keyFrames)
		{
			if (keyFrames.Count > 1)
			{
				if (pos < 0)
				{
					pos = 0;
				}
				else if (pos >= keyFrames.Count - 1)
				{
					return keyFrames[keyFrames.Count - 1];
				}
				return keyFrames[pos];
			}
			else if (keyFrames.Count == 0)
			{
				return 0;
			}
			else
			{
				return keyFrames[0];
			}
		}

		/// <summary>
		/// Same clamping again; with no rotations it returns a Rotation whose components are all 0.
		/// </summary>
		private Rotation getRotationKeyFrame(int pos)
		{
			if (rotation.Count > 1)
			{
				if (pos < 0)
				{
					pos = 0;
				}
				else if (pos > rotation.Count - 1)
				{
					pos = rotation.Count - 1;
				}
				return rotation[pos];
			}
			else if (rotation.Count == 0)
			{
				return new Rotation();

			}
			else
			{
				return rotation[0];
			}
		}

		/// <summary>
		/// Uniform cubic B-spline segment that does not pass through p2 or p3: at t = 0 it gives
		/// (p1 + 4p2 + p3)/6.
		/// </summary>
		private Vertex BSpline(Vertex p1, Vertex p2, Vertex p3, Vertex p4, double t)
		{
			return (p1 + 4 * p2 + p3) / 6 + t * ((-3 * p1 + 3 * p3) / 6 + t * ((3 * p1 - 6 * p2 + 3 * p3) / 6 + t * ((-p1 + 3 * p2 - 3 * p3 + p4) / 6)));
		}

		/// <summary>
		/// Straight blend from p2 at t = 0 to p3 at t = 1; p1 and p4 are not read.
		/// </summary>
		private Vertex Linear(Vertex p1, Vertex p2, Vertex p3, Vertex p4, double t)
		{
			return p3 * t + p2 * (1 - t);
		}

		/// <summary>
		/// Catmull-Rom segment from p2 to p3, using p1 and p4 for the tangents: at t = 0 the terms
		/// sum to 2p2 and halve to p2, and at t = 1 they reduce to p3, so the curve passes through
		/// every keyframe.
		/// </summary>
		private Vertex CatmullRomSpline(Vertex p1, Vertex p2, Vertex p3, Vertex p4, double t)
		{
			return 0.5 * (2 * p2 + (-p1 + p3) * t + (2 * p1 - 5 * p2 + 4 * p3 - p4) * t * t + (-p1 + 3 * p2 - 3 * p3 + p4) * t * t * t);
		}

		/// <summary>
		/// The same polynomial on Rotation, built from its component-wise +, - and scalar *
		/// operators, so each of the five components is interpolated on its own.
		/// </summary>
		private Rotation CatmullRomSpline(Rotation p1, Rotation p2, Rotation p3, Rotation p4, double t)
		{
			return 0.5 * (2 * p2 + (-p1 + p3) * t + (2 * p1 - 5 * p2 + 4 * p3 - p4) * t * t + (-p1 + 3 * p2 - 3 * p3 + p4) * t * t * t);
		}

		private double CatmullRomSpline(double p1, double p2, double p3, double p4, double t)
		{
			return 0.5 * (2 * p2 + (-p1 + p3) * t + (2 * p1 - 5 * p2 + 4 * p3 - p4) * t * t + (-p1 + 3 * p2 - 3 * p3 + p4) * t * t * t);
		}

		public Vertex Position(double k)
		{
			// With 5 positions, k = 0.6 becomes 2.4: segment 2 at fraction 0.4 blends keyframes 1
			// to 4. k = 1 gives segment 4 at 0, which clamps to the last keyframe.
			k *= position.Count - 1;
			int keyframe = (int)k;
			double inbetween = k - keyframe;
			return CatmullRomSpline(
				getKeyFrame(keyframe - 1, position),
				getKeyFrame(keyframe, position),
				getKeyFrame(keyframe + 1, position),
				getKeyFrame(keyframe + 2, position),
				inbetween);
		}

		public Vertex Lookat(double k)
		{
			k *= position.Count - 1;
			int keyframe = (int)k;
			double inbetween = k - keyframe;
			return CatmullRomSpline(
				getKeyFrame(keyframe - 1, lookAt),
				getKeyFrame(keyframe, lookAt),
				getKeyFrame(keyframe + 1, lookAt),
				getKeyFrame(keyframe + 2, lookAt),
				inbetween);
		}

		public Rotation Rotation(double keyFrame)
		{
			// Scaled by the rotation count, then passed to the int overload as a segment and a
			// fraction.
			keyFrame *= rotation.Count - 1;
			return Rotation((int)keyFrame, keyFrame - ((int)keyFrame));
		}

		public Vertex Lookat(int keyframe, double inbetween)
		{
			return CatmullRomSpline(
				getKeyFrame(keyframe - 1, lookAt),
				getKeyFrame(keyframe, lookAt),
				getKeyFrame(keyframe + 1, lookAt),
				getKeyFrame(keyframe + 2, lookAt),
				inbetween);
		}

		public Vertex Position(int keyframe, double inbetween)
		{
			return CatmullRomSpline(
				getKeyFrame(keyframe - 1, position),
				getKeyFrame(keyframe, position),
				getKeyFrame(keyframe + 1, position),
				getKeyFrame(keyframe + 2, position),
				inbetween);
		}

		public double Roll(double k)
		{
			// Scaled like the position path, so with 5 rolls k=0.6 gives segment 2 at 0.4.
			k *= roll.Count - 1;
			int keyframe = (int)k;
			double inbetween = k - keyframe;
			return CatmullRomSpline(
				getKeyFrame(keyframe - 1, roll),
				getKeyFrame(keyframe, roll),
				getKeyFrame(keyframe + 1, roll),
				getKeyFrame(keyframe + 2, roll),
				inbetween);
		}

		public double Roll(int keyframe, double inbetween)
		{
			return CatmullRomSpline(
				getKeyFrame(keyframe - 1, roll),
				getKeyFrame(keyframe, roll),
				getKeyFrame(keyframe + 1, roll),
				getKeyFrame(keyframe + 2, roll),
				inbetween);
		}

		public Rotation Rotation(int keyframe, double inbetween)
		{
			return CatmullRomSpline(
				getRotationKeyFrame(keyframe - 1),
				getRotationKeyFrame(keyframe),
				getRotationKeyFrame(keyframe + 1),
				getRotationKeyFrame(keyframe + 2),
				inbetween);
		}

		public void Draw()
		{
			Gl.glDisable(Gl.GL_TEXTURE_2D);
			Gl.glDisable(Gl.GL_BLEND);
			Gl.glDisable(Gl.GL_DEPTH_TEST);
			Gl.glLineWidth(4);
			Gl.glBegin(Gl.GL_LINE_STRIP);
			Gl.glColor3f(1, 0, 0);
			// Samples each segment between consecutive positions at fractions 0, 0.1 and upward
			// while below 0.9, and hands each point to GL through glLoad.
			for (int i = 0; i < position.Count - 1; i++)
			{
				for (double o = 0; o < 0.9; o += 0.1)
				{
					Vertex v = Position(i, o);
					v.glLoad();
				}
			}
			Gl.glEnd();

			Gl.glPointSize(10);

			Gl.glColor3f(1, 1, 1);

			Gl.glLineWidth(4);
			// Draws the same samples again as 10-pixel white points over the red line.
			Gl.glBegin(Gl.GL_POINTS);
			for (int i = 0; i < position.Count - 1; i++)
			{
				for (double o = 0; o < 0.9; o += 0.1)
				{
					Vertex v = Position(i, o);
					v.glLoad();
				}
			}
			Gl.glEnd();

			Gl.glEnable(Gl.GL_DEPTH_TEST);
			Gl.glEnable(Gl.GL_BLEND);
			Gl.glEnable(Gl.GL_TEXTURE_2D);
		}
	}

	[Serializable]
	public class Rotation
	{
		public double upVector;
		public double x, y, z;
		public double roll;

		public Rotation()
		{
		}

		public Rotation(double roll, double upVector, double x, double y, double z)
		{
			this.upVector = upVector;
			this.x = x;
			this.y = y;
			this.z = z;
			this.roll = roll;
		}

		/// <summary>
		/// Applies angles in degrees about X, then Y, then Z, then roll as a second turn about Z;
		/// because OpenGL post-multiplies, the roll and Z turns act on vertices first.
		/// </summary>
		public void glLoad()
		{
			Gl.glRotated(x, 1, 0, 0);
			Gl.glRotated(y, 0, 1, 0);
			Gl.glRotated(z, 0, 0, 1);
			Gl.glRotated(roll, 0, 0, 1);
		}

		public static Rotation operator -(Rotation v)
		{
			return new Rotation(-v.roll, -v.upVector, -v.x, -v.y, -v.z);
		}

		public static Rotation operator *(Rotation v, double scale)
		{
			return new Rotation(v.roll * scale, v.upVector * scale, v.x * scale, v.y * scale, v.z * scale);
		}

		public static Rotation operator *(double scale, Rotation v)
		{
			return new Rotation(v.roll * scale, v.upVector * scale, v.x * scale, v.y * scale, v.z * scale);
		}

		public static Rotation operator -(Rotation v1, Rotation v2)
		{
			return new Rotation(v1.roll - v2.roll, v1.upVector - v2.upVector, v1.x - v2.x, v1.y - v2.y, v1.z - v2.z);
		}

		public static Rotation operator +(Rotation v1, Rotation v2)
		{
			return new Rotation(v1.roll + v2.roll, v1.upVector + v2.upVector, v1.x + v2.x, v1.y + v2.y, v1.z + v2.z);
		}

		public override string ToString()
		{
			return "x:" + x + "y:" + y + "z:" + z + "\n";
		}
	}
}
