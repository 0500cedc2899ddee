/*
 * Holds the settings and run-time state of a chart data cursor, and draws its tracking point and
 * result table through an IRenderingEngine. The constructor fills in default styles, font, fill
 * and an empty ResultTable. Most property setters store a value and raise ExecPropertyChanged.
 * DrawCursor only replays state left by UpdateShowState (m_isShowed and cleared entries), the
 * located HaircrossDraw (cached tracking-point draw data) and DrawResultTable (m_rectResult), so
 * those must run first for the current mouse position. FreeDrawData and Dispose release the cached
 * draw data and the style objects this node owns.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;
using IRenderingCompatibleImage = ElvaRo.RenderingEngine.DrawData;
using IRenderingCompatibleFont = ElvaRo.RenderingDefinitions.SharedFont;
using PointColoringTarget = ElvaRo.WPF.BindableCharting.PointColoringTarget;
using ElvaRo.Common.InternalEnums;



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
		/// <summary>
		/// Five of these show flags gate a step of DrawCursor. All six feed isVisible, which needs
		/// at least one of them set together with m_bVisible.
		/// </summary>
		internal bool m_bShowLabels;
		internal bool m_bShowTrackingPoint;
		internal bool m_bShowHaircross;
		internal bool m_bShowResultTable;
		internal bool m_bShowColorIndicator;
		internal bool m_bShowTag;
		/// <summary>
		/// Defaults to "Tag" in DC_Init and is exposed unchanged through StrTag.
		/// </summary>
		internal string m_strTag;

		// Gui definition.
		internal PointShapeStyle m_trackingPointStyle;
		/// <summary>
		/// These label style objects are owned by this node: the Set* helpers dispose the old
		/// instance when it is replaced, and Dispose releases whatever is current.
		/// </summary>
		internal Border m_labelBorderStyle;
		internal Fill m_labelFill;
		internal Font m_labelFont;

		/// <summary>
		/// Written only through SetVisible, which raises a change notification only when the value
		/// really changes.
		/// </summary>
		internal bool m_bVisible;
		internal bool m_bRealtimeTracking;
		internal bool m_bTrackSeries = true;
		internal double m_dPixelToleranceForTracking = 20;

		// ResultTable
		internal ResultTable m_results;

		#endregion internal fields

		#region Run time fields.

		/// <summary>
		/// This field is not serialized, so OnDeserialized rebuilds it from m_labelFont.
		/// SetLabelFont keeps it in step whenever the font is replaced.
		/// </summary>
		[NonSerialized]
		internal IRenderingCompatibleFont m_nMappedLabelFont;

		// Temporary fields for clearing drawing data on dispose.
		[NonSerialized]
		internal IRenderingCompatibleImage m_executeDrawingImage;
		/// <summary>
		/// Built by the located HaircrossDraw overload and replayed by the one-argument overload.
		/// It is released on an EngineChanged reason, in Dispose, or when the tracking point is
		/// turned off.
		/// </summary>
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
			// Both constructors end here, so a DataCursor created without an owner gets the same
			// defaults as one created with an owner.
			DC_Init();
		}

		#endregion Constructors
		#region initialisation

		/// <summary>
		/// Initialises the object by setting default values.
		/// </summary>
		private void DC_Init()
		{
			// The tracking-point style gets this node as its owner, like the border, fill and
			// result table created below, so they can be re-parented along with it.
			m_trackingPointStyle = new PointShapeStyle(this, Shape.Rectangle, DefaultColors.DataCursorFill1, DefaultColors.DataCursorFill2, DefaultColors.DataCursorFill3, DefaultColors.DataCursorBorder, 10.0, 10.0, 1, 45.0, 1, GradientFillPoint.Solid, Direction.None, null);


			this.m_labelBorderStyle = new Border(this);
			this.m_labelBorderStyle.m_color1UI = DefaultColors.DataCursorBorder;
			// Both the UI color and its rendering copy are set here. The rendering copy is derived
			// from the UI color through ColorToRD, so the two start identical.
			this.m_labelBorderStyle.m_color1 = ChartExtensions.ColorToRD(this.m_labelBorderStyle.m_color1UI);
			this.m_labelBorderStyle.m_dWidth = 2.0;
	
			// The mapped font is created first and the Font is derived from it. SetLabelFont and
			// OnDeserialized go the opposite way, from Font to mapped font.
			m_nMappedLabelFont = DefaultFonts.Create(FontUsage.DataCursorLabel);
			m_labelFont = ChartExtensions.ToFont(m_nMappedLabelFont, this);

			m_labelFill = new Fill(this);
			m_labelFill.m_colorUI = DefaultColors.DataCursorLabelFill1;
			// As with the border, the fill's rendering color is converted from its UI color rather
			// than set on its own.
			this.m_labelFill.m_color = ChartExtensions.ColorToRD(this.m_labelFill.m_colorUI);

			// Every display part starts enabled except the tag, so isVisible is true once Visible
			// is set.
			m_bShowHaircross = true;
			m_bShowLabels = true;
			m_bShowResultTable = true;
			m_bShowTrackingPoint = true;
			m_bShowColorIndicator = true;
			m_bShowTag = false;
			m_strTag = "Tag";

			// The result table is owned here; SetResults and Dispose are the only places that
			// dispose it.
			m_results = new ResultTable(this);

			DC_InitEvents();
	
		}

		#region internal initialisation
		internal override bool ChangeParentChartNode(IChartNodeInt owner)
		{
			// The base node is re-parented first, then the result table is reattached to this
			// node. The two results are OR-ed, so the method returns true if either call reports
			// true.
			bool ready = base.ChangeParentChartNode(owner);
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
			// The old value is kept so the notification fires only on a real change. Setting true
			// twice raises it once.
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
		internal virtual void FreeDrawData(FreeDrawDataReason aType)
		{
			// Only an EngineChanged reason drops the cached draw data. Any other reason leaves it
			// in place.
			if (aType == FreeDrawDataReason.EngineChanged)
			{
				ChartExtensions.SafeDispose(m_executeDrawingImage);
				ChartExtensions.SafeDispose(m_trackingPointImage);
				m_executeDrawingImage = null;
				m_trackingPointImage = null;
			}

			// Every reason, EngineChanged included, is still forwarded to the result table so it
			// can handle its own resources.
			if (m_results != null)
			{
				m_results.HandleRenderingEvent(aType);
			}
		}
		#endregion DataCursorDrawing Resource Disposing


		#endregion

		#region helper methods

		#region property set methods

		/// <summary>
		/// The previous style is disposed only when a different instance is assigned, so assigning
		/// the current instance again keeps it alive. Assigning null disposes the old style and
		/// stores null. The new value becomes owned by this node.
		/// </summary>
		internal void SetTrackingPointStyle(PointShapeStyle value)
		{
			if (m_trackingPointStyle != null && m_trackingPointStyle != value)
			{
				m_trackingPointStyle.Dispose();
			}
			m_trackingPointStyle = value;
		}

		/// <summary>
		/// Same ownership rule as SetTrackingPointStyle: a different or null value disposes the old
		/// border.
		/// </summary>
		private void SetLabelBorder(Border value)
		{
			if (m_labelBorderStyle != null && m_labelBorderStyle != value)
			{
				m_labelBorderStyle.Dispose();
			}
			m_labelBorderStyle = value;
		}

		/// <summary>
		/// Same ownership rule: the old fill is disposed only when it is replaced by a different
		/// object or by null.
		/// </summary>
		private void SetLabelFill(Fill value)
		{
			if (m_labelFill != null && m_labelFill != value)
			{
				m_labelFill.Dispose();
			}
			m_labelFill = value;
		}

		/// <summary>
		/// The old Font is disposed when replaced, so a Font assigned earlier must not be used by
		/// the caller after another one is set.
		/// </summary>
		private void SetLabelFont(Font value)
		{
			if (m_labelFont != null && m_labelFont != value)
			{
				m_labelFont.Dispose();
			}
			m_labelFont = value;
			if (m_labelFont != null)
			{
				// The mapped font is rebuilt from the new Font. A null font clears it, so label
				// drawing has no mapped font until a font is set again.
				m_nMappedLabelFont = ChartExtensions.ToFontInfo(m_labelFont);
			}
			else
			{
				m_nMappedLabelFont = null;
			}
		}

		private void SetResults(ResultTable value)
		{
			// The new table is not re-parented here. ChangeParentChartNode or the next
			// DrawResultTable attaches it to this node.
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
			// Forwards directly to the table, so m_results must be non-null. After Dispose it is
			// null and this call throws.
			m_results.SetSeriesValues( node, x, y, tags);
		}
		#endregion property set methods


		internal bool isVisible()
		{
			// Example: m_bVisible true with all six show flags false gives false. Any single flag
			// set with m_bVisible true gives true.
			return ((m_bShowLabels || m_bShowHaircross || m_bShowResultTable || m_bShowTrackingPoint || m_bShowColorIndicator || m_bShowTag) && m_bVisible);
		}

		#region drawing

		#region DataCursorDrawing Rendering

		internal virtual void HaircrossDraw(IRenderingEngine iRenderer, RenderingDefinitions.PointFloat locationRD_LT)
		{
			// With the tracking point hidden, or a bitmap shape that has no bitmap, the cached
			// draw data is dropped so the one-argument overload has nothing to draw.
			if (!this.m_bShowTrackingPoint || ((this.m_trackingPointStyle.BitmapImage == null) && (this.m_trackingPointStyle.m_enumShape == Shape.Bitmap)))
			{
				ChartExtensions.SafeDispose(this.m_trackingPointImage);
				this.m_trackingPointImage = null;
			}
			else
			{
				if (m_trackingPointStyle.m_enumShape == Shape.Bitmap)
				{
					// A negative texture index means no texture exists yet. A texture the engine
					// reports as disposed is also recreated, and the stale draw data is thrown
					// away first.
					if (m_trackingPointStyle.m_iTextureResourceImage < 0 || iRenderer.IsTextureDisposed(m_trackingPointStyle.m_iTextureResourceImage))
					{
						ChartExtensions.SafeDispose(this.m_trackingPointImage);
						m_trackingPointImage = null;
						m_trackingPointStyle.m_iTextureResourceImage = iRenderer.CreateTexture(m_trackingPointStyle.m_bitmapImageRd, m_trackingPointStyle.m_iBitmapAlphaLevel);
					}
				}
				else
				{
					// For a non-bitmap shape, a texture left over from an earlier bitmap style is
					// released together with its draw data.
					if (m_trackingPointStyle.m_iTextureResourceImage >= 0)
					{
						m_trackingPointStyle.ReleaseGraphicsResources();
						ChartExtensions.SafeDispose(m_trackingPointImage);
						m_trackingPointImage = null;
					}
				}
				PointShapeData pointBrushStyle = m_trackingPointStyle.ToShapeSettings();
				// The draw data is built for a single point at the given location. It is passed by
				// ref, so the engine fills or replaces the cached m_trackingPointImage.
				iRenderer.MakeShapeListDrawData(ref m_trackingPointImage, new RenderingDefinitions.PointFloat[] { locationRD_LT }, pointBrushStyle, false, false, null, PointColoringTarget.Off);
			}
		}


		/// <summary>
		/// Measures the result table and sets its rectangle.
		/// </summary>
		/// <param name="iRenderer">RenderingEngine interface.</param>
		/// <param name="locationRD_LT">Location of the result table.</param>
		internal virtual void DrawResultTable(IRenderingEngine iRenderer, RenderingDefinitions.PointFloat locationRD_LT)
		{
			// When the table is hidden, m_rectResult keeps its previous value. DrawCursor checks
			// the same flag before using it.
			if (m_bShowResultTable == false)
			{
				return ;
			}
			// The table is re-parented before measuring, which also attaches a table assigned
			// through Results since the last call.
			m_results.ChangeParentChartNode(this);
			m_results.MeasureSize(iRenderer);
			RenderingDefinitions.SizeFloat sizeRD = m_results.m_size;
			// The rectangle's Y is the location's Y minus the measured height. Example: location
			// (100,200) and size 80×40 give (100,160,80,40).
			m_rectResult = new RectangleRD(locationRD_LT.X, locationRD_LT.Y - sizeRD.Height, sizeRD.Width, sizeRD.Height);
		}

		/// <summary>
		/// Returns the nearest data point to given location.
		/// </summary>
		internal virtual RenderingDefinitions.PointFloat GetNearestPointRD(IRenderingEngine iRenderer, RenderingDefinitions.PointFloat locationRD_LT, bool snapToNearestDataPoint)
		{
			// The base returns (0,0), whose X is not NaN. UpdateShowState treats a NaN X as "no
			// point found", so subclasses report a miss that way.
			return default(RenderingDefinitions.PointFloat);
		}

		/// <summary>
		/// Updates whether the cursor is shown for given location.
		/// </summary>
		internal virtual void UpdateShowState(IRenderingEngine iRenderer, RenderingDefinitions.PointFloat locationRD_LT)
		{
			Views.View2D view = m_Parent as Views.View2D;
			// Without a View2D parent the method returns before clearing entries, and m_isShowed
			// keeps its previous value.
			if (view == null)
			{
				return;
			}
			RectangleRD booksWholeRD = view.anabg();
			// Entries are cleared before any test, so a mouse position outside the area leaves an
			// empty table behind.
			m_results.ClearEntries();
			if (!booksWholeRD.Contains(locationRD_LT))
			{
				m_isShowed = false;
				return;
			}
			RenderingDefinitions.PointFloat point = this.GetNearestPointRD(iRenderer, locationRD_LT, m_bSnapToNearestDataPoint);
			// The cursor shows only when a point was found and that point itself lies inside the
			// same area the mouse was tested against.
			m_isShowed = !float.IsNaN(point.X);
			if (m_isShowed && (!booksWholeRD.Contains(point)))
			{
				m_isShowed = false;
			}
		}

		/// <summary>
		/// Finds the rotated placement of the result table that stays inside the drawing area.
		/// </summary>
		// The first of four placements whose rotated corners all lie inside the owner view's graph area wins.
		private RenderingDefinitions.PointFloat ResultRectangle_FixRotate(double angleRad, ref RectangleRD rect, out RenderingDefinitions.PointFloat originAnchor, out RenderingDefinitions.PointFloat origin)
		{
			// A parent that is not a View2D gives an empty area. Then xmax is -2, so no corner can
			// satisfy 1 < X < -2, and the fallback at the end is used.
			RectangleRD area = (m_Parent is Views.View2D) ? ((Views.View2D)m_Parent).anabg() : RectangleRD.Empty;
			// Corners must lie strictly more than 1 unit inside the left and top edges and more
			// than 2 units inside the right and bottom edges.
			float xmax = area.Right - 2.0F;
			float ymax = area.Bottom - 2.0F;
			// The four 4-point candidate arrays are allocated once and overwritten on every call,
			// so repeated draws allocate nothing new.
			if (m_aRotatingCornerCandidates == null)
			{
				m_aRotatingCornerCandidates = new[]
				{
					new RenderingDefinitions.PointFloat[4], new RenderingDefinitions.PointFloat[4],
					new RenderingDefinitions.PointFloat[4], new RenderingDefinitions.PointFloat[4],
				};
			}
			// Candidate 0 rotates the rectangle's own four corners about rect.LBC(). The fourth
			// corner is the pivot itself, so it never moves.
			m_aRotatingCornerCandidates[0][0] = AxisRoundBase.GetRotatedPoint(rect.LBC(), rect.Location, angleRad);
			m_aRotatingCornerCandidates[0][1] = AxisRoundBase.GetRotatedPoint(rect.LBC(), rect.RTC(), angleRad);
			m_aRotatingCornerCandidates[0][2] = AxisRoundBase.GetRotatedPoint(rect.LBC(), rect.RBC(), angleRad);
			m_aRotatingCornerCandidates[0][3] = AxisRoundBase.GetRotatedPoint(rect.LBC(), rect.LBC(), angleRad);

			// Candidate 1 offsets the corners by (+Width,+Height) and pivots on rect.Location.
			m_aRotatingCornerCandidates[1][0] = AxisRoundBase.GetRotatedPoint(rect.Location, rect.Location + new RenderingDefinitions.PointFloat(rect.Width, rect.Height), angleRad);
			m_aRotatingCornerCandidates[1][1] = AxisRoundBase.GetRotatedPoint(rect.Location, rect.RTC() + new RenderingDefinitions.PointFloat(rect.Width, rect.Height), angleRad);
			m_aRotatingCornerCandidates[1][2] = AxisRoundBase.GetRotatedPoint(rect.Location, rect.RBC() + new RenderingDefinitions.PointFloat(rect.Width, rect.Height), angleRad);
			m_aRotatingCornerCandidates[1][3] = AxisRoundBase.GetRotatedPoint(rect.Location, rect.LBC() + new RenderingDefinitions.PointFloat(rect.Width, rect.Height), angleRad);

			// Candidate 2 offsets by (-Width,+Height) and pivots on rect.RTC(). Candidate 3 below
			// offsets by (-Width,0) and pivots on rect.RBC().
			m_aRotatingCornerCandidates[2][0] = AxisRoundBase.GetRotatedPoint(rect.RTC(), rect.Location + new RenderingDefinitions.PointFloat(-rect.Width, rect.Height), angleRad);
			m_aRotatingCornerCandidates[2][1] = AxisRoundBase.GetRotatedPoint(rect.RTC(), rect.RTC() + new RenderingDefinitions.PointFloat(-rect.Width, rect.Height), angleRad);
			m_aRotatingCornerCandidates[2][2] = AxisRoundBase.GetRotatedPoint(rect.RTC(), rect.RBC() + new RenderingDefinitions.PointFloat(-rect.Width, rect.Height), angleRad);
			m_aRotatingCornerCandidates[2][3] = AxisRoundBase.GetRotatedPoint(rect.RTC(), rect.LBC() + new RenderingDefinitions.PointFloat(-rect.Width, rect.Height), angleRad);

			m_aRotatingCornerCandidates[3][0] = AxisRoundBase.GetRotatedPoint(rect.RBC(), rect.Location + new RenderingDefinitions.PointFloat(-rect.Width, 0f), angleRad);
			m_aRotatingCornerCandidates[3][1] = AxisRoundBase.GetRotatedPoint(rect.RBC(), rect.RTC() + new RenderingDefinitions.PointFloat(-rect.Width, 0f), angleRad);
			m_aRotatingCornerCandidates[3][2] = AxisRoundBase.GetRotatedPoint(rect.RBC(), rect.RBC() + new RenderingDefinitions.PointFloat(-rect.Width, 0f), angleRad);
			m_aRotatingCornerCandidates[3][3] = AxisRoundBase.GetRotatedPoint(rect.RBC(), rect.LBC() + new RenderingDefinitions.PointFloat(-rect.Width, 0f), angleRad);
			// Each accepted placement is nudged 4 units away from its pivot corner. The sign of
			// each component depends on which candidate won.
			float shiftDistance = 4f;
			// Candidates are tried in index order, so an earlier placement that fits always wins
			// over a later one.
			for (int nCornerIndex = 0; nCornerIndex < m_aRotatingCornerCandidates.Length; nCornerIndex++)
			{
				RenderingDefinitions.PointFloat[] aSingleCorner = m_aRotatingCornerCandidates[nCornerIndex];
				int nClock = 0;
				// nClock counts consecutive corners inside the area and stops at the first one
				// outside. It reaches 4 only when every corner fits. Example: with area
				// (0,0,100,100), a corner at X=99 fails because xmax is 98.
				for (int nPoint = 0; nPoint < aSingleCorner.Length; nPoint++)
				{
					if (((area.X + 1f) < aSingleCorner[nPoint].X) && (aSingleCorner[nPoint].X < xmax) &&
						((area.Y + 1f) < aSingleCorner[nPoint].Y) && (aSingleCorner[nPoint].Y < ymax))
					{
					}
					else
					{
						break;
					}
					nClock++;
				}
				if (nClock == aSingleCorner.Length)
				{
					// Each case pairs a fractional anchor with a shift direction. The rotation
					// origin handed back is always rect.LBC(), whichever candidate wins.
					switch (nCornerIndex)
					{
						case 0:
							originAnchor = new RenderingDefinitions.PointFloat(0f, 1f);
							origin = rect.LBC();
							return new RenderingDefinitions.PointFloat(shiftDistance, -shiftDistance);
						case 1:
							originAnchor = new RenderingDefinitions.PointFloat(0f, 0f);
							origin = rect.LBC();
							return new RenderingDefinitions.PointFloat(shiftDistance, shiftDistance);
						case 2:
							originAnchor = new RenderingDefinitions.PointFloat(1f, 0f);
							origin = rect.LBC();
							return new RenderingDefinitions.PointFloat(-shiftDistance, shiftDistance);
						case 3:
							originAnchor = new RenderingDefinitions.PointFloat(1f, 1f);
							origin = rect.LBC();
							return new RenderingDefinitions.PointFloat(-shiftDistance, -shiftDistance);
					}
				}
			}
			// When no candidate fits, anchor (1,1) is returned with shift (+4,-4).
			originAnchor = new RenderingDefinitions.PointFloat(1f, 1f);
			origin = rect.LBC();
			return new RenderingDefinitions.PointFloat(shiftDistance, -shiftDistance);
		}
		#endregion DataCursorDrawing Rendering

		internal virtual void HaircrossDraw(IRenderingEngine iRenderer)
		{
			// This replays whatever the located overload cached. After it cleared the cache, the
			// engine is handed null.
			iRenderer.DrawWithDrawData(m_trackingPointImage);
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
			// The base color is white; subclasses can supply a per-series indicator color.
			return ElvaRo.RenderingDefinitions.ColorRD.White;
		}

		internal virtual ElvaRo.RenderingDefinitions.ColorRD ForeColorDefinition(ChartNode node)
		{
			// The base returns black; this color is used for titles and rows when the table is set
			// to use series title colors.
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

		// Haircross, tracking point, labels, then the result table.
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
				// An empty table draws nothing at all, not even its background or border.
				if (0 < m_results.m_entries.Count) {
					float fBorderWidth = (float)m_results.m_border.m_dWidth;
					RectangleRD rect = m_rectResult;
					// An Outer border moves the rectangle by the border width. Example: width 2
					// turns location (100,160) into (102,158).
					switch (m_results.m_border.m_style) {
						case BorderType.Outer:
							rect.X += fBorderWidth;
							rect.Y -= fBorderWidth;
							break;
						default:
							break;
					}
					double rotateAngle = m_results.m_dRotateAngle;
					// Geometry uses the angle in radians. The engine draw calls below receive
					// rotateAngle in degrees.
					double rotateAngleAsRads = MathRoutines.DegreesAsRadians(rotateAngle);
					RenderingDefinitions.PointFloat pfAnchor;
					RenderingDefinitions.PointFloat pfRotationOrigin;
					RenderingDefinitions.PointFloat shift = ResultRectangle_FixRotate(rotateAngleAsRads, ref rect, out pfAnchor, out pfRotationOrigin);

					RectangleRD rectResult = rect;
					// The background is moved left by half its width and by half its height in +Y,
					// then shifted. Example: (102,158,80,40) with shift (4,-4) becomes location
					// (66,174).
					rectResult.X -= rectResult.Width / 2.0f;
					rectResult.Y += rectResult.Height / 2.0f;
					rectResult.Location += shift;

					// This build's engine is always the core's; there is no separate GDI engine branch.
					m_Chart.DrawRectFillRotatedBordered(rectResult, pfAnchor
						, m_results.m_backGround, false, RectangleRD.Empty
						, rotateAngle, m_results.m_border.m_style, fBorderWidth, m_results.m_border.m_color1, m_results.m_border.m_color2, false);
					// Content starts at the rectangle location, corrected by the anchor fractions
					// and then moved in by the left and top padding. Anchor (0,1) leaves the
					// location as it is; anchor (1,0) moves it by -Width in X and +Height in Y.
					RenderingDefinitions.PointFloat startLocation = rect.Location;
					startLocation.X -= pfAnchor.X * rect.Width;
					startLocation.Y += (1f - pfAnchor.Y) * rect.Height;
					startLocation.X += m_results.m_padding.Left;
					startLocation.Y += m_results.m_padding.Top;
					RenderingDefinitions.PointFloat temLoc = startLocation;
					AxisRoundBase.RotatePoint(pfRotationOrigin, ref temLoc, rotateAngleAsRads);

					RenderingDefinitions.PointFloat labelAnchor = new RenderingDefinitions.PointFloat(0.5f, 0.5f);

					// Each title and each row starts again from this X, so horizontal advances
					// never carry over between lines.
					float baseX = startLocation.X;
					for (int i = 0; i < m_results.m_entries.Count; i++) {
						ResultTable.SeriesEntry seriesData = m_results.m_entries[i];
						// The measured title bounds are moved to the current start. Their width
						// becomes the table width minus horizontal padding, and their height grows
						// by 4 units above and below.
						RectangleRD rectTitle = seriesData.TitleBounds;
						rectTitle.X = baseX;
						rectTitle.Y = startLocation.Y;
						rectTitle.Width = (float)(rect.Width - m_results.m_padding.Left - m_results.m_padding.Right);
						rectTitle.Height += 2.0f * 4.0f;

						// The color bar spans the full table width and is a quarter of the padded
						// title height. Example: a 12-unit title becomes 20, so the bar is 5 high.
						RenderingDefinitions.SizeFloat colorRectSize = new RenderingDefinitions.SizeFloat(rect.Width, rectTitle.Height / 4);
						ColorRD labelColor = ColorRD.Transparent;
						if (m_results.m_bUseSeriesTitleColor) {
							labelColor = ForeColorDefinition(seriesData.Series);
						} else {
							labelColor = m_results.m_textColor;
						}
						// Every item follows the same pattern: its centre is computed unrotated,
						// rotated about pfRotationOrigin in radians, and then moved by the
						// placement shift.
						temLoc = rectTitle.Location + new RenderingDefinitions.PointFloat(rectTitle.Size.Width / 2, rectTitle.Size.Height / 2);
						// The bar anchor sits above the title centre by half the title height plus
						// the top padding.
						RenderingDefinitions.PointFloat pfRectAnchor = new RenderingDefinitions.PointFloat(temLoc.X, temLoc.Y - m_results.m_padding.Top - rectTitle.Size.Height / 2f);
						AxisRoundBase.RotatePoint(pfRotationOrigin, ref temLoc, rotateAngleAsRads);
						temLoc += shift;
						if (m_bShowColorIndicator) {
							ColorRD fillColor = IndicatorDefinition(seriesData.Series);
							AxisRoundBase.RotatePoint(pfRotationOrigin, ref pfRectAnchor, rotateAngleAsRads);
							pfRectAnchor += shift;
							iRenderer.DrawRotatedRectBordered(labelAnchor, pfRectAnchor, colorRectSize, fillColor, fillColor, RenderingDefinitions.Direction.None, rotateAngle, RenderingDefinitions.BorderType.None, 0f, fillColor, fillColor);
						}
						startLocation.X = baseX;
						// The title text is drawn 2 units below the title rectangle's top, centred
						// on that point.
						startLocation.Y += 2;
						temLoc = startLocation + new RenderingDefinitions.PointFloat(rectTitle.Size.Width / 2, rectTitle.Size.Height / 2);
						AxisRoundBase.RotatePoint(pfRotationOrigin, ref temLoc, rotateAngleAsRads);
						temLoc += shift;
						BatchTextDrawItem textDrawItem = new BatchTextDrawItem(this,
							null, seriesData.Title, temLoc, m_results.m_titleFontRD, labelColor,
							RenderingDefinitions.Alignment.Center, RenderingDefinitions.Alignment.Center, rotateAngle, ref rectTitle);
						textDrawItem.m_rectFTextMeasured = RectangleRD.Empty;
						iRenderer.DrawRotatedString(textDrawItem);

						// The title's bottom edge is kept as the upper end of the vertical
						// separator line.
						float lineY = rectTitle.Bottom;
						// Together with the 2 added before drawing, this advances Y by exactly the
						// padded title height.
						startLocation.Y += rectTitle.Height - 2;

						// When EqualsNext(i) reports true, this entry draws only its title. Its
						// rows and separators are skipped and the next title follows directly.
						if (!m_results.EqualsNext(i)) {
							startLocation.Y += 2;
							{
								float valuesX = baseX;
								float labelWidth = seriesData.RowTitleWidth;
								// Example row with baseX 110 and labelWidth 30: the title is drawn
								// at X 114, X then moves to 144, and each value moves it on by
								// ValueOffset+4 before drawing. X returns to 110 for the next row.
								foreach (ResultTable.DataRow rowData in seriesData.Rows) {
									valuesX = startLocation.X;
									startLocation.X = valuesX + 4;
									RectangleRD textMeasured = iRenderer.MeasureString(rowData.Title, m_results.m_dataRowFontRD);
									temLoc = startLocation + new RenderingDefinitions.PointFloat(textMeasured.Width / 2, textMeasured.Height / 2);
									AxisRoundBase.RotatePoint(pfRotationOrigin, ref temLoc, rotateAngleAsRads);
									temLoc += shift;
									textDrawItem = new BatchTextDrawItem(this,
										null, rowData.Title, temLoc, m_results.m_dataRowFontRD,
										labelColor, RenderingDefinitions.Alignment.Center, RenderingDefinitions.Alignment.Center, rotateAngle, ref textMeasured);
									iRenderer.DrawRotatedString(textDrawItem);
									startLocation.X += labelWidth;
									for (int j = 0; j < rowData.Values.Count; j++) {
										textMeasured = iRenderer.MeasureString(rowData.Values[j], m_results.m_dataRowFontRD);
										startLocation.X += ResultTable.ValueOffset + 4;
										temLoc = startLocation + new RenderingDefinitions.PointFloat(textMeasured.Width / 2, textMeasured.Height / 2);
										AxisRoundBase.RotatePoint(pfRotationOrigin, ref temLoc, rotateAngleAsRads);
										temLoc += shift;
										textDrawItem = new BatchTextDrawItem(this, null, rowData.Values[j],
											temLoc, m_results.m_dataRowFontRD,
											labelColor, RenderingDefinitions.Alignment.Center, RenderingDefinitions.Alignment.Center, rotateAngle, ref textMeasured);
										iRenderer.DrawRotatedString(textDrawItem);
									}
									startLocation.Y += rowData.Height;
									startLocation.X = valuesX;
								}
								// The vertical separator sits labelWidth plus ValueOffset to the
								// right of the rows' start X (baseX when there are no rows). It
								// runs from the title bottom down to the last row.
								valuesX += labelWidth + ResultTable.ValueOffset;
								RenderingDefinitions.PointFloat valuesLineStart = new RenderingDefinitions.PointFloat(valuesX, lineY);
								RenderingDefinitions.PointFloat valuesLineEnd = new RenderingDefinitions.PointFloat(valuesX, startLocation.Y);
								AxisRoundBase.RotatePoint(pfRotationOrigin, ref valuesLineStart, rotateAngleAsRads);
								AxisRoundBase.RotatePoint(pfRotationOrigin, ref valuesLineEnd, rotateAngleAsRads);
								valuesLineStart += shift;
								valuesLineEnd += shift;
								// Separator lines are drawn at half the table border width, in the
								// border's first color.
								iRenderer.DrawPolyLine(new[] { valuesLineStart, valuesLineEnd }, (float)(fBorderWidth / 2), RenderingDefinitions.LinePattern.Solid, 1, RenderingDefinitions.LineAntialias.None, m_results.m_border.m_color1.Color, RenderingDefinitions.LineJointMitering.Mitered);
								startLocation.Y += 2;
								// The horizontal separator goes below every entry except the last
								// one.
								if (1 < m_results.m_entries.Count && i < m_results.m_entries.Count - 1) {
									valuesLineStart = new RenderingDefinitions.PointFloat(rectTitle.X, startLocation.Y);
									valuesLineEnd = new RenderingDefinitions.PointFloat(rectTitle.Right, startLocation.Y);
									AxisRoundBase.RotatePoint(pfRotationOrigin, ref valuesLineStart, rotateAngleAsRads);
									AxisRoundBase.RotatePoint(pfRotationOrigin, ref valuesLineEnd, rotateAngleAsRads);
									valuesLineStart += shift;
									valuesLineEnd += shift;
									iRenderer.DrawPolyLine(new[] { valuesLineStart, valuesLineEnd }, (float)(fBorderWidth / 2), RenderingDefinitions.LinePattern.Solid, 1, RenderingDefinitions.LineAntialias.None, m_results.m_border.m_color1.Color, RenderingDefinitions.LineJointMitering.Mitered);
								}
							}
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
			// Owned objects and cached draw data are disposed only on the managed path.
			if (disposing)
			{
				if (m_trackingPointStyle != null)
				{
					// The native bitmap is released through ReleaseGraphicsResources before the style itself is
					// disposed.
					m_trackingPointStyle.ReleaseGraphicsResources();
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

			// These fields are cleared even when disposing is false. A second Dispose therefore
			// finds nulls and skips the releases, but UpdateResultTable and DrawCursor's table
			// code then hit a null table.
			m_trackingPointStyle = null;
			m_labelBorderStyle = null;
			m_labelFill = null;
			m_labelFont = null;
			m_results = null;

			m_executeDrawingImage = null;
			m_trackingPointImage = null;

			// The base runs last, after this node has let go of everything it owns.
			base.Dispose(disposing);
		}

		/// <summary>
		/// Fix mapped font when deserealizing.
		/// </summary>
		/// <param name="ctx"></param>
		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext ctx)
		{
			// The mapped font is not serialized, so it is rebuilt from the restored Font.
			// m_isShowed is reset so a restored cursor stays hidden until UpdateShowState runs.
			m_nMappedLabelFont = ChartExtensions.ToFontInfo(m_labelFont);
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
			// Always returns an empty string.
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
				// No change notification is raised. The value is read on the next UpdateShowState,
				// which passes it to GetNearestPointRD.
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
				// Like SnapToNearestDataPoint, this setter stores the flag without raising a
				// change notification.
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
				// This notifies on every set, even when the value is unchanged, unlike Visible.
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
				// The text is stored as given; null is accepted.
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
				// The old Font is disposed by SetLabelFont before listeners are notified.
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
				// The replaced table is disposed first. The new one is attached to this node only
				// by ChangeParentChartNode or the next DrawResultTable.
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
				// Goes through the virtual SetVisible, so subclasses can react to the change, and
				// notification happens only when the value differs.
				SetVisible(value);
			}
		}
		#endregion Advanced
		#endregion Properties
	}
	#endregion DataCursor
}
