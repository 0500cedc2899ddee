using System;
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// List of Integers
    /// </summary>
    [Serializable]
    public class IntList : List<int>
    {
        /// <summary>
        /// Parameterless constructor, so the list can be created empty and filled later.
        /// </summary>
        public IntList() { }
    }
}
