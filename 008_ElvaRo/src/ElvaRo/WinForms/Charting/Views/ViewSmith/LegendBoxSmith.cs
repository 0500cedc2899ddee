/*
 * A legend box for the Smith view that adds no behaviour of its own to LegendBoxRound. Both
 * constructors run an empty first-time setup hook, Dispose passes straight to the base, and
 * ToString returns an empty string.
 */
using System;
using System.ComponentModel;

using ElvaRo.WinForms.Charting.Views.ViewRound;
using ElvaRo.WinForms.Charting.Views.ViewPolar;

namespace ElvaRo.WinForms.Charting.Views.ViewSmith
{
    [Serializable()]
    [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    [Description("LegendBox shows the series names and line/point styles in a box.")]
    public class LegendBoxSmith : LegendBoxRound
    {
        #region constructors

        public LegendBoxSmith(IChartNode owner) : base(owner)
        {
            _ConstructViewFirstTime();
        }

        public LegendBoxSmith() : base()
        {
            _ConstructViewFirstTime();
        }

        #endregion

        #region internal methods

        /// <summary>
        /// Both constructors call this after the base constructor has run, so anything placed here
        /// applies to both construction paths. Its body is empty.
        /// </summary>
        private void _ConstructViewFirstTime()
        {

        }

        #endregion

        #region public methods
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region public overrides

        public override string ToString()
        {
            return "";
        }

        #endregion
    }
}
