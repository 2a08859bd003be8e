using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using Tao.OpenGl;
using Xunit;

// One SDL window serves every test: they must not draw at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Talnetec.Tests
{
	/// <summary>
	/// Loads scripts through the player, writes test images and reads pixels.
	/// </summary>
	public static class Window
	{
		/// <summary>
		/// Opens the window and loads a script of the given elements through the player.
		/// </summary>
		public static Demo Play(int size, string elements)
		{
			Demo.OpenWindow(size, size);
			string path = Path.Combine(Path.GetTempPath(), "talnetec-script.xml");
			File.WriteAllText(path, "<Demo>" + elements + "</Demo>");
			Demo demo = new Demo();
			demo.Load(path);
			return demo;
		}

		/// <summary>
		/// Writes a PNG whose left half is one colour and right half another, or, with upperLower,
		/// whose upper half is the first colour and lower half the second.
		/// </summary>
		public static string Image(string name, Color left, Color right, bool upperLower = false)
		{
			string path = Path.Combine(Path.GetTempPath(), "talnetec-" + name + ".png");
			using (Bitmap b = new Bitmap(8, 8))
			{
				for (int y = 0; y < 8; y++)
					for (int x = 0; x < 8; x++)
						b.SetPixel(x, y, (upperLower ? y : x) < 4 ? left : right);
				b.Save(path, System.Drawing.Imaging.ImageFormat.Png);
			}
			return path;
		}

		/// <summary>
		/// A script's texture element named t, made from such a PNG.
		/// </summary>
		public static string Texture(Color left, Color right, bool upperLower = false)
		{
			return "<Texture name='t' filename='" + Image("t", left, right, upperLower) + "'/>";
		}

		/// <summary>
		/// Runs the action with de-DE as the current culture, where ',' is the decimal separator.
		/// </summary>
		public static void WithCommaDecimals(System.Action action)
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				action();
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		/// <summary>
		/// The RGBA colour of the pixel x, y of the window, counted from the bottom left.
		/// </summary>
		public static byte[] Pixel(int x, int y)
		{
			byte[] rgba = new byte[4];
			Gl.glReadPixels(x, y, 1, 1, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, rgba);
			return rgba;
		}
	}
}
