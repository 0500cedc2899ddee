// Uncalled member of SeriesTitle (018 Titles/SeriesTitle.cs), kept out of the build: nothing reads or writes m_tempSeries,
// and its type SeriesBase is declared by no part. Moved here verbatim.
using System;

namespace ElvaRo.WPF.ChartingMVVM.Titles
{
    public partial class SeriesTitle
    {
        /// <summary> A temporary variable for holding series object. </summary>
        [NonSerialized]
        internal SeriesBase m_tempSeries;
    }
}
