// The change callbacks of View3D's axis, wall, clipping, collection and frame box dependency properties (View3D.DependencyProperties.cs
// registers them), in this view's own form (BarViewOptionsChanged, LegendBoxChanged): an unchanged value returns at
// once, otherwise the view's setter in View3D.Components.cs takes the value and the chart is invalidated.
using System.Windows;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.WPF.BindableCharting.Annotations;

namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
    public partial class View3D
    {
        private static void XAxisPrimary3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            AxisX3D axis = (AxisX3D)e.NewValue;
            // Setting the same axis again is ignored and causes no redraw.
            if (view3D.m_XAxisPrimary3D == axis)
                return;
            view3D.SetXAxisPrimary3D(axis);
            view3D.InvalidateChart();
        }

        private static void XAxisSecondary3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            AxisX3D axis = (AxisX3D)e.NewValue;
            // Setting the same axis again is ignored and causes no redraw.
            if (view3D.m_XAxisSecondary3D == axis)
                return;
            view3D.SetXAxisSecondary3D(axis);
            view3D.InvalidateChart();
        }

        private static void YAxisPrimary3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            AxisY3D axis = (AxisY3D)e.NewValue;
            // Setting the same axis again is ignored and causes no redraw.
            if (view3D.m_YAxisPrimary3D == axis)
                return;
            view3D.SetYAxisPrimary3D(axis);
            view3D.InvalidateChart();
        }

        private static void YAxisSecondary3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            AxisY3D axis = (AxisY3D)e.NewValue;
            // Setting the same axis again is ignored and causes no redraw.
            if (view3D.m_YAxisSecondary3D == axis)
                return;
            view3D.SetYAxisSecondary3D(axis);
            view3D.InvalidateChart();
        }

        private static void ZAxisPrimary3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            AxisZ3D axis = (AxisZ3D)e.NewValue;
            // Setting the same axis again is ignored and causes no redraw.
            if (view3D.m_ZAxisPrimary3D == axis)
                return;
            view3D.SetZAxisPrimary3D(axis);
            view3D.InvalidateChart();
        }

        private static void ZAxisSecondary3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            AxisZ3D axis = (AxisZ3D)e.NewValue;
            // Setting the same axis again is ignored and causes no redraw.
            if (view3D.m_ZAxisSecondary3D == axis)
                return;
            view3D.SetZAxisSecondary3D(axis);
            view3D.InvalidateChart();
        }

        private static void WallOnLeftChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            WallYZ wall = (WallYZ)e.NewValue;
            // Only an identical non-null wall is skipped; null always reaches the setter, which
            // creates a default wall.
            if (view3D.m_wallLeft == wall && wall != null)
                return;
            view3D.SetWallOnLeft(wall);
            view3D.InvalidateChart();
        }

        private static void WallOnRightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            WallYZ wall = (WallYZ)e.NewValue;
            // Only an identical non-null wall is skipped; null always reaches the setter, which
            // creates a default wall.
            if (view3D.m_wallRight == wall && wall != null)
                return;
            view3D.SetWallOnRight(wall);
            view3D.InvalidateChart();
        }

        private static void WallOnBackChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            WallXY wall = (WallXY)e.NewValue;
            // Only an identical non-null wall is skipped; null always reaches the setter, which
            // creates a default wall.
            if (view3D.m_wallBack == wall && wall != null)
                return;
            view3D.SetWallOnBack(wall);
            view3D.InvalidateChart();
        }

        private static void WallOnFrontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            WallXY wall = (WallXY)e.NewValue;
            // Only an identical non-null wall is skipped; null always reaches the setter, which
            // creates a default wall.
            if (view3D.m_wallFront == wall && wall != null)
                return;
            view3D.SetWallOnFront(wall);
            view3D.InvalidateChart();
        }

        private static void WallOnTopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            WallXZ wall = (WallXZ)e.NewValue;
            // Only an identical non-null wall is skipped; null always reaches the setter, which
            // creates a default wall.
            if (view3D.m_wallTop == wall && wall != null)
                return;
            view3D.SetWallOnTop(wall);
            view3D.InvalidateChart();
        }

        private static void WallOnBottomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            WallXZ wall = (WallXZ)e.NewValue;
            // Only an identical non-null wall is skipped; null always reaches the setter, which
            // creates a default wall.
            if (view3D.m_wallBottom == wall && wall != null)
                return;
            view3D.SetWallOnBottom(wall);
            view3D.InvalidateChart();
        }

        private static void ClipContentsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            bool clip = (bool)e.NewValue;
            if (view3D.m_bClipDrawingOnAxesRange == clip)
                return;
            view3D.m_bClipDrawingOnAxesRange = clip;
            view3D.InvalidateChart();
        }

        // The collection properties go through ChartNode.HandleCollectionChange, as ViewXY's do
        // (ViewXY.Properties.cs): the old collection is unhooked, the new one hooked with its items owned
        // by this view, the view's list field updated and the chart invalidated.
        private static void LightsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            ChartNode.HandleCollectionChange<Light3DCollection, Light3D>(view3D, e.NewValue as Light3DCollection, e.OldValue as Light3DCollection, ref view3D.m_listLights, true);
        }

        private static void SurfaceMeshSeries3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            ChartNode.HandleCollectionChange<SurfaceMeshSeries3DCollection, SurfaceMeshSeries3D>(view3D, e.NewValue as SurfaceMeshSeries3DCollection, e.OldValue as SurfaceMeshSeries3DCollection, ref view3D.m_listSurfaceMeshSeries3D, true);
        }

        private static void SurfaceGridSeries3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            ChartNode.HandleCollectionChange<SurfaceGridSeries3DCollection, SurfaceGridSeries3D>(view3D, e.NewValue as SurfaceGridSeries3DCollection, e.OldValue as SurfaceGridSeries3DCollection, ref view3D.m_listSurfaceGridSeries3D, true);
        }

        private static void WaterfallSeries3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            ChartNode.HandleCollectionChange<WaterfallSeries3DCollection, WaterfallSeries3D>(view3D, e.NewValue as WaterfallSeries3DCollection, e.OldValue as WaterfallSeries3DCollection, ref view3D.m_listWaterfallSeries3D, true);
        }

        private static void PointLineSeries3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            ChartNode.HandleCollectionChange<PointLineSeries3DCollection, PointLineSeries3D>(view3D, e.NewValue as PointLineSeries3DCollection, e.OldValue as PointLineSeries3DCollection, ref view3D.m_listPointLineSeries3D, true);
        }

        private static void BarSeries3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            ChartNode.HandleCollectionChange<BarSeries3DCollection, BarSeries3D>(view3D, e.NewValue as BarSeries3DCollection, e.OldValue as BarSeries3DCollection, ref view3D.m_listBarSeries3D, true);
        }

        private static void MeshModelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            ChartNode.HandleCollectionChange<MeshModelCollection, MeshModel>(view3D, e.NewValue as MeshModelCollection, e.OldValue as MeshModelCollection, ref view3D.m_listMeshModels, true);
        }

        private static void RectanglesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            ChartNode.HandleCollectionChange<Rectangle3DCollection, Rectangle3D>(view3D, e.NewValue as Rectangle3DCollection, e.OldValue as Rectangle3DCollection, ref view3D.m_listRectangles, true);
        }

        private static void AnnotationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            ChartNode.HandleCollectionChange<Annotation3DCollection, Annotation3D>(view3D, e.NewValue as Annotation3DCollection, e.OldValue as Annotation3DCollection, ref view3D.m_listAnnotations, true);
        }

        private static void PolygonsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            ChartNode.HandleCollectionChange<Polygon3DCollection, Polygon3D>(view3D, e.NewValue as Polygon3DCollection, e.OldValue as Polygon3DCollection, ref view3D.m_listPolygons, true);
        }

        private static void FrameBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            FrameBox frameBox = (FrameBox)e.NewValue;
            if (view3D.m_frameBox == frameBox)
                return;
            view3D.m_frameBox = frameBox;
            view3D.InvalidateChart();
        }
    }
}
