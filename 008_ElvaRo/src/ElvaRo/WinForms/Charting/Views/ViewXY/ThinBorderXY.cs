/*
 * Adds to the graph-area thin border a flag choosing whether it is drawn behind the series, false
 * by default and exposed through the IsRenderedBehindSeries override.
 */
using System;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
	/// <summary>
	/// Border rendered around the ViewXY graph area.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Border rendered around graph area.")]
    public class ThinBorderXY : ThinBorder
	{
        internal bool m_RenderBehindSeries = false;

        internal override bool IsRenderedBehindSeries()
        {
            return m_RenderBehindSeries;
        }

        public ThinBorderXY() : base()
		{
		}

        public ThinBorderXY(IChartNode Owner)
            : base(Owner, true)
		{
		}

        /// <summary>
        /// Sets the flag without the property-change notification that the RenderBehindSeries
        /// setter raises.
        /// </summary>
        internal void read(bool value)
        {
            m_RenderBehindSeries = value;
        }

        public bool RenderBehindSeries
        {
            get { return m_RenderBehindSeries; }
            set
            {
                m_RenderBehindSeries = value;
                base.ExecPropertyChanged(this, this, 0, "");
            }
        }
    }
}
