// Uncalled member of PolygonSeriesTitle (018 Titles/PolygonSeriesTitle.cs), kept out of the build: only the out-of-build
// LanneRenMVVM.Uncalled.cs reads anbyv, and its type tasrq is declared by no part. Moved here verbatim.
using System;

namespace ElvaRo.WPF.ChartingMVVM.Titles
{
    public partial class PolygonSeriesTitle
    {
        /// <summary>
        /// Excluded from serialization, so after deserialization this holds its type's default
        /// value.
        /// </summary>
        [NonSerialized]
        internal tasrq anbyv;
    }
}
