// BoundBox3D: joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/Views/View3D/BoundBox3D.joined.cs (017 and 018 hold none), with this
// flavour's namespace; its caller here is View3DBase.GetViewBoundBox.
// BoundBox3D: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/Views/View3D/BoundBox3D.cs (written there from the same callers: View3DBase.GetViewBoundBox and the 3D axis pass); declared in no 015/023 file.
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
