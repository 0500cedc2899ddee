// Out of the build: first-commit members of ViewPolarBase.cs, kept verbatim. An override of a method that no part declares and that nothing calls (no caller in 014-018/021-023 under this or any matched name).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPolar
{
	public abstract partial class ViewPolarBase
	{
        /// <summary>
        /// Test if series/item lists have changed.
        /// </summary>
        /// <returns></returns>
        internal override bool ListsHaveChanged()
        {
            var bChanged = base.ListsHaveChanged();

            // Each list stores its count when it changes, so a change is reported once per count
            // change. Same-size content swaps are not detected.
            if(m_listAreaSeriesPolar != null && m_previousAreaSeriesCount != m_listAreaSeriesPolar.Count)
            {
                bChanged = true;
                m_previousAreaSeriesCount = m_listAreaSeriesPolar.Count;
            }

            if (m_listPolarLineSeries != null && m_previousPointLineSeriesCount != m_listPolarLineSeries.Count)
            {
                bChanged = true;
                m_previousPointLineSeriesCount = m_listPolarLineSeries.Count;
            }

            if (m_listSectors != null && m_previousSectorCount != m_listSectors.Count)
            {
                bChanged = true;
                m_previousSectorCount = m_listSectors.Count;
            }

            return bChanged;
        }
        internal override List<SeriesBaseRound> GetSeriesCollection()
        {
            // Line series come before area series in the returned list, in the order of
            // GetSeriesCollectionPolar.
            return new List<SeriesBaseRound>(GetSeriesCollectionPolar().ToArray());
        }
	}
}
