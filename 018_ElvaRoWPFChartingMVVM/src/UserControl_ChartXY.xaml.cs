namespace ElvaRo.WPF.ChartingMVVM
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    using ElvaRo.RenderingDefinitions;

    using Axes;
    using Views.ViewXY;
    #endregion

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Methods

        #endregion Methods
    }
}
