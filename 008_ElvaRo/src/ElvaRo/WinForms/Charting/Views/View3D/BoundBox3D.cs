using SharpDX;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    internal class BoundBox3D
    {
        internal Vector3 LeftBottomNear;
        internal Vector3 LeftBottomFar;
        internal Vector3 LeftTopNear;
        internal Vector3 LeftTopFar;
        internal Vector3 RightBottomNear;
        internal Vector3 RightBottomFar;
        internal Vector3 RightTopNear;
        internal Vector3 RightTopFar;
        // The 3D axis pass (LightningChart.Axis3D RenderAxis3D) reads the corners under these names, in the order
        // View3DBase.GetViewBoundBox sets them (its axis-location branches confirm each: TopFront X runs fkryy-fkryz, ...).
        internal Vector3 fkryy => LeftTopNear;
        internal Vector3 fkryz => RightTopNear;
        internal Vector3 fkrza => LeftBottomNear;
        internal Vector3 fkrzb => RightBottomNear;
        internal Vector3 fkrzc => LeftTopFar;
        internal Vector3 fkrzd => RightTopFar;
        internal Vector3 fkrze => LeftBottomFar;
        internal Vector3 fkrzf => RightBottomFar;
    }
}
