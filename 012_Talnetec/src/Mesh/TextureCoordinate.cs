/*
 * One u, v pair, indexed per channel through VertexIndex.UV.
 */
using System;

namespace Talnetec.Mesh
{
	[Serializable]
	public class TextureCoordinate
	{
		public double u;
		public double v;
	}
}
