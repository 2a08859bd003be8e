using System;
using Tao.OpenGl;

namespace Talnetec.Math3d
{
	/// <summary>
	/// In math, a matrix (plural matrices) is a rectangular table of elements (or entries), which may be numbers or, more generally, any abstract quantities that can be added and multiplied. 
	/// Matrices are used to describe linear equations, to keep track of the coefficients of linear transformations and to record data that depend on multiple parameters. 
	/// Matrices can be added, multiplied, and decomposed in various ways, which also makes them a key concept in the field of linear algebra.
	/// </summary>
	[Serializable]
	public class Matrix
	{
		double[] data;

		/// <summary>
		/// The matrix starts as the identity.
		/// </summary>
		public Matrix()
		{
			data = new double[16];
			for (int i = 0; i < 4; i++)
			{
				data[i * 4 + i] = 1.0;
			}
		}

		public void zero()
		{
			for (int i = 0; i < 16; i++)
			{
				data[i] = 0;
			}
		}

		//this is all an x dominant view
		public double this[int x]
		{
			get { return data[x]; }
			set { data[x] = value; }
		}

		/// <summary>
		/// Storage follows OpenGL's column-major order: x is the row and y the column, giving index
		/// x+4y. Entries [0..2,3] land in indices 12 to 14, the translation slots.
		/// </summary>
		public double this[int x, int y]
		{
			get { return data[x + y * 4]; }
			set { data[x + y * 4] = value; }
		}

		public void LoadProjectionView()
		{
			// glGetDoublev fills all 16 entries in column-major order.
			Gl.glGetDoublev(Gl.GL_PROJECTION_MATRIX, data);
		}

		public void LoadModelview()
		{
			Gl.glGetDoublev(Gl.GL_MODELVIEW_MATRIX, data);
		}

		public void glMul()
		{
			Gl.glMultMatrixd(data);
		}

		public void glLoad()
		{
			Gl.glLoadMatrixd(data);
		}

		public void Projection(double near, double far, double fov_x, double fov_y)
		{
			// Angles are in radians. A fov of pi/2 gives g=1.
			double g_x = 1 / Math.Tan(fov_x * 0.5);
			double g_y = 1 / Math.Tan(fov_y * 0.5);
			// For example, near=1 and far=100 give l=100/99, about 1.0101.
			double l = far / (far - near);
			zero();
			this[0, 0] = g_x;
			this[1, 1] = g_y; 
			this[2, 2] = l;
			this[2, 3] = -l * near;
			this[3, 2] = 1;
		}

		public override string ToString()
		{
			String ret = "";
			for (int i = 0; i < 16; i++)
			{
				if (i % 4 == 0)
				{
					ret += "[";
				}
				ret += data[i];
				if (i % 4 == 3)
				{
					ret += "]\n";
				}
				else
				{
					ret += ",";
				}

			}
			return ret;
		}

		public void LookAt(double eyex, double eyey, double eyez,
			double atx, double aty, double atz,
			double upx, double upy, double upz)
		{
			//the following code mimics gluLookat function, this is for matrices in column major
			//http://msdn.microsoft.com/library/default.asp?url=/library/en-us/opengl/glfunc03_9wn2.asp

			//[ 1, 1 ] = rx [ 2, 1 ] = ry [ 3, 1 ] = rz

			//[ 1, 2 ] = ux [ 2, 2 ] = uy [ 3, 2 ] = uz

			//[ 1, 3 ] = -fx[ 2, 3 ] = -fy[ 3, 3 ] = -fz

			//[ 1, 4 ] = 0  [ 2, 4 ] = 0  [ 3, 4 ] = 0
			Vertex up = new Vertex(upx, upy, upz);
			Vertex f = new Vertex(atx - eyex, aty - eyey, atz - eyez);

			// f is normalized first, then side = f x up is normalized, and up is rebuilt from side
			// and f so the three axes are orthonormal. An up parallel to f makes side zero.
			f.Normalize();
			Vertex sv = Vertex.Cross(f, up);
			sv.Normalize();
			up = Vertex.Cross(sv, f);
			// Forward is negated because the view looks down -f.
			f *= -1;

			this[0, 0] = sv.X;
			this[0, 1] = sv.Y;
			this[0, 2] = sv.Z;
			this[3, 0] = 0;

			this[1, 0] = up.X;
			this[1, 1] = up.Y;
			this[1, 2] = up.Z;
			this[3, 1] = 0;

			this[2, 0] = f.X;
			this[2, 1] = f.Y;
			this[2, 2] = f.Z;
			this[3, 2] = 0;

			// The axes are the rows, so the eye goes into the translation slots rotated by them
			// and negated: the eye itself lands at the origin.
			this[0, 3] = -(sv.X * eyex + sv.Y * eyey + sv.Z * eyez);
			this[1, 3] = -(up.X * eyex + up.Y * eyey + up.Z * eyez);
			this[2, 3] = -(f.X * eyex + f.Y * eyey + f.Z * eyez);
			this[3, 3] = 1;

		}
	}
}
