// Out of the build: first-commit members of PointLineSeries.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Runtime.Serialization;
using System.IO;
using ElvaRo;
using ElvaRo.RenderingDefinitions;
using System.Windows.Input;
using ElvaRo.WPF.ChartingMVVM;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
	public partial class PointLineSeries
	{
        // m_oCurveFitting (first commit, PointLineSeries.cs variables; CurveFitting is declared in no 017/018 file, only CreateRegressionCoefficients below uses it)
        [NonSerialized]
        private CurveFitting m_oCurveFitting;
        internal void CreateRegressionCoefficients()
        {
            double[] dTPoints;
            double[] dTVoltage;
            int iLen;
            if (m_pointsType == PointsType.Points)
            {
                SeriesPoint[] aPts = m_points;
                iLen = m_iPointCount;
                dTPoints = new double[iLen];
                dTVoltage = new double[iLen];
                for (int i = 0; i < iLen; i++)
                {
                    dTPoints[i] = aPts[i].X;
                    dTVoltage[i] = aPts[i].Y;
                }
            }
            else
            {
                iLen = m_iPointCount;
                dTPoints = new double[iLen];
                dTVoltage = new double[iLen];
                for (int i = 0; i < iLen; i++)
                {
                    dTPoints[i] = m_pointsWithErrors[i].X;
                    dTVoltage[i] = m_pointsWithErrors[i].Y;
                }
            }
            if (m_regressionFitting == Regression.LineFit)
            {
                m_oCurveFitting = new CurveFitting(dTPoints, dTVoltage, 1);
                m_aFactors = m_oCurveFitting.m_aFactors;
            }
            else if (m_regressionFitting == Regression.PolynomialFit)
            {
                // An order of -1 (the coerced lower bound) means the order equals the number of
                // points minus one. That is the highest order the points can fully determine.
                int iOrder = m_iRegressionPolyOrder;
                //
                if (m_iRegressionPolyOrder == -1)
                {
                    iOrder = iLen - 1;
                }
                m_oCurveFitting = new CurveFitting(dTPoints, dTVoltage, iOrder);
                m_aFactors = m_oCurveFitting.m_aFactors;
            }
            // Cleared only after the factors are rebuilt. Every change to points, fitting or order
            // sets it again.
            m_bRegressionDataMustBeCalculated = false;
        }
			// ClipGeometriesAtX (first commit)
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
            CleanAffectedNeighbours(axisX, xValue);
        }
		// GetCursorSnapYPos (first commit)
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
                if (m_chart.m_rd.GetFirstXCoord(geometry, out fY))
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
}
}
