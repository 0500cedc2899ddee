/*
 * Draws one rotated rectangular fill for the chart's renderer m_rd. The fill can be none, a colour
 * or gradient, a bitmap, or colour laid over a bitmap, and the rectangle can have an optional
 * border and be clipped to the XY graph area. Each draw that clips to the graph saves the
 * renderer's current clip first and restores it afterwards, so the caller's clip is unchanged on
 * return.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Threading;
using ElvaRo.WPF.ChartingMVVM.AppearanceMode;
using ElvaRo.WPF.ChartingMVVM.Bars3D;
using ElvaRo.WPF.ChartingMVVM.Demos;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.InternalForms.Annotations;
using ElvaRo.WPF.ChartingMVVM.Markers;
using ElvaRo.WPF.ChartingMVVM.Precialized;
using ElvaRo.WPF.ChartingMVVM.Serialization;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.ViewPie3D;
using ElvaRo.WPF.ChartingMVVM.ViewPieFunnel;
using ElvaRo.WPF.ChartingMVVM.Views.ViewBarPolarChart;
using ElvaRo.WPF.ChartingMVVM.Views.ViewBarPolarChart.Axis;
using ElvaRo.WPF.ChartingMVVM.Views.ViewBarPolarChart.Plate;
using ElvaRo.WPF.ChartingMVVM.Views.ViewFunctions;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY.Annotations;
using ElvaRo.WPF.ChartingMVVM.Themes;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Collections.ObjectModel;
using ElvaRo.WPF.ChartingMVVM.ExceptionTypes;
using ElvaRo.WPF.ChartingMVVM.Legend;
using ElvaRo.WPF.ChartingMVVM.Launchpad;
using ElvaRo.WPF.ChartingMVVM.Printing.Pages;
using ElvaRo.WPF.ChartingMVVM.ViewPie;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSurface3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXYZ;
using ElvaRo.WPF.ChartingMVVM.Printing;
using ElvaRo.WPF.ChartingMVVM.RenderHook;
using ElvaRo.WPF.ChartingMVVM.ViewIsoTrigger;
using ElvaRo.WPF.ChartingMVVM.ViewPieFunnel.Axis;
using ElvaRo.WPF.ChartingMVVM.Views.ViewLogicBar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY.Axis;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith.Scale;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith.Scale.Annotations;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY.AxisLayout;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY.Cursors;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY.Palettes;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ValueList;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXYZ.Axis;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXYZ.AxisMarkers;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.ViewPie3D.Axis;
using ElvaRo.WPF.ChartingMVVM.ViewPieFunnel.Caption;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.Axis;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSurface3D.Axis;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY.MarkersConnectionHandler;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY.Series;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY.Series.WaveletAnalysis;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY.XAxisLayout;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY.YAxisLayout;
using ElvaRo.RenderingDefinitions.MouseEvents;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith.Scale.Axis;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY.Markers;
using ElvaRo.WPF.ChartingMVVM.ViewBars3D;
using ElvaRo.WPF.ChartingMVVM.ViewBars3D.AxisLayout;
using ElvaRo.WPF.ChartingMVVM.ViewBars3D.ViewBarsAppearance;
using ElvaRo.WPF.ChartingMVVM.ViewBars3D.ViewBarsAppearance.Series;
using ElvaRo.WPF.ChartingMVVM.ViewTrUtilization;
using ElvaRo.WPF.ChartingMVVM.Printing.LayoutEditor;
using ElvaRo.WPF.ChartingMVVM.Printing.LayoutEditor.Templates;
using ElvaRo.WPF.ChartingMVVM.ViewIsoTrigger.Axis;
using ElvaRo.WPF.ChartingMVVM.ViewTrUtilization.Axis;
using ElvaRo.RenderingEngine.Modifiers;
using ElvaRo.WPF.ChartingMVVM.Dispatching;
using ElvaRo.WPF.ChartingMVVM.DockingViews;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.Series;
using ElvaRo.WPF.ChartingMVVM.RenderHook3D.Meshes;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSurface3D.Series;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.ValueList;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSurface3D.ValueList;
using ElvaRo.RenderingEngine.Modifiers.Annotations;
using System.Windows.Interop;
using ElvaRo.Printing;
using ElvaRo.RenderingEngine.Modifiers.Progress;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region Private members

		/// <summary>
		/// Draws a rectangle at position with the given size and fill, rotated by rotationAngle
		/// around rotationCenter. The fill's m_enumStyle sets how many renderer calls run and in
		/// what order: a colour rectangle before the bitmap, a bitmap, or a colour rectangle after
		/// it.
		/// </summary>
		private void mtvpv(ElvaRo.RenderingDefinitions.PointInt position, PointFloat rotationCenter, SizeInt size, EventMarkerFill fill, Boolean clipToGraph, double rotationAngle, BorderType borderType, float borderWidth, ColorRD borderColor, ColorRD secondaryBorderColor)
		{
			// With no renderer there is nothing to draw into, so the call does nothing.
			if (m_rd == null)
				return;
			// An unfilled rectangle is still drawn when it has a visible border. It is skipped
			// only when the border type is None or its width is zero or negative.
			if (fill.m_enumStyle == Markers.RectFillStyle.None)
			{
				if (borderType == ElvaRo.WPF.ChartingMVVM.BorderType.None || borderWidth <= 0)
					return;
			}

			// mttdu reads the current clip so it can be put back after drawing. The clip is then
			// narrowed to m_viewXY.mtxxm while drawing.
			RectangleRD savedClip = RectangleRD.Empty;
			if (clipToGraph)
			{
				savedClip = m_rd.mttdu();
				m_rd.mttdv(m_viewXY.mtxxm);
			}
			// The fill's two colours and its gradient direction go to mudyq.
			ColorRD color1 = fill.mtsnw;
			ColorRD color2 = fill.mtuot;
			Direction gradientDirection = fill.m_enumGradientDirection;
			// With no fill, the body is made transparent with no gradient, so mudyq draws only the
			// border.
			if (fill.m_enumStyle == ElvaRo.WPF.ChartingMVVM.Markers.RectFillStyle.None)
			{
				color1 = ElvaRo.RenderingDefinitions.ColorRD.Transparent;
				gradientDirection = Direction.None;
			}

			var location = new PointInt(position.X, position.Y);
			var rectSize = new SizeInt(size.Width, size.Height);
			var center = new PointFloat(rotationCenter.X, rotationCenter.Y);
			// For every style except ColorOverBitmap, the colour rectangle and its border are
			// drawn here, before any bitmap. For ColorOverBitmap this step moves to the end of the
			// method.
			if (fill.m_enumStyle != ElvaRo.WPF.ChartingMVVM.Markers.RectFillStyle.ColorOverBitmap)
				m_rd.mudyq(center, (PointFloat)location, (SizeFloat)rectSize, color1, color2, (global::jjkmp)gradientDirection, rotationAngle, (global::jjknb)borderType, borderWidth, borderColor, secondaryBorderColor);

			// Restores the clip after the colour pass. The bitmap pass below saves and narrows it
			// again on its own.
			if (clipToGraph)
				m_rd.mttdv(savedClip);

			// The Bitmap and ColorOverBitmap styles both draw the fill's bitmap. For the Bitmap
			// style, it lands on top of the colour rectangle drawn above.
			if (fill.m_enumStyle == ElvaRo.WPF.ChartingMVVM.Markers.RectFillStyle.Bitmap || fill.m_enumStyle == ElvaRo.WPF.ChartingMVVM.Markers.RectFillStyle.ColorOverBitmap)
			{
				var savedBitmapClip = RectangleRD.Empty;
				if (clipToGraph)
				{
					savedBitmapClip = m_rd.mttdu();

					m_rd.mttdv(m_viewXY.mtxxm);
				}
				// mtqro holds the renderer handle for the bitmap. A negative value, or a true
				// result from mtrqc for that handle, makes mtqig build a new one from mtubm and
				// the image alpha. The new handle is stored back on the fill, so later calls can
				// reuse it.
				if (fill.m_bitmapFill.mtqro < 0 || m_rd.mtrqc(fill.m_bitmapFill.mtqro))
				{
					fill.m_bitmapFill.mtqro = m_rd.mtqig(fill.m_bitmapFill.mtubm, fill.m_bitmapFill.m_iImageAlpha);
				}
				// With an Inner border, the bitmap area is inset by the border width. For example,
				// a 3-pixel inner border gives an inset of 3f. Any other border type gives an
				// inset of 0.
				float bitmapInset = 0f;
				if (borderType == ElvaRo.WPF.ChartingMVVM.BorderType.Inner)
					bitmapInset = borderWidth;
				// The bitmap is drawn with the same centre, location, size and rotation as the
				// colour rectangle, using the fill's layout and its three further settings. The
				// call's result is kept in mtutr.
				mtutr = m_rd.mtteh(center, new ElvaRo.RenderingDefinitions.PointFloat(location.X, location.Y), new SizeFloat(rectSize.Width, rectSize.Height), fill.m_bitmapFill.mtqro, (global::jjkmz)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.mtubj, fill.m_bitmapFill.mtubk, fill.m_bitmapFill.mtubi, rotationAngle, bitmapInset);
				if (clipToGraph)
					m_rd.mttdv(savedBitmapClip);
			}

			// For ColorOverBitmap, the colour rectangle and its border are drawn after the bitmap,
			// so they lie over it. This call runs without the graph clip, since that was restored
			// just above.
			if (fill.m_enumStyle == ElvaRo.WPF.ChartingMVVM.Markers.RectFillStyle.ColorOverBitmap)
			{
				m_rd.mudyq(center, (PointFloat)location, (SizeFloat)rectSize, color1, color2, (global::jjkmp)gradientDirection, rotationAngle, (global::jjknb)borderType, borderWidth, borderColor, secondaryBorderColor);
			}
		}
		#endregion
	}
}
