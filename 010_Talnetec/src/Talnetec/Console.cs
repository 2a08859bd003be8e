/*
 * Keeps the recent lines of one named console in a fixed ring buffer and draws them over a
 * half-transparent black rectangle; the static WriteLine separately forwards to standard output.
 */
using System;
using Tao.OpenGl;

namespace Talnetec
{
	public class Console
	{
		private string[] lines;
		private uint pos;
		public string Name;
		public uint BufferLines = 25;
		public uint ScreenLines = 25;

		public Console(string name)
		{
			Name = name;
			lines = new string[BufferLines];
			pos = 0;
		}

		public void Write(string output)
		{
			// pos is the next slot to overwrite and so also the oldest line; with 25 lines, the
			// 26th write lands in slot 0 again.
			lines[pos] = output;
			pos++;
			pos %= BufferLines;
		}

		public static void WriteLine(object output)
		{
			// Finalizers run at exit may call this after stdout itself has been finalized.
			if (Environment.HasShutdownStarted)
				return;
			System.Console.WriteLine(output);
		}

		public void Draw(FontBitmapped font)
		{
			Gl.glPushMatrix();
			Gl.glLoadIdentity();
			Gl.glEnable(Gl.GL_BLEND);
			Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
			Gl.glColor4d(0, 0, 0, 0.5);
			Gl.glRectd(-1, 0, 1, 1);
			Gl.glPopMatrix();
			for (int i = 0; i < ScreenLines; i++)
			{
				// Starting at pos prints oldest to newest with y stepping down from 50: after 27
				// writes pos is 2, so row 0 shows lines[2].
				font.Write(0, (int)(50 - i), lines[(i + pos) % BufferLines]);
			}
		}

		public override String ToString()
		{
			return "console";
		}
	}
}
