/*
 * Draws one textured, alpha-blended quad whose placement, size, texture window and opacity come
 * from expression parameters. Each Draw feeds the timer value into every expression as variable 0,
 * then evaluates them, so the layer can change over time. Depth testing and blending are still
 * changed after Draw returns.
 */
using System;
using Tao.OpenGl;

namespace Talnetec.Effects {
	public class Layer : Effect {

		/// <summary>
		/// The expression defaults give a quad spanning -1..1 at the origin, showing the whole
		/// texture once at 0.9 alpha.
		/// </summary>
		public Parameter width =
			new Parameter ("", typeof (Parser), new Parser ("1"));
		public Parameter height =
			new Parameter ("", typeof (Parser), new Parser ("1"));
		public Parameter x =
			new Parameter ("", typeof (Parser), new Parser ("0"));
		public Parameter y =
			new Parameter ("", typeof (Parser), new Parser ("0"));
		public Parameter u =
			new Parameter ("", typeof (Parser), new Parser ("0"));
		public Parameter v =
			new Parameter ("", typeof (Parser), new Parser ("0"));
		public Parameter uScale =
			new Parameter ("", typeof (Parser), new Parser ("1"));
		public Parameter vScale =
			new Parameter ("", typeof (Parser), new Parser ("1"));
		public Parameter alpha =
			new Parameter ("", typeof (Parser), new Parser ("0.9"));

		public Parameter texture =
			new Parameter ("texture object", typeof (Texture));
		/// <summary>
		/// Passed to every expression before it is evaluated.
		/// </summary>
		public Parameter timer =
			new Parameter ("", typeof (double), (double) 0);

		public Layer () {
			Console.WriteLine ("Layer constructor called");
		}

		~Layer () {
			Console.WriteLine ("deinit called");
		}
		
		public override Object Draw () {
			Texture tex = (Texture) texture.Value;

			((Parser) width.Value).SetVar (0, (double) timer.Value);
			((Parser) height.Value).SetVar (0, (double) timer.Value);
			((Parser) x.Value).SetVar (0, (double) timer.Value);
			((Parser) y.Value).SetVar (0, (double) timer.Value);
		   	((Parser) u.Value).SetVar (0, (double) timer.Value);
		   	((Parser) v.Value).SetVar (0, (double) timer.Value);
		   	((Parser) uScale.Value).SetVar (0, (double) timer.Value);
		   	((Parser) vScale.Value).SetVar (0, (double) timer.Value);
		   	((Parser) alpha.Value).SetVar (0, (double) timer.Value);
			
			// draw
			Gl.glDisable (Gl.GL_DEPTH_TEST);
			Gl.glPushMatrix ();
			// The identity load ignores any transform the caller set up. Push and pop keep that
			// transform intact for later drawing.
			Gl.glLoadIdentity ();
			Gl.glTranslated (((Parser) x.Value).Calculate (),
							 ((Parser) y.Value).Calculate (), 0);
			// Scaling happens after the translate, so the quad stays centred on (x, y). For
			// example, width 0.5 and x 0.2 give horizontal corners at 0.2 ± 0.5.
			Gl.glScaled (((Parser) width.Value).Calculate (),
						 ((Parser) height.Value).Calculate (), 1);
			
			tex.Bind ();
			Gl.glEnable (Gl.GL_BLEND);
			Gl.glBlendFunc (Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);

			// The alpha parameter can be replaced with null, and then 0.9 is used.
			if (alpha.Value != null) {
				double alpha2 = ((Parser) alpha.Value).Calculate ();
				Gl.glColor4d (1,1,1, alpha2);
			} else {
			  Gl.glColor4d (1,1,1,0.9);
			}
			double _u = ((Parser) u.Value).Calculate ();
			double _v = ((Parser) v.Value).Calculate ();
			double _us = ((Parser) uScale.Value).Calculate ();
			double _vs = ((Parser) vScale.Value).Calculate ();
			
			Gl.glEnable (Gl.GL_TEXTURE_2D);
			Gl.glBegin (Gl.GL_QUADS);
			// The u and v values shift the texture window, and the scale values set its size. For
			// example, u 0.5 with uScale 1 reads s from 0.5 to 1.5.
			Gl.glTexCoord2d (_u, _v);
			Gl.glVertex2d (-1, 1); 
			Gl.glTexCoord2d (_us + _u, _v);
			Gl.glVertex2d (1, 1); 
			Gl.glTexCoord2d (_us + _u, _vs + _v);
			Gl.glVertex2d (1, -1); 
			Gl.glTexCoord2d (_u, _vs + _v);
			Gl.glVertex2d (-1, -1); 
			Gl.glEnd ();
			
			Gl.glPopMatrix ();

			// Draw has no meaningful result, so it returns a boxed 0.
			return (0);
		}

	}
}
