/*
 * Declares an attribute for properties, fields and parameters that only stores the name given to
 * its constructor.
 */
using System;

namespace CyreNia.Annotations
{
	/// <summary>
	/// AllowMultiple lets one member carry several of these, each with its own name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter,
		AllowMultiple=true)]
	public sealed class ValueProviderAttribute : Attribute
	{
		public ValueProviderAttribute([NotNull] string name)
		{Name = name;}

		[NotNull] public string Name {get; private set;}
	}
}
