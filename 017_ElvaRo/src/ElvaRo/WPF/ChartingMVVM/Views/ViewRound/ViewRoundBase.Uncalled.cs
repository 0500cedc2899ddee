// Out of the build: first-commit members of ViewRoundBase.cs, kept verbatim. Uncalled (their names occur in no other line of 014-018/021-023), written on members declared nowhere.
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using System.ComponentModel;
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using RD_DX=ElvaRo.RenderingDefinitions;
using System.Collections;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewRound
{
	public abstract partial class ViewRoundBase
	{
		/// <summary>
		/// This is the same calculation as mtyau, but the zoomScale is applied as an absolute scale
		/// rather than multiplied onto the current one.
		/// </summary>
		internal void mtyjn(PointInt coord, double zoomScale)
		{
			if (this.m_chart==null)
			{
				return;
			}
			if (System.Math.Abs(zoomScale) < 0.001)
			{
				zoomScale=0.001;
			}
			RD_DX::PointFloat graphSize=this.mtxoc;
			RD_DX::PointFloat point=new RD_DX::PointFloat(coord.X, coord.Y);
			RD_DX::PointFloat relative=point / graphSize;
			RD_DX::PointFloat scaledSize=graphSize / (float)zoomScale;
			RD_DX::PointFloat offset=relative * scaledSize;
			RD_DX::PointFloat center=point - offset + ElvaRo.Common.InternalExtensions.InternalExtensions.LTC(this.m_rectfMarginArea) / graphSize * scaledSize + ElvaRo.Common.InternalExtensions.InternalExtensions.SizeToPF(this.m_rectfMarginArea) / graphSize * scaledSize / 2f;
			this.ZoomAbsolute(this.CoordsToUCValue(center, false), zoomScale);
		}
	}
}
