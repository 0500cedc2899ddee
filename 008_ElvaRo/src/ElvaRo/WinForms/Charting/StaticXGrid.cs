/*
 * Adds two settings to the inherited grid options: a division count, which defaults to 10, and a
 * flag for drawing the grid behind or in front. Each setting raises the property-changed
 * notification when assigned.
 */
namespace ElvaRo.WinForms.Charting
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Static X Grid.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Static X Grid.")]
    public class StaticXGrid : GridOptions
    {
        /// <summary>
        /// False by default, which by the property description means the grid is drawn in front.
        /// </summary>
        internal bool m_bBehind = false;
        /// <summary>
        /// Unsigned, so a negative count cannot be stored. By the property description, the default
        /// of 10 divisions means 11 grid lines.
        /// </summary>
        internal System.UInt32 m_uiDivCount = 10;

        public StaticXGrid()
          : base()
        {
        }

        public StaticXGrid(IChartNode owner)
          : base(owner)
        {
        }

        #region Functions for methods of the "object" class

        /// <summary>
        /// Convert to human readable string.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            string ret = "";

            return ret;
        }

        #endregion

        #region Properties (PUBLIC)

        /// <summary>
        /// Division count (grid line count - 1).
        /// </summary>
        [Description("Division count (grid line count - 1).")]
        public System.UInt32 DivCount
        {
            get { return m_uiDivCount; }
            set
            {
                // Any value, including 0, is stored as given, with no range check.
                m_uiDivCount = value;

                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Is the grid behind or in front.
        /// </summary>
        [Description("Is the grid behind or in front.")]
        public bool Behind
        {
            get { return m_bBehind; }
            set
            {
                m_bBehind = value;

                ExecPropertyChanged(this, this, 0, "");
            }
        }
        #endregion
    }
}
