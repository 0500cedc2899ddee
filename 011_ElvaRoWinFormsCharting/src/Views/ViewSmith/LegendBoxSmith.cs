/*
 * Provides the legend box type for Smith views. It keeps no state and adds no behaviour beyond
 * LegendBoxRound: both constructors only call the base constructor and then an empty ctor helper.
 * ToString returns an empty string, so the box shows no text wherever it is turned into a string.
 */
using ElvaRo.WinForms.Charting.Views.ViewRound;
using System;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting.Views.ViewSmith
{
    /// <summary>
    /// LegendBox shows the series names and line/point styles in a box.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("LegendBox shows the series names and line/point styles in a box.")]
    public class LegendBoxSmith : LegendBoxRound
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        public LegendBoxSmith(IChartNode owner) : base(owner)
        {
            ctor();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public LegendBoxSmith() : base()
        {
            ctor();
        }

        private void ctor()
        {

        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public override string ToString()
        {
            return "";
        }
    }
}
