using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using IRenderingCompatibleImage = ElvaRo.RenderingEngine.DrawData;
using IRenderingCompatibleFont = ElvaRo.RenderingDefinitions.SharedFont;
using PointColoringTarget = ElvaRo.WPF.BindableCharting.PointColoringTarget;



namespace ElvaRo.WinForms.Charting.DataCursor
{
	#region DataCursor
	/// <summary>
	/// DataCursor class definition.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))] // Expandable properties in VB & C#
	[Serializable]
	[Description("DataCursor shows information about the closest data value to the mouse cursor.")]
	public class DataCursor : ChartNode
	{
		// Hooks that the subclasses override; the base does nothing.
		internal virtual void yweea(bool bGraphicsRendererDisposing) { }
		internal virtual void DrawSignals(IRenderingEngine renderingEngine) { }
		internal virtual void DrawHairCross(IRenderingEngine renderingEngine) { }
		internal virtual void FreeResources(bool bDisposing) { }
		internal virtual void FreeFrameMemory(bool everything) { }
		internal virtual void WriteSavedPrimitivesOntoView(IRenderingEngine engine) { }
		internal virtual void DrawDCHairCross(IRenderingEngine engine, RenderingDefinitions.PointFloat cursorPoint) { }
		internal virtual void DrawCachedPrimitivesToEngine(IRenderingEngine engine) { }
		internal virtual void DrawAll(IRenderingEngine renderingEngine) { }
		internal virtual void Draw(IRenderingEngine engine) { }
		internal virtual void FreeDrawResources(bool bMainChart) { }
		internal virtual void DrawHairCrossLinesWithAxisIndicators(IRenderingEngine renderingEngine, RenderingDefinitions.PointFloat ptDevice) { }
		internal virtual void DrawTrackingPointWithLabel(IRenderingEngine renderingEngine, RenderingDefinitions.PointFloat pointDevice) { }
		internal virtual void yweed(IRenderingEngine engine) { }

		#region fields

		#region internal fields
		// Gui behaviour.
		internal bool m_bSnapToNearestDataPoint;
		internal bool m_bShowLabels;
		internal bool m_bShowTrackingPoint;
		internal bool m_bShowHaircross;
		internal bool m_bShowResultTable;
		internal bool m_bShowColorIndicator;
		internal bool m_bShowTag;
		internal string m_strTag;

		// Gui definition.
		internal PointShapeStyle m_trackingPointStyle;
		internal Border m_labelBorderStyle;
		internal Fill m_labelFill;
		internal Font m_labelFont;

		internal bool m_bVisible;
		internal bool m_bRealtimeTracking;
		internal bool m_bTrackSeries = true;
		internal double m_dPixelToleranceForTracking = 20;

		// ResultTable
		internal ResultTable m_results;

		#endregion internal fields

		#region Run time fields.

		[NonSerialized]
		internal IRenderingCompatibleFont m_nMappedLabelFont;

		// Temporary fields for clearing drawing data on dispose.
		[NonSerialized]
		internal IRenderingCompatibleImage m_executeDrawingImage;
		[NonSerialized]
		internal IRenderingCompatibleImage m_trackingPointImage;

		/// <summary>
		/// Last calculated result table rectangle.
		/// </summary>
		[NonSerialized]
		private RectangleRD m_rectResult;
		#region Optimizations.

		/// <summary>
		/// Is cursor showed.
		/// </summary>
		[NonSerialized]
		internal bool m_isShowed;
		
		// Rotate.
		private RenderingDefinitions.PointFloat[][] m_aRotatingCornerCandidates;

		#endregion Optimizations.
		#endregion Run time fields.

		#endregion fields
		#region Constructors

		/// <summary>
		/// Constructor for DataCursor class.
		/// </summary>
		public DataCursor()
			: this(null)
		{
		}

		/// <summary>
		/// Constructor for DataCursor class.
		/// </summary>
		/// <param name="owner">Owner of this object.</param>
		public DataCursor(IChartNode owner)
			: base(owner)
		{
			DC_Init();
		}

		#endregion Constructors
		#region initialisation

		/// <summary>
		/// Initialises the object by setting default values.
		/// </summary>
		private void DC_Init()
		{
			// The tracking point is a 10x10 rectangle by default.
			m_trackingPointStyle = new PointShapeStyle(this, Shape.Rectangle, DefaultColors.DataCursorFill1, DefaultColors.DataCursorFill2, DefaultColors.DataCursorFill3, DefaultColors.DataCursorBorder, 10.0, 10.0, 1, 45.0, 1, GradientFillPoint.Solid, Direction.None, null);


			this.m_labelBorderStyle = new Border(this);
			// The rendering pen color is derived from the UI color and has to be set together with
			// it. The label fill below follows the same rule.
			this.m_labelBorderStyle.m_color1UI = DefaultColors.DataCursorBorder;
			this.m_labelBorderStyle.m_color1 = ChartExtensions.ColorToRD(this.m_labelBorderStyle.m_color1UI);
			this.m_labelBorderStyle.m_dWidth = 2.0;
	
			m_nMappedLabelFont = FontMapper.MapFont(GDIFactory.DefaultFont);
			m_labelFont = RenderingUtils.ToFont(m_nMappedLabelFont, this);

			m_labelFill = new Fill(this);
			m_labelFill.m_colorUI = DefaultColors.DataCursorLabelFill1;
			this.m_labelFill.m_color = ChartExtensions.ColorToRD(this.m_labelFill.m_colorUI);

			m_bShowHaircross = true;
			m_bShowLabels = true;
			m_bShowResultTable = true;
			m_bShowTrackingPoint = true;
			m_bShowColorIndicator = true;
			m_bShowTag = false;
			m_strTag = "Tag";

			m_results = new ResultTable(this);

			DC_InitEvents();
	
		}

		#region internal initialisation
		internal override bool ChangeParentChartNode(IChartNodeInt owner)
		{
			bool ready = base.ChangeParentChartNode(owner);
			// Readiness is ORed, so one node becoming ready is enough for the result to be true.
			if (this.m_results != null)
			{
				ready |= this.m_results.ChangeParentChartNode(this);
			}
			return ready;
		}
		#endregion internal initialisation

		#region method event handling

		/// <summary>
		/// Event handlers are added here.
		/// </summary>
		private void DC_InitEvents()
		{
		}

		#endregion method event handling
		#endregion initialisation

		#region internal methods

		internal virtual void SetVisible(bool value)
		{
			// OnChange is raised only on an actual change, so setting the same value again causes
			// no redraw.
			bool lastValue = m_bVisible;
			m_bVisible = value;
			if (value != lastValue)
				ExecPropertyChanged(this, this, 0, null);
		}

		internal virtual void SetTrackingActive(bool value)
		{
		}

		#region DataCursorDrawing Resource Disposing


		/// <summary>
		/// FreeDrawData, clears drawing cache.
		/// </summary>
		/// <param name="aType">DrawDataType to clear.</param>
		internal virtual void FreeDrawData(gtawy aType)
		{
			// Cached images are freed only for StaticOnly. The result table receives every
			// DrawDataType.
			if (aType == gtawy.jhwrh)
			{
				RenderingUtils.DisposeImage(m_executeDrawingImage);
				RenderingUtils.DisposeImage(m_trackingPointImage);
				m_executeDrawingImage = null;
				m_trackingPointImage = null;
			}

			if (m_results != null)
			{
				m_results.DrawDataFree(aType);
			}
		}
		#endregion DataCursorDrawing Resource Disposing


		#endregion

		#region helper methods

		#region property set methods

		internal void SetTrackingPointStyle(PointShapeStyle value)
		{
			// The old instance is disposed only when a different one replaces it. Reassigning the
			// same object keeps it alive. The same rule applies to the setters below.
			if (m_trackingPointStyle != null && m_trackingPointStyle != value)
			{
				m_trackingPointStyle.Dispose();
			}
			m_trackingPointStyle = value;
		}

		private void SetLabelBorder(Border value)
		{
			if (m_labelBorderStyle != null && m_labelBorderStyle != value)
			{
				m_labelBorderStyle.Dispose();
			}
			m_labelBorderStyle = value;
		}

		private void SetLabelFill(Fill value)
		{
			if (m_labelFill != null && m_labelFill != value)
			{
				m_labelFill.Dispose();
			}
			m_labelFill = value;
		}

		private void SetLabelFont(Font value)
		{
			if (m_labelFont != null && m_labelFont != value)
			{
				m_labelFont.Dispose();
			}
			m_labelFont = value;
			// The mapped rendering font must stay in step with m_labelFont. A null font clears it.
			if (m_labelFont != null)
			{
				m_nMappedLabelFont = RenderingUtils.ToRenderingFont(m_labelFont);
			}
			else
			{
				m_nMappedLabelFont = null;
			}
		}

		private void SetResults(ResultTable value)
		{
			if (m_results != null && m_results != value)
			{
				m_results.Dispose();
			}
			m_results = value;
		}

		/// <summary>
		/// Updates result table content.
		/// </summary>
		/// <param name="node">source, e.g. series or axis</param>
		/// <param name="x">Result on x-axis</param>
		/// <param name="y">Result on y-axis</param>
		/// <param name="tags">Tag (label) strings</param>
		internal void UpdateResultTable(ChartNode node, string x, string y, List<string> tags)
		{
			m_results.UpdateResultTable( node, x, y, tags);
		}
		#endregion property set methods


		internal bool isVisible()
		{
			// The cursor counts as visible only when Visible is set and at least one element is
			// enabled.
			return ((m_bShowLabels || m_bShowHaircross || m_bShowResultTable || m_bShowTrackingPoint || m_bShowColorIndicator || m_bShowTag) && m_bVisible);
		}

		#region drawing

		#region DataCursorDrawing Rendering

		internal virtual void HaircrossDraw(IRenderingEngine iRenderer, RenderingDefinitions.PointFloat locationRD_LT)
		{
			// When the tracking point is hidden, or the Bitmap shape has no image, the cached
			// point image is released so a stale image is not drawn.
			if (!this.m_bShowTrackingPoint || ((this.m_trackingPointStyle.BitmapImage == null) && (this.m_trackingPointStyle.m_enumShape == Shape.Bitmap)))
			{
				RenderingUtils.DisposeImage(this.m_trackingPointImage);
				this.m_trackingPointImage = null;
			}
			else
			{
				if (m_trackingPointStyle.m_enumShape == Shape.Bitmap)
				{
					// A negative handle means no native bitmap has been created yet. A disposed
					// handle is rebuilt as well, because the renderer can drop bitmaps.
					if (m_trackingPointStyle.m_nTpsbImage < 0 || iRenderer.IsBitmapDisposed(m_trackingPointStyle.m_nTpsbImage))
					{
						RenderingUtils.DisposeImage(this.m_trackingPointImage);
						m_trackingPointImage = null;
						m_trackingPointStyle.m_nTpsbImage = iRenderer.CreateBitmap(m_trackingPointStyle.m_nativeBitmapImage, m_trackingPointStyle.m_iBitmapAlphaLevel);
					}
				}
				else
				{
					// When the shape is not Bitmap, a leftover bitmap handle from an earlier
					// Bitmap shape is freed.
					if (m_trackingPointStyle.m_nTpsbImage > 0)
					{
						m_trackingPointStyle.ClearBitmap();
						RenderingUtils.DisposeImage(m_trackingPointImage);
						m_trackingPointImage = null;
					}
				}
				IRenderingCompatibleStyle pointBrushStyle = RenderingUtils.ToRenderingStyle(m_trackingPointStyle);
				// The image is passed by ref so the renderer can create or reuse the cached
				// tracking point image. HaircrossDraw(iRenderer) later blits that cache.
				iRenderer.DrawPoint_RD(ref m_trackingPointImage, new RenderingDefinitions.PointFloat[] { locationRD_LT }, pointBrushStyle, false, false, null, PointColoringTarget.Off);
			}
		}


		/// <summary>
		/// Measures the result table and sets its rectangle.
		/// </summary>
		/// <param name="iRenderer">RenderingEngine interface.</param>
		/// <param name="locationRD_LT">Location of the result table.</param>
		internal virtual void DrawResultTable(IRenderingEngine iRenderer, RenderingDefinitions.PointFloat locationRD_LT)
		{
			// When the table is hidden, m_rectResult keeps its previous value.
			if (m_bShowResultTable == false)
			{
				return ;
			}
			// Node references and the measured size are refreshed before m_resultBookSizeRD is
			// read, because the rectangle is built from that size.
			m_results.ChangeParentChartNode(this);
			m_results.UpdateResultBookSize(iRenderer, this);
			SizeFloat sizeRD = m_results.m_resultBookSizeRD;
			// The table sits above the given point: its bottom edge is at locationRD_LT.Y. For
			// example, location (200,300) and size 120x60 give rect (200,240,120,60).
			m_rectResult = new RectangleRD(locationRD_LT.X, locationRD_LT.Y - sizeRD.Height, sizeRD.Width, sizeRD.Height);
		}

		/// <summary>
		/// Returns the nearest data point to given location.
		/// </summary>
		internal virtual RenderingDefinitions.PointFloat GetNearestPointRD(IRenderingEngine iRenderer, RenderingDefinitions.PointFloat locationRD_LT, bool snapToNearestDataPoint)
		{
			return default(RenderingDefinitions.PointFloat);
		}

		/// <summary>
		/// Updates whether the cursor is shown for given location.
		/// </summary>
		internal virtual void UpdateShowState(IRenderingEngine iRenderer, RenderingDefinitions.PointFloat locationRD_LT)
		{
			// Without a draw context nothing is evaluated, and m_isShowed keeps its last value.
			if (m_drawContext == null)
			{
				return;
			}
			RectangleRD booksWholeRD = new RectangleRD((float)m_drawContext.m_iWidthPixelStart,
					(float)m_drawContext.m_iHeightPixelStart, m_drawContext.Width, m_drawContext.Height);
			// Results are cleared before the containment test, so a location outside the area
			// leaves an empty table as well as a hidden cursor.
			m_results.ClearResults();
			if (!booksWholeRD.Contains(locationRD_LT))
			{
				m_isShowed = false;
				return;
			}
			RenderingDefinitions.PointFloat point = this.GetNearestPointRD(iRenderer, locationRD_LT, m_bSnapToNearestDataPoint);
			// GetNearestPointRD signals "no point" with a NaN X coordinate.
			m_isShowed = !float.IsNaN(point.X);
			// A snapped point can lie outside the area even when the mouse is inside. In that case
			// the cursor is hidden too.
			if (m_isShowed && (!booksWholeRD.Contains(point)))
			{
				m_isShowed = false;
			}
		}

		/// <summary>
		/// Finds the rotated placement of the result table that stays inside the drawing area.
		/// </summary>
		private RenderingDefinitions.PointFloat ResultRectangle_FixRotate(double angleRad, ref RectangleRD rect, out RenderingDefinitions.PointFloat originAnchor, out RenderingDefinitions.PointFloat origin)
		{
			// Width and height are counted inclusively. For example, start 0 and limit 499 give
			// 500.
			float imageWidth = m_drawContext.m_iWidthPixelLimitWithBorders - m_drawContext.m_iWidthPixelStartWithBorders + 1;
			float imageHeight = m_drawContext.m_iHeightPixelLimitWithBorders - m_drawContext.m_iHeightPixelStartWithBorders + 1;
			float cornerScaler = 4;
			// The candidate corner arrays are allocated once and overwritten on every call, so
			// this method is not reentrant.
			if (m_aRotatingCornerCandidates == null)
			{
				m_aRotatingCornerCandidates = new RenderingDefinitions.PointFloat[4][];
				m_aRotatingCornerCandidates[0] = new RenderingDefinitions.PointFloat[4];
				m_aRotatingCornerCandidates[1] = new RenderingDefinitions.PointFloat[4];
				m_aRotatingCornerCandidates[2] = new RenderingDefinitions.PointFloat[4];
				m_aRotatingCornerCandidates[3] = new RenderingDefinitions.PointFloat[4];
			}
			RenderingDefinitions.PointFloat displacementPixel;

			// Rotating at origin 0_LB
			RenderingDefinitions.PointFloat b0_LB = rect.Location + new RenderingDefinitions.PointFloat(0, rect.Height);
			m_aRotatingCornerCandidates[0][0] = AxisRoundBase.RotatePoint(b0_LB, rect.Location, angleRad);
			m_aRotatingCornerCandidates[0][1] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetSecondCorner(rect), angleRad);
			m_aRotatingCornerCandidates[0][2] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetThirdCorner(rect), angleRad);
			m_aRotatingCornerCandidates[0][3] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetFourthCorner(rect), angleRad);
			m_aRotatingCornerCandidates[1][0] = AxisRoundBase.RotatePoint(b0_LB, rect.Location + new RenderingDefinitions.PointFloat(0, rect.Height), angleRad);
			m_aRotatingCornerCandidates[1][1] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetSecondCorner(rect) + new RenderingDefinitions.PointFloat(0, rect.Height), angleRad);
			m_aRotatingCornerCandidates[1][2] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetThirdCorner(rect) + new RenderingDefinitions.PointFloat(0, rect.Height), angleRad);
			m_aRotatingCornerCandidates[1][3] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetFourthCorner(rect) + new RenderingDefinitions.PointFloat(0, rect.Height), angleRad);
			m_aRotatingCornerCandidates[2][0] = AxisRoundBase.RotatePoint(b0_LB, rect.Location + new RenderingDefinitions.PointFloat(-rect.Width, rect.Height), angleRad);
			m_aRotatingCornerCandidates[2][1] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetSecondCorner(rect) + new RenderingDefinitions.PointFloat(-rect.Width, rect.Height), angleRad);
			m_aRotatingCornerCandidates[2][2] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetThirdCorner(rect) + new RenderingDefinitions.PointFloat(-rect.Width, rect.Height), angleRad);
			m_aRotatingCornerCandidates[2][3] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetFourthCorner(rect) + new RenderingDefinitions.PointFloat(-rect.Width, rect.Height), angleRad);
			m_aRotatingCornerCandidates[3][0] = AxisRoundBase.RotatePoint(b0_LB, rect.Location + new RenderingDefinitions.PointFloat(-rect.Width, 0), angleRad);
			m_aRotatingCornerCandidates[3][1] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetSecondCorner(rect) + new RenderingDefinitions.PointFloat(-rect.Width, 0), angleRad);
			m_aRotatingCornerCandidates[3][2] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetThirdCorner(rect) + new RenderingDefinitions.PointFloat(-rect.Width, 0), angleRad);
			m_aRotatingCornerCandidates[3][3] = AxisRoundBase.RotatePoint(b0_LB, RenderingUtils.GetFourthCorner(rect) + new RenderingDefinitions.PointFloat(-rect.Width, 0), angleRad);
			// First pass: the first candidate, in index order, with all four rotated corners
			// inside the area wins outright. The inner loop stops at the first corner that falls
			// outside.
			for (int candidateIndex = 0; candidateIndex < m_aRotatingCornerCandidates.Length; candidateIndex++)
			{
				RenderingDefinitions.PointFloat[] cornerCandidates = m_aRotatingCornerCandidates[candidateIndex];
				int rotatedCandidateInside = 0;
				for (int cornerIndex = 0; cornerIndex < cornerCandidates.Length; cornerIndex++)
				{
					// This check allows one pixel before the start edge, while the grid check in
					// the second pass does not.
					if (m_drawContext.m_iWidthPixelStart - 1 <= cornerCandidates[cornerIndex].X && cornerCandidates[cornerIndex].X <= imageWidth && m_drawContext.m_iHeightPixelStart - 1 <= cornerCandidates[cornerIndex].Y && cornerCandidates[cornerIndex].Y <= imageHeight)
					{
						rotatedCandidateInside += 1;
					}
					else
					{
						break;
					}
				}
				if (rotatedCandidateInside == 4)
				{
					switch (candidateIndex)
					{
						case 0:
							originAnchor = new RenderingDefinitions.PointFloat(0, 1);
							displacementPixel = new RenderingDefinitions.PointFloat(cornerScaler, -cornerScaler);
							break;
						case 1:
							originAnchor = new RenderingDefinitions.PointFloat(0, 0);
							displacementPixel = new RenderingDefinitions.PointFloat(cornerScaler, cornerScaler);
							break;
						case 2:
							originAnchor = new RenderingDefinitions.PointFloat(1, 0);
							displacementPixel = new RenderingDefinitions.PointFloat(-cornerScaler, cornerScaler);
							break;
						case 3:
							originAnchor = new RenderingDefinitions.PointFloat(1, 1);
							displacementPixel = new RenderingDefinitions.PointFloat(-cornerScaler, -cornerScaler);
							break;
						default:
							originAnchor = new RenderingDefinitions.PointFloat(0, 1);
							displacementPixel = new RenderingDefinitions.PointFloat(cornerScaler, -cornerScaler);
							break;
					}
					origin = RenderingUtils.GetFourthCorner(rect);
					return displacementPixel;
				}
			}
			// Second pass, used only when no candidate fits completely: every integer point
			// between the un-rotated corners 0 and 2 is rotated back and counted if it lands
			// inside. The candidate with the most points inside wins, and ties keep the lower
			// index. The cost grows with the table's area in pixels.
			int bestCandidateIndex = -1;
			int bestCount = 0;
			for (int candidateIndex = 0; candidateIndex < m_aRotatingCornerCandidates.Length; candidateIndex++)
			{
				RenderingDefinitions.PointFloat[] cornerCandidates = m_aRotatingCornerCandidates[candidateIndex];
				// Rotating by -angleRad undoes the earlier rotation, which recovers the un-rotated
				// corner coordinates.
				int wBegin = (int)AxisRoundBase.RotatePoint(b0_LB, cornerCandidates[0], -angleRad).X;
				int hBegin = (int)AxisRoundBase.RotatePoint(b0_LB, cornerCandidates[0], -angleRad).Y;
				int wCount = (int)AxisRoundBase.RotatePoint(b0_LB, cornerCandidates[2], -angleRad).X;
				int hCount = (int)AxisRoundBase.RotatePoint(b0_LB, cornerCandidates[2], -angleRad).Y;
				int rotatedCandidateInside = 0;
				for (int wIndex = wBegin; wIndex <= wCount; wIndex++)
				{
					for (int hIndex = hBegin; hIndex <= hCount; hIndex++)
					{

						RenderingDefinitions.PointFloat cornerCandidate = AxisRoundBase.RotatePoint(b0_LB, new RenderingDefinitions.PointFloat(wIndex, hIndex), angleRad);
						if (!(cornerCandidate.X < m_drawContext.m_iWidthPixelStart) && !(cornerCandidate.X > imageWidth) && !(cornerCandidate.Y < m_drawContext.m_iHeightPixelStart) && !(cornerCandidate.Y > imageHeight))
						{
							rotatedCandidateInside += 1;
						}
					}
				}
				if (rotatedCandidateInside > bestCount)
				{
					bestCount = rotatedCandidateInside;
					bestCandidateIndex = candidateIndex;
				}
			}
			// No grid point was inside for any candidate, so the unshifted placement (candidate 0)
			// is used.
			if (bestCandidateIndex == -1)
			{
				originAnchor = new RenderingDefinitions.PointFloat(0, 1);
				origin = RenderingUtils.GetFourthCorner(rect);
				return new RenderingDefinitions.PointFloat(cornerScaler, -cornerScaler);
			}
			else
			{
				switch (bestCandidateIndex)
				{
					case 0:
						originAnchor = new RenderingDefinitions.PointFloat(0, 1);
						displacementPixel = new RenderingDefinitions.PointFloat(cornerScaler, -cornerScaler);
						break;
					case 1:
						originAnchor = new RenderingDefinitions.PointFloat(0, 0);
						displacementPixel = new RenderingDefinitions.PointFloat(cornerScaler, cornerScaler);
						break;
					case 2:
						originAnchor = new RenderingDefinitions.PointFloat(1, 0);
						displacementPixel = new RenderingDefinitions.PointFloat(-cornerScaler, cornerScaler);
						break;
					case 3:
						originAnchor = new RenderingDefinitions.PointFloat(1, 1);
						displacementPixel = new RenderingDefinitions.PointFloat(-cornerScaler, -cornerScaler);
						break;
					default:
						originAnchor = new RenderingDefinitions.PointFloat(0, 1);
						displacementPixel = new RenderingDefinitions.PointFloat(cornerScaler, -cornerScaler);
						break;
				}
				// Every branch reports the same origin, the fourth corner of rect. Callers rotate
				// all table content about this point.
				origin = RenderingUtils.GetFourthCorner(rect);
				return displacementPixel;
			}
		}
		#endregion DataCursorDrawing Rendering

		internal virtual void HaircrossDraw(IRenderingEngine iRenderer)
		{
			iRenderer.DrawBitmap_RD(m_trackingPointImage);
		}

		#endregion drawing

		#endregion helper methods

		#region Optimized TrackPointRendering


		/// <summary>
		/// Color of the indicator for given node.
		/// </summary>
		/// <returns>Color</returns>
		internal virtual ElvaRo.RenderingDefinitions.ColorRD IndicatorDefinition(ChartNode node)
		{
			return ElvaRo.RenderingDefinitions.ColorRD.White;
		}

		internal virtual ElvaRo.RenderingDefinitions.ColorRD ForeColorDefinition(ChartNode node)
		{
			return ElvaRo.RenderingDefinitions.ColorRD.Black;
		}


		#endregion Optimized TrackPointRendering

		#region Optimized Cursor Rendering
		/// <summary>
		/// Draw DataCursor labels.
		/// </summary>
		/// <param name="iRenderer">Drawing methods used.</param>
		internal virtual void DrawLabels(IRenderingEngine iRenderer)
		{
		}

		/// <summary>
		/// Prepares haircross and labels for given point.
		/// </summary>
		/// <param name="iRenderer">RenderingEngine to use for drawing.</param>
		/// <param name="inPointRD">Cursor location.</param>
		internal virtual void PrepareHaircrossAndLabels(IRenderingEngine iRenderer, RenderingDefinitions.PointFloat inPointRD)
		{
		}
		

		internal virtual void DrawHaircross(IRenderingEngine iRenderer)
		{
		}

		internal virtual void DrawCursor(IRenderingEngine iRenderer) {
			if (!m_isShowed) {
				return;
			}
			if (m_bShowHaircross) {
				this.DrawHaircross(iRenderer);
			}
			if (m_bShowTrackingPoint) {
				this.HaircrossDraw(iRenderer);
			}
			if (m_bShowLabels) {
				this.DrawLabels(iRenderer);
			}
			if (m_bShowResultTable) {
				// The table is drawn only when there is something to list: result groups, or a
				// non-empty set of text results.
				if (0 < this.m_results.m_resultGroups.Count || (this.m_results.m_textResults != null && 0 < this.m_results.m_textResults.Count)) {
					float borderWidth = (float)this.m_results.m_border.m_dWidth;
					RectangleRD drawRect = m_rectResult;
					BorderType borderType = this.m_results.m_border.m_style;
					switch (borderType)
					{
						// For an Outer border the content is moved inward by the border width.
						case BorderType.Outer:
							drawRect.X += borderWidth;
							drawRect.Y -= borderWidth;
							break;
						case BorderType.None:
							break;
						case BorderType.Inner:
							break;
					}
					double angle = this.m_results.m_dRotateAngle;
					double angleRad = MathRoutines.DegreesAsRadians(angle);
					RenderingDefinitions.PointFloat origin, originAnchor;
					// drawRect may be adjusted by reference. All later positions are rotated about
					// origin and then shifted by displacementPixel, so text, indicators and lines
					// move with the frame.
					RenderingDefinitions.PointFloat displacementPixel = this.ResultRectangle_FixRotate(angleRad, ref drawRect, out originAnchor, out origin);

					RectangleRD drawingRect = drawRect;
					// Moved by half its size because the rectangle is drawn relative to
					// originAnchor and rotated by angle.
					drawingRect.X -= (drawingRect.Width/2) ;
					drawingRect.Y += (drawingRect.Height/2);
					drawingRect.Location += displacementPixel;

					// The DirectX renderer takes its own border-type mapping. Every other renderer
					// uses the plain border style.
					if (iRenderer is DirectXGraphicsWrapper)
					{
						m_drawContext.DrawRectangleDirectX(drawingRect, originAnchor, this.m_results.m_backGround, false, RectangleRD.Empty, angle, RenderingUtils.ToDirectXBorderType(this.m_results.m_border.m_style), borderWidth, this.m_results.m_border.m_color1, this.m_results.m_border.m_penColor2);
					}
					else
					{
						m_drawContext.DrawRectangle(drawingRect, originAnchor, this.m_results.m_backGround, false, RectangleRD.Empty, angle, this.m_results.m_border.m_style, borderWidth, this.m_results.m_border.m_color1, this.m_results.m_border.m_penColor2, false, false);
					}

					RenderingDefinitions.PointFloat regionRasterLocation_LT = drawRect.Location;
					// Converts the anchored location back to the unrotated top-left corner, then
					// applies the padding. For anchor (1,0) on a 120x60 table the X moves left by
					// 120 and the Y is not shifted.
					regionRasterLocation_LT.X -= originAnchor.X * drawRect.Width;
					regionRasterLocation_LT.Y += (1-originAnchor.Y) * drawRect.Height;
					regionRasterLocation_LT.X += this.m_results.m_padding.Left;
					regionRasterLocation_LT.Y += this.m_results.m_padding.Top;

					RenderingDefinitions.PointFloat inner_LT = regionRasterLocation_LT;
					RenderingDefinitions.PointFloat originAnchorZero = new RenderingDefinitions.PointFloat(0.5f,0.5f);

					// One row's height is the height of an empty string in the value font.
					RectangleRD emptyRect = iRenderer.GetStringRectangle("", this.m_results.m_mappedValueFont);
					float yPixelStep = emptyRect.Height;
					// Text results take precedence: when present, they are drawn and the method
					// returns, so result groups are not drawn at all.
					if (this.m_results.m_textResults != null && 0 < this.m_results.m_textResults.Count) {
						ColorRD c = this.m_results.m_textColor;
						// Each indicator strip is a quarter of a row high. For example, a row
						// height of 16 gives a strip 4 high.
						SizeFloat sizeRD = new SizeFloat(drawRect.Width, (float)(yPixelStep/(4)));
						regionRasterLocation_LT.Y += 2;
						inner_LT.Y = regionRasterLocation_LT.Y;
						foreach (Tuple<ChartNode, string> valPair in this.m_results.m_textResults) {
							if (!string.IsNullOrEmpty(valPair.Item2)) {
								ChartNode node = valPair.Item1;
								if (this.m_bShowColorIndicator) {
									inner_LT.Y = regionRasterLocation_LT.Y;
									RenderingDefinitions.PointFloat indicatorLocationRD_LT = new RenderingDefinitions.PointFloat(regionRasterLocation_LT.X + drawRect.Width/2 - this.m_results.m_padding.Left, regionRasterLocation_LT.Y - this.m_results.m_padding.Top);
									AxisRoundBase.RotatePoint(origin, ref indicatorLocationRD_LT, angleRad);
									indicatorLocationRD_LT += displacementPixel;
									ColorRD indicatorColor = this.IndicatorDefinition(node);
									iRenderer.DrawRectangle_RD(originAnchorZero, indicatorLocationRD_LT, sizeRD, indicatorColor, indicatorColor, FillDirection.Solid, angle, SmoothingQuality.HighSpeed, 0f, indicatorColor, indicatorColor);
									regionRasterLocation_LT.Y += sizeRD.Height;
								}

								if (this.m_results.m_bUseSeriesTitleColor) {
									c = this.ForeColorDefinition(node);
								}

								// Environment.NewLine is listed first so a CRLF pair is taken as
								// one break. Empty segments draw nothing but still advance one
								// row.
								string[] lines = valPair.Item2.Split(new string[] { Environment.NewLine, "\n", "\r", "\r\n", }, StringSplitOptions.None);
								foreach (string line in lines) {
									if (!string.IsNullOrEmpty(line)) {
										RectangleRD bounds = iRenderer.GetStringRectangle(line, this.m_results.m_mappedValueFont);
										RectangleRD outRect = new RectangleRD(0f, 0f, 0f, 0f);
										inner_LT = regionRasterLocation_LT + new RenderingDefinitions.PointFloat(bounds.Width/2, yPixelStep/2) ;
										AxisRoundBase.RotatePoint(origin, ref inner_LT, angleRad);
										inner_LT += displacementPixel;

										using (DrawingParameters rd = new DrawingParameters(this,
											null, line, inner_LT, 
											this.m_results.m_mappedValueFont,
											c,
											TextOrientation.Center,
											TextOrientation.Center,
											angle,
											ref outRect,
											false))
										{
											iRenderer.DrawString(rd);
										}
									}
									regionRasterLocation_LT.Y += yPixelStep;

								}
								inner_LT.Y = regionRasterLocation_LT.Y;
							}
						}
						return;
					}
					float y0 = regionRasterLocation_LT.X;
					for (int a = 0; this.m_results.m_resultGroups.Count > a; a++) {
						ResultTable.ResultGroup group = this.m_results.m_resultGroups[a];
						RectangleRD groupRect = group.Bounds;
						groupRect.X = y0;
						groupRect.Y = regionRasterLocation_LT.Y;
						groupRect.Width = (float)(drawRect.Width - this.m_results.m_padding.Left - this.m_results.m_padding.Right);
						ColorRD column = ColorRD.Transparent;
						if (this.m_results.m_bUseSeriesTitleColor) {
							column = this.ForeColorDefinition(group.Node);
						} else {
							column = this.m_results.m_textColor;
						}
						inner_LT = groupRect.Location + new RenderingDefinitions.PointFloat(groupRect.Width/2, groupRect.Height/2) ;
						AxisRoundBase.RotatePoint(origin, ref inner_LT, angleRad);
						inner_LT += displacementPixel;
						SizeFloat sizeRD = new SizeFloat();
						if (this.m_bShowColorIndicator) {
							int lineno = 1;
							if (!string.IsNullOrEmpty(group.Title)) {
								lineno = group.Title.Split('\n').Length;
							}
							// The group indicator height is divided by the number of title lines.
							// For example, a group height of 40 with a two-line title gives 40/4/2
							// = 5.
							sizeRD = new SizeFloat(drawRect.Width, (float)(groupRect.Height/(4)/lineno));
							RenderingDefinitions.PointFloat indicatorLocationRD_LT = new RenderingDefinitions.PointFloat(regionRasterLocation_LT.X + drawRect.Width/2 - this.m_results.m_padding.Left, regionRasterLocation_LT.Y - this.m_results.m_padding.Top);
							AxisRoundBase.RotatePoint(origin, ref indicatorLocationRD_LT, angleRad);
							indicatorLocationRD_LT += displacementPixel;
							ColorRD indicatorColor = this.IndicatorDefinition(group.Node);
							iRenderer.DrawRectangle_RD(originAnchorZero, indicatorLocationRD_LT, sizeRD, indicatorColor, indicatorColor, FillDirection.Solid, angle, SmoothingQuality.HighSpeed, 0f, indicatorColor, indicatorColor);
							regionRasterLocation_LT.Y += 2;
						}
						regionRasterLocation_LT.X = y0;
						inner_LT = regionRasterLocation_LT + new RenderingDefinitions.PointFloat(groupRect.Width/2, groupRect.Height/2) ;
						AxisRoundBase.RotatePoint(origin, ref inner_LT, angleRad);
						inner_LT += displacementPixel;
						float num2 = groupRect.Height;
						DrawingParameters rd = new DrawingParameters( this, 
							null, 
							group.Title, inner_LT,
							this.m_results.m_mappedHeaderFont,
							column,
							TextOrientation.Center,
							TextOrientation.Center,
							angle, ref groupRect, false );
						// The raster rectangle is cleared after construction, so groupRect is used
						// only for layout and its Height is restored from num2.
						rd.m_rasterRectangle = RectangleRD.Empty;

						iRenderer.DrawString(rd);
						groupRect.Height = num2;
						float num3 = groupRect.Bottom;
						regionRasterLocation_LT.Y += groupRect.Height;
						if (!this.m_results.IsGroupCollapsed(a)) {
							float num4 = y0;
							float tokenWidth = group.NameColumnWidth;

							foreach (ResultTable.ResultItem items in group.Items) {
								regionRasterLocation_LT.Y += 2;
								num4 = regionRasterLocation_LT.X;
								regionRasterLocation_LT.X = num4 + 4f;

								RectangleRD ItemRect = iRenderer.GetStringRectangle(items.Name, this.m_results.m_mappedValueFont);
								inner_LT = regionRasterLocation_LT + new RenderingDefinitions.PointFloat(ItemRect.Width/2, ItemRect.Height/2) ;
								AxisRoundBase.RotatePoint(origin, ref inner_LT, angleRad);
								inner_LT += displacementPixel;

								rd = new DrawingParameters( this, null, items.Name, inner_LT, this.m_results.m_mappedValueFont, column, TextOrientation.Center, TextOrientation.Center, angle, ref ItemRect, false );
								iRenderer.DrawString(rd);
								regionRasterLocation_LT.X += tokenWidth;
								for (int b = 0; items.Values.Count > b; b++) {
									ItemRect = iRenderer.GetStringRectangle(items.Values[b], this.m_results.m_mappedValueFont);
									// Each value column starts ResultTable.ValueOffset plus 4
									// pixels past the previous position.
									regionRasterLocation_LT.X += ResultTable.ValueOffset + 4f;

									inner_LT = regionRasterLocation_LT + new RenderingDefinitions.PointFloat(ItemRect.Width/2, ItemRect.Height/2) ;
									AxisRoundBase.RotatePoint(origin, ref inner_LT, angleRad);
									inner_LT += displacementPixel;

									rd = new DrawingParameters( this, null, items.Values[b], inner_LT, this.m_results.m_mappedValueFont, column, TextOrientation.Center, TextOrientation.Center, angle, ref ItemRect, false );
									iRenderer.DrawString(rd);
								}
								regionRasterLocation_LT.Y += items.Height;
								regionRasterLocation_LT.X = num4;
							}
							// The vertical divider sits just after the name column. It runs from
							// the bottom of the group title to the last item row.
							num4 += tokenWidth + ResultTable.ValueOffset;
							RenderingDefinitions.PointFloat startPoint = new RenderingDefinitions.PointFloat ( num4, num3);
							RenderingDefinitions.PointFloat endPoint = new RenderingDefinitions.PointFloat( num4, regionRasterLocation_LT.Y);

							AxisRoundBase.RotatePoint(origin, ref startPoint, angleRad);
							AxisRoundBase.RotatePoint(origin, ref endPoint, angleRad);

							startPoint += displacementPixel;
							endPoint += displacementPixel;
							iRenderer.DrawLine_RD(new RenderingDefinitions.PointFloat[] { startPoint, endPoint }, (float)(borderWidth/2d), PointShape.Rectangle, 1, DashStyle.Solid, 
								this.m_results.m_border.m_color1.Color, DashCap.Flat);
							// Horizontal separators go only between groups, never after the last
							// one.
							if (1 < this.m_results.m_resultGroups.Count && a < this.m_results.m_resultGroups.Count - 1) {
								startPoint = new RenderingDefinitions.PointFloat ( groupRect.X, regionRasterLocation_LT.Y);
								endPoint = new RenderingDefinitions.PointFloat( groupRect.Right, regionRasterLocation_LT.Y);

								AxisRoundBase.RotatePoint(origin, ref startPoint, angleRad);
								AxisRoundBase.RotatePoint(origin, ref endPoint, angleRad);

								startPoint += displacementPixel;
								endPoint += displacementPixel;
								iRenderer.DrawLine_RD(new RenderingDefinitions.PointFloat[] { startPoint, endPoint }, (float)(borderWidth/2d), PointShape.Rectangle, 1, DashStyle.Solid, 
									this.m_results.m_border.m_color1.Color, DashCap.Flat);
							}
						} else if (this.m_bShowColorIndicator) {
							regionRasterLocation_LT.Y += sizeRD.Height;
						}
					}
				}
			}
		}

		#endregion Optimized Cursor Rendering

		#region Overrides

		/// <summary>
		/// Releases the resources held by this node.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_trackingPointStyle != null)
				{
					// The native bitmap is released through ClearBitmap before the style itself is
					// disposed.
					m_trackingPointStyle.ClearBitmap();
					m_trackingPointStyle.Dispose();
				}

				if (m_labelBorderStyle != null)
				{
					m_labelBorderStyle.Dispose();
				}
				if (m_labelFill != null)
				{
					m_labelFill.Dispose();
				}

				if (m_labelFont != null)
				{
					m_labelFont.Dispose();
				}

				if (m_results != null)
				{
					m_results.Dispose();
				}

				if (m_executeDrawingImage != null)
				{
					m_executeDrawingImage.Dispose();
				}
				if (m_trackingPointImage != null)
				{
					m_trackingPointImage.Dispose();
				}
			}

			// Fields are nulled even on the finalizer path, so later access sees null rather than
			// disposed objects.
			m_trackingPointStyle = null;
			m_labelBorderStyle = null;
			m_labelFill = null;
			m_labelFont = null;
			m_results = null;

			m_executeDrawingImage = null;
			m_trackingPointImage = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Fix mapped font when deserealizing.
		/// </summary>
		/// <param name="ctx"></param>
		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext ctx)
		{
			// The mapped font and the show state are not serialized, so they are rebuilt or reset
			// after load.
			m_nMappedLabelFont = RenderingUtils.ToRenderingFont(m_labelFont);
			m_isShowed = false;
		}
		#endregion Overrides

		#region Object Overrides

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			string text = "";
			return text;
		}
		#endregion Object Overrides

		#region Properties

		#region Basic

		/// <summary>
		/// Automatically snaps to the nearest point in any direction.
		/// </summary>
		[Description("Automatically snaps to the nearest point in any direction.")]
		public bool SnapToNearestDataPoint
		{
			get
			{
				return m_bSnapToNearestDataPoint;
			}
			set
			{
				// Unlike the display flags, this setter and RealTimeTracking raise no OnChange.
				m_bSnapToNearestDataPoint = value;
			}
		}

		/// <summary>
		/// Increases performance in real-time applications by updating the cursor less frequently.
		/// </summary>
		[Description("Increases performance in real-time applications by updating the cursor less frequently.")]
		public bool RealTimeTracking
		{
			get
			{
				return m_bRealtimeTracking;
			}
			set
			{
				m_bRealtimeTracking = value;
			}
		}

		/// <summary>
		/// Shows or hides the axis labels.
		/// </summary>
		[Description("Shows or hides the axis labels.")]
		public bool ShowLabels
		{
			get
			{
				return m_bShowLabels;
			}
			set
			{
				m_bShowLabels = value;
				ExecPropertyChanged(this, this, 0, null);
			}
		}

		/// <summary>
		/// Shows or hides the color indicator above the result table.
		/// </summary>
		[Description("Shows or hides the color indicator above the result table.")]
		public bool ShowColorIndicator
		{
			get
			{
				return m_bShowColorIndicator;
			}
			set
			{
				m_bShowColorIndicator = value;
				ExecPropertyChanged(this, this, 0, null);
			}
		}

		/// <summary>
		/// Shows or hides Tag indicator in the result table.
		/// </summary>
		[Description("Shows or hides Tag indicator in the result table.")]
		public bool ShowTag
		{
			get
			{
				return m_bShowTag;
			}
			set
			{
				m_bShowTag = value;
				ExecPropertyChanged(this, this, 0, null);
			}
		}

		/// <summary>
		/// Tag field name in the result table if ShowTag is enabled.
		/// </summary>
		[Description("Tag field name in the result table if ShowTag is enabled.")]
		public string StrTag
		{
			get
			{
				return m_strTag;
			}
			set
			{
				m_strTag = value;
				ExecPropertyChanged(this, this, 0, null);
			}
		}

		/// <summary>
		/// Shows or hides the tracking point.
		/// </summary>
		[Description("Shows or hides the tracking point.")]
		public bool ShowTrackingPoint
		{
			get
			{
				return m_bShowTrackingPoint;
			}
			set
			{
				m_bShowTrackingPoint = value;
				ExecPropertyChanged(this, this, 0, null);
			}
		}

		/// <summary>
		/// Shows or hides the haircross lines.
		/// </summary>
		[Description("Shows or hides the haircross lines.")]
		public bool ShowHaircrossLines
		{
			get
			{
				return m_bShowHaircross;
			}
			set
			{
				m_bShowHaircross = value;
				ExecPropertyChanged(this, this, 0, null);
			}
		}

		/// <summary>
		/// Shows or hides the result table.
		/// </summary>
		[Description("Shows or hides the result table.")]
		public bool ShowResultTable
		{
			get
			{
				return m_bShowResultTable;
			}
			set
			{
				m_bShowResultTable = value;
				ExecPropertyChanged(this, this, 0, null);
			}
		}
		#endregion Basic
		#region Design

		/// <summary>
		/// Label font.
		/// </summary>
		[Description("Label font.")]
		public Font LabelFont
		{
			get
			{
				return m_labelFont;
			}
			set
			{
				// Setting a different font disposes the previous one. A caller must not reuse a
				// font after replacing it.
				SetLabelFont(value);
				ExecPropertyChanged(this, this, 0, null);
			}
		}
		#endregion Design
		#region Advanced

		/// <summary>
		/// Customization options for the result table.
		/// </summary>
		[Description("Customization options for the result table.")]
		public ResultTable Results
		{
			get
			{
				return m_results;
			}
			set
			{
				// The previous ResultTable is disposed when a different instance is assigned.
				SetResults(value);
				ExecPropertyChanged(this, this, 0, null);
			}
		}

		/// <summary>
		/// DataCursor Visible state.
		/// </summary>
		[Description("DataCursor Visible state.")]
		public bool Visible
		{
			get
			{
				return m_bVisible;
			}
			set
			{
				// Goes through SetVisible so a change notification is raised only when the value
				// actually changes.
				SetVisible(value);
			}
		}
		#endregion Advanced
		#endregion Properties
	}
	#endregion DataCursor
}
