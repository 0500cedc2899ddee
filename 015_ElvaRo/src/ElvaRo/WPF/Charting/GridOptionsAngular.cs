// GridOptionsAngular: joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/GridOptionsAngular.cs (the 017_ElvaRo flavour's copy); 015 and 023 hold none.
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
