#region Using directives

using System;
using System.ComponentModel;
using System.Linq;

#endregion

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Extra data structure in Smith Grid to store a manually user-defined gridline.
    /// Extra gridline can be specified in code or from editor: <see cref="GridOptionsSmithExtraLine.Value"/>
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    public class GridOptionsSmithExtraLine : GridOptionsRound
    {
        /// <summary>
        /// Flag indicating whether the line has changed from last update.
        /// </summary>
        [NonSerialized]
        internal bool m_bGridrenderingConfigChanges = true;

        /// <summary>
        /// Default X gridline value
        /// </summary>
        [NonSerialized]
        static readonly double Default_GridValue = double.NaN;
        /// <summary>
        /// NaN marks a line whose value has not been set.
        /// </summary>
        private double m_Value = Default_GridValue;

        #region Constructors

        /// <summary>
        /// Create new instance.
        /// </summary>
        public GridOptionsSmithExtraLine()
        {
        }

        /// <summary>
        /// Create new instance.
        /// </summary>
        /// <param name="Owner"></param>
        public GridOptionsSmithExtraLine(IChartNode Owner)
            : base(Owner)
        {
        }
        #endregion

        #region Private and Internal methods

        /// <summary>
        /// Update gridlines
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt node)
        {
            // Adds nothing to the base update; the owning GridOptionsSmith combines this result
            // into its own dirty flag.
            return base.SetSubNodeOwners(node);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Value of the extra gridline
        /// </summary>
        [Description("Value of the extra gridline")]
        public double Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                // No range check: NaN or values outside the axis are stored as given.
                m_Value = value;
                // The owner reacts to this by marking its gridlines dirty.
                ChildPropertyChanged(this, this, 0, null);
            }
        }

        #endregion

    }
}
