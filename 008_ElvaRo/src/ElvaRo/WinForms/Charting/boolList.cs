using System;
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// List of booleans
    /// </summary>
	[Serializable]
	public class boolList : List<bool>
	{
		/// <summary>
		/// Parameterless constructor, so the list can be created empty and filled later.
		/// </summary>
		public boolList() { }
	}
}
