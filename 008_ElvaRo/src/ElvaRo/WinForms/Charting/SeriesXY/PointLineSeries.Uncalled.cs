// PointLineSeries: the first-commit bodies of ClipGeometriesAtX and GetCursorSnapYPos, moved verbatim from PointLineSeries.cs: a rewrite
// on members declared nowhere (m_aPenGeometries…, GetOldestAndNewestYPixel, TrimGeometry). AxisX's scroll drop calls the two methods by these
// names; they now stand on PointLineSeriesBase with 016's bodies (SampleDataSeries' FreeDrawDataBeforeX / GetDrawDataFirstXCoord) over the
// series' draw data. Kept out of the build as repeats. Also GetDataRight, which nothing in any part calls (it reads names declared nowhere).
// The README lists this file.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting;
using ElvaRo;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Input;
using System.Windows;
using System;
using ElvaRo.WPF.BindableCharting;
namespace ElvaRo.WinForms.Charting.SeriesXY
{
public partial class PointLineSeries : ProgressiveSingleLineSeriesBase, ITrackable, ILevelTriggable, IRealtimeShiftable, IPerPointColoredSeries, IDataReader
{
        internal void ClipGeometriesAtX(Axes.AxisX axisX, double xValue)
        {
            // Each cached geometry is trimmed at the pixel of xValue. On a reversed axis the trim
            // runs the other way.
            float fCoord = axisX.ValueToCoord(xValue, false, null);
            if (m_aPenGeometries != null)
            {
                for (int i = 0; i < m_aPenGeometries.Count; i++)
                {
                    ClipGeometries(m_aPenGeometries[i].m_aGeometries, axisX.m_bReversed, fCoord);
                }
            }
            ClipGeometries(m_aFillGeometries, axisX.m_bReversed, fCoord);
            if (m_aPenGeometriesSecondIndex != null)
            {
                for (int i = 0; i < m_aPenGeometriesSecondIndex.Count; i++)
                {
                    ClipGeometries(m_aPenGeometriesSecondIndex[i].m_aGeometries, axisX.m_bReversed, fCoord);
                }
            }
            ClipGeometries(m_aFillGeometriesSecondIndex, axisX.m_bReversed, fCoord);
            ClipGeometries(m_aXMarkerPenGeometries, axisX.m_bReversed, fCoord);
            ClipGeometries(m_aXMarkerFillGeometries, axisX.m_bReversed, fCoord);
            ClipGeometries(m_aXMarkerPenGeometriesSecondIndex, axisX.m_bReversed, fCoord);
            ClipGeometries(m_aXMarkerFillGeometriesSecondIndex, axisX.m_bReversed, fCoord);
            ClipBaseGeometriesAtX(axisX, xValue);
        }

        internal bool GetCursorSnapYPos(Axes.AxisX axisX, out float snapY)
        {
            // On a normal axis, the smallest pixel Y (the highest on screen) wins. On a reversed
            // axis, the largest pixel Y wins. Returns false when no geometry gave a Y.
            bool bNotReversed = !axisX.m_bReversed;
            float fMin = float.MaxValue;
            float fMax = float.MinValue;
            float fY;
            List<RenderPrimitive> geometries = new List<RenderPrimitive>();
            if (m_aPenGeometries != null && m_aPenGeometries.Count > 0 && m_aPenGeometries[0].m_aGeometries != null) geometries.AddRange(m_aPenGeometries[0].m_aGeometries);
            if (m_aFillGeometries != null) geometries.AddRange(m_aFillGeometries);
            if (m_aPenGeometriesSecondIndex != null && m_aPenGeometriesSecondIndex.Count > 0 && m_aPenGeometriesSecondIndex[0].m_aGeometries != null) geometries.AddRange(m_aPenGeometriesSecondIndex[0].m_aGeometries);
            if (m_aFillGeometriesSecondIndex != null) geometries.AddRange(m_aFillGeometriesSecondIndex);
            if (m_aXMarkerPenGeometries != null) geometries.AddRange(m_aXMarkerPenGeometries);
            if (m_aXMarkerFillGeometries != null) geometries.AddRange(m_aXMarkerFillGeometries);
            if (m_aXMarkerPenGeometriesSecondIndex != null) geometries.AddRange(m_aXMarkerPenGeometriesSecondIndex);
            if (m_aXMarkerFillGeometriesSecondIndex != null) geometries.AddRange(m_aXMarkerFillGeometriesSecondIndex);
            for (int i = 0; i < geometries.Count; i++)
            {
                RenderPrimitive geometry = geometries[i];
                if (m_Chart.m_rd.GetOldestAndNewestYPixel(geometry, out fY))
                {
                    if (bNotReversed && fY < fMin)
                    {
                        fMin = fY;
                    }
                    else if (!bNotReversed && fY > fMax)
                    {
                        fMax = fY;
                    }
                }
            }
            if (bNotReversed)
            {
                snapY = fMin;
                return snapY < float.MaxValue;
            }
            else
            {
                snapY = fMax;
                return snapY > float.MinValue;
            }
        }
        /// <summary>
        /// for PointLineSeries
        /// </summary>
        /// <returns></returns>
        internal double GetDataRight()
        {
            double fu_dRight = 0.0;
            if (m_iPointsArrayUsedSize < 1)
            {
                return double.MinValue;
            }
            if (IsDataBreakingEnabled())
            {
                if (m_pointsType == PointsType.Points)
                {
                    if (m_dataBreaking.m_bBreakInValues)
                    {
                        int index = m_iPointsArrayUsedSize - 1;
                        fu_dRight = m_points[index].X;
                        // Trailing break points are skipped. If all points are breaks, the X at
                        // index 0 is returned anyway.
                        while ((ChartTools.IsNaN(fu_dRight) || ChartTools.IsNaN(m_points[index].Y)) && 0 < index)
                        {
                            fu_dRight = m_points[--index].X;
                        }
                    }
                    else
                    {
                        double fu_dBkValue = m_dataBreaking.m_dValue;
                        int index = m_iPointsArrayUsedSize - 1;
                        fu_dRight = m_points[index].X;
                        while ((fu_dRight == fu_dBkValue || m_points[index].Y == fu_dBkValue) && 0 < index)
                        {
                            fu_dRight = m_points[--index].X;
                        }
                    }
                }
                else
                {
                    if (m_dataBreaking.m_bBreakInValues)
                    {
                        int index = m_iPointsArrayUsedSize - 1;
                        fu_dRight = m_pointsWithErrors[index].X;
                        while ((ChartTools.IsNaN(fu_dRight) || ChartTools.IsNaN(m_pointsWithErrors[index].Y)) && 0 < index)
                        {
                            fu_dRight = m_pointsWithErrors[--index].X;
                        }
                    }
                    else
                    {
                        double fu_dBkValue = m_dataBreaking.m_dValue;
                        int index = m_iPointsArrayUsedSize - 1;
                        fu_dRight = m_pointsWithErrors[index].X;
                        while ((fu_dRight == fu_dBkValue || m_pointsWithErrors[index].Y == fu_dBkValue) && 0 < index)
                        {
                            fu_dRight = m_pointsWithErrors[--index].X;
                        }
                    }
                }
            }
            else
            {
                if (m_pointsType == PointsType.Points)
                {
                    fu_dRight = m_points[m_iPointsArrayUsedSize - 1].X;
                }
                else
                {
                    fu_dRight = m_pointsWithErrors[m_iPointsArrayUsedSize - 1].X;
                }
            }
            return fu_dRight;
        }
// --- moved members end ---
}
}
