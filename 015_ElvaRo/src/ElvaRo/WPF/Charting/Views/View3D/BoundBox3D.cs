// BoundBox3D: View3DBase.GetViewBoundBox and the 3D axis pass use it.
using SharpDX;

namespace ElvaRo.WPF.Charting.Views.View3D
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
