// BoundBox3D: its callers are View3DBase.GetViewBoundBox and the 3D axis pass.
using SharpDX;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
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
    }
}
