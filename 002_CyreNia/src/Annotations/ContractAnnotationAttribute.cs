using System;

namespace CyreNia.Annotations
{
	/// <summary>
	/// ContractAnnotationAttribute annotation attribute
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple=true)]
	public sealed class ContractAnnotationAttribute : Attribute
	{
		/// <summary>
		/// Allows method to be annotated with a contract
		/// </summary>
		public ContractAnnotationAttribute([NotNull] string contract) : this(contract, false)
		{
		}

		/// <summary>
		/// Allows method to be annotated with a contract
		/// </summary>
		public ContractAnnotationAttribute([NotNull] string contract, bool forceFullStates)
		{
			// Contract is stored as given; nothing here parses or checks it.
			Contract = contract;
			// ForceFullStates is false when the one-argument constructor is used.
			ForceFullStates = forceFullStates;
		}

		[NotNull]
		public string Contract { get; private set; }

		public bool ForceFullStates { get; private set; }
	}
}
