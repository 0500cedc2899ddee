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
	}
}
