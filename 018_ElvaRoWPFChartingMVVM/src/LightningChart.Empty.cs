using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.Tracing;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views;
using Microsoft.Win32;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using System.Windows.Interop;
using System.Windows.Threading;
using LightningChart = ElvaRo.WPF.ChartingMVVM.LightningChart;
using System.Xml.Linq;
using System.Linq.Expressions;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, System.Windows.Markup.IComponentConnector
    {
        #region Private members

        #endregion
    }
}
