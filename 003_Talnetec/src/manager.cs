/*
 * Keeps textures in two separate registries: a per-instance lookup keyed by name, filled by Add
 * and read by Get, and one static list shared by all managers, filled by the GetTexture factories.
 * RemoveTexture and DestroyAllTextures call Destroy only on textures in the static list and leave
 * the name lookup untouched.
 */
using System;
using System.Drawing;
using System.Collections;
using Tao.OpenGl;

namespace Talnetec {

  public partial class Texture { 

    public int[]   Bitmap;

  }

  public class TextureManager { 
    private Hashtable Textures;
    public TextureManager() {
      Textures = new Hashtable();
    }

    static ArrayList textures = new ArrayList();

    public void Add(Texture texture) { 
      // Hashtable.Add throws on a duplicate or null name, so each name can be added only once.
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

    static public Texture Register(Texture t) {
      textures.Add(t);
      return t;
    }

    static public Texture GetTexture() { 
      return Register(new Texture());
    }

    static public Texture GetTexture(string file) { 
      return Register(new Texture(file));
    }

    static public Texture GetTexture(int w,int h) { 
      return Register(new Texture(w,h));
    }

    static public void RemoveTexture(Texture t) { 
      textures.Remove(t);
      t.Destroy();
    }

    static public void DestroyAllTextures() { 
      foreach(Texture t in textures) { 
        t.Destroy();
      }
      // The list is replaced after the loop rather than cleared inside it, because changing an
      // ArrayList while enumerating it throws.
      textures = new ArrayList();
    }

  }



}

internal class Placeholder {
  public Placeholder() {
  }
}
