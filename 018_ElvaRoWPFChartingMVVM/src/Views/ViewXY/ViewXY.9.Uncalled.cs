// Out of the build: first-commit members of ViewXY.9.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Concurrent;
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Threading;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Titles;
using System.Security;
using System.Runtime.ExceptionServices;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	public partial class ViewXY
	{
		/// <summary>
		/// Each buffer list is disposed before it is replaced, so old items are not left
		/// undisposed.
		/// </summary>
		internal void anapv()
		{
			if (m_listBandTitles is object) m_listBandTitles.DisposeAllAndClear();
			m_listBandTitles = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

			if (analq is object) analq.DisposeAllAndClear();
			analq = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

			if (analp is object) analp.DisposeAllAndClear();
			analp = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

			if (m_listPolygonSeriesTitles is object) m_listPolygonSeriesTitles.DisposeAllAndClear();
			m_listPolygonSeriesTitles = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

			if (m_listSeriesTitles is object) m_listSeriesTitles.DisposeAllAndClear();
			m_listSeriesTitles = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
		}
	}
}
