/*
 * Holds the Smith-specific content of a round chart view: point line series, event markers and
 * annotations, plus the Smith zoom and pan options and legend box. The list setters dispose the
 * items of a replaced list, reparent the new items to this view and turn null into an empty list,
 * then raise a change notification. Device move, button and click handling tries the series from
 * last to first and usually reaches the base view only when no series takes the event. Two
 * nearest-point searches project the points to screen coordinates in parallel, then pick the
 * closest candidate sequentially. The margin calculation insets the zoom area by the zoom padding.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using ElvaRo.WPF.Charting.SeriesSmith;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Views.ViewRound;
using ElvaRo.WPF.Charting.SeriesRound;
using ElvaRo.WPF.Charting.Views;
using System.Collections;
using ElvaRo.WPF.Charting.Annotations;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Diagnostics;
using Colors = System.Drawing.Color;

namespace ElvaRo.WPF.Charting.Views.ViewSmith
{
	[Serializable]
	[TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Description("Smith chart view's base class.")]
	public abstract class ViewSmithBase : ElvaRo.WPF.Charting.Views.ViewRound.ViewRoundBase
	{
		#region Protected Fields

		/// <summary>
		/// May be null, for example after Dispose, which is why GetZoomPadding checks it.
		/// </summary>
		protected ZoomPanOptionsSmith m_zoomPanOptions;
		#endregion Protected Fields

		#region Internal Fields

		/// <summary>
		/// The three content lists start empty, and their property setters replace a null value
		/// with a new empty list.
		/// </summary>
		internal PointLineSeriesSmithList m_listSmithLineSeries=new PointLineSeriesSmithList();
		internal SmithEventMarkerList m_listEventMarkers=new SmithEventMarkerList();
		internal AnnotationSmithList m_listAnnotations=new AnnotationSmithList();

		#endregion Internal Fields

		#region Constructors

		internal ViewSmithBase()
		{
		}

		internal ViewSmithBase(LanneRen owner) : base(owner)
		{
		}

		#endregion Constructors

		#region Destructor, construct and dispose methods

		protected override void Construct()
		{
			base.Construct();
		}


		protected override void Dispose(bool disposing)
		{
			// Owned items are disposed only on the explicit path; the fields are cleared on both
			// paths before the base class disposes its own state.
			if(disposing)
			{
				if(m_listEventMarkers!=null)
				{
					m_listEventMarkers.DisposeAllAndClear();
				}
				if(m_listSmithLineSeries!=null)
				{
					m_listSmithLineSeries.DisposeAllAndClear();
				}
				if(m_zoomPanOptions!=null)
				{
					m_zoomPanOptions.Dispose();
				}
				m_listAnnotations.DisposeAllAndClear();
			}
			m_listEventMarkers=null;
			m_listSmithLineSeries=null;

			m_listAnnotations=null;
			m_zoomPanOptions=null;

			base.Dispose(disposing);
		}

		protected override void FreeZoomDrawData()
		{
			base.FreeZoomDrawData();
		}

		#endregion Destructor, construct and dispose methods

		#region Methods

		/// <summary>
		/// Passes the new owner on to the zoom options with this view as their owner; the |= keeps
		/// the result true if either step reported a change, and the options step still runs when
		/// the base already returned true.
		/// </summary>
		internal override bool rjxjy(IChartNodeInt owner)
		{
			bool changed=base.rjxjy(owner);
			if(m_zoomPanOptions!=null)
			{
				changed|=m_zoomPanOptions.rjxjy(this);
			}
			return changed;
		}
		/// <summary>
		/// Disposes any previous legend box before creating a Smith one owned by this view.
		/// </summary>
		protected override void CreateLegendBox()
		{
			if(m_legendBox!=null)
			{
				m_legendBox.Dispose();
			}
			m_legendBox=new LegendBoxSmith(this);
		}

		protected override void CreateZoomPanOptions()
		{
			if(m_zoomPanOptions!=null)
			{
				m_zoomPanOptions.Dispose();
			}
			m_zoomPanOptions=new ZoomPanOptionsSmith(this);
		}

		/// <summary>
		/// Assigning the current instance again does nothing, so options still in use are not
		/// disposed; a different value, including null, disposes the old options first.
		/// </summary>
		protected void SetZoomPanOptions(ZoomPanOptionsSmith value)
		{
			if(value!=m_zoomPanOptions)
			{
				if(m_zoomPanOptions!=null)
				{
					m_zoomPanOptions.Dispose();
				}
				m_zoomPanOptions=value;
			}
		}

		#endregion Methods
		#region Internal Abstract Methods

		/// <summary>
		/// Copies the series into a new list typed as RoundItemBase, so callers can change it
		/// without touching the view's own list; a null series list yields an empty list.
		/// </summary>
		internal override List<RoundItemBase> rjxli()
		{
			List<RoundItemBase> items=new List<RoundItemBase>();
			if(m_listSmithLineSeries!=null)
			{
				foreach(RoundItemBase item in m_listSmithLineSeries)
				{
					items.Add(item);
				}
			}
			return items;
		}

		/// <summary>
		/// Returns null rather than an empty enumerator when there is no marker list, unlike rjxlh
		/// below; flag is passed through to the enumerator.
		/// </summary>
		internal override IEnumerator<RoundEventMarkerBase> rjxlj(bool flag=false)
		{
			if(m_listEventMarkers==null)
			{
				return null;
			}
			return new ChartListTypedEnumerator<SmithEventMarker>(m_listEventMarkers as IList,flag);
		}

		/// <summary>
		/// Always returns an enumerator: without an annotation list it is built empty and flag is
		/// not applied.
		/// </summary>
		internal override ChartListEnumerator<AnnotationRound> rjxlh(bool flag=false)
		{
			ChartListEnumerator<AnnotationRound> enumerator;
			if(m_listAnnotations!=null)
			{
				enumerator=new ChartListEnumerator<AnnotationRound>(m_listAnnotations as IList);
				enumerator.rjreg=flag;
			}
			else
			{
				enumerator=new ChartListEnumerator<AnnotationRound>();
			}
			return enumerator;
		}

		public override string ToString()
		{
			return Strings.GetString(178);
		}
		
		/// <summary>
		/// Series are tried from the last index to the first, skipping mibHandled, and the first
		/// whose move action reports handling ends the search; the base view sees the event only
		/// when no series takes it or the type is not Series.
		/// </summary>
		protected override bool HandleDeviceMoved(View2D.ObjectType type,UserInteractiveDeviceEventArgs eventArguments,bool bIsOutsideGraphArea,UserInteractiveObject mibHandled,bool front=true)
		{
			if(type==View2D.ObjectType.Series)
			{
				for(int i=m_listSmithLineSeries.Count-1;0<=i;i--)
				{
					SeriesBaseSmith series=m_listSmithLineSeries[i];
					if(series!=mibHandled && HandleDeviceMoveAction(eventArguments,bIsOutsideGraphArea,series))
					{
						return true;
					}
				}
			}
			return base.HandleDeviceMoved(type,eventArguments,bIsOutsideGraphArea,mibHandled);
		}

		/// <summary>
		/// Same reverse order as the move handler; a series that handles the button down ends the
		/// walk and the base check is skipped.
		/// </summary>
		protected override bool DeviceButtonDownCheck(View2D.ObjectType type,UserInteractiveDeviceEventArgs eventArguments,bool bIsOutsideGraphArea,bool front=true)
		{
			if(type==View2D.ObjectType.Series)
			{
				for(int i=m_listSmithLineSeries.Count-1;0<=i;i--)
				{
					SeriesBaseRound series=m_listSmithLineSeries[i];
					if(HandleDeviceButtonDownAction(eventArguments,bIsOutsideGraphArea,series))
					{
						return true;
					}
				}
			}
			return base.DeviceButtonDownCheck(type,eventArguments,bIsOutsideGraphArea);
		}

		/// <summary>
		/// Each series gets the button up until one sets bExit through the ref argument; the method
		/// then returns without calling the base, and otherwise the base continues with the same
		/// flags.
		/// </summary>
		protected override void DeviceButtonUpCheck(View2D.ObjectType type,UserInteractiveDeviceEventArgs eventArguments,UserInteractiveDeviceEventType eventType,bool bIsOutsideGraphArea,ref bool bMousedObjectFirst,ref bool bExit,bool front=true)
		{
			if(type==View2D.ObjectType.Series)
			{
				for(int i=m_listSmithLineSeries.Count-1;0<=i;i--)
				{
					SeriesBaseRound series=m_listSmithLineSeries[i];
					HandleDeviceButtonUpAction(eventArguments,eventType,bIsOutsideGraphArea,ref bMousedObjectFirst,ref bExit,series);
					if(bExit)
					{
						return;
					}
				}
			}
			base.DeviceButtonUpCheck(type,eventArguments,eventType,bIsOutsideGraphArea,ref bMousedObjectFirst,ref bExit);
		}

		/// <summary>
		/// Each series, last first, processes the click through rjxkk; the first whose rjrda is
		/// then nonzero is stored in rjrza.rjnca, and the click counts as handled.
		/// </summary>
		protected override bool DeviceButtonClickCheck(View2D.ObjectType type,UserInteractiveDeviceEventArgs eventArguments,UserInteractiveDeviceEventType eventType,bool bIsOutsideGraphArea,bool front=true)
		{
			if(type==View2D.ObjectType.Series)
			{
				int count=m_listSmithLineSeries.Count;
				if(0<count)
				{
					for(int i=count-1;0<=i;i--)
					{
						SeriesBaseRound series=m_listSmithLineSeries[i];
						series.rjxkk(eventArguments,eventType,DeviceActionMode.Normal,false,bIsOutsideGraphArea);
						if(series.rjrda!=0)
						{
							rjrza.rjnca=series;
							return true;
						}
					}
				}
			}
			return base.DeviceButtonClickCheck(type,eventArguments,eventType,bIsOutsideGraphArea,front);
		}


		/// <summary>
		/// The rjpfv counter on rjleg is raised while every marker runs rjvox(true) and is lowered
		/// afterwards, so the increment and decrement must stay paired; base processing follows the
		/// marker loop.
		/// </summary>
		internal override void rjxld()
		{
			if(m_listEventMarkers!=null)
			{
				int count=m_listEventMarkers.Count;
				if(rjleg!=null)
				{
					rjleg.rjpfv++;
				}
				for(int i=0;i<count;i++)
				{
					m_listEventMarkers[i].rjvox(true);
				}
				if(rjleg!=null)
				{
					rjleg.rjpfv--;
				}
			}
			base.rjxld();
		}
		#endregion Internal Abstract Methods

		#region Internal Virtual Methods

		/// <summary>
		/// Returns the series point nearest to queryPoint in screen coordinates, together with its
		/// distance, and throws ArgumentException for a series that is not a SeriesBaseSmith. With
		/// ClipInsideGraph on, a point counts only when its UC value lies strictly inside the unit
		/// circle around the origin. If no point counts, the point and the distance are both NaN.
		/// </summary>
		internal override PointFloat rjxle(PointFloat queryPoint,SeriesBaseRound seriesBase,out double distance)
		{
			SeriesBaseSmith series=seriesBase as SeriesBaseSmith;
			if(series==null)
			{
				throw new System.ArgumentException(Strings.GetString(161));
			}
			double minDistance=Double.NaN;
			PointFloat nearest=new PointFloat(float.NaN,float.NaN);
			int pointCount=series.m_aPoints.Length;
			// The parallel loop only collects points that beat the running minimum it sees at that
			// moment; the sequential pass below picks the actual smallest from these candidates.
			ConcurrentBag<Tuple<double,PointFloat>> sortedDistances=new ConcurrentBag<Tuple<double,PointFloat>>();
			PointFloat zero=new PointFloat(0,0);
			bool clipInsideGraph=series.ClipInsideGraph;

			try
			{
				Parallel.For(0,pointCount,Settings.ParallelOption,delegate(int i)
				{
					SmithSeriesPoint pt=series.m_aPoints[i];

					bool passed=true;

					PointFloat ptUC=series.rjrdz.ValueToUCValue(pt);

					if(clipInsideGraph)
					{
						// For example, a UC value of (0, 1) lies exactly 1 from the origin and is
						// excluded, while (0.5, 0.5), about 0.71 away, is kept.
						passed=zero.DistanceTo(ptUC.ToPoint())<1;
					}

					if(passed)
					{
						PointFloat ptCoord=series.rjrdz.m_View.UCValueToCoord(ptUC,false).ToPoint();
						double distanceToQueried=queryPoint.DistanceTo(ptCoord);
						if(Double.IsNaN(minDistance) || distanceToQueried<minDistance)
						{
							minDistance=distanceToQueried;
							sortedDistances.Add(new Tuple<double,PointFloat>(distanceToQueried,ptCoord));
						}
					}
				});	
			}
			catch(Exception)
			{
				Debugger.Break();
			}
			
			// Example: candidates at distances 5 and 2 leave nearest at the point 2 away and set
			// distance to 2.
			minDistance=Double.NaN;
			foreach(var tuple in sortedDistances)
			{
				if(Double.IsNaN(minDistance) || tuple.Item1<minDistance)
				{
					minDistance=tuple.Item1;
					nearest=tuple.Item2;
				}
			}

			distance=minDistance;
			return nearest;

		}

		/// <summary>
		/// Works like rjxle, but it keeps each candidate's index so that the nearest point's real
		/// and imaginary values can be returned; all three outputs stay NaN when the series is
		/// empty or no point passes the clip test.
		/// </summary>
		internal override void rjxlf(PointFloat queryPoint,SeriesBaseRound seriesBase,out double distance,out double realValue,out double imgValue)
		{
			realValue=Double.NaN;
			imgValue=Double.NaN;
			distance=Double.NaN;
			SeriesBaseSmith series=seriesBase as SeriesBaseSmith;
			if(series==null)
			{
				throw new System.ArgumentException(Strings.GetString(224));
			}
			// Starting at Double.MaxValue lets any finite distance become a candidate, so no NaN
			// test is needed here, unlike in rjxle.
			double oldDistance=Double.MaxValue;
			int nPoints=series.m_aPoints.Length;
			var sortedDistances=new ConcurrentBag<Tuple<double, int>>();
			PointFloat zero=new PointFloat(0,0);
			bool clipToGraph=series.ClipInsideGraph;

			Parallel.For(0,nPoints,Settings.ParallelOption,delegate(int i)
			{
				SmithSeriesPoint point=series.m_aPoints[i];
				bool passed=true;
				PointFloat ucPoint=series.rjrdz.ValueToUCValue(point);	
				if(clipToGraph)
				{
					passed=zero.DistanceTo(ucPoint.ToPoint())<1;
				}
				if(passed)
				{
					PointFloat coordPoint=series.rjrdz.m_View.UCValueToCoord(ucPoint,false).ToPoint();
					double distanceToQueried=queryPoint.DistanceTo(coordPoint);
					if(distanceToQueried<oldDistance)
					{
						oldDistance=distanceToQueried;
						sortedDistances.Add(new Tuple<double, int>(distanceToQueried,i));
					}
				}
			});	
			
			oldDistance=Double.MaxValue;
			int nMinDist=-1;
			foreach(var tuple in sortedDistances)
			{
				if(tuple.Item1<oldDistance)
				{
					oldDistance=tuple.Item1;
					nMinDist=tuple.Item2;
				}
			}

			// nMinDist stays -1 only when no candidate was collected.
			if(0<=nMinDist)
			{
				realValue=series.m_aPoints[nMinDist].RealValue;
				imgValue=series.m_aPoints[nMinDist].ImgValue;
				distance=oldDistance;
			}
			else
			{
				distance=Double.NaN;// point not found
			}

		}

		/// <summary>
		/// Enumerates only the Smith line series list; markers and annotations are not included.
		/// </summary>
		internal override IEnumerator rjxlg()
		{
			return new ChartListsEnumerator(new IList[]{
								  m_listSmithLineSeries
							  },false);
		}

		#endregion Internal Virtual Methods

		#region Internal Properties

		/// <summary>
		/// Exposes the Smith options through their round base type.
		/// </summary>
		internal override ZoomPanOptionsRound rjxlk()
		{
			return m_zoomPanOptions;
		}
		#endregion Internal Properties
		/// <summary>
		/// Sets rjryv to the area inside both the margins and the zoom padding, with rjrzs as the
		/// full width and height. Example: with rjrzs at 400 by 300, margins of 10 and padding of
		/// 30 on every side, the rectangle starts at (40, 40) and is 320 by 220. m_zoomPanOptions
		/// is read without a null check, so the options must exist when this runs.
		/// </summary>
		protected override void CalcMarginEffects()
		{
			base.CalcMarginEffects();
			rjryv=new RectangleRD(
				(float)(m_margins.Left+m_zoomPanOptions.m_ppZoomPadding.Left),
				(float)(m_margins.Top+m_zoomPanOptions.m_ppZoomPadding.Top),
				(float)(rjrzs.X-m_margins.Right-m_margins.Left
				-m_zoomPanOptions.m_ppZoomPadding.Left-m_zoomPanOptions.m_ppZoomPadding.Right),
				(float)(rjrzs.Y-m_margins.Bottom-m_margins.Top
				-m_zoomPanOptions.m_ppZoomPadding.Top-m_zoomPanOptions.m_ppZoomPadding.Bottom));
		}

		/// <summary>
		/// Reports zero padding when there are no zoom options, so callers can use the result
		/// without checking.
		/// </summary>
		protected override Thickness GetZoomPadding()
		{
			if(m_zoomPanOptions==null)
			{
				return new Thickness();
			}
			return m_zoomPanOptions.m_ppZoomPadding;
		}
		#region Public Properties

		[Category("ChartSeriesSmith")]
		[Description("Smith point line series list")]
		public PointLineSeriesSmithList PointLineSeries
		{
			get
			{
				return m_listSmithLineSeries;
			}
			// Assigning a different list disposes every series of the old list and clears it. The
			// new list's series are then reparented to this view, or a null value is replaced with
			// an empty list, and a change notification follows. Reassigning the same list only
			// reparents and notifies.
			set
			{
				if(value!=m_listSmithLineSeries)
				{
					foreach(SeriesBaseRound series in m_listSmithLineSeries)
					{
						if(series!=null)
						{
							series.Dispose();
						}
					}
					m_listSmithLineSeries.Clear();
				}
				m_listSmithLineSeries=value;
				if(m_listSmithLineSeries!=null)
				{
					foreach(PointLineSeriesSmith item in m_listSmithLineSeries)
					{
						if(item!=null)
						{
							item.rjxjy(this);
						}
					}
				}
				else
				{
					m_listSmithLineSeries=new PointLineSeriesSmithList();
				}
				rjxjx(this,this,0U,"");
			}
		}

		[Category("Smith chart")]
		[Description("Smith markers")]
		public SmithEventMarkerList Markers
		{
			get
			{
				return m_listEventMarkers;
			}
			// Follows the PointLineSeries pattern, but disposes the old list only when it exists
			// and differs, and calls rjpox(false) before the change notification.
			set
			{
				if(m_listEventMarkers!=null&&value!=m_listEventMarkers)
				{
					m_listEventMarkers.DisposeAllAndClear();
				}
				m_listEventMarkers=value;
				if(m_listEventMarkers!=null)
				{
					foreach(SmithEventMarker item in m_listEventMarkers)
					{
						if(item!=null)
						{
							item.rjxjy(this);
						}
					}
				}
				else
				{
					m_listEventMarkers=new SmithEventMarkerList();
				}
				rjpox(false);
				rjxjx(this,this,0U,"");
			}
		}

		[Description("Annotations list.")]
		public AnnotationSmithList Annotations
		{
			get
			{
				return m_listAnnotations;
			}
			// Same replacement pattern as Markers, without the rjpox call.
			set
			{
				if(m_listAnnotations!=null&&value!=m_listAnnotations)
				{
					m_listAnnotations.DisposeAllAndClear();
				}
				m_listAnnotations=value;
				if(m_listAnnotations!=null)
				{
					foreach(AnnotationSmith annotation in m_listAnnotations)
					{
						if(annotation!=null)
						{
							annotation.rjxjy(this);
						}
					}
				}
				else
				{
					m_listAnnotations=new AnnotationSmithList();
				}
				rjxjx(this,this,0U,"");
			}
		}

		[Category("Chart")]
		[Description("Legend box")]
		public LegendBoxSmith LegendBox
		{
			// Returns null if the current legend box is not a LegendBoxSmith.
			get
			{
				return m_legendBox as LegendBoxSmith;
			}
			set
			{
				SetLegendBox(value);
				rjxjx(this,this,0U,"");
			}
		}

		[Category("Chart")]
		[Description("Zoom, pan and auto-fit options")]
		public ZoomPanOptionsSmith ZoomPanOptions
		{
			get
			{
				return m_zoomPanOptions;	
			}
			// Unlike the other setters here, this raises no change notification.
			set
			{
				SetZoomPanOptions(value);
			}
		}

		#endregion Public Properties
	}
}
