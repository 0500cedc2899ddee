/*
 * Draws the polar view and the 3D pie legend box of a WPF chart control through the render device
 * m_rd, and declares many state fields of the control. RenderViewPolar runs one polar frame in a
 * fixed layer order and turns any exception into a warning message instead of letting it escape.
 * RenderPolarAxisGrids is called twice per frame with opposite flags, so each visible axis's grid
 * is drawn either behind or in front of the series. RenderPie3DLegendBox places legend entries in
 * a row or column grid and collects their texts into one clipped batch, while
 * RenderPieSliceLegendItem draws each checkbox and icon and records hit rectangles on the slice.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WindowsColor = System.Windows.Media.Color;

namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart : ContentControl, global::System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, global::System.IDisposable
	{
		// Fields that this class reads and writes and that none of its files declared.
		internal global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi rbjfz;

		// Fields that this class reads and writes and that none of its files declared.
		internal int rbixi;
		internal int rbixj;
		internal double rbixk;
		internal double rbixl;
		internal int rbiyb;
		// The nag overlays: evaluation, academic, licensing, subscription expired and trial almost over
		// (tawfd..tawfi are the Nags classes under scrambled names).
		internal Nags.EvaluationNag rbiyh;
		internal Nags.AcademicNag rbiyi;
		internal Nags.SubscriptionEndedNag rbiyj;
		internal Nags.LicensingNag rbiyk;
		internal Nags.TrialTimeAllmostOverNag rbiyt;
		internal global::ElvaRo.RenderingDefinitions.RectangleRD rbiyw;
		internal string rbizj;
		internal string rbizm;
		internal global::ElvaRo.WPF.Charting.LightningChart.CaptureEventHandler rbjdp;
		internal int rbjfp;
		internal float[] rbjfq;
		internal float rbjfs;
		internal global::ElvaRo.RenderingDefinitions.RectangleRD rbjfv;

		// Fields that this class reads and writes and that none of its files declared.
		internal int m_iIndendedNextTick;
		internal int rbixp;

		// Fields that this class reads and writes and that none of its files declared.
		internal global::ElvaRo.WPF.Charting.ColorTheme _ThemeChanged;
		internal byte[] _featureNumbers;
		internal string m_FileNameToRenderEMFToOrNull;
		internal global::System.Threading.ManualResetEvent m_ImageExportFinishedEvent;
		internal bool m_RenderOnceAndSaveImage;
		internal bool m_bDrawingContextUsedInRendering;
		internal bool m_bEnableReducedSVGExport;
		internal bool m_bFrameInProgress;
		internal bool m_bHeadlessMode;
		internal bool m_bInAnimation;
		internal bool m_bRenderOnce;
		internal bool m_bRenderOptionsChanged;
		internal bool m_bRenderScheduled;
		internal bool m_bRenderingViaDC;
		internal bool m_bResized;
		internal bool m_bResultOfSaveToFileCommand;
		internal bool m_bSVGStatusExportInQuestion;
		internal bool m_bState;
		internal bool m_bTimeredErrorPending;
		internal bool m_bTouchPanBegin;
		internal bool m_bTouchPanStartPending;
		// Touch pan/pinch state of LanneRen.BarGroupsAndTouch's touch helpers; ViewXY.6's follower pan reads the pan start and centre.
		internal float m_fTouchCenterX;
		internal float m_fTouchCenterY;
		internal float m_fTouchPanStartX;
		internal float m_fTouchPanStartY;
		internal global::System.Windows.Vector m_touchPanOffset;
		internal global::ElvaRo.WPF.Charting.PointFloat[] m_currentTouchPoints;
		internal global::ElvaRo.WPF.Charting.PointFloat[] m_previousTouchPoints;
		// Set when the render options need the engine recreated; RenderFrameLocked recreates it on the next frame
		// (RenderOptionsCommon sets it).
		internal bool m_bUpdateRenderOptions;
		internal bool m_bTriggerGDIRender;
		internal bool m_bTweakFlag;
		internal bool m_bUpdatePending;
		internal bool m_bWaitingForFrame;
		internal bool m_hasIdentifyLicenseWarningEmitted;
		internal int m_iEnabledDirectionalLightCount;
		internal int m_iEnabledPointLightCount;
		internal int m_iIdentifyLicenseWarningTimestamp;
		internal int m_iLastError;
		internal int m_iLastFrameTime;
		internal int m_iLastRenderTick;
		internal int m_iPendingRenderCount;
		internal bool m_isDCReinitializationRequired_Or_DCisUnified_Or_DeviceBufferSizeExceedsNativeDCLimits;
		internal long m_lMeasureSecondPresentTime;
		internal global::ElvaRo.WPF.Charting.MessageType m_lastMessageType;
		internal global::ElvaRo.WPF.Charting.PixelFormat m_lastOutputStreamFormat;
		internal global::ElvaRo.WPF.Charting.SizeInt m_lastOutputStreamSize;
		internal bool m_pixelALignmentNeedsUpdate;
		internal int m_renderBufferHeight;
		internal int m_renderBufferWidth;
		internal bool m_renderEMFOrSVGUsesMetafile;
		internal global::ElvaRo.WPF.Charting.ClipboardImageFormat m_renderExportFormatWPF;
		internal bool m_renderImageExportFinished;
		internal global::ElvaRo.WPF.Charting.PointFloat m_renderTargetScalingFactors_X_Y;
		internal global::ElvaRo.WPF.Charting.BitmapAntialiasOptions m_saveImageAntialiasOptions;
		internal global::System.IO.Stream m_saveImageStream;
		internal global::ElvaRo.WPF.Charting.TargetImageFormat m_saveImageType;
		internal string m_saveToFileString;
		internal global::System.IO.Stream m_streamOutput;
		internal int m_suppressUpdateMarginsEvent;
		internal global::System.Diagnostics.Stopwatch m_sw_rendering_wait_time_for_next_frame;
		internal global::System.Windows.Controls.TextBlock m_tbEngineError;
		internal bool rbiwg;
		internal bool rbiwh;
		internal global::ElvaRo.RenderingDefinitions.RectangleRD rbiwz;
		internal bool rbixb;
		internal int rbixe;
		internal int rbixf;
		internal int rbixg;
		internal int rbixh;
		internal int rbiyl;
		internal int rbiym;
		internal bool rbiyo;
		// The lock of the licence error levels rbiyl/rbiym and the tick count when the deployment callback enabled
		// the licence, as the deployment callback and the frame loop use them.
		internal readonly object rbiyn = new object();
		internal int rbiyq;
		internal int rbiyu;
		internal int rbiyv;
		internal global::System.Windows.Media.Visual rbizh;
		internal bool rbjai;
		internal float rbjaj;
		internal float rbjak;
		internal bool rbjbc;
		internal global::System.Action rbjbr;
		internal global::ElvaRo.Licensing.CustomLicense rbjbz;
		internal bool rbjce;
		internal global::ElvaRo.WPF.Charting.LightningChart.AfterRenderingEventHandler rbjdl;
		internal global::ElvaRo.WPF.Charting.LightningChart.BeforeRenderingEventHandler rbjdm;
		internal global::System.EventHandler rbjdn;
		internal global::System.Windows.Input.MouseButtonEventHandler rbjdo;
		internal bool rbjdq;
		internal global::ElvaRo.RenderingDefinitions.RectangleRD rbjdr;
		internal global::ElvaRo.RenderingDefinitions.RectangleRD rbjds;
		internal global::System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> rbjdt;
		internal global::System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> rbjdu;
		/// <summary>
		/// rbjdy, rbjdz, rbjea and rbjeb are the key of the shape cached by RenderCachedShape: the
		/// position, width and two values its draw data was last built from.
		/// </summary>
		internal global::ElvaRo.RenderingDefinitions.PointFloat rbjdy;
		internal float rbjdz;
		internal double rbjea;
		internal double rbjeb;
		internal bool rbjed;
		internal int rbjez;
		internal int rbjfa;
		internal bool rbjfr;
		internal global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi rbjga;
		internal global::ElvaRo.WPF.Charting.ColorTheme rbked;

		/// <summary>
		/// Renders the legend box of the 3D pie view from a precomputed layout: the box first, then
		/// a checkbox, icon and title for each slice whose m_bShowInLegendBox is set. Anti-aliasing
		/// is off while drawing and switched back on at the end, and the clip rectangle is reset to
		/// Empty; an early return leaves both unchanged.
		/// </summary>
		private void RenderPie3DLegendBox(global::LegendBoxPie3DLayout layout)
		{
			// Nothing is drawn without a device or a legend box, or while the box is hidden.
			if (m_rd == null || m_viewPie3D.m_legendBox3DPie == null || !m_viewPie3D.m_legendBox3DPie.m_bVisible)
			{
				return;
			}
			m_rd.EnableAntiAlias(enable: false);
			global::ElvaRo.WPF.Charting.Views.LegendBoxBase legendBox = m_viewPie3D.m_legendBox3DPie;
			if (legendBox != null)
			{
				legendBox.SetNewParent(m_viewPie3D);
			}
			// The box background and frame are drawn before any entry, so the entries land on top
			// of them.
			DrawLegendBox(legendBox, layout.X, layout.Y, layout.Width, layout.Height, layout.Padding, false);
			int itemCount = ((m_viewPie3D.m_listPieItems != null) ? m_viewPie3D.m_listPieItems.Count : 0);
			for (int i = 0; i < itemCount; i++)
			{
				global::ElvaRo.WPF.Charting.Views.ViewPie3D.PieSlice pieSlice = m_viewPie3D.m_listPieItems[i];
				int sliceIndex = 0;
				// entries and slices are filled in step by the same filter, so index n in one
				// matches index n in the other, and hidden slices take no grid cell.
				List<ElvaRo.RenderingDefinitions.TextWithDimensions> entries = new List<ElvaRo.RenderingDefinitions.TextWithDimensions>();
				List<global::ElvaRo.WPF.Charting.Views.ViewPie3D.PieSlice> slices = new List<global::ElvaRo.WPF.Charting.Views.ViewPie3D.PieSlice>();
				int entryIndex = 0;
				if (m_viewPie3D.m_listPieItems != null)
				{
					foreach (global::ElvaRo.WPF.Charting.Views.ViewPie3D.PieSlice item in m_viewPie3D.m_listPieItems)
					{
						global::ElvaRo.WPF.Charting.Titles.SeriesTitle3DBase title = item.m_title;
						if (item.m_bShowInLegendBox)
						{
							entries.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(title.m_strTitleText, global::ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
							slices.Add(item);
						}
					}
				}
				List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> texts = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
				PointInt position = default(PointInt);
				// Horizontal layouts fill the grid row by row: with 5 entries, 2 rows and 3
				// columns, row 0 gets entries 0 to 2 and row 1 gets 3 and 4, then the break ends
				// the inner loop and every later inner pass breaks at once.
				if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
				{
					// Scroll offsets shift every entry and are truncated to int; a missing scroll
					// bar counts as 0.
					int scrollX = ((legendBox.m_horizontalScrollBar != null) ? ((int)legendBox.m_horizontalScrollBar.Value) : 0);
					int scrollY = ((legendBox.m_verticalScrollBar != null) ? ((int)legendBox.m_verticalScrollBar.Value) : 0);
					for (int j = 0; j < layout.RowCount; j++)
					{
						for (int k = 0; k < layout.ColumnCount; k++)
						{
							if (entryIndex >= entries.Count)
							{
								break;
							}
							// The shared title color applies unless m_bUseSeriesTitlesColors is
							// set, in which case each slice's own title color is used.
							global::ElvaRo.RenderingDefinitions.ColorRD itemColor = legendBox.m_colorSeriesTitle;
							if (legendBox.m_bUseSeriesTitlesColors)
							{
								itemColor = slices[sliceIndex].m_title.m_color;
							}
							// The layout helper gets row j and column k and returns where this
							// cell's text, checkbox and icon go; position is passed by ref through
							// all cells of the pass.
							CalculateLegendEntryLayout(legendBox, layout.X, layout.Y, layout.Padding, scrollX, scrollY, j, k, layout.ItemHeight, layout.ColumnWidth, layout.TextHeight, false, false, out var textX, out var textY, out var checkBoxX, out var checkBoxY, out var iconX, out var iconY, out _, out _, ref position);
							RenderPieSliceLegendItem(slices[sliceIndex], iconX, iconY, layout.OffsetX, layout.OffsetY, checkBoxX, checkBoxY, legendBox.m_iCheckBoxSize, legendBox.m_fontSeriesTitle, textX, textY, itemColor, ref texts);
							sliceIndex++;
							entryIndex++;
						}
					}
					// All titles are drawn in one batch clipped to the legend content area, and
					// the earlier clip is restored afterwards; an area of zero or negative size
					// draws none of the queued titles.
					global::ElvaRo.RenderingDefinitions.RectangleRD clipRect = GetLegendContentRectangle(legendBox, false);
					if (clipRect.Height > 0f && clipRect.Width > 0f)
					{
						global::ElvaRo.RenderingDefinitions.RectangleRD previousClip = m_rd.GetClipRect();
						m_rd.SetClipRect(clipRect);
						m_rd.DrawRotatedStringBatch(texts, false);
						m_rd.SetClipRect(previousClip);
					}
				}
				else if (legendBox.m_layout == LegendBoxLayout.Vertical || legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
				{
					int scrollX = ((legendBox.m_horizontalScrollBar != null) ? ((int)legendBox.m_horizontalScrollBar.Value) : 0);
					int scrollY = ((legendBox.m_verticalScrollBar != null) ? ((int)legendBox.m_verticalScrollBar.Value) : 0);
					// Vertical layouts fill column by column: with 5 entries, 3 rows and 2
					// columns, column 0 gets entries 0 to 2 and column 1 gets 3 and 4.
					for (int l = 0; l < layout.ColumnCount; l++)
					{
						for (int m = 0; m < layout.RowCount; m++)
						{
							if (entryIndex >= entries.Count)
							{
								break;
							}
							global::ElvaRo.RenderingDefinitions.ColorRD itemColor = legendBox.m_colorSeriesTitle;
							if (legendBox.m_bUseSeriesTitlesColors)
							{
								itemColor = slices[sliceIndex].m_title.m_color;
							}
							// Here row index m and column index l go to CalculateLegendItemLayout,
							// a different helper from the one the horizontal branch uses.
							CalculateLegendItemLayout(legendBox, layout.X, layout.Y, layout.Padding, scrollX, scrollY, m, l, layout.ItemHeight, layout.ColumnWidth, layout.TextHeight, false, false, out var textX, out var textY, out var checkBoxX, out var checkBoxY, out var iconX, out var iconY, out _, out _, ref position);
							RenderPieSliceLegendItem(slices[sliceIndex], iconX, iconY, layout.OffsetX, layout.OffsetY, checkBoxX, checkBoxY, legendBox.m_iCheckBoxSize, legendBox.m_fontSeriesTitle, textX, textY, itemColor, ref texts);
							sliceIndex++;
							entryIndex++;
						}
					}
					global::ElvaRo.RenderingDefinitions.RectangleRD clipRect = GetLegendContentRectangle(legendBox, false);
					if (clipRect.Height > 0f && clipRect.Width > 0f)
					{
						global::ElvaRo.RenderingDefinitions.RectangleRD previousClip = m_rd.GetClipRect();
						m_rd.SetClipRect(clipRect);
						m_rd.DrawRotatedStringBatch(texts, false);
						m_rd.SetClipRect(previousClip);
					}
				}
			}
			// The clip is set to Empty rather than to a saved value, so the clip that was active
			// before this method is not put back.
			m_rd.SetClipRect(global::ElvaRo.RenderingDefinitions.RectangleRD.Empty);
			m_rd.EnableAntiAlias(enable: true);
		}

		/// <summary>
		/// Draws one slice's legend entry: checkbox, icon and title. The checkbox and title hit
		/// rectangles are written to slice.m_legendBoxObject, or set to Empty when
		/// ClipToLegendContent returns false. The title is not drawn here but appended to texts for
		/// the caller's batch. iconWidth and iconHeight receive the layout offsets the caller
		/// passes.
		/// </summary>
		private void RenderPieSliceLegendItem(global::ElvaRo.WPF.Charting.Views.ViewPie3D.PieSlice slice, int iconX, int iconY, int iconWidth, int iconHeight, int checkBoxX, int checkBoxY, int checkBoxSize, global::ElvaRo.RenderingDefinitions.SharedFont font, int textX, int textY, global::ElvaRo.RenderingDefinitions.ColorRD color, ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> texts)
		{
			if (m_viewPie3D.m_legendBox3DPie.m_bShowCheckboxes)
			{
				// ClipToLegendContent may narrow the rectangle passed by ref; the stored hit
				// rectangle is that result, and drawing is clipped to it so a partly hidden box is
				// cut at the legend edge.
				global::ElvaRo.RenderingDefinitions.RectangleRD checkBoxRect = new global::ElvaRo.RenderingDefinitions.RectangleRD(checkBoxX, checkBoxY, checkBoxSize, checkBoxSize);
				if (ClipToLegendContent(m_viewPie3D.m_legendBox3DPie, ref checkBoxRect, false))
				{
					slice.m_legendBoxObject.m_rectLegendCheckBox = checkBoxRect;
					global::ElvaRo.RenderingDefinitions.RectangleRD previousClip = m_rd.GetClipRect();
					m_rd.SetClipRect(checkBoxRect);
					// The check mark shows slice.m_bExplode, so the checkbox state mirrors whether
					// the slice is exploded.
					m_rd.DrawCheckBox(checkBoxX, checkBoxY, checkBoxSize, m_viewPie3D.m_legendBox3DPie.m_iCheckBoxBorderWidth, slice.m_bExplode, m_viewPie3D.m_legendBox3DPie.m_colorCheckBox, m_viewPie3D.m_legendBox3DPie.m_colorCheckMark, m_viewPie3D.m_legendBox3DPie.m_checkMarkStyle);
					m_rd.SetClipRect(previousClip);
				}
				else
				{
					slice.m_legendBoxObject.m_rectLegendCheckBox = global::ElvaRo.RenderingDefinitions.RectangleRD.Empty;
				}
			}
			if (m_viewPie3D.m_legendBox3DPie.m_bShowIcons)
			{
				// The icon shape is built once and cached in slice.m_ddLegendIcon. It keeps the position
				// from its first build, so later calls reuse that shape as it is.
				if (slice.m_ddLegendIcon == null && m_viewPie3D.m_legendBox3DPie.m_bShowIcons)
				{
					// With origin (0.5, 0.5) the rectangle is centred on (iconX + iconWidth / 2,
					// iconY); the halving is integer, so an iconWidth of 15 puts the centre 7
					// pixels right of iconX.
					m_rd.MakeRectangle(new global::ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), new global::ElvaRo.RenderingDefinitions.PointFloat(iconX + iconWidth / 2, iconY), iconWidth, iconHeight, 0f, slice.m_color, slice.m_color, ref slice.m_ddLegendIcon);
				}
				// This rectangle is vertically centred on iconY like the shape, and only decides
				// whether the cached shape is drawn.
				global::ElvaRo.RenderingDefinitions.RectangleRD iconRect = new global::ElvaRo.RenderingDefinitions.RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
				if (ClipToLegendContent(m_viewPie3D.m_legendBox3DPie, ref iconRect, false))
				{
					m_rd.DrawWithDrawData(slice.m_ddLegendIcon);
				}
			}
			global::ElvaRo.RenderingDefinitions.RectangleRD textBounds = global::ElvaRo.RenderingDefinitions.RectangleRD.Empty;
			// && binds tighter than ||, so the highlight color is used when hovered with
			// m_bHighlightSeriesWhenMouseOverTitle set, or whenever IsHighlighted returns true
			// regardless of that option.
			if (slice.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && m_viewPie3D.m_legendBox3DPie.m_bHighlightSeriesWhenMouseOverTitle || slice.IsHighlighted())
			{
				color = m_viewPie3D.m_legendBox3DPie.m_colorHighlightSeriesTitle;
			}
			string text = slice.m_title.m_strTitleText;
			// The rectangle rbjbe returns for the text and font serves as the text size, and its
			// width and height size the rectangle tested against the legend content.
			global::ElvaRo.RenderingDefinitions.RectangleRD textSize = rbjbe(text, font);
			global::ElvaRo.RenderingDefinitions.RectangleRD textRect = new global::ElvaRo.RenderingDefinitions.RectangleRD(textX, textY, textSize.Width, textSize.Height);
			if (ClipToLegendContent(m_viewPie3D.m_legendBox3DPie, ref textRect, false))
			{
				// When clipping left the rectangle narrower than the text, TruncateTextToFit
				// shortens the text before it is queued.
				if (textRect.Width < textSize.Width)
				{
					TruncateTextToFit(ref text, font, rbjbe, ref textRect, textX);
				}
				// The text is anchored at textY plus half of textSize.Y, with Far horizontal and
				// Center vertical alignment.
				texts.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(slice.m_title, slice.m_title, text, new global::ElvaRo.RenderingDefinitions.PointFloat(textX, textY + textSize.Y / 2f), font, color, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Center, 0.0, ref textBounds));
				// The stored hit rectangle is the clipped text rectangle moved up by half the text
				// height.
				slice.m_legendBoxObject.m_rectLegendBoxTitleText = textRect;
				slice.m_legendBoxObject.m_rectLegendBoxTitleText.Y -= textSize.Height / 2f;
			}
			else
			{
				slice.m_legendBoxObject.m_rectLegendBoxTitleText = global::ElvaRo.RenderingDefinitions.RectangleRD.Empty;
			}
		}

		/// <summary>
		/// Renders one frame of the polar view. The call order is the layer order: background, grid
		/// fill, grids not ordered in front, first sector pass, series, zoom rectangles, second
		/// sector pass, front grids, axes and event markers, then, outside the margin clip, the
		/// margin border, annotations, legend and data cursor.
		/// </summary>
		private void RenderViewPolar()
		{
			// InitializeXYDraw runs even when there is no polar view, so the device is prepared
			// before the null check returns.
			m_rd.InitializeXYDraw();
			if (m_viewPolar == null)
			{
				return;
			}
			m_viewPolar.SetNewParent(this);
			m_viewPolar.MakePreRenderChecks();
			// Legend icon draw data flagged for freeing is released before this frame builds new
			// icons.
			if (m_viewPolar.m_enumFreeDrawDataTypeTarget.HasFlag(ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon))
			{
				m_viewPolar.PendingFreeLegendBoxIconData();
			}
			// Anti-aliasing is on only for an anti-alias level above 1; a level of 0 or 1 draws
			// without it.
			m_rd.EnableAntiAlias(1u < m_renderOptions.m_uiAntiAliasLevel);
			// When UpdateViewItemCount returns true, all legend box icon draw data is freed.
			if (m_viewPolar.UpdateViewItemCount())
			{
				m_viewPolar.FreeAllLegendBoxIconData();
			}
			try
			{
				// Round series titles are gathered anew each frame, so the list is emptied first.
				m_viewPolar.m_listRoundSeriesTitles.Clear();
				DrawBackground();
				// The legend layout is computed before the margins are passed to the device, using
				// rbjaj and rbjbe.
				global::LegendBoxPolarLayout layoutInfo = m_viewPolar.CalcLegendBoxLayout(rbjaj, rbjbe);
				m_rd.SetMargins(m_viewPolar.m_iMarginLeft, m_viewPolar.m_iMarginTop, m_viewPolar.m_iMarginRight, m_viewPolar.m_iMarginBottom);
				UpdateRoundViewCache();
				// SetMarginClipping returns the previous clip, which is restored after the axis
				// event markers; everything drawn in between is clipped to the plot margins.
				global::ElvaRo.RenderingDefinitions.RectangleRD savedRect = m_viewPolar.SetMarginClipping();
				RenderGraphFillRound(m_viewPolar);
				RenderPolarAxisGrids(bAbovePlotArea: true);
				// Anti-aliasing is set again because RenderPolarAxisGrids switches it per axis.
				m_rd.EnableAntiAlias(1u < m_renderOptions.m_uiAntiAliasLevel);
				// DrawPolarSectors runs with true before the series and with false after them, so
				// sectors form two layers around the series.
				DrawPolarSectors(true);
				DrawPolarSeries();
				RenderZoomRectanglesRound(m_viewPolar);
				DrawPolarSectors(false);
				RenderPolarAxisGrids(bAbovePlotArea: false);
				RenderPolarAxes();
				DrawPolarChartAxisEventMarkers();
				m_viewPolar.SetMarginClipping(savedRect);
				m_viewPolar.RenderMarginBorder(m_rd, false);
				DrawAnnotationsPolar();
				RenderLegendBoxPolar(layoutInfo);
				// The data cursor follows the point rjped only when the device is valid, the
				// cursor exists and is visible, and rbjdj is set.
				if (m_rd != null && m_rd.IsValidDevice() && m_viewPolar != null && m_viewPolar.m_dataCursor != null && m_viewPolar.m_dataCursor.m_bVisible && rbjdj)
				{
					global::ElvaRo.RenderingDefinitions.PointFloat cursorPosition = new global::ElvaRo.RenderingDefinitions.PointFloat((float)rjped.X, (float)rjped.Y);
					m_viewPolar.m_dataCursor.SetNewParent(m_viewPolar);
					UpdateDataCursor(m_viewPolar.m_dataCursor, cursorPosition.ToChartType(), false);
				}
				m_viewPolar.mtqyw();
			}
			catch (global::System.Exception ex)
			{
				// Any exception in the drawing steps becomes a DrawingOfImageFailed warning
				// through OnChartMessage; the steps after the try still run, so anti-aliasing is
				// switched off and margin and custom-message handling happen even after a failure.
				OnChartMessage(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, this, ex.ToString(), ex.StackTrace, false, ex);
			}
			m_rd.EnableAntiAlias(enable: false);
			m_viewPolar.OnMarginsChanged();
			RenderCustomMessage(m_viewPolar);
		}

		/// <summary>
		/// Copies the polar view's diameter into rbjdw, but only while rbiwd is a ViewRoundBase;
		/// otherwise rbjdw keeps its value.
		/// </summary>
		private void UpdateRoundViewCache()
		{
			if (!(rbiwd is global::ElvaRo.WPF.Charting.Views.ViewRound.ViewRoundBase))
			{
				return;
			}
			rbjdw = m_viewPolar.Diameter;
		}

		/// <summary>
		/// Draws a circle sector into the stencil, rebuilding its draw data only when the inputs
		/// change. The key is compared with exact equality, so a NaN value never matches and
		/// rebuilds the shape on every call. If building leaves rbjdx null, nothing is drawn and
		/// the next call tries again.
		/// </summary>
		private void RenderCachedShape(global::ElvaRo.RenderingDefinitions.PointFloat position, float width, double firstValue, double secondValue)
		{
			if (rbjdx == null || rbjdy != position || rbjdz != width || rbjea != firstValue || rbjeb != secondValue)
			{
				global::ElvaRo.RenderingDefinitions.PointFloat[] points = null;
				global::ElvaRo.RenderingDefinitions.RectangleRD bounds = default(global::ElvaRo.RenderingDefinitions.RectangleRD);
				m_rd.MakeCircleSectorDrawData(position, firstValue, secondValue, 0.0, 0.0, width, global::ElvaRo.RenderingDefinitions.ColorRD.White, global::ElvaRo.RenderingDefinitions.ColorRD.White, width, ref points, ref bounds, ref rbjdx);
				rbjdy = position;
				rbjdz = width;
				rbjea = firstValue;
				rbjeb = secondValue;
			}
			if (rbjdx != null)
			{
				// The stencil is cleared with rbjad and 0 before each draw, so only this sector is
				// left in it.
				m_rd.ClearStencil(rbjad, 0);
				m_rd.DrawDataAsStencil(rbjdx);
			}
		}

		/// <summary>
		/// Draws the angular grid, amplitude circle, extra draw data, angular ticks and labels of
		/// each visible polar axis for one layer. The test groups as (GridVisibilityOrder ==
		/// FrontOfSeries) == bAbovePlotArea: with true only axes whose order is not FrontOfSeries
		/// are drawn, with false only FrontOfSeries axes. RenderViewPolar calls it with true before
		/// the series and with false after them.
		/// </summary>
		private void RenderPolarAxisGrids(bool bAbovePlotArea)
		{
			if (m_viewPolar == null || m_viewPolar.m_listAxesPolar == null)
			{
				return;
			}
			for (int i = 0; i < m_viewPolar.m_listAxesPolar.Count; i++)
			{
				global::ElvaRo.WPF.Charting.Axes.AxisPolar axisPolar = m_viewPolar.m_listAxesPolar[i];
				if (!axisPolar.m_bVisible || axisPolar.GridVisibilityOrder == GridVisibilityOrder.FrontOfSeries == bAbovePlotArea)
				{
					continue;
				}
				// Meshed grid data is rebuilt only when flagged, while the amplitude circle is
				// updated on every call.
				if (axisPolar.m_bUpdateMeshedGrid)
				{
					axisPolar.rbqdx();
				}
				axisPolar.UpdateAmplitudeAxisCircle(false);
				// Each axis sets its own anti-aliasing, so the last drawn axis's setting stays on
				// the device.
				m_rd.EnableAntiAlias(axisPolar.m_bAntialiasing);
				if (axisPolar.m_gridOptionsAngular != null && axisPolar.m_gridOptionsAngular.m_bVisible && axisPolar.m_angularGridGraphics != null)
				{
					m_rd.DrawWithDrawData(axisPolar.m_angularGridGraphics);
				}
				if (axisPolar.m_bAngularAxisCircleVisible && axisPolar.m_amplitudeAxisGraphics != null)
				{
					m_rd.DrawWithDrawData(axisPolar.m_amplitudeAxisGraphics);
				}
				// rblgw and rblgv are lists of draw data drawn in order after the amplitude
				// circle; a null list is skipped.
				if (axisPolar.rblgw != null)
				{
					var shapes = axisPolar.rblgw;
					foreach (global::ElvaRo.RenderingEngine.DrawData shape in shapes)
					{
						m_rd.DrawWithDrawData(shape);
					}
				}
				if (axisPolar.rblgv != null)
				{
					var shapes = axisPolar.rblgv;
					foreach (global::ElvaRo.RenderingEngine.DrawData shape in shapes)
					{
						m_rd.DrawWithDrawData(shape);
					}
				}
				if (axisPolar.m_angularTicksGraphics != null)
				{
					m_rd.DrawWithDrawData(axisPolar.m_angularTicksGraphics);
				}
				if (axisPolar.m_angularLabels != null)
				{
					// Angular labels go last, so they sit above the ticks and grid lines.
					m_rd.DrawRotatedStringBatch(axisPolar.m_angularLabels, false);
				}
			}
		}

		/// <summary>
		/// Draws, for each visible polar axis, its title and units with their fills, its ticks,
		/// axis bar and scale nibs with mouse highlighting, then its labels and title texts. Title
		/// texts built here are also gathered into the view's m_listRoundAxisTitles, which is
		/// emptied first; without axes the method returns before touching that list.
		/// </summary>
		private void RenderPolarAxes()
		{
			if (m_viewPolar.m_listAxesPolar == null || m_viewPolar.m_listAxesPolar.Count < 1)
			{
				return;
			}
			global::ElvaRo.WPF.Charting.Views.ViewPolar.ViewPolar view = this.m_viewPolar;
			global::ElvaRo.RenderingDefinitions.PointFloat center = view.DrawingCenter;
			view.m_listRoundAxisTitles.Clear();
			int axisNumber = 0;
			foreach (global::ElvaRo.WPF.Charting.Axes.AxisPolar axis in view.m_listAxesPolar)
			{
				axisNumber++;
				if (!axis.m_bVisible)
				{
					continue;
				}
				if (axis != null)
				{
					axis.SetNewParent(view);
				}
				List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> texts = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
				double dAmplitudeAxisRenderedAngleRad = axis.m_dAmplitudeAxisRenderedAngleRad;
				double dAngularAxisRenderedAngleRad = axis.m_dAngularAxisRenderedAngleRad;
				if (axis.m_title != null && axis.m_title.m_bVisible)
				{
					// A title's text size is measured once and kept in m_rectTextMeasured; it is
					// measured again only while that rectangle is Empty.
					if (axis.m_title.m_rectTextMeasured == global::ElvaRo.RenderingDefinitions.RectangleRD.Empty)
					{
						axis.m_title.m_rectTextMeasured = rbjbe(axis.m_title.m_strTitleText, axis.m_title.m_font);
					}
					global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleText = CreateRoundAxisTitle(view, axis, axis.m_title, center.ToChartType(), axis.m_dGridDiameterMax, dAmplitudeAxisRenderedAngleRad, axis.m_innerCircleRadiusPercentage, ref texts);
					view.m_listRoundAxisTitles.AddRange(texts);
					global::ElvaRo.RenderingDefinitions.PointFloat titleCenter = rbjol(titleText, rbjbe);
					// The fill rectangle is centred on the point rbjol gives for the title text,
					// and m_rectDraw keeps it with each coordinate truncated to int.
					global::ElvaRo.RenderingDefinitions.RectangleRD titleRect = new global::ElvaRo.RenderingDefinitions.RectangleRD(titleCenter.X - axis.m_title.m_rectTextMeasured.Width / 2f, titleCenter.Y - axis.m_title.m_rectTextMeasured.Height / 2f, axis.m_title.m_rectTextMeasured.Width, axis.m_title.m_rectTextMeasured.Height);
					axis.m_title.m_rectDraw = new global::ElvaRo.RenderingDefinitions.RectangleRD((int)titleRect.Left, (int)titleRect.Top, (int)titleRect.Width, (int)titleRect.Height);
					double titleAngle = axis.m_title.m_dAngle;
					// Example: m_dAngle 10 on a reversed axis becomes -10; with an amplitude axis
					// angle of π/2 rad, or 90 degrees, the fill is rotated by 80 degrees, while
					// m_dDrawAngle records -10 without the axis rotation.
					if (axis.m_bReversed)
					{
						titleAngle = 0.0 - axis.m_title.m_dAngle;
					}
					FillShape(titleRect, new global::ElvaRo.WPF.Charting.PointFloat(0.5f, 0.5f), axis.m_title.m_fill, false, global::ElvaRo.RenderingDefinitions.RectangleRD.Empty, titleAngle + Extensions.Extensions.RadToDeg(dAmplitudeAxisRenderedAngleRad), axis.m_title.m_border.m_style, (float)axis.m_title.m_border.m_dWidth, axis.m_title.m_border.m_color1, axis.m_title.m_border.m_color2, false);
					axis.m_title.m_dDrawAngle = titleAngle;
				}
				if (axis.m_units != null && axis.m_units.m_bVisible)
				{
					if (axis.m_units.m_rectTextMeasured == global::ElvaRo.RenderingDefinitions.RectangleRD.Empty)
					{
						axis.m_units.m_rectTextMeasured = rbjbe(axis.m_units.m_strTitleText, axis.m_units.m_font);
					}
					// Units follow the title steps but rotate with the angular axis angle instead
					// of the amplitude axis angle.
					global::ElvaRo.RenderingDefinitions.BatchTextDrawItem unitsText = CreateRoundAxisTitle(view, axis, axis.m_units, center.ToChartType(), axis.m_dGridDiameterMax, dAngularAxisRenderedAngleRad, axis.m_innerCircleRadiusPercentage, ref texts);
					view.m_listRoundAxisTitles.AddRange(texts);
					global::ElvaRo.RenderingDefinitions.PointFloat unitsCenter = rbjol(unitsText, rbjbe);
					global::ElvaRo.RenderingDefinitions.RectangleRD unitsRect = new global::ElvaRo.RenderingDefinitions.RectangleRD(unitsCenter.X - axis.m_units.m_rectTextMeasured.Width / 2f, unitsCenter.Y - axis.m_units.m_rectTextMeasured.Height / 2f, axis.m_units.m_rectTextMeasured.Width, axis.m_units.m_rectTextMeasured.Height);
					axis.m_units.m_rectDraw = new global::ElvaRo.RenderingDefinitions.RectangleRD((int)unitsRect.Left, (int)unitsRect.Top, (int)unitsRect.Width, (int)unitsRect.Height);
					double unitsAngle = axis.m_units.m_dAngle;
					if (axis.m_bReversed)
					{
						unitsAngle = 0.0 - axis.m_units.m_dAngle;
					}
					FillShape(unitsRect, new global::ElvaRo.WPF.Charting.PointFloat(0.5f, 0.5f), axis.m_units.m_fill, false, global::ElvaRo.RenderingDefinitions.RectangleRD.Empty, unitsAngle + Extensions.Extensions.RadToDeg(dAngularAxisRenderedAngleRad), axis.m_units.m_border.m_style, (float)axis.m_units.m_border.m_dWidth, axis.m_units.m_border.m_color1, axis.m_units.m_border.m_color2, false);
					axis.m_units.m_dDrawAngle = unitsAngle;
				}
				// rbrng runs when rbqex is set or mouse scaling is allowed.
				if (axis.rbqex || axis.m_bAllowMouseScaling)
				{
					axis.rbrng();
				}
				if (axis.m_bDiamAxisLineVisible)
				{
					m_rd.EnableAntiAlias(axis.m_bAntialiasing);
					if (axis.m_ddMajorAxisTicks != null)
					{
						m_rd.DrawWithDrawData(axis.m_ddMajorAxisTicks);
					}
					if (axis.m_ddMinorTicks != null)
					{
						m_rd.DrawWithDrawData(axis.m_ddMinorTicks);
					}
					if (axis.m_ddAxis != null)
					{
						m_rd.DrawWithDrawData(axis.m_ddAxis);
					}
					// The axis bar is the rectangle rbqfg rotated by AmplitudeAxisRenderedAngle
					// about its centre, filled with one color blended 50 percent toward the chosen
					// color and bordered with width 0.
					global::ElvaRo.RenderingDefinitions.PointFloat origin = new global::ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
					global::ElvaRo.RenderingDefinitions.PointFloat amplitudeAxisThicknessPadding = new global::ElvaRo.RenderingDefinitions.PointFloat(axis.rbqfg.X, axis.rbqfg.Y);
					global::ElvaRo.RenderingDefinitions.SizeFloat amplitudeAxisThicknessSize = new global::ElvaRo.RenderingDefinitions.SizeFloat(axis.rbqfg.Width, axis.rbqfg.Height);
					global::ElvaRo.RenderingDefinitions.ColorRD axisColor;
					// The White argument is used while the axis is the active element, or while
					// hovered and m_mouseDragState is None with scrolling allowed. Otherwise Black is used,
					// and it is also used when interaction or highlighting is off.
					if (axis.m_bUserInteraction && axis.m_mouseHighlight != Highlight.None)
					{
						if (axis.m_mouseDragState == global::ElvaRo.WPF.Charting.Axes.AxisRoundBase.MouseDragState.AxisDrag || (axis.m_mouseOverState == global::ElvaRo.WPF.Charting.Axes.AxisRoundBase.MouseOverState.Axis && axis.m_mouseDragState == global::ElvaRo.WPF.Charting.Axes.AxisRoundBase.MouseDragState.None && axis.m_bAllowMouseScrolling))
						{
							// Simple highlight blends toward white; any other highlight mode
							// blends toward rbiwi and counts each such draw in rbixa.
							if (axis.m_mouseHighlight == Highlight.Simple)
							{
								axisColor = axis.m_axisColor.CalculateGradient(global::ElvaRo.RenderingDefinitions.ColorRD.White, 50.0);
							}
							else
							{
								rbixa++;
								axisColor = axis.m_axisColor.CalculateGradient(rbiwi, 50.0);
							}
						}
						else
						{
							axisColor = axis.m_axisColor.CalculateGradient(global::ElvaRo.RenderingDefinitions.ColorRD.Black, 50.0);
						}
					}
					else
					{
						axisColor = axis.m_axisColor.CalculateGradient(global::ElvaRo.RenderingDefinitions.ColorRD.Black, 50.0);
					}
					m_rd.DrawRotatedRectBordered(origin, amplitudeAxisThicknessPadding, amplitudeAxisThicknessSize, axisColor, axisColor, ElvaRo.RenderingDefinitions.Direction.None, axis.AmplitudeAxisRenderedAngle, ElvaRo.RenderingDefinitions.BorderType.Outer, 0f, axis.m_axisColor, axis.m_axisColor);
					// With mouse scaling, two nibs are drawn at m_scaleNibRect1 and
					// m_scaleNibRect2, rotated by m_dAngleScaleNib with border width 1. Each
					// lightens while it is dragged, or while the mouse is over its end
					// (BottomOrLeft for the first, TopOrRight for the second) with no drag in
					// progress; unlike the axis bar this needs no highlight mode.
					if (axis.m_bAllowMouseScaling)
					{
						origin = new global::ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
						amplitudeAxisThicknessPadding = new global::ElvaRo.RenderingDefinitions.PointFloat(axis.m_scaleNibRect1.Left, axis.m_scaleNibRect1.Top);
						amplitudeAxisThicknessSize = new global::ElvaRo.RenderingDefinitions.SizeFloat(axis.m_scaleNibRect1.Size.Width, axis.m_scaleNibRect1.Size.Height);
						if (axis.m_bUserInteraction)
						{
							if (axis.m_mouseDragState == global::ElvaRo.WPF.Charting.Axes.AxisRoundBase.MouseDragState.ScaleNibFirst || (axis.m_mouseOverState == global::ElvaRo.WPF.Charting.Axes.AxisRoundBase.MouseOverState.BottomOrLeft && axis.m_mouseDragState == global::ElvaRo.WPF.Charting.Axes.AxisRoundBase.MouseDragState.None))
							{
								axisColor = axis.m_scaleNib.m_colorRD.CalculateGradient(global::ElvaRo.RenderingDefinitions.ColorRD.White, 50.0);
							}
							else
							{
								axisColor = axis.m_scaleNib.m_colorRD.CalculateGradient(global::ElvaRo.RenderingDefinitions.ColorRD.Black, 50.0);
							}
						}
						else
						{
							axisColor = axis.m_scaleNib.m_colorRD.CalculateGradient(global::ElvaRo.RenderingDefinitions.ColorRD.Black, 50.0);
						}
						m_rd.DrawRotatedRectBordered(origin, amplitudeAxisThicknessPadding, amplitudeAxisThicknessSize, axisColor, axisColor, ElvaRo.RenderingDefinitions.Direction.None, axis.m_dAngleScaleNib, ElvaRo.RenderingDefinitions.BorderType.Outer, 1f, axis.m_scaleNib.m_colorRD, axis.m_scaleNib.m_colorRD);
						amplitudeAxisThicknessPadding = new global::ElvaRo.RenderingDefinitions.PointFloat(axis.m_scaleNibRect2.Left, axis.m_scaleNibRect2.Top);
						if (axis.m_bUserInteraction)
						{
							if (axis.m_mouseDragState == global::ElvaRo.WPF.Charting.Axes.AxisRoundBase.MouseDragState.ScaleNibSecond || (axis.m_mouseOverState == global::ElvaRo.WPF.Charting.Axes.AxisRoundBase.MouseOverState.TopOrRight && axis.m_mouseDragState == global::ElvaRo.WPF.Charting.Axes.AxisRoundBase.MouseDragState.None))
							{
								axisColor = axis.m_scaleNib.m_colorRD.CalculateGradient(global::ElvaRo.RenderingDefinitions.ColorRD.White, 50.0);
							}
							else
							{
								axisColor = axis.m_scaleNib.m_colorRD.CalculateGradient(global::ElvaRo.RenderingDefinitions.ColorRD.Black, 50.0);
							}
						}
						else
						{
							axisColor = axis.m_scaleNib.m_colorRD.CalculateGradient(global::ElvaRo.RenderingDefinitions.ColorRD.Black, 50.0);
						}
						// The second nib reuses the origin and takes its own size from
						// m_scaleNibRect2 only after its color is chosen.
						amplitudeAxisThicknessSize = new global::ElvaRo.RenderingDefinitions.SizeFloat(axis.m_scaleNibRect2.Size.Width, axis.m_scaleNibRect2.Size.Height);
						m_rd.DrawRotatedRectBordered(origin, amplitudeAxisThicknessPadding, amplitudeAxisThicknessSize, axisColor, axisColor, ElvaRo.RenderingDefinitions.Direction.None, axis.m_dAngleScaleNib, ElvaRo.RenderingDefinitions.BorderType.Outer, 1f, axis.m_scaleNib.m_colorRD, axis.m_scaleNib.m_colorRD);
					}
				}
				// Labels in m_textList are drawn before the title and units texts, so the titles
				// end up on top.
				if (axis.m_textList != null && 0 < axis.m_textList.Count)
				{
					m_rd.DrawRotatedStringBatch(axis.m_textList, false);
				}
				if (0 < texts.Count)
				{
					m_rd.DrawRotatedStringBatch(texts, false);
				}
			}
		}
	}
}
