// ViewXY.EventsAndDefaults: members that nothing in any part calls, on names declared nowhere, moved verbatim from ViewXY.EventsAndDefaults.cs
// (nothing calls them by their names or by the nih** names that 008's callers use for ViewXY's methods in declaration order; they read members declared nowhere). Kept out of the build; the README lists this file.

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
public partial class ViewXY : View2D
{
        /// <summary>
        /// Resets the y-axis and x-axis gaps and the current graph row and column counters.
        /// </summary>
        internal void RefreshYAxisGaps()
        {
            // initialize y-axis gap values
            if (null != m_listYAxes)
            {
                // Gaps are cleared to zero before a fresh layout pass. The graph row and column
                // counters are reset alongside them so the placement of axes starts again from the
                // first slot.
                for (int i = 0, iCount = m_listYAxes.Count; i < iCount; ++i)
                {
                    m_listYAxes[i].m_fGap = 0.0f;
                }
            }

            m_uCurrGraphColumn = 0;
            m_uCurrGraphRow = 0;

            if (null != m_listXAxes)
            {
                for (int i = 0, iCount = m_listXAxes.Count; i < iCount; ++i)
                {
                    m_listXAxes[i].m_fXAxisGap = 0.0f;
                }
            }

            m_uCurrGraphColumnReverse = 0;
            m_uCurrGraphRowReverse = 0;
        }
// CreateLegendBoxData — called by nothing (its slot name nihrx is AxisXlistItemAdded, 016 XAxisScaleBreakCountChanged;
// the legend layout builds its categories itself); reads LegendBoxSwatchTemplate, SeriesBaseXY.AttachedToYAxis and layer.m_bShowInLegendBox, declared nowhere.
        /// <summary>
        /// Returns null when the legend box list is null, when the index is out of range or its
        /// entry is null, or when the categorization matches no case. Callers must handle a null
        /// result as well as an empty list.
        /// </summary>
        internal System.Collections.Generic.List<LegendSwatchAndText> CreateLegendBoxData(int iLegendBoxIndex = 0)
        {
            // Only the upper bound is checked, so a negative index is not caught here and will
            // throw when the list is indexed.
            if (null != m_listLegendBoxes && iLegendBoxIndex < m_listLegendBoxes.Count)
            {
                LegendBoxXY legendBox = m_listLegendBoxes[iLegendBoxIndex];
                if (null != legendBox)
                {
                    LegendBoxCategorization type = legendBox.m_enumCategorization;
                    switch (type)
                    {
                        case LegendBoxCategorization.None:

                            System.Collections.Generic.List<ILegendBoxItem> itemsNone = new System.Collections.Generic.List<ILegendBoxItem>();

                            var allSeriesNone = GetAll2DSeries();

                            // Only series flagged for the legend are included, in ascending
                            // m_nZValueLegendBoxOrder. OrderBy is a stable sort, so items with
                            // equal order values keep their original sequence.
                            foreach (var serie in allSeriesNone.Where(series => series.m_bShowInLegendBox).OrderBy(_ => _.m_nZValueLegendBoxOrder))
                            {
                                itemsNone.Add(serie);
                            }

                            // Persistent rendering layers are not part of GetAll2DSeries, so they
                            // are added after all series. They keep their collection order and are
                            // not sorted by m_nZValueLegendBoxOrder.
                            if (null != natre && 0 < natre.Count)
                            {
                                var persistentLayersNone = natre.Where(layer => layer.m_bShowInLegendBox == true);

                                foreach (var layer in persistentLayersNone)
                                {
                                    itemsNone.Add(layer);
                                }
                            }

                            LegendSwatchAndText legendSwathNone = new LegendSwatchAndText();
                            legendSwathNone.m_items = itemsNone;
                            // The no-categorization mode yields a single section with an empty
                            // heading that holds every visible item.
                            legendSwathNone.TemplateType = LegendBoxSwatchTemplate.OnlyValueText;
                            legendSwathNone.TemplateText = String.Empty;
                            return new System.Collections.Generic.List<LegendSwatchAndText>
                        {
                            legendSwathNone,
                        };
                        case LegendBoxCategorization.SeriesType:
                            // Each entry pairs a series list with the text shown as its section
                            // heading. The array order sets the order of sections in the legend
                            // box, and within a section items are sorted by
                            // m_nZValueLegendBoxOrder.
                            System.Tuple<System.Collections.Generic.IEnumerable<ILegendBoxItem>, string>[] listItemsBySeries =
                            {
                                new System.Tuple<System.Collections.Generic.IEnumerable<ILegendBoxItem>, string>(m_listFreeformPointLineSeries.Where(serie => serie.m_bShowInLegendBox).OrderBy(_ => _.m_nZValueLegendBoxOrder), "ElvaRo.WinForms.Charting.SeriesXY.FreeformPointLineSeries"),
                                new System.Tuple<System.Collections.Generic.IEnumerable<ILegendBoxItem>, string>(m_listPointLineSeries.Where(serie => serie.m_bShowInLegendBox).OrderBy(_ => _.m_nZValueLegendBoxOrder), "ElvaRo.WinForms.Charting.SeriesXY.PointLineSeries"),
                                new System.Tuple<System.Collections.Generic.IEnumerable<ILegendBoxItem>, string>(m_listSampleDataSeries.Where(serie => serie.m_bShowInLegendBox).OrderBy(_ => _.m_nZValueLegendBoxOrder), "ElvaRo.WinForms.Charting.SeriesXY.SampleDataSeries"),
                                new System.Tuple<System.Collections.Generic.IEnumerable<ILegendBoxItem>, string>(m_listSampleDataBlockSeries.Where(serie => serie.m_bShowInLegendBox).OrderBy(_ => _.m_nZValueLegendBoxOrder), "ElvaRo.WinForms.Charting.SeriesXY.SampleDataBlockSeries"),
                                new System.Tuple<System.Collections.Generic.IEnumerable<ILegendBoxItem>, string>(m_listConstantLineSeries.Where(serie => serie.m_bShowInLegendBox).OrderBy(_ => _.m_nZValueLegendBoxOrder), "ElvaRo.WinForms.Charting.SeriesXY.ConstantLine"),
                                new System.Tuple<System.Collections.Generic.IEnumerable<ILegendBoxItem>, string>(m_listBarSeries.Where(serie => serie.m_bShowInLegendBox).OrderBy(_ => _.m_nZValueLegendBoxOrder), "ElvaRo.WinForms.Charting.SeriesXY.BarSeries"),
                                new System.Tuple<System.Collections.Generic.IEnumerable<ILegendBoxItem>, string>(m_listBands.Where(serie => serie.m_bShowInLegendBox).OrderBy(_ => _.m_nZValueLegendBoxOrder), "ElvaRo.WinForms.Charting.SeriesXY.Band"),
                                new System.Tuple<System.Collections.Generic.IEnumerable<ILegendBoxItem>, string>(m_listAreaSeries.Where(serie => serie.m_bShowInLegendBox).OrderBy(_ => _.m_nZValueLegendBoxOrder), "ElvaRo.WinForms.Charting.SeriesXY.AreaSeries"),
                                new System.Tuple<System.Collections.Generic.IEnumerable<ILegendBoxItem>, string>(m_listHighLowSeries.Where(serie => serie.m_bShowInLegendBox).OrderBy(_ => _.m_nZValueLegendBoxOrder), "ElvaRo.WinForms.Charting.SeriesXY.HighLowSeries"),
                                new System.Tuple<System.Collections.Generic.IEnumerable<ILegendBoxItem>, string>(m_listIntensityGridSeries.Where(serie => serie.m_bShowInLegendBox).OrderBy(_ => _.m_nZValueLegendBoxOrder), "ElvaRo.WinForms.Charting.SeriesXY.IntensityGridSeries"),
                                new System.Tuple<System.Collections.Generic.IEnumerable<ILegendBoxItem>, string>(m_listIntensityMeshSeries.Where(serie => serie.m_bShowInLegendBox).OrderBy(_ => _.m_nZValueLegendBoxOrder), "ElvaRo.WinForms.Charting.SeriesXY.IntensityMeshSeries"),
                                new System.Tuple<System.Collections.Generic.IEnumerable<ILegendBoxItem>, string>(m_listPolygonSeries.Where(serie => serie.m_bShowInLegendBox).OrderBy(_ => _.m_nZValueLegendBoxOrder), "ElvaRo.WinForms.Charting.SeriesXY.PolygonSeries"),
                                new System.Tuple<System.Collections.Generic.IEnumerable<ILegendBoxItem>, string>(m_listStockStickSeries.Where(serie => serie.m_bShowInLegendBox).OrderBy(_ => _.m_nZValueLegendBoxOrder), "ElvaRo.WinForms.Charting.SeriesXY.StockSeries"),
                                new System.Tuple<System.Collections.Generic.IEnumerable<ILegendBoxItem>, string>(m_listLineCollections.Where(serie => serie.m_bShowInLegendBox).OrderBy(_ => _.m_nZValueLegendBoxOrder), "ElvaRo.WinForms.Charting.SeriesXY.LineCollection"),
                                new System.Tuple<System.Collections.Generic.IEnumerable<ILegendBoxItem>, string>(natre == null ? System.Linq.Enumerable.Empty<ILegendBoxItem>() : natre.Where(layer => layer.m_bShowInLegendBox), "ElvaRo.WinForms.Charting.SeriesXY.PersistentSeriesRenderingLayers"),
                                new System.Tuple<System.Collections.Generic.IEnumerable<ILegendBoxItem>, string>(m_listImageLayers.Where(serie => serie.m_bShowInLegendBox).OrderBy(_ => _.m_nZValueLegendBoxOrder), "ElvaRo.WinForms.Charting.SeriesXY.ImageLayers"),
                                new System.Tuple<System.Collections.Generic.IEnumerable<ILegendBoxItem>, string>(m_listLiteLineSeries.Where(_ => _.m_bShowInLegendBox).OrderBy(_ => _.m_nZValueLegendBoxOrder), "ElvaRo.WinForms.Charting.SeriesXY.LiteLineSeries"),
                                new System.Tuple<System.Collections.Generic.IEnumerable<ILegendBoxItem>, string>(m_listLiteFreeformLineSeries.Where(_ => _.m_bShowInLegendBox).OrderBy(_ => _.m_nZValueLegendBoxOrder), "ElvaRo.WinForms.Charting.SeriesXY.LiteFreeformLineSeries"),
                                new System.Tuple<System.Collections.Generic.IEnumerable<ILegendBoxItem>, string>(m_listDigitalLineSeries.Where(_ => _.m_bShowInLegendBox).OrderBy(_ => _.m_nZValueLegendBoxOrder), "ElvaRo.WinForms.Charting.SeriesXY.DigitalLineSeries"),
                            };

                            System.Collections.Generic.List<LegendSwatchAndText> legendSwaths = new System.Collections.Generic.List<LegendSwatchAndText>();
                            for (int i = 0; i < listItemsBySeries.Length; ++i)
                            {
                                System.Tuple<System.Collections.Generic.IEnumerable<ILegendBoxItem>, string> pair = listItemsBySeries[i];
                                // Only series types with at least one visible item get a section,
                                // so an empty type adds no heading to the legend box. Count() runs
                                // the filter and sort once here and again when the list is copied
                                // below.
                                if (0 < pair.Item1.Count())
                                {
                                    LegendSwatchAndText legendSwath = new LegendSwatchAndText();
                                    legendSwath.m_items = new System.Collections.Generic.List<ILegendBoxItem>(pair.Item1);
                                    legendSwath.TemplateType = LegendBoxSwatchTemplate.SwatchAndVariableText;
                                    legendSwath.TemplateText = pair.Item2;
                                    legendSwaths.Add(legendSwath);
                                }
                            }
                            return legendSwaths;

                        case LegendBoxCategorization.YAxes:

                            // The z-index flag is switched off while the per-axis lists are built
                            // and put back at 138; any early return or exception between these
                            // lines would leave it false.
                            bool applyZIndexOrder = m_bApplyZIndex;
                            m_bApplyZIndex = false;

                            System.Collections.Generic.List<LegendSwatchAndText> legendSwathsByYAxes = new System.Collections.Generic.List<LegendSwatchAndText>();

                            // One section is made per y-axis even when no visible series is
                            // attached to it, so an axis without series still yields an entry with
                            // an empty item list.
                            for (int i = 0; i < m_listYAxes.Count; ++i)
                            {
                                System.Collections.Generic.List<ILegendBoxItem> items = new System.Collections.Generic.List<ILegendBoxItem>();

                                // The full series set is fetched again for every axis, so the cost
                                // grows with the number of axes times the number of series.
                                var allSeriesYAxes = GetAll2DSeries();

                                // Series are matched to the axis by reference equality. A series
                                // attached to an axis outside m_listYAxes appears in no section.
                                foreach (var serie in allSeriesYAxes.Where(series => series.m_bShowInLegendBox && series.AttachedToYAxis == m_listYAxes[i]))
                                {
                                    items.Add(serie);
                                }

                                LegendSwatchAndText legendSwath = new LegendSwatchAndText();
                                legendSwath.m_items = items;
                                legendSwath.TemplateType = LegendBoxSwatchTemplate.VariableValuesAndText;
                                // The section heading is the axis title text, so two axes with the
                                // same title give two sections with identical headings.
                                legendSwath.TemplateText = m_listYAxes[i].m_title.m_strTitleText;
                                legendSwathsByYAxes.Add(legendSwath);
                            }

                            // Persistent layers are not attached to a y-axis, so they are
                            // collected into one extra section placed after all the axis sections.
                            if (null != natre && 0 < natre.Count)
                            {
                                var persistentLayersYAxes = natre.Where(layer => layer.m_bShowInLegendBox == true);

                                System.Collections.Generic.List<ILegendBoxItem> persistentLayerLegends = new System.Collections.Generic.List<ILegendBoxItem>();

                                foreach (var layer in persistentLayersYAxes)
                                {
                                    persistentLayerLegends.Add(layer);
                                }

                                LegendSwatchAndText layersWithThoseError = new LegendSwatchAndText();
                                layersWithThoseError.m_items = persistentLayerLegends;
                                layersWithThoseError.TemplateType = LegendBoxSwatchTemplate.VariableValuesAndText;
                                layersWithThoseError.TemplateText = "ElvaRo.WinForms.Charting.SeriesXY.PersistentSeriesRenderingLayers";
                                legendSwathsByYAxes.Add(layersWithThoseError);
                            }

                            m_bApplyZIndex = applyZIndexOrder;
                            return legendSwathsByYAxes;
                    }
                }
            }

            return null;
        }

// --- moved members end ---
}
}
