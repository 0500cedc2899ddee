// BoundBox3D: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/Views/View3D/BoundBox3D.cs (written there from the same callers: View3DBase.GetViewBoundBox and the 3D axis pass); declared in no 015/023 file.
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
