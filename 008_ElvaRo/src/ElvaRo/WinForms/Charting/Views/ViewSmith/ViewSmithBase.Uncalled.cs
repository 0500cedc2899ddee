// Uncalled members of ViewSmithBase.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// it is a rewrite on legend types declared nowhere (DataItemContainerRound item kinds). The README lists this file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.SeriesRound;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using LightningChart = ElvaRo.WinForms.Charting.LightningChart;
using SeriesXY = ElvaRo.WinForms.Charting.SeriesXY;
using System.Diagnostics.CodeAnalysis;
using ElvaRo.WinForms.Charting.SeriesXY;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.SeriesSmith;
using Color = System.Drawing.Color;
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;

namespace ElvaRo.WinForms.Charting.Views.ViewSmith
{
    public abstract class ViewSmithBase : ViewRoundBase
    {
        /// <summary>
        /// Returns null when there is no legend box or its categorization is not handled here.
        /// </summary>
        internal List<DataItemContainerRound> GetLegendEntries(int bItemType = 0)
        {
            if (m_legendBox != null)
            {
                var method = m_legendBox.m_enumCategorization;
                switch (method)
                {
                    case PolarLegendBoxCategorization.None:
                    case PolarLegendBoxCategorization.SeriesTitles:
                        {
                            List<ILegendBoxItem> listSeries = new List<ILegendBoxItem>();
                            // Casting to SeriesBaseSmith assumes GetRoundItems holds only Smith
                            // series, which is true for the item list this class builds.
                            foreach (SeriesBaseSmith ser in GetSeriesPalAndTitle().Where(x => x.m_bShowInLegendBox).OrderBy(x => x.m_iLegendBoxOrderIndex))
                            {
                                listSeries.Add(ser);
                            }

                            DataItemContainerRound legendItems = new DataItemContainerRound();
                            legendItems.sequence = listSeries;
                            legendItems.itemType = DataItemContainerRound.EnDataItemTypes.Undefiend;
                            legendItems.name = string.Empty;

                            return new List<DataItemContainerRound>() { legendItems };
                        }
                    case PolarLegendBoxCategorization.SeriesType:
                        {
                            Tuple<IEnumerable<ILegendBoxItem>, string>[] csItemList = new Tuple<IEnumerable<ILegendBoxItem>, string>[] {

                            new Tuple<IEnumerable<ILegendBoxItem>, string>(m_listSmithLineSeries.Where(
                                    x => x.m_bShowInLegendBox).OrderBy(x => x.m_iLegendBoxOrderIndex), "Smith Line Series"),

                            };

                            List<DataItemContainerRound> edi = new List<DataItemContainerRound>();

                            for (int j = 0; j < csItemList.Length; j++)
                            {
                                var item = csItemList[j];
                                // Groups that have no visible series are left out, so the legend
                                // never shows an empty heading.
                                if (item.Item1.Count() > 0)
                                {
                                    DataItemContainerRound di = new DataItemContainerRound();
                                    di.sequence = new List<ILegendBoxItem>(item.Item1);
                                    di.itemType = DataItemContainerRound.EnDataItemTypes.Group;
                                    di.name = item.Item2;
                                    edi.Add(di);
                                }
                            }
                            return edi;
                        }
                }
            }

            return null;
        }

    }
}
