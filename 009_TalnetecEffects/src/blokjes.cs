/*
 * Draws a texture as a grid of tiles, each moved and rotated on its own, using immediate-mode
 * OpenGL. Draw passes the timer to every parser as variable 0. It evaluates the grid size and
 * spacing once per frame. Per tile it sets the column as variable 1 and the row as variable 2,
 * then evaluates the angle and offset. Both matrices are pushed at the start and popped at the
 * end, but depth testing is left disabled.
 */
using System;
using Tao.OpenGl;

namespace Talnetec.Effects {
    public class Blokjes : Effect {
	public Parameter width   = new Parameter("# of horizontal blocks", typeof(Parser));
	public Parameter height  = new Parameter("# of vertical blocks", typeof(Parser));
	public Parameter center_x = new Parameter("x ofs per block", typeof(Parser));
	public Parameter center_y = new Parameter("y ofs per block", typeof(Parser));
	public Parameter angle   = new Parameter("angle of the blocks", typeof(Parser));
	public Parameter spacing = new Parameter("spacing between thte blocks", typeof(Parser));
	public Parameter texture = new Parameter("texture object", typeof(Texture));
	public Parameter timer   = new Parameter("the timer", typeof(double), 0.0);
	
	public Blokjes() {
	    Console.WriteLine("Layer constructor called");
	}   
	
	~Blokjes() {
	    Console.WriteLine("deinit called");
	}
	
	public override Object Draw() {
	    double i;
	    double j;
	    
	    Texture texture_plane = (Texture)this.texture.Value;

	    // set the variables in the parsers
	    ((Parser)this.width.Value  ).SetVar(0, (double)this.timer.Value);
	    ((Parser)this.height.Value ).SetVar(0, (double)this.timer.Value);
	    ((Parser)this.angle.Value  ).SetVar(0, (double)this.timer.Value);
	    ((Parser)this.spacing.Value).SetVar(0, (double)this.timer.Value);
	    ((Parser)this.center_x.Value ).SetVar(0, (double)this.timer.Value);
	    ((Parser)this.center_y.Value ).SetVar(0, (double)this.timer.Value);
	    
	    Gl.glDisable(Gl.GL_DEPTH_TEST);
	    
	    Gl.glMatrixMode(Gl.GL_PROJECTION);
	    Gl.glPushMatrix();
	    Gl.glLoadIdentity();

	    double xsize   = ((Parser)this.width.Value ).Calculate();
	    double ysize   = ((Parser)this.height.Value).Calculate();
	    double spacing = ((Parser)this.spacing.Value).Calculate();
	    
	    // Tile size in the unit square: with width 4, meh_x is 0.25, so columns run at i = 0,
	    // 0.25, 0.5 and 0.75.
	    double meh_x = 1.0f / xsize;
	    double meh_y = 1.0f / ysize;
	    
	    Gl.glMatrixMode(Gl.GL_MODELVIEW);
	    Gl.glPushMatrix();
	    Gl.glLoadIdentity();
	    	    
	    // The projection stays identity, and this ortho box is multiplied into the modelview
	    // matrix instead.
	    Gl.glOrtho(-0.5, 0.5-meh_x,
		    -0.5, 0.5+meh_y,
		    100, -100);

	    // bind the texture
	    texture_plane.Bind();

	    Gl.glDisable(Gl.GL_BLEND);
	    Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
	    Gl.glEnable(Gl.GL_TEXTURE_2D);

	    Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);
	    
	    // Rows go from the top down: with height 4, j takes 1, 0.75, 0.5 and 0.25.
	    for (j = 1.0; j > 0.0; j-=meh_y) {
		((Parser)this.angle.Value  ).SetVar(2, j);
		((Parser)this.spacing.Value).SetVar(2, j);
		((Parser)this.center_x.Value ).SetVar(2, j);
		((Parser)this.center_y.Value ).SetVar(2, j);

		for (i = 0.0; i < 1.00 ; i+=meh_x) {
		    ((Parser)this.angle.Value  ).SetVar(1, i);
		    ((Parser)this.spacing.Value).SetVar(1, i);
		    ((Parser)this.center_x.Value ).SetVar(1, i);
		    ((Parser)this.center_y.Value ).SetVar(1, i);
	
		    Gl.glPushMatrix();
		    // Position, then rotation, then offset. An angle of 0 still turns the tile 180
		    // degrees. A center of 0 shifts the quad by half a tile, so it spins about its middle.
		    Gl.glTranslated((i-0.5) * spacing, (j-0.5) * spacing, 0);
		    Gl.glRotated(180 + 360*((Parser)this.angle.Value).Calculate(), 0, 0, 1);
		    Gl.glTranslated(-meh_x/2 + ((Parser)this.center_x.Value).Calculate()*meh_x,
    			    -meh_y/2 + ((Parser)this.center_y.Value).Calculate()*meh_y, 0);
    

		    Gl.glBegin(Gl.GL_QUADS);
		    
		    // Each quad samples its own patch from (i, j) to (i+meh_x, j+meh_y), mirrored in x
		    // against the vertices.
		    Gl.glTexCoord2d(i,j);
		    Gl.glVertex2d(meh_x,meh_y);
		    
		    Gl.glTexCoord2d(i+meh_x,j);
		    Gl.glVertex2d(0,meh_y);
		    
		    Gl.glTexCoord2d(i+meh_x,j+meh_y);
		    Gl.glVertex2d(0,0);
		    
		    Gl.glTexCoord2d(i,j+meh_y);
		    Gl.glVertex2d(meh_x,0);		    
	
		    Gl.glEnd();
		    
		    Gl.glPopMatrix();
		}
	    }
	    
	    // Pops in reverse push order: modelview first, then projection.
	    Gl.glPopMatrix();
	    
	    Gl.glMatrixMode(Gl.GL_PROJECTION);
	    Gl.glPopMatrix();
	    
	    return 0;
	}
    }

}
