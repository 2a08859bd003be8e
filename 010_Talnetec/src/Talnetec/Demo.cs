using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using Tao.OpenGl;
using Tao.Sdl;
using Talnetec.Effects;

namespace Talnetec
{
	/// <summary>
	/// The demo player: reads a script of textures and effects, then draws the effects in script
	/// order every frame with the running timer, and the consoles on top.
	/// </summary>
	public class Demo
	{
		public TextureManager Textures = new TextureManager();
		public List<Effect> Effects = new List<Effect>();
		public ConsoleManager Consoles = new ConsoleManager();
		public Timer Timer = new Timer();
		private Hashtable values = new Hashtable();

		public static void Main(string[] args)
		{
			OpenWindow(640, 480);
			Demo demo = new Demo();
			demo.Load(args[0]);
			KeyBoard.KeyDown += demo.Consoles.KeyDown;
			demo.Timer.Start();
			bool running = true;
			while (running)
			{
				Sdl.SDL_Event e;
				while (Sdl.SDL_PollEvent(out e) != 0)
				{
					if (e.type == Sdl.SDL_QUIT || (e.type == Sdl.SDL_KEYDOWN && e.key.keysym.sym == Sdl.SDLK_ESCAPE))
						running = false;
					else if (e.type == Sdl.SDL_KEYDOWN)
						KeyBoard.KeyPressed((char)e.key.keysym.sym);
				}
				demo.DrawFrame();
				Sdl.SDL_GL_SwapBuffers();
			}
			demo.Timer.Stop();
			TextureManager.DestroyAllTextures();
			Sdl.SDL_Quit();
		}

		/// <summary>
		/// Opens the SDL window with an OpenGL context, current on the calling thread.
		/// </summary>
		public static void OpenWindow(int width, int height)
		{
			Sdl.SDL_Init(Sdl.SDL_INIT_VIDEO);
			Sdl.SDL_SetVideoMode(width, height, 0, Sdl.SDL_OPENGL);
		}

		public void Load(string filename)
		{
			XmlDocument script = new XmlDocument();
			script.Load(filename);
			foreach (XmlNode node in script.SelectNodes("/Demo/Texture"))
			{
				Texture texture = TextureManager.GetTexture(node.Attributes["filename"].Value);
				texture.Name = node.Attributes["name"].Value;
				Textures.Add(texture);
				Consoles["demo"].Write("texture " + texture.Name + " " + texture.Filename);
			}
			foreach (XmlNode node in script.SelectNodes("/Demo/Effect"))
			{
				string type = node.Attributes["type"].Value;
				Type effectType = typeof(Effect).Assembly.GetType("Talnetec.Effects." + type);
				if (effectType == null || !effectType.IsSubclassOf(typeof(Effect)))
					throw new Exception("effect with type '" + type + "' does not exist");
				Effect effect = (Effect)Activator.CreateInstance(effectType);
				foreach (XmlNode p in node.SelectNodes("Parameter"))
				{
					string name = p.Attributes["name"].Value;
					Parameter parameter = getParameter(effect, name);
					if (parameter == null)
						throw new Exception("effect '" + type + "' has no parameter with name '" + name + "'");
					parameter.Value = convert(parameter.Type, p.Attributes["value"].Value);
				}
				effect.Init();
				Effects.Add(effect);
				Consoles["demo"].Write("effect " + type);
			}
		}

		/// <summary>
		/// The public Parameter field of that name, or null.
		/// </summary>
		private static Parameter getParameter(Effect effect, string name)
		{
			FieldInfo field = effect.GetType().GetField(name);
			if (field == null || field.FieldType != typeof(Parameter))
				return null;
			return (Parameter)field.GetValue(effect);
		}

		private object convert(Type type, string value)
		{
			if (type == typeof(Parser))
				return new Parser(value);
			if (type == typeof(Texture))
				return Textures.Get(value);
			if (type == typeof(int))
				return int.Parse(value, CultureInfo.InvariantCulture);
			if (type == typeof(double))
				return double.Parse(value, CultureInfo.InvariantCulture);
			return value;
		}

		/// <summary>
		/// Hands the timer's values to the effect parameters of the same name, then draws the
		/// effects and the consoles into the back buffer.
		/// </summary>
		public void DrawFrame()
		{
			Timer.Draw(values);
			foreach (Effect effect in Effects)
			{
				foreach (DictionaryEntry entry in values)
				{
					Parameter parameter = getParameter(effect, (string)entry.Key);
					if (parameter != null)
						parameter.Value = entry.Value;
				}
			}
			Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);
			Gl.glMatrixMode(Gl.GL_PROJECTION);
			Gl.glLoadIdentity();
			Gl.glMatrixMode(Gl.GL_MODELVIEW);
			Gl.glLoadIdentity();
			foreach (Effect effect in Effects)
			{
				effect.Draw();
			}
			Consoles.Draw();
		}
	}
}
