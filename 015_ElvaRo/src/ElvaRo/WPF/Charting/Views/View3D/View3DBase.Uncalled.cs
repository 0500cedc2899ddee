// View3DBase: a member that nothing calls: the PointFloat3D overload of MoveTowardsCamera, moved
// verbatim from View3DBase.cs (the 017 join). Every caller in any part passes a Vector3 or Vector3[] (the other two overloads),
// and its converter Utils.ToPointFloat3D is declared in no part. Kept out of the build (exclude.txt); the README names it as an
// uncalled member on names no part declares.
using ElvaRo.RenderingDefinitions;
using SharpDX;

namespace ElvaRo.WPF.Charting.Views.View3D
{
    public abstract partial class View3DBase : ViewBase
    {
        /// <summary>Returns the point moved towards the camera by the given distance.</summary>
        internal PointFloat3D MoveTowardsCamera(PointFloat3D point, float distance)
        {
            Vector3 tVector = m_camera.cameraLocation - ElvaRo.Common.InternalExtensions.InternalExtensions.ToVector3(point);
            tVector.Normalize();
            return point + Utils.ToPointFloat3D(tVector * distance);
        }
    }
}
