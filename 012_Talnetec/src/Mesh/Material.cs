/*
 * A face's material: one diffuse texture, bound by Mesh when set.
 */
using System;

namespace Talnetec.Mesh
{
	[Serializable]
	public class Material
	{
		public Texture DiffuseMap;
	}
}
