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
	
        internal PointFloat3DWithIndex[] PointAxesValuesObjectToCoordW(PointLineSeries3D series)
        {
            if (series == null)
                return null; //Series not added to chart --> can't calculate

            Axis3DBase xAxis = series.m_axisX;
            Axis3DBase yAxis = series.m_axisY;
            Axis3DBase zAxis = series.m_axisZ;

            bool bIsDataBreaking = series.IsDataBreakingEnabled();
            bool bIsDataBreakingModeNan = false;
            double dDataBreakingValue = 0;
            if (bIsDataBreaking)
            {
                bIsDataBreakingModeNan = series.m_dataBreaking.m_bValueIsNaN;
                dDataBreakingValue = series.m_dataBreaking.m_dValue;
            }

            // A series with no points returns null, not an empty array. Callers must handle both
            // null cases.
            if (series.PointCount < 1)
                return null;

            double dXAxisFactor = 0d;
            if ((xAxis.m_dMaximum - xAxis.m_dMinimum) != 0d)
                dXAxisFactor = m_dimensions.m_dWidth / (xAxis.m_dMaximum - xAxis.m_dMinimum);

            double dYAxisFactor = 0;
            if (yAxis.m_dMaximum - yAxis.m_dMinimum != 0)
                dYAxisFactor = m_dimensions.m_dHeight / (yAxis.m_dMaximum - yAxis.m_dMinimum);

            double dZAxisFactor = 0;
            if (zAxis.m_dMaximum - zAxis.m_dMinimum != 0)
                dZAxisFactor = m_dimensions.m_dDepth / (zAxis.m_dMaximum - zAxis.m_dMinimum);

            int iMaxCount = series.PointCount;

            int iClosedSeriesPointToAdd;
            if (series.m_bClosedLine && 3 <= iMaxCount)
                iClosedSeriesPointToAdd = 1;
            else
                iClosedSeriesPointToAdd = 0;

            // The array is sized for every point plus one closing point. With data breaking,
            // skipped points leave unused slots, and those are trimmed at the end.
            PointFloat3DWithIndex[] result = new PointFloat3DWithIndex[iMaxCount + iClosedSeriesPointToAdd];

            if (bIsDataBreaking)
            {
                int iVoroinoiI = 0;

                #region Calc points with data breaking
                //Loop all points
                for (int pointIndex = 0; pointIndex < iMaxCount; pointIndex++)
                {
                    double dTempX = 0, dTempY = 0, dTempZ = 0;

                    switch (series.m_pointsType)
                    {
                        case PointsType3D.Points:
                            if (series.m_points != null && series.m_points.Length > pointIndex)
                            {
                                dTempX = series.m_points[pointIndex].X;
                                dTempY = series.m_points[pointIndex].Y;
                                dTempZ = series.m_points[pointIndex].Z;
                            }
                            break;
                        case PointsType3D.CompactPoints:
                            if (series.m_pointsCompact != null && series.m_pointsCompact.Length > pointIndex)
                            {
                                dTempX = series.m_pointsCompact[pointIndex].X;
                                dTempY = series.m_pointsCompact[pointIndex].Y;
                                dTempZ = series.m_pointsCompact[pointIndex].Z;
                            }
                            break;
                        case PointsType3D.CompactPointsColor:
                            if (series.m_pointsCompactColored != null && series.m_pointsCompactColored.Length > pointIndex)
                            {
                                dTempX = series.m_pointsCompactColored[pointIndex].X;
                                dTempY = series.m_pointsCompactColored[pointIndex].Y;
                                dTempZ = series.m_pointsCompactColored[pointIndex].Z;
                            }
                            break;
                    }

                    if (
                        ((bIsDataBreakingModeNan && ChartTools.IsNaN(dTempX) == true)
                        || (bIsDataBreakingModeNan && ChartTools.IsNaN(dTempY) == true)
                        || (bIsDataBreakingModeNan && ChartTools.IsNaN(dTempZ) == true))
                        || ((bIsDataBreakingModeNan == false && dTempX == dDataBreakingValue) || (bIsDataBreakingModeNan == false && dTempY == dDataBreakingValue) || (bIsDataBreakingModeNan == false && dTempZ == dDataBreakingValue))
                        )
                    {
                        // The closing point is added only when both the first and last points are
                        // drawn. If either is a break value, the line strip is open at that end,
                        // so nothing is appended.
                        if (0 < iClosedSeriesPointToAdd && (pointIndex == 0 || pointIndex == iMaxCount - 1))
                            iClosedSeriesPointToAdd = 0; //Do not add anymore index points, because this is the end or origin of linestrip which is breaking data
                    }
                    else
                    {
                        //X
                        if (xAxis.m_scaleType == ScaleType.Linear)
                        {
                            //Check if axis is reversed 
                            if (xAxis.m_bReversed)
                                result[iVoroinoiI].X = (float)(m_dimensions.m_dWidth / 2d - ((dTempX - xAxis.m_dMinimum) * dXAxisFactor));
                            else
                                result[iVoroinoiI].X = (float)(-m_dimensions.m_dWidth / 2d + ((dTempX - xAxis.m_dMinimum) * dXAxisFactor));
                        }
                        else
                        {
                            result[iVoroinoiI].X = xAxis.AxisValueToCoord(dTempX, m_dimensions.m_dWidth);
                        }
                        //Y
                        if (yAxis.m_scaleType == ScaleType.Linear)
                        {
                            if (yAxis.m_bReversed)
                                result[iVoroinoiI].Y = (float)(m_dimensions.m_dHeight / 2d - ((dTempY - yAxis.m_dMinimum) * dYAxisFactor));
                            else
                                result[iVoroinoiI].Y = (float)(-m_dimensions.m_dHeight / 2d + ((dTempY - yAxis.m_dMinimum) * dYAxisFactor));
                        }
                        else
                        {
                            result[iVoroinoiI].Y = yAxis.AxisValueToCoord(dTempY, m_dimensions.m_dHeight);
                        }
                        //Z
                        if (zAxis.m_scaleType == ScaleType.Linear)
                        {
                            if (zAxis.m_bReversed)
                                result[iVoroinoiI].Z = (float)(m_dimensions.m_dDepth / 2d - ((dTempZ - zAxis.m_dMinimum) * dZAxisFactor));
                            else
                                result[iVoroinoiI].Z = (float)(-m_dimensions.m_dDepth / 2d + ((dTempZ - zAxis.m_dMinimum) * dZAxisFactor));
                        }
                        else
                        {
                            result[iVoroinoiI].Z = zAxis.AxisValueToCoord(dTempZ, m_dimensions.m_dDepth);
                        }

                        result[iVoroinoiI].Index = pointIndex;
                        iVoroinoiI++;
                    }
                }

                if (0 < iClosedSeriesPointToAdd)
                {
                    // The closing point copies result[0], the first point that was kept, not
                    // necessarily source point 0. Closing points carry Index 0 from default
                    // initialisation.
                    result[iVoroinoiI].X = result[0].X;
                    result[iVoroinoiI].Y = result[0].Y;
                    result[iVoroinoiI].Z = result[0].Z;
                    iVoroinoiI++;
                }

                // Example: 5 points, closed line, one break in the middle. The array holds 6
                // slots, 4 points are kept and 1 closing point is added, so it is resized to 5.
                if (result.Length != iVoroinoiI)
                    Array.Resize(ref result, iVoroinoiI);

                return result;
                #endregion
            }

            //No data breaking, every point is converted
            Action<int> calcPoint = pointIndex =>
            {
                result[pointIndex].Index = pointIndex;

                double dTempX = 0, dTempY = 0, dTempZ = 0;

                switch (series.m_pointsType)
                {
                    case PointsType3D.Points:
                        if (series.m_points != null && series.m_points.Length > pointIndex)
                        {
                            dTempX = series.m_points[pointIndex].X;
                            dTempY = series.m_points[pointIndex].Y;
                            dTempZ = series.m_points[pointIndex].Z;
                        }
                        break;
                    case PointsType3D.CompactPoints:
                        if (series.m_pointsCompact != null && series.m_pointsCompact.Length > pointIndex)
                        {
                            dTempX = series.m_pointsCompact[pointIndex].X;
                            dTempY = series.m_pointsCompact[pointIndex].Y;
                            dTempZ = series.m_pointsCompact[pointIndex].Z;
                        }
                        break;
                    case PointsType3D.CompactPointsColor:
                        if (series.m_pointsCompactColored != null && series.m_pointsCompactColored.Length > pointIndex)
                        {
                            dTempX = series.m_pointsCompactColored[pointIndex].X;
                            dTempY = series.m_pointsCompactColored[pointIndex].Y;
                            dTempZ = series.m_pointsCompactColored[pointIndex].Z;
                        }
                        break;
                }

                //X
                if (xAxis.m_scaleType == ScaleType.Linear)
                {
                    if (xAxis.m_bReversed)
                        result[pointIndex].X = (float)(m_dimensions.m_dWidth / 2d - ((dTempX - xAxis.m_dMinimum) * dXAxisFactor));
                    else
                        result[pointIndex].X = (float)(-m_dimensions.m_dWidth / 2d + ((dTempX - xAxis.m_dMinimum) * dXAxisFactor));
                }
                else
                {
                    result[pointIndex].X = xAxis.AxisValueToCoord(dTempX, m_dimensions.m_dWidth);
                }
                //Y
                if (yAxis.m_scaleType == ScaleType.Linear)
                {
                    if (yAxis.m_bReversed)
                        result[pointIndex].Y = (float)(m_dimensions.m_dHeight / 2d - ((dTempY - yAxis.m_dMinimum) * dYAxisFactor));
                    else
                        result[pointIndex].Y = (float)(-m_dimensions.m_dHeight / 2d + ((dTempY - yAxis.m_dMinimum) * dYAxisFactor));
                }
                else
                {
                    result[pointIndex].Y = yAxis.AxisValueToCoord(dTempY, m_dimensions.m_dHeight);
                }
                //Z
                if (zAxis.m_scaleType == ScaleType.Linear)
                {
                    if (zAxis.m_bReversed)
                        result[pointIndex].Z = (float)(m_dimensions.m_dDepth / 2d - ((dTempZ - zAxis.m_dMinimum) * dZAxisFactor));
                    else
                        result[pointIndex].Z = (float)(-m_dimensions.m_dDepth / 2d + ((dTempZ - zAxis.m_dMinimum) * dZAxisFactor));
                }
                else
                {
                    result[pointIndex].Z = zAxis.AxisValueToCoord(dTempZ, m_dimensions.m_dDepth);
                }

                result[pointIndex].Index = pointIndex;
            };

            // Parallel.For is used only above 100000 points, where the work outweighs thread
            // scheduling. Each index writes only its own slot, so no locking is needed.
            if (100000 < iMaxCount)
                Parallel.For(0, iMaxCount, ParallelSettings.Options, calcPoint);
            else
                for (int i = 0; i < iMaxCount; ++i)
                    calcPoint.Invoke(i);

            if (0 < iClosedSeriesPointToAdd)
            {
                result[result.Length - 1].X = result[0].X;
                result[result.Length - 1].Y = result[0].Y;
                result[result.Length - 1].Z = result[0].Z;
            }

            return result;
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
