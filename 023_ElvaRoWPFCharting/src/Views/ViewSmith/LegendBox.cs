using System.Windows;

using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Views.ViewSmith
{
}
