// GeometryConstructedEventArgs: joined from 018_ElvaRoWPFChartingMVVM/src/Views/View3D/View3D.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using ElvaRo.RenderingDefinitions;
using System.Linq.Expressions;
using System.Windows.Media.Media3D;
using System.Windows;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// Event data for a built mesh. Mesh stays null until the sender assigns it, and X, Y and Z are
    /// the coordinate arrays handed over with it.
    /// </summary>
    public class GeometryConstructedEventArgs : ChartEventArgs
    {
        public MeshModel Mesh;
        public float[] X;
        public float[] Y;
        public float[] Z;

        public GeometryConstructedEventArgs()
        {
            Mesh = null;
        }
    }
}
