using System;
using System.Drawing;
using Tao.OpenGl;
using Xunit;

namespace Talnetec.Tests
{
	/// <summary>
	/// Each effect loaded from a script and drawn for one frame through the player in a 64x64
	/// window; the console box darkens the upper half, so most checks look at the lower half.
	/// </summary>
	public class EffectTests
	{
		static readonly byte[] Green = { 0, 255, 0, 255 };
		static readonly byte[] Black = { 0, 0, 0, 255 };

		static Demo draw(string texture, string effects)
		{
			Demo demo = Window.Play(64, texture + effects);
			demo.DrawFrame();
			return demo;
		}

		[Fact]
		public void LayerCoversTheMiddle()
		{
			draw(Window.Texture(Color.Lime, Color.Lime), "<Effect type='Layer'><Parameter name='texture' value='t'/>"
				+ "<Parameter name='width' value='0.5'/><Parameter name='height' value='0.5'/><Parameter name='alpha' value='1'/></Effect>");
			Assert.Equal(Green, Window.Pixel(32, 20));
			Assert.Equal(Black, Window.Pixel(4, 4));
			Assert.Equal(Black, Window.Pixel(60, 4));
		}

		[Fact]
		public void KaleidoShowsBothColoursAroundTheCentre()
		{
			draw(Window.Texture(Color.Red, Color.Blue), "<Effect type='Kaleido'><Parameter name='texture' value='t'/><Parameter name='Facetten' value='8'/>"
				+ "<Parameter name='Rotation' value='1.5708'/></Effect>");
			int red = 0, blue = 0;
			for (double angle = 0.2; angle < 2 * Math.PI; angle += Math.PI / 8)
			{
				byte[] p = Window.Pixel(32 + (int)(20 * Math.Cos(angle)), 32 + (int)(20 * Math.Sin(angle)));
				Assert.True(p[0] + p[2] > 60, "a facet left black");
				red += p[0] > p[2] ? 1 : 0;
				blue += p[2] > p[0] ? 1 : 0;
			}
			Assert.True(red > 0 && blue > 0, red + " red and " + blue + " blue samples");

			// Kaleido's own ortho must not stay on the matrix that LayerBlur draws with.
			draw(Window.Texture(Color.Red, Color.Blue), "<Effect type='Kaleido'><Parameter name='texture' value='t'/><Parameter name='Facetten' value='8'/>"
				+ "<Parameter name='alpha' value='0'/></Effect><Effect type='LayerBlur'><Parameter name='texture' value='t'/></Effect>");
			byte[] left = Window.Pixel(6, 16);
			Assert.True(left[0] > 200 && left[2] < 50, "red left of the LayerBlur");
		}

		[Fact]
		public void BlokjesLeavesGapsBetweenBlocks()
		{
			draw(Window.Texture(Color.Lime, Color.Lime), "<Effect type='Blokjes'><Parameter name='texture' value='t'/>"
				+ "<Parameter name='width' value='4'/><Parameter name='height' value='4'/><Parameter name='center_x' value='0'/>"
				+ "<Parameter name='center_y' value='0'/><Parameter name='angle' value='0'/><Parameter name='spacing' value='1.5'/></Effect>");
			Assert.Equal(Green, Window.Pixel(10, 26));
			Assert.Equal(Black, Window.Pixel(26, 26));
			Assert.Equal(Green, Window.Pixel(42, 26));
			Assert.Equal(Black, Window.Pixel(42, 16));
		}

		[Fact]
		public void GridMapsTheTextureByUAndV()
		{
			draw(Window.Texture(Color.Red, Color.Blue), "<Effect type='Grid'><Parameter name='texture' value='t'/>"
				+ "<Parameter name='u' value='x'/><Parameter name='v' value='y'/><Parameter name='alpha' value='1'/></Effect>");
			Assert.Equal(new byte[] { 255, 0, 0, 255 }, Window.Pixel(6, 10));
			Assert.Equal(new byte[] { 0, 0, 255, 255 }, Window.Pixel(56, 10));
		}

		[Fact]
		public void LayerBlurAddsUpToTheTextureColour()
		{
			draw(Window.Texture(Color.Lime, Color.Lime), "<Effect type='LayerBlur'><Parameter name='texture' value='t'/></Effect>");
			byte[] p = Window.Pixel(32, 16);
			Assert.Equal(0, p[0]);
			Assert.InRange(p[1], 240, 255);
			Assert.Equal(0, p[2]);
		}

		[Fact]
		public void BlurKeepsColoursAndBlendsEdges()
		{
			// At the default lengths one frame moves each pixel only 1/256 toward its neighbours,
			// which rounds away inside the lower half.
			string layer = "<Effect type='Layer'><Parameter name='texture' value='t'/><Parameter name='alpha' value='1'/></Effect>";
			draw(Window.Texture(Color.Red, Color.Blue, true), "<Effect type='Blur'><Parameter name='texture' value='t'/></Effect>" + layer);
			Assert.Equal(new byte[] { 0, 0, 255, 255 }, Window.Pixel(32, 16));

			string blurThenLayer = "<Effect type='Blur'><Parameter name='texture' value='t'/><Parameter name='lengthX' value='128'/>"
				+ "<Parameter name='lengthY' value='0'/></Effect>" + layer;
			Demo demo = draw(Window.Texture(Color.Red, Color.Blue), blurThenLayer);
			demo.Textures.Get("t").Bind();
			byte[] texels = new byte[8 * 8 * 4];
			Gl.glGetTexImage(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, texels);
			int edge = (4 * 8 + 4) * 4;
			Assert.InRange(texels[edge], 100, 155);
			Assert.InRange(texels[edge + 2], 100, 155);
			Assert.Equal(255, texels[edge + 3]);
			Assert.Equal(new byte[] { 255, 0, 0, 255 }, new ArraySegment<byte>(texels, (4 * 8 + 2) * 4, 4));

			// A texture larger than 512x512 gets a larger read-back buffer.
			Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA, 1024, 1024, 0, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, IntPtr.Zero);
			demo.DrawFrame();
		}

		[Fact]
		public void BlobIsShadedInTheMiddleOnly()
		{
			// The blob's shaders flatten it and colour it red, so in the first frame it shows as a
			// red band just below the middle; the Layer drawn after it keeps its texture.
			draw(Window.Texture(Color.Lime, Color.Lime), "<Effect type='Blob_pixelshaded'><Parameter name='texture' value='t'/>"
				+ "<Parameter name='amplitude' value='0.5'/></Effect><Effect type='Layer'><Parameter name='texture' value='t'/>"
				+ "<Parameter name='x' value='0.75'/><Parameter name='y' value='-0.75'/><Parameter name='width' value='0.2'/>"
				+ "<Parameter name='height' value='0.2'/><Parameter name='alpha' value='1'/></Effect>");
			byte[] middle = Window.Pixel(20, 28);
			Assert.Equal(255, middle[0]);
			Assert.InRange(middle[1], 20, 30);
			Assert.Equal(Black, Window.Pixel(4, 4));
			Assert.Equal(Green, Window.Pixel(56, 8));
		}
	}
}
