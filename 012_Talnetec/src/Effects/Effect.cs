using System;

namespace Talnetec.Effects
{
	/// <summary>
	/// Base of every effect; its settings are the public Parameter fields of the class.
	/// </summary>
	public class Effect
	{
		public virtual void Init()
		{
		}

		public virtual object Draw()
		{
			return null;
		}
	}
}
