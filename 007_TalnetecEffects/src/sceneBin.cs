/*
 * Loads a serialized mesh scene in Init, sharing it through MeshManager under its filename, then
 * draws it in Draw through the named camera at the time in the timer parameter. Init must run
 * before Draw, which uses the mesh Init sets.
 */
using System;
using System.IO;
using Tao.OpenGl;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Talnetec.Effects;
using Talnetec.Mesh;

namespace Talnetec.Effects
{
	public class SceneBin : Effect
	{
		Talnetec.Mesh.Object mesh3d;
		DateTime start;

		public Parameter timer = new Parameter("interne tijdseenheid",typeof(double),(double)0.0);
		public Parameter filename = new Parameter("filename of the serialized scene file to load",typeof(string));
		public Parameter camera = new Parameter("filename of the serialized scene file to load",typeof(string),"Camera01");

		public SceneBin()
			:base()
		{
			mesh3d = null;
		}

		public override void Init()
		{
			string s = (string)filename.Value;
			Console.WriteLine("bin serialised filename " + s);

			// A mesh already cached under this filename is reused, so the file is read only once
			// per name.
			mesh3d = MeshManager.Get(s);
			if (mesh3d == null)
			{
				FileStream fs = new FileStream((string)filename.Value, FileMode.Open);

				try
				{
					BinaryFormatter formatter = new BinaryFormatter();
					mesh3d = (Mesh.Object)formatter.Deserialize(fs);
				}
				catch (SerializationException e)
				{
					Console.WriteLine("Failed to deserialize. Reason: " + e.Message);
					// Rethrowing after logging leaves the mesh uncached and makes Init fail.
					throw;
				}
				finally
				{
					fs.Close();
				}				
				MeshManager.Add(s,mesh3d);
			}
			start = DateTime.Now;
		}


		public override object Draw()

		{
			// Both matrices are reset so no transform left by an earlier effect carries into this
			// scene.
			Gl.glMatrixMode(Gl.GL_PROJECTION);
			Gl.glLoadIdentity(); // Reset The Projection Matrix
			Gl.glMatrixMode(Gl.GL_MODELVIEW);

			Gl.glLoadIdentity(); // bijzonder goed om te resetten
			Gl.glDisable(Gl.GL_DEPTH_TEST);

			mesh3d.SelectCamera((string)camera.Value);
			mesh3d.Draw((double)timer.Value);

			return null;
		}
	}
}
