using System;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Grid options for angular grid.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Grid options for angular grid.")]
    public class GridOptionsAngular : GridOptionsRound
    {
        #region Constructor
        /// <summary>
        /// Both constructors only forward to GridOptionsRound; this type adds no settings.
        /// </summary>
        public GridOptionsAngular() : base()
        {
            // NOP
        }
        public GridOptionsAngular(IChartNode owner) : base(owner)
        {
            // NOP
        }
        #endregion
    }
}
