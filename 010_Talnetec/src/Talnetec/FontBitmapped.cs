using System;
using System.Drawing;
using System.Drawing.Imaging;
using Tao.OpenGl;

namespace Talnetec
{
	/// <summary>
	/// Text on a grid of 80 columns and 50 rows, row 1 at the bottom of the window. The glyphs
	/// of the printable ASCII characters are drawn at run time with a monospace font into one
	/// texture of 16 by 6 cells.
	/// </summary>
	public class FontBitmapped
	{
		private const int Columns = 80;
		private const int Rows = 50;
		private const int Cell = 16;
		private Texture glyphs;

		public FontBitmapped()
		{
			glyphs = new Texture();
			using (Bitmap b = new Bitmap(16 * Cell, 8 * Cell, PixelFormat.Format32bppArgb))
			{
				using (Graphics g = Graphics.FromImage(b))
				using (Font font = new Font(FontFamily.GenericMonospace, Cell * 0.8f, FontStyle.Bold, GraphicsUnit.Pixel))
				using (StringFormat format = new StringFormat())
				{
					format.Alignment = StringAlignment.Center;
					format.LineAlignment = StringAlignment.Center;
					g.Clear(Color.Transparent);
					// A monospace glyph is about half as wide as high: stretched to fill its cell.
					g.ScaleTransform(2, 1);
					for (int c = 32; c < 127; c++)
					{
						RectangleF cell = new RectangleF((c % 16) * Cell / 2f, (c / 16 - 2) * Cell, Cell / 2f, Cell);
						g.DrawString(((char)c).ToString(), font, Brushes.White, cell, format);
					}
				}
				BitmapData data = b.LockBits(new Rectangle(0, 0, b.Width, b.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA, b.Width, b.Height, 0, Gl.GL_BGRA, Gl.GL_UNSIGNED_BYTE, data.Scan0);
				b.UnlockBits(data);
			}
		}

		public void Write(int x, int y, string text)
		{
			Write(x, y, text, 1, 1, 1);
		}

		public void Write(int x, int y, string text, double r, double g, double b)
		{
			if (text == null)
				return;
			Gl.glMatrixMode(Gl.GL_PROJECTION);
			Gl.glPushMatrix();
			Gl.glLoadIdentity();
			Gl.glOrtho(0, Columns, 0, Rows, -1, 1);
			Gl.glMatrixMode(Gl.GL_MODELVIEW);
			Gl.glPushMatrix();
			Gl.glLoadIdentity();
			Gl.glPushAttrib(Gl.GL_ENABLE_BIT | Gl.GL_COLOR_BUFFER_BIT | Gl.GL_TEXTURE_BIT);
			Gl.glEnable(Gl.GL_TEXTURE_2D);
			Gl.glEnable(Gl.GL_BLEND);
			Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
			glyphs.Bind();
			Gl.glColor4d(r, g, b, 1);
			Gl.glBegin(Gl.GL_QUADS);
			for (int i = 0; i < text.Length; i++)
			{
				int c = text[i];
				if (c < 32 || c > 126)
					c = '?';
				// The bitmap's first row is the texture's first row, so v grows downward.
				double u = (c % 16) / 16.0;
				double v = (c / 16 - 2) / 8.0;
				Gl.glTexCoord2d(u, v + 1 / 8.0);
				Gl.glVertex2d(x + i, y - 1);
				Gl.glTexCoord2d(u + 1 / 16.0, v + 1 / 8.0);
				Gl.glVertex2d(x + i + 1, y - 1);
				Gl.glTexCoord2d(u + 1 / 16.0, v);
				Gl.glVertex2d(x + i + 1, y);
				Gl.glTexCoord2d(u, v);
				Gl.glVertex2d(x + i, y);
			}
			Gl.glEnd();
			Gl.glPopAttrib();
			Gl.glPopMatrix();
			Gl.glMatrixMode(Gl.GL_PROJECTION);
			Gl.glPopMatrix();
			Gl.glMatrixMode(Gl.GL_MODELVIEW);
		}
	}
}
