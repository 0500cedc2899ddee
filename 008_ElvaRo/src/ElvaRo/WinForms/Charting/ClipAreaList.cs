using System;
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// List of ClipArea
    /// </summary>
    [Serializable]
    public class ClipAreaList : List<ClipArea>
    {
        /// <summary>
        /// Parameterless constructor, so the list can be created empty and filled later.
        /// </summary>
        public ClipAreaList() { }
    }
}
