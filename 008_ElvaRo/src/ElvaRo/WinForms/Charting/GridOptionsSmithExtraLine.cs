/*
 * Holds the settings for one extra gridline. It adds a single double value to the round-grid
 * options it inherits, and each assignment of that value raises the node's property-changed
 * notification.
 */
namespace ElvaRo.WinForms.Charting
{
	using System;
	using System.ComponentModel;
    using System.Runtime.Serialization;

	/// <summary>
	/// Set of options to customize the gridline.
	/// </summary>
    [Serializable()]
    [TypeConverter( typeof( System.ComponentModel.ExpandableObjectConverter ) )]
	public class GridOptionsSmithExtraLine : GridOptionsRound
	{
        #region Variables
        [System.NonSerialized]
        internal bool m_bBeforeDeserialized = true;
        
        /// <summary>
        /// NaN is the default, so a line whose value was never set holds NaN rather than a number
        /// such as zero.
        /// </summary>
        static readonly double sDEFAULT_VALUE = double.NaN;
        private double m_Value = sDEFAULT_VALUE;
        #endregion

		public GridOptionsSmithExtraLine() : base() { }
		public GridOptionsSmithExtraLine( IChartNode Owner ) : base( Owner ) { }
        /// <summary>
        /// Only forwards to the base, because this node has no child nodes of its own to re-parent.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt child)
        {
            return base.ChangeParentChartNode(child);
        }
        #region De/Serialization

        /// <summary>
        /// Particular logic that must be executed after deserialization.
        /// </summary>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            m_bBeforeDeserialized = true;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Value of the extra gridline
        /// </summary>
        [Description("Value of the extra gridline")]
        public double Value
        {
            // The value is stored without any check, so NaN and infinities pass through. Every
            // assignment notifies listeners, even when the value is unchanged.
            set { m_Value = value; ExecPropertyChanged(this, this, 0, null); }
            get { return m_Value; }
        }

        #endregion
    }
}
