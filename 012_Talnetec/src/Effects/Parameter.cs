using System;

namespace Talnetec.Effects
{
	/// <summary>
	/// A setting of an effect: a description, the type its Value holds and the Value itself.
	/// </summary>
	public class Parameter
	{
		public string Description;
		public Type Type;
		public object Value;

		public Parameter(string description, Type type)
			: this(description, type, null)
		{
		}

		public Parameter(string description, Type type, object value)
		{
			Description = description;
			Type = type;
			Value = value;
		}
	}
}
