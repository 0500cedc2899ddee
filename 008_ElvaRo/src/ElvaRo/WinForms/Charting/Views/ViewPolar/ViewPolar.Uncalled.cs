// Out of the build: the first-commit body of ViewPolar.HandleViewChanged, replaced by 016's (method-level join), kept verbatim.
// It is a rewrite on members declared nowhere (m_diRender, m_dBaseRadius, EnterZoomBase, RecalculateScreenValues, ViewPolarChanged, ...);
// the built method of the same name takes 016's body. Kept out of the build; the README lists this file.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.RenderingDefinitions;

using Axis = ElvaRo.WinForms.Charting.Axes.AxisPolar;


namespace ElvaRo.WinForms.Charting.Views.ViewPolar
{
    public partial class ViewPolar
    {
        /// <summary>
        /// Wrapper function to setup graph view area, when view is changed.
        /// </summary>
        protected override void HandleViewChanged()
        {
            if (m_listAxesPolar != null)
            {
                PointFloat viewCenter = CenterPoint;

                double dRadius;
                #region --- Diameter between plot area borders ---

                // Both values equal base radius times zoom; dRadius shrinks per axis below while
                // pRadius keeps the full value.
                dRadius = m_dBaseRadius * m_dZoomScale;
                double pRadius = m_dBaseRadius * m_dZoomScale;
                m_dPreviousRadius = pRadius;
                #endregion

                // Radius is stored before this exit so it stays current even before a render
                // device exists.
                if (m_diRender == null || m_diRender.m_rd == null)
                {
                    return;
                }

                #region --- Minimum diameter axis line OUTER positions inside plot area! ---
                double dAxisDiameter = 0;
                bool bPlaneOutsetIsZero = true;
                double dAxesDiameterInSectors = 0;
                if (m_listAxesPolar != null)
                {
                    foreach (Axis a in m_listAxesPolar)
                    {
                        a.Center = viewCenter;

                        // Calculate actual axesDiameter for the view coordinates
                        if (!a.UsePreviousAxisDiameter)
                        {
                            // Unless told to reuse the previous diameter, each axis is given the
                            // radius left after the previous axis's value-label length, stacking
                            // axes inward.
                            dRadius -= dAxesDiameterInSectors;
                        }
                        dAxisDiameter = a.EnterZoomBase(dRadius);
                        a.m_dGridDiameterMax = dAxisDiameter;

                        // Only the first axis sets the annotation diameter; the flag stops later
                        // axes overriding it.
                        if (bPlaneOutsetIsZero == true)
                        {
                            m_dDiameterInsideAnnotations = a.m_dGridDiameterMax;
                            bPlaneOutsetIsZero = false;
                        }
                        a.m_viewPolarsChanged = true;
                        //actual axis length on screen:
                        RectangleRD axisAreaPix = m_diRender.m_actualSizeRectangleInPixelsFunc.Invoke(FontDeviceType.FontNAxis1c, a.m_rdgmGridlineManager);
                        a.RecalculateScreenValues(axisAreaPix.Height);
                        dAxesDiameterInSectors = a.m_dValueTermLength;
                        a.m_viewPolarsChanged = true;
                        a.m_viewChanged = true;
                    }
                }
                m_dAnnotationSectorMargin = (float)(m_dDiameterInsideAnnotations / 2.0);
                // Squared half of the view diameter, kept for distance checks without a square
                // root; e.g. 400 gives 40000.
                m_dViewRadiusSquared = Math.Pow(m_dPreviousRadius / 2.0, 2.0);

                if (m_listSectors != null)
                {
                    foreach (Sector se in m_listSectors)
                    {
                        se.m_viewChanged = true;
                    }
                }
                #endregion --- Minimum diameter axis line OUTER positions inside plot area! ---
            }

            // The base call may move the view center; if it did, each axis is given the new center
            // so hit tests stay aligned.
            PointFloat viewCenterBefore = CenterPoint;

            base.HandleViewChanged();

            if (viewCenterBefore != CenterPoint && m_listAxesPolar != null)
            {
                foreach (Axis ax in m_listAxesPolar)
                {
                    ax.Center = CenterPoint;
                }
            }

            #region --- Update polar line series ---

            if (m_listPolarLineSeries != null)
            {
                foreach (PointLineSeriesPolar s in m_listPolarLineSeries)
                {
                    s.ViewPolarChanged();
                }
            }
            #endregion

            #region --- Update polar area series ---
            if (m_listAreaSeriesPolar != null)
            {
                foreach (AreaSeriesPolar s in m_listAreaSeriesPolar)
                {
                    s.ViewPolarChanged();
                }
            }

            #endregion
        }
    }
}
