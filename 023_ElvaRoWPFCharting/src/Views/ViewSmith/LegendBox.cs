using System.Windows;

using ElvaRo.WPF.Charting.GraphicsP;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Views.ViewSmith
{
}
