/*
 * Part of the LightningChart class that holds private helpers for drawing and engine lifetime: the
 * legend box base and its shadow, freeing render resources in each created view, restarting the
 * display engine, and raising chart events either at once or through a queue. It also draws
 * overlay items (hints, debug text, messages, images, buttons) and annotations with their shadows,
 * fills, borders and highlights. Most drawing goes through m_rd, the rendering engine, and the
 * methods that read it first return when it is null. The overlay helper objects are created on
 * first use and then reused, so later calls only move them. In the annotation methods each
 * PushLayer is matched by a PopLayer before the method returns.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace ElvaRo.WPF.ChartingMVVM
{
    partial class LightningChart
	{
		#region Private methods

		/// <summary>
		/// Renders background rectangle for a legend box.
		/// </summary>
		/// <param name="x0x1">Left coordinate of rectangle.</param>
		/// <param name="y0x1">Top coordinate of rectangle.</param>
		/// <param name="iWidth">The width.</param>
		/// <param name="iHeight">The height.</param>
		/// <param name="margin">The margin.</param>
		/// <param name="rdRectOut">Receives the rectangle of the legend box.</param>
		/// <param name="shadow">The shadow.</param>
		/// <param name="borderWidth">Width of the border.</param>
		/// <param name="colorBorder">The color border.</param>
		/// <param name="fill">The fill.</param>
		internal void RenderLegendBoxBase(int x0x1, int y0x1, int iWidth, int iHeight, int margin, ref ElvaRo.RenderingDefinitions.RectangleRD rdRectOut, Shadow shadow,
			int borderWidth, ElvaRo.RenderingDefinitions.ColorRD colorBorder, Fill fill)
        {
			// The box is never smaller than the LegendBoxBase minimum size, and rdRectOut receives
			// these clamped values.
			if (iWidth < ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase.MinWidth)
				iWidth = ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase.MinWidth;
			if (iHeight < ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase.MinHeight)
				iHeight = ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase.MinHeight;
            // The outer rectangle adds the margin on both sides, e.g. width 100 with margin 5
            // gives 110.
            int outerWidth = iWidth + margin * 2;
            int outerHeight = iHeight + margin * 2;
            int x0x2 = x0x1;
            int y0y1 = y0x1;
            // A visible shadow widens the outer area by the size of its offset; a negative offset
            // also moves the origin. Offset X -4 gives x0x2 = x0x1 - 4 and width + 4, while +4
            // only adds width on the right.
            if (shadow.m_bVisible)
            {
                outerWidth += Math.Abs(shadow.m_offset.m_iX);
                outerHeight += Math.Abs(shadow.m_offset.m_iY);
                if (shadow.m_offset.m_iX < 0)
                    x0x2 += shadow.m_offset.m_iX;
                if (shadow.m_offset.m_iY < 0)
                    y0y1 += shadow.m_offset.m_iY;
            }
            // rdRectOuter covers box, margin and shadow; it serves as the shadow's clip rectangle
            // and as the dirty region.
            ElvaRo.RenderingDefinitions.RectangleRD rdRectOuter = new ElvaRo.RenderingDefinitions.RectangleRD(x0x2 - margin, y0y1 - margin, outerWidth, outerHeight);
            if (shadow.m_bVisible)
            {
                // The shadow uses a temporary solid single-colour fill, which is disposed right
                // after use.
                Fill fillShadow = new Fill(null);
                fillShadow.Color = shadow.Color;
                fillShadow.m_enumStyle = RectFillStyle.ColorOnly;
                fillShadow.m_enumGradientFillType = GradientFill.Solid;
                // The shadow is the box rectangle moved by the offset. It is drawn before the box
                // so the box covers it.
                Render(new ElvaRo.RenderingDefinitions.RectangleRD(x0x1 + shadow.m_offset.m_iX, y0x1 + shadow.m_offset.m_iY, iWidth, iHeight), fillShadow, true, rdRectOuter);
                fillShadow.Dispose();
            }
            m_rd.AddDirtyRect(rdRectOuter);
            // (0.5, 0.5) is the relative middle of the rectangle. It is used with angle 0.0, so
            // the box is not rotated.
            ElvaRo.RenderingDefinitions.PointFloat ptfAngleCenter = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
            ElvaRo.RenderingDefinitions.RectangleRD rdRectSize = new ElvaRo.RenderingDefinitions.RectangleRD(x0x1, y0x1, iWidth, iHeight);
            // Draws the box with an inner border. colorBorder is passed for both border colours.
            RenderRectBase(rdRectSize, ptfAngleCenter, fill, true, ElvaRo.RenderingDefinitions.RectangleRD.Empty, 0.0, 
				BorderType.Inner, borderWidth, colorBorder, colorBorder, false);
			rdRectOut = new ElvaRo.RenderingDefinitions.RectangleRD(x0x1, y0x1, iWidth, iHeight);
			// The box area is marked dirty a second time, separately from the outer rectangle.
			m_rd.AddDirtyRect(rdRectOut);
        }

		/// <summary>
		/// Updates the angle centers for all the views that are created.
		/// </summary>
		private void CalculateAngleCenters()
		{
			// Each view is updated only when it exists.
			if (m_viewXY != null)
				m_viewXY.CalculateAngleCenters();
			if (m_view3D != null)
				m_view3D.CalculateAngleCenters();
			// Polar
			if (m_viewPolar != null)
				m_viewPolar.CalculateAngleCenters();
			// Smith
			if (m_viewSmith != null)
				m_viewSmith.CalculateAngleCenters();
		}

		/// <summary>
		/// Free all graphical resources in all the views that are created.
		/// </summary>
		internal void FreeViewsRenderResources()
		{
			// The views get false, the flag that FreeChartRenderResources sets to true only for
			// Free or Recreate. Pie3D takes no flag.
			if (m_view3D != null)
				m_view3D.FreeRenderResources(false);
			// Pie3D
			if (m_viewPie3D != null)
				m_viewPie3D.FreeRenderResources();
			// XY
			if (m_viewXY != null)
				m_viewXY.FreeRenderResources(false);
			// Polar
			if (m_viewPolar != null)
				m_viewPolar.FreeRenderResources(false);
			// Smith
			if (m_viewSmith != null)
				m_viewSmith.FreeRenderResources(false);
		}

		/// <summary>
		/// Frees the chart's resource according to type, frees it completely or leaves it resources alone.
		/// </summary>
		/// <param name="enumType">Resource free type.</param>
		internal void FreeChartRenderResources(FreeResourceType enumType)
		{
			// Render objects and view data are handled only while an engine exists. The background
			// fill and chart bitmap below are released in either case.
			if (m_rd != null)
			{
				RenderTools.ReleaseRenderObjects(this, ref m_renderObjects);
				// free is true for Free and Recreate. Other types keep the resources and mark them
				// dirty so they are redrawn.
				bool free = enumType == FreeResourceType.Free | enumType == FreeResourceType.Recreate;

				if (m_viewXY != null)
				{
					m_viewXY.FreeMarkersDrawData();
					m_viewXY.FreeRenderResources(free);
					m_viewXY.FreeViewRenderResources(enumType);
					// With free, each marker's render object is released; otherwise an existing
					// one is only marked dirty.
					if (m_viewXY.m_listChartEventMarkers != null)
						foreach (ElvaRo.WPF.ChartingMVVM.EventMarkers.ChartEventMarker eventMarker in m_viewXY.m_listChartEventMarkers)
						{
							if (free)
								RenderObject.Release(ref eventMarker.m_renderObject);
							else
								if (eventMarker.m_renderObject != null)
									eventMarker.m_renderObject.SetDirty();
						}
				}
				if (m_view3D != null)
				{
					m_view3D.FreeMarkers();
					m_view3D.FreeElements();
					// Direct3D resources of the 3D view are released only when free is true.
					// Markers and elements are freed in every case.
					if (free)
						m_view3D.FreeDirect3DResources();
				}
				// Pie 3D
				if (m_viewPie3D != null)
					m_viewPie3D.FreeMarkersDrawData();
				// Polar
				if (m_viewPolar != null)
				{
					m_viewPolar.FreeMarkersDrawData();
					m_viewPolar.FreeRenderResources(free);
				}
				// Smith
				if (m_viewSmith != null)
				{
					m_viewSmith.FreeMarkersDrawData();
					m_viewSmith.FreeRenderResources(free);
					m_viewSmith.FreeMarkersDrawData(free);
				}
				// Both client rectangle paths are released and the references are cleared through
				// ref.
				if (m_clientRectPath != null)
					RenderObject.Release(ref m_clientRectPath);
				if (m_clientRectPath2 != null)
					RenderObject.Release(ref m_clientRectPath2);
			}
			// The background fill's bitmap and gradient objects are released, but the fill object
			// itself is kept.
			if (m_fillBackground != null)
			{
				RenderObject.Release(ref m_fillBackground.m_bitmapBinary);
				RenderObject.Release(ref m_fillBackground.m_gradientColors);
			}
			if (m_bitmapChart != null)
				RenderObject.Release(ref m_bitmapChart);
		}

		/// <summary>
		/// Initializes the display engine used for displaying the data.
		/// Using this object we can use the basic drawing implementations used internally.
		/// </summary>
		internal void InitDisplayEngine()
		{
			// A disposed chart or a delayed start does nothing.
			if (m_bDisposed)
				return;
			if (ChartTools.IsDelayed(m_uiDelay))
				return;
			// If the saved original engine is the current engine, the reference is cleared so the
			// block below does not dispose the engine in use.
			if (m_OrgEngine == m_rd & m_rd != null)
				m_OrgEngine = null;
			// A different saved engine means m_rd holds a replacement. The order matters: free
			// resources while m_rd still points at the replacement, restore the original, clear
			// the saved reference, detach the device-dependent resource manager, and only then
			// dispose the replacement.
			if (m_OrgEngine != null)
			{
				// -Release resources used by the engine
{
					FreeRenderResources(false);
					// The reference is kept before m_rd is overwritten, so the replacement can
					// still be disposed at the end.
					ElvaRo.RenderingEngine.IRenderingEngine thisEngine = m_rd;
					// -Restore original engine
					m_rd = m_OrgEngine;
					// -Update pointer
					m_OrgEngine = null;
					// -Dispose engine and all resources used by it
					SetDeviceDependentResourceManager(null);
					thisEngine.Dispose();
				}
			}
			// CheckState is checked and reset under its lock; a pending Remove becomes Normal.
			lock (CheckStateLockObject)
			{
				if (CheckState == CheckState.Remove)
					CheckState = CheckState.Normal;
			}
			UpdateBackgroundColor();
			// An engine that is already On is not set up again, so the helper is queued only once.
			if (EngineStatus == EngineStatus.On)
				return;
			// Create a new render target
			Dispatcher.BeginInvoke(new System.Action(InitDisplayEngineHelper), Array.Empty<object>());
			EngineStatus = EngineStatus.On;
		}

		/// <summary>
		/// Helper method that raises events.
		/// </summary>
		/// <remarks>
		/// Background thread renders the chart and if custom drawings are used, this routine is
		/// called when the drawing needs to be re-rendered. Actual chart events are transferred
		/// back to main thread where the actual event handler is called. This allows events to be thread safe.
		/// </remarks>
		/// <param name="delegateObject">Delegate to event.</param>
		/// <param name="param">Parameters for event.</param>
		internal bool RaiseEvent(System.Delegate delegateObject, object[] param)
		{
			// Returns false only when there is no delegate or no template. Queued events and
			// handler failures still return true.
			if (delegateObject == null || m_chartTemplate == null)
				return false;

			// When events are set to be raised after drawing and a queue exists, the event is
			// queued and not invoked. The lock guards the queue.
			if ((m_chartOptions != null && m_chartOptions.m_bRaiseEventsAfterDraw) && m_eventQueue != null)
			{
				lock (m_eventQueue)
					m_eventQueue.Enqueue(new QueuedEvent(delegateObject, param));
			}
			else
			{
				// Get delegate list
				Delegate[] dArray = delegateObject.GetInvocationList();
				// A null invocation list leaves the count at 0, so no handler runs.
				int iCount = 0;
				if (dArray != null)
					iCount = dArray.Length;
				// Raise events
				for (int iEvent = 0; iEvent < iCount; iEvent++)
				{
					// Each handler is invoked separately through reflection. An exception inside
					// one handler arrives as TargetInvocationException, is reported, and the
					// remaining handlers still run.
					try
					{
						System.Reflection.MethodInfo methodInfo = dArray[iEvent].Method;
						Object target = dArray[iEvent].Target;
						// static event call
						if (methodInfo != null && methodInfo.IsStatic)
						{
							// A static handler is invoked without a target.
							methodInfo.Invoke(null, param);
							continue;
						}

						// An instance handler with no target is reported as an event system error
						// and skipped.
						if (methodInfo == null || target == null)
						{
							// Issue message
							ReportError(MessageSeverity.RecoverableError,
								MessageType.EventSystemError, "chartOptions", "chartOptions", new System.Diagnostics.StackTrace().ToString(), false, null);
							continue;
						}
						// instance event call
						methodInfo.Invoke(target, param);
					}
					catch (System.Reflection.TargetInvocationException)
					{
						ReportError(MessageSeverity.RecoverableError,
							MessageType.EventSystemError, "chartOptions", "chartOptions", new System.Diagnostics.StackTrace().ToString(), false, null);
					}
				}
			}
			return true;
		}

		/// <summary>Renders a small black marker shape.
		/// </summary>
		private void RenderLicInfoMsgSquare()
		{
			if (m_rd == null)
				return;
			// Three points, (200,200), (202,200) and (202,202), make a right triangle with 2-pixel
			// legs, which is filled black.
			ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[3];
			points[0].X = 200;
			points[0].Y = 200;
			points[1].X = 202;
			points[1].Y = 200;
			points[2].X = 202;
			points[2].Y = 202;
			m_rd.DrawPolygon(points, 1f, LineJoinStyle.Miter, 1, LinePattern.Solid, ElvaRo.RenderingDefinitions.ColorRD.Black.ToRawColor(), PolygonFillMode.Alternate);
		}

		/// <summary>
		/// Renders the error message.
		/// </summary>
		/// <param name="strMessage">The message.</param>
		private void RenderMessageToChart(string strMessage)
		{
			// The text helper is created once and then only its text and position change. The
			// position is the client centre, e.g. 800x600 gives (400, 300).
			m_renderHelperText ??= new RenderHelperText();
			m_renderHelperText.Text.m_strText = strMessage;
			m_renderHelperText.Text.m_pnLocation.m_dX = m_iClientWidth / 2d;
			m_renderHelperText.Text.m_pnLocation.m_dY = m_iClientHeight / 2d;
			RenderHelper(m_renderHelperText.Text);
		}

		private void RenderTrialImage()
		{
			this.m_renderHelperImage ??= new RenderHelperImage(this);
            m_renderHelperImage.Image.m_pnLocation.m_dX = this.m_iClientWidth / 2.0;
            m_renderHelperImage.Image.m_pnLocation.m_dY = this.m_iClientHeight / 2.0;
			// The halving writes into the cached helper's bitmap size, so each call in the
			// designer halves it again: 200 becomes 100, then 50.
			if (IsRunningInVisualStudioDesigner())
			{
				m_renderHelperImage.Image.m_fill.Bitmap.m_iWidth /= 2;
				m_renderHelperImage.Image.m_fill.Bitmap.m_iHeight /= 2;
			}
			RenderHelper(m_renderHelperImage.Image);
		}
		
		/// <summary>
		/// Renders the error message.
		/// </summary>
		/// <param name="strMessage">The message.</param>
		/// <param name="bExtraLine">The bExtra line.</param>
		private void RenderErrorMessageToChart(string strMessage, bool bExtraLine)
		{
			// The helper is built only on the first call, so later strMessage and bExtraLine
			// values do not change its text.
			m_renderHelperErrorText ??= new RenderHelperErrorText(this, strMessage, bExtraLine);
			// The offset from the right is the margin, half the text width and 10 px, converted
			// from pixels to DIPs and scaled by the DPI factor. Width 800, margin 20 and text
			// width 200 give 800 - 20 - 100 - 10 = 670 before conversion.
			m_renderHelperErrorText.Text.m_pnLocation.m_dX = DpiHelper.DpiXFactor * DpiHelper.PxToDip(m_iClientWidth - m_chartTemplate.m_iMarginRight - m_renderHelperErrorText.Text.m_size.m_dWidth / 2 - 10, true);
			m_renderHelperErrorText.Text.m_pnLocation.m_dY = DpiHelper.DpiYFactor * DpiHelper.PxToDip(m_iClientHeight - m_chartTemplate.m_iMarginBottom - m_renderHelperErrorText.Text.m_size.m_dHeight / 2 - 10, true);
			RenderHelper(m_renderHelperErrorText.Text);
		}

		/// <summary>Renders a trial image on top of the back panel.</summary>
		private void RenderTrial()
		{
			m_renderHelperCornerImage ??= new RenderHelperCornerImage(this);
			m_renderHelperCornerImage.Image.m_pnLocation.m_dX = m_iClientWidth / 2d;
			m_renderHelperCornerImage.Image.m_pnLocation.m_dY = m_iClientHeight / 2d;
			RenderHelper(m_renderHelperCornerImage.Image);
		}

		/// <summary>
		/// Renders the engine start error button in the lower-right corner.
		/// </summary>
		private void RenderErrorButton()
		{
			m_renderHelperButton ??= new RenderHelperButton(this);
			// Taking half the button size from the client size puts the button's right and bottom
			// edges on the client edges. Width 800 and button width 120 give x = 740.
			m_renderHelperButton.Button.m_pnLocation.m_dX = m_iClientWidth - m_renderHelperButton.Button.m_size.m_dWidth / 2;
            m_renderHelperButton.Button.m_pnLocation.m_dY = m_iClientHeight - m_renderHelperButton.Button.m_size.m_dHeight / 2;
			RenderHelper(m_renderHelperButton.Button);
        }

		/// <summary>Renders the device information to a string.</summary>
		private void UpdateDeviceInfoString()
		{
			RenderDeviceInfo renderDeviceInfo = GetRenderDeviceInfo();
			// The parts are joined with underscores, e.g. Description_EngineName_Level. This
			// string leads the debug text.
			m_strDeviceInfo = renderDeviceInfo.Description + "_" + renderDeviceInfo.EngineName + "_" + renderDeviceInfo.RenderDeviceFeatureLevel.ToString();
			if (!renderDeviceInfo.D2Dv11Supported)
				m_strDeviceInfo += " (D2D v1.1 not supported)";
		}

		/// <summary>
		/// Updates the hint.
		/// </summary>
		internal void UpdateHint()
		{
			if (m_chartOptions == null)
				return;

			// The hint is cleared on every call, and an empty hint means RenderHint draws nothing.
			m_strHint = "";
			// && binds tighter than ||: hints show with Always, or with DesignTime only inside the
			// designer.
			if (m_chartOptions.m_ShowHints == HintsVisible.Always ||
				m_chartOptions.m_ShowHints == HintsVisible.DesignTime && IsRunningInVisualStudioDesigner())
			{
				// For a polar template, a missing polar view gives a hint and stops; an empty or
				// null axis list gives a different hint.
				if (m_chartTemplate is Views.ViewPolar.ViewPolar)
				{
					if (m_viewPolar == null)
					{
						m_strHint = "Polar view could not be created properly. Dispose all chart instances and try again.";
						return;
					}
					Views.ViewPolar.ViewPolar vp = m_chartTemplate as Views.ViewPolar.ViewPolar;
					int iCount = vp.m_listAxesPolar == null ? 0 : vp.m_listAxesPolar.Count;
					if (iCount == 0)
						m_strHint = "Please add at least one instance of an Axis(Polar) object to axes collection.";
				}
				else if (m_chartTemplate is Views.ViewXY.ViewXY)
				{
					if (m_viewXY == null)
					{
						m_strHint = "XY view could not be created properly. Dispose all chart instances and try again.";
						return;
					}
					Views.ViewXY.ViewXY vxy = m_chartTemplate as Views.ViewXY.ViewXY;
					// A null axis list counts as zero axes.
					bool bErrorX = (vxy.m_listXAxes == null ? 0 : vxy.m_listXAxes.Count) == 0;
					bool bErrorY = (vxy.m_listYAxes == null ? 0 : vxy.m_listYAxes.Count) == 0;
					// Missing X and Y axes give one combined hint; otherwise s names the missing
					// axis in the longer message.
					if (bErrorX | bErrorY)
					{
						if (bErrorX & bErrorY)
							m_strHint = "Please add at least one instance of an Axis to axes collections.";
						else
						{
							string s = bErrorX ? "X" : "Y";
							m_strHint = "Please add at least one instance of an Axis object " + 
								 "to Axes" + s + " collection. Otherwise chart cannot be rendered. " +
								 "Without at least one axis in Axes" + s + " there " +
								 "is no way to display series or axes.";
						}
					}
				}
			}
		}

		/// <summary>
		/// Renders the hint.
		/// </summary>
		private void RenderHint()
		{
			// Nothing is drawn before initialisation or when the engine is not a
			// RenderingEngineBase.
			if (m_renderStatus == null || m_renderStatus.Status == Status.NotInitialized)
				return;
			if (m_rd == null || !(m_rd is ElvaRo.RenderingEngine.RenderingEngineBase))
				return;
			// The hint is rebuilt each frame, so it changes as axes are added or removed.
			UpdateHint();
			if (string.IsNullOrEmpty(m_strHint))
				return;
			// The hint font is fetched from the cache once and kept.
			if (m_fontHint == null)
				m_fontHint = FontCache.GetFont(FontType.Hint);
			ElvaRo.RenderingDefinitions.PointFloat ptfPoint;
			// With no image helper the hint sits at the client centre. Otherwise it sits at the
			// image's bottom edge, e.g. image centre y 300 and height 100 give y 350, and the near
			// vertical anchor makes the text hang below it.
			if (m_renderHelperImage == null)
				ptfPoint = new ElvaRo.RenderingDefinitions.PointFloat(m_iClientWidth / 2f, m_iClientHeight / 2f);
			else
			{
				ptfPoint = new ElvaRo.RenderingDefinitions.PointFloat((float)m_renderHelperImage.Image.m_pnLocation.m_dX, (float)(m_renderHelperImage.Image.m_pnLocation.m_dY + m_renderHelperImage.Image.Size.Height / 2.0));
			}
			m_rd.DrawText(m_strHint, ptfPoint, m_fontHint, m_colorHint,
					TextAnchor.Center, TextAnchor.Near);
		}

		/// <summary>
		/// Renders the debug data.
		/// </summary>
		private void RenderDebugData()
		{
			// Debug text is drawn only when the ShowDebugData option is on.
			if (m_rd == null || !m_chartOptions.m_bShowDebugData)
				return;

			if (m_fontDebug == null)
				m_fontDebug = FontCache.GetFont(FontType.Debug);

			string strDebugData = "";
			// In D2D compatibility mode a fixed explanation replaces the statistics.
			if (m_bD2DCompatibility)
			{
				System.Text.StringBuilder strb = new System.Text.StringBuilder();
				strb.AppendLine("<D2D Compatibility mode activated>");
				strb.AppendLine("Turn off <GeneralOptions.m_bD2DCompatibility> on for best performance.");
				strb.AppendLine("");
				strb.AppendLine("Using Render mode without Direct3D device, as requested.");
				strb.AppendLine("Some chart visual options have limitations and graphics are rendered slower than on D3D device.");
				strb.AppendLine("Please check the product help for the available limitations.");
				strb.AppendLine("");
				strb.AppendLine("Direct3D and 2D(no D3D) rendering modes may look slightly different.");
				strb.AppendLine("If a feature is set to draw partially differently in both modes, all graphics are rendered on 2D(no D3D) mode.");
				strb.AppendLine("");
				strb.AppendLine("Chart uses the available D3D device to support features that are not yet implemented without D3D 3D.");
				strb.AppendLine("");
				strb.AppendLine("Charts with 3D graphics will not be supported without D3D.");
				strDebugData = strb.ToString();
			}
			else
			{
				string strFontQuality = m_renderOptions.m_fontsQuality.ToString();
				string strRenderMode = "FontsQuality: " + strFontQuality;
				string strRenderErrorMessage = "";
				string strSeparator = "";
				string strSCTest = "";
				string strEventInfo = "";
				string strCacheImageCount = "";
				if (m_rd != null)
				{
					strSeparator = "\n";
					// The frame count goes after the label [CacheCount].
					strCacheImageCount = "[CacheCount] " + m_rd.FrameCount.ToString();
				}
				string strMoreInfo = "";
				string strFPSValue = "";
				if (m_rd != null)
				{
					double dValue = m_rd.FPS;
					// A negative FPS value is left out. Others use two decimals, e.g. 59.9 becomes
					// "59.90".
					if (0 <= dValue)
					{
						strFPSValue = "[FPS] " + dValue.ToString("F2");
					}
				}

				string strLicAppName = "";
				string strLicExpiration = "";
				string strVersion = "";
				strVersion += "\n";
				// The executing assembly version is placed between newlines.
				System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
				strVersion = strVersion + "" + version.ToString();
				if (Version.Length > 1)
					strVersion += "";
				strVersion += "\n";
				string strLicDetails = "";

				// The parts are joined in a fixed order. Several are empty strings here and add
				// nothing; the template's debug string comes last.
				strDebugData = m_strDeviceInfo + strRenderMode + strCacheImageCount + strFPSValue + strLicDetails + strLicExpiration + strVersion + strSeparator +
					strRenderErrorMessage + strSCTest + strEventInfo + strSeparator + strMoreInfo + '\n' + strLicAppName + strSeparator + m_chartTemplate.m_DebugString;
			}
			// The text starts at (2, 0) in the top-left corner with near anchors on both axes. The
			// translucent light green (alpha 220) is passed as the colour argument.
			ElvaRo.RenderingDefinitions.PointFloat ptfPoint = new ElvaRo.RenderingDefinitions.PointFloat(2, 0);
			ElvaRo.RenderingDefinitions.ColorRD colorBackground = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(220, ElvaRo.RenderingDefinitions.ColorRD.LightGreen);

			m_rd.DrawText(strDebugData, ptfPoint, m_fontDebug, colorBackground,
					TextAnchor.Near, TextAnchor.Near);
		}

		/// <summary>Renders the startup image.</summary>
		private void RenderStartupImage()
		{
			// The startup variants set up the same shared helpers as the normal ones but draw
			// through RenderStartupHelper.
			if (this.m_renderHelperImage is null)
			{
				m_renderHelperImage = new RenderHelperImage(this);
			}
			m_renderHelperImage.Image.m_pnLocation.m_dX = m_iClientWidth / 2d;
			m_renderHelperImage.Image.m_pnLocation.m_dY = m_iClientHeight / 2d;
			this.RenderStartupHelper(m_renderHelperImage.Image);
		}

		/// <summary>
		/// Renders the error message.
		/// </summary>
		/// <param name="strMessage">The message.</param>
		private void RenderErrorMessage(string strMessage)
		{
			// m_renderHelperText is shared with RenderMessageToChart; only its text and position
			// are set here.
			if (m_renderHelperText == null)
				m_renderHelperText = new RenderHelperText();
			m_renderHelperText.Text.m_strText = strMessage;
			m_renderHelperText.Text.m_pnLocation.m_dX = m_iClientWidth / 2d;
			m_renderHelperText.Text.m_pnLocation.m_dY = m_iClientHeight / 2d;
			RenderStartupHelper(m_renderHelperText.Text);
		}

		/// <summary>
		/// Renders the corner image on the startup frame.
		/// </summary>
		private void RenderStartupErrorImage()
		{
			if (m_renderHelperCornerImage == null)
				m_renderHelperCornerImage = new RenderHelperCornerImage(this);
			// The corner image helper is placed at the client centre, the same spot RenderTrial
			// uses.
			m_renderHelperCornerImage.Image.m_pnLocation.m_dX = m_iClientWidth / 2d;
			m_renderHelperCornerImage.Image.m_pnLocation.m_dY = m_iClientHeight / 2d;
			RenderStartupHelper(m_renderHelperCornerImage.Image);
		}

		/// <summary>
		/// Renders the error message on the startup frame.
		/// </summary>
		/// <param name="strMessage">The message.</param>
		/// <param name="bExtraLine">The bExtra line.</param>
		private void RenderStartupErrorMessage(string strMessage, bool bExtraLine)
		{
			// The helper is shared with RenderErrorMessageToChart, so whichever method creates it
			// first fixes the message. Here it is centred, not near the lower-right corner.
			if (m_renderHelperErrorText == null)
				m_renderHelperErrorText = new RenderHelperErrorText(this, strMessage, bExtraLine);
			m_renderHelperErrorText.Text.m_pnLocation.m_dX = m_iClientWidth / 2d;
			m_renderHelperErrorText.Text.m_pnLocation.m_dY = m_iClientHeight / 2d;
			RenderStartupHelper(m_renderHelperErrorText.Text);
		}

		/// <summary>
		/// Renders the engine start error button in the lower-right corner of the startup frame.
		/// </summary>
		private void RenderStartupErrorButton()
		{
			if (m_renderHelperButton == null)
				m_renderHelperButton = new RenderHelperButton(this);
			// Same placement as RenderErrorButton: the button's right and bottom edges meet the
			// client edges.
			m_renderHelperButton.Button.m_pnLocation.m_dX = m_iClientWidth - m_renderHelperButton.Button.m_size.m_dWidth / 2;
			m_renderHelperButton.Button.m_pnLocation.m_dY = m_iClientHeight - m_renderHelperButton.Button.m_size.m_dHeight / 2;
			RenderStartupHelper(m_renderHelperButton.Button);
		}

		/// <summary>
		/// Gets the rectangle covering the whole chart area.
		/// </summary>
		internal ElvaRo.RenderingDefinitions.RectangleRD ChartBounds
		{
			get
			{
				// Each read returns a new rectangle from (0,0) at the current client size.
				return new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, m_iClientWidth, m_iClientHeight);
			}
		}

		/// <summary>
		/// Renders the chart background fill.
		/// </summary>
		private void RenderBackground()
		{
			if (m_fillBackground != null)
			{
				// The rectangle starts at (-1,-1) and is one pixel larger, so with width 800 it
				// spans x from -1 to 800 and overlaps the left and top edges.
				ElvaRo.RenderingDefinitions.RectangleRD rect = new ElvaRo.RenderingDefinitions.RectangleRD(-1, -1, m_iClientWidth + 1, m_iClientHeight + 1);
				Render(rect, m_fillBackground, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty);
			}
		}
        
		/// <summary>Renders an annotation.</summary>
		/// <param name="annotation">Annotation.</param>
		/// <param name="list">A list to collect rendering layer groups to be rendered.</param>
		private void RenderAnnotation(Annotations.AnnotationBase annotation, List<LayerGroup> list)
		{
            // Cache data
            RenderObject line = annotation.LineGeometry,
                pointLine = annotation.PointLineGeometry,
                borderStroke = annotation.BorderGeometry,
                roundedCorners = annotation.RoundedCornerGeometry,
                stroke = annotation.FillGeometry,
                lineLeaderTail = annotation.LeaderTailGeometry,
                lineLeaderHead = annotation.LeaderHeadGeometry,
                pointLineArrowHead = annotation.PointLineArrowHeadGeometry;
            // Geometry, positions and size are read once into locals before drawing.
            RenderObject[] pointLineArrowTails = annotation.PointLineArrowTailGeometries;
            ElvaRo.RenderingDefinitions.PointFloat ptfLocation = annotation.LocationPx;
            ElvaRo.RenderingDefinitions.SizeFloat size = annotation.SizePx;
            ElvaRo.RenderingDefinitions.PointFloat ptfAt = annotation.TargetPx,
				ptfPointLineArrowHeadPosition = annotation.PointLineArrowHeadPositionPx;
			// Determine quick boolean values
			bool bBorder = borderStroke != null && annotation.m_bBorderVisible && annotation.m_style != AnnotationStyle.Arrow;
			bool bFill = stroke != null && annotation.IsFillVisible();
			// Render shadow
			RenderObject shadowShape = annotation.ShadowGeometry;
			// The shadow is drawn in a layer masked by the shadow geometry. Anti-aliasing is
			// turned on only when no border will be drawn, and it is turned off afterwards either
			// way.
			if (annotation.m_shadow.m_bVisible && shadowShape != null && annotation.m_style != AnnotationStyle.Arrow)
			{
				if (!bBorder)
					m_rd.SetAntialiasing(true);
				m_rd.PushLayer(m_layerParameters, 0);
				m_rd.AddLayerMask(shadowShape);
                // The rectangle is centred on the location and moved by the shadow offset.
                // Location (100,50), size 40x20 and offset (3,3) give left 83 and top 43.
                ElvaRo.RenderingDefinitions.RectangleRD rect = new ElvaRo.RenderingDefinitions.RectangleRD(
					ptfLocation.X - size.Width / 2 + annotation.m_shadow.m_offset.m_iX,
					ptfLocation.Y - size.Height / 2 + annotation.m_shadow.m_offset.m_iY,
					size.Width, size.Height);
				Fill fillShadow = new Fill(null);
				fillShadow.Color = annotation.m_shadow.Color;
				fillShadow.m_enumGradientFillType = GradientFill.Solid;
				// The shadow is rotated by the annotation angle about its rotation centre, the
				// same as the fill.
				RenderRectBase(rect, annotation.RotationCenter, fillShadow, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, annotation.m_dAngle, BorderType.None, 0, ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);
				m_rd.PopLayer();
				m_rd.SetAntialiasing(false);
				fillShadow.Dispose();
			}
            // Render arrow line
            RenderObject arrowShape = annotation.ArrowGeometry;
			if (arrowShape != null && annotation.IsArrowVisible())
			{
				bool bAA = annotation.m_lineStyleArrow.m_enumAntiAliasing != LineAntialias.None;
				if (bAA)
					m_rd.SetAntialiasing(true);
				// With a visible fill, the arrow and lines go into a layer of the client area
				// minus the fill geometry, so they never paint over the fill.
				if (bFill)
				{
					m_rd.PushLayer(m_layerParameters, 0);
					m_rd.AddLayerMask(m_clientRectPath);
					m_rd.ExcludeLayerMask(stroke);
				}
				m_rd.DrawGeometry(arrowShape);
				if (line != null)
					m_rd.DrawGeometry(line);
				if (pointLine != null)
					m_rd.DrawGeometry(pointLine);
				if (bFill)
					m_rd.PopLayer();
				if (bAA)
					m_rd.SetAntialiasing(false);
			}
			// Render fill
			if (bFill)
			{
				// Anti-aliasing for the fill is on when there is no border, when the border is not
				// Normal anti-aliased, or when the bitmap smoothing filter is set.
				bool bAA = (!annotation.m_bBorderVisible || annotation.m_lineStyleBorder.m_enumAntiAliasing != LineAntialias.Normal || annotation.m_fill.m_bitmapSmoothingFilter != 0);
				if (bAA)
					m_rd.SetAntialiasing(true);
				m_rd.PushLayer(m_layerParameters, 0);
				m_rd.AddLayerMask(stroke);
				// The rounded-corner mask is added only for the three rounded styles.
				if (roundedCorners != null && (annotation.m_style == AnnotationStyle.RoundedCallout || annotation.m_style == AnnotationStyle.RoundedRectangle ||
					annotation.m_style == AnnotationStyle.RoundedRectangleArrow))
					m_rd.AddLayerMask(roundedCorners);
				// Anti-aliasing stays on past this point only when a border is drawn and the
				// smoothing filter is set.
				if (!bBorder || annotation.m_fill.m_bitmapSmoothingFilter == 0)
					m_rd.SetAntialiasing(false);
				ElvaRo.RenderingDefinitions.RectangleRD rect = new ElvaRo.RenderingDefinitions.RectangleRD(
					ptfLocation.X - size.Width / 2, ptfLocation.Y - size.Height / 2, size.Width, size.Height);
				RenderRectBase(rect, annotation.RotationCenter, annotation.m_fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, annotation.m_dAngle, BorderType.None, 0,
					ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);
				// The highlight overlay is drawn when an active tool is under the mouse or when
				// the annotation is marked highlighted.
				if ((annotation.ActiveTool != AnnotationTool.None && annotation.IsMouseOver) || annotation.IsHighlighted)
				{
					if (annotation.m_mouseHighlight == Highlight.Blink ||
						annotation.m_mouseHighlight == Highlight.Simple)
					{
						// Blink uses the current blink colour and increments m_iBlinkCounter once
						// per highlighted draw. Simple uses the default highlight colour.
						ElvaRo.RenderingDefinitions.ColorRD colorFilling = RenderTools.ToColorRD(DefaultColors.Highlight);
						if (annotation.m_mouseHighlight == Highlight.Blink)
                        {
							colorFilling = m_colorBlink;
							m_iBlinkCounter++;
						}
						else if (annotation.m_mouseHighlight == Highlight.Simple)
							colorFilling = RenderTools.ToColorRD(DefaultColors.Highlight);
						Fill fillHover = new Fill(null);
						// The overlay uses alpha 100 so the fill stays visible under it. It stays
						// inside the same layer mask.
						fillHover.Color = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(100, colorFilling);
						fillHover.m_enumStyle = RectFillStyle.ColorOnly;
						fillHover.m_enumGradientFillType = GradientFill.Solid;
						RenderRectBase(rect, annotation.RotationCenter, fillHover, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, annotation.m_dAngle, BorderType.None, 0,
							ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);
						fillHover.Dispose();
						fillHover = null;
					}
				}
				m_rd.PopLayer();
			}

			if (bBorder)
			{
				bool bAA = annotation.m_lineStyleBorder.m_enumAntiAliasing != LineAntialias.None;
				if (bAA)
					m_rd.SetAntialiasing(true);
				// The border is drawn with index 0, which selects the start cap rectangle when the
				// border is translucent.
				RenderAnnotationLines(0, annotation, borderStroke);
				borderStroke = null;
				if (bAA)
					m_rd.SetAntialiasing(false);
			}
			if (annotation.m_textStyle.m_bVisible)
			{
				// LayerGroups is cleared before the text is drawn, so it holds only this pass. The
				// groups reach the caller's list only when layer grouping is on.
				annotation.LayerGroups.Clear();
				RenderAnnotationText(annotation, ptfAt, ptfPointLineArrowHeadPosition);
				if (annotation.m_bLayerGrouping)
					list.AddRange(annotation.LayerGroups);
			}
			// Leader and arrow handles are drawn with clip size 50 only while the mouse is over
			// the annotation or one of its parts.
			if (annotation.IsMouseOver || annotation.HoveredPart != Annotations.AnnotationBase.HoverPart.None)
			{
				m_rd.SetAntialiasing(true);
				if (lineLeaderTail != null)
					RenderAnnotationLeaderTail(annotation, ref lineLeaderTail, 50);
				RenderAnnotationArrows(annotation, ref lineLeaderHead, pointLineArrowTails, 50);
				if (pointLineArrowHead != null)
					RenderAnnotationPointLineArrowHead(annotation, ref pointLineArrowHead, 50);
				m_rd.SetAntialiasing(false);
			}
		}

		/// <summary>Renders an annotation's lines and it's border.</summary>
		/// <param name="index">Annotation start or end cap. 0 = start cap, 1 = end cap.</param>
		/// <param name="annotation">Annotation.</param>
		/// <param name="colorBorder">Color for the border.</param>
		/// <param name="colorFill">Color for the fill.</param>
		private void RenderAnnotationLines(int index, ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationBase annotation, RenderObject colorBorder, RenderObject colorFill = null)
		{
			// An opaque border is drawn straight from its geometry; if colorFill is given, a layer
			// first excludes that fill area.
			if (annotation.m_lineStyleBorder.Color.A == 255)
			{
				if (colorFill != null)
				{
					m_rd.PushLayer(m_layerParameters, 0);
					m_rd.AddLayerMask(colorBorder);
					m_rd.ExcludeLayerMask(colorFill);
				}
				m_rd.DrawGeometry(colorBorder);
				if (colorFill != null)
					m_rd.PopLayer();
			}
			else
			{
				// A translucent border is painted by filling a cap rectangle through a layer
				// masked to the border geometry.
				m_rd.PushLayer(m_layerParameters, 0);
				m_rd.AddLayerMask(colorBorder);
				if (colorFill != null)
					m_rd.ExcludeLayerMask(colorFill);
				// index 0 takes StartCapRect and any other value takes EndCapRect.
				ElvaRo.RenderingDefinitions.RectangleRD rect;
				if (index == 0)
					rect = annotation.StartCapRect;
				else
					rect = annotation.EndCapRect;
				// The border colour is copied into the annotation's border fill, which changes
				// that fill object.
				annotation.m_fillBorder.Color = annotation.m_lineStyleBorder.Color;
				RenderRectBase(rect, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), annotation.m_fillBorder, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, 0, BorderType.None, 0,
					ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);
				m_rd.PopLayer();
			}
		}

		/// <summary>Renders annotation arrows.</summary>
		/// <param name="annotation">Annotation.</param>
		/// <param name="strokeArrow">Arrow stroke.</param>
		/// <param name="pointArrowTails">Arrow tails.</param>
		/// <param name="dClip">Clip size.</param>
		private void RenderAnnotationArrows(ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationBase annotation, ref RenderObject strokeArrow,
			RenderObject[] pointArrowTails, double dClip)
		{
			if (strokeArrow != null)
			{
				RenderObject stroke = null;
				// The else binds to the inner highlight test, so a selected or hovered arrow with
				// a highlight other than Simple or Blink gets no highlighted geometry.
				if (annotation.SelectedPart == Annotations.AnnotationBase.AnnotationPart.Arrow ||
					annotation.HoveredPart == Annotations.AnnotationBase.HoverPart.Arrow)
					if (annotation.m_mouseHighlight == Highlight.Simple)
						stroke = m_rd.CreateHighlightedGeometry(strokeArrow, RenderTools.ToColorRD(DefaultColors.Highlight), dClip);
					else if (annotation.m_mouseHighlight == Highlight.Blink)
					{
						stroke = m_rd.CreateHighlightedGeometry(strokeArrow, m_colorBlink, dClip);
						m_iBlinkCounter++;
					}
				// A highlighted geometry is drawn and then freed. Otherwise the original is drawn
				// and the caller's reference is set to null through ref.
				if (stroke != null)
				{
					m_rd.DrawGeometry(stroke);
					RenderObject.Free(stroke);
				}
				else
				{
					m_rd.DrawGeometry(strokeArrow);
					strokeArrow = null;
				}
			}
			if (pointArrowTails != null)
			{
				// i tracks the position of each tail to match HoveredPointLineIndex. When
				// PointLineArrows is selected every tail is highlighted; when hovering, only the
				// matching one.
				int i = 0;
				foreach (RenderObject pointArrowTail in pointArrowTails)
				{
					RenderObject stroke = null;
					if ((annotation.SelectedPart == Annotations.AnnotationBase.AnnotationPart.PointLineArrows ||
						(annotation.HoveredPointLineIndex == i && annotation.HoveredPart == Annotations.AnnotationBase.HoverPart.PointLineArrow)))
						if (annotation.m_mouseHighlight == Highlight.Simple)
							stroke = m_rd.CreateHighlightedGeometry(pointArrowTail, RenderTools.ToColorRD(DefaultColors.Highlight), dClip);
						else if (annotation.m_mouseHighlight == Highlight.Blink)
						{
							stroke = m_rd.CreateHighlightedGeometry(pointArrowTail, m_colorBlink, dClip);
							m_iBlinkCounter++;
						}
					// A highlighted tail geometry is disposed right after drawing. Unhighlighted
					// tails are drawn from the array as they are.
					if (stroke != null)
					{
						m_rd.DrawGeometry(stroke);
						stroke.Dispose();
					}
					else
						m_rd.DrawGeometry(pointArrowTail);
					i++;
				}
			}
        }
        #endregion
    }
}
