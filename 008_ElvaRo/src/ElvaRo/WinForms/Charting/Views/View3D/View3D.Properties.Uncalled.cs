// Uncalled members of View3D.Properties.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// SetParentViewSlotDataCursorPlottablesSeries calls a data-cursor member declared nowhere;
// GetLegendBoxLayouts is a rewrite on a legend-layout type declared nowhere (LegendBoxLayout with m_Items/m_Location/m_strTitle, LegendBoxLayoutLocation; 008's LegendBoxLayout in Droplets.cs is another type) and overrode only a hook declared in no first commit. The README lists this file.
    using ElvaRo.WinForms.Charting;
    using ElvaRo.WinForms.Charting.Annotations;
    using ElvaRo.WinForms.Charting.Axes;
    using ElvaRo.WinForms.Charting.DataCursor;
    using ElvaRo.WinForms.Charting.Series3D;
    using ElvaRo.WinForms.Charting.Views;
    using SharpDX;
    using SharpDX.D3DCompiler;
    using SharpDX.Direct3D11;
    using SharpDX.DXGI;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    public partial class View3D : View3DBase
    {
        /// <summary>
        /// Builds the legend box layouts from the series marked m_bShowInLegendBox, ordered by
        /// m_iLegendBoxOrderIndex. With None, one untitled box on the right side holds every such
        /// series. With SeriesType, one titled, right-side stacked box is made per series type that
        /// has any such series. viewIndex is not read here.
        /// </summary>
        internal override List<LegendBoxLayout> GetLegendBoxLayouts(int viewIndex = 0)
        {
            if(m_legendBox3D != null)
            {
                switch(m_legendBox3D.m_enumCategorization)
                {
                    case LegendBox3DCategorization.None:
                        {
                            //single legend box with every series shown in legend box.
                            List<ILegendBoxItem> listLegendBoxItems = new List<ILegendBoxItem>();
                            // OrderBy is a stable sort, so series with equal
                            // m_iLegendBoxOrderIndex keep the order GetAll3DSeries returns them
                            // in.
                            foreach(SeriesBase3D series in GetAll3DSeries().Where(s => s.m_bShowInLegendBox).OrderBy(s => s.m_iLegendBoxOrderIndex))
                            {
                                listLegendBoxItems.Add(series);
                            }
                            if(0 < listLegendBoxItems.Count)
                            {
                                LegendBoxLayout layout = new LegendBoxLayout();
                                layout.m_Items = listLegendBoxItems;
                                layout.m_Location = LegendBoxLayoutLocation.RightSide;
                                // With a single box there is nothing to tell apart, so the title
                                // is left empty.
                                layout.m_strTitle = string.Empty;
                                return new List<LegendBoxLayout>() { layout };
                            }
                            break;
                        }
                    case LegendBox3DCategorization.SeriesType:
                        {
                            //one legend box per series type
                            Tuple<IEnumerable<ILegendBoxItem>, string>[] tupleLegendBoxItems = new Tuple<IEnumerable<ILegendBoxItem>, string>[] 
                            {
                                new Tuple<IEnumerable<ILegendBoxItem>, string>(m_listPointLineSeries3D.Where(s => s.m_bShowInLegendBox).OrderBy(s => s.m_iLegendBoxOrderIndex), Strings.LegendBox3DSeriesType_PointLine3D),
                                new Tuple<IEnumerable<ILegendBoxItem>, string>(m_listBarSeries3D.Where(s => s.m_bShowInLegendBox).OrderBy(s => s.m_iLegendBoxOrderIndex), Strings.LegendBox3DSeriesType_Bar3D),
                                new Tuple<IEnumerable<ILegendBoxItem>, string>(m_listSurfaceGridSeries3D.Where(s => s.m_bShowInLegendBox).OrderBy(s => s.m_iLegendBoxOrderIndex), Strings.LegendBox3DSeriesType_SurfaceGrid3D),
                                new Tuple<IEnumerable<ILegendBoxItem>, string>(m_listSurfaceMeshSeries3D.Where(s => s.m_bShowInLegendBox).OrderBy(s => s.m_iLegendBoxOrderIndex), Strings.LegendBox3DSeriesType_SurfaceMesh3D),
                                new Tuple<IEnumerable<ILegendBoxItem>, string>(m_listWaterfallSeries3D.Where(s => s.m_bShowInLegendBox).OrderBy(s => s.m_iLegendBoxOrderIndex), Strings.LegendBox3DSeriesType_Waterfall3D)
                            };
                            List<LegendBoxLayout> listLayouts = new List<LegendBoxLayout>();
                            for (int iTuple = 0; iTuple < tupleLegendBoxItems.Length; iTuple++)
                            {
                                Tuple<IEnumerable<ILegendBoxItem>, string> tpl = tupleLegendBoxItems[iTuple];
                                // Count() runs the Where/OrderBy query once here and again when
                                // the list is copied below. A type with no series marked for the
                                // legend gets no box, so an empty type never shows a title with
                                // nothing under it.
                                if(0 < tpl.Item1.Count())
                                {
                                    LegendBoxLayout layout = new LegendBoxLayout();
                                    // The per-type sequence is copied into a new list so the
                                    // layout holds a fixed snapshot; tpl.Item1 is a deferred query
                                    // and would otherwise re-run against the live series list each
                                    // time it is enumerated.
                                    layout.m_Items = new List<ILegendBoxItem>(tpl.Item1);
                                    layout.m_Location = LegendBoxLayoutLocation.RightSideStacked;
                                    layout.m_strTitle = tpl.Item2;
                                    listLayouts.Add(layout);
                                }
                            }
                            // If every type is empty, control falls through to the null return
                            // rather than giving back an empty list.
                            if(0 < listLayouts.Count)
                            {
                                return listLayouts;
                            }
                            break;
                        }
                }
            }
            // Null, not an empty list, means "no legend box". This is returned when there is no
            // legend box object, when no series is marked for the legend, or when the
            // categorization is a value neither case handles.
            return null;
        }

    
        // Also uncalled: it calls DataCursor3D.SetParentViewSlotDataCursorPlottablesSeries, declared nowhere.
        /// <summary>
        /// Passes the call on only when a data cursor exists, so a view without one skips this step
        /// silently.
        /// </summary>
        void SetParentViewSlotDataCursorPlottablesSeries(bool bAtInitialization)
        {
            if (m_dataCursor != null)
            {
                m_dataCursor.SetParentViewSlotDataCursorPlottablesSeries(bAtInitialization);
            }
        }
    }
}
