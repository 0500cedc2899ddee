// ViewXY's drag-state field and the ZoomState enum, which ViewXY's code uses (as natqq, itxdb): the field holds
// MouseTrackingState (ViewXY.Properties.cs); ZoomingInfo is MouseTrackingState under other names.
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    public partial class ViewXY
    {
        internal MouseTrackingState m_zoomingInfo;

        // ViewBase.cs:778 sets it when a visible data cursor takes the mouse move; nothing reads it, so false.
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
