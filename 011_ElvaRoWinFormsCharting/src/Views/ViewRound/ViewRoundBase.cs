using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.SeriesRound;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.TypeConverters;
using PointFloatRD = ElvaRo.RenderingDefinitions.PointFloat;

namespace ElvaRo.WinForms.Charting.Views.ViewRound
{

	/// <summary>
	/// Base class for Smith -and Polar views.
	/// </summary>
	[TypeConverter (typeof (GeneralTypeConverter))]
	[Serializable]
	[Description ("Base class for Smith -and Polar views.")]
	public abstract class ViewRoundBase : 
		View2D
	{
		#region class fields

		/// <summary>
		/// The current UC value of the center for zooming
		/// </summary>
		protected PointUnitCircle m_pucZoomCenter;


		/// <summary>
		///  The Zoom scale, 1.0, if not zoomed.
		/// </summary>
		internal double m_dZoomScale = 1.0;


		[NonSerialized]
		internal double m_dPixelDiameter;

		/// <summary>
		///  Fixed diameter for a 1.0 zoom scale, in device independent pixels.
		/// </summary>
		[NonSerialized]
		protected float m_fDiameterNaturalPx = float.NaN;

		/// <summary>
		/// Actual outer radius of the graph content area.
		/// </summary>
		[NonSerialized]
		protected double m_dOuterRadSq;

		[NonSerialized]
		internal double m_dContentDiameterPx;


		[NonSerialized]
		internal float m_fPixelsPerUnit;

		[NonSerialized]
		private PointFloatRD m_mfCurrCenter = new PointFloatRD (float.NaN, float.NaN);
		[NonSerialized]
		internal PointFloatRD m_panStartPoint;

		[NonSerialized]
		internal PointFloatRD m_panStartCenter;

		[NonSerialized]
		private Stack<ZoomState> m_stackZoomStates = new Stack<ZoomState> (10);

		[NonSerialized]
		internal List<Path> m_pathMouseOverCache = new List<Path> ();

		[NonSerialized]
		private bool m_bIsCenterMovement;

		[NonSerialized]
		private PointInt m_miStart, m_miStop;



		private bool m_bConstructed = false;


		/// <summary>
		///  Serves for tracking series list changes.
		/// </summary>
		[NonSerialized]
		private int m_nNumSeries;

		[NonSerialized]
		private bool m_bAxesStateDirty = true;

		[NonSerialized]
		protected bool m_bViewDirty = true;

		internal bool m_bZoomScaleDirty = true;

		/// <summary>
		/// Dirty flag for recalculating if Axes colliding with content area.
		/// </summary>
		[NonSerialized]
		protected bool m_bContentMaskDirty = true;

		private bool m_bSizingDirty = false;

		internal LegendBoxRound m_legendBox;


		[NonSerialized]
		internal List<CircleF> m_viewSetCache;

		[NonSerialized]
		internal List<CircleF> m_viewCache;

		[NonSerialized]
		private Path m_contentMask;


		internal SeriesBaseRound seriesFound;
		#endregion

		static ViewRoundBase ()
		{
		}

		#region Constructor
		internal ViewRoundBase ()
				: base ()
		{
			Construct ();
		}

		internal ViewRoundBase (LanneRen owner)
			: base (owner)
		{
			Construct ();
		}

		/// <summary>
		/// Called by default constructor
		/// </summary>
		protected virtual void Construct ()
		{
			// Construct sets up subscriptions and default state, and a second run would duplicate
			// them, so it is allowed only once.
			if (m_bConstructed)
			{
				throw new Exception ("The default constructor can only be called once!");
			}

			if (m_owner is not null)
			{
				m_owner.RenderingEngineChanged += new LanneRen.RenderingEngineChangedHandler (m_owner_RenderingEngineChanged);
			}

			m_pucZoomCenter = new PointUnitCircle (0, 0, this);

			// Set default margins.
			this.Margins = new Padding (10, 30, 10, 10);

			SetGraphBackgroundColorToDefault ();

			CreateLegendBox ();
			CreateZoomPanOptions ();

			// Without an owner, a 100x100 area keeps the diameter and center finite until
			// AddReference supplies the real size.
			if (m_owner is not null)
			{
				CalcContentArea (m_owner.ChartWidth, m_owner.ChartHeight);
			}
			else
			{
				CalcContentArea (100, 100);
			}

			// The natural diameter must come after CalcContentArea, because it reads the painting
			// bounds that this call sets.
			m_fDiameterNaturalPx = CalculateDiameterNaturalPx ();

			CenterAndZoomToDefault (true);

			m_viewSetCache = new List<CircleF> (10);
			m_viewCache = new List<CircleF> (10);

			m_bConstructed = true;
			
			CreatetbMarginBorder();
		}

		#endregion


		/// <summary>
		/// Sets the border of the chart.
		/// </summary>
		/// <param name="border">The new margin border to use.</param>
		private void SetMarginBorder (ThinBorder border)
		{
			// The old border is disposed only when a different one is replacing it. A null value
			// gets a fresh default border.
			if (m_tbMarginBorder is not null && m_tbMarginBorder != border)
			{
				m_tbMarginBorder.Dispose ();
			}

			m_tbMarginBorder = border;


			if (m_tbMarginBorder is not null)
			{
				m_tbMarginBorder.AddReference (this);
			}
			else
			{
				CreatetbMarginBorder ();
			}
		}

		/// <summary>
		/// Creates the chart’s border to draw
		/// </summary>
		protected virtual void CreatetbMarginBorder()
		{
			m_tbMarginBorder = new ThinBorder(this, false);
		}	

		private void SetGraphBackgroundColorToDefault ()
		{
			if (m_fillGraph is not null)
			{
				m_fillGraph.Dispose ();
			}

			m_fillGraph = new Fill (this);
			ChartTools.AssignColor (ref m_fillGraph.m_colorUI, DefaultColors.GraphBackground, ref m_fillGraph.m_colorRender);
			ChartTools.AssignColor (ref m_fillGraph.m_colorGradientUI, DefaultColors.GraphBackgroundGradient, ref m_fillGraph.m_colorGradientRender);
			m_fillGraph.m_enumGradientFillType = GradientFill.Radial;
		}

		/// <summary>
		/// Dispose of any external resources held.
		/// </summary>
		/// <param name="disposing">Pass true for this if calling directly used code.</param>
		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				FreeDrawData ();

				if (InternalExtensions.IsAlive (m_owner, false))
				{
					m_owner.RenderingEngineChanged -= new LanneRen.RenderingEngineChangedHandler (m_owner_RenderingEngineChanged);
				}

				foreach (AnnotationRound annotation in GetAnnotations ())
				{
					annotation.Dispose ();
				}

				if (m_viewSetCache is not null)
				{
					ExtensionsClass.DisposeAllAndClear (m_viewSetCache);
				}
				if (m_viewCache is not null)
				{
					ExtensionsClass.DisposeAllAndClear (m_viewCache);
				}


				if (m_legendBox is not null)
				{
					m_legendBox.Dispose ();
				}

				if (m_tbMarginBorder is not null)
				{
					m_tbMarginBorder.Dispose ();
				}

				if (m_pucZoomCenter is not null)
				{
					m_pucZoomCenter.Dispose ();
				}
				ExtensionsClass.DisposeAllAndClear (m_pathMouseOverCache);


			}

			m_tbMarginBorder = null;

			m_viewCache = null;
			m_viewSetCache = null;

			m_legendBox = null;

			m_pathMouseOverCache = null;
			m_contentMask = null;

			m_pucZoomCenter = null;
			base.Dispose (disposing);
		}

		internal void ReleaseRenderingResources (FreeMemoryAction prevAction)
		{
			m_prevFreeMemoryAction = prevAction;
			FreeDrawData ();
		}

		/// <summary>
		/// Free up all the drawing resources;
		/// </summary>
		internal override void FreeDrawData ()
		{

			FreeMarkersDrawData ();

			FreeZoomDrawData ();

			FreeAnnotationsDrawData (m_prevFreeMemoryAction);


			if (m_legendBox is not null)
			{
				m_legendBox.FreeDrawData ();
			}

			if (m_fillGraph is not null)
			{
				m_fillGraph.ReleaseUnderlyingResources ();
			}


			InternalExtensions.UnFreezeFreezableObject (m_contentMask);
			m_contentMask = null;

			ExtensionsClass.DisposeAllAndClear (m_pathMouseOverCache);

			base.FreeDrawData ();
		}

		/// <summary>
		/// Free up all the drawing resources;
		/// </summary>
		/// <param name="creatingDeviceOrDisposing">
		/// Flag indicating if we are going to create a new device or if we are going to dispose of it.
		/// Based on the value the object can choose to dispose of everything or keep something for future use.
		/// This is an optimization step, no correctness claims should ride on this argument.
		/// </param>
		public virtual void FreeMarkersDrawData (bool creatingDeviceOrDisposing = false)
		{
			IEnumerator<RoundEventMarkerBase> enm = GetMarkers ();

			if (enm is null) { return; }

			while (enm.MoveNext ())
			{
				enm.Current.FreeDrawData (creatingDeviceOrDisposing);
			}
		}
		#region Drawing Resources


		/// <summary>
		/// Free up the drawing resources of the annotations.
		/// </summary>
		/// <param name="action">
		/// Which resources the annotations should release.
		/// </param>
		internal void FreeAnnotationsDrawData (FreeMemoryAction action = FreeMemoryAction.FreeAll)
		{
			TPrtblCllctn<AnnotationRound> annotations = GetAnnotations ();

			if (annotations is not null)
			{
				foreach (AnnotationRound annotation in annotations)
				{
					annotation.FreeDrawData (action);
				}
			}
		}

		/// <summary>
		/// Free up all the drawing resources;
		/// </summary>
		/// <param name="bReleaseAnyway">Should be used with a true value only when deleting the object</param>
		internal override void ReleaseSeriesResources (bool bReleaseAnyway = false)
		{

			foreach (SeriesBaseRound seriesBase in GetSeries ())
			{
				seriesBase.FreeDrawData (bReleaseAnyway);
			}
		}

		/// <summary>
		/// Free up all the drawing resources;
		/// </summary>
		internal override void FreeDrawData_()
		{
			base.FreeDrawData_ ();



			foreach(SeriesBaseRound seriesBase in GetSeries ())
			{
				seriesBase.SetViewFontCacheFlag();
			}
		}

		/// <summary>
		/// Free up all the drawing resources used for zooming.
		/// </summary>
		protected override void FreeZoomDrawData ()
		{
			ZoomPanOptionsRound zpo = GetZoomPanOptions();

			if (zpo is not null)
			{
				if (zpo.ZoomOutRectFill is not null)
				{
					zpo.ZoomOutRectFill.ReleaseUnderlyingResources ();
				}
				if (zpo.ZoomRectFill is not null)
				{
					zpo.ZoomRectFill.ReleaseUnderlyingResources ();
				}
			}

			base.FreeZoomDrawData();
		}

		#endregion

		#region Handle notifications for kept references to other objects.

		internal override bool AddReference (IChartNodeInt referencingObject)
		{
			// This is true only when the view gets its first owner through this call. The content
			// area and default zoom are then computed, because at construction they used a 100x100
			// fallback.
			bool bFirstRefAdded = referencingObject is not null && m_owner is null;


			// The handler is unhooked before the base call and hooked again afterwards, so a
			// changed owner never keeps a stale subscription and a repeated call never adds a
			// duplicate.
			if (InternalExtensions.IsAlive (m_owner, false))
			{
				m_owner.RenderingEngineChanged -= new LanneRen.RenderingEngineChangedHandler (m_owner_RenderingEngineChanged);
			}

			bool bRetVal = base.AddReference (referencingObject);

			if (InternalExtensions.IsAlive (m_owner, false))
			{
				m_owner.RenderingEngineChanged += new LanneRen.RenderingEngineChangedHandler (m_owner_RenderingEngineChanged);
				if (bFirstRefAdded)
				{
					CalcContentArea (m_owner.ChartWidth, m_owner.ChartHeight);
					CenterAndZoomToDefault (true);
				}
			}

			IEnumerator<RoundEventMarkerBase> enm = GetMarkers ();
			if (enm is not null)
			{
				while (enm.MoveNext ())
				{
					if (enm.Current is not null)
					{
						bRetVal |= enm.Current.AddReference (this);
					}
				}
			}

			TPrtblCllctn<AnnotationRound> annotations = GetAnnotations ();
			if (annotations is not null)
			{
				foreach (AnnotationRound annotation in annotations)
				{
					if (annotation is not null)
					{
						bRetVal |= annotation.AddReference (this);
					}
				}
			}

			if (m_legendBox is not null)
			{
				bRetVal |= m_legendBox.AddReference (this);
			}

			List<SeriesBaseRound> series = GetSeries ();
			int nNewSeries = series.Count;

			// A change in series count frees series resources and resizes the legend box, because
			// the legend entries depend on the list.
			if (nNewSeries != m_nNumSeries)
			{
				ReleaseSeriesResources ();

				if (m_legendBox is not null && m_legendBox.m_bVisible)
				{
					ResetLegendBoxSize ();
				}
				m_nNumSeries = nNewSeries;
			}

			foreach (SeriesBaseRound seriesBase in series)
			{
				bRetVal |= seriesBase.AddReference (this);
			}

			return bRetVal;
		}



		#endregion
		[OnDeserialized]
		protected void OnDeserialized (StreamingContext context)
		{
			// These fields are not serialized, so they are rebuilt here. The caches and stack come
			// back empty, and the pixel geometry waits for the next layout.
			m_fDiameterNaturalPx = float.NaN;
			m_dPixelDiameter = 0;
			m_dOuterRadSq = 0;
			m_dContentDiameterPx = 0;

			m_fPixelsPerUnit = 0;
			m_mfCurrCenter = new PointFloatRD (float.NaN, float.NaN);
			m_panStartPoint = default (PointFloatRD);
			m_panStartCenter = default (PointFloatRD);

			m_stackZoomStates = new Stack<ZoomState> (10);

			m_pathMouseOverCache = new List<Path> ();

			m_bIsCenterMovement = false;
			m_miStart = default (PointInt);
			m_miStop = default (PointInt);



			m_nNumSeries = 0;
			m_bAxesStateDirty = true;
			m_bViewDirty = true;
			m_bContentMaskDirty = true;

			m_viewSetCache = new List<CircleF> (10);
			m_viewCache = new List<CircleF> (10);

			m_contentMask = null;

			m_fDiameterNaturalPx = CalculateDiameterNaturalPx ();
		}
		#region Protected Properties

		/// <summary>
		///  The actual center of the view in  absolute pixels.
		/// </summary>
		internal PointFloatRD CurrentCenter
		{
			get => m_mfCurrCenter;
			private set => SetCenter(value);
		}

		/// <summary>
		/// Sets the actual center of the view, marking the content mask dirty when it changes.
		/// </summary>
		/// <param name="center">New center in absolute pixels.</param>
		internal void SetCenter (PointFloatRD center)
		{
			if (m_mfCurrCenter != center)
			{
				m_bContentMaskDirty = true;
				m_mfCurrCenter = center;
			}
		}



		/// <summary>
		/// Automatically size margins based on LegendBox position and size.
		/// </summary>
		[DefaultValue (false)]
		[Description ("Automatically size margins based on LegendBox position and size.")]
		public bool AutoSizeMargins
		{
			get => m_bAutoSizeMargins;
			set
			{
				LanneRen.EventPriorityKindFlags flags = LanneRen.EventPriorityKindFlags.EmptyFlags;

				if (value != m_bAutoSizeMargins)
				{
					m_bAutoSizeMargins = value;
					HandleMarginsChanged ();
					flags = LanneRen.EventPriorityKindFlags.MarginChange;
				}


				ChartNodeChanged (this, this, (uint)flags, "");
			}
		}

		[Category ("Chart")]
		[Description ("Border.")]
		public ThinBorder Border
		{
			get => m_tbMarginBorder;
			set
			{
				SetMarginBorder (value);
				ChartNodeChanged (this, this, 0, "");
			}
		}

		#endregion
		#region Things that need to be overridden
		/// <summary>
		/// Assign an instance of the Legend Box class. Can not be null.
		/// </summary>
		protected abstract void CreateLegendBox ();

		/// <summary>
		/// Retrieves the bounds of the data, z will be 0.
		/// </summary>
		/// <returns>The bounds rectangle on the data.</returns>
		protected abstract RectangleXYF GetDataBounds ();

		internal abstract PointFloatRD GetClosestMarkerPointFromSeries (PointFloatRD coords, SeriesBaseRound seriesB, out double minDistFromPoint);

		internal abstract void GetClosestMarkerPointAndCursorStateFromSeries (PointFloatRD coords, SeriesBaseRound seriesB, out double minDistFromPoint, out double angle, out double magnitude);

		internal abstract IEnumerator get_enuSeries ();

		internal abstract TPrtblCllctn<AnnotationRound> GetAnnotations (bool nonBlocking = false);

		internal abstract List<SeriesBaseRound> GetSeries ();

		internal abstract IEnumerator<RoundEventMarkerBase> GetMarkers (bool nonBlocking = false);

		internal abstract ZoomPanOptionsRound GetZoomPanOptions ();

		#endregion

		protected abstract double CalcRadius (double zoomFactor);


		#region Center Calculation
		/// <summary>
		/// Move the zoom center back to the origin and reset the zoom scale to 1.0.
		/// </summary>
		/// <returns>True if member variables changed.</returns>
		private bool CenterAndZoomToDefault (bool silent = false)
		{
			if (m_owner is null)
			{
				return false;
			}

			bool bRetVal = false;

			using (PointUnitCircle newCenter = new PointUnitCircle (0, 0, null))
			{
				bRetVal |= SetZoomCenter (newCenter, !silent);
			}


			bRetVal |= SetZoomScale (1.0, !silent);

			return bRetVal;

		}

		/// <summary>
		/// Set a new zoom center, optionally firing the panning events.
		/// </summary>
		/// <param name="newCenter">New zoom center.</param>
		/// <param name="emitEvents">Fire BeforePanning and Panned events.</param>
		/// <returns>True if the center was applied.</returns>
		protected virtual bool SetZoomCenter (PointUnitCircle newCenter, bool emitEvents = true)
		{
			PointUnitCircle oldCenter = CopyCenter (m_pucZoomCenter);

			// The check is on reference identity only. An equal but separate point still fires the
			// events and is copied in through SetValues.
			if (ReferenceEquals (m_pucZoomCenter, newCenter))
			{
				return false;
			}

			bool bApply = true;

			if (emitEvents)
			{
				bApply = !FireBeforePanningEvent (newCenter);
			}

			if (bApply)
			{
				// The values are copied into the existing m_pucZoomCenter, so the reference stays
				// the same. ChartNodeChanged relies on this when it compares chnChanged against
				// it.
				m_pucZoomCenter.SetValues (newCenter);
			}

			if (emitEvents && bApply)
			{
				FirePannedEvent (oldCenter);
			}

			return bApply;
		}

		/// <summary>
		/// Set a new zoom scale, optionally firing the zooming events.
		/// </summary>
		/// <param name="newZoomScale">New zoom scale.</param>
		/// <param name="emitEvents">Fire BeforeZooming and Zoomed events.</param>
		/// <returns>True if the scale was applied.</returns>
		protected bool SetZoomScale (double newZoomScale, bool emitEvents = true)
		{
			if (newZoomScale == m_dZoomScale)
			{
				return false;
			}

			double dOldScale = m_dZoomScale;
			bool bApply = true;

			if (emitEvents)
			{
				// BeforeZooming may cancel the change. In that case the scale, the dirty flag and
				// the Zoomed event are all left unchanged.
				bApply = !FireBeforeZoomingEvent ((float)newZoomScale);
			}

			if (bApply)
			{
				// A negative scale is stored as its absolute value. The Before event still reports
				// the signed value.
				if (newZoomScale < 0)
				{
					newZoomScale = -newZoomScale;
				}

				m_dZoomScale = newZoomScale;
				m_bZoomScaleDirty = true;
			}

			if (emitEvents && bApply)
			{
				FireAfterZoomingEvent ((float)dOldScale);
			}

			return bApply;
		}


		/// <summary>
		/// Convert a point, in absolute pixels, to user coordinates.
		/// </summary>
		/// <param name="point">point, in absolute pixels</param>
		/// <returns>point in user coords</returns>
		private PointUnitCircle ConvertPointToUserSurface (PointFloatRD point)
		{
			// Screen to user mapping is (content center - point) / pixels per unit, with Y then
			// negated because screen Y grows downward. Example: center (200,200), 100 px per unit,
			// point (150,250) gives (0.5,-0.5) before the flip and (0.5,0.5) after it.
			PointFloatRD result = (m_ptContentCenter - point) / m_fPixelsPerUnit;

			return new PointUnitCircle (result.X, -result.Y, null);
		}

		/// <summary>
		/// Convert a point, in user coordinates, to an absolute position
		/// </summary>
		/// <param name="point">absolute position</param>
		/// <returns>coordinates in absolute pixels</returns>
		private PointFloatRD ConvertPointToCurrCoords (PointUnitCircle point)
		{
			PointFloatRD base_p = m_ptContentCenter;
			PointFloatRD p2 = new PointFloatRD ((float)point.X, (float)-point.Y);

			// This is the inverse of ConvertPointToUserSurface: it flips Y back and scales by
			// pixels per unit from the content center. A round trip returns the same pixel point,
			// within float precision.
			return base_p - p2 * m_fPixelsPerUnit;
		}



		#endregion

		private void m_owner_RenderingEngineChanged (RendererDeviceType newRendererDeviceType, RenderDeviceInfo newRenderDeviceInfo, LanneRen chart, DateTime time)
		{
			HandleViewChanged ();
		}

		/// <summary>
		///  Diameter in absolute pixels of the content area.
		/// </summary>
		internal float PixelDiameter
		{
			get => (float)m_dPixelDiameter;
		}

		/// <summary>
		/// Zoom the chart while the chart's view changes are held back.
		/// </summary>
		internal void ZoomWithViewLock (int startX, int startY, int stopX, int stopY)
		{
			// The view-change level is raised around Zoom so that nested changes do not trigger an
			// update partway through.
			lock (m_owner.ViewLock) { m_owner.ViewChangeLevel++; }

			Zoom (startX, startY, stopX, stopY);

			lock (m_owner.ViewLock) { m_owner.ViewChangeLevel--; }
		}

		/// <summary>
		/// Zoom the chart into the given point by the given factor, relative to the current zoom scale.
		/// </summary>
		/// <param name="pincLoc">Point to zoom about.</param>
		/// <param name="dZoomFactor">Factor to multiply the current zoom scale with.</param>
		internal void ZoomToPoint (PointInt pincLoc, double dZoomFactor)
		{

			if (m_owner is null)
			{
				return;
			}

			// Sanity check on size.
			if (Math.Abs (dZoomFactor) < 0.001)
			{
				dZoomFactor = 0.001;
			}

			// Obtain float coordinates for input.
			PointFloatRD oSize = GraphSize;
			PointFloatRD origin = new PointFloatRD (pincLoc.X, pincLoc.Y);

			PointFloatRD relLocSc = origin / oSize; // scroll-point (0..1, using viewport-size as base)
			PointFloatRD dTmpSize = oSize / (float)dZoomFactor; // effective size, after scaling (absolute)
			// Example: for a 400x300 graph with a factor of 2, a pointer at (200,150) gives
			// relLocSc (0.5,0.5), an effective size of (200,150) and an offset of (100,75).
			PointFloatRD offset = relLocSc * dTmpSize; // this offset is zoom proportional. at (0,0) the offset is 0, at (1,1) the effective viewport size. between it's linear

			// The painting area's location and half its size are added, scaled into the zoomed
			// size, so start_p lands on the point that becomes the new view center. It is then
			// converted without DIP scaling because it is already in pixels.
			PointFloatRD start_p = origin - offset + InternalExtensions.GetLocation (m_rectPaintingAreaBoundsDip) / oSize * dTmpSize + InternalExtensions.GetSize (m_rectPaintingAreaBoundsDip) / oSize * dTmpSize / 2f;

			PointUnitCircle start_pp = CoordsToUCValueInternal (start_p, false);

			ZoomToPointZoom (start_pp, dZoomFactor);
		}

		private void ZoomToPointZoom (PointUnitCircle start_pp, double dZoomFactor)
		{
			bool bRetVal = false;

			if (!ReferenceEquals (m_pucZoomCenter, start_pp) || dZoomFactor != m_dZoomScale)
			{
				lock (m_owner.ViewLock) { m_owner.ViewChangeLevel++; }
				// The non-short-circuit '|' makes both SetZoomCenter and SetZoomScale run, so both
				// events fire even if the first change is applied. The ViewChangeLevel bracket
				// holds back view updates between the two changes.
				if (bRetVal |
					SetZoomCenter (start_pp, true) |
					SetZoomScale (m_dZoomScale * dZoomFactor, true))
				{
					HandleViewChanged ();
				}
				lock (m_owner.ViewLock) { m_owner.ViewChangeLevel--; }

			}

			// An update is requested only at the outermost level, once no other zoom bracket is
			// still open.
			if (m_owner.ViewChangeLevel == 0 && m_bViewDirty)
			{
				m_owner.RequestUpdate ();
			}
		}

		/// <summary>
		/// Zoom the chart into the given point, setting the given zoom scale.
		/// </summary>
		/// <param name="pincLoc">Point to zoom about.</param>
		/// <param name="dZoomFactor">New zoom scale.</param>
		internal void ZoomToPointAbsolute (PointInt pincLoc, double dZoomFactor)
		{

			if (m_owner is null)
			{
				return;
			}

			// Sanity check on size.
			if (Math.Abs (dZoomFactor) < 0.001)
			{
				dZoomFactor = 0.001;
			}

			// Obtain float coordinates for input.
			PointFloatRD oSize = GraphSize;
			PointFloatRD origin = new PointFloatRD (pincLoc.X, pincLoc.Y);

			PointFloatRD relLocSc = origin / oSize; // scroll-point (0..1, using viewport-size as base)
			PointFloatRD dTmpSize = oSize / (float)dZoomFactor; // effective size, after scaling (absolute)
			PointFloatRD offset = relLocSc * dTmpSize; // this offset is zoom proportional. at (0,0) the offset is 0, at (1,1) the effective viewport size. between it's linear

			PointFloatRD start_p = origin - offset + InternalExtensions.GetLocation (m_rectPaintingAreaBoundsDip) / oSize * dTmpSize + InternalExtensions.GetSize (m_rectPaintingAreaBoundsDip) / oSize * dTmpSize / 2f;

			PointUnitCircle start_pp = CoordsToUCValueInternal (start_p, false);


			SetZoomCenterAndZoomScale (start_pp, dZoomFactor);
		}

		private void SetZoomCenterAndZoomScale (PointUnitCircle start_pp, double dZoomFactor)
		{
			bool bRetVal = false;

			if (!ReferenceEquals (m_pucZoomCenter, start_pp) || dZoomFactor != m_dZoomScale)
			{
				lock (m_owner.ViewLock) { m_owner.ViewChangeLevel++; }
				if (bRetVal |
					SetZoomCenter (start_pp, true) |
					SetZoomScale (dZoomFactor, true))
				{
					HandleViewChanged ();
				}
				lock (m_owner.ViewLock) { m_owner.ViewChangeLevel--; }

			}

			if (m_owner.ViewChangeLevel == 0 && m_bViewDirty)
			{
				m_owner.RequestUpdate ();
			}
		}
		/// <summary>
		/// Center and zoom the view to the given rectangle.
		/// </summary>
		/// <param name="rect">Rectangle, in absolute pixels.</param>
		internal void SetCenterAndZoomScaleForRect (RectangleXYF rect)
		{

			bool bRetVal = false;

			MathRoutines.ConvertNonCanonicalRectangle (ref rect);

			PointFloatRD canvasSize = GraphSize;

			PointFloatRD rectSize = InternalExtensions.GetSize (rect);

			PointFloatRD point = InternalExtensions.GetLocation (rect) + InternalExtensions.GetLocation (m_rectPaintingAreaBoundsDip) / canvasSize * rectSize + InternalExtensions.GetSize (m_rectPaintingAreaBoundsDip) / canvasSize * rectSize / 2f;

			PointUnitCircle userCenter = CoordsToUCValueInternal (point, false);


			// Rendering is signalled before both changes and drawing is switched back on
			// afterwards, so that a half-applied center and scale are not painted.
			m_owner.Rendering ();

			// The new scale keeps the canvas-to-rectangle width ratio. Example: a 400-pixel-wide
			// canvas at scale 1 with a 100-pixel rectangle gives scale 4. A zero-width rectangle
			// gives infinity.
			bRetVal |= SetZoomCenter (userCenter, true) | SetZoomScale ((float)Math.Abs (canvasSize.X * m_dZoomScale / rect.Width), true);

			m_owner.HandleDrawingOff (true);

			if (bRetVal)
			{
				HandleViewChanged ();
			}

			if (m_owner.ViewChangeLevel == 0 && m_bViewDirty)
			{
				m_owner.RequestUpdate ();
			}
		}

		#region Protected Methods
		/// <summary>
		/// Handle the notification that the zoom center has been changed.
		/// </summary>
		protected virtual void ZoomCenterChanged ()
		{
			if (m_pucZoomCenter is not null)
			{
				SetCenter (ConvertPointToCurrCoords (m_pucZoomCenter));
			}
		}

		#endregion

		#region Coordinate mapping

		/// <summary>
		/// Convert a point, in absolute coordinates, to user coordinates.
		/// </summary>
		/// <param name="screenCoords">Point, in absolute coordinates</param>
		/// <param name="useDip">New parameter signaling if screenCoords uses dips</param>
		/// <returns>Point in user coordinates</returns>
		public PointUnitCircle CoordsToUCValue (PointFloat screenCoords, bool useDip = true)
		{
			CoordsToUCValue (ref screenCoords, useDip);

			return new PointUnitCircle (screenCoords.X, screenCoords.Y, null);
		}

		/// <summary>
		/// Convert a point, in user coordinates, to absolute coordinates, 
		/// single point overload.
		/// </summary>
		/// <param name="coords">Point, in user coordinates</param>
        /// <param name="useDip">New parameter signaling if coords uses dips</param>
        public void UCValueToCoord (ref PointFloat coords, bool useDip = true)
		{
			PointFloatRD oCurrCenter = CurrentCenter;
			double magn = m_fPixelsPerUnit;
			// This is the counterpart of CoordsToUCValue: it scales by pixels per unit, adds the
			// current center, and divides by the DPI scale only when the result should be in DIPs.
			coords.X = (float)((coords.X * magn + oCurrCenter.X) / (useDip ? m_owner.DpiScaleX : 1));
			coords.Y = (float)((-coords.Y * magn + oCurrCenter.Y) / (useDip ? m_owner.DpiScaleY : 1));
		}

		internal void UCValueToCoordInternal (ref PointFloatRD point, bool useDip = true)
		{
			PointFloatRD base_p = CurrentCenter;
			double dOffset = m_fPixelsPerUnit;

			point.X = (float)((point.X * dOffset + base_p.X) / (useDip ? m_owner.DpiScaleX : 1));
			point.Y = (float)((-point.Y * dOffset + base_p.Y) / (useDip ? m_owner.DpiScaleY : 1));
		}

		/// <summary>
		/// Convert a point, in user coordinates, to absolute coordinates, 
		/// single point overload.
		/// </summary>
		/// <param name="ucValue">Point, in user coordinates</param>
        /// <param name="useDip">New parameter signaling if point uses dips</param>
        /// <returns>Point in absolute coordinates</returns>
        public PointFloat UCValueToCoord (PointFloat ucValue, bool useDip = true)
		{
			UCValueToCoord (ref ucValue, useDip);
			return ucValue;
		}

		internal PointFloatRD UCValueToCoordInternal (PointFloatRD point, bool useDip = true)
		{
			UCValueToCoordInternal (ref point, useDip);
			return point;
		}

		/// <summary>
		/// Convert a point, in user coordinates, to an absolute position.
		/// </summary>
		/// <param name="ucValue">The user-based point to convert.</param>
        /// <param name="useDip">New parameter signaling if point uses dips</param>
        /// <returns>The absolute point.</returns>
        public PointFloat UCValueToCoord (PointUnitCircle ucValue, bool useDip = true)
		{
			PointFloat p0 = new PointFloat((float)ucValue.X, (float)ucValue.Y);
			UCValueToCoord(ref p0, useDip);
			return p0;
		}

		#endregion


		/// <summary>
		/// Notification that a fillable item's mouse over state has changed.
		/// </summary>
		/// <param name="cnDrawnBy">Chart node that was responsible for the change.</param>
		/// <param name="chnChanged">Chart node that changed.</param>
		/// <param name="nisHowChanged">Type of event that fired.</param>
		/// <param name="strPropertyChanged">String version of the property that changed (if available</param>
		internal override void ChartNodeChanged (object cnDrawnBy, object chnChanged, uint nisHowChanged, string strPropertyChanged)
		{
			// A change to the zoom center recomputes the pixel center from the new unit-circle
			// value.
			if (chnChanged == m_pucZoomCenter)
			{
				HandleViewChanged ();
				ZoomCenterChanged ();
			}
			else if (cnDrawnBy is SeriesBaseRound)
			{
				if ((chnChanged is RoundSeriesTitle) || ((nisHowChanged & (uint)LanneRen.EventPriorityKindFlags.SeriesFontChange) == (uint)LanneRen.EventPriorityKindFlags.SeriesFontChange))
				{
					((SeriesBaseRound)cnDrawnBy).FreeDrawData ();
				}
				else
				{
					if ((nisHowChanged & (uint)LanneRen.EventPriorityKindFlags.SeriesInternalChange) == (uint)LanneRen.EventPriorityKindFlags.SeriesInternalChange)
					{
						((SeriesBaseRound)cnDrawnBy).FreeDrawData ();
					}
				}
			}
			else if (cnDrawnBy is AxisRoundBase)
			{
				m_bAxesStateDirty = true;

				if ((nisHowChanged & (uint)LanneRen.EventPriorityKindFlags.FontChange) == (uint)LanneRen.EventPriorityKindFlags.FontChange)
				{
					(cnDrawnBy as AxisRoundBase).FreeDrawData ();

					foreach (AnnotationRound an in GetAnnotations ())
					{
						if (an.m_axBrush == cnDrawnBy || an.m_axPen == cnDrawnBy)
						{
							an.FreeDrawData (FreeMemoryAction.FreeAllButDeviceIndependentResources);
						}
					}

					foreach (SeriesBaseRound sb in GetSeries ())
					{
						if (sb.m_axBrush == cnDrawnBy || sb.m_axPen == cnDrawnBy)
						{
							sb.FreeDrawData ();
						}
					}
				}
			}


			if (cnDrawnBy is AnnotationRound)
			{
				AnnotationRound an = (AnnotationRound)cnDrawnBy;
				if ((nisHowChanged & (uint)LanneRen.EventPriorityKindFlags.AnnoArrowChange) == (uint)LanneRen.EventPriorityKindFlags.AnnoArrowChange)
				{
					OnAnnotationArrowsChanged (an, strPropertyChanged, this);
				}
				else
				{
					an.FreeDrawData (FreeMemoryAction.FreeAllButDeviceIndependentResources);
				}
			}

			// A margin change also frees annotations and re-runs auto margins. A plain sizing
			// change only resizes the legend and frees series.
			if ((nisHowChanged & (uint)LanneRen.EventPriorityKindFlags.MarginChange) == (uint)LanneRen.EventPriorityKindFlags.MarginChange)
			{
				ResetLegendBoxSize ();
				ReleaseSeriesResources (false);
				FreeAnnotationsDrawData (FreeMemoryAction.FreeAll);
				OnAutoSizeMargins ();
			}
			else
			{
				if ((nisHowChanged & (uint)LanneRen.EventPriorityKindFlags.SizingChange) == (uint)LanneRen.EventPriorityKindFlags.SizingChange)
				{
					ResetLegendBoxSize ();
					ReleaseSeriesResources (false);
				}
			}

			if (chnChanged is RoundAxisTitle)
			{
				// A change to an axis title is treated as a title change, so the series font
				// caches are flagged.
				nisHowChanged |= (uint)LanneRen.EventPriorityKindFlags.TitleChange;
			}

			if ((nisHowChanged & (uint)LanneRen.EventPriorityKindFlags.TitleChange) == (uint)LanneRen.EventPriorityKindFlags.TitleChange ||
				(nisHowChanged & (uint)LanneRen.EventPriorityKindFlags.ViewFontChange) == (uint)LanneRen.EventPriorityKindFlags.ViewFontChange)
			{
				foreach (SeriesBaseRound seriesBase in GetSeries ())
				{
					seriesBase.SetViewFontCacheFlag ();
				}
			}

			if (LevelMarkersForMouseHit ())
			{
				ResetLegendBoxSize ();
			}

			base.ChartNodeChanged (this, chnChanged, nisHowChanged, strPropertyChanged);
		}

		/// <summary>
		/// Do things that must be done before the change in size can cause the axes or series to adjust their height and width.
		/// </summary>
		protected override void CalcMarginEffects ()
		{
			base.CalcMarginEffects ();

			m_fDiameterNaturalPx = CalculateDiameterNaturalPx ();

			if (m_pucZoomCenter is not null)
			{
				SetCenter (ConvertPointToCurrCoords (m_pucZoomCenter));
			}

			HandleViewChanged ();
		}

		/// <summary>
		/// Calculate the diameter that represents the natural scale.
		/// </summary>
		/// <returns></returns>
		private float CalculateDiameterNaturalPx ()
		{
			RectangleRD oContR = m_rectPaintingAreaBoundsDip;

			// Use min to enforce the proper aspect ratio no matter the client size.
			return (float)(Math.Min (oContR.Width, oContR.Height));
		}

		#region Coordinate conversion
		/// <summary>
		/// Convert a point, in absolute pixels, to user coordinates.
		/// </summary>
		/// <param name="screenCoords">Point, in absolute pixels</param>
		/// <param name="useDip">New parameter signaling if point uses dips</param>
		public void CoordsToUCValue (ref PointFloat screenCoords, bool useDip = true)
		{
			if (m_owner is null)
			{
				throw new ArgumentException ("The coordinate of the point must be in absolute pixels.");
			}


			PointFloatRD oCurrCenter = CurrentCenter;
			double dZoom = m_fPixelsPerUnit;

			// DIP input is scaled up to device pixels before the center is subtracted. Y is
			// divided by a negative zoom so that user Y points up. A zero m_fPixelsPerUnit here
			// would give infinities or NaN.
			screenCoords.X = (float)((screenCoords.X * (useDip ? m_owner.DpiScaleX : 1) - oCurrCenter.X) / dZoom);
			screenCoords.Y = (float)((screenCoords.Y * (useDip ? m_owner.DpiScaleY : 1) - oCurrCenter.Y) / -dZoom);

		}

		internal void CoordsToUCValueInternal (ref PointFloatRD point, bool useDip = true)
		{
			if (m_owner is null)
			{
				throw new ArgumentException ("The coordinate of the point must be in absolute pixels.");
			}

			PointFloatRD center = CurrentCenter;
			double dZoom = m_fPixelsPerUnit;

			point.X = (float)((point.X * (useDip ? m_owner.DpiScaleX : 1) - center.X) / dZoom);
			point.Y = (float)((point.Y * (useDip ? m_owner.DpiScaleY : 1) - center.Y) / -dZoom);
		}

		/// <summary>
		/// Convert a point, in absolute pixels, to user coordinates.
		/// </summary>
		/// <param name="screenCoords">Point, in absolute pixels</param>
		/// <returns>Point in user coordinates</returns>
		internal PointUnitCircle CoordsToUCValueInternal (PointFloatRD screenCoords, bool useDip = true)
		{
			CoordsToUCValueInternal (ref screenCoords, useDip);

			return new PointUnitCircle (screenCoords.X, screenCoords.Y, null);
		}
		#endregion
		/// <summary>
		/// Recalculates data, sizing, and every else.
		/// </summary>
		protected virtual void HandleViewChanged ()
		{
			// Markers and annotations depend on pixel geometry, so they are freed. The center is
			// recomputed, and the content mask and view are marked dirty.
			FreeAnnotationsDrawData (FreeMemoryAction.FreeAll);

			FreeMarkersDrawData ();

			if (m_pucZoomCenter is not null)
			{
				SetCenter (ConvertPointToCurrCoords (m_pucZoomCenter));
			}

			m_bViewDirty = true;
			m_bSizingDirty = false;
			m_bContentMaskDirty = true;
		}
		internal override void CalcContentArea (int canvasWidth, int canvasHeight)
		{
			// Margins are settled before the base pass computes the content area from them.
			OnAutoSizeMargins ();

			ReleaseSeriesResources ();

			base.CalcContentArea (canvasWidth, canvasHeight);
		}

		#region Hit Testing
		/// <summary>
		/// Tests to see if the coord should be considered over the graph area based on the view coordinates.
		/// </summary>
		/// <param name="coord">Coordinate to check.</param>
		/// <returns>True if this point should be treated as being over the graph.</returns>
		protected override bool PositionOverGraph (CoordXY coord)
		{
			if (m_ownerNode is null)
			{
				// With no owner node, every point counts as over the graph.
				return true;
			}

			PointFloatRD p1 = new PointFloatRD ((float)coord.X, (float)coord.Y);
			double dThreshold = m_dOuterRadSq;

			// Squared distances are compared to avoid a square root. m_dOuterRadSq is already a
			// squared radius.
			return p1.CalcDistanceSquared (CurrentCenter) < dThreshold;
		}
		#endregion
		/// <summary>
		/// Handle the case that an object is being clicked.
		/// </summary>
		/// <param name="eventArguments">Event arguments.</param>
		/// <param name="eventType">Type of event.</param>
		/// <param name="chart">Chart the event concerns.</param>
		/// <returns></returns>
		protected override bool DeviceButtonDown (UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LanneRen chart)
		{
			if (m_owner is null)
			{
				return false;
			}
			base.DeviceButtonDown (eventArguments, eventType, chart);

			bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;

			if (m_owner.m_title is not null &&
				m_owner.m_title.m_bVisible &&
				m_owner.m_title.m_bUserInteraction &&
				HandleDeviceButtonDownAction (eventArguments, bIsOutsideGraphArea, m_owner.m_title))
			{
				return true;
			}

			if (HandleHorizontalScrollBarsDeviceButtonDown (eventArguments, eventType, bIsOutsideGraphArea))
			{
				return true;
			}

			if (HandleVerticalScrollBarsDeviceButtonDown (eventArguments, eventType, bIsOutsideGraphArea))
			{
				return true;
			}

			Double2 queryLocation = m_owner.PointerLocation;

			int x = (int)queryLocation.X;
			int y = (int)queryLocation.Y;

			if (m_legendBox is not null && m_legendBox.m_bVisible && m_legendBox.m_bUserInteraction)
			{
				if (x >= m_legendBox.BoundsRect.X && x <= m_legendBox.BoundsRect.Right && y >= m_legendBox.BoundsRect.Y && y <= m_legendBox.BoundsRect.Bottom)
				{
					List<SeriesBaseRound> series = GetSeries ();
					m_legendBox.CheckBoxTarget = null;
					m_legendBox.TitleTarget = null;
					if (m_legendBox.m_bShowCheckboxes)
					{
						foreach (SeriesBaseRound seriesBase in series)
						{
							if (((LegendBoxObject)seriesBase).HandleCheckBoxButtonDown (x, y, m_legendBox, this))
							{
								return true;
							}
						}
					}
					else
					{
						if (!m_legendBox.m_bMoveFromSeriesTitle)
						{
							foreach (SeriesBaseRound seriesBase in series)
							{
								if (((LegendBoxObject)seriesBase).HandleTitleButtonDown (x, y, m_legendBox, this))
								{
									return true;
								}
							}
						}
					}
				}

				if (HandleDeviceButtonDownOnLegendBoxScrollBars (m_legendBox, eventArguments, eventType, bIsOutsideGraphArea))
				{
					return true;
				}

				if (HandleDeviceButtonDownAction (eventArguments, bIsOutsideGraphArea, m_legendBox))
				{
					return true;
				}
			}


			foreach (AnnotationRound annotation in GetAnnotations(true))
			{
				if (HandleDeviceButtonDownAction (eventArguments, bIsOutsideGraphArea, annotation))
				{
					return true;
				}
			}


			// Title caches are walked from last to first, so the item added last, and so drawn on
			// top, gets the click first.
			if (0 < m_viewSetCache.Count)
			{
				for (int i = m_viewSetCache.Count - 1; 0 <= i; --i)
				{
					if (m_viewSetCache[i].Source is TitleBase)
					{
						TitleBase o = (m_viewSetCache[i].Source as TitleBase);

						if (HandleDeviceButtonDownAction (eventArguments, bIsOutsideGraphArea, o))
						{
							return true;
						}
					}
				}
			}

			if (0 < m_viewCache.Count)
			{
				for (int i = m_viewCache.Count - 1; 0 <= i; --i)
				{
					if (m_viewCache[i].Target is not null &&
						HandleDeviceButtonDownAction (eventArguments, bIsOutsideGraphArea, m_viewCache[i].Target as TitleBase))
					{
						return true;
					}
				}
			}

			IEnumerator<RoundEventMarkerBase> enm = GetMarkers (true);
			while (enm.MoveNext ())
			{
				if (HandleDeviceButtonDownAction (eventArguments, bIsOutsideGraphArea, enm.Current))
				{
					return true;
				}
			}

			if (DeviceButtonDownCheck (ObjectType.Axis, eventArguments, bIsOutsideGraphArea))
			{
				return true;
			}

			// Sectors are checked twice, back first and then front, with series in between. This
			// matches the drawing order.
			if (DeviceButtonDownCheck (ObjectType.Sectors, eventArguments, bIsOutsideGraphArea, false))
			{
				return true;
			}

			if (DeviceButtonDownCheck (ObjectType.Series, eventArguments, bIsOutsideGraphArea))
			{
				return true;
			}

			if (DeviceButtonDownCheck (ObjectType.Sectors, eventArguments, bIsOutsideGraphArea))
			{
				return true;
			}

			bool bLeftButton = false;
			bool bMiddleButton = false;
			bool bRightButton = false;

			bLeftButton = eventArguments.IsButtonPressed (UserInteractiveDeviceButton.Primary);
			bMiddleButton = eventArguments.IsButtonPressed (UserInteractiveDeviceButton.Tertiary);
			bRightButton = eventArguments.IsButtonPressed (UserInteractiveDeviceButton.Secondary);

			ZoomPanOptionsRound options = GetZoomPanOptions ();

			if ((options.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom && bLeftButton) ||
				(options.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom && bMiddleButton) ||
				(options.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom && bRightButton))
			{
				m_interaction.ActiveObject = null;
				bool bGettingZoomed = true;

				if (m_owner.ForcedAnnotation is not null)
				{
					AnnotationXY forcedAnn = m_owner.ForcedAnnotation;
					// The forced annotation gets interaction turned on only for this hit test, and
					// its state is reset afterwards. A hit cancels the rectangle zoom.
					forcedAnn.m_bUserInteraction = true;
					if (HandleDeviceButtonDownAction (eventArguments, bIsOutsideGraphArea, m_owner.ForcedAnnotation))
					{
						bGettingZoomed = false;
					}
					forcedAnn.m_bUserInteraction = false;
					forcedAnn.m_bMouseDownOnThisObject = false;
					forcedAnn.m_clickState = AnnotationBase.MultiClicksState.AheadFirstClick;
				}

				if (bGettingZoomed)
				{
					m_miStart = new PointInt (x, y);
					SetChartCursor(MouseCursors.Cross);
					m_zoomPanOperation = ZoomPanOperation.RectangleZoom;
				}

				m_rectMouseDownCombinedParts = RectangleRD.Empty;
				m_rectMouseMoveCombinedParts = RectangleRD.Empty;

				return true;
			}
			else if ((options.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Pan && bLeftButton) ||
					(options.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Pan && bMiddleButton) ||
					(options.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Pan && bRightButton))
			{
				m_interaction.ActiveObject = null;

				this.m_panStartPoint = new PointFloatRD (x, y);

				// In the zoom debug mode the pan start center is not captured, so panning moves
				// from the previously stored center.
				if (m_owner.GetDebugKey () != LanneRen.m_KeyDebugZoom)
				{
					this.m_panStartCenter = m_mfCurrCenter;
				}

				m_zoomPanOperation = ZoomPanOperation.PanningProgress;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Return true if some object is handling this event.
		/// </summary>
		/// <param name="eventArguments">Event arguments.</param>
		/// <returns>True if some object is handling this event.</returns>
		protected virtual bool DeviceButtonDownCheck (ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
		{
			return false;
		}

		/// <summary>
		/// Handle the case that an object is being released.
		/// </summary>
		/// <param name="eventArguments">Event arguments.</param>
		/// <param name="eventType">Type of event.</param>
		/// <param name="chart">Chart the event concerns.</param>
		/// <returns></returns>
		protected override bool DeviceButtonUp (UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LanneRen chart)
		{
			if (m_ownerNode is null)
			{
				return false;
			}


			base.DeviceButtonUp (eventArguments, eventType, chart);

			bool bOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;
			bool bMousedObjectFirst = true;
			bool bExit = false;

			if (m_owner.m_title.m_bVisible && m_owner.m_title.m_bUserInteraction)
			{
				HandleDeviceButtonUpAction (eventArguments, eventType, bOutsideGraphArea, ref bMousedObjectFirst, ref bExit, m_owner.m_title);
			}

			HandleHorizontalScrollBarsDeviceButtonUp (eventArguments, eventType, bOutsideGraphArea, ref bMousedObjectFirst, ref bExit);

			HandleVerticalScrollBarsDeviceButtonUp (eventArguments, eventType, bOutsideGraphArea, ref bMousedObjectFirst, ref bExit);

			Double2 queryLocation = m_owner.PointerLocation;

			int x = (int)queryLocation.X;
			int y = (int)queryLocation.Y;

			if (m_legendBox is not null && m_legendBox.m_bVisible)
			{
				m_legendBox.CheckBoxTarget = null;
				m_legendBox.TitleTarget = null;
				if (m_legendBox.m_bShowCheckboxes)
				{
					foreach (SeriesBaseRound series in GetSeries ())
					{
						if (((LegendBoxObject)series).HandleCheckBoxButtonUp (x, y, m_legendBox, this))
						{
							if (m_legendBox.CheckBoxTarget is not null)
							{
								// Visibility is toggled only when a checkbox was actually hit.
								// Otherwise only the series draw data is freed.
								series.m_bVisible = !series.m_bVisible;
							}
							series.FreeDrawData ();
							return true;
						}
					}
				}
				else
				{
					if (!m_legendBox.m_bMoveFromSeriesTitle)
					{
						foreach (SeriesBaseRound series in GetSeries ())
						{
							if (((LegendBoxObject)series).HandleTitleButtonUp (x, y, m_legendBox, this))
							{
								return true;
							}
						}
					}
				}

				HandleDeviceButtonUpOnLegendBoxScrollBars (m_legendBox, eventArguments, eventType, bOutsideGraphArea, ref bMousedObjectFirst, ref bExit);

				HandleDeviceButtonUpAction (eventArguments, eventType, bOutsideGraphArea, ref bMousedObjectFirst, ref bExit, m_legendBox);
			}

			foreach (AnnotationRound annotation in GetAnnotations (true))
			{
				HandleDeviceButtonUpAction (eventArguments, eventType, bOutsideGraphArea, ref bMousedObjectFirst, ref bExit, annotation);
			}

			for (int i = m_viewSetCache.Count - 1; 0 <= i; --i)
			{
				if (m_viewSetCache[i].Source is TitleBase)
				{
					TitleBase o = m_viewSetCache[i].Source as TitleBase;

					HandleDeviceButtonUpAction (eventArguments, eventType, bOutsideGraphArea, ref bMousedObjectFirst, ref bExit, o);
				}
			}

			if (0 < m_viewCache.Count)
			{
				for (int i = m_viewCache.Count - 1; 0 <= i; --i)
				{
					if (m_viewCache[i].Target is not null)
					{
						UserInteractiveObject o = m_viewCache[i].Target as TitleBase;

						HandleDeviceButtonUpAction (eventArguments, eventType, bOutsideGraphArea, ref bMousedObjectFirst, ref bExit, o);
					}
				}
			}

			IEnumerator<RoundEventMarkerBase> enm = GetMarkers (true);
			while (enm.MoveNext ())
			{
				HandleDeviceButtonUpAction (eventArguments, eventType, bOutsideGraphArea, ref bMousedObjectFirst, ref bExit, enm.Current);
			}

			DeviceButtonUpCheck (ObjectType.Axis, eventArguments, eventType, bOutsideGraphArea, ref bMousedObjectFirst, ref bExit);

			DeviceButtonUpCheck (ObjectType.Sectors, eventArguments, eventType, bOutsideGraphArea, ref bMousedObjectFirst, ref bExit);

			DeviceButtonUpCheck (ObjectType.Series, eventArguments, eventType, bOutsideGraphArea, ref bMousedObjectFirst, ref bExit);

			DeviceButtonUpCheck (ObjectType.Sectors, eventArguments, eventType, bOutsideGraphArea, ref bMousedObjectFirst, ref bExit, false);

			if (m_zoomPanOperation == ZoomPanOperation.None)
			{
				m_bIsCenterMovement = false;
			}
			else
			{
				if (m_zoomPanOperation == ZoomPanOperation.RectangleZoom)
				{
					ZoomPanOptionsRound options = GetZoomPanOptions ();

					if (options.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom ||
						options.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom ||
						options.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom)
					{
						ZoomWithViewLock (m_miStart.X, m_miStart.Y, x, y);

						ViewBase.SetInteractiveObjectToIdle (m_interaction.ActiveObject as UserInteractiveObject);

						bExit = true;

					}

					m_rectMouseDownCombinedParts = RectangleRD.Empty;
					m_rectMouseMoveCombinedParts = RectangleRD.Empty;


					m_zoomPanOperation = ZoomPanOperation.None;
				}
				else if (m_zoomPanOperation == ZoomPanOperation.PanningProgress)
				{
					m_zoomPanOperation = ZoomPanOperation.None;
				}
			}

			return bExit;
		}

		/// <summary>
		/// Handle the case of a wheel scroll.
		/// </summary>
		/// <param name="eventArguments">Event arguments.</param>
		public override bool WheelScrolled (UserInteractiveDeviceEventArgs eventArguments, LanneRen chart)
		{
			ZoomPanOptionsRound options = GetZoomPanOptions ();

			if (m_owner is null || options is null)
			{
				return false;
			}

			base.WheelScrolled (eventArguments, chart);


			double dDefaultZoomFactor = options.m_dZoomFactor;

            if (options.m_mouseWheelZooming &&
				m_owner.MouseCaptureObject is null &&
				eventArguments.Delta != 0)
			{

				PointInt zoomCenterCoord = InternalExtensions.CalcUCValToRealCoord (new Double2 (eventArguments.Position.X, eventArguments.Position.Y), CalcCoordType.NotSmithLeftMouse);

				// Wheel up zooms in.
				if (0 < eventArguments.Delta)
				{
					// The wheel delta scales the step: with a zoom factor of 1 and a delta of 120,
					// the scale becomes 1.12. Each step is capped at 8x.
					double dNewZoomScale = 1 + dDefaultZoomFactor * (double)eventArguments.Delta / 1000.0;

					if (dNewZoomScale > 8)
					{
						dNewZoomScale = 8;
					}

					ZoomToPoint (zoomCenterCoord, dNewZoomScale);

					m_zoomPanOperation = ZoomPanOperation.None;
                    // Sector draw data is taken from the owner's polar view after every wheel
                    // zoom, even when this view is a Smith view.
                    foreach(SeriesBasePolar series in m_owner.m_viewPolar.GetSeriesList())
                    {
						series.FreeSectorDrawData();
                    }
					return true;
				}
				else if (eventArguments.Delta < 0)
				{
					// Zoom Out
					double dNewZoomScale = 1.0 - dDefaultZoomFactor * (double)(-eventArguments.Delta) / 1000.0;
					// Zooming out shrinks by the same rule but stops at 0.2x per step, which keeps
					// the factor positive for large deltas.
					if (dNewZoomScale < 0.2)
					{
						dNewZoomScale = 0.2;
					}
					ZoomToPoint (zoomCenterCoord, dNewZoomScale);
					m_zoomPanOperation = ZoomPanOperation.None;
					foreach (SeriesBasePolar series in m_owner.m_viewPolar.GetSeriesList())
					{
						series.FreeSectorDrawData();
					}
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Return true to indicate that this event was handled.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="eventArguments">Event arguments.</param>
		/// <param name="eventType">Type of event.</param>
		protected virtual void DeviceButtonUpCheck (ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool interactedObjectFirst, ref bool bExit, bool front = true)
		{
		}

		protected override void HandleDeviceButtonUpAction (UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, UserInteractiveObject item)
		{
			if (item is AxisPolarBase)
			{
				bExit = bExit || (m_interaction.ActiveObject == (object)item);

				AxisPolarBase a = item as AxisPolarBase;

				if (a.HandleDeviceButtonUpAction (eventArguments, eventType, ChartConstants.EmptyRect, false, bIsOutsideGraphArea, false) &&
					a.m_mouseOverState != MouseOverState.Normal)
				{
					if (!bMousedObjectFirst)
					{
						ViewBase.SetInteractiveObjectToIdle (a);
					}

					bMousedObjectFirst = false;
					bExit = true;

					if (m_interaction.ActiveObject is null)
					{
						m_interaction.ActiveObject = item;
					}
				}
			}
			else
			{
				base.HandleDeviceButtonUpAction (eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, item);
			}
		}

		/// <summary>
		/// Handles a device clicked event, such as a mouse or stylus click.
		/// </summary>
		/// <remarks>Call your view's base HandleDeviceClicked return if you do not handle this event.</remarks>
		/// <param name="eventArguments">Event arguments.</param>
		/// <param name="eventType"></param>
		/// <returns>True if you handled this event. After this event all objects in your view get a DeviceButtonUp event.</returns>
		protected override bool DeviceButtonClicked (UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LanneRen chart)
		{
			UserDeviceCheckStarting ();

			if (m_owner is null)
			{
				return false;
			}

			base.DeviceButtonClicked (eventArguments, eventType, chart);

			bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;

			Double2 queryLocation = m_owner.PointerLocation;

			int x = (int)queryLocation.X;
			int y = (int)queryLocation.Y;

			if (m_owner.m_title is not null && m_owner.m_title.m_bVisible && m_owner.m_title.m_bUserInteraction)
			{
				m_owner.m_title.HandleDeviceButtonUpAction (eventArguments, eventType, ChartConstants.EmptyRect, true, bIsOutsideGraphArea, false);

				if (m_owner.m_title.CurrentState != UserInteractiveObject.InteractionState.Idle)
				{
					m_interaction.ActiveObject = m_owner.m_title;
					return true;
				}
			}

			if (HandleHorizontalScrollBarsDeviceButtonClicked (eventArguments, eventType, bIsOutsideGraphArea))
			{
				return true;
			}

			if (HandleVerticalScrollBarsDeviceButtonClicked (eventArguments, eventType, bIsOutsideGraphArea))
			{
				return true;
			}

			if (m_legendBox is not null && m_legendBox.m_bVisible && m_legendBox.m_bUserInteraction)
			{
				if (x >= m_legendBox.BoundsRect.X && x <= m_legendBox.BoundsRect.Right && y >= m_legendBox.BoundsRect.Y && y <= m_legendBox.BoundsRect.Bottom)
				{
					m_legendBox.CheckBoxTarget = null;
					m_legendBox.TitleTarget = null;
					System.Collections.IEnumerator enm = get_enuSeries ();
					if (m_legendBox.m_bShowCheckboxes)
					{
                        while (enm.MoveNext ())
                        {
							if (((ILegendBoxObjectContainer)enm.Current).GetLegendBoxObject ().HandleCheckBoxButtonDown (x, y, m_legendBox, this))
							{
								return true;
							}
						}
					}
					else
					{
						if (!m_legendBox.m_bMoveFromSeriesTitle)
						{
							while (enm.MoveNext ())
							{
								if (((ILegendBoxObjectContainer)enm.Current).GetLegendBoxObject ().HandleTitleButtonDown (x, y, m_legendBox, this))
								{
									return true;
								}
							}
						}
					}
				}

				if (HandleDeviceButtonClickedOnLegendBoxScrollBars (m_legendBox, eventArguments, eventType, bIsOutsideGraphArea))
				{
					return true;
				}

				m_legendBox.HandleDeviceButtonUpAction (eventArguments, eventType, ChartConstants.EmptyRect, false, !m_bUserInteractiveDeviceIsOverGraph, false);

				if (m_legendBox.CurrentState != UserInteractiveObject.InteractionState.Idle)
				{
					m_interaction.ActiveObject = m_legendBox;
					return true;
				}
			}

			foreach (AnnotationRound annotation in GetAnnotations (true))
			{
				annotation.HandleDeviceButtonUpAction (eventArguments, eventType, ChartConstants.EmptyRect, false, bIsOutsideGraphArea, false);

				if (annotation.CurrentState != UserInteractiveObject.InteractionState.Idle)
				{
					m_interaction.ActiveObject = annotation;

					if (annotation.m_bMouseDownOnThisObject)
					{
						bool somethingChanged = false;
						// Only one annotation keeps mouse-down focus. The others are cleared and
						// redrawn through the change notification.
						foreach (AnnotationRound an in GetAnnotations (false))
						{
							if (an != annotation)
							{
								if (an.m_bMouseDownOnThisObject)
								{
									an.m_bMouseDownOnThisObject = false;
									an.FreeDrawData (FreeMemoryAction.FreeAllButDeviceIndependentResources);
									somethingChanged = true;
								}
							}
						}

						if (somethingChanged)
						{
							ChartNodeChanged (this, this, 0, "");
						}
					}

					return true;
				}
			}
			int nCountCache = m_viewSetCache.Count;
			if (0 < nCountCache)
			{
				for (int i = nCountCache - 1; 0 <= i; --i)
				{
					if (m_viewSetCache[i].Source is TitleBase)
					{
						TitleBase o = m_viewSetCache[i].Source as TitleBase;
						o.HandleDeviceButtonUpAction (eventArguments, eventType, ChartConstants.EmptyRect, false, bIsOutsideGraphArea, false);

						if (o.CurrentState != UserInteractiveObject.InteractionState.Idle)
						{
							m_interaction.ActiveObject = o;
							return true;
						}
					}
				}
			}

			nCountCache = m_viewCache.Count;
			if (0 < nCountCache)
			{
				for (int i = nCountCache - 1; 0 <= i; --i)
				{
					if (m_viewCache[i].Target is not null)
					{
						TitleBase o = m_viewCache[i].Target as TitleBase;
						o.HandleDeviceButtonUpAction (eventArguments, eventType, ChartConstants.EmptyRect, false, bIsOutsideGraphArea, false);

						if (o.CurrentState != UserInteractiveObject.InteractionState.Idle)
						{
							m_interaction.ActiveObject = o;
							return true;
						}
					}
				}
			}


			IEnumerator<RoundEventMarkerBase> enuMarkers = GetMarkers (true);
			while (enuMarkers.MoveNext ())
			{
				RoundEventMarkerBase mib = enuMarkers.Current;
				mib.HandleDeviceButtonUpAction (eventArguments, eventType, ChartConstants.EmptyRect, false, bIsOutsideGraphArea, false);

				if (mib.CurrentState != UserInteractiveObject.InteractionState.Idle)
				{
					m_interaction.ActiveObject = mib;
					return true;
				}
			}

			if (DeviceButtonClickCheck (ObjectType.Axis, eventArguments, eventType, bIsOutsideGraphArea))
			{
				return true;
			}

			if (DeviceButtonClickCheck (ObjectType.Sectors, eventArguments, eventType, bIsOutsideGraphArea))
			{
				return true;
			}

			if (DeviceButtonClickCheck (ObjectType.Series, eventArguments, eventType, bIsOutsideGraphArea))
			{
				return true;
			}

			if (DeviceButtonClickCheck (ObjectType.Sectors, eventArguments, eventType, bIsOutsideGraphArea, false))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Return true to indicate that there was an object that handled this event and no 
		/// further processing should be done on this event.
		/// </summary>
		/// <param name="eventArguments">Event arguments.</param>
		/// <param name="eventType">Type of event.</param>
		protected virtual bool DeviceButtonClickCheck (ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool front = true)
		{
			return false;
		}





		/// <summary>
		/// Called before the device events are checked.
		/// </summary>
		protected virtual void UserDeviceCheckStarting ()
				{
				}

		/// <summary>
		/// Handles device moved events, such as hover over and mouse moves with button up.
		/// </summary>
		/// <remarks>Call your view's base HandleUserInteractiveDeviceMoved return if you do not handle this event.</remarks>
		/// <param name="eventArguments">Event arguments.</param>
		/// <param name="eventType">Type of event.</param>
		/// <returns>True to indicate that you handled this event. All objects in your view will also receive a DeviceMoved event.</returns>
		protected override bool UserInteractiveDeviceMoved (UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LanneRen chart)
		{
			UserDeviceCheckStarting ();

			if (m_ownerNode is null)
			{
				return false;
			}

			base.UserInteractiveDeviceMoved (eventArguments, eventType, chart);
			bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;

			Double2 queryLocation = m_owner.PointerLocation;

			int x = (int)queryLocation.X;
			int y = (int)queryLocation.Y;

			// A move to the same coordinate is ignored, which avoids repeated hover work.
			if (MoveOnSameCoordinate (x, y))
			{
				return false;
			}

			UserInteractiveObject objectHandled = null;

			if (m_zoomPanOperation == ZoomPanOperation.None)
			{
				if (m_interaction.ActiveObject is UserInteractiveObject uioMib)
				{
					if (uioMib.CurrentState != UserInteractiveObject.InteractionState.IdleOver &&
						uioMib.CurrentState != UserInteractiveObject.InteractionState.Idle &&
						uioMib.CurrentState != UserInteractiveObject.InteractionState.Release)
					{
						objectHandled = uioMib;

						if (HandleDeviceMoveAction (eventArguments, bIsOutsideGraphArea, uioMib))
						{
							return true;
						}

						m_interaction.ActiveObject = null;
					}
					else if (uioMib.CurrentState == UserInteractiveObject.InteractionState.Idle)
					{
						m_interaction.ActiveObject = null;
					}
				}

				if (m_owner.m_title.m_bVisible && m_owner.m_title.m_bUserInteraction && m_owner.m_title != objectHandled)
				{
					if (HandleDeviceMoveAction (eventArguments, bIsOutsideGraphArea, m_owner.m_title))
					{
						return true;
					}
				}

				if (HandleHorizontalScrollBarsDeviceMove (eventArguments, bIsOutsideGraphArea, objectHandled))
				{
					return true;
				}

				if (HandleVerticalScrollBarsDeviceMove (eventArguments, bIsOutsideGraphArea, objectHandled))
				{
					return true;
				}

				if (m_legendBox is not null)
				{
					m_legendBox.CheckBoxTarget = null;
					m_legendBox.TitleTarget = null;

					if (m_legendBox.m_bVisible && m_legendBox.m_bUserInteraction && m_legendBox != objectHandled)
					{
						bool bSomethingChanged = false;

						if (m_legendBox.LegendBoxTitleStateUpdateEnabled ())
						{
							bool bNonHorizontalFound = false;

							System.Collections.IEnumerator enm = get_enuSeries ();
							m_legendBox.EntryHovered = false;
							while (enm.MoveNext ())
							{
								DraggableObject legendBoxObject = ((DraggableObject)(enm.Current));
								IHighlightingItemInt highlightingObject = legendBoxObject as IHighlightingItemInt;
								LegendBoxObject legendBoxObjectV = legendBoxObject is ILegendBoxObjectContainer lboc ? lboc.GetLegendBoxObject () : null;
								bool bStateNew = false;
								if (legendBoxObject is not null && legendBoxObjectV is not null)
								{
									bool bStateOld = legendBoxObject.IsHighlighted;
									// Only the first legend entry under the pointer is
									// highlighted. Every later series is unhighlighted.
									if (!bNonHorizontalFound && legendBoxObjectV.IsMouseOverLegendEntry (x, y, m_legendBox, this))
									{
										if (highlightingObject is not null)
										{
											highlightingObject.SetHighlighted (true);
										}
										bSomethingChanged = true;
										bNonHorizontalFound = true;
									}
									else
									{
										if (highlightingObject is not null)
										{
											highlightingObject.SetHighlighted (false);
										}

									}
									bStateNew = legendBoxObject.IsHighlighted;
									if (bStateOld != bStateNew)
									{
										// The hardware flag follows the highlight only when its
										// state actually flipped.
										SetSeriesAsHardware (bStateNew, legendBoxObject);
										bSomethingChanged = true;
									}
								}
							}
							if (bNonHorizontalFound)
							{
								m_legendBox.PreviousState = m_legendBox.CurrentState;
								m_legendBox.EntryHovered = true;
								if (m_interaction.ActiveObject is null)
								{
									m_interaction.ActiveObject = m_legendBox;
								}
								m_legendBox.StateChanged = true;
								return true;
							}
						}

						// Highlights left from an earlier hover are cleared once the legend
						// returns to idle.
						if (m_legendBox.EntryHovered && m_legendBox.CurrentState == UserInteractiveObject.InteractionState.Idle)
						{
							System.Collections.IEnumerator enm = get_enuSeries ();
							while (enm.MoveNext ())
							{
								IHighlightingItemInt highlightingObject = ((DraggableObject)(enm.Current)) as IHighlightingItemInt;
                                if(highlightingObject is not null)
                                {
									highlightingObject.SetHighlighted (false);
								}
							   
							}
							m_legendBox.EntryHovered = false;
						}

						if (HandleDeviceMoveOnLegendBoxScrollBars (m_legendBox, eventArguments, bIsOutsideGraphArea))
						{
							if (bSomethingChanged)
							{
								m_legendBox.StateChanged = true;
							}
							return true;
						}

						if (HandleDeviceMoveAction (eventArguments, bIsOutsideGraphArea, m_legendBox))
						{
							if (bSomethingChanged)
							{
								m_legendBox.StateChanged = true;
							}
							return true;
						}
						else if (bSomethingChanged)
						{
							return true;
						}
					}
				}


				var annotations = GetAnnotations (true);
				foreach (AnnotationRound annotationRound in annotations)
				{
					if (annotationRound.m_bVisible && annotationRound != objectHandled)
					{
						if (HandleDeviceMoveAction (eventArguments, bIsOutsideGraphArea, annotationRound))
						{
							return true;
						}
					}
				}

				int nCountCache = m_viewSetCache.Count;
				if (0 < nCountCache)
				{
					for (int i = nCountCache - 1; 0 <= i; --i)
					{
						if (m_viewSetCache[i].Source is TitleBase)
						{
							TitleBase titleBase = m_viewSetCache[i].Source as TitleBase;
							if (titleBase.m_bVisible && titleBase != objectHandled)
							{
								if (HandleDeviceMoveAction (eventArguments, bIsOutsideGraphArea, titleBase))
								{
									return true;
								}
							}
						}
					}
				}

				nCountCache = m_viewCache.Count;
				if (0 < nCountCache)
				{
					for (int i = nCountCache - 1; 0 <= i; --i)
					{
						if (m_viewCache[i].Target is not null)
						{
							TitleBase titleRound = m_viewCache[i].Target as TitleBase;
							if (titleRound.m_bVisible && titleRound != objectHandled)
							{
								if (HandleDeviceMoveAction (eventArguments, bIsOutsideGraphArea, titleRound))
								{
									return true;
								}
							}
						}
					}
				}

				IEnumerator<RoundEventMarkerBase> enuMarkers = GetMarkers (true);
				while (enuMarkers.MoveNext ())
				{
					if (enuMarkers.Current != objectHandled)
					{
						if (HandleDeviceMoveAction (eventArguments, bIsOutsideGraphArea, enuMarkers.Current))
						{
							return true;
						}
					}
				}

				if (HandleDeviceMoved (ObjectType.Axis, eventArguments, bIsOutsideGraphArea, objectHandled))
				{
					return true;
				}

				if (HandleDeviceMoved (ObjectType.Sectors, eventArguments, bIsOutsideGraphArea, objectHandled))
				{
					return true;
				}

				if (HandleDeviceMoved (ObjectType.Series, eventArguments, bIsOutsideGraphArea, objectHandled))
				{
					return true;
				}

				if (HandleDeviceMoved (ObjectType.Sectors, eventArguments, bIsOutsideGraphArea, objectHandled, false))
				{
					return true;
				}
			}

			if (m_zoomPanOperation == ZoomPanOperation.RectangleZoom)
			{
				m_miStop = new PointInt (x, y);

				FreeZoomDrawData ();



				RectangleXYF rectInterest = new RectangleXYF (m_miStart.X, m_miStart.Y, m_miStop.X - m_miStart.X, m_miStop.Y - m_miStart.Y);
				FixRectOfInterest (ref rectInterest);

				PointFloatRD p1 = InternalExtensions.GetLocation (rectInterest);
				PointFloatRD p2 = InternalExtensions.GetBottomRight (rectInterest);

				float x1 = p1.X;
				float x2 = p2.X;

				float y1 = p1.Y;
				float y2 = p2.Y;

				// A zero-height drag gives no usable rectangle, so the preview is cleared and
				// nothing is drawn.
				if (y1 == y2)
				{
					m_rectMouseDownCombinedParts = RectangleRD.Empty;
					m_rectMouseMoveCombinedParts = RectangleRD.Empty;
					return true;
				}

				// A right-to-left drag draws a crossed zoom-out rectangle unless the options say
				// right-to-left also zooms in.
				bool bRightToLeft = m_miStart.X > m_miStop.X;

				var options = GetZoomPanOptions ();

				if (options.m_rightToLeftZoomAction != RightToLeftZoomActionRound.RectangleZoomIn && bRightToLeft)
				{
					PointFloatRD[] pointsToZoomOut = new PointFloatRD[]
					{   new PointFloatRD(x1, y1),
														new PointFloatRD(x2, y2),
														new PointFloatRD(x2, y1),
														new PointFloatRD(x1, y2)
					};

					PointFloatRD[] pointsToZoomOutMoveToZoomRectangle = new PointFloatRD[]
					                                                  {   new PointFloatRD(x1, y1),
					                                                      new PointFloatRD(x2, y1),
																		  new PointFloatRD(x2, y2),
					                                                      new PointFloatRD(x1, y2),
					                                                      new PointFloatRD(x1, y1)
					                                                  };

					FreeZoomDrawData ();

					m_pathGeomZoomOut = m_owner.m_rd.CreatePolyline (
						pointsToZoomOut,
						true,
						(float)options.m_zoomOutRectLine.m_dWidth,
						(DashPatternRD)options.m_zoomOutRectLine.m_enumPattern,
						options.m_zoomOutRectLine.m_iPatternScale,
						(AntiAliasingRD)options.m_zoomOutRectLine.m_enumAntiAliasing,
						options.m_zoomOutRectLine.m_colorRender.ToColorRD(),
						options.m_zoomOutRectLine.m_fCombinedThickness,
						true,
						false);


					m_pathGeomZoomRect = m_owner.m_rd.CreatePolyline (
						pointsToZoomOutMoveToZoomRectangle,
						false,
						(float)options.m_zoomOutRectLine.m_dWidth,
						(DashPatternRD)options.m_zoomOutRectLine.m_enumPattern,
						options.m_zoomOutRectLine.m_iPatternScale,
						(AntiAliasingRD)options.m_zoomOutRectLine.m_enumAntiAliasing,
						options.m_zoomOutRectLine.m_colorRender.ToColorRD(),
						options.m_zoomOutRectLine.m_fCombinedThickness,
						true,
						false);

					m_rectMouseDownCombinedParts = RectangleRD.Empty;


                    m_rectMouseMoveCombinedParts = new RectangleRD(pointsToZoomOutMoveToZoomRectangle[0].X, Math.Min(pointsToZoomOut[0].Y, pointsToZoomOut[1].Y),
																   pointsToZoomOut[1].X - pointsToZoomOut[0].X, Math.Abs(pointsToZoomOut[1].Y - pointsToZoomOut[0].Y));
				}
				else
				{
					Path.ClearPath(m_pathGeomZoomRect);
					m_rectMouseDownCombinedParts = new RectangleRD(x1, y1, x2 - x1, y2 - y1);
					m_rectMouseMoveCombinedParts = RectangleRD.Empty;

					m_pathGeomZoomRect = m_owner.m_rd.CreateRectangle(m_rectMouseDownCombinedParts, false,
						(float)options.m_zoomRectLine.m_dWidth,
						(DashPatternRD) options.m_zoomRectLine.m_enumPattern,
						options.m_zoomRectLine.m_iPatternScale,
						(AntiAliasingRD)options.m_zoomRectLine.m_enumAntiAliasing,
						options.m_zoomRectLine.m_colorRender.ToColorRD(),
						options.m_zoomRectLine.m_fCombinedThickness);
				}

				((IChartNodeInt)m_owner).ChartNodeChanged (this, this, 0, "");
				return true;
			}
			else if (m_zoomPanOperation == ZoomPanOperation.PanningProgress)
			{
				// Pan must be a delta amount, and the center must not be altered if they are just clicking.
				PointFloatRD ptDelta = new PointFloatRD ((float)x, (float)y) - m_panStartPoint;


				// The pan only starts once the pointer has moved at least m_iMousePanThreshold
				// pixels on either axis, so a plain click never shifts the center. After that,
				// m_bIsCenterMovement keeps the pan going even when the pointer returns inside the
				// threshold. Example: with a threshold of 3, a 2-pixel jitter does nothing, while
				// a 3-pixel move starts panning.
				if (m_bIsCenterMovement || Math.Abs (ptDelta.X) >= GetZoomPanOptions ().m_iMousePanThreshold || Math.Abs (ptDelta.Y) >= GetZoomPanOptions ().m_iMousePanThreshold)
				{
					m_bIsCenterMovement = true;

					// Get new center
					SetZoomCenter (ConvertPointToUserSurface (m_panStartCenter + ptDelta), true);

					HandleViewChanged ();

					return true;
				}
			}

			return false;
		}


		/// <summary>
		/// Handles events when devices are moved.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="eventArguments">Event arguments</param>
		/// <param name="bIsOutsideGraphArea">If device is outside graph area.</param>
		/// <param name="mibHandled">Interactive item to check</param>
		/// <returns></returns>
		protected virtual bool HandleDeviceMoved (ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
		{
			return false;
		}
		#region Current Sector Update
		/// <summary>
		/// Flag the properly series, but do not change the mouseovers. 
		/// </summary>
		/// <param name="bHardwareModeFlag"></param>
		/// <param name="sbcHighlightedSeries"></param>
		internal void SetSeriesAsHardware (bool bHardwareModeFlag, SeriesBaseRound sbcHighlightedSeries)
		{
			if (sbcHighlightedSeries is not null)
			{
				m_legendBox.SetSeriesAsHardware (bHardwareModeFlag, sbcHighlightedSeries);
			}
		}

		/// <summary>
		/// Flag the properly trace, but do not change the mouseovers. 
		/// </summary>
		/// <param name="bHardwareModeFlag">If true, highlight the series hardware.</param>
		/// <param name="dobHighlightedObject">Object we are highlighting.</param>
		private void SetSeriesAsHardware (bool bHardwareModeFlag, DraggableObject dobHighlightedObject)
		{
			if (dobHighlightedObject is not null)
			{
				m_legendBox.SetSeriesAsHardware (bHardwareModeFlag, dobHighlightedObject);
			}
		}
		#endregion
		/// <summary>
		/// Sets the legendbox to this value, disposing of the old value.
		/// </summary>
		/// <param name="value">New legend box.</param>
		protected void SetLegendBox (LegendBoxRound value)
		{
			// The old legend box is disposed only when it is being replaced by a different object.
			if (m_legendBox != value && m_legendBox is not null)
			{
				m_legendBox.Dispose ();
			}

			m_legendBox = value;

			if (m_legendBox is not null)
			{
				m_legendBox.AddReference (this);
			}

			ResetLegendBoxSize ();
		}

		internal bool SetViewInitializedDirty ()
		{
			// Applies a deferred margin change only once. The flag is cleared here as well as
			// inside HandleViewChanged.
			if (m_bSizingDirty)
			{
				HandleViewChanged ();
				m_bSizingDirty = false;

				return true;
			}
			else
			{
				return false;
			}
		}

		internal void SetMarginsChangedDirty ()
		{
			m_bSizingDirty = true;
		}

		internal void SetContentMaskDirty ()
		{
			m_bContentMaskDirty = true;
		}

		internal bool AxesStateDirty
		{
			get => m_bAxesStateDirty;
		}


		internal virtual void ResetAxesStateDirty ()
		{
			m_bAxesStateDirty = false;
        }

		internal virtual void ClearViewDirtyFlags ()
		{

			m_bZoomScaleDirty = false;
			m_bViewDirty = false;

		}
		/// <summary>
		/// Fixes the aspect ratio of the zoom rectangle and makes its size positive, or mirrors it about its start point.
		/// </summary>
		/// <param name="rect"></param>
		private void FixRectOfInterest (ref RectangleXYF rect)
		{
			FixAspectRatio (ref rect);
			if (!GetZoomPanOptions ().m_bRectangleZoomAboutOrigin)
			{
				if (rect.Width < 0)
				{
					rect.X = rect.X + rect.Width;
					rect.Width = -rect.Width;
				}
				if (rect.Height < 0)
				{
					rect.Y = rect.Y + rect.Height;
					rect.Height = -rect.Height;
				}
			}
			else
			{
				// When zooming about the origin, the start point is the center and the drag gives
				// half-extents. Example: start (100,100) with a size of (20,-10) becomes X 80, Y
				// 90, and a size of 40x20.
				float width = Math.Abs (rect.Width);
				float height = Math.Abs (rect.Height);

				rect.X -= width;
				rect.Y -= height;
				rect.Width = 2 * width;
				rect.Height = 2 * height;
			}
		}
		/// <summary>
		/// Fix an aspect ratio so that Width and Height have the same ratio as the graph size.
		/// </summary>
		/// <param name="rect"></param>
		/// <param name="center"></param>
		protected void FixAspectRatio (ref RectangleXYF rect, bool center = false)
		{
			// The rectangle is grown, never shrunk, to match the graph aspect ratio, and the sign
			// of each side is kept. A zero Height gives an infinite or NaN ratio.
			float ratio = GraphSize.X / GraphSize.Y;
			float widthToHeight = rect.Width / rect.Height;

			// Base height on the width.
			if (ratio > Math.Abs (widthToHeight))
			{
				// Example: with a ratio of 2 and a 10x-10 rectangle, the width becomes 20 and the
				// height stays -10.
				float newWidth = ratio * Math.Abs (rect.Height) * (rect.Width > 0 ? 1 : -1);
				float widthDiff = newWidth - rect.Width;
				rect.Width = newWidth;
				if (center)
				{
					rect.X -= widthDiff / 2.0f;
				}
			}
			else
			{
				// Base width on the height.
				float newHeight = Math.Abs (rect.Width) / ratio * (rect.Height > 0 ? 1 : -1);
				float heightDiff = newHeight - rect.Height;
				rect.Height = newHeight;
				if (center)
				{
					rect.Y -= heightDiff / 2.0f;
				}
			}
		}

		internal virtual bool LevelMarkersForMouseHit ()
		{
			return false;
		}

		internal void ImplementCursorState (UserInteractiveObject mibHandled)
		{
			bool bSpecialCaseHandled = false;

			if (m_zoomPanOperation == ZoomPanOperation.RectangleZoom)
			{
				SetChartCursor(MouseCursors.Cross);
				bSpecialCaseHandled = true;
			}

			if (!bSpecialCaseHandled && (m_zoomPanOperation == ZoomPanOperation.PanningProgress && m_bIsCenterMovement))
			{
				SetChartCursor(MouseCursors.Pan);
				bSpecialCaseHandled = true;
			}

			if (!bSpecialCaseHandled && mibHandled is null)
			{
				SetChartCursor(MouseCursors.Default);
			}
		}

		/// <summary>
		/// Get the marker points, function will return closest series level unless overriden in the view. Function will alter markerPoint if not null.
		/// </summary>
		/// <param name="queryPoint">Query point.</param>
		/// <param name="markerPoint">Closest marker point found.</param>
		/// <returns>True only if everything supported and something to show.</returns>
		internal virtual bool GetResultsLevelMarkerPoints (PointFloatRD queryPoint, ref PointFloatRD markerPoint)
		{
			List<SeriesBaseRound> series = GetSeries ();
			PointFloatRD tmp;
			PointFloatRD markerPointLowest = new PointFloatRD(float.NaN, float.NaN);
			double lowestDist = double.NaN;
			double tmpDist = double.NaN;
			bool bSomethingToReturn = false;

			foreach (SeriesBaseRound dobSeriesTemp in series)
			{
				if (dobSeriesTemp.AllowMarkerSnapping)
				{
					tmp = GetClosestMarkerPointFromSeries (queryPoint, dobSeriesTemp, out tmpDist);
					// The first snapping series always wins. After that, only a strictly closer
					// series replaces it, so ties keep the earlier series.
					if (double.IsNaN (lowestDist) || tmpDist < lowestDist)
					{

						lowestDist = tmpDist;
						markerPointLowest = tmp;
						bSomethingToReturn = true;
						seriesFound = dobSeriesTemp;
					}
				}
			}

			if (bSomethingToReturn)
			{
				markerPoint = markerPointLowest;

			}
			return bSomethingToReturn;
		}

		internal Path GetContentMask (AxisRoundBase axisToClip, bool innerAxis, bool outerAxis)
		{
			// The mask is cached until the center or view changes mark it dirty.
			if (!m_bContentMaskDirty && m_contentMask is not null)
			{
				return m_contentMask;
			}

			// Create a form that covers the content area.
			PointFloatRD[] myPT = null;
			RectangleRD myRS = default (RectangleRD);
			double dOuterRadiusPixel;
			double dInnerRadiusPixel;

			if (axisToClip is AxisPolar)
			{
				if (!innerAxis && outerAxis)
				{
					// For an outer polar axis only, the ring radius is the axis offset times the
					// inner-circle percentage divided by 200, which is half of that percentage
					// share.
					dOuterRadiusPixel = ((AxisPolar)axisToClip).m_dOffset * ((AxisPolar)axisToClip).InnerCircleRadiusPercentage / 200;
					dInnerRadiusPixel = dOuterRadiusPixel;
				}
				else
				{
					dOuterRadiusPixel = this.m_dContentDiameterPx / 2;
					dInnerRadiusPixel = outerAxis ? (this.m_dContentDiameterPx / 2) - ((((AxisPolar)axisToClip).m_dOffset * ((AxisPolar)axisToClip).InnerCircleRadiusPercentage / 200)) : dOuterRadiusPixel;
				}
			}
			else
			{
				dOuterRadiusPixel = m_dContentDiameterPx / 2;
				dInnerRadiusPixel = dOuterRadiusPixel;
			}

			m_owner.m_rd.CreateRing (
				m_mfCurrCenter,
				0,
				Math.PI * 2,
				0,
				0,
				dOuterRadiusPixel,
				ColorRD.White,
				ColorRD.White,
				dInnerRadiusPixel,
				ref myPT,
				ref myRS,
				ref m_contentMask);

			m_bContentMaskDirty = false;
			return m_contentMask;
		}

		/// <summary>
		/// Sets the painting bounds to the view's painting area and returns the previous bounds.
		/// </summary>
		/// <returns>The previous painting bounds.</returns>
		internal RectangleRD GetContentAreaBoundsOld()
		{
			if (m_owner is null || m_owner.m_rd is null)
			{
				return RectangleRD.Empty;
			}

			IRenderingEngine rd = m_owner.m_rd;

			RectangleRD prev = rd.GetPaintingBounds ();

			RectangleRD tmp = m_rectPaintingAreaBoundsDip;

            rd.SetPaintingBounds(tmp); // *** Overwrites the bounds. 

			return prev;
		}

		/// <summary>
		/// Restores painting area bounds
		/// </summary>
		internal void SetContentAreaBoundsOld (RectangleRD rect)
		{
			if (m_owner is null || m_owner.m_rd is null)
			{
				return;
			}

			m_owner.m_rd.SetPaintingBounds (rect); // *** Overwrites the bounds. 
		}

		public override string ToString ()
		{
			return "Round view";
		}


		#region public automation functions

		/// <summary>
		/// Returns the center of the chart (origin point) in absolute pixels, and the radius of the chart in pixels.
		/// These values are also regenerated when the RenderDataGenerated event occurs because this information (center
		/// or radius) may have changed.
		/// </summary>
		/// <param name="diameter">Diameter of the chart (not including the negative magnitudes).</param>
		/// <param name="centerX">X coordinate of the center.</param>
		/// <param name="centerY">Y coordinate of the center.</param>
		/// <returns>true if the chart has been constructed, false otherwise.</returns>
		public bool GetChartDiameterAndCenter (out int diameter, out int centerX, out int centerY)
		{
			diameter = 0;
			centerX = 0;
			centerY = 0;

			if (m_owner is null)
			{
				return false;
			}

			diameter = (int)this.m_dPixelDiameter;
			centerX = (int)this.m_mfCurrCenter.X;
			centerY = (int)this.m_mfCurrCenter.Y;


			return true;
		}
		#endregion

		#region members

		#region public methods
		/// <summary>
		///  Zoom the chart, from the start point to the stop point.
		/// </summary>
		/// <param name="startX">Starting point X, in absolute pixels.</param>
		/// <param name="startY">Starting point Y, in absolute pixels.</param>
		/// <param name="stopX">Ending point X, in absolute pixels.</param>
		/// <param name="stopY">Ending point Y, in absolute pixels.</param>
		[Description ("Zoom the chart in or out.")]
		public void Zoom (int startX, int startY, int stopX, int stopY)
		{
            if (m_pathGeomZoomRect is not null)
            {
            	m_pathGeomZoomRect.Dispose();
				m_pathGeomZoomRect = null;
            }

			if (m_pathGeomZoomOut is not null)
			{
				m_pathGeomZoomOut.Dispose();
				m_pathGeomZoomOut = null;
			}


			// The debug flag bit 128 turns rectangle zoom off completely. The preview paths are
			// already freed at this point.
			if ((ViewBase.GetDebugFlags (27) & 128) != 0)
			{
				// Don't get zoomed!
				return;
			}

			ZoomPanOptionsRound options = GetZoomPanOptions ();

			if (m_owner is null || options is null || options.m_rectangleZoomingThreshold is null)
			{
				return;
			}


			bool bSilentMode = false;
			bool addPreviousCenterAndZoomToStack = true;

			// Validate startPoint and endPoint.
			if (Math.Abs (startX - stopX) > options.m_rectangleZoomingThreshold.m_iX &&
				Math.Abs (startY - stopY) > options.m_rectangleZoomingThreshold.m_iY)
			{
				RectangleXYF rectInterest = new RectangleXYF (startX, startY, stopX - startX, stopY - startY);
				FixRectOfInterest (ref rectInterest);
				bool doRectangleZoom = false;

				RightToLeftZoomActionRound rightToLeftZoomAction = options.m_rightToLeftZoomAction;

				if (stopX < startX && rightToLeftZoomAction != RightToLeftZoomActionRound.RectangleZoomIn)
				{
					if (rightToLeftZoomAction == RightToLeftZoomActionRound.PopFromZoomStack)
					{
						// The top of the stack can hold the very state being shown, for example
						// right after a zoom pushed it. In that case one more pop is needed to
						// reach the previous view. If the stack then runs empty, the code falls
						// back to the labels area.
						if (m_stackZoomStates.Count > 0)
						{
							bool popStack = true;
							ZoomState state = m_stackZoomStates.Pop ();
							if (state.m_pucActualCenter.X == m_pucZoomCenter.X && state.m_pucActualCenter.Y == m_pucZoomCenter.Y && state.m_dZoomScale == m_dZoomScale)
							{
								// if we haven't zoomed in and out. do it again
								if (m_stackZoomStates.Count > 0)
								{
									state = m_stackZoomStates.Pop ();
								}
								else
								{
									rightToLeftZoomAction = RightToLeftZoomActionRound.ZoomToLabelsArea;
									popStack = false;
								}
							}

							if (popStack)
							{
								lock (m_owner.ViewLock) { m_owner.ViewChangeLevel++; }

								if (bSilentMode | SetZoomCenter (state.m_pucActualCenter, false) | SetZoomScale (state.m_dZoomScale, true))
								{
									HandleViewChanged ();
								}

								lock (m_owner.ViewLock) { m_owner.ViewChangeLevel--; }
							}
						}
						else
						{
							rightToLeftZoomAction = RightToLeftZoomActionRound.ZoomToLabelsArea;
						}

						// Popping must not push the current state again, or the next right-to-left
						// drag would return here.
						addPreviousCenterAndZoomToStack = false;
					}

					if (rightToLeftZoomAction == RightToLeftZoomActionRound.DefaultSettings)
					{
						ZoomToFit (ZoomAreaRound.DefaultSettings);
					}

					if (rightToLeftZoomAction == RightToLeftZoomActionRound.ZoomToLabelsArea)
					{
						ZoomToLabelsArea ();
					}
					else if (rightToLeftZoomAction == RightToLeftZoomActionRound.ZoomToData)
					{
						ZoomToLines ();
					}
					else if (rightToLeftZoomAction == RightToLeftZoomActionRound.RectangleZoomIn)
					{
						doRectangleZoom = true;
					}
					else if (rightToLeftZoomAction == RightToLeftZoomActionRound.ZoomOut)
					{
						if (SetZoomScale ((float)(m_dZoomScale * (1.0 / options.ZoomFactor)), true))
						{
							HandleViewChanged ();
						}

					}
				}
				else if (stopX > startX)
				{
					doRectangleZoom = true;
				}

				if (doRectangleZoom)
				{
					SetCenterAndZoomScaleForRect (rectInterest);
				}
				
				if (addPreviousCenterAndZoomToStack)
				{
					// Save center and zoom scale states.
					m_stackZoomStates.Push (new ZoomState () { m_pucActualCenter = CopyCenter (m_pucZoomCenter), m_dZoomScale = (float)m_dZoomScale });
				}
			}
		}

		/// <summary>
		///  Zooms the chart by given factor to given point.
		/// </summary>
		/// <param name="zoomCenterCoord">Position to zoom to.</param>
		/// <param name="zoomFactor">Zoomfactor to use, greater than 1.0 will zoom in and less than 1.0 will zoom out.</param>
		/// <param name="UseDIP">Whether the position is given in device independent pixels.</param>
		public void ZoomByFactor (PointInt zoomCenterCoord, float zoomFactor, bool UseDIP = true)
		{
			// Convert to PointUnitCircle
			PointUnitCircle zoomCenter = CoordsToUCValue (new PointFloat (zoomCenterCoord.X, zoomCenterCoord.Y), UseDIP);

			ZoomToPointZoom (zoomCenter, zoomFactor);
		}

		/// <summary>
		/// Zooms the chart.
		/// </summary>
		/// <param name="zoomArea">Zoom level to use.</param>
		public void ZoomToFit (ZoomAreaRound zoomArea = ZoomAreaRound.Data)
		{
			switch (zoomArea)
			{
			case ZoomAreaRound.Data:
				ZoomToLines ();
				break;
			case ZoomAreaRound.LabelsArea:
				ZoomToLabelsArea ();
				break;
			case ZoomAreaRound.DefaultSettings:
				if (CenterAndZoomToDefault ())
				{
					HandleViewChanged ();
				}
				break;
			default:
				ReportMessage (MessageSeverity.Warning, MessageType.MissingImplementation, "Zoom mode not supported.", null);
				break;
			}
		}

		private void ZoomToLines ()
		{
			RectangleXYF rect = this.GetDataBounds ();

			FixAspectRatio (ref rect, true);

			this.SetCenterAndZoomScaleForRect (rect);
		}

		public void ZoomToLabelsArea ()
		{
			bool bRetVal = false;
			PointFloatRD marginDiameters = InternalExtensions.ToPointFloat (this.GetZoomPadding ());

            // The new scale makes the chart fill the painting area less the zoom padding, relative
            // to the natural diameter. Example: 400 px available over a 400 px natural diameter
            // gives scale 1.
            double dNewZoomScale = Math.Min (m_rectPaintingAreaBoundsDip.Size.Width - marginDiameters.X, m_rectPaintingAreaBoundsDip.Size.Height - marginDiameters.Y) / (double)m_fDiameterNaturalPx;
			double dChartRadiusNew = CalcRadius (dNewZoomScale);

			PointFloatRD delta = InternalExtensions.GetCenter (m_rectPaintingAreaBoundsDip) - InternalExtensions.GetCenter (m_rectCurConBndsDip);
			// Y is flipped because pixel Y grows downward while unit-circle Y grows upward.
			delta.Y *= -1;

			PointFloatRD p2 = delta / (float)dChartRadiusNew;

			bRetVal |= SetZoomScale ((float)dNewZoomScale, true);

			SetZoomCenter (new PointUnitCircle(InternalExtensions.ToDouble2 (p2)), true);
		}

		protected double CalcRadius (double zoomFactor, AxisRoundBase axis)
		{
			double diameter = m_fDiameterNaturalPx * zoomFactor;


			return axis.GetDataBoundInPixels (diameter) / 2;
		}
		#endregion

		#region events
		/// <summary>
		/// The delegate to use for handlers that receive the BeforePanning event.
		/// </summary>
		[Description ("The delegate to use for handlers that receive the BeforePanning event.")]
		public delegate void BeforePanningEventHandler (object sender, BeforePanningRoundEventArgs e);

		/// <summary>
		/// The delegate to use for handlers that receive the BeforeZooming event.
		/// </summary>
		[Description ("The delegate to use for handlers that receive the BeforeZooming event.")]
		public delegate void BeforeZoomingEventHandler (object sender, BeforeZoomingRoundEventArgs e);

		/// <summary>
		/// The delegate to use for handlers that receive the Panned event.
		/// </summary>
		[Description ("The delegate to use for handlers that receive the Panned event.")]
		public delegate void PannedEventHandler (object sender, PannedRoundEventArgs e);

		/// <summary>
		/// The delegate to use for handlers that receive the Zoomed event.
		/// </summary>
		[Description ("The delegate to use for handlers that receive the Zoomed event.")]
		public delegate void ZoomedEventHandler (object sender, ZoomedRoundEventArgs e);

		/// <summary>
		///  Zooming is about to start.
		/// </summary>
		[Category ("Chart")]
		[Description ("Zooming is about to start.")]
		[field: NonSerialized]
		public new event BeforeZoomingEventHandler BeforeZooming;

		/// <summary>
		///  Zooming has ended.
		/// </summary>
		[Category ("Chart")]
		[Description ("Zooming has ended.")]
		[field: NonSerialized]
		public new event ZoomedEventHandler Zoomed;

		/// <summary>
		///  Panning is about to start.
		/// </summary>
		[Category ("Chart")]
		[Description ("Panning is about to start.")]
		[field: NonSerialized]
		public new event BeforePanningEventHandler BeforePanning;

		/// <summary>
		///  Panning has ended.
		/// </summary>
		[Category ("Chart")]
		[Description ("Panning has ended.")]
		[field: NonSerialized]
		public new event PannedEventHandler Panned;

		/// <summary>
		/// Fires the BeforePanning Event.
		/// </summary>
		/// <param name="NewCenter">New chart center point.</param>
		/// <returns>BeforePanning eventargs' state of Cancel.</returns>
		protected virtual bool FireBeforePanningEvent (PointUnitCircle NewCenter)
		{
			if (BeforePanning is not null)
			{
				BeforePanningRoundEventArgs eventArgs = new BeforePanningRoundEventArgs ()
				{
					Cancel = false,
					NewValue = NewCenter,
					OldValue = CopyCenter (m_pucZoomCenter)
				};

				this.BeforePanning (this, eventArgs);
				return eventArgs.Cancel;
			}
			return false;
		}

		/// <summary>
		/// Fires the Panned event.
		/// </summary>
		/// <param name="OldCenter">Previous chart center point.</param>
		/// <returns>Panned eventargs' state of CancelRender.</returns>
		protected virtual bool FirePannedEvent (PointUnitCircle OldCenter)
		{
			if (Panned is not null)
			{
				PannedRoundEventArgs eventArgs = new PannedRoundEventArgs ()
				{
					CancelRendering = false,
					NewValue = CopyCenter (m_pucZoomCenter),
					OldValue = OldCenter
				};

				this.Panned (this, eventArgs);
				return eventArgs.CancelRendering;
			}
			return false;
		}

		/// <summary>
		/// Fires the BeforeZooming event.
		/// </summary>
		/// <param name="NewScale">New zoom scale.</param>
		/// <returns>BeforeZooming eventargs' state of Cancel.</returns>
		protected virtual bool FireBeforeZoomingEvent (float NewScale)
		{
			if (BeforeZooming is not null)
			{
				BeforeZoomingRoundEventArgs eventArgs = new BeforeZoomingRoundEventArgs ()
				{
					Cancel = false,
					NewValue = NewScale,
					OldValue = (float)ZoomScale
				};

				this.BeforeZooming (this, eventArgs);
				return eventArgs.Cancel;
			}
			return false;
		}

		/// <summary>
		/// Fires the Zoomed event.
		/// </summary>
		/// <param name="OldScale">Previous zoom scale.</param>
		/// <returns>Zoomed eventargs' state of CancelRender.</returns>
		protected virtual bool FireAfterZoomingEvent (float OldScale)
		{
			if (Zoomed is not null)
			{
				ZoomedRoundEventArgs eventArgs = new ZoomedRoundEventArgs ()
				{
					CancelRendering = false,
					NewValue = (float)ZoomScale,
					OldValue = OldScale
				};

				this.Zoomed (this, eventArgs);
				return eventArgs.CancelRendering;
			}
			return false;
		}
		#endregion

		internal void SetFirstMousePoint (float newX, float newY)
		{
			m_panStartCenter = m_mfCurrCenter;
			m_bIsCenterMovement = false;
			// Starts a pan that is driven from outside. The coordinates passed in are not used.
			// The center is captured as the start point instead.
			m_zoomPanOperation = ZoomPanOperation.PanningProgress;
		}

		internal void SetPanningShift (float shiftX, float shiftY)
		{

			// Uses the same threshold rule as mouse panning. The shift is measured from the start
			// point, not from the previous event.
			if (m_bIsCenterMovement ||
								Math.Abs (shiftX) >= GetZoomPanOptions ().m_iMousePanThreshold ||
								Math.Abs (shiftY) >= GetZoomPanOptions ().m_iMousePanThreshold)
			{
				m_bIsCenterMovement = true;

				PointFloatRD ptDelta = new PointFloatRD (shiftX, shiftY);

				// Pan must be a delta amount, and the center must not be altered if they are just clicking.
				PointUnitCircle userPoint = (ConvertPointToUserSurface (m_panStartCenter + ptDelta));

				SetZoomCenter (userPoint, true);

				HandleViewChanged ();
			}
		}

		/// <summary>
		///  The Zoom scale, 1.0, if not zoomed.
		/// </summary>
		[Category ("Chart")]
		[Description ("Current zooming level.")]
		public double ZoomScale
		{
			get => m_dZoomScale;
			set
			{
				if (m_dZoomScale != value)
				{
					if (SetZoomScale (value, true))
					{
						HandleViewChanged ();
					}

					if (m_bViewDirty)
					{
						// A change notification is sent when the view became dirty, even if a
						// handler cancelled the zoom.
						ChartNodeChanged (this, this, 0, null);
					}
				}
			}
		}


		private static PointUnitCircle CopyCenter (PointUnitCircle source)
		{
			PointUnitCircle copy = new PointUnitCircle (0, 0, null);
			copy.SetValues (source);
			return copy;
		}

		private struct ZoomState
		{
			public PointUnitCircle m_pucActualCenter;
			public float m_dZoomScale;
		}
		#endregion


	}
}
