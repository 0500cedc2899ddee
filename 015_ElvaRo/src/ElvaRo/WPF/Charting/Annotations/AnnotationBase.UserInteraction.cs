// AnnotationBase: the user-interaction virtuals that 015's annotations override, joined from
// 016_ElvaRo/src/WPF/BindableCharting/Annotations/AnnotationBase.8.cs (the joined 018 copy holds none).
// The 016 nib handlers also set a selected state that this flavour's DraggableObject does not hold.

namespace ElvaRo.WPF.Charting.Annotations
{
    public abstract partial class AnnotationBase
    {
        /// <summary>
        /// Detects and returns the index of the actual sweep axis page, over which the specified position is.
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        protected virtual int DetectPositionOverSweepPageIndex(int x)
        {
            // The base has a single page, so every position maps to page 0.
            return(0);
        }

        /// <summary>
        /// Resets the current mouse wheel changing state in FreeHand and Zoom interaction modes.
        /// </summary>
        protected virtual void ResetWheelState() {}

        /// <summary>
        /// Adjusts the location axis value by user
        /// on the actual sweep axis page, on which the mouse-over position is.
        /// </summary>
        /// <param name="sweepPageIndex"></param>
        protected virtual void AdjustLocationAxisValueByUser(int sweepPageIndex) { }

        /// <summary>
        /// Handles mouse wheel state changes in FreeHand and Zoom interaction modes.
        /// </summary>
        protected virtual void HandleWheelStateChanged(int change, UserInteractiveDeviceEventType eventType) { }

        /// <summary>
        /// Moves the target location point by user in OnMouseMove event handler.
        /// </summary>
        protected virtual void MoveTargetLocationByUser(float x, float y, PointFloat buttonDownFromTargetRenderCenter) { }

        /// <summary>
        /// Moves the anchor by user in OnMouseMove event handler.
        /// </summary>
        protected virtual void MoveValueLocationByUser(float x, float y, PointFloat pnRenderLocationCoordOnButtonDown) { }

        /// <summary>
        /// Handles the situation when the user is over a resize nib.
        /// </summary>
        protected virtual void HandleUserOverResizeNib()
        {
            m_interactionState = InteractionState.Resize;
        }

        /// <summary>
        /// Handles the situation when the mouse is over a white resize rect.
        /// </summary>
        protected virtual void HandleUserOverTargetNib()
        {
            m_interactionState = InteractionState.Selecting;
        }
    }
}
