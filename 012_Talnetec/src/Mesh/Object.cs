using System;
using System.Collections.Generic;
using Talnetec.Math3d;

namespace Talnetec.Mesh
{
	/// <summary>
	/// A scene: its materials, meshes and cameras, drawn through the selected camera.
	/// </summary>
	[Serializable]
	public class Object
	{
		public List<Material> Materials;
		public List<Mesh> Meshes;
		public Dictionary<string, Camera> Cameras;
		private Camera camera;

		public Object()
		{
			Materials = new List<Material>();
			Meshes = new List<Mesh>();
			Cameras = new Dictionary<string, Camera>();
		}

		public void SelectCamera(string name)
		{
			camera = Cameras[name];
		}

		public void Draw(double time)
		{
			camera.DoCamera(time);
			foreach (Mesh mesh in Meshes)
			{
				mesh.Draw();
			}
		}
	}
}
