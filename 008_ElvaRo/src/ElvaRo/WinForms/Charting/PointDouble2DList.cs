/*
 * Serializable list of PointDouble2D values with only a parameterless constructor.
 */
using System;
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// List of PointDouble2Ds
    /// </summary>
    [Serializable]
    public class PointDouble2DList : List<PointDouble2D>
    {
        public PointDouble2DList() { }
    }
}
