using System;
using System.Drawing;
using System.Collections;
using Tao.OpenGl;

namespace Talnetec {

  public class Texture { 

    public SFilter Filter;
    public struct SFilter {
      public string Horizontal; 
      public string Vertical;
    }

    public string  Name;
    public string  Filename;
    public int     Id; 
    public int     Width;
    public int     Height;
    public int[]   Bitmap;
    public bool    Active;

    public Texture() {
      generateId();
      Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
      Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);
    }

    public Texture(string filename) {
      generateId();
      Load(filename);
    }

    public Texture(int width, int height) {
      generateId();
      Width = width;
      Height = height;

    }

    /// <summary>
    /// Marks the texture live, reserves a texture name and binds it, so filter settings that follow
    /// apply to this texture.
    /// </summary>
    private void generateId() {
      Active = true;
      Gl.glGenTextures(1, out Id);
      Bind();
    }

    public Bitmap ResizeBitmap(Bitmap b, int nWidth, int nHeight) {
      Bitmap result = new Bitmap(nWidth, nHeight);
      using (Graphics g = Graphics.FromImage((System.Drawing.Image)result)) {
        try { 
          g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
          g.SmoothingMode   = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
          g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
          g.DrawImage(b, 0, 0, nWidth, nHeight);
        }
        finally {
        }
      }
      return result;
    }

    public static int LoadStatic(string filename) {
      Texture t = new Texture(filename);
      return t.Id;
    }
    
    public void Bind() {
      Gl.glBindTexture(Gl.GL_TEXTURE_2D,Id);
    }

    public void Load(string filename) {

      Filename = filename;

      Console.WriteLine("attempting to load : " + filename);
      
      Gl.glEnable(Gl.GL_TEXTURE_2D);
      Bitmap b = (Bitmap)Image.FromFile(filename);
      if ( b == null ) { 
        throw new Exception("bitmap is null, error loading file");
      }

      Console.WriteLine("texture size {0}x{1}" , b.Width, b.Height);

      int OldWidth  = b.Width;
      int OldHeight = b.Height;
      int nWidth    = MakePow2(b.Width);
      int nHeight   = MakePow2(b.Height);
      // Resizing happens only when a side is not already a power of two; otherwise the loaded
      // bitmap is used as is.
      if ( nWidth != OldWidth || nHeight != OldHeight ) { 
        b = ResizeBitmap(b, nWidth, nHeight);
      }

      int BORDER = 3;
      int[] texels = new int[nWidth*nHeight];
      int i = 0;
      // Rows run from the bottom of the picture upward (nHeight-y goes nHeight-1 down to 0), since
      // OpenGL takes the first row as the bottom of the texture.
      for(int y=1; y<=nHeight; ++y) { 
        for(int x=0; x<nWidth; ++x) { 
          Color color; 
          // border every thing
          if ( x <= BORDER ) { 
            color = b.GetPixel(BORDER,(nHeight-y)); 
          } else { 
            color = b.GetPixel(x,(nHeight-y)); 
          }
          // Packs R into the high byte down to A in the low byte, the layout
          // GL_UNSIGNED_INT_8_8_8_8 expects; for red 255, alpha 255 this gives 0xFF0000FF.
          texels[i++] = (  color.R << 24) 
                      | (color.G << 16)  
                      | (  color.B << 8)  
                      | (color.A <<  0);
        }
      }

      // Load generates a second texture name and rebinds; the one made by generateId in the
      // constructor is replaced without being deleted, so Id refers only to the uploaded image.
      Gl.glGenTextures(1, out Id);
      Bind();
      Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA, nWidth,nHeight, 0, Gl.GL_RGBA, Gl.GL_UNSIGNED_INT_8_8_8_8, texels);
      Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
      Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);

      Console.WriteLine("texture size {0}x{1}",nWidth,nHeight);

      b.Dispose();
    }

    public void Destroy() {
      // Active guards against deleting the same texture twice, as DestroyAllTextures and the
      // finalizer may both call this.
      if ( Active == true) { 
        Gl.glDeleteTextures(1, ref Id);
        Active = false;
      }
    }

    ~Texture() {
      System.Console.WriteLine("destroying texture! " + Filename);
      Destroy();
    }

    /// <summary>
    /// Rounds down to a power of two, never up: 300 gives 256, 512 stays 512, so larger pictures
    /// are shrunk, not padded.
    /// </summary>
    public static int MakePow2(int n) { 
      double log = Math.Log(n)/Math.Log(2) ;
      return (int)Math.Pow(2, Math.Floor(log));
    }

    public override string ToString() {
      return "[Talnetec.Texture" +
        " name=" + Name  +
        "id='" + Id  +
        "' width='" + Width  +
        "' height='" + Height +
        "']";
    }

  }

  public class TextureManager { 
    private Hashtable Textures;
    public TextureManager() {
      Textures = new Hashtable();
    }

    static ArrayList textures = new ArrayList();

    public void Add(Texture texture) { 
      // Hashtable.Add throws when the name is already present, so each texture name may be added
      // only once.
      Textures.Add(texture.Name, texture);
    }

    public Texture Get(string name) { 
      if ( ! Textures.ContainsKey(name) ) { 
        throw new Exception("texture with name '" + name +"' does not exist");
      }
      return (Texture)Textures[name];
    }

    public override string ToString() { 
      return "Texture";
    }

    static private Texture register(Texture t) {
      textures.Add(t);
      return t;
    }

    static public Texture GetTexture() { 
      return register(new Texture());
    }

    static public Texture GetTexture(string file) { 
      return register(new Texture(file));
    }

    static public Texture GetTexture(int w,int h) { 
      return register(new Texture(w,h));
    }

    static public void RemoveTexture(Texture t) { 

    }

    static public void DestroyAllTextures() { 
      foreach(Texture t in textures) { 
        t.Destroy();
      }
      // Replacing the list drops every registered texture from the registry; each has already been
      // deleted from OpenGL above.
      textures = new ArrayList();
    }

  }



}

internal class Placeholder {
  public Placeholder() {
  }
}
