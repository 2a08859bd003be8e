/*
 * Tests the player end to end: a script loaded and drawn, the error messages for unknown names,
 * and the timer's values.
 */
using System;
using System.Collections;
using System.Drawing;
using Talnetec.Effects;
using Xunit;

namespace Talnetec.Tests
{
	public class DemoTests
	{
		[Fact]
		public void PlaysScriptOfEffectsUnderTheConsole()
		{
			// Facetten is parsed as an int, texture 't' is looked up by name, and alpha stays a
			// formula that the Parser evaluates: (2−1)·1 = 1.
			Demo demo = Window.Play(64, Window.Texture(Color.Lime, Color.Lime)
				+ "<Effect type='Kaleido'><Parameter name='texture' value='t'/><Parameter name='Facetten' value='6'/></Effect>"
				+ "<Effect type='Layer'><Parameter name='texture' value='t'/><Parameter name='alpha' value='(2-1)*1'/></Effect>");
			Kaleido kaleido = (Kaleido)demo.Effects[0];
			Layer layer = (Layer)demo.Effects[1];
			Assert.Equal(6, kaleido.Facetten.Value);
			Assert.Same(demo.Textures.Get("t"), layer.texture.Value);
			Assert.Equal(1.0, ((Parser)layer.alpha.Value).Calculate());

			demo.DrawFrame();
			// Lower right is plain green; pixel 60, 54 lies under the console box, which halves
			// the green to about 127.
			Assert.Equal(new byte[] { 0, 255, 0, 255 }, Window.Pixel(60, 10));
			byte[] underBox = Window.Pixel(60, 54);
			Assert.Equal(0, underBox[0]);
			Assert.InRange(underBox[1], 120, 135);
		}

		[Fact]
		public void UnknownNamesInScriptThrow()
		{
			// The three messages come from the texture lookup during parameter conversion, from
			// the failed effect type lookup, and from getParameter returning null.
			Exception e = Assert.Throws<Exception>(() => Window.Play(64, "<Effect type='Layer'><Parameter name='texture' value='missing'/></Effect>"));
			Assert.Equal("texture with name 'missing' does not exist", e.Message);
			e = Assert.Throws<Exception>(() => Window.Play(64, "<Effect type='Wobble'/>"));
			Assert.Equal("effect with type 'Wobble' does not exist", e.Message);
			e = Assert.Throws<Exception>(() => Window.Play(64, "<Effect type='Layer'><Parameter name='size' value='1'/></Effect>"));
			Assert.Equal("effect 'Layer' has no parameter with name 'size'", e.Message);
		}

		[Fact]
		public void TimerGrowsFromZero()
		{
			Timer timer = new Timer();
			Hashtable values = new Hashtable();
			timer.Start();
			// Draw fills the table and returns it; after a 50 ms sleep the value must grow by at
			// least 0.04, so it counts in seconds.
			double first = (double)timer.Draw(values)["timer"];
			System.Threading.Thread.Sleep(50);
			double second = (double)timer.Draw(values)["timer"];
			Assert.InRange(first, 0, 0.05);
			Assert.InRange(second, first + 0.04, 5);
		}
	}
}
