// ViewXY's drag-state field and the ZoomState enum, which 008's ViewXY pieces use (as natqq, itxdb) and no 008 file declares:
// the field holds 008's own MouseTrackingState (ViewXY.16.cs); the enum is joined from 016's ViewXY.14.cs (ZoomState),
// whose ZoomingInfo is MouseTrackingState under other names.
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    public partial class ViewXY
    {
        internal MouseTrackingState m_zoomingInfo;

        // declared nowhere; ViewBase.cs:778 sets it when a visible data cursor takes the mouse move; no part reads it (016 has no such statement), so false.
        internal bool m_bMouseHandledByCrosshair;

        /// <summary>
        /// Phase of an interactive zoom. Idle is the first member, so it is also the default value
        /// of a ZoomState field.
        /// </summary>
        internal enum ZoomState
        {
            Idle,
            ZoomingIn,
            ZoomingOut
        }
    }
}
