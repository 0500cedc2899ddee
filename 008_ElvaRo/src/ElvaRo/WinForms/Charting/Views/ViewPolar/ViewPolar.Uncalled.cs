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
            /// <summary>
        /// Create a single entry or a entry for each axes or for each series type in unit circle graphs LegendBox.
        /// </summary>
        /// <returns></returns>
        internal List<LegendBoxItemColection> CreateLegendBoxItems(int currSet = 0)
        {
            if (m_legendBox != null)
            {
                PolarLegendBoxCategorization cat = m_legendBox.m_enumCategorization;
                switch (cat)
                {
                    case PolarLegendBoxCategorization.None:
                        List<ILegendBoxItem> allLbItems = new List<ILegendBoxItem>();

                        IList<RoundItemBase> currentSectors = GetSeriesPalAndTitle();
                        if (currentSectors != null)
                        {
                            foreach (ILegendBoxItem lbi in currentSectors.Where(x => x.m_bShowInLegendBox == true).OrderBy(x => x.m_iLegendBoxOrderIndex))
                            {
                                allLbItems.Add(lbi);
                            }
                        }
                        // Unlike GetRoundItems, m_listSectors is not null-checked here and must be
                        // set.
                        foreach (Sector lbi in m_listSectors.Where(x => x.m_bShowInLegendBox == true).OrderBy(x => x.m_iLegendBoxOrderIndex))
                        {
                            allLbItems.Add(lbi);
                        }

                        LegendBoxItemColection lbIC = new LegendBoxItemColection();
                        lbIC.Items = allLbItems;
                        lbIC.LbIcType = LegendBoxItemCollectionType.NoCategorization;
                        lbIC.Title = string.Empty;
                        return new List<LegendBoxItemColection>() { lbIC };
                    case PolarLegendBoxCategorization.SeriesType:
                        Tuple<IEnumerable<ILegendBoxItem>, string>[] collectionSortData = new Tuple<IEnumerable<ILegendBoxItem>, string>[]
                        {
                        new Tuple<IEnumerable<ILegendBoxItem>,string>( //area series
                                m_listAreaSeriesPolar.Where(x => x.m_bShowInLegendBox== true).OrderBy(x => x.m_iLegendBoxOrderIndex), "Area Series Polar"),

                        new Tuple<IEnumerable<ILegendBoxItem>,string>( //line series
                            m_listPolarLineSeries.Where(x => x.m_bShowInLegendBox == true).OrderBy(x => x.m_iLegendBoxOrderIndex), "Line Series Polar"),

                        new Tuple<IEnumerable<ILegendBoxItem>,string>( //intensity series
                            m_listIntensityGridSeries.Where(x => x.m_bShowInLegendBox == true).OrderBy(x => x.m_iLegendBoxOrderIndex), "Intensity Grid Series Polar"),

                        new Tuple<IEnumerable<ILegendBoxItem>,string>( //sectors
                            m_listSectors.Where(x => x.m_bShowInLegendBox == true).OrderBy(x => x.m_iLegendBoxOrderIndex), "Sectors"),
                        };
                        List<LegendBoxItemColection> result = new List<LegendBoxItemColection>();
                        for (int i = 0; i < collectionSortData.Length; i++)
                        {
                            Tuple<IEnumerable<ILegendBoxItem>, string> tuple = collectionSortData[i];
                            // Empty series groups get no legend section.
                            if (0 < tuple.Item1.Count())
                            {
                                LegendBoxItemColection lbIC = new LegendBoxItemColection();
                                lbIC.Items = new List<ILegendBoxItem>(tuple.Item1);
                                lbIC.LbIcType = LegendBoxItemCollectionType.SeriesType;
                                lbIC.Title = tuple.Item2;
                                result.Add(lbIC);
                            }
                        }
                        return result;
                    case PolarLegendBoxCategorization.Axes:
                        List<LegendBoxItemColection> result4 = new List<LegendBoxItemColection>();
                        // One section per axis, even if it has no items, titled with the axis
                        // title; items match by their assigned axis index.
                        for (int i = 0; i < m_listAxesPolar.Count; i++)
                        {

                            List<ILegendBoxItem> axesFilteredItems = new List<ILegendBoxItem>();
                            IList<RoundItemBase> currentSectors = GetSeriesPalAndTitle();
                            if (currentSectors != null)
                            {
                                foreach (ILegendBoxItem lbi in currentSectors.Where(x => x.m_bShowInLegendBox == true && x.m_iAssignPolarAxisIndex == i))
                                {
                                    axesFilteredItems.Add(lbi);
                                }
                            }
                            foreach (Sector lbi in m_listSectors.Where(x => x.m_bShowInLegendBox == true && x.m_iAssignPolarAxisIndex == i))
                            {
                                axesFilteredItems.Add(lbi);
                            }

                            List<ILegendBoxItem> axesFilteredItemsS = new List<ILegendBoxItem>() ;
                            foreach (ILegendBoxItem lbi in axesFilteredItems.OrderBy(x => x.LegendBoxOrderIndex))
                            {
                                axesFilteredItemsS.Add(lbi);
                            }

                            LegendBoxItemColection lbIC = new LegendBoxItemColection();
                            lbIC.Items = axesFilteredItemsS;
                            lbIC.LbIcType = LegendBoxItemCollectionType.AxisBelonging;
                            lbIC.Title = this.m_listAxesPolar[i].m_title.m_strTitleText;
                            result4.Add(lbIC);
                        }
                        return result4;
                }
            }
            return null;
        }

}
}
