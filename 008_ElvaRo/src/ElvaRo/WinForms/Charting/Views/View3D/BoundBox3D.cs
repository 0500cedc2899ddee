// Written from its callers (View3DBase.cs): declared nowhere in any part; only what they use.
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
    }
}
