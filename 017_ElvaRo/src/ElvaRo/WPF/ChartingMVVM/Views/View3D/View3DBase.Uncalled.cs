// Out of the build: first-commit members of View3DBase.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using SharpDX;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	public abstract partial class View3DBase
	{
        /// <summary>
        /// Adjusts the Z target of the selected annotation by mouse wheel input.
        /// </summary>
        /// <param name="actionType">Device action type.</param>
        /// <param name="inputKind">Device input kind.</param>
        /// <param name="inputState">Device input state.</param>
        internal void HandleDeviceWheelInput(DeviceActionType actionType, DeviceInputKind inputKind, DeviceInputState inputState)
        {
            // Wheel input adjusting an annotation is ignored while rotating.
            if (m_bRotationInProgress)
                return;
            if (inputKind == DeviceInputKind.MouseWheel)
            {
                #region MouseWheel
                if (actionType == DeviceActionType.WheelUp)
                {
                    AdjustSelectedAnnotationTargetZ(1);
                }
                else if (actionType == DeviceActionType.WheelDown)
                {
                    AdjustSelectedAnnotationTargetZ(-1);
                }

                #endregion
            }
        }
	
		// ZoomToFitOrthographic (first commit)
        private void ZoomToFitOrthographic()
        {
            if (CheckIfInvalidRefAndComplain(m_camera))
                return;

            Matrix tViewMatrix = m_camera.m_viewMtx;
            Vector3 vRight = tViewMatrix.Column1.ToNormalVector3();
            Vector3 vUp = tViewMatrix.Column2.ToNormalVector3();
            Vector3 vForward = tViewMatrix.Column3.ToNormalVector3();

            Vector3[] directions =
            {
                -vRight,
                 vUp,
                 vRight,
                -vUp
            };

            Vector3 vTarget = m_camera.m_target.ToVector3();

            float[] fResult;
            if (!TryCalcHitDistances(directions, out fResult))
            {
                HandleChartMessage(MessageSeverity.Warning, MessageType.CantCompleteOperation, StringTable.Get(53572), null, false, null, null);
                return;
            }

            DebugLog.AssertEqual(fResult.Length, 4, StringTable.Get(53249));

            // The view area spans from the farthest point on the left to the farthest on the
            // right, and from top to bottom. Example: distances 10 left and 30 right give a width
            // of 40.
            PointFloat vViewArea = new PointFloat(fResult[0] + fResult[2], fResult[1] + fResult[3]);
            PointFloat vPaddingShift = new PointFloat();

            Thickness zoomPadding = GetZoomPadding();
            PointFloat zoomMarginsF = Utils.ThicknessSums(zoomPadding);

            if (zoomMarginsF.Y > 0 || zoomMarginsF.X > 0)
            {
                //Resize view area by the zoom padding
                PointFloat vOriginal = vViewArea;
                // The area is enlarged by the back-area to zoom-area size ratio, so that after
                // padding the data still fills the smaller zoom area.
                vViewArea /= Utils.GetSize(m_rectZoomPadArea) / Utils.GetSize(m_rectfMarginArea);

                PointFloat vPaddingRatio = new PointFloat((float)(zoomMarginsF.X == 0 ? 0 : zoomPadding.Right / zoomMarginsF.X), (float)(zoomMarginsF.Y == 0 ? 0 : zoomPadding.Top / zoomMarginsF.Y));
                // The target is shifted by the share of the growth belonging to the right and top
                // padding. With equal padding on both sides, the shift is half the growth.
                vPaddingShift = (vViewArea - vOriginal) * vPaddingRatio;
            }

            // The offset recentres the target between the extremes. Example: left 10, right 30,
            // width 40 gives an offset of 30 - 20 = 10 along the right axis.
            Vector3 vOffsetHorizontal = vRight * (fResult[2] - vViewArea.X / 2f + vPaddingShift.X);
            Vector3 vOffsetVertical = vUp * (fResult[1] - vViewArea.Y / 2f + vPaddingShift.Y);

            // Calculate view distance from goal view area (the orthographic projection clip area)
            float workVDistance = m_camera.OrthographicViewAreaToDistance(new SizeFloat(vViewArea.X, vViewArea.Y));

            // Only the target's component in the screen plane is kept from the old target. Depth
            // along the forward axis is replaced by the computed view distance.
            Vector3 newTarget = vOffsetHorizontal + vOffsetVertical + Utils.ProjectOnPlane(vTarget, vForward);
            Vector3 newPos = newTarget + vForward * -workVDistance;
            m_camera.SetCameraView(newPos, newTarget, new Vector3());

            if (m_camera.m_eProjection == ProjectionType.OrthographicLegacy)
            {
                // Also zoom it to pixel scale
                float fMinimumMarginPixels = Utils.GetMinSide(m_rectfMarginArea);
                // The target scale is 200 units multiplied by the smaller side of the back area in
                // pixels. Legacy orthographic zoom works on the dimensions, so it is applied on
                // top of the camera move.
                PointFloat vTargetPixelScale = new PointFloat(200f, 200f);
                MathRoutines.Scale(ref vTargetPixelScale, fMinimumMarginPixels);

                PointFloat zoomRatio = vTargetPixelScale / vViewArea;
                float fbyScale = Math.Min(zoomRatio.X, zoomRatio.Y);
                // The direction is positive for any positive ratio, so the dimensions are
                // multiplied by the ratio.
                ZoomByDimensions(fbyScale, fbyScale > 0 ? 1 : -1);
            }
        }

        internal override void ResetUserInteraction()
        {
            base.ResetUserInteraction();
            m_userInteractiveDeviceAction = UserInteractiveDeviceButtonAction3D.None;
            m_bRotationInProgress = false;
        }


        /// <summary>Returns the point moved towards the camera by the given distance.</summary>
        internal PointFloat3D MoveTowardsCamera(PointFloat3D point, float distance)
        {
            Vector3 tVector = m_camera.m_vLocation - Utils.ToVector3(point);
            tVector.Normalize();
            return point + Utils.ToPointFloat3D(tVector * distance);
        }
}
}
