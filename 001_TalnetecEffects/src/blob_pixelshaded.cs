/*
 * Renders an animated, sphere-like mesh whose surface radius comes from a user-supplied
 * expression. The constructor builds a four-vertex solid on the unit sphere, runs subdiv three
 * times to split every triangle into four, and compiles a vertex and a fragment shader into
 * program p. Each Draw advances the phase s, passes the timer parameter to the amplitude parser as
 * variable 0, and emits every face in immediate mode. For each vertex, radius gives the scale and
 * radius_rw sets the normal from finite differences of the same expression, so both share the
 * parser's variables 1 and 2.
 */
using System.Collections;
using Tao.OpenGl;

namespace Talnetec.Effects {
  public class Blob_pixelshaded : Effect {
    /// <summary>
    /// Holds boxed Vertex structs. A cast such as (Vertex) vertices[i] yields a copy, so changing a
    /// vertex means storing it back.
    /// </summary>
    ArrayList vertices;
    /// <summary>
    /// Flat list of indices into vertices, with three consecutive entries per triangle.
    /// </summary>
    ArrayList facelist;
    public struct Vertex {
      public double x;
      public double y; 
      public double z; // vertex coords
      public double u;
      public double v;
    }
    public Parameter timer = new Parameter("interne tijdseenheid", typeof(double), 0.0);
    /// <summary>
    /// Must hold a Parser by the time Draw runs. Variable 0 is the timer, and variables 1 and 2 are
    /// the vertex x and y.
    /// </summary>
    public Parameter amplitude = new Parameter("iets met de amplitude", typeof(Parser));
    public Parameter texture = new Parameter("texture object", typeof(Texture));
    Texture tex3;

    /// <summary>
    /// Animation phase, advanced by 0.1 on each Draw and driving the rotations. It does not depend
    /// on the timer parameter.
    /// </summary>
    double s = 0.0;

    public Blob_pixelshaded() {
      vertices = new ArrayList();
      facelist = new ArrayList();
      System.Console.WriteLine("blob leet haxor ding");
      double afs;
      
      // Each starting point is divided by its own length so all four lie on the unit sphere. For
      // example, (10,-10,-10) has length sqrt(300), giving about (0.577,-0.577,-0.577).
      afs = System.Math.Sqrt(300);
      Vertex v;
      v.x =  10 / afs;
      v.y = -10 / afs;
      v.z = -10 / afs;
      v.u = 0.0; v.v = 0.0;
      vertices.Add(v);
      
      afs = System.Math.Sqrt(100);
      v.x =  0 / afs;
      v.y =  0 / afs;
      v.z =  10 / afs;
      v.u = 1.0; v.v = 1.0;
      vertices.Add(v);
      
      afs = System.Math.Sqrt(300);
      v.x =  10 / afs;
      v.y =  10 / afs;
      v.z = -10 / afs;
      v.u = 0.0; v.v = 1.0;
      vertices.Add(v);

      afs = System.Math.Sqrt(200);
      v.x = -10 / afs;
      v.y =   0 / afs;
      v.z = -10 / afs;
      v.u = 1.0; v.v = 0.0;
      vertices.Add(v);

      // Four triangles over the four vertices, which together close the solid.
      facelist.Add(1);
      facelist.Add(0);
      facelist.Add(2);

      facelist.Add(0);
      facelist.Add(1);
      facelist.Add(3);
      
      facelist.Add(2);
      facelist.Add(0);
      facelist.Add(3);
      
      facelist.Add(1);
      facelist.Add(2);
      facelist.Add(3);

      // Each pass turns every triangle into four, so three passes give 4, 16, 64 and then 256
      // faces. Midpoints are not shared between faces, so the vertex count also goes 4, 16, 64,
      // 256.
      subdiv();
      subdiv();
      subdiv();

      // The ARB shader entry points used below must be loaded first, so the object has to be
      // constructed while an OpenGL context is current.
      Tao.OpenGl.GlExtensionLoader.LoadAllExtensions();

      
      System.Console.WriteLine("blob leet haxor ding");
      /* shader goed */
      int shader     = Tao.OpenGl.Gl.glCreateShaderObjectARB(Tao.OpenGl.Gl.GL_FRAGMENT_SHADER_ARB);
      int vertexshad = Tao.OpenGl.Gl.glCreateShaderObjectARB(Tao.OpenGl.Gl.GL_VERTEX_SHADER_ARB);
      // Sets z to 0 before projection, so the mesh is flattened onto the z = 0 plane of its model
      // space before the rotations apply.
      string[] vertsource = {
        "void main()",
        "{",
          "vec4 v = vec4(gl_Vertex);",
          "v.z = 0.0;",
          "gl_Position = gl_ModelViewProjectionMatrix * v;",
        "}",
      };
      // Writes one constant colour for every fragment. While p is in use, neither the bound
      // texture nor glColor4f decides the output colour.
      string[] fragsource = {
        "",
        "void main()",
        "{",
        "",
        "",
        "",
        "",
        "",
        "gl_FragColor = vec4(1.2,0.1,0.1,1.0);",
        "}",
      };

      Tao.OpenGl.Gl.glShaderSourceARB(shader, fragsource.Length, fragsource, null);
      Tao.OpenGl.Gl.glShaderSourceARB(vertexshad, vertsource.Length, vertsource, null);
      Tao.OpenGl.Gl.glCompileShaderARB(shader);
      Tao.OpenGl.Gl.glCompileShaderARB(vertexshad);

      // The shaders are only attached here; Draw links the program right before using it.
      p = Tao.OpenGl.Gl.glCreateProgramObjectARB();
      Tao.OpenGl.Gl.glAttachObjectARB(p, shader);
      Tao.OpenGl.Gl.glAttachObjectARB(p, vertexshad);

      /* einde shader goed */
      System.Console.WriteLine("blob leet haxor ding");
    }
    
    private int p;


    public void Initialize() {
    }

    public void Deinitialize() {
    }


    /// <summary>
    /// Rebuilds facelist so each triangle (a,b,c) becomes four: (a,ab,ca), (ab,b,bc), (ca,bc,c) and
    /// the centre (bc,ca,ab). Here ab is the midpoint of edge a-b, pushed out to the unit sphere.
    /// </summary>
    private void subdiv() {
      ArrayList nfl = new ArrayList(); // nieuwe facelist
      Vertex newvert, newvert2, newvert3;
      // New vertices are appended, so their indices start after all existing ones and the old
      // indices stay valid.
      int nextindex = vertices.Count;

      for (int i=0;i<facelist.Count/3;++i) {
        int oldi1 = (int) facelist[i*3+0];
        int oldi2 = (int) facelist[i*3+1];
        int oldi3 = (int) facelist[i*3+2];
        int newi;
        int newi2;
        int newi3;

        newvert.x = (((Vertex) vertices[oldi1]).x + ((Vertex) vertices[oldi2]).x) / 2;
        newvert.y = (((Vertex) vertices[oldi1]).y + ((Vertex) vertices[oldi2]).y) / 2;
        newvert.z = (((Vertex) vertices[oldi1]).z + ((Vertex) vertices[oldi2]).z) / 2;
        // Dividing the midpoint by its length moves it onto the unit sphere. For example, (1,0,0)
        // and (0,1,0) average to (0.5,0.5,0), whose length is about 0.707, giving about
        // (0.707,0.707,0). The u and v values are averaged but not normalised.
        double afs = System.Math.Sqrt(newvert.x*newvert.x + newvert.y*newvert.y + newvert.z*newvert.z); // afstand tot middelpunt
        newi = nextindex++;

        newvert.x = newvert.x / afs;
        newvert.y = newvert.y / afs;
        newvert.z = newvert.z / afs;
        newvert.u = (((Vertex) vertices[oldi1]).u + ((Vertex) vertices[oldi2]).u) / 2;
        newvert.v = (((Vertex) vertices[oldi1]).v + ((Vertex) vertices[oldi2]).v) / 2;
        vertices.Add(newvert);

        newvert2.x = (((Vertex) vertices[oldi2]).x + ((Vertex) vertices[oldi3]).x) / 2;
        newvert2.y = (((Vertex) vertices[oldi2]).y + ((Vertex) vertices[oldi3]).y) / 2;
        newvert2.z = (((Vertex) vertices[oldi2]).z + ((Vertex) vertices[oldi3]).z) / 2;
        afs = System.Math.Sqrt(newvert2.x*newvert2.x + newvert2.y*newvert2.y + newvert2.z*newvert2.z); // afstand tot middelpunt
        newi2 = nextindex++;

        newvert2.x = newvert2.x / afs;
        newvert2.y = newvert2.y / afs;
        newvert2.z = newvert2.z / afs;
        newvert2.u = (((Vertex) vertices[oldi2]).u + ((Vertex) vertices[oldi3]).u) / 2;
        newvert2.v = (((Vertex) vertices[oldi2]).v + ((Vertex) vertices[oldi3]).v) / 2;
        vertices.Add(newvert2);

        newvert3.x = (((Vertex) vertices[oldi1]).x + ((Vertex) vertices[oldi3]).x) / 2;
        newvert3.y = (((Vertex) vertices[oldi1]).y + ((Vertex) vertices[oldi3]).y) / 2;
        newvert3.z = (((Vertex) vertices[oldi1]).z + ((Vertex) vertices[oldi3]).z) / 2;
        afs = System.Math.Sqrt(newvert3.x*newvert3.x + newvert3.y*newvert3.y + newvert3.z*newvert3.z); // afstand tot middelpunt
        newi3 = nextindex++;

        newvert3.x = newvert3.x / afs;
        newvert3.y = newvert3.y / afs;
        newvert3.z = newvert3.z / afs;
        newvert3.u = (((Vertex) vertices[oldi3]).u + ((Vertex) vertices[oldi1]).u) / 2;
        newvert3.v = (((Vertex) vertices[oldi3]).v + ((Vertex) vertices[oldi1]).v) / 2;
        vertices.Add(newvert3);

        nfl.Add(oldi1);
        nfl.Add(newi);
        nfl.Add(newi3);

        nfl.Add(newi);
        nfl.Add(oldi2);
        nfl.Add(newi2);

        nfl.Add(newi3);
        nfl.Add(newi2);
        nfl.Add(oldi3);

        nfl.Add(newi2);
        nfl.Add(newi3);
        nfl.Add(newi);
      }
      // Old faces are replaced only after the loop, because the loop reads facelist by index while
      // building nfl.
      facelist.Clear();
      for (int i=0;i<nfl.Count;++i) {
        facelist.Add(nfl[i]);
      }
    }

    /// <summary>
    /// Only x and y reach the parser and z is ignored, so Draw's passing of s as the third argument
    /// has no effect.
    /// </summary>
    public double radius(double x, double y, double z) {
      ((Parser) amplitude.Value).SetVar(1, x);
      ((Parser) amplitude.Value).SetVar(2, y);
      return ((Parser) amplitude.Value).Calculate();
    }

    /// <summary>
    /// Approximates a normal by stepping each coordinate back by diff and adding the absolute
    /// change in radius to that coordinate. Since radius ignores z, the z step always adds 0. With
    /// a constant expression every difference is 0, so the normal is (-x,-y,z) scaled to unit
    /// length, e.g. (0,0,1) at the top vertex.
    /// </summary>
    public void radius_rw(double x, double y, double z) {

      double diff = 0.001f;

      double c = radius(x, y, z);
      double nx = x + System.Math.Abs(radius(x-diff, y, z) - c);
      double ny = y + System.Math.Abs(radius(x, y-diff, z) - c);
      double nz = z + System.Math.Abs(radius(x, y, z-diff) - c);
      // c is reused here as the length of (nx,ny,nz), which normalises the vector.
      c = System.Math.Sqrt(nx*nx + ny*ny + nz*nz);
      Tao.OpenGl.Gl.glNormal3d(-nx/c, -ny/c, nz/c);
    }

    public override object Draw() {
      Gl.glPushMatrix();
      // Cast on every call, so the parameter can change between frames, but it must hold a
      // Texture.
      tex3 = (Texture) texture.Value;

      s += 0.1;

      ((Parser) amplitude.Value).SetVar(0, (double) timer.Value);
      Gl.glClear(Gl.GL_DEPTH_BUFFER_BIT);
      Gl.glDisable(Gl.GL_DEPTH_TEST);
      Gl.glFrontFace(Gl.GL_CCW);
      Gl.glDisable(Gl.GL_CULL_FACE);
      Gl.glDisable(0x0B50);
      // Replaces the caller's model-view matrix after the push above; the matching final pop
      // restores it.
      Gl.glLoadIdentity();
      // The sine term is multiplied by 0, so the mesh always sits one unit along negative z.
      Gl.glTranslated(0,0,(System.Math.Sin(s)*0)-1);
      // Angles grow with s. For example, after ten calls s is about 1.0, giving 30, 13 and 26
      // degrees.
      Gl.glRotated(s*30, 0,0,1);
      Gl.glRotated(s*13, 0,1,0);
      Gl.glRotated(s*26, 1,0,0);

      Gl.glEnable(Gl.GL_TEXTURE_2D);
      tex3.Bind();
      Gl.glTexParameteri(Gl.GL_TEXTURE_2D, 10240, 9729);
      Gl.glTexParameteri(Gl.GL_TEXTURE_2D, 10241, 9729);
      Gl.glTexParameteri(Gl.GL_TEXTURE_2D, 10242, 10496);
      Gl.glTexParameteri(Gl.GL_TEXTURE_2D, 10243, 10496);
      // Sphere-map generation derives s and t from the normals set by radius_rw.
      Gl.glTexGeni(Gl.GL_S, Gl.GL_TEXTURE_GEN_MODE, Gl.GL_SPHERE_MAP);
      Gl.glTexGeni(Gl.GL_T, Gl.GL_TEXTURE_GEN_MODE, Gl.GL_SPHERE_MAP);

      Gl.glEnable(Gl.GL_TEXTURE_GEN_S);
      Gl.glEnable(Gl.GL_TEXTURE_GEN_T);
      Gl.glEnable(Gl.GL_BLEND);
      Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
        
      Gl.glPushMatrix();
      Gl.glColor4f(0,1,1,1f);
      // The program is relinked on every frame before use.
      Gl.glLinkProgramARB(p);
      Gl.glUseProgramObjectARB(p);

      Gl.glBegin(Gl.GL_TRIANGLES);
      for (int i=0;i<facelist.Count/3;++i) {
        int i1 = (int) facelist[i*3+0];
        int i2 = (int) facelist[i*3+1];
        int i3 = (int) facelist[i*3+2];

        double r; 

        // r scales the unit vertex outward. radius_rw runs before glVertex3d so its normal belongs
        // to this vertex.
        r = radius(((Vertex) vertices[i1]).x, ((Vertex) vertices[i1]).y, s);
        radius_rw(((Vertex) vertices[i1]).x, ((Vertex) vertices[i1]).y, ((Vertex) vertices[i1]).z);
        Gl.glTexCoord2d(((Vertex) vertices[i1]).u, ((Vertex) vertices[i1]).v);
        Gl.glVertex3d(((Vertex) vertices[i1]).x*r, ((Vertex) vertices[i1]).y*r, ((Vertex) vertices[i1]).z*r);
        r = radius(((Vertex) vertices[i2]).x, ((Vertex) vertices[i2]).y, s);
        radius_rw(((Vertex) vertices[i2]).x, ((Vertex) vertices[i2]).y, ((Vertex) vertices[i2]).z);
        Gl.glTexCoord2d(((Vertex) vertices[i2]).u, ((Vertex) vertices[i2]).v);
        Gl.glVertex3d(((Vertex) vertices[i2]).x*r, ((Vertex) vertices[i2]).y*r, ((Vertex) vertices[i2]).z*r);
        r = radius(((Vertex) vertices[i3]).x, ((Vertex) vertices[i3]).y, s);
        radius_rw(((Vertex) vertices[i3]).x, ((Vertex) vertices[i3]).y, ((Vertex) vertices[i3]).z);
        Gl.glTexCoord2d(((Vertex) vertices[i3]).u, ((Vertex) vertices[i3]).v);
        Gl.glVertex3d(((Vertex) vertices[i3]).x*r, ((Vertex) vertices[i3]).y*r, ((Vertex) vertices[i3]).z*r);
      }
      Gl.glEnd();
      // Program 0 returns to fixed-function rendering for whatever draws next.
      Gl.glUseProgramObjectARB(0);
      Gl.glPopMatrix();
      Gl.glDisable(Gl.GL_TEXTURE_GEN_S);
      Gl.glDisable(Gl.GL_TEXTURE_GEN_T);
      // Matches the first glPushMatrix, as the earlier pop matched the inner one.
      Gl.glPopMatrix();
      return null;
    }
  }
}
