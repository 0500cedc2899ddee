/*
 * Wraps one integer index in a mutable value type whose default is zero.
 */
using System;

namespace ElvaRo.WPF.Charting.Tools
{
    internal struct SeriesIndex
    {
        public int Index;
    }
}
