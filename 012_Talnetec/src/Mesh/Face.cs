using System;
using System.Collections.Generic;

namespace Talnetec.Mesh
{
	/// <summary>
	/// A triangle: three corners and a material per texture channel.
	/// </summary>
	[Serializable]
	public class Face
	{
		public List<Material> Material;
		private VertexIndex[] corners = new VertexIndex[3];

		public VertexIndex this[int corner]
		{
			get { return corners[corner]; }
			set { corners[corner] = value; }
		}
	}
}
