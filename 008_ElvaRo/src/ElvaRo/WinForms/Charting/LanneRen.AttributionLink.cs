using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using System.Security;
using System.Security.Permissions;
using System.Linq;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Annotations;
using PolygonSeriesTextDetails = ElvaRo.RenderingDefinitions.BatchTextDrawItem;




namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Advanced WinForms chart control with modern data visualization techniques.
	/// </summary>
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
	{
        /// <summary>
        /// Opens url links that are inside clicked area of AttributionText. Processes event from UserInteractiveDevice.
        /// </summary>
        internal void ClickOnAttributionText(Object o, UserInteractiveDeviceEventArgs e)
        {
            // Every stored link is opened on any click; the click position is not consulted.
            foreach (string link in lmtln)
            {
                if (!String.IsNullOrEmpty(link))
                    OpenLink(link);
            }
        }


        /// <summary>
        /// Open link to map source in a default browser if the file path is valid or existing.
        /// </summary>
        /// <param name="strFileNameAndPath">File and path to open.</param>
        private static void OpenLink(String strFileNameAndPath)
        {
            try
            {
                // Shell execution lets the system pick the default handler, such as the browser
                // for a URL.
                System.Diagnostics.Process.Start(new ProcessStartInfo { FileName = strFileNameAndPath, UseShellExecute = true });
            }
            catch (Win32Exception ex)
            {
                // This HRESULT is shown to the user; other Win32 errors are swallowed silently.
                if (ex.ErrorCode == -2147467259)
                    MessageBox.Show(ex.Message);
            }
            catch (Exception m)
            {
                MessageBox.Show(m.Message);
            }
        }

	}
}
