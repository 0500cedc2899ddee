/*
 * Builds and caches the vertex positions that the 3D data cursor uses for its hair-cross lines.
 * The owning DataCursor3D first calls CalculateVerticesForAxesIndicators with the hit value, which
 * stores the center and the indicator sizes and marks every slot stale. It then asks
 * PreRenderPointIndex for each slot it needs and reads the result with GetPoint. A slot is
 * computed at most once per reset. Its position comes from the axes of the cursor's hit node, is
 * converted through the view and pushed toward the camera, and a status flag keeps it valid until
 * the next reset.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Axes;
using SharpDX;
using System;

namespace ElvaRo.WinForms.Charting.DataCursor
{
    public partial class DataCursor3D
    {
        /// <summary>
        /// Child node of the cursor that holds nineteen cached points, one per VERTEX_REF_* slot,
        /// all derived from the last hit value and the axis ranges of the hit node.
        /// </summary>
        internal class VertexDraw_AxisIndicators : ChartNode
        {
            /// <summary>
            /// Slot indices into the two arrays below. Slot 0 is the hit value itself, slots 1 to 6
            /// move one coordinate to an axis end, and slots 7 to 18 move two coordinates to a pair
            /// of axis ends. The hair-cross code in DataCursor3D uses these numbers as literals, so
            /// renumbering would break it.
            /// </summary>
            internal const int VERTEX_REF_BASE = 0;
            internal const int VERTEX_REF_Y_HIGH = 1;
            internal const int VERTEX_REF_Y_LOW = 2;
            internal const int VERTEX_REF_Z_LOW = 3;
            internal const int VERTEX_REF_Z_HIGH = 4;
            internal const int VERTEX_REF_X_LOW = 5;
            internal const int VERTEX_REF_X_HIGH = 6;
            internal const int VERTEX_REF_X_LOW_Z_LOW = 7;
            internal const int VERTEX_REF_X_HIGH_Z_LOW = 8;
            internal const int VERTEX_REF_Y_HIGH_Z_LOW = 9;
            internal const int VERTEX_REF_Y_LOW_Z_LOW = 10;
            internal const int VERTEX_REF_X_LOW_Z_HIGH = 11;
            internal const int VERTEX_REF_X_HIGH_Z_HIGH = 12;
            internal const int VERTEX_REF_Y_HIGH_Z_HIGH = 13;
            internal const int VERTEX_REF_Y_LOW_Z_HIGH = 14;
            internal const int VERTEX_REF_X_LOW_Y_HIGH = 15;
            internal const int VERTEX_REF_X_HIGH_Y_HIGH = 16;
            internal const int VERTEX_REF_X_LOW_Y_LOW = 17;
            internal const int VERTEX_REF_X_HIGH_Y_LOW = 18;

            /// <summary>
            /// Cached positions indexed by VERTEX_REF_*. A slot's value means something only while
            /// its status flag is true.
            /// </summary>
            [NonSerialized]
            internal Vector3[] m_originalScreenCoordinates = null;
            /// <summary>
            /// Validity flag per slot. CalculateVerticesForAxesIndicators clears it and
            /// PreRenderPointIndex sets it when it computes that slot.
            /// </summary>
            [NonSerialized]
            internal bool[] m_currentScreenCoordinateStatus = null;

            [NonSerialized]
            private Views.View3D.View3D m_view3D = null;

            /// <summary>
            /// Hit value and indicator sizes captured at the last reset; every slot computed
            /// afterwards is derived from them.
            /// </summary>
            [NonSerialized]
            private PointDouble3D m_ptCenter = new PointDouble3D(0, 0, 0);
            [NonSerialized]
            private double m_dWidth = 0;
            /// <summary>
            /// Holds the indicator length passed to the reset; it serves as the offset for the
            /// corner slots when labels are drawn inside.
            /// </summary>
            [NonSerialized]
            private double m_dScreenWidth = 0;

            public VertexDraw_AxisIndicators(IChartNode owner)
                : base(owner)
            {
                // Resolves the view through the owning cursor's parent. If that parent is not a
                // View3D, the field stays null until ChangeParentChartNode resolves it again.
                m_view3D = (m_Parent as DataCursor3D).m_Parent as Views.View3D.View3D;

                // The size matches the nineteen VERTEX_REF_* slots, 0 through 18.
                int iCount = 19;
                m_originalScreenCoordinates = new Vector3[iCount];
                m_currentScreenCoordinateStatus = new bool[iCount];
            }
            internal override bool ChangeParentChartNode(IChartNodeInt owner)
            {
                bool bDirty = base.ChangeParentChartNode(owner);

                // Re-reads the view after reparenting so later conversions use the cursor's
                // current view.
                PreSerialize((m_Parent as DataCursor3D).m_Parent as Views.View3D.View3D);

                return bDirty;
            }

            private void PreSerialize(Views.View3D.View3D view3D)
            {
                this.m_view3D = view3D;
            }

            /// <summary>
            /// Reset entry point. It stores the new center and sizes and marks every slot stale, so
            /// the following PreRenderPointIndex calls recompute each requested slot instead of
            /// returning positions from the previous hit.
            /// </summary>
            internal void CalculateVerticesForAxesIndicators(PointDouble3D ptCenter, double dIndicatorLength, double dIndicatorWidth)
            {
                m_ptCenter = ptCenter;
                m_dScreenWidth = dIndicatorLength;
                m_dWidth = dIndicatorWidth;

                for (int i = 0; i < m_currentScreenCoordinateStatus.Length; ++i)
                {
                    m_currentScreenCoordinateStatus[i] = false;
                }
            }

            internal void PreRenderPointIndex(int idx)
            {
                // A slot already computed since the last reset is skipped. The hair cross requests
                // some indices twice, and each is computed only once.
                if (!m_currentScreenCoordinateStatus[idx])
                {
                    DataCursor3D cursor = m_Parent as DataCursor3D;
                    // Offset for the two-axis corner slots: the indicator length when labels are
                    // shown and drawn inside, otherwise 0. With length 5 and both flags on,
                    // VERTEX_REF_X_LOW_Z_LOW is shifted +5 on Z and VERTEX_REF_X_LOW_Z_HIGH is
                    // shifted −5.
                    double labelOffset = (cursor.m_bLabelIndicatorInside && cursor.m_bShowLabels) ? m_dScreenWidth : 0;
                    AxisX3D ax;
                    AxisY3D ay;
                    AxisZ3D az;
                    cursor.GetAxes(cursor.m_hitTestInfo.m_nodeInCursorHitTest, out ax, out ay, out az);
                    // Low and high follow the axis direction. With minimum 0, maximum 100 and
                    // m_bReversed set, dLowX is 100 and dHighX is 0.
                    double dLowX = ax.m_bReversed ? ax.m_dMaximum : ax.m_dMinimum;
                    double dHighX = ax.m_bReversed ? ax.m_dMinimum : ax.m_dMaximum;
                    double dLowY = ay.m_bReversed ? ay.m_dMaximum : ay.m_dMinimum;
                    double dHighY = ay.m_bReversed ? ay.m_dMinimum : ay.m_dMaximum;
                    double dLowZ = az.m_bReversed ? az.m_dMaximum : az.m_dMinimum;
                    double dHighZ = az.m_bReversed ? az.m_dMinimum : az.m_dMaximum;
                    switch (idx)
                    {
                        case VERTEX_REF_BASE: CalculateVerticesForBaseAxesIndicators(idx, m_ptCenter);
                            break;
                        case VERTEX_REF_Y_HIGH: CalculateVerticesForAxesIndicators(idx, m_ptCenter.X, dHighY, m_ptCenter.Z);
                            break;
                        case VERTEX_REF_Y_LOW: CalculateVerticesForAxesIndicators(idx, m_ptCenter.X, dLowY, m_ptCenter.Z);
                            break;
                        case VERTEX_REF_Z_LOW: CalculateVerticesForAxesIndicators(idx, m_ptCenter.X, m_ptCenter.Y, dLowZ);
                            break;
                        case VERTEX_REF_Z_HIGH: CalculateVerticesForAxesIndicators(idx, m_ptCenter.X, m_ptCenter.Y, dHighZ);
                            break;
                        case VERTEX_REF_X_LOW: CalculateVerticesForAxesIndicators(idx, dLowX, m_ptCenter.Y, m_ptCenter.Z);
                            break;
                        case VERTEX_REF_X_HIGH: CalculateVerticesForAxesIndicators(idx, dHighX, m_ptCenter.Y, m_ptCenter.Z);
                            break;

                        // Corner slots at the Z ends get the offset on Z, positive at the low end
                        // and negative at the high end. The X-Y corners further down get it on X
                        // in the same way.
                        case VERTEX_REF_X_LOW_Z_LOW: CalculateVerticesForAxesIndicators(idx, dLowX, m_ptCenter.Y, dLowZ, 0, 0, labelOffset);
                            break;
                        case VERTEX_REF_X_HIGH_Z_LOW: CalculateVerticesForAxesIndicators(idx, dHighX, m_ptCenter.Y, dLowZ, 0, 0, labelOffset);
                            break;
                        case VERTEX_REF_Y_HIGH_Z_LOW: CalculateVerticesForAxesIndicators(idx, m_ptCenter.X, dHighY, dLowZ, 0, 0, labelOffset);
                            break;
                        case VERTEX_REF_Y_LOW_Z_LOW: CalculateVerticesForAxesIndicators(idx, m_ptCenter.X, dLowY, dLowZ, 0, 0, labelOffset);
                            break;
                        case VERTEX_REF_X_LOW_Z_HIGH: CalculateVerticesForAxesIndicators(idx, dLowX, m_ptCenter.Y, dHighZ, 0, 0, -labelOffset);
                            break;
                        case VERTEX_REF_X_HIGH_Z_HIGH: CalculateVerticesForAxesIndicators(idx, dHighX, m_ptCenter.Y, dHighZ, 0, 0, -labelOffset);
                            break;
                        case VERTEX_REF_Y_HIGH_Z_HIGH: CalculateVerticesForAxesIndicators(idx, m_ptCenter.X, dHighY, dHighZ, 0, 0, -labelOffset);
                            break;
                        case VERTEX_REF_Y_LOW_Z_HIGH: CalculateVerticesForAxesIndicators(idx, m_ptCenter.X, dLowY, dHighZ, 0, 0, -labelOffset);
                            break;
                        case VERTEX_REF_X_LOW_Y_HIGH: CalculateVerticesForAxesIndicators(idx, dLowX, dHighY, m_ptCenter.Z, labelOffset);
                            break;
                        case VERTEX_REF_X_HIGH_Y_HIGH: CalculateVerticesForAxesIndicators(idx, dHighX, dHighY, m_ptCenter.Z, -labelOffset);
                            break;
                        case VERTEX_REF_X_LOW_Y_LOW: CalculateVerticesForAxesIndicators(idx, dLowX, dLowY, m_ptCenter.Z, labelOffset);
                            break;
                        case VERTEX_REF_X_HIGH_Y_LOW: CalculateVerticesForAxesIndicators(idx, dHighX, dLowY, m_ptCenter.Z, -labelOffset);
                            break;
                    }
                }
            }

            /// <summary>
            /// Converts the value triple with the hit node's axes and moves it toward the camera by
            /// the cursor's height ratio. It then adds the per-component offsets, stores the result
            /// and marks the slot valid. The offsets are added after the camera move, so they act
            /// in converted coordinates, not in axis units.
            /// </summary>
            private void CalculateVerticesForAxesIndicators(int idx, double dValueX, double dValueY, double dValueZ, double dPlus = 0, double dPlusY = 0, double dPlusZ = 0)
            {
                DataCursor3D cursor = m_Parent as DataCursor3D;
                AxisX3D ax;
                AxisY3D ay;
                AxisZ3D az;
                cursor.GetAxes(cursor.m_hitTestInfo.m_nodeInCursorHitTest, out ax, out ay, out az);
                Vector3 vPosition = m_view3D.Point3DToCoordW(ax, ay, az, dValueX, dValueY, dValueZ);
                vPosition = m_view3D.MoveTowardsCamera(vPosition, cursor.m_fHeightAxisIndicatorRatio);
                vPosition.X += (float)dPlus;
                vPosition.Y += (float)dPlusY;
                vPosition.Z += (float)dPlusZ;
                m_originalScreenCoordinates[idx] = vPosition;
                m_currentScreenCoordinateStatus[idx] = true;
            }

            /// <summary>
            /// Returns the stored slot without checking its flag, so PreRenderPointIndex must run
            /// for that index first.
            /// </summary>
            internal Vector3 GetPoint(int idx)
            {
                return m_originalScreenCoordinates[idx];
            }

            internal bool GetPointIndexStatus(int idx)
            {
                return m_currentScreenCoordinateStatus[idx];
            }

            //Calculate vertices for render.
            private void CalculateVerticesForBaseAxesIndicators(int Idx, PointDouble3D ptCenter)
            {
                // Slot 0 is the hit value itself, with no offset.
                CalculateVerticesForAxesIndicators(Idx, ptCenter.X, ptCenter.Y, ptCenter.Z, 0, 0, 0);
            }
        }
    }
}
