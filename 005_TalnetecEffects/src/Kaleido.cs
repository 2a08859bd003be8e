/*
 * Draws a kaleidoscope as a fan of textured triangles around the origin, each mapping a wedge of
 * the bound texture. Draw passes the timer as variable 0 to the Rotation and alpha expressions,
 * sets a flipped orthographic view, and draws with alpha blending.
 */
using System;
using Tao.OpenGl;
using Talnetec;

namespace Talnetec.Effects
{
	public class Kaleido : Effect
	{
		public Parameter texture = new Parameter("texture object", typeof(Texture));
		public Parameter timer = new Parameter("", typeof(double), 0.0);
		public Parameter Facetten = new Parameter("# of facettten (use whole even number!!)", typeof(int));
		public Parameter Rotation = new Parameter("rotation of kal ding ", typeof(Parser), new Parser("t"));
		public Parameter alpha = new Parameter("", typeof(Parser), new Parser("1"));
		public Parameter Zoom = new Parameter("zoomie zoomie", typeof(Parser), new Parser("1"));

		public Kaleido()
		{
			Console.WriteLine("kaleido constructor called");
		}
		~Kaleido()
		{
			Console.WriteLine("deinit called");
		}

		override public Object Draw()
		{
			Texture texy = (Texture) texture.Value;

			((Parser)Rotation.Value).SetVar(0, (double) timer.Value);
			((Parser)alpha.Value).SetVar(0, (double) timer.Value);						
				
			Gl.glDisable(Gl.GL_DEPTH_TEST);
			Gl.glPushMatrix();
			Gl.glLoadIdentity();
			Gl.glOrtho(1, -1, 1, -1, 100, -100);

			texy.Bind();

			Gl.glEnable(Gl.GL_TEXTURE_2D);
			Gl.glEnable(Gl.GL_BLEND);
			Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);

			double skew = ((Parser)Rotation.Value).Calculate();

			Gl.glBegin(Gl.GL_TRIANGLES);

			if (alpha.Value != null)
			{
				double al = ((Parser)alpha.Value).Calculate();
				Gl.glColor4d(1.0, 1.0, 1.0, al);
			} else {
				Gl.glColor4d(1.0, 1.0, 1.0, 0.9);
			}
			// With Facetten 6, step is π/3 and the loop emits six triangles of radius 1.5.
			double step = (2.0*Math.PI) / (int) Facetten.Value;
			double t= 1.0;
			
			for (double i = 0; i < (2.0*Math.PI); i += step)
			{				
				// The texture wedge is centred on the point at angle skew, so Rotation turns the
				// sampled area.
				double center0 = Math.Cos(skew);
				double center1 = Math.Sin(skew);

				Gl.glTexCoord2d(center0, center1);
				Gl.glVertex2d(0, 0);
				Gl.glTexCoord2d(Math.Cos(-(step) * t + skew) + center0 , Math.Sin(-(step)* t + skew) +  center1);
				Gl.glVertex2d(Math.Cos(i) * 1.5, Math.Sin(i) * 1.5);
				Gl.glTexCoord2d(Math.Cos((step) * t + skew) + center0, Math.Sin((step) * t + skew) + center1);
				Gl.glVertex2d(Math.Cos(i + (step)) * 1.5, Math.Sin(i + (step)) * 1.5);

				// Flipping t between 1 and -1 swaps the two outer texture coordinates, so
				// neighbouring triangles show mirrored copies.
				t = (t == 1.0) ? -1 : 1;
			}
			Gl.glEnd();
			Gl.glPopMatrix();
			Gl.glDisable(Gl.GL_TEXTURE_2D);

			return 0;
		}
	}
}
