// Uncalled members of LanneRen.LegendPieAndPolar.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// it runs on a name no part declares (the chart field lmtjp).
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using RDLight3DList = ElvaRo.WPF.BindableCharting.RDLight3DList;
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using ElvaRo.RenderingDefinitions;
	using ElvaRo.RenderingEngine;
	using ElvaRo.WinForms.Charting.Axes;
	using ElvaRo.WinForms.Charting.Views;
	using ElvaRo.WinForms.Charting.Views.ViewPie3D;
	using ElvaRo.WinForms.Charting.Views.ViewRound;
	using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
		/// <summary>
		/// Draws a cached sector-shaped object.
		/// </summary>
		/// <param name="center">Center point of the object.</param>
		/// <param name="fSize">Size parameter of the object.</param>
		/// <param name="fangleOfHighPartInDegs">Theta for incremental
		/// rotation in degrees.</param>
		/// <param name="fangleOfLowPartInDegs">Delta counterpart of theta in
		/// degrees.</param>
		private void DrawCachedSector(RenderingDefinitions.PointFloat center, float fSize,
			double fangleOfHighPartInDegs, double fangleOfLowPartInDegs)
		{
			// Make shape data if something is changed.
			if(null == this.lmtjp ||
				center != this.lmtjq ||
				fSize != this.lmtjr ||
				this.lmtjs != fangleOfHighPartInDegs ||
				this.lmtjt != fangleOfLowPartInDegs)
			{
				RenderingDefinitions.PointFloat[] rotatedPoints = null;
				RectangleRD rdAABBOfRotatedPoints = default(RectangleRD);
				m_rd.MakeCircleSectorDrawData(center, fangleOfHighPartInDegs,
					fangleOfLowPartInDegs,
					0, 0, fSize, ColorRD.White, ColorRD.White,
					fSize, ref rotatedPoints, ref rdAABBOfRotatedPoints,
					ref this.lmtjp);

				this.lmtjq = center;
				this.lmtjr = fSize;
				this.lmtjs = fangleOfHighPartInDegs;
				this.lmtjt = fangleOfLowPartInDegs;
			}

			// Draw shape data.
			if(null != lmtjp)
			{
				m_rd.ClearStencil(this.lmtfs, 0);
				m_rd.DrawDataAsStencil(this.lmtjp);
			}
		}

    }
}
