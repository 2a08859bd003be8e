using System;
using System.Collections.Generic;

namespace Talnetec.Mesh
{
	/// <summary>
	/// A corner of a face: its index in Mesh.Vertices and, per texture channel, its index in
	/// Mesh.Textures.
	/// </summary>
	[Serializable]
	public class VertexIndex
	{
		public int Vertex;
		public List<int> UV = new List<int>();
	}
}
