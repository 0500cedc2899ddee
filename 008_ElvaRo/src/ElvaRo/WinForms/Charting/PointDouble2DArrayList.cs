/*
 * Serializable list of PointDouble2DList objects, one point list per entry.
 */
using System;
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// List of PointDouble2DLists
    /// </summary>
    [Serializable]
    public class PointDouble2DArrayList : List<PointDouble2DList>
    {
        public PointDouble2DArrayList() { }
    }
}
