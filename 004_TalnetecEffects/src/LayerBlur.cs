/*
 * Draws a texture as a ring of overlapping, additively blended copies, each shifted around a
 * circle, to give a circular blur. The timer is fed into both parser expressions as variable 0;
 * the ring's rotation also advances with it.
 */
using System;
using Tao.OpenGl;

using Math = System.Math;

namespace Talnetec.Effects
{
    public class LayerBlur:Effect
    {
        public Parameter radius = new Parameter("size of the blur", typeof(Parser), new Parser("s(t*0.0002)*0.03"));
        public Parameter steps = new Parameter("# of steps to use for blur", typeof(Parser), new Parser("34"));
        public Parameter texture = new Parameter("the texture to draw", typeof(Texture));
        public Parameter timer = new Parameter("", typeof(double),(double)0);
        public LayerBlur()
            : base()
        {
            Console.WriteLine("Layer constructor called");
        }
        public override object Draw()
        {
            Texture tex = (Texture)texture.Value;
            ((Parser)radius.Value).SetVar(0, (double)timer.Value);
            ((Parser)steps.Value).SetVar(0, (double)timer.Value);

            Gl.glPushMatrix();

            //Set up to draw state
            Gl.glDisable(Gl.GL_DEPTH_TEST);
            // glOrtho multiplies the current matrix, so the surrounding push/pop stops it from
            // accumulating across frames.
            Gl.glOrtho(0, 1, 0, 1, 100, -100);
            tex.Bind();
            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE);
            // Each copy gets alpha 1/steps under additive blending; 34 steps give about 0.029 per
            // copy, summing to roughly full brightness.
            double s = 1 / ((Parser)steps.Value).Calculate();
            double r = (((Parser)radius.Value).Calculate());
            Gl.glColor4d(1, 1, 1, s);
            
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            Gl.glBegin(Gl.GL_QUADS);
            
            // The angle i*2π sweeps one full turn in steps of s, so there are about steps copies.
            for (double i = 0; i < 1; i += s)
            {
                double offsetX = Math.Sin(i * 2.0 * Math.PI + ((double)timer.Value)*.001)*r;
                double offsetY = Math.Cos(i * 2.0 * Math.PI + ((double)timer.Value)*.001)*r;

                // The quad grows by |r| on every side so it still covers the view when shifted.
                double aR = Math.Abs(r);
                
                Gl.glTexCoord2d(0, 0);
                Gl.glVertex2d(-aR+offsetX, -aR+offsetY);
                Gl.glTexCoord2d(1, 0);
                Gl.glVertex2d(1+aR+offsetX, -aR+offsetY);
                Gl.glTexCoord2d(1, 1);
                Gl.glVertex2d(1+aR+offsetX, 1+aR+offsetY);
                Gl.glTexCoord2d(0, 1);
                Gl.glVertex2d(-aR+offsetX, 1+aR+offsetY);
            }
            //Teardown what we built
            Gl.glEnd();
            Gl.glPopMatrix();
            return 0;
        }
    }
}
