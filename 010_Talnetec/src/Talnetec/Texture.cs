/*
 * Wraps one OpenGL 2D texture name together with the image file it was loaded from. Images are
 * loaded through SDL_image, and the returned surface is read through local struct layouts before
 * its pixels are uploaded. A new texture name is generated and bound first, so the parameter calls
 * that follow apply to it. Id and size are not serialized, so after deserialization the GL state
 * is rebuilt from Filename and the object is registered with TextureManager.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Tao.OpenGl;
using Tao.Sdl;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
namespace Talnetec
{
	/// <summary>
	/// A openGl Texture
	/// </summary>
	[Serializable()]
	public partial class Texture : IDeserializationCallback
	{

		[Serializable]
		public struct SFilter{
			public string Horizontal;
			public string Vertical;
			
		}

		public SFilter Filter=new SFilter();
		public void OnDeserialization(object sender){
			Console.WriteLine("deserializing "+ Filename);
			generateId();
			Load(Filename);
			TextureManager.Register(this);
		}
		public string Name;
		public string Filename;
		[NonSerialized]
		public int Id;
		[NonSerialized]
		public int Width=0;
		[NonSerialized]
		public int Height=0;
		public bool Active;
		/// <summary>
		/// Leaves the new name bound, which the later glTexParameteri and glTexImage2D calls rely
		/// on.
		/// </summary>
		private void generateId(){
			Active=true;
			Gl.glGenTextures(1,out Id);
			this.Bind();
		}
		public Texture()
		{
			generateId();
			Gl.glTexParameteri(
				Gl.GL_TEXTURE_2D, 
				Gl.GL_TEXTURE_MIN_FILTER, 
				Gl.GL_LINEAR);
			Gl.glTexParameteri(
				Gl.GL_TEXTURE_2D, 
				Gl.GL_TEXTURE_MAG_FILTER, 
				Gl.GL_LINEAR);
		}
		public Bitmap ResizeBitmap(Bitmap b, int nWidth, int nHeight)
		{
			Bitmap result = new Bitmap(nWidth, nHeight);
			using (Graphics g = Graphics.FromImage(result))
				{
				g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				g.DrawImage(b, 0, 0, nWidth, nHeight);
			}
			return result;
		}
		public Texture(string filename)
		{
			generateId();
			Load(filename);
		}
		/// <summary>
		/// Only records the size; no texture storage is allocated for the generated name.
		/// </summary>
		public 	 Texture(int width,int height)
		{
			generateId();
			Width=width;
			Height=height;
		}
		public static int LoadStatic(string filename){
			// The global registry keeps the Texture object, so its finalizer cannot delete the
			// returned id.
			int id= TextureManager.GetTexture(filename).Id;
			return id;
		}
		public 	 void Bind(){
			Gl.glBindTexture(Gl.GL_TEXTURE_2D,this.Id);
		}
		/// <summary>
		/// The leading fields of SDL's SDL_Surface and SDL_PixelFormat. Tao's own structs are packed
		/// for 4-byte pointers, so they misread the fields on a 64-bit machine.
		/// </summary>
		private struct Surface{
			public uint flags;
			public IntPtr format;
			public int w;
			public int h;
			public ushort pitch;
			public IntPtr pixels;
		}
		private struct PixelFormat{
			public IntPtr palette;
			public byte BitsPerPixel;
		}
		public void LoadSdl(string filename)
		{
			IntPtr surface=SdlImage.IMG_Load(filename);
			if (surface == IntPtr.Zero)
				throw new Exception("error loading image :" + filename);
			Surface s=(Surface)Marshal.PtrToStructure(surface,typeof(Surface));
			Console.WriteLine("H = "+s.h);
			int Mode=0;
			PixelFormat form=(PixelFormat)Marshal.PtrToStructure(s.format,typeof(PixelFormat));
			// A 32-bit surface maps to RGBA and a 24-bit one to RGB, used as both the internal and
			// the source format. Any other depth frees the surface before throwing.
			switch(form.BitsPerPixel){
				case 32:
					Mode=Gl.GL_RGBA;
					
				break;
				case 24:
					Mode=Gl.GL_RGB;
				
					break;
				default:
					Sdl.SDL_FreeSurface(surface);
					throw new Exception("bits per pixel "+ form.BitsPerPixel+ " not suppooeruto");
			}
			
			// Deletes the previously active name before generating a new one, so a reload does not
			// keep the old texture. Width and Height stay unchanged.
			Destroy();
			generateId();
			this.Bind();
			Console.WriteLine(s.w+" "+s.h+" "+Mode);
			Gl.glTexImage2D(Gl.GL_TEXTURE_2D,0,Mode,s.w, s.h,0,Mode,Gl.GL_UNSIGNED_BYTE, s.pixels);
			Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
			Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);
			Sdl.SDL_FreeSurface(surface);
			
		}
		public  void Load(string filename){
			// Filename is set before loading, so it changes even when LoadSdl throws.
			Filename=filename;
			LoadSdl(filename);
		}
		public void Destroy(){
			// The Active flag makes Destroy idempotent, so an explicit call followed by the
			// finalizer deletes the name only once.
			if(Active){
				Gl.glDeleteTextures(1, ref this.Id);
				Active=false;
			}
		}
		~Texture(){
			Console.WriteLine("destroying texture! "+ this.Filename);
			this.Destroy();
		}
		/// <summary>
		/// Returns the largest power of two not above n: for 300, log2 is about 8.23, which floors
		/// to 8 and gives 256.
		/// </summary>
		public static int  MakePow2(int n){
			double logbase2=Math.Log(n) / Math.Log(2);
			int v= checked((int)Math.Pow(2,(Math.Floor(logbase2))));
			return v;
		}
		public override string ToString ()
		{
			return "[Talnetec.Texture name="+Name+"id='"+ Id+"' width='"+ Width+"' height='"+Height+"']";
		}
	}
}
