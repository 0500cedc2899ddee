// The chart's IComponentConnector half, which the XAML compiler writes beside InitializeComponent
// (LightningChart.ManipulationAndThemes.cs): the chart's markup names no element and wires no event, so Connect only
// records that the component is loaded, as the generated code does.
using System.ComponentModel;
using System.Windows.Markup;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        private bool _contentLoaded;

        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            this._contentLoaded = true;
        }
    }
}
