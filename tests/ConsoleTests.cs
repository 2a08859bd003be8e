/*
 * Tests the console's bounded line buffer and the switching of the active console by key 1, sent
 * through the static KeyBoard event.
 */
using System.Reflection;
using System.Threading;
using Xunit;

namespace Talnetec.Tests
{
	public class ConsoleTests
	{
		[Fact]
		public void KeepsTheLast25Lines()
		{
			Console console = new Console("log");
			for (int i = 0; i < 30; i++)
				console.Write("line " + i);
			string[] lines = (string[])typeof(Console).GetField("lines", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(console);
			Assert.Equal(25, lines.Length);
			Assert.Contains("line 5", lines);
			Assert.Contains("line 29", lines);
			Assert.DoesNotContain("line 4", lines);
		}

		[Fact]
		public void KeyOneSwitchesConsolesAndIsDebounced()
		{
			Demo.OpenWindow(64, 64);
			ConsoleManager manager = new ConsoleManager();
			manager["demo"].Write("loaded");
			// With no delay the first two presses both switch; after KeyDelay is set to 10 an
			// immediate third press must be ignored.
			manager.KeyDelay = 0;
			KeyBoard.KeyDown += manager.KeyDown;
			try
			{
				KeyBoard.KeyPressed('1');
				Assert.Equal("demo", manager.Active);
				Thread.Sleep(20);
				KeyBoard.KeyPressed('1');
				Assert.Equal("stdout", manager.Active);
				manager.KeyDelay = 10;
				KeyBoard.KeyPressed('1');
				Assert.Equal("stdout", manager.Active);
			}
			finally
			{
				// KeyDown is static, so the handler is removed to keep this manager out of later
				// tests.
				KeyBoard.KeyDown -= manager.KeyDown;
			}
		}
	}
}
