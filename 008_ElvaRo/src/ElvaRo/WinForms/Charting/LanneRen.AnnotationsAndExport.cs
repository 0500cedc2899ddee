/*
 * Draws the chart's text overlays, notice labels and annotation shapes, and exports the chart to
 * an image file at a chosen size. RenderAnnotation draws each annotation in layers: shadow, arrow,
 * fill with highlight, border, text and then handles. It uses the stencil of m_rd to limit each
 * layer, and the handle helpers swap in a highlighted copy of a handle path when it is hovered or
 * selected. A sized SaveToFile first calls PrepareExport, which forces synchronous updates, stops
 * the timer and saves margins and axis title distances. It then resizes the render target and
 * waits briefly on lmtir, which OnImageDrawnCheckFile sets after a frame. After that, ibiiy undoes
 * the setup, or, if the frame has not arrived, the pending request is kept in lmtiy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting
{
	#region public class LightningChart : System.Windows.Forms.UserControl
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		#region Callbacks
		// Chart fields that the hint and debug overlays below read (m_fontHintText, m_colorHintText, m_fontRenderType, and m_strRenderType = the
		// text GetD2DDriverDescription builds).
		internal ElvaRo.RenderingDefinitions.SharedFont lmtez;
		/// <summary>
		/// Colour of the hint text drawn by ibiil: alpha 200, red 247, green 194, blue 0, so the
		/// text is slightly translucent.
		/// </summary>
		private static ElvaRo.RenderingDefinitions.ColorRD lmtfa = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, (int)247, (int)194, 0);
		/// <summary>
		/// Font of the debug overlay, made on the first DrawDebugOverlay call that shows data and
		/// reused on later frames.
		/// </summary>
		internal ElvaRo.RenderingDefinitions.SharedFont lmtex;
		/// <summary>
		/// Put first in the non-lmtim debug text; a null value adds nothing to the string
		/// concatenation.
		/// </summary>
		internal string m_szRenderDeviceAndD2D10DriverAndDeviceInfo;

		/// <summary>
		/// Draws m_strHint once per call, after UpdateHintAndStatisticsCollection refreshes it. The
		/// refresh itself only runs when lmthp exists with a nonzero Status and m_rd is a
		/// RenderingEngineBase.
		/// </summary>
		private void ibiil()
		{
			if (lmthp == null || lmthp.Status == 0)
				return;

			if (m_rd == null || !(m_rd is ElvaRo.RenderingEngine.RenderingEngineBase))
				return;

			UpdateHintAndStatisticsCollection();

			// The hint can be empty after the refresh, and nothing is drawn then.
			if (string.IsNullOrEmpty(m_strHint))
				return;

			// Created once and kept in lmtez, so later frames skip the lookup.
			if (lmtez == null)
				lmtez = gtaxq.uwaha(gtaxp.mytmn);

			RenderingDefinitions.PointFloat textPosition;
			// With no _evaluationNag the text is placed at the control center. Otherwise it uses the
			// notice's X and its Y plus half its height.
			if (_evaluationNag == null)
				textPosition = new RenderingDefinitions.PointFloat(lmtct / 2f, lmtcs / 2f);
			else
			{
				textPosition = new RenderingDefinitions.PointFloat(
						(float)_evaluationNag._label.m_pnLocation.m_dX,
						(float)(_evaluationNag._label.m_pnLocation.m_dY +
						(_evaluationNag._label.Size.Height) / 2D));
			}

			// The text is aligned Center horizontally and Far vertically against textPosition. The
			// position comes from the evaluation label, whose location ibiin sets to the control
			// centre.
			m_rd.DrawString(m_strHint, textPosition, lmtez,
				lmtfa, ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Far);
		}

		/// <summary>
		/// Draws a multi-line text block near the top-left in translucent light green, only while
		/// m_chartOptions.m_bShowDebugData is set. With lmtim set, the text is a fixed block of
		/// lines. Otherwise it is built from renderer info, font quality, frame count, FPS,
		/// assembly version and lmtbt.m_DebugString.
		/// </summary>
		private void DrawDebugOverlay()
		{
			if (m_rd == null)
				return;

			if (!m_chartOptions.m_bShowDebugData)
				return;

			if (lmtex == null)
				lmtex = gtaxq.uwaha(gtaxp.mytmo);

			// Each AppendFormat call below passes two arguments to this format string.
			string lineFormat = gtbbp.ljpln(45169);
			string text = "";
			if (lmtim)
			{
				StringBuilder builder = new StringBuilder();
				builder.AppendLine(gtbbp.ljpln(45153));
				builder.AppendLine(gtbbp.ljpln(45146));
				builder.AppendLine("");
				builder.AppendLine(gtbbp.ljpln(45998));
				builder.AppendLine(gtbbp.ljpln(46056));
				builder.AppendLine(gtbbp.ljpln(45938));
				builder.AppendLine(gtbbp.ljpln(45901));
				builder.AppendLine("");
				builder.AppendLine(gtbbp.ljpln(45815));
				builder.AppendLine("");
				builder.AppendLine(gtbbp.ljpln(45602));
				builder.AppendLine("");
				builder.AppendFormat(lineFormat, gtbbp.ljpln(46522), gtbbp.ljpln(46521));
				builder.AppendFormat(lineFormat, gtbbp.ljpln(46481), gtbbp.ljpln(46484));
				builder.AppendFormat(lineFormat, gtbbp.ljpln(46579), gtbbp.ljpln(46582));
				builder.AppendLine("");

				builder.AppendLine(gtbbp.ljpln(46575));
				builder.AppendLine("");
				builder.AppendLine(gtbbp.ljpln(46354));
				builder.AppendLine("");

				builder.AppendLine(gtbbp.ljpln(46448));
				builder.AppendLine(gtbbp.ljpln(46406));
				builder.AppendLine("");

				builder.AppendLine(gtbbp.ljpln(46220));
				builder.AppendLine(gtbbp.ljpln(46139));
				builder.AppendLine("");

				builder.AppendLine(gtbbp.ljpln(46185));
				builder.AppendLine(gtbbp.ljpln(47010));
				text = builder.ToString();
			}
			else
			{
				string fontsQuality = m_renderOptions.m_fontsQuality.ToString();
				string fontsText = gtbbp.ljpln(47095) + fontsQuality;

				string newLine = "", frameCountText = "";
				// m_rd was already checked at entry. newLine is only set here, so if this branch
				// were skipped, the blank lines added near the end would be empty too.
				if (m_rd != null)
				{
					newLine = gtbbp.ljpln(47077);
					frameCountText = gtbbp.ljpln(47083) + m_rd.FrameCount.ToString();
				}

				string fpsText = "";
				var renderer = m_rd;
				if (renderer != null)
				{
					double fps = renderer.FPS;

					// A negative FPS leaves fpsText empty, while zero is shown. For example, FPS
					// -1 adds no FPS line.
					if (0D <= fps)
						fpsText = gtbbp.ljpln(47056)
							+ fps.ToString(gtbbp.ljpln(47067));

				}

				string versionText = "";
				versionText += gtbbp.ljpln(47077);
				// The version is read from the assembly that holds this code, not from the host
				// application.
				System.Version assemblyVersion = System.Reflection.Assembly.
					GetExecutingAssembly().GetName().Version;
				versionText += gtbbp.ljpln(47070) + assemblyVersion.ToString();
				if (1 < Version.Length)
					versionText += gtbbp.ljpln(47051);

				versionText += gtbbp.ljpln(47077);

				// The parts are joined in a fixed order, with lmtbt.m_DebugString always last.
				text = m_szRenderDeviceAndD2D10DriverAndDeviceInfo + fontsText + frameCountText + fpsText
					+ versionText + newLine + newLine + gtbbp.ljpln(47077)
					+ newLine + lmtbt.m_DebugString;
			}

			// X is inset by 2 and Y is 0; both alignments are Far relative to this point.
			var textPosition = new RenderingDefinitions.PointFloat(2.0f, 0.0f);

			// Alpha 220 is applied to LightGreen.
			var textColor = ColorRD.FromArgb(220, ColorRD.LightGreen);

			m_rd.DrawString(text, textPosition, lmtex, textColor, ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Far);

		}

		/// <summary>
		/// Creates the evaluation notice on the first call and draws its label through GDI. The
		/// label location is rewritten to the control centre on every call, so a resize takes
		/// effect on the next draw, and ibiil reads that location to place the hint.
		/// </summary>
		private void ibiin()
		{
			if (_evaluationNag == null)
				_evaluationNag = new Nags.EvaluationNag(this);
			_evaluationNag._label.m_pnLocation.m_dX = lmtct / 2d;
			_evaluationNag._label.m_pnLocation.m_dY = lmtcs / 2d;
			DrawOverlayLabelGdi(_evaluationNag._label);
		}

		/// <summary>
		/// Like ibiin, except the label text is replaced on every call, so the latest text is
		/// always the one drawn.
		/// </summary>
		private void ibiio(string text)
		{
			if (_licensingNag == null)
				_licensingNag = new Nags.LicensingNag();
			_licensingNag._label.m_strText = text;
			_licensingNag._label.m_pnLocation.m_dX = lmtct / 2d;
			_licensingNag._label.m_pnLocation.m_dY = lmtcs / 2d;
			DrawOverlayLabelGdi(_licensingNag._label);
		}

		/// <summary>
		/// Creates the academic notice once, then recentres and draws its label on each call.
		/// </summary>
		private void ibiip()
		{
			if (_academicNag == null)
				_academicNag = new Nags.AcademicNag(this);
			_academicNag._label.m_pnLocation.m_dX = lmtct / 2d;
			_academicNag._label.m_pnLocation.m_dY = lmtcs / 2d;
			DrawOverlayLabelGdi(_academicNag._label);
		}

		/// <summary>
		/// text and flag only reach the constructor on the first call; later calls with other
		/// values still draw the label built the first time.
		/// </summary>
		private void ibiiq(string text, bool flag)
		{
			if (_trialTimeAllmostOverNag == null)
				_trialTimeAllmostOverNag = new Nags.TrialTimeAllmostOverNag(this, text, flag);
			_trialTimeAllmostOverNag._label.m_pnLocation.m_dX = lmtct / 2d;
			_trialTimeAllmostOverNag._label.m_pnLocation.m_dY = lmtcs / 2d;
			DrawOverlayLabelGdi(_trialTimeAllmostOverNag._label);
		}

		/// <summary>
		/// Positions the label from its own m_size, unlike the other notices. For example, a
		/// 800x600 control with a 200x50 label gives X = 800 - 100 = 700 and Y = 600 - 25 = 575.
		/// </summary>
		private void ibiir()
		{
			if (_subscriptionExpiredNag == null)
				_subscriptionExpiredNag = new Nags.SubscriptionEndedNag(this);
			_subscriptionExpiredNag._label.m_pnLocation.m_dX =
				lmtct - _subscriptionExpiredNag._label.m_size.m_dWidth / 2d;
			_subscriptionExpiredNag._label.m_pnLocation.m_dY =
				lmtcs - _subscriptionExpiredNag._label.m_size.m_dHeight / 2d;
			DrawOverlayLabelGdi(_subscriptionExpiredNag._label);
		}

		/// <summary>
		/// Does nothing when m_fillBackground is null. The rectangle starts at -1 on both axes, and
		/// its other two values are lmtct and lmtcs plus one.
		/// </summary>
		private void DrawChartBackgroundFill()
		{
			if (m_fillBackground != null)
			{
				var bounds = new RectangleRD(-1f, -1f, lmtct + 1, lmtcs + 1);
				ibivn(bounds, m_fillBackground, false, RectangleRD.Empty, false, false);
			}
		}

		/// <summary>
		/// Paints one annotation from paths already stored on it; a null path skips that part. The
		/// layers go in order, so later ones overdraw earlier ones. Text items are appended to
		/// layerItems only when the annotation uses layer grouping.
		/// </summary>
		private void RenderAnnotation(AnnotationBase annotation, List<BatchTextDrawItem> layerItems)
		{
			DrawData arrowStartPath = annotation.navel;
			DrawData arrowEndPath = annotation.naven;
			DrawData borderPath = annotation.naujt;
			DrawData cornerPath = annotation.navep;
			DrawData fillPath = annotation.naujr;
			DrawData firstHandlePath = annotation.navez;
			DrawData centerHandlePath = annotation.navev;
			DrawData lastHandlePath = annotation.navex;
			var handlePaths = annotation.navet;
			var center = annotation.navgj;
			var size = annotation.navgl;
			var textLocation = annotation.navfy;
			var textOffset = annotation.navga;

			// The Arrow style never gets a border here, and never gets the shadow below.
			bool drawBorder = borderPath != null && annotation.m_bBorderVisible &&
				annotation.m_style != AnnotationStyle.Arrow;

			bool drawFill = fillPath != null && annotation.pablr();

			var pathShadow = annotation.naver;
			DrawData arrowPath;
			if (annotation.m_shadow.m_bVisible && pathShadow != null &&
				annotation.m_style != AnnotationStyle.Arrow)
			{
				// Antialiasing is switched on for the shadow only when no border follows. It is
				// switched off after the shadow in every case.
				if (!drawBorder)
					m_rd.EnableAntiAlias(true);

				// The stencil is cleared and built from pathShadow before the rectangle is drawn,
				// then disabled afterwards. So the shadow rectangle is drawn with the stencil from
				// the shadow path active.
				m_rd.ClearStencil(lmtfs, 0);
				m_rd.DrawDataAsStencil(pathShadow);
				// The rectangle is the annotation's box centred on center, shifted by the shadow
				// offset. For example, center (100,50), size 40x20 and offset (3,3) give left 83,
				// top 43, size 40x20.
				var shadowBounds = new RectangleRD(
					center.X - (size.Width / 2f) + annotation.m_shadow.m_offset.m_iX,
					center.Y - (size.Height / 2f) + annotation.m_shadow.m_offset.m_iY,
					size.Width, size.Height);
				// A temporary solid fill carries the shadow colour and is disposed once drawn.
				Fill shadowFill = new Fill(null);
				shadowFill.m_color = annotation.m_shadow.color;
				shadowFill.m_enumGradientFillType = GradientFill.Solid;

				DrawRect(shadowBounds, annotation.navgn, shadowFill, false,
					RectangleRD.Empty, annotation.m_dAngle,
					BorderType.None, 0.0f,
					ColorRD.Transparent, ColorRD.Transparent, true, false);

				m_rd.DisableStencil();
				m_rd.EnableAntiAlias(false);
				shadowFill.Dispose();
			}

			arrowPath = annotation.navej;
			if (arrowPath != null && annotation.pablq())
			{
				bool arrowAntialiased = (annotation.m_lineStyleArrow.m_enumAntiAliasing !=
					LineAntialias.None);

				if (arrowAntialiased)
					m_rd.EnableAntiAlias(true);

				// With a fill present, the stencil is built from lmtke with fillPath cleared out
				// of it, and the arrow and its end caps are drawn while it is active.
				if (drawFill)
				{
					m_rd.ClearStencil(lmtfs, 0);
					m_rd.DrawDataAsStencil(lmtke);
					m_rd.ClearDataFromStencil(fillPath);
				}

				m_rd.DrawWithDrawData(arrowPath);

				if (arrowStartPath != null)
					m_rd.DrawWithDrawData(arrowStartPath);
				if (arrowEndPath != null)
					m_rd.DrawWithDrawData(arrowEndPath);

				if (drawFill)
					m_rd.DisableStencil();

				if (arrowAntialiased)
					m_rd.EnableAntiAlias(false);
			}

			if (drawFill)
			{
				// Antialiasing is enabled when the border is hidden, when the border's
				// antialiasing is anything but Normal, or when bitmap smoothing is set.
				if (!annotation.m_bBorderVisible ||
					(annotation.m_lineStyleBorder.m_enumAntiAliasing !=
					LineAntialias.Normal) ||
					annotation.m_fill.m_bitmapSmoothingFilter != BitmapSmoothing.None)
				{
					m_rd.EnableAntiAlias(true);
				}

				m_rd.ClearStencil(lmtfs, 0);
				m_rd.DrawDataAsStencil(fillPath);
				// The corner path joins the stencil only for the three rounded styles.
				if (cornerPath != null)
				{
					if (annotation.m_style == AnnotationStyle.RoundedCallout ||
						annotation.m_style == AnnotationStyle.RoundedRectangle ||
						annotation.m_style == AnnotationStyle.RoundedRectangleArrow)
					{
						m_rd.DrawDataAsStencil(cornerPath);
					}
				}

				// Antialiasing stays on for the fill only when a border is drawn and bitmap
				// smoothing is set.
				if (!drawBorder || annotation.m_fill.m_bitmapSmoothingFilter ==
					BitmapSmoothing.None)
				{
					m_rd.EnableAntiAlias(false);
				}

				// The fill box is centred on center, with no offset.
				var fillBounds = new RectangleRD(
					center.X - (size.Width / 2f),
					center.Y - (size.Height / 2f),
					size.Width, size.Height);

				DrawRect(fillBounds, annotation.navgn, annotation.m_fill, false,
					RectangleRD.Empty, annotation.m_dAngle,
					BorderType.None, 0.0f, ColorRD.Transparent,
					ColorRD.Transparent, true, false);

				// && binds tighter than ||, so this reads as (not Idle and selected) or
				// function-highlighted.
				if (annotation.m_eInteraction != UserInteractiveObject.InteractionState.Idle && annotation.m_bSelected ||
					annotation.m_functionHighlightBool)
				{
					if (annotation.m_mouseHighlight == Highlight.Blink ||
						annotation.m_mouseHighlight == Highlight.Simple)
					{
						ColorRD highlightColor = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
						// Blink uses lmtby and counts the draw in lmtcq. Simple uses the default
						// highlight colour. Either colour is drawn at alpha 100 over the fill.
						if (annotation.m_mouseHighlight == Highlight.Blink)
						{
							highlightColor = lmtby;
							lmtcq++;
						}
						else if (annotation.m_mouseHighlight == Highlight.Simple)
							highlightColor = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);

						Fill highlightFill = new Fill(null);
						highlightFill.m_color = ColorRD.FromArgb(100, highlightColor);
						highlightFill.m_enumStyle = RectFillStyle.ColorOnly;
						highlightFill.m_enumGradientFillType = GradientFill.Solid;

						DrawRect(fillBounds, annotation.navgn, highlightFill, false,
							RectangleRD.Empty, annotation.m_dAngle,
							BorderType.None, 0.0f, ColorRD.Transparent,
							ColorRD.Transparent, true, false);

						highlightFill.Dispose();
						highlightFill = null;
					}
				}

				// One DisableStencil covers both the fill and its highlight.
				m_rd.DisableStencil();
			}

			if (drawBorder)
			{
				bool borderAntialiased = (annotation.m_lineStyleBorder.m_enumAntiAliasing !=
					LineAntialias.None);
				if (borderAntialiased)
					m_rd.EnableAntiAlias(true);

				// Index 0 makes DrawAnnotationBorder use navge as the box when the border colour
				// is translucent.
				DrawAnnotationBorder(0, annotation, borderPath);
				// Only the local copy is cleared; the annotation's field keeps its path.
				borderPath = null;

				if (borderAntialiased)
					m_rd.EnableAntiAlias(false);
			}

			if (annotation.m_textStyle.m_bVisible)
			{
				// navgu is cleared before DrawAnnotationText, so it holds only this frame's text
				// items when copied into layerItems.
				annotation.navgu.Clear();
				DrawAnnotationText(annotation, textLocation, textOffset);

				if (annotation.m_bLayerGrouping)
					layerItems.AddRange(annotation.navgu);
			}

			// Handles are drawn when the annotation is selected or navfn is nonzero. A width of 50
			// is passed to every handle helper.
			if (annotation.m_bSelected || annotation.navfn != 0)
			{
				m_rd.EnableAntiAlias(true);
				if (firstHandlePath != null)
					DrawFirstHandle(annotation, ref firstHandlePath, 50);
				DrawCenterHandles(annotation, ref centerHandlePath, handlePaths, 50);
				if (lastHandlePath != null)
					DrawLastHandle(annotation, ref lastHandlePath, 50);
				m_rd.EnableAntiAlias(false);
			}
		}

		/// <summary>
		/// With an opaque border colour (alpha 255), the path is drawn directly, masked only when
		/// clipPath is given. Otherwise the path becomes a stencil, minus clipPath if given, and a
		/// box filled with the border colour is drawn through it. m_fillBorder.m_color is
		/// overwritten each call.
		/// </summary>
		private void DrawAnnotationBorder(int boundsIndex, AnnotationBase annotation, DrawData path,
			DrawData clipPath = null)
		{
			if (annotation.m_lineStyleBorder.natja.A == 255)
			{
				if (clipPath != null)
				{
					m_rd.ClearStencil(lmtfs, 0);
					m_rd.DrawDataAsStencil(path);
					m_rd.ClearDataFromStencil(clipPath);
				}
				m_rd.DrawWithDrawData(path);
				if (clipPath != null)
					m_rd.DisableStencil();
			}
			else
			{
				m_rd.ClearStencil(lmtfs, 0);
				m_rd.DrawDataAsStencil(path);
				if (clipPath != null)
					m_rd.ClearDataFromStencil(clipPath);

				RectangleRD bounds;
				if (boundsIndex == 0)
					bounds = annotation.navge;
				else
					bounds = annotation.navgf;

				annotation.m_fillBorder.m_color = annotation.m_lineStyleBorder.natja;

				DrawRect(bounds, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f),
					annotation.m_fillBorder, false, RectangleRD.Empty, 0,
					BorderType.None, 0.0f, ColorRD.Transparent,
					ColorRD.Transparent, true, false);

				m_rd.DisableStencil();
			}
		}

		/// <summary>
		/// Draws the single handle in path and each handle in paths. The single handle is
		/// highlighted when navfj is hkqpt or navfn is ludno. With hkqps, every item in paths is
		/// highlighted; with ludnn, only the item whose position equals navfl. For example, navfl 2
		/// with ludnn highlights the third item only. Highlight copies are disposed after drawing.
		/// </summary>
		private void DrawCenterHandles(AnnotationBase annotation, ref DrawData path,
			DrawData[] paths, double width)
		{
			if (path != null)
			{
				DrawData highlightPath = null;
				if (annotation.navfj == AnnotationBase.shtrq.hkqpt ||
					annotation.navfn == AnnotationBase.shtrr.ludno)
				{
					if (annotation.m_mouseHighlight == Highlight.Simple)
						highlightPath = m_rd.MakeHighlightedTriangleDrawData(path, ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), width);
					else if (annotation.m_mouseHighlight == Highlight.Blink)
					{
						highlightPath = m_rd.MakeHighlightedTriangleDrawData(path, lmtby, width);
						lmtcq++;
					}
				}

				if (highlightPath != null)
				{
					m_rd.DrawWithDrawData(highlightPath);
					DrawData.Dispose(highlightPath);
				}
				else
				{
					m_rd.DrawWithDrawData(path);
					// Because path is passed by ref, this clears the caller's variable as well.
					path = null;
				}
			}

			if (paths != null)
			{
				int index = 0;
				foreach (DrawData item in paths)
				{
					DrawData highlightPath = null;
					if (annotation.navfj == AnnotationBase.shtrq.hkqps ||
						annotation.navfl == index &&
						annotation.navfn == AnnotationBase.shtrr.ludnn)
					{
						if (annotation.m_mouseHighlight == Highlight.Simple)
							highlightPath = m_rd.MakeHighlightedTriangleDrawData(item, ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), width);
						else if (annotation.m_mouseHighlight == Highlight.Blink)
						{
							highlightPath = m_rd.MakeHighlightedTriangleDrawData(item, lmtby, width);
							lmtcq++;
						}
					}

					if (highlightPath != null)
					{
						m_rd.DrawWithDrawData(highlightPath);
						highlightPath.Dispose();
					}
					else
						m_rd.DrawWithDrawData(item);

					index++;
				}
			}
		}

		/// <summary>
		/// Draws the first handle, substituting a highlighted copy when navfj is hkqpu or navfn is
		/// ludnp. The copy is disposed right after drawing.
		/// </summary>
		private void DrawFirstHandle(AnnotationBase annotation, ref DrawData path,
			double width)
		{
			DrawData highlightPath = null;
			if (annotation.navfj == AnnotationBase.shtrq.hkqpu ||
				annotation.navfn == AnnotationBase.shtrr.ludnp)
			{
				if (annotation.m_mouseHighlight == Highlight.Simple)
					highlightPath = m_rd.MakeHighlightedTriangleDrawData(path, ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), width);
				else if (annotation.m_mouseHighlight == Highlight.Blink)
				{
					highlightPath = m_rd.MakeHighlightedTriangleDrawData(path, lmtby, width);
					lmtcq++;
				}
			}

			if (highlightPath != null)
			{
				m_rd.DrawWithDrawData(highlightPath);
				DrawData.Dispose(highlightPath);
			}
			else
				m_rd.DrawWithDrawData(path);
		}

		/// <summary>
		/// Same as DrawFirstHandle, but keyed on hkqpr and ludnm.
		/// </summary>
		private void DrawLastHandle(AnnotationBase annotation, ref DrawData path,
			double width)
		{
			DrawData highlightPath = null;
			if (annotation.navfj == AnnotationBase.shtrq.hkqpr ||
				annotation.navfn == AnnotationBase.shtrr.ludnm)
			{
				if (annotation.m_mouseHighlight == Highlight.Simple)
					highlightPath = m_rd.MakeHighlightedTriangleDrawData(path, ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), width);
				else if (annotation.m_mouseHighlight == Highlight.Blink)
				{
					highlightPath = m_rd.MakeHighlightedTriangleDrawData(path, lmtby, width);
					lmtcq++;
				}
			}

			if (highlightPath != null)
			{
				m_rd.DrawWithDrawData(highlightPath);
				DrawData.Dispose(highlightPath);
			}
			else
				m_rd.DrawWithDrawData(path);
		}
		#endregion

		#region Gdi methods.

		#region public
		/// <summary>
		/// Forwards with no antialias options.
		/// </summary>
		public bool SaveToFile(string fileName, int width, int height,
			bool AllowScreenCoordinateChanges = true)
		{
			return SaveToFile(fileName, null, width, height,
				AllowScreenCoordinateChanges);
		}
		/// <summary>
		/// Exports at the control's current size with no antialias options.
		/// </summary>
		public bool SaveToFile(string fileName)
		{
			return SaveToFile(fileName, null);
		}
		#endregion

		#region internal
		/// <summary>
		/// Undoes the export setup: it restores margins, the title distances saved in PrepareExport, the
		/// renderer size and the update type. It clears any pending export state in lmtiy.
		/// </summary>
		internal void ibiiy(int width, int height, Padding margins,
			ChartUpdateTypes updateType, bool restartTimer)
		{
			// Clearing lmtiy ends any export left pending by a timed-out wait.
			lmtiy = null;
			lmtbx = true;
			ibigv();
			ibigs();
			RestoreUpdateType(updateType);

			// Restores the margins of whichever view is active. For ViewXY it also sets each axis
			// title distance back to the value PrepareExport saved in its Default field.
			switch (m_chartType)
			{
				case ActiveView.ViewXY:
					m_viewXY.Margins = margins;
					if (m_viewXY.m_listYAxes != null)
					{
						foreach (var axisY in m_viewXY.m_listYAxes)
							axisY.m_title.m_iDistanceFromAxis =
								axisY.m_title.m_iDistanceFromAxisDefault;
					}
					if (m_viewXY.m_listXAxes != null)
					{
						foreach (var axisX in m_viewXY.m_listXAxes)
							axisX.m_title.m_iDistanceFromAxis =
								axisX.m_title.m_iDistanceFromAxisDefault;
					}
					break;

				case ActiveView.View3D:
					m_view3D.Margins = margins;
					break;

				case ActiveView.ViewPie3D:
					m_viewPie3D.Margins = margins;
					break;

				case ActiveView.ViewPolar:
					m_viewPolar.Margins = margins;
					break;

				case ActiveView.ViewSmith:
					m_viewSmith.Margins = margins;
					break;

				default:
					// An unexpected view type breaks into an attached debugger, and no margins are
					// restored.
					Debugger.Break();
					break;
			}

			// Undoes the lmtfo flag that PrepareExport raised.
			lmtfo = false;

			// The renderer leaves save mode before the control is resized back to its original
			// size.
			m_rd.EndRenderingForSave(width, height);
			OnResizeInner(width, height, false);

			ibigt(true);

			// The timer restarts only if PrepareExport found it running.
			if (restartTimer && lmtbp != null)
				lmtbp.Start();
		}

		/// <summary>
		/// Throttles exports. The first call only starts the stopwatch and does not wait. Later
		/// calls sleep for whatever is left of intervalMs since that start; the stopwatch is not
		/// reset here. For example, interval 100 and 30 ms elapsed sleeps 70; 150 ms elapsed sleeps
		/// nothing.
		/// </summary>
		private void ibiiz(long intervalMs)
		{
			if (lmtiq == null)
			{
				lmtiq = new Stopwatch();
				lmtiq.Start();
			}
			else
			{
				long remaining = intervalMs - lmtiq.ElapsedMilliseconds;
				if (0 < remaining)
					ChartTools.Sleep((int)remaining);
			}
		}

		/// <summary>
		/// Sets up an export. For SVG and EMF it selects GDI output to the file, or to a temp file
		/// when no name is given. It then forces synchronous updates, stops the timer, resets lmtir
		/// and computes the scale in lmtfv. It also copies the view margins, saves axis title
		/// distances for ibiiy, and frees cached draw data.
		/// </summary>
		private Padding PrepareExport(int width, int height, int currentWidth, int currentHeight,
			bool allowScaling, string fileName, TargetImageFormat format,
			out bool gdiRendering, out ChartUpdateTypes updateType, out bool timerWasRunning)
		{
			lmtge = false;
			m_bTriggerGDIRender = false;
			// These are the defaults for raster formats: no GDI rendering, and the destination is
			// the form.
			lmtdp = null;
			lmtcg = global::ElvaRo.Common.InternalEnums.Destination.Form;
			if (format == TargetImageFormat.Svg)
			{
				lmtge = true;
				m_bTriggerGDIRender = true;
				lmtdp = fileName;
				if (string.IsNullOrEmpty(fileName))
				{
					// Path.GetTempFileName creates an empty file and returns its path.
					string tempFile = Path.GetTempFileName();
					lmtdp = tempFile;
				}

				lmtcg = global::ElvaRo.Common.InternalEnums.Destination.FileSVG;
			}
			else if (format == TargetImageFormat.Emf)
			{
				lmtge = true;
				m_bTriggerGDIRender = true;
				lmtdp = fileName;
				if (string.IsNullOrEmpty(fileName))
				{
					string tempFile = Path.GetTempFileName();
					lmtdp = tempFile;
				}

				lmtcg = global::ElvaRo.Common.InternalEnums.Destination.FileEMF;
			}

			gdiRendering = lmtge;
			ibijb(out updateType);
			timerWasRunning = false;
			lmtfn = false;
			m_bWaitingForFrame = false;
			lmtfo = true;
			// timerWasRunning becomes true only here, when the timer was actually running.
			if (ChartTools.IsTimerEnabled(lmtbp))
			{
				timerWasRunning = true;
				lmtbp.Stop();
			}
			// The event is made once and reset for every export, so a signal left from an earlier
			// export cannot satisfy the new wait.
			if (lmtir == null)
				lmtir = new ManualResetEvent(false);
			lmtir.Reset();
			// The scale is the target size over the current size per axis. For example, 1600x900
			// from 800x450 gives (2, 2); with scaling off it is (1, 1).
			lmtfv = allowScaling ? new PointFloat((float)width / currentWidth, (float)height / currentHeight) : new PointFloat(1.0f, 1.0f);
			Padding margins = new Padding();
			ElvaRo.WinForms.Charting.Views.ViewBase view = null;
			switch (m_chartType)
			{
				case ActiveView.ViewXY:
					view = m_viewXY;
					break;
				case ActiveView.ViewPolar:
					view = m_viewPolar;
					break;
				case ActiveView.ViewSmith:
					view = m_viewSmith;
					break;
				case ActiveView.View3D:
					view = m_view3D;
					break;
				case ActiveView.ViewPie3D:
					view = m_viewPie3D;
					break;
			}
			if (view != null)
			{
				margins = view.Margins;
				// The margins are read and written back unchanged while lmtgx is one higher.
				lmtgx++;
				view.Margins = margins;
				lmtgx--;
			}
			if (m_chartType == ActiveView.ViewXY)
			{
				if (m_viewXY.m_listYAxes != null)
				{
					foreach (var axisY in m_viewXY.m_listYAxes)
						axisY.m_title.m_iDistanceFromAxisDefault = axisY.m_title.m_iDistanceFromAxis;
				}
				if (m_viewXY.m_listXAxes != null)
				{
					foreach (var axisX in m_viewXY.m_listXAxes)
						axisX.m_title.m_iDistanceFromAxisDefault = axisX.m_title.m_iDistanceFromAxis;
				}
			}
			lmtbu = true;
			ibigv();
			FreeAllDrawData(false);

			return margins;
		}

		/// <summary>
		/// Reports the update type in effect before the export, waits through ibiiz if a delay
		/// applies, then forces Sync. The delay is the frame-rate interval under LimitedFrameRate.
		/// When lmthp status is 1 and renderState is 2, the delay is raised to at least lmtgz; for
		/// example, an interval of 50 with lmtgz 200 waits 200.
		/// </summary>
		private void ibijb(out ChartUpdateTypes updateType)
		{
			int renderState;
			CheckLicense(out renderState);
			int status = lmthp != null ? lmthp.Status : 0;
			updateType = ChartUpdateTypes.Sync;
			long delay = 0;
			if (m_renderOptions != null)
			{
				updateType = m_renderOptions.UpdateType;
				if (updateType == ChartUpdateTypes.LimitedFrameRate)
					delay = m_renderOptions.m_iFrameRateLimitTimerInterval_UI;
				if (status == 1 && renderState == 2)
				{
					delay = delay < lmtgz ? lmtgz : delay;
				}
			}

			if (0 < delay)
				ibiiz(delay);

			// Switching to Sync comes after the wait; ibiiy later restores the saved type through
			// RestoreUpdateType.
			if (m_renderOptions != null)
				m_renderOptions.UpdateType = ChartUpdateTypes.Sync;
		}

		/// <summary>
		/// A one-shot frame handler for the sized export. It unsubscribes itself and releases lmtfm
		/// if held. It then records in lmtit whether the file in lmtis exists, keeping lmtfj set
		/// around the check, and finally sets lmtir to release the waiting SaveToFile.
		/// </summary>
		private void OnImageDrawnCheckFile()
		{
			lmtbu = false;
			m_bTriggerGDIRender = false;
			ImageDrawnOnChart -= OnImageDrawnCheckFile;
			if (lmtfm.IsHeld)
				lmtfm.Exit();

			lmtfj = true;
			lmtit = File.Exists(lmtis);
			lmtfj = false;
			lmtir.Set();
		}

		/// <summary>
		/// A one-shot handler that writes the frame to lmtiv using lmtiw and lmtiu. It then deletes
		/// the file named by lmtdp, if there is one, before signalling lmtir.
		/// </summary>
		private void OnImageDrawnSaveToStream()
		{
			lmtbu = false;
			ImageDrawnOnChart -= OnImageDrawnSaveToStream;
			if (lmtfm.IsHeld)
				lmtfm.Exit();

			lmtfj = true;

			lmtit = SaveToStream(lmtiv, lmtiw, lmtiu);

			lmtfj = false;
			if (!string.IsNullOrEmpty(lmtdp))
			{
				ChartTools.DeleteFile(lmtdp);
				lmtdp = null;
			}

			lmtir.Set();
		}

		/// <summary>
		/// A one-shot handler that copies the frame to the clipboard with lmtix and lmtiu, stores
		/// the result in lmtit and signals lmtir.
		/// </summary>
		private void OnImageDrawnCopyToClipboard()
		{
			lmtbu = false;
			ImageDrawnOnChart -= OnImageDrawnCopyToClipboard;
			if (lmtfm.IsHeld)
				lmtfm.Exit();

			lmtit = CopyToClipboard(lmtix, lmtiu);
			lmtir.Set();
		}

		private TargetImageFormat GetImageFormatFromExtension(string fileName)
		{
			// Path.GetExtension keeps the leading dot, and lowercasing makes the match
			// case-insensitive. Two different extensions both map to Tif; any unmatched extension
			// throws.
			string extension = Path.GetExtension(fileName);
			extension = extension.ToLower();
			if (extension == gtbbp.ljpln(47055))
				return TargetImageFormat.Bmp;

			if (extension == gtbbp.ljpln(46896))
				return TargetImageFormat.Gif;

			if (extension == gtbbp.ljpln(46901))
				return TargetImageFormat.Jpg;

			if (extension == gtbbp.ljpln(46910))
				return TargetImageFormat.Png;

			if (extension == gtbbp.ljpln(46883) || extension == gtbbp.ljpln(46884))
				return TargetImageFormat.Tif;

			if (extension == gtbbp.ljpln(46894))
				return TargetImageFormat.Emf;
			if (extension == gtbbp.ljpln(46867))
				return TargetImageFormat.Svg;

			throw new Exception((gtbbp.ljpln(46868)));
		}
		#endregion

		#region public
		/// <summary>
		/// Exports at a given size by resizing the renderer, rendering, saving and then restoring
		/// the size. An empty name or a non-positive size returns false. The same size as the
		/// control falls through to the plain overload. An unknown extension throws from GetImageFormatFromExtension
		/// rather than returning false.
		/// </summary>
		public bool SaveToFile(string fileName,
			BitmapAntialiasOptions antialiasOptions,
			int width, int height,
			bool AllowScreenCoordinateChanges = true)
		{
			if (string.IsNullOrEmpty(fileName))
				return false;
			if (width <= 0 || height <= 0)
				return false;
			// Returns false without exporting when the chart is not ready to draw.
			if (!CheckDrawingReady())
				return false;
			int currentWidth = lmtct;
			int currentHeight = lmtcs;
			// When the requested size equals the current size, no resizing is needed.
			if (currentWidth == width && currentHeight == height)
				return SaveToFile(fileName, antialiasOptions);

			TargetImageFormat format = GetImageFormatFromExtension(fileName);
			// Returns false when ConfirmExportFormat rejects the format.
			if (!ConfirmExportFormat(format))
				return false;

			bool gdiRendering = false;
			// lmtgx stays raised for the whole PrepareExport call.
			lmtgx++;
			ChartUpdateTypes updateType = ChartUpdateTypes.Sync;
			// This initial value is replaced, because PrepareExport assigns its out parameter.
			bool timerWasRunning = lmtfn;
			Padding margins = PrepareExport(width, height, currentWidth, currentHeight,
										  AllowScreenCoordinateChanges, fileName,
										  format, out gdiRendering, out updateType, out timerWasRunning);
			lmtgx--;

			// The frame handler reads lmtis and sets lmtit; lmtiu keeps the options for a save
			// made later.
			lmtit = false;
			lmtis = fileName;
			lmtiu = antialiasOptions;

			// The map's draw optimization is switched off for the export. It is put back on the
			// success path here, and on the timeout path by the frame that finishes the export.
			Map.RenderingOptimization drawOptimization = m_viewXY.m_map.m_drawOptimization;
			m_viewXY.m_map.m_drawOptimization = Map.RenderingOptimization.None;

			// OnImageDrawnCheckFile removes itself from eqgiw, so it runs for this export only. It also sets
			// lmtir, which the wait below tests.
			ImageDrawnOnChart += OnImageDrawnCheckFile;
			// The render target is sized for the export before the control is resized to the same
			// size.
			m_rd.PrepareRenderTargetSurfaceForSave(width, height);
			OnResizeInner(width, height, false);

			// Waits only 1 ms for the render to signal lmtir. If it has not arrived, the request
			// is stored in lmtiy and the method returns false; the next frame saves the file and
			// restores the old size.
			if (lmtir.WaitOne(1))
			{
				// Raster formats are saved now through the plain overload. SVG and EMF render to
				// lmtdp, which is this file when a name is given; EMF then gets CorrectEmfHeader.
				if (!gdiRendering)
					lmtit = SaveToFile(fileName, antialiasOptions);
				else if (lmtcg == global::ElvaRo.Common.InternalEnums.Destination.FileEMF)
					CorrectEmfHeader(fileName);

				m_viewXY.m_map.m_drawOptimization = drawOptimization;

				ibiiy(currentWidth, currentHeight, margins, updateType, timerWasRunning);

				// Success needs both the flag from the save and the file actually existing.
				return lmtit && File.Exists(fileName);
			}
			else
			{
				// Stores everything needed to finish the save and to restore the size, margins,
				// update type, timer and map optimization once the frame arrives.
				lmtiy = new dgjtb()
				{
					ydfvx = drawOptimization,
					ydfvy = currentWidth,
					ydfvz = currentHeight,
					ydfwa = margins,
					ydfwb = updateType,
					ydfwc = timerWasRunning,
					ydfwd = true,
					ydfwe = gdiRendering,
					ydfwf = fileName,
					ydfwg = antialiasOptions
				};
			}

			// Returns false on this path, even though the file may still be written by a later
			// frame.
			return false;
		}
		#endregion
		#endregion
	}
	#endregion
}
