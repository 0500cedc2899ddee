/*
 * Acts as the abstract base for polar chart views on top of the round view. It holds sectors,
 * polar point-line series, area series, event markers, annotations, a legend box and zoom/pan
 * options as dependency properties. Their change callbacks copy each new value into an internal
 * field, make the view the collection's parent, attach the items and set update bits. Attach, axis
 * notifications and the mouse-button and move overrides then walk these fields, with sectors
 * tested from the last index down. Count fields kept between calls detect added or removed items,
 * and the geometry helpers work out auto-fit bounds, nearest points and wheel zoom or pan on an
 * amplitude axis.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using ElvaRo.Controls.SPI;
using ElvaRo.DataModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.GraphicsCore.Helpers;
using ElvaRo.WPF.ChartingMVVM.SeriesCartesian;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;

using Int = ElvaRo.PropertyEditorAttributes.IntegerAttribute;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPolar
{
#pragma warning disable 1591

	/// <summary>
	/// Polar chart view base class.
	/// </summary>
	[Serializable()]
	[System.ComponentModel.Description("Polar chart view's base class.")]
	public abstract class ViewPolarBase : Views.ViewRound.ViewRoundBase
	{
				
		#region public dependency properties

		/// <summary>
		/// Has a null default, and Sectors_Change stores a non-null new value in m_listSectors
		/// unchanged, so m_listSectors can be null and readers check it.
		/// </summary>
		public static readonly DependencyProperty SectorsProperty =
			DependencyProperty.Register("Sectors", typeof(SectorCollection), typeof(ViewPolarBase),
			new PropertyMetadata(null, Sectors_Change));
		/// <summary>
		/// On a change to null, PointLineSeries_Change puts a fresh empty collection in
		/// m_listPolarLineSeries while the property itself stays null.
		/// </summary>
		public static readonly DependencyProperty PointLineSeriesProperty =
			DependencyProperty.Register("PointLineSeries", typeof(PointLineSeriesPolarCollection), typeof(ViewPolarBase),
			new PropertyMetadata(null, PointLineSeries_Change));		
		/// <summary>
		/// Works like PointLineSeries, and AreaSeries_Change also rebuilds descriptions after the
		/// swap.
		/// </summary>
		public static readonly DependencyProperty AreaSeriesProperty =
			DependencyProperty.Register("AreaSeries", typeof(AreaSeriesPolarCollection), typeof(ViewPolarBase),
			new PropertyMetadata(null, AreaSeries_Change));
		/// <summary>
		/// Markers_Change disposes the items of the current internal marker list before it takes
		/// the new collection.
		/// </summary>
		public static readonly DependencyProperty MarkersProperty =
			DependencyProperty.Register("Markers", typeof(PolarEventMarkerCollection), typeof(ViewPolarBase),
			new PropertyMetadata(null, Markers_Change));
		/// <summary>
		/// Annotations_Change keeps m_listAnnotations non-null once a value has been set, by
		/// storing an empty collection when null is assigned.
		/// </summary>
		public static readonly DependencyProperty AnnotationsProperty =
			DependencyProperty.Register("Annotations", typeof(AnnotationPolarCollection), typeof(ViewPolarBase),
			new PropertyMetadata(null, Annotations_Change));
		/// <summary>
		/// CreateLegendBox writes this property through SetCurrentValue after it builds a new
		/// LegendBoxPolar.
		/// </summary>
		public static readonly DependencyProperty LegendBoxProperty =
			DependencyProperty.Register("LegendBox", typeof(LegendBoxPolar), typeof(ViewPolarBase),
			new PropertyMetadata(null, LegendBox_Change));
		/// <summary>
		/// ZoomPanOptions_Change passes the new value to SetZoomPanOptions, which disposes the
		/// options object it replaces.
		/// </summary>
		public static readonly DependencyProperty ZoomPanOptionsProperty =
			DependencyProperty.Register("ZoomPanOptions", typeof(ZoomPanOptionsPolar), typeof(ViewPolarBase),
			new PropertyMetadata(null, ZoomPanOptions_Change));


		#endregion


		#region public properties

		/// <summary>
		/// Gets or sets sector list. This is a dependency property.
		/// </summary>
		[System.ComponentModel.Category("Chart")]
		[System.ComponentModel.Description("Gets or sets sector list. This is a dependency property.")]
		public SectorCollection Sectors
		{
			get
			{
				return (SectorCollection)GetValue(SectorsProperty);
			}
			set
			{
				SetValue(SectorsProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets polar point line series list. This is a dependency property.
		/// </summary>
		[System.ComponentModel.Category("Chart")]
		[System.ComponentModel.Description("Gets or sets polar point line series list. This is a dependency property.")]
		public PointLineSeriesPolarCollection PointLineSeries
		{
			get
			{
				return (PointLineSeriesPolarCollection)GetValue(PointLineSeriesProperty);
			}
			set
			{
				SetValue(PointLineSeriesProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets polar area series list. This is a dependency property.
		/// </summary>
		[System.ComponentModel.Category("Chart")]
		[System.ComponentModel.Description("Gets or sets polar area series list. This is a dependency property.")]
		public AreaSeriesPolarCollection AreaSeries
		{
			get
			{
				return (AreaSeriesPolarCollection)GetValue(AreaSeriesProperty);
			}
			set
			{
				SetValue(AreaSeriesProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets polar markers. This is a dependency property. 
		/// </summary>
		[System.ComponentModel.Category("Chart")]
		[System.ComponentModel.Description("Gets or sets polar markers. This is a dependency property. ")]
		public PolarEventMarkerCollection Markers
		{
			get
			{
				return (PolarEventMarkerCollection)GetValue(MarkersProperty);
			}
			set
			{
				SetValue(MarkersProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets annotations list. This is a dependency property.
		/// </summary>
		[System.ComponentModel.Category("Chart")]
		[System.ComponentModel.Description("Gets or sets annotations list. This is a dependency property.")]
		public AnnotationPolarCollection Annotations
		{
			get
			{
				return (AnnotationPolarCollection)GetValue(AnnotationsProperty);
			}
			set
			{
				SetValue(AnnotationsProperty, value);
			}
		}
		
		/// <summary>
		/// Gets or sets legend box. Shows description of series. This is a dependency property.
		/// </summary>
		[System.ComponentModel.Category("Chart")]
		[System.ComponentModel.Description("Gets or sets legend box. Shows description of series. This is a dependency property.")]
		public LegendBoxPolar LegendBox
		{
			get
			{
				return (LegendBoxPolar)GetValue(LegendBoxProperty);
			}
			set
			{
				SetValue(LegendBoxProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets zoom, pan and auto-fit options. This is a dependency property.
		/// </summary>
		[System.ComponentModel.Category("Chart")]
		[System.ComponentModel.Description("Gets or sets zoom, pan and auto-fit options. This is a dependency property.")]
		public ZoomPanOptionsPolar ZoomPanOptions
		{
			get
			{
				return (ZoomPanOptionsPolar)GetValue(ZoomPanOptionsProperty);
			}
			set
			{
				SetValue(ZoomPanOptionsProperty, value);
			}
		}

		#endregion public properties


		// members - private serialization values
		[NonSerialized] private int iPreviousCountPointLineSeries;
		/// <summary>
		/// These counts remember collection sizes from the previous AnyPointLineSeriesCountChanged
		/// call, so a difference there means items were added or removed.
		/// </summary>
		[NonSerialized] private int iPreviousCountAreaSeries;
		[NonSerialized] private int iPreviousCountSectors;
		/// <summary>
		/// Attach uses this separate sector count, so its legend refresh does not depend on
		/// AnyPointLineSeriesCountChanged, and ClonePrivates copies it to clones.
		/// </summary>
		private int m_iPreviousTimerSectorCount;

		// protected members
		protected ZoomPanOptionsPolar m_zoomPanOptions;

		// internal members
		internal SectorCollection m_listSectors;
		/// <summary>
		/// Both lists start as empty collections, and their change callbacks swap null for an empty
		/// collection, so GetDataBounds reads Count on them without a null check.
		/// </summary>
		internal PointLineSeriesPolarCollection m_listPolarLineSeries = new PointLineSeriesPolarCollection();
		internal AreaSeriesPolarCollection m_listAreaSeriesPolar = new AreaSeriesPolarCollection();
		/// <summary>
		/// These stay null until Construct or a property assignment sets them, so each use checks
		/// for null.
		/// </summary>
		internal PolarEventMarkerCollection m_listEventMarkers;
		internal AnnotationPolarCollection m_listAnnotations;




		#region constructors


		/// <summary>
		/// Polar Chart view constructor.
		/// </summary>
		internal ViewPolarBase() : base()
		{
		}

		/// <summary>
		/// Polar chart view constructor with parent View as parameter.
		/// </summary>
		/// <param name="parent"> Parent View object. </param>
		internal ViewPolarBase(LanneRen parent) : base(parent)
		{
		}

				
		/// <summary>
		/// Each assignment goes through its dependency property, so the matching change callback
		/// wires that collection to this view before base.Construct runs.
		/// </summary>
		protected override void Construct()
		{
			Annotations = new AnnotationPolarCollection();
			AreaSeries = new AreaSeriesPolarCollection();
			PointLineSeries = new PointLineSeriesPolarCollection();
			Sectors = new SectorCollection();
			Markers = new PolarEventMarkerCollection();
			base.Construct();
		}

		#endregion constructors




		#region internal methods

		/// <summary>
		/// Attach the content of the ChildObjectCollections and as well as the collections, themselves to the View.
		/// </summary>
		internal override bool Attach(IChartNodeInt parent)
		{			
			// Attach starts from the base result and ORs in each child's Attach result, so one
			// child reporting true makes the whole call report that an update is needed.
			bool iNewUpdateNeeds = base.Attach(parent);
			
			if (m_zoomPanOptions != null)
				iNewUpdateNeeds |= m_zoomPanOptions.Attach(this);
			
			foreach (AreaSeriesPolar iAreaSeries in m_listAreaSeriesPolar)
			{
				if (iAreaSeries != null)
					iNewUpdateNeeds |= iAreaSeries.Attach(this);
			}
			foreach (PointLineSeriesPolar iPointLineSeries in m_listPolarLineSeries)
			{
				if (iPointLineSeries != null)
					iNewUpdateNeeds |= iPointLineSeries.Attach(this);
			}

			// added for sectors
			if (m_listSectors != null)
				foreach (Sector iSector in m_listSectors)
				{
					if (iSector != null)
						iNewUpdateNeeds |= iSector.Attach(this);
				}
			
			// handle adding new sector - get legendbox to resize itself
			if (m_listSectors != null && m_listSectors.Count != m_iPreviousTimerSectorCount)
			{
				// This runs only when the sector count differs from the count seen on the last
				// pass. For example, adding a third sector to two gives 3 != 2, so descriptions
				// are rebuilt and the legend box is updated if it is visible.
				UpdateDescriptions(false);
				if (m_legendBox != null && m_legendBox.m_bVisible)
					UpdateLegendBox();
				
				// Storing the count here means the next Attach with the same number of sectors
				// skips the refresh.
				m_iPreviousTimerSectorCount = m_listSectors.Count;
			}

			if (m_listEventMarkers != null)
			{
				foreach (PolarEventMarker iPolarEventMarker in m_listEventMarkers)
				{
					if (iPolarEventMarker != null)
						iNewUpdateNeeds |= iPolarEventMarker.Attach(this);
				}
			}
				
			return iNewUpdateNeeds;
		}


		/// <summary>
		/// Child objects are disposed only when disposing is true, but all references are cleared
		/// in both cases before the base class disposes.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) // Do not do this on non calling from Dispose
			{	
				if (m_listAreaSeriesPolar != null)
					GeomOps.dispose<AreaSeriesPolar>(m_listAreaSeriesPolar);
				if (m_listPolarLineSeries != null)
					GeomOps.dispose<PointLineSeriesPolar>(m_listPolarLineSeries);
				if (m_listEventMarkers != null)
					GeomOps.dispose<PolarEventMarker>(m_listEventMarkers);
				if (m_listSectors != null)
					GeomOps.dispose<Sector>(m_listSectors);
				if (m_listAnnotations != null)
					GeomOps.dispose<AnnotationPolar>(m_listAnnotations);
				if (m_zoomPanOptions != null)
					m_zoomPanOptions.Dispose();
			}
						
			m_zoomPanOptions = null;
			m_listSectors = null;
			m_listEventMarkers = null;
			m_listPolarLineSeries = null;
			m_listAreaSeriesPolar = null;
			m_listAnnotations = null;
			
			base.Dispose(disposing);
		}


		internal override void ViewPreCalculateAxisOffsets()
		{
			// Every sector recalculates its values after the base has done its axis offset work.
			base.ViewPreCalculateAxisOffsets();
			
			//systems of sectors
			if (m_listSectors != null)
				foreach (Sector iSector in m_listSectors)
					iSector.CalculateSectorValues();
		}


		protected override void FreeZoomDrawData()
		{
			base.FreeZoomDrawData();
		}


		/// <summary>
		/// Disposes any previous legend box, then uses SetCurrentValue to show the new one in the
		/// property without replacing its value source.
		/// </summary>
		protected override void CreateLegendBox()
		{
			if (m_legendBox != null) { m_legendBox.Dispose(); }
			m_legendBox = new LegendBoxPolar(this);
			SetCurrentValue(LegendBoxProperty, m_legendBox);
		}


		/// <summary>
		/// SetCurrentValue fires ZoomPanOptions_Change. Since m_zoomPanOptions already holds the
		/// new object, the equality check in SetZoomPanOptions makes that call do nothing, and the
		/// fresh object is not disposed there.
		/// </summary>
		protected override void CreateZoomPanOptions()
		{
			if (m_zoomPanOptions != null) { m_zoomPanOptions.Dispose(); }
			m_zoomPanOptions = new ZoomPanOptionsPolar(this);
			SetCurrentValue(ZoomPanOptionsProperty, m_zoomPanOptions);
		}


		/// <summary>
		/// Disposes the options object being replaced, as this view owns it, then attaches the new
		/// one and ignores Attach's result. Passing the current object again does nothing.
		/// </summary>
		protected void SetZoomPanOptions(ZoomPanOptionsPolar value)
		{
			if (value != m_zoomPanOptions)
			{
				if (m_zoomPanOptions != null) { m_zoomPanOptions.Dispose(); }
				m_zoomPanOptions = value;
				if (m_zoomPanOptions != null)
					m_zoomPanOptions.Attach(this);
			}
		}


		/// <summary>
		/// Reacts to flag bits in iDeltaFlag. Bit 128 from an AxisRoundBase refreshes the mouse
		/// points of the sectors whose Axis is that same object. Bit 16 or 64 from any source makes
		/// every sector recalculate. Bit 32 from a Sector refreshes only that sector. A flag of 144
		/// (128 + 16) from an axis runs both of the first two steps, and the base always runs last.
		/// </summary>
		internal override void AReceiveNotification(Object source, Object information, uint iDeltaFlag, string sUndoRedoInfo)
		{
			if (source is AxisRoundBase && (iDeltaFlag & 128u) == 128u && m_listSectors != null)
			{
				foreach (Sector iSector in m_listSectors)
				{
					if (iSector.Axis == source)
						iSector.UpdateMousePoints();
				}
			}
			
			// whenever axis changes we need to get new series points 
			if (((iDeltaFlag & 16u) == 16u) || ((iDeltaFlag & 64u) == 64u))
			{
				if (m_listSectors != null)
				foreach (Sector iSector in m_listSectors)
				{
					iSector.CalculateSectorValues();
				}
			}
			
			// changes in sector values (for example sector center value)
			if (source is Sector && (iDeltaFlag & 32u) == 32u)
				((Sector)source).UpdateMousePoints();
			
			base.AReceiveNotification(source, information, iDeltaFlag, sUndoRedoInfo);
		}


		#region device action functions

		/// <summary>
		/// Only a LegendBoxRound item inside m_legendBox's bounds, edges included, is checked here
		/// against the sectors. If a sector claims the press, the method returns true at once and
		/// the base handler is skipped; otherwise the base result is returned.
		/// </summary>
		protected override bool HandleDeviceButtonDownAction(UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject item)
		{
			bool bIsHandled = false;
			
			if (item is LegendBoxRound)
			{
				// The mouse position is truncated to whole pixels before the bounds and legend
				// tests.
				Double2 iMousePosition = m_app.MouseLocationInPixels;
				int iCoordX = (int)iMousePosition.X;
				int iCoordY = (int)iMousePosition.Y;
				if (iCoordX >= m_legendBox.m_rectBounds.X && iCoordX <= m_legendBox.m_rectBounds.Right
					&& iCoordY >= m_legendBox.m_rectBounds.Y && iCoordY <= m_legendBox.m_rectBounds.Bottom)
				{
					// With checkboxes shown, a press is matched to sector checkbox positions.
					// Without them, it is matched to captions only while m_bMoveFromSeriesTitle is
					// false.
					if (m_legendBox.m_bShowCheckboxes)
					{
						if (m_listSectors != null)
						foreach (Sector iSector in m_listSectors)
						{
							if (((LegendBoxObject)iSector).MouseInLegendBoxPositions(iCoordX, iCoordY, m_legendBox, this))
								return true;
						}
					}
					else if (!m_legendBox.m_bMoveFromSeriesTitle)
					{
						if (m_listSectors != null)
						foreach (Sector iSector in m_listSectors)
						{
							if (((LegendBoxObject)iSector).MouseInLegendBoxCaption(iCoordX, iCoordY, m_legendBox, this))
								return true;
						}
					}
				}
			}

			bIsHandled |= base.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, item);
			return bIsHandled;
		}

		/// <summary>
		/// A release over a sector's legend checkbox flips that sector's visibility, but only while
		/// the legend has m_aSeries. It then refreshes the sector's mouse points, sets bExit and
		/// stops at the first match without calling the base. A release over a caption only sets
		/// bExit and skips the base.
		/// </summary>
		protected override void HandleDeviceButtonUpAction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType,
		                                                   bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, UserInteractiveObject item)
		{
			bool bCallBase = true;
			
			Double2 iMousePosition = m_app.MouseLocationInPixels;
			int iCoordX = (int)iMousePosition.X;
			int iCoordY = (int)iMousePosition.Y;
			if (item is LegendBoxRound)
			{
				if ((item as LegendBoxRound).m_bShowCheckboxes)
				{
					if (m_listSectors != null)
					foreach (Sector iSector in m_listSectors)
					{
						if (((LegendBoxObject)iSector).MouseReleasedInLegendBoxPositions(iCoordX, iCoordY, m_legendBox, this))
						{
							if (m_legendBox.m_aSeries != null)
							{
								iSector.m_bVisible = ! iSector.m_bVisible;
								// SetCurrentValue keeps the Visible dependency property in step
								// with the flipped m_bVisible field.
								iSector.SetCurrentValue(Sector.VisibleProperty, iSector.m_bVisible);
							}
							iSector.UpdateMousePoints();
							bExit = true;
							bCallBase = false;
							break;
						}
					}
				}
				else if (!m_legendBox.m_bMoveFromSeriesTitle)
				{
					if (m_listSectors != null)
					foreach (Sector iSector in m_listSectors)
					{
							if (((LegendBoxObject)iSector).MouseReleasedInLegendBoxCaption(iCoordX, iCoordY, m_legendBox, this))
						{
							bExit = true;
							bCallBase = false;
							break;
						}
					}
				}
			}
			
			if (bCallBase)
				base.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, item);
		}

		/// <summary>
		/// Walks sectors from the last index to the first and tries only those whose m_bIsBehind
		/// equals front. The first sector that handles the press returns true without consulting
		/// the base.
		/// </summary>
		protected override bool DeviceButtonDownCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
		{
			if (type == ObjectType.Sectors)
			{
				// With 3 sectors, i runs 2, 1, 0; with a null list, the start value is -1 and the
				// loop body never runs.
				for (int i = (m_listSectors != null ? m_listSectors.Count : 0) - 1; i >= 0; i--)
				{
					Sector iSector = m_listSectors[i];

					if (iSector.m_bIsBehind == front)
						if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, iSector))
							return true;
				}
			}

			return base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, front);
		}

		/// <summary>
		/// Unlike the press check, this passes the release to every matching sector, those whose
		/// m_bIsBehind differs from front, and then always calls the base.
		/// </summary>
		protected override void DeviceButtonUpCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool interactedObjectFirst, ref bool bExit, bool front = true)
		{
			if (type == ObjectType.Sectors)
			{
				for (int i = (m_listSectors != null ? m_listSectors.Count : 0) - 1; i >= 0; i--)
				{
					Sector iSector = m_listSectors[i];

					if (iSector.m_bIsBehind != front)
						HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref interactedObjectFirst, ref bExit, iSector);
				}
			}

			base.DeviceButtonUpCheck(type, eventArguments, eventType, bIsOutsideGraphArea, ref interactedObjectFirst, ref bExit, front);
		}

		/// <summary>
		/// Each matching sector runs its own click action starting from Symbols.NULL. If its
		/// MousedItemType then differs from NULL, that sector becomes ServiceRooms.MousedObject and
		/// the search stops with true.
		/// </summary>
		protected override bool DeviceButtonClickCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool front = true)
		{
			if (type == ObjectType.Sectors)
			{
				for (int i = (m_listSectors != null ? m_listSectors.Count : 0) - 1; i >= 0; i--)
				{
					Sector iSector = m_listSectors[i];

					if (iSector.m_bIsBehind != front)
					{
						iSector.HandleDeviceButtonClickAction(eventArguments, eventType, Symbols.NULL, false, bIsOutsideGraphArea, false);
						if ((int)iSector.MousedItemType != (int)Symbols.NULL)
						{
							ServiceRooms.MousedObject = iSector;
							return true;
						}
					}
				}
			}

			return base.DeviceButtonClickCheck(type, eventArguments, eventType, bIsOutsideGraphArea, front);
		}

		/// <summary>
		/// Skips mibHandled, the object already handled by the caller, and returns true at the
		/// first sector whose move action reports handling.
		/// </summary>
		protected override bool HandleDeviceMoved(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
		{
			if (type == ObjectType.Sectors)
			{
				for (int i = (m_listSectors != null ? m_listSectors.Count : 0) - 1; i >= 0; i--)
				{
					Sector iSector = m_listSectors[i];

					if (iSector.m_bIsBehind != front && iSector != mibHandled)
						if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, iSector))
						return true;
				}
			}

			return base.HandleDeviceMoved(type, eventArguments, bIsOutsideGraphArea, mibHandled, front);
		}

		#endregion device action functions


		public override String ToString()
		{
			// The display name comes from the localization table by numeric key.
			return Localization.GetString(47512);
		}

		#endregion public methods

		#region internal methods

		/// <summary>
		/// Each collection whose count differs from its stored count sets the result to true and
		/// stores the new count. All three are checked even after a match, so every stored count
		/// stays current. Going from 0 to 1 area series returns true once, and the next call
		/// returns false unless the count changes again.
		/// </summary>
		internal override bool AnyPointLineSeriesCountChanged()
		{
			bool bReturnValue = base.AnyPointLineSeriesCountChanged();

			if (m_listAreaSeriesPolar != null && iPreviousCountAreaSeries != m_listAreaSeriesPolar.Count)
			{
				bReturnValue = true;
				iPreviousCountAreaSeries = m_listAreaSeriesPolar.Count;
			}
			if (m_listPolarLineSeries != null && iPreviousCountPointLineSeries != m_listPolarLineSeries.Count)
			{
				bReturnValue = true;
				iPreviousCountPointLineSeries = m_listPolarLineSeries.Count;
			}
			// for sectors
			if (m_listSectors != null && iPreviousCountSectors != m_listSectors.Count)
			{
				bReturnValue = true;
				iPreviousCountSectors = m_listSectors.Count;
			} 


			return bReturnValue;
		}

		internal override IEnumerator<RoundEventMarkerBase> GetEventMarkerEnumerator(Boolean reverse = false)
		{
			// Returns null, not an empty enumerator, when there is no marker list.
			if (m_listEventMarkers != null)
				return new ChildObjectEnumerator<RoundEventMarkerBase>(m_listEventMarkers, reverse);
			else
				return null;
		}

		/// <summary>
		/// Always returns an enumerator, an empty one when there is no annotation list, with
		/// Reverse set only in the non-null case.
		/// </summary>
		internal override ItemListEnumerator<AnnotationRound> GetAnnotationEnumerator(Boolean reverse = false)
		{
			ItemListEnumerator<AnnotationRound> enumerator;
			if (m_listAnnotations != null)
			{
				enumerator = new ItemListEnumerator<AnnotationRound>(m_listAnnotations);
				enumerator.Reverse = reverse;
			}
			else
				enumerator = new ItemListEnumerator<AnnotationRound>();
			return enumerator;
		}

		internal override List<RoundItemBase> GetRoundSeries()
		{
			return new List<RoundItemBase>(GetPointLineSeriesRound().ToArray());
		}

		/// <summary>
		/// Builds a new list with intensity grid series first, then point-line series, then area
		/// series. Null lists add nothing.
		/// </summary>
		internal List<RoundItemBase> GetPointLineSeriesRound()
		{
			List<RoundItemBase> listSeries = new List<RoundItemBase>();

			int iCountSeries = 0;
			if (m_listIntensityGridSeries != null)
			{
				iCountSeries = m_listIntensityGridSeries.Count;
				for (int i = 0; i < iCountSeries; i++)
					listSeries.Add(m_listIntensityGridSeries[i]);
			}
			if (m_listPolarLineSeries != null)
			{
				iCountSeries = m_listPolarLineSeries.Count;
				for (int i = 0; i < iCountSeries; i++)
					listSeries.Add(m_listPolarLineSeries[i]);
			}
			if (m_listAreaSeriesPolar != null)
			{
				iCountSeries = m_listAreaSeriesPolar.Count;
				for (int i = 0; i < iCountSeries; i++)
					listSeries.Add(m_listAreaSeriesPolar[i]);
			}
			return listSeries;
		}
		
		/// <summary>
		/// Matches by reference equality on Axis, in the order point-line, area, then intensity
		/// grid series.
		/// </summary>
		internal List<RoundItemBase> GetPointLineSeriesRoundUsingThisAmplitudeAxis(AxisPolar amplitudeAxis)
		{
			List<RoundItemBase> listSeries = new List<RoundItemBase>();
			
			foreach (var series in m_listPolarLineSeries)
				if (series.Axis == amplitudeAxis)
					listSeries.Add(series);
	
			foreach (var series in m_listAreaSeriesPolar)
				if (series.Axis == amplitudeAxis)
					listSeries.Add(series);

			foreach (var series in m_listIntensityGridSeries)
				if (series.Axis == amplitudeAxis)
					listSeries.Add(series);

			return listSeries;
		}


		/// <summary>
		/// Computes the auto-fit rectangle in the coordinate space returned by ValueToCoord, over
		/// series with IncludeInAutoFit set. If no point qualifies, min and max stay at the default
		/// PointFloat and the rectangle has zero size. Points (10,20) and (30,5) give min (10,5)
		/// and max (30,20), so the rectangle is (10,5,20,15).
		/// </summary>
		protected override RectangleXYF GetDataBounds()
		{
			PointFloat iMin, iMax, iTemp;
			iMin = iMax = new PointFloat();

			bool firstPointSet = true;
			int countPnts;
            int numOfPointLineSeries = m_listPolarLineSeries.Count;
            int numOfAreaSeries = m_listAreaSeriesPolar.Count;
            PointFloat center = radarCenterPF;
            // the square has to made, otherwise the comparison below where the distance is checked as below would require computing sqrt of the distance.
            // sqrt is a slow operation, and unsigned float can be compared against other without square roots, without a lot of loss in performance. 
            double graphAreaRadius_squared = Math.Pow(radarRadius / 2.0, 2);
			
            // One loop covers both lists. With 2 point-line and 3 area series, i = 4 maps to area
            // index 4 - 2 = 2.
            for (int i = 0; i < numOfPointLineSeries + numOfAreaSeries; i++)
			{
				SeriesBasePolar iPointSeries;
				if (i < numOfPointLineSeries)
					iPointSeries = m_listPolarLineSeries[i];
				else
					iPointSeries = m_listAreaSeriesPolar[i - numOfPointLineSeries];

                
				if (!iPointSeries.IncludeInAutoFit)
					continue;
				
				countPnts = iPointSeries.Points.Length;
				for (int ii = 0; ii < countPnts; ii++)
				{
					PolarSeriesPoint point = iPointSeries.Points[ii];
					iTemp = iPointSeries.Axis.ValueToCoord(point, false);
					
					// Only series with ClipInsideGraph drop points that lie farther from the
					// center than half of radarRadius.
					if (iPointSeries.ClipInsideGraph && GeomOps.distanceSquaredPF(iTemp, center) > graphAreaRadius_squared)
						continue;
					
					// The first point that passes seeds both min and max, so the comparisons below
					// never start from the default origin.
					if (firstPointSet)
					{
						iMin = iMax = iTemp;
                        firstPointSet = false;
					}
					
					if (iTemp.X < iMin.X)
						iMin.X = iTemp.X;
					if (iTemp.Y < iMin.Y)
						iMin.Y = iTemp.Y;
					if (iTemp.X > iMax.X)
						iMax.X = iTemp.X;
					if (iTemp.Y > iMax.Y)
						iMax.Y = iTemp.Y;
				}
			}

			iTemp = iMax- iMin;
			return new RectangleXYF(iMin.X, iMin.Y, iTemp.X, iTemp.Y);
		}

		
		/// <summary>
		/// Searches the precalculated pixel positions, not the data values, for the point nearest
		/// iPosition. A non-polar series throws ArgumentException. If clipping removes every point,
		/// the method returns (NaN, NaN) with minDistSquared NaN.
		/// </summary>
		internal override PointFloat GetClosestPoint(PointFloat iPosition, SeriesBaseRound sb, out double minDistSquared)
		{
			double distSquared_lowest = Double.NaN;  // just simple knock-off condition to eliminate testing later
            double distSquared;
			PointFloat closest;
			PointFloat closestInPixels = new PointFloat(Single.NaN, Single.NaN);

			SeriesBasePolar series = sb as SeriesBasePolar;
			if (series == null)
				throw new ArgumentException("The closest point requested for non-polar series from a polar series.");
			int iCountPts = series.Points.Length;
			PointFloat center = radarCenterPF;
			bool clipPoints = sb.ClipInsideGraph;
			double graphAreaRadius_squared = Math.Pow(dataClippingRadius, 2);  // the squared distance of which is still visible on the screen (so not considering axis panning beyond chart area)
			for (int i = 0; i < iCountPts; i++)
			{
				PointFloat pointPosition = series.m_PreCalculatedPF[i];
				// With clipping on, a point counts only if its squared distance from the center is
				// strictly below dataClippingRadius squared.
				if (!clipPoints || center.SquaredDistance(pointPosition) < graphAreaRadius_squared)
				{
					closest = pointPosition;
					distSquared = iPosition.SquaredDistance (closest); 
					if (Double.IsNaN(distSquared_lowest) || distSquared < distSquared_lowest)
					{
						distSquared_lowest = distSquared;
						closestInPixels = closest;
					}
				}
			}

			// **** use pixel comparison for faster results with mousemove & click -> adjust accuracy with close point range if needed
			minDistSquared = distSquared_lowest;
			return closestInPixels;
		}
		
				
		/// <summary>
		/// Returns the index of the nearest visible precalculated point and reports that point's
		/// Angle and Amplitude from m_aPoints. The strict comparison keeps the earliest index on
		/// ties. When no point qualifies, it returns -1 with NaN outputs.
		/// </summary>
		internal override int FindClosestIntersectionOfSeries(PointFloat iPosition, SeriesBaseRound sb, out double minDistSquared, out double angle, out double magnitude)
		{
			
			SeriesBasePolar series = sb as SeriesBasePolar;
			if (series == null)
				throw new ArgumentException("Making polar intersection computation for non-polar series isn't possible.");
			
			double distSquared_lowest = Double.MaxValue;
			int lowest_index = -1;
			double distSquared;
						
			int iCountPts = series.NumberOfPoints;
			PointFloat center = radarCenterPF;
			bool clipPoints = sb.ClipInsideGraph;
			double graphAreaRadius_squared = Math.Pow(dataClippingRadius, 2);  // the squared distance of which is still visible on the screen (so not considering axis panning beyond chart area)
			for (int i = 0; i < iCountPts; i++)
			{
				PointFloat pointPosition = series.m_PreCalculatedPF[i];

				if (!clipPoints || center.SquaredDistance(pointPosition) < graphAreaRadius_squared)
				{
					distSquared = iPosition.SquaredDistance(pointPosition);
					if (distSquared < distSquared_lowest)
					{
						lowest_index = i;
						distSquared_lowest = distSquared;
					}
				}
			}

			if (0 <= lowest_index) // found something
			{
				minDistSquared = distSquared_lowest;
				angle = series.m_aPoints[lowest_index].Angle;
				magnitude = series.m_aPoints[lowest_index].Amplitude; 
				return lowest_index;
			}
			else
			{
				minDistSquared = Double.NaN;
				angle = Double.NaN;
				magnitude = Double.NaN;
				return lowest_index; // this is -1
			}
		}



		internal override IEnumerator IGetEnumerator()
		{
			// Child enumeration covers point-line series, area series, sectors and intensity grid
			// series in that order, and leaves out markers and annotations.
			return new ChildObjectEnumeratorMulti(new IList[]{m_listPolarLineSeries, m_listAreaSeriesPolar, m_listSectors, m_listIntensityGridSeries}, false);
		}

		#endregion internal methods

		#region protected methods
		/// <summary>
		/// Shifts the amplitude range by 1% of its span and keeps the span. For min 0 and max 50,
		/// zoomIn gives 0.5 to 50.5, otherwise -0.5 to 49.5.
		/// </summary>
		protected void WheelPanOnAxis(bool zoomIn, AxisPolar axis)
		{
			int directionMultiplier = zoomIn ? 1 : -1;
			double proportion = axis.m_dMaxAmplitude - axis.m_dMinAmplitude;
			double oldMin = axis.m_dMinAmplitude + directionMultiplier * proportion / 100.0;
			axis.SetRange(oldMin, oldMin + proportion);
		}

		/// <summary>
		/// Zooms about the amplitude under the cursor, dividing the span by 1.1 to zoom in and
		/// multiplying it to zoom out. dDiameter holds half of DiameterPixels, and centerRatio
		/// splits the new span around the cursor amplitude by the cursor's pixel distance from the
		/// center.
		/// </summary>
		protected void WheelZoomOnAxis(bool zoomIn, AxisPolar axis, int iCoordX, int iCoordY)
		{
			double xCenter = axis.CenterPF.X;
			double yCenter = axis.CenterPF.Y;
			double dDiameter = axis.DiameterPixels / 2.0;
			double innerRadius = axis.m_innerCircleRadiusPercentage * dDiameter / 100.0;
			double magnitude = Math.Sqrt(Math.Pow(xCenter - iCoordX, 2) + Math.Pow(yCenter - iCoordY, 2));
			const double ZOOM_IN_COEFFICIENT = 1.1f;

			double currentProportion = axis.m_dMaxAmplitude - axis.m_dMinAmplitude;
			double desiredProportion = zoomIn ? currentProportion / ZOOM_IN_COEFFICIENT : currentProportion * ZOOM_IN_COEFFICIENT;
				
			double sample_angle, sample_amplitude;
				
			axis.CoordToAngleAndAmplitude(iCoordX, iCoordY, dDiameter, out sample_angle, out sample_amplitude, false);

			// The rendering-disable counter on m_app is raised for the duration of SetRange and
			// lowered afterwards, each change made under renderingLocker.
			lock (m_app.renderingLocker)
			{
				m_app.m_iGlobalRenderingDisableCounter++;
			}
			
			// Example: dDiameter 100, inner radius 0 and the cursor 25 px from the center give a
			// ratio of 0.75. With amplitude 40 and a span of 20 zoomed in to about 18.18, the new
			// range is about 35.45 to 53.64.
			double centerRatio = (dDiameter - magnitude) / (dDiameter - innerRadius);
			
			axis.SetRange(sample_amplitude - desiredProportion * (1 - centerRatio), sample_amplitude + desiredProportion * centerRatio);

			lock (m_app.renderingLocker)
			{
				m_app.m_iGlobalRenderingDisableCounter--;
			}
		}

		/// <summary>
		/// Exposes the polar options through the round base type and returns null when none exist.
		/// </summary>
		internal override Views.ViewRound.ZoomPanOptionsRound GetZoomPanOptionsRound()
		{
			return m_zoomPanOptions;
		}

		/// <summary>
		/// Requires m_zoomPanOptions to be set, as it is read here without a check. The grid
		/// rectangle is the view inset by margins plus zoom padding. An 800 px wide view with 10 px
		/// side margins and 5 px side padding gives X 15 and width 770.
		/// </summary>
		protected override void CalcMarginEffects()
		{
			base.CalcMarginEffects();

			gridRectangleRD = new RectangleRD(
			(float)(m_margins.Left + m_zoomPanOptions.m_ppZoomPadding.Left),
			(float)(m_margins.Top + m_zoomPanOptions.m_ppZoomPadding.Top),
			(float)(viewSizeBase.X - m_margins.Right - m_margins.Left - m_zoomPanOptions.m_ppZoomPadding.Left - m_zoomPanOptions.m_ppZoomPadding.Right),
			(float)(viewSizeBase.Y - m_margins.Bottom - m_margins.Top - m_zoomPanOptions.m_ppZoomPadding.Top - m_zoomPanOptions.m_ppZoomPadding.Bottom)
			);
		}
		
		/// <summary>
		/// Returns a zero Thickness when no zoom/pan options exist yet.
		/// </summary>
		protected override Thickness GetZoomPadding()
		{
			if (m_zoomPanOptions == null)
				return new Thickness();
			else
				return m_zoomPanOptions.m_ppZoomPadding;
		}
			
		#endregion protected methods
			
		#region dependency property event handlers

		/// <summary>
		/// Uses as-casts and compares the old and new values from the event arguments. The old
		/// collection is detached by clearing its parent and update mapping, and the new one is
		/// made a child of the view, reindexed and its sectors attached. A null new value is stored
		/// as null.
		/// </summary>
		internal static void Sectors_Change(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			ViewPolarBase instance = sender as ViewPolarBase;
			SectorCollection newValue = e.NewValue as SectorCollection;
			SectorCollection oldValue = e.OldValue as SectorCollection;
			if (oldValue != newValue)
			{
				// set series collection and axis references
				instance.m_listSectors = newValue;
				if (oldValue != null)
				{
					oldValue.parent.Target = null;
					oldValue.ClearUpdateMappingForRemovedItems();
				}

				if (newValue != null)
				{
					newValue.parent.Target = instance;
					newValue.UpdateIndices();
					foreach (Sector iSector in newValue)
						iSector.Attach(instance);
				}

				// set update bits
				instance.SetUpdateBits(0, null);
			}
		}


		/// <summary>
		/// Returns early only when the same non-null collection is assigned again. Otherwise the
		/// old list is detached, and the new one is adopted or replaced by an empty collection.
		/// Update bits 32 are then set.
		/// </summary>
		internal static void PointLineSeries_Change(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			ViewPolarBase instance = (ViewPolarBase)sender;
			PointLineSeriesPolarCollection newValue = (PointLineSeriesPolarCollection)e.NewValue;
			if (instance.m_listPolarLineSeries == newValue && newValue != null)
				return;
			
			if (instance.m_listPolarLineSeries != null)
			{
				instance.m_listPolarLineSeries.ClearUpdateMappingForRemovedItems();
				instance.m_listPolarLineSeries.parent.Target = null;
			}
			instance.m_listPolarLineSeries = newValue;
			if (instance.m_listPolarLineSeries != null)
			{
				newValue.parent.Target = instance;
				newValue.UpdateIndices();
				foreach (PointLineSeriesPolar iPointLineSeries in instance.m_listPolarLineSeries)
					iPointLineSeries.Attach(instance);
			}
			else
			{
				instance.m_listPolarLineSeries = new PointLineSeriesPolarCollection();
			}
			instance.SetUpdateBits(32, null);
		}


		/// <summary>
		/// Follows the same steps as PointLineSeries_Change, then rebuilds descriptions before
		/// setting update bits 0.
		/// </summary>
		internal static void AreaSeries_Change(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			ViewPolarBase instance = (ViewPolarBase)sender;
			AreaSeriesPolarCollection newValue = (AreaSeriesPolarCollection)e.NewValue;
			if (instance.m_listAreaSeriesPolar == newValue && newValue != null)
				return;
			
			if (instance.m_listAreaSeriesPolar != null)
			{
				instance.m_listAreaSeriesPolar.parent.Target = null;
				instance.m_listAreaSeriesPolar.ClearUpdateMappingForRemovedItems();
			}
			instance.m_listAreaSeriesPolar = newValue;
			if (instance.m_listAreaSeriesPolar != null)
			{
				instance.m_listAreaSeriesPolar.parent.Target = instance;
				instance.m_listAreaSeriesPolar.UpdateIndices();
				foreach (AreaSeriesPolar iAreaSeries in instance.m_listAreaSeriesPolar)
					iAreaSeries.Attach(instance);
			}
			else
			{
				instance.m_listAreaSeriesPolar = new AreaSeriesPolarCollection();
			}
			instance.UpdateDescriptions(false);
			instance.SetUpdateBits(0, null);
		}
		
			
		/// <summary>
		/// The previous marker list's items are disposed before the swap, so markers left in a
		/// replaced collection cannot be reused on this view.
		/// </summary>
		internal static void Markers_Change(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			ViewPolarBase instance = sender as ViewPolarBase;
			PolarEventMarkerCollection newValue = e.NewValue as PolarEventMarkerCollection;
			PolarEventMarkerCollection oldValue = e.OldValue as PolarEventMarkerCollection;
			if (oldValue != newValue)
			{
				//detach old
				if (instance.m_listEventMarkers != null)
				{
					GeomOps.dispose<PolarEventMarker>(instance.m_listEventMarkers);
				}

				instance.m_listEventMarkers = newValue;

				// set appropriate pointers
				if (oldValue != null) 
				{ 
					oldValue.parent.Target = null;
					oldValue.ClearUpdateMappingForRemovedItems();
				}

				// set new
				if (newValue != null) 
				{ 
					newValue.parent.Target = instance;
					newValue.UpdateIndices();
					foreach (PolarEventMarker iMarker in newValue) { iMarker.Attach(instance); }
				}

				instance.UpdateDescriptions(false);
				instance.SetUpdateBits(0, null);
			}
		}

			
		/// <summary>
		/// Leaves everything unchanged when both the field and the new value are null, or when the
		/// same non-null collection is assigned again. Otherwise it detaches the old list and
		/// attaches the new one, or stores an empty collection for null.
		/// </summary>
		internal static void Annotations_Change(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			ViewPolarBase instance = (ViewPolarBase)sender;
			AnnotationPolarCollection newValue = (AnnotationPolarCollection)e.NewValue;
			if (instance.m_listAnnotations != null)
			{
				if (newValue != null && instance.m_listAnnotations == newValue)
				{
					return;
				} 
			}
			else if (newValue == null)
			{
				return;
			}

			if (instance.m_listAnnotations != null)
			{
				instance.m_listAnnotations.parent.Target = null;
				instance.m_listAnnotations.ClearUpdateMappingForRemovedItems();
			}
			instance.m_listAnnotations = newValue;
			if (instance.m_listAnnotations != null)
			{
				instance.m_listAnnotations.parent.Target = instance;
				instance.m_listAnnotations.UpdateIndices();
				foreach (AnnotationPolar iAnnotation in instance.m_listAnnotations)
					iAnnotation.Attach(instance);
			}
			else
			{
				instance.m_listAnnotations = new AnnotationPolarCollection();
			}
			instance.SetUpdateBits(0, null);
		}


		internal static void ZoomPanOptions_Change(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			ViewPolarBase instance = (ViewPolarBase)sender;
			instance.SetZoomPanOptions(e.NewValue as ZoomPanOptionsPolar);
		}
		#endregion dependency property event handlers

		#region class methods

		/// <summary>
		/// After the base copy, takes the area, point-line and Attach sector counters from the
		/// source view so the clone's count-change checks start from the same values.
		/// </summary>
		protected override void ClonePrivates(Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);
			ViewPolarBase source = sourceFreezable as ViewPolarBase;

			iPreviousCountAreaSeries = source.iPreviousCountAreaSeries;
			iPreviousCountPointLineSeries = source.iPreviousCountPointLineSeries;
			m_iPreviousTimerSectorCount = source.m_iPreviousTimerSectorCount;
		}
		#endregion class methods
	}
	
	#pragma warning restore 1591
}
