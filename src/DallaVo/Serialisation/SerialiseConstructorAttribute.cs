/*
 * Marker attribute with no data, placeable at most once on a constructor or property.
 */
using System;

namespace DallaVo.Serialisation
{
	[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Property, AllowMultiple = false)]
	public sealed class SerialiseConstructorAttribute : Attribute
	{
		public SerialiseConstructorAttribute()
		{
		}
	}
}
