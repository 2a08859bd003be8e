using System;
using System.Collections.Generic;
using Talnetec.Math3d;
using Tao.OpenGl;

namespace Talnetec.Mesh
{
	/// <summary>
	/// Triangles over a vertex list, with texture coordinates per channel, compiled into a GL
	/// display list.
	/// </summary>
	[Serializable]
	public class Mesh
	{
		public List<Vertex> Vertices;
		public List<List<TextureCoordinate>> Textures;
		public List<Face> Faces;
		private List<Material> materials;
		[NonSerialized]
		private int displayList;

		public Mesh(List<Material> materials)
		{
			this.materials = materials;
			Vertices = new List<Vertex>();
			Textures = new List<List<TextureCoordinate>>();
			Faces = new List<Face>();
		}

		public void MakeDisplayList()
		{
			displayList = Gl.glGenLists(1);
			Gl.glNewList(displayList, Gl.GL_COMPILE);
			foreach (Face f in Faces)
			{
				Material mat = f.Material.Count > 0 ? f.Material[0] : null;
				if (mat != null && mat.DiffuseMap != null)
				{
					Gl.glEnable(Gl.GL_TEXTURE_2D);
					mat.DiffuseMap.Bind();
				}
				else
				{
					Gl.glDisable(Gl.GL_TEXTURE_2D);
				}
				Gl.glBegin(Gl.GL_TRIANGLES);
				for (int corner = 0; corner < 3; corner++)
				{
					VertexIndex vi = f[corner];
					if (vi.UV.Count > 0)
					{
						TextureCoordinate t = Textures[0][vi.UV[0]];
						Gl.glTexCoord2d(t.u, t.v);
					}
					Vertices[vi.Vertex].glLoad();
				}
				Gl.glEnd();
			}
			Gl.glEndList();
		}

		/// <summary>
		/// The display list id is not serialized: after BinaryFormatter reads a mesh, the list is
		/// made again here, once its materials' textures are loaded again.
		/// </summary>
		public void Draw()
		{
			if (displayList == 0)
				MakeDisplayList();
			Gl.glCallList(displayList);
		}
	}
}
