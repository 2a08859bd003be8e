/*
 * Draws a 24 by 16 grid of textured, alpha-blended quads whose texture coordinates and per-vertex
 * alpha come from three expression parsers. Each Draw call puts the timer value in parser variable
 * 0, then for each grid point sets variable 1 to the column fraction and variable 2 to the row
 * fraction, and evaluates u, v and alpha into flat arrays. It then renders quad strips in an
 * orthographic view where one unit is one grid cell.
 */
using System;
using Talnetec.Effects;
using Tao.OpenGl;

namespace Talnetec.Effects
{
	public class Grid : Effect
	{
		public string Name = "Grid";

		public Parameter u = new Parameter("texture u coordinate", typeof(Parser));
		public Parameter v = new Parameter("texture v coordinate", typeof(Parser));
		public Parameter alpha = new Parameter("alpha", typeof(Parser));
		
		public Parameter texture = new Parameter("texture object", typeof(Texture));
		public Parameter timer = new Parameter("tijd dingetje", typeof(double), 0.0);

		float[] coord_u = null;
		float[] coord_v = null;
		float[] coord_alpha = null;
		int width = 0;
		int height;
		double counter;

		public Grid()
		{
			System.Console.WriteLine("init of grid called");
			width = 24;
			height = 16;
			
			// Flat row-major storage indexed i*width+j, sized once, so width and height must stay
			// fixed after construction.
			coord_u = new float[width*height];
			coord_v = new float[width*height];
			coord_alpha = new float[width*height];
		}

		public void Initialize()
		{
			System.Console.WriteLine("initialize called");
		}

		~Grid()
		{
			System.Console.WriteLine("deinit called");
		}

		public void Deinitialize()
		{
			System.Console.WriteLine("deinitialize called");
		}

		public override object Draw()
		{
			int i,j;
	
			Texture text = (Texture)texture.Value;
			
			counter =(double)timer.Value;
		
			((Parser)u.Value).SetVar(0, counter);
			((Parser)v.Value).SetVar(0, counter);
			((Parser)alpha.Value).SetVar(0, counter);
			counter += 0.1f;
			
			Gl.glEnable(Gl.GL_BLEND);
		
			Gl.glBlendFunc(Gl.GL_SRC_ALPHA, 
					Gl.GL_ONE_MINUS_SRC_ALPHA);
			
			Gl.glDisable(Gl.GL_DEPTH_TEST);

			Gl.glMatrixMode(Gl.GL_MODELVIEW);
			// The push keeps the caller's modelview matrix, which the pop before returning
			// restores.
			Gl.glPushMatrix();
			Gl.glLoadIdentity();
			
			// Top edge at y=0, so with 24 columns x runs 0 to 23 across the view.
			Gl.glOrtho(0, width-1,
				   height-1, 0,
				   -10, 10);

			text.Bind();

			Gl.glEnable(Gl.GL_TEXTURE_2D);

			for(i=0; i<height; i++) 
			{
				((Parser)u.Value).SetVar(2, (double)i/(double)height);
				((Parser)v.Value).SetVar(2, (double)i/(double)height);
				((Parser)alpha.Value).SetVar(2, (double)i/(double)height);
				
				for(j=0; j<width; j++)
				{
					((Parser)u.Value).SetVar(1, (double)j/(double)width);
					((Parser)v.Value).SetVar(1, (double)j/(double)width);
					((Parser)alpha.Value).SetVar(1, (double)j/(double)width);
					coord_u[i*width +j] = (float)((Parser)u.Value).Calculate();
					coord_v[i*width +j] = (float)((Parser)v.Value).Calculate();
					coord_alpha[i*width +j] = (float)((Parser)alpha.Value).Calculate();
				}
			}

			// Each strip joins row i to row i+1, so 16 rows give 15 strips.
			for(i=0; i<height-1; i++)
			{
				Gl.glBegin(Gl.GL_QUAD_STRIP);
				for(j=0; j<width; j++)
				{
					Gl.glColor4d(1.0f, 1.0f, 1.0f, coord_alpha[(i)*width+j]);
					Gl.glTexCoord2f(coord_u[i*width+j], coord_v[i*width+j]);
					Gl.glVertex2d(j, i);

					Gl.glColor4d(1.0f, 1.0f, 1.0f, coord_alpha[(i+1)*width+j]);
					
					Gl.glTexCoord2f(coord_u[(i+1)*width+j], coord_v[(i+1)*width+j]);
					Gl.glVertex2d(j, i+1.0);
				}
				Gl.glEnd();
			}

			Gl.glPopMatrix();
			return null;
		}
	}
}
