/*
 * Tests that an image file becomes a GL texture of the same size and texels, that an unknown name
 * throws, and that textures are deleted from GL when removed or destroyed.
 */
using System;
using System.Drawing;
using Tao.OpenGl;
using Xunit;

namespace Talnetec.Tests
{
	public class TextureTests
	{
		[Fact]
		public void ImageFileBecomesGlTexture()
		{
			Demo.OpenWindow(64, 64);
			// The 8 by 8 image is red on the left and blue on the right, so texel 0 is red and
			// texel 7, the end of the first row, is blue.
			Texture t = TextureManager.GetTexture(Window.Image("texture", Color.Red, Color.Blue));
			t.Bind();
			int width, height;
			Gl.glGetTexLevelParameteriv(Gl.GL_TEXTURE_2D, 0, Gl.GL_TEXTURE_WIDTH, out width);
			Gl.glGetTexLevelParameteriv(Gl.GL_TEXTURE_2D, 0, Gl.GL_TEXTURE_HEIGHT, out height);
			byte[] texels = new byte[8 * 8 * 4];
			Gl.glGetTexImage(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, texels);
			Assert.Equal(8, width);
			Assert.Equal(8, height);
			Assert.Equal(new byte[] { 255, 0, 0, 255 }, new ArraySegment<byte>(texels, 0, 4));
			Assert.Equal(new byte[] { 0, 0, 255, 255 }, new ArraySegment<byte>(texels, 7 * 4, 4));
		}

		[Fact]
		public void UnknownNameThrows()
		{
			// A new manager has no names, so any Get throws with this message.
			Exception e = Assert.Throws<Exception>(() => new TextureManager().Get("nothing"));
			Assert.Equal("texture with name 'nothing' does not exist", e.Message);
		}

		[Fact]
		public void RemovedAndDestroyedTexturesAreDeleted()
		{
			Demo.OpenWindow(64, 64);
			// Called without a file name, GetTexture makes an empty texture; RemoveTexture frees
			// only that GL name, while DestroyAllTextures, being static, frees every remaining
			// one, including those of other tests.
			Texture removed = TextureManager.GetTexture();
			Texture kept = TextureManager.GetTexture();
			TextureManager.RemoveTexture(removed);
			Assert.False(Gl.glIsTexture(removed.Id));
			Assert.True(Gl.glIsTexture(kept.Id));
			TextureManager.DestroyAllTextures();
			Assert.False(Gl.glIsTexture(kept.Id));
		}
	}
}
