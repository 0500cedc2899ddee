/*
 * Provides the shared behaviour of the round views: a zoom center held in unit-circle coordinates,
 * a zoom scale, conversion between screen pixels and unit-circle values, and routing of pointer
 * input. Subclasses supply series, annotations, event markers, data bounds, radius and zoom
 * options through the abstract members. Pointer input is offered in a fixed priority order to the
 * chart title, scroll bars, legend box, annotations, titles, event markers and the subclass hooks,
 * and only then to rectangle zoom, wheel zoom or panning. Every zoom or pan goes through
 * SetZoomCenter and SetZoomScale, which raise cancellable events. HandleViewChanged then frees
 * dependent draw data and sets dirty flags, which are cleared again through mueho and mtqyw.
 */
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
using FreeDrawDataReason = ElvaRo.Common.InternalEnums.FreeDrawDataReason; // jjkru (its members by declaration order: mttnp None, mttnq EngineChanged, mttnt PropertyChanged, mttnw Resize)

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewRound
{
	/// <summary>
	/// Both constructors call the virtual Construct, so an override of Construct or of the abstract
	/// members it calls runs before the derived constructor body has run.
	/// </summary>
	[Description("Base class for Smith -and Polar views."), Serializable]
	public abstract class ViewRoundBase : View2D
	{
		/// <summary>
		/// The callback sends values set from outside into SetZoomScale. SetZoomScale updates
		/// m_dZoomScale before it writes this property, so its own writes reach the callback as no
		/// change and do not recurse.
		/// </summary>
		public static readonly DependencyProperty ZoomScaleProperty = DependencyProperty.Register(
			"ZoomScale", typeof(double), typeof(ViewRoundBase),
			new PropertyMetadata(
				1d,
				ZoomScale_PropertyChanged));

		/// <summary>
		/// Defaults to false. A change runs HandleMarginsChanged and then invalidates the chart.
		/// </summary>
		public static readonly DependencyProperty AutoSizeMarginsProperty = DependencyProperty.Register(
			"AutoSizeMargins", typeof(bool), typeof(ViewRoundBase),
			new PropertyMetadata(
				false,
				AutoSizeMargins_PropertyChanged));

		/// <summary>
		/// Starts as null. CreatetbMarginBorder puts a hidden ThinBorder here during construction,
		/// so the getter normally returns an instance.
		/// </summary>
		public static readonly DependencyProperty BorderProperty = DependencyProperty.Register(
			"Border", typeof(ThinBorder), typeof(ViewRoundBase),
			new PropertyMetadata(
				null,
				Border_PropertyChanged));

		static ViewRoundBase()
		{
			// Replaces the inherited margin default with (10,30,10,10) for every round view, which
			// is the same value Construct assigns. The base change and coerce callbacks are kept.
			ViewBase.MarginsProperty.OverrideMetadata(typeof(ViewRoundBase), new PropertyMetadata(
				new Thickness(10d, 30d, 10d, 10d),
				new PropertyChangedCallback(ViewBase.ChangeMargins),
				new CoerceValueCallback(new ChartNode.CoerceValueDelegate(ViewBase.CoerceMargins).Invoke)));
		}

		/// <summary>
		/// Mirrors the ZoomScale property. Only SetZoomScale writes it, and it stores the absolute
		/// value, so a requested scale of -2 is kept as 2.
		/// </summary>
		internal double m_dZoomScale=1d;
		/// <summary>
		/// This is the zoom center in unit-circle coordinates, and it is the only zoom center
		/// object this view owns. SetZoomCenter copies values into it rather than replacing it, so
		/// the property-change routing in angla can recognise it by reference.
		/// </summary>
		protected PointUnitCircle m_pucZoomCenter;
		[NonSerialized]
		internal double mtyiu;
		[NonSerialized]
		protected float m_fDiameterNaturalPx=float.NaN;
		[NonSerialized]
		protected double m_dOuterRadSq;
		[NonSerialized]
		internal double mtyiv;
		[NonSerialized]
		internal float mtyiw;
		[NonSerialized]
		private RD_DX::PointFloat m_ptCenter=new RD_DX::PointFloat(float.NaN, float.NaN);
		[NonSerialized]
		internal RD_DX::PointFloat mtyiy;
		[NonSerialized]
		internal RD_DX::PointFloat m_PanStartZP;
		[NonSerialized]
		private bool m_bPanning;
		[NonSerialized]
		private PointInt m_ptZoomStart;
		[NonSerialized]
		private PointInt m_ptZoomEnd;
		[NonSerialized]
		private Stack<ZoomState> m_zoomStack = new Stack<ZoomState>(10);
		/// <summary>
		/// Serialized, so a deserialized instance keeps it true. Construct throws if it is called a
		/// second time.
		/// </summary>
		private bool m_bConstructed;
		[NonSerialized]
		private int m_iItemCount;
		/// <summary>
		/// Set by mtyjv and consumed by mtyju, which then runs HandleViewChanged once.
		/// </summary>
		private bool m_bSizingDirty;
		internal LegendBoxRound m_legendBox;
		[NonSerialized]
		internal List<BatchTextDrawItem> mtyjg;
		[NonSerialized]
		internal List<BatchTextDrawItem> m_listRoundAxisTitles;
		[NonSerialized]
		private global::ElvaRo.RenderingEngine.DrawData m_contentMask;
		[NonSerialized]
		internal List<global::ElvaRo.RenderingEngine.DrawData> mtyjd=new List<global::ElvaRo.RenderingEngine.DrawData>();
		[NonSerialized]
		private bool m_bAxesDirty=true;
		[NonSerialized]
		protected bool m_bViewDirty=true;
		[NonSerialized]
		protected bool m_bContentMaskDirty=true;
		/// <summary>
		/// Serialized, unlike the other dirty flags. SetZoomScale sets it and mtqyw clears it
		/// together with m_bViewDirty.
		/// </summary>
		internal bool m_bZoomScaleDirty=true;
		/// <summary>
		/// Series that won the last successful FindClosestPoint. A search that finds nothing leaves
		/// the previous value in place.
		/// </summary>
		internal SeriesBaseRound seriesFound;

		/// <summary>
		/// Snapshot of center and scale kept on m_zoomStack. The scale is stored as a float, so
		/// popping compares a float against the double m_dZoomScale.
		/// </summary>
		private struct ZoomState
		{
			public PointUnitCircle Center;
			public float Scale;
		}

		internal ViewRoundBase()
		{
			this.Construct();
		}

		internal ViewRoundBase(LightningChart chart) : base(chart)
		{
			this.Construct();
		}

		/// <summary>
		/// Subclasses supply content through these members. In the calls here, passing true to
		/// GetAnnotations or GetEventMarkerEnumerator is used for pointer hit-testing and passing
		/// false for maintenance and freeing.
		/// </summary>
		protected abstract void CreateLegendBox();

		protected abstract RectangleXYF GetDataBounds();

		/// <summary>
		/// Returns the nearest pixel point of one series and its distance. The other
		/// FindClosestPoint overload keeps the series with the smallest distance.
		/// </summary>
		internal abstract RD_DX::PointFloat FindClosestPoint(RD_DX::PointFloat point, SeriesBaseRound series, out double distance);

		internal abstract int muehq(RD_DX::PointFloat point, SeriesBaseRound series, out double distance, out double firstValue, out double secondValue);

		internal abstract IEnumerator GetLegedBoxObjectContainersIterator();

		internal abstract MultiList<ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationRound> GetAnnotations(bool interactive=false);

		internal abstract List<RoundItemBase> GetAllSeries();

		internal abstract IEnumerator<ElvaRo.WPF.ChartingMVVM.EventMarkers.RoundEventMarkerBase> GetEventMarkerEnumerator(bool interactive=false);

		/// <summary>
		/// Converts a zoom factor to a pixel radius. ZoomToLabelsArea divides a pixel offset by
		/// this radius to get a unit-circle center.
		/// </summary>
		protected abstract double CalcRadius(double zoomFactor);

		internal abstract ZoomPanOptionsRound GetZoomPanOptions();

		protected virtual void Construct()
		{
			// The guard flag is only set near the end of the method, so a second call made later,
			// including after deserialization, throws.
			if (this.m_bConstructed)
			{
				throw new Exception("Constructed many time...");
			}
			// Without a chart there is no subscription here. SetSubNodeOwners subscribes later,
			// when the view is attached.
			if (this.m_chart!=null)
			{
				this.m_chart.RenderingEngineChanged+=new LightningChart.RenderingEngineChangedHandler(this.OnRenderingEngineChanged);
			}
			// The zoom center is created before the legend box and the sizing steps, because
			// SizeChanged and ResetZoom below work with it.
			this.m_pucZoomCenter=new PointUnitCircle(0d, 0d, this);
			this.Margins=new Thickness(10d, 30d, 10d, 10d);
			this.CreateGraphFill();
			this.CreateLegendBox();
			this.CreateZoomPanOptions();
			// Without a chart, a 100 by 100 client size stands in so that the margin area has a
			// finite size.
			if (this.m_chart!=null)
			{
				this.SizeChanged(this.m_chart.m_iClientSizeW, this.m_chart.m_iClientSizeH);
			}
			else
			{
				this.SizeChanged(100, 100);
			}
			// Computed after SizeChanged, because it reads m_rectfMarginArea.
			this.m_fDiameterNaturalPx=this.CalcNaturalDiameter();
			// A silent reset raises no zoom or pan events during construction. ResetZoom does
			// nothing when there is no chart.
			this.ResetZoom(true);
			this.mtyjg=new List<BatchTextDrawItem>(10);
			this.m_listRoundAxisTitles=new List<BatchTextDrawItem>(10);
			// The flag is set before the border is created, so that creating the border cannot
			// re-enter the construction guard.
			this.m_bConstructed=true;
			this.CreatetbMarginBorder(); 
		}

		/// <summary>
		/// Disposes the old border only when a different instance replaces it. Passing null does
		/// not leave the view without a border, because a fresh hidden one is created.
		/// </summary>
		private void SetMarginBorder(ThinBorder border)
		{
			if (this.m_tbMarginBorder!=null && this.m_tbMarginBorder!=border)
			{
				this.m_tbMarginBorder.Dispose();
			}
			this.m_tbMarginBorder=border;
			if (this.m_tbMarginBorder!=null)
			{
				this.m_tbMarginBorder.SetSubNodeOwners(this);
			}
			else
			{
				this.CreatetbMarginBorder();
			}
		}

		/// <summary>
		/// SetCurrentValue updates the Border property and the border's Visible property without
		/// removing existing bindings. The default border is hidden.
		/// </summary>
		protected virtual void CreatetbMarginBorder()
		{
			this.m_tbMarginBorder=new ThinBorder(this, false);
			this.SetCurrentValue(ViewRoundBase.BorderProperty, this.m_tbMarginBorder);
			this.m_tbMarginBorder.SetCurrentValue(ThinBorder.VisibleProperty, false);
		}
		/// <summary>
		/// Creates the default radial-gradient background. The internal color fields are set first
		/// and then mirrored into the fill's dependency properties, so reading those properties
		/// gives the same colors the renderer uses.
		/// </summary>
		private void CreateGraphFill()
		{
			if (this.m_fillGraph!=null)
			{
				this.m_fillGraph.Dispose();
			}
			this.m_fillGraph=new Fill(this);
			ChartTools.SetColorAndUpdateColorRD(ref this.m_fillGraph.m_colorUI, DefaultColors.GraphBackground, ref this.m_fillGraph.m_color);
			ChartTools.SetColorAndUpdateColorRD(ref this.m_fillGraph.m_colorGradientUI, DefaultColors.GraphBackgroundGradient, ref this.m_fillGraph.m_colorGradient);
			this.m_fillGraph.m_enumGradientFillType=GradientFill.Radial;
			this.m_fillGraph.SetCurrentValue(Fill.ColorProperty, this.m_fillGraph.m_colorUI);
			this.m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, this.m_fillGraph.m_colorGradientUI);
			this.m_fillGraph.SetCurrentValue(Fill.GradientFillProperty, this.m_fillGraph.m_enumGradientFillType);
			this.SetCurrentValue(View2D.GraphBackgroundProperty, this.m_fillGraph);

		}

		/// <summary>
		/// Managed members are disposed only when disposing is true. The references are set to null
		/// in both cases before the base class runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.FreeDrawData();
				if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(this.m_chart, false))
				{
					this.m_chart.RenderingEngineChanged-=new LightningChart.RenderingEngineChangedHandler(this.OnRenderingEngineChanged);
				}
				// Every annotation is disposed here, not only interactive ones, because false is
				// passed to GetAnnotations.
				foreach (object annotation in this.GetAnnotations(false))
				{
					ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationRound annotationRound=(ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationRound)annotation;
					annotationRound.Dispose();
				}
				if (this.mtyjg!=null)
				{
					this.mtyjg.DisposeAllAndClear<BatchTextDrawItem>();
				}
				if (this.m_listRoundAxisTitles!=null)
				{
					this.m_listRoundAxisTitles.DisposeAllAndClear<BatchTextDrawItem>();
				}
				if (this.m_legendBox!=null)
				{
					this.m_legendBox.Dispose();
				}
				if (this.m_tbMarginBorder!=null)
				{
					this.m_tbMarginBorder.Dispose();
				}
				if (this.m_pucZoomCenter!=null)
				{
					this.m_pucZoomCenter.Dispose();
				}
				this.mtyjd.DisposeAllAndClear<global::ElvaRo.RenderingEngine.DrawData>();
			}
			this.m_tbMarginBorder=null;
			this.m_listRoundAxisTitles=null;
			this.mtyjg=null;
			this.m_legendBox=null;
			this.mtyjd=null;
			this.m_contentMask=null;
			this.m_pucZoomCenter=null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Stores the reason first. FreeDrawData passes the stored reason on to every annotation
		/// through mtybf.
		/// </summary>
		internal void mtuov(FreeDrawDataReason freeMode)
		{
			this.m_freeDrawDataReason=freeMode;
			this.FreeDrawData();
		}

		/// <summary>
		/// Frees markers, zoom drawings, annotations, the legend box, the background fill, the
		/// content mask and the owned draw data in that order, and then the base data. The content
		/// mask is set to null, so the next mtyjy call rebuilds it.
		/// </summary>
		internal override void FreeDrawData()
		{
			this.FreeMarkersDrawData(false);
			this.FreeZoomDrawData();
			this.mtybf(this.m_freeDrawDataReason);
			if (this.m_legendBox!=null)
			{
				this.m_legendBox.FreeDrawData();
			}
			if (this.m_fillGraph!=null)
			{
				this.m_fillGraph.Dispose();
			}
			ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(this.m_contentMask);
			this.m_contentMask=null;
			this.mtyjd.DisposeAllAndClear<global::ElvaRo.RenderingEngine.DrawData>();
			base.FreeDrawData();
		}
		/// <summary>
		/// Frees draw data of every marker returned by the non-interactive enumerator. A null
		/// enumerator is allowed and means that there are no markers.
		/// </summary>
		public virtual void FreeMarkersDrawData(bool creatingDeviceOrDisposing=false)
		{
			IEnumerator<ElvaRo.WPF.ChartingMVVM.EventMarkers.RoundEventMarkerBase> enumerator=this.GetEventMarkerEnumerator(false);
			if (enumerator != null)
			{
				while (enumerator.MoveNext())
				{
					enumerator.Current.FreeDrawData(creatingDeviceOrDisposing);
				}
			}
		}

		/// <summary>
		/// The freeMode value is passed to each annotation unchanged. When called without an
		/// argument, it uses PropertyChanged.
		/// </summary>
		internal void mtybf(FreeDrawDataReason freeMode=FreeDrawDataReason.PropertyChanged)
		{
			MultiList<ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationRound> annotations=this.GetAnnotations(false);
			if (annotations != null)
			{
				foreach (object annotation in annotations)
				{
					((ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationRound)annotation).FreeDrawData(freeMode);
				}
			}
		}

		/// <summary>
		/// Passes the device or disposing flag on to every series returned by GetAllSeries.
		/// </summary>
		internal override void FreeAllSeriesDrawData(bool creatingDeviceOrDisposing=false)
		{
			foreach (RoundItemBase b in this.GetAllSeries())
			{
				b.FreeDrawData(creatingDeviceOrDisposing);
			}
		}

		/// <summary>
		/// Runs the base step first, then frees each series' legend icon data so the icons are
		/// rebuilt.
		/// </summary>
		internal override void PendingFreeLegendBoxIconData()
		{
			base.PendingFreeLegendBoxIconData();
			foreach (RoundItemBase b in this.GetAllSeries())
			{
				b.FreeLegendBoxIconData();
			}
		}

		/// <summary>
		/// Disposes the two zoom rectangle fills held by the zoom options, if present, before the
		/// base frees its zoom draw data.
		/// </summary>
		protected override void FreeZoomDrawData()
		{
			ZoomPanOptionsRound zoomPanOptions=this.GetZoomPanOptions();
			if (zoomPanOptions!=null)
			{
				if (zoomPanOptions.ZoomOutRectFill!=null)
				{
					zoomPanOptions.ZoomOutRectFill.Dispose();
				}
				if (zoomPanOptions.ZoomRectFill!=null)
				{
					zoomPanOptions.ZoomRectFill.Dispose();
				}
			}
			base.FreeZoomDrawData();
		}

		/// <summary>
		/// Reattaches this view and its children to a parent and returns true if any child reported
		/// a change.
		/// </summary>
		internal override bool SetSubNodeOwners(IChartNodeInt parent)
		{
			// True only when a parent is given and the view had no chart before, which marks the
			// first attachment.
			bool firstAttach=(parent==null ? false : this.m_chart==null);
			// Unsubscribes from the old chart before the base call can replace m_chart, then
			// subscribes to the new one, so the handler is never subscribed twice.
			if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(this.m_chart, false))
			{
				this.m_chart.RenderingEngineChanged-=new LightningChart.RenderingEngineChangedHandler(this.OnRenderingEngineChanged);
			}
			bool changed=base.SetSubNodeOwners(parent);
			if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(this.m_chart, false))
			{
				this.m_chart.RenderingEngineChanged+=new LightningChart.RenderingEngineChangedHandler(this.OnRenderingEngineChanged);
				// On first attachment the view sizes itself to the chart's client area and
				// silently resets the zoom, because construction may have run with the 100 by 100
				// fallback.
				if (firstAttach)
				{
					this.SizeChanged(this.m_chart.m_iClientSizeW, this.m_chart.m_iClientSizeH);
					this.ResetZoom(true);
				}
			}
			IEnumerator<ElvaRo.WPF.ChartingMVVM.EventMarkers.RoundEventMarkerBase> enumerator=this.GetEventMarkerEnumerator(false);
			if (enumerator != null)
			{
				while (enumerator.MoveNext())
				{
					if (enumerator.Current==null)
					{
						continue;
					}
					changed|=enumerator.Current.SetSubNodeOwners(this);
				}
			}
			MultiList<ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationRound> annotations=this.GetAnnotations(false);
			if (annotations != null)
			{
				foreach (ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationRound annotationRound in annotations)
				{
					if (annotationRound==null)
					{
						continue;
					}
					changed|=annotationRound.SetSubNodeOwners(this);
				}
			}
			if (this.m_legendBox!=null)
			{
				changed|=this.m_legendBox.SetSubNodeOwners(this);
			}
			List<RoundItemBase> roundItemBases=this.GetAllSeries();
			int count=roundItemBases.Count;
			// When the series count differs from the last call, all series draw data is freed.
			// Legend icons are freed only while the legend is visible.
			if (count!=this.m_iItemCount)
			{
				this.FreeAllSeriesDrawData(false);
				if (this.m_legendBox!=null && this.m_legendBox.m_bVisible)
				{
					this.FreeAllLegendBoxIconData();
				}
				this.m_iItemCount=count;
			}
			foreach (RoundItemBase roundItemBase in roundItemBases)
			{
				changed|=roundItemBase.SetSubNodeOwners(this);
			}
			return changed;
		}

		/// <summary>
		/// Fields marked NonSerialized come back at their default values after deserialization, and
		/// field initializers do not run. This method restores the NaN sentinels, fresh collections
		/// and dirty flags, and then recomputes the natural diameter.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			this.m_fDiameterNaturalPx=float.NaN;
			this.mtyiu=0;
			this.m_dOuterRadSq=0;
			this.mtyiv=0;
			this.mtyiw=0f;
			this.m_ptCenter=new RD_DX::PointFloat(float.NaN, float.NaN);
			this.mtyiy=new RD_DX::PointFloat();
			this.m_PanStartZP=new RD_DX::PointFloat();
			this.m_bPanning=false;
			this.m_ptZoomStart=new PointInt();
			this.m_ptZoomEnd=new PointInt();
			this.m_zoomStack=new Stack<ZoomState>(10);
			this.mtyjd=new List<global::ElvaRo.RenderingEngine.DrawData>();
			this.m_iItemCount=0;
			this.m_bAxesDirty=true;
			this.m_bViewDirty=true;
			this.m_bContentMaskDirty=true;
			this.mtyjg=new List<BatchTextDrawItem>(10);
			this.m_listRoundAxisTitles=new List<BatchTextDrawItem>(10);
			this.m_contentMask=null;
			this.m_fDiameterNaturalPx=this.CalcNaturalDiameter();
		}

		/// <summary>
		/// The setter is private and goes through mtyjj, so every write through the property also
		/// marks the content mask dirty.
		/// </summary>
		internal RD_DX::PointFloat DrawingCenter
		{
			get
			{
				return this.m_ptCenter;
			}
			private set
			{
				this.mtyjj(value);
			}
		}
		/// <summary>
		/// Assigns only when the value really changes, so an unchanged center keeps the cached
		/// content mask.
		/// </summary>
		internal void mtyjj(RD_DX::PointFloat center)
		{
			if (this.m_ptCenter!=center)
			{
				this.m_bContentMaskDirty=true;
				this.m_ptCenter=center;
			}
		}

		/// <summary>
		/// Returns false at once when newCenter is the stored instance itself. With events on, a
		/// BeforePanning handler can cancel, and then nothing is copied and Panned is not raised.
		/// Values are copied into the existing m_pucZoomCenter instead of replacing it.
		/// </summary>
		protected virtual bool SetZoomCenter(PointUnitCircle newCenter, bool emitEvents=true)
		{
			PointUnitCircle pointUnitCircle=this.m_pucZoomCenter;
			if (pointUnitCircle==newCenter)
			{
				return false;
			}
			bool flag=true;
			if (emitEvents)
			{
				flag=!this.FireBeforePanningEvent(newCenter);
			}
			if (flag)
			{
				this.m_pucZoomCenter.SetValues(newCenter);
			}
			// The non-short-circuit & has the same effect here as &&, since both sides are plain
			// booleans. Panned is raised only after values were actually copied.
			if (emitEvents & flag)
			{
				this.FirePannedEvent(pointUnitCircle);
			}
			return flag;
		}

		/// <summary>
		/// Returns false for an unchanged value. A cancelled BeforeZooming leaves the scale
		/// unchanged and raises no Zoomed event, and the method then returns false.
		/// </summary>
		protected bool SetZoomScale(double newZoomScale, bool emitEvents=true)
		{
			if (newZoomScale==this.m_dZoomScale)
			{
				return false;
			}
			double mDZoomScale=this.m_dZoomScale;
			bool flag=true;
			if (emitEvents)
			{
				flag=!this.FireBeforeZoomingEvent((float)newZoomScale);
			}
			if (flag)
			{
				// A negative scale is stored as its absolute value, so -0.5 becomes 0.5.
				// BeforeZooming still sees the signed value, because it runs earlier.
				if (newZoomScale < 0)
				{
					newZoomScale=-newZoomScale;
				}
				// m_dZoomScale is assigned before SetValue, so ZoomScale_PropertyChanged finds no
				// difference and does not call this method again.
				this.m_dZoomScale=newZoomScale;
				this.SetValue(ViewRoundBase.ZoomScaleProperty, newZoomScale);
				this.m_bZoomScaleDirty=true;
			}
			if (emitEvents & flag)
			{
				// Zoomed receives the scale from before the change, saved in mDZoomScale.
				this.FireAfterZoomingEvent((float)mDZoomScale);
			}
			return flag;
		}

		/// <summary>
		/// This converts a pixel position to a unit-circle center, using m_pfMarginCenter as the origin and
		/// mtyiw as the pixels per unit. The Y value is negated because screen Y grows downward.
		/// Example: m_pfMarginCenter=(200,150), coord=(150,150), mtyiw=100 gives (0.5, 0).
		/// </summary>
		private PointUnitCircle CoordToZoomCenter(RD_DX::PointFloat coord)
		{
			RD_DX::PointFloat ptMouseCurrent=(this.m_pfMarginCenter - coord) / this.mtyiw;
			return new PointUnitCircle(ptMouseCurrent.X, (double)(-ptMouseCurrent.Y), null);
		}

		/// <summary>
		/// Inverse of CoordToZoomCenter. With m_pfMarginCenter (200,150), center (0.5,0) and mtyiw
		/// 100, it gives (200-50, 150) = (150,150).
		/// </summary>
		private RD_DX::PointFloat ZoomCenterToCoord(PointUnitCircle center)
		{
			RD_DX::PointFloat point=this.m_pfMarginCenter;
			RD_DX::PointFloat pointFloat=new RD_DX::PointFloat((float)center.X, (float)(-center.Y));
			return point - pointFloat * this.mtyiw;
		}

		/// <summary>
		/// A renderer change goes through the same path as a zoom or pan, so annotations and
		/// markers are freed and the view is marked dirty.
		/// </summary>
		private void OnRenderingEngineChanged(RendererDeviceType deviceType, RenderDeviceInfo deviceInfo, LightningChart chart, DateTime time)
		{
			this.HandleViewChanged();
		}

		/// <summary>
		/// Float form of mtyiu.
		/// </summary>
		internal float mtykh
		{
			get
			{
				return (float)this.mtyiu;
			}
		}
		/// <summary>
		/// Raises the chart's begin/end update count around Zoom. While the count is not zero, the
		/// inner zoom helpers skip their _MessageCountDeploymentKeyUpdate call. The lock guards the
		/// counter only, not the zoom itself.
		/// </summary>
		internal void mtyad(int startX, int startY, int stopX, int stopY)
		{
			lock (this.m_chart.m_renderingStateLock)
			{
				this.m_chart.m_iBeginEndUpdateCount++;
			}
			this.Zoom(startX, startY, stopX, stopY);
			lock (this.m_chart.m_renderingStateLock)
			{
				this.m_chart.m_iBeginEndUpdateCount--;
			}
		}

		/// <summary>
		/// Zooms to an absolute scale while keeping the pixel under coord fixed. The center works
		/// out to coord - coord/z + (margin top-left + margin size/2)/z, which is then converted to
		/// unit-circle values.
		/// </summary>
		internal void mtyjn(PointInt coord, double zoomScale)
		{
			if (this.m_chart==null)
			{
				return;
			}
			// Any scale with an absolute value under 0.001 is replaced by +0.001, so 0 or -0.0005
			// becomes 0.001, while -2 passes through and SetZoomScale later drops its sign.
			if (System.Math.Abs(zoomScale) < 0.001)
			{
				zoomScale=0.001;
			}
			RD_DX::PointFloat graphSize=this.ViewSize;
			RD_DX::PointFloat point=new RD_DX::PointFloat(coord.X, coord.Y);
			RD_DX::PointFloat relative=point / graphSize;
			RD_DX::PointFloat scaledSize=graphSize / (float)zoomScale;
			RD_DX::PointFloat offset=relative * scaledSize;
			// Example: z=2, margin area at (0,0) of size 400x300 equal to ViewSize, coord
			// (100,100). This gives (100,100)-(50,50)+(0,0)+(200,150)/2 = (150,125).
			RD_DX::PointFloat center=point - offset + ElvaRo.Common.InternalExtensions.InternalExtensions.LTC(this.m_rectfMarginArea) / graphSize * scaledSize + ElvaRo.Common.InternalExtensions.InternalExtensions.SizeToPF(this.m_rectfMarginArea) / graphSize * scaledSize / 2f;
			this.ZoomAbsolute(this.CoordsToUCValue(center, false), zoomScale);
		}
		/// <summary>
		/// Same center computation as mtyjn, but the factor multiplies the current scale in
		/// ZoomRelative instead of replacing it. The wheel handler calls it.
		/// </summary>
		internal void mtyau(PointInt coord, double factor)
		{
			if (this.m_chart==null)
			{
				return;
			}
			if (System.Math.Abs(factor) < 0.001)
			{
				factor=0.001;
			}
			RD_DX::PointFloat graphSize=this.ViewSize;
			RD_DX::PointFloat point=new RD_DX::PointFloat(coord.X, coord.Y);
			RD_DX::PointFloat relative=point / graphSize;
			RD_DX::PointFloat scaledSize=graphSize / (float)factor;
			RD_DX::PointFloat offset=relative * scaledSize;
			RD_DX::PointFloat center=point - offset + ElvaRo.Common.InternalExtensions.InternalExtensions.LTC(this.m_rectfMarginArea) / graphSize * scaledSize + ElvaRo.Common.InternalExtensions.InternalExtensions.SizeToPF(this.m_rectfMarginArea) / graphSize * scaledSize / 2f;
			this.ZoomRelative(this.CoordsToUCValue(center, false), factor);
		}

		/// <summary>
		/// Runs only when the center or the factor differs from the current state. Both setters and
		/// HandleViewChanged run inside an increment of the chart's begin/end update count.
		/// </summary>
		private void ZoomRelative(PointUnitCircle center, double factor)
		{
			if (this.m_pucZoomCenter!=center || factor!=this.m_dZoomScale)
			{
				lock (this.m_chart.m_renderingStateLock)
				{
					this.m_chart.m_iBeginEndUpdateCount++;
				}
				// The non-short-circuit | makes both setters run even when the center did not
				// change. The view is rebuilt if either setter applied its change. Example: scale
				// 2 with factor 1.24 gives 2.48.
				if (this.SetZoomCenter(center, true) | this.SetZoomScale(this.m_dZoomScale * factor, true))
				{
					this.HandleViewChanged();
				}
				lock (this.m_chart.m_renderingStateLock)
				{
					this.m_chart.m_iBeginEndUpdateCount--;
				}
			}
			// The chart's _MessageCountDeploymentKeyUpdate is called only when no outer update is
			// open and the view is dirty. Inside mtyad it is skipped.
			if (this.m_chart.m_iBeginEndUpdateCount==0 && this.m_bViewDirty)
			{
				this.m_chart._MessageCountDeploymentKeyUpdate();
			}
		}

		/// <summary>
		/// Same pattern as ZoomRelative, except that zoomScale replaces the current scale.
		/// </summary>
		private void ZoomAbsolute(PointUnitCircle center, double zoomScale)
		{
			if (this.m_pucZoomCenter!=center || zoomScale!=this.m_dZoomScale)
			{
				lock (this.m_chart.m_renderingStateLock)
				{
					this.m_chart.m_iBeginEndUpdateCount++;
				}
				if (this.SetZoomCenter(center, true) | this.SetZoomScale(zoomScale, true))
				{
					this.HandleViewChanged();
				}
				lock (this.m_chart.m_renderingStateLock)
				{
					this.m_chart.m_iBeginEndUpdateCount--;
				}
			}
			if (this.m_chart.m_iBeginEndUpdateCount==0 && this.m_bViewDirty)
			{
				this.m_chart._MessageCountDeploymentKeyUpdate();
			}
		}

		/// <summary>
		/// Zooms so that a pixel rectangle fills the view. The new scale is |ViewSize.X *
		/// currentScale / rect.Width|. For example, 400 * 1 / 100 gives 4. The center is the
		/// rectangle's top-left shifted by the margin offsets, scaled by the rectangle size.
		/// </summary>
		internal void mtyjo(RectangleXYF rect)
		{
			// Makes width and height positive first, so a rectangle dragged backwards gives the
			// same center as the same area dragged forwards.
			MathRoutines.MakeRectPositive(ref rect);
			RD_DX::PointFloat graphSize=this.ViewSize;
			RD_DX::PointFloat rectSize=ElvaRo.Common.InternalExtensions.InternalExtensions.SizeToPF(rect);
			RD_DX::PointFloat center=ElvaRo.Common.InternalExtensions.InternalExtensions.LTC(rect) + ElvaRo.Common.InternalExtensions.InternalExtensions.LTC(this.m_rectfMarginArea) / graphSize * rectSize + ElvaRo.Common.InternalExtensions.InternalExtensions.SizeToPF(this.m_rectfMarginArea) / graphSize * rectSize / 2f;
			PointUnitCircle pointUnitCircle=this.CoordsToUCValue(center, false);
			// The setters run between BeginUpdateChange and EndUpdateChange. HandleViewChanged
			// runs afterwards, and only if a setter applied its change.
			this.m_chart.BeginUpdateChange();
			bool changed=this.SetZoomCenter(pointUnitCircle, true) | this.SetZoomScale((float)System.Math.Abs(graphSize.X * this.m_dZoomScale / rect.Width), true);
			this.m_chart.EndUpdateChange(true);
			if (changed)
			{
				this.HandleViewChanged();
			}
			if (this.m_chart.m_iBeginEndUpdateCount==0 && this.m_bViewDirty)
			{
				this.m_chart._MessageCountDeploymentKeyUpdate();
			}
		}

		/// <summary>
		/// Moves the drawing center to where the current zoom center maps, which also marks the
		/// content mask dirty.
		/// </summary>
		protected virtual void ZoomCenterChanged()
		{
			if (this.m_pucZoomCenter!=null)
			{
				this.mtyjj(this.ZoomCenterToCoord(this.m_pucZoomCenter));
			}
		}

		/// <summary>
		/// Returns false without a chart. Otherwise it sets center (0,0) and scale 1 and reports
		/// whether either changed. When silent is true, no events are raised.
		/// </summary>
		private bool ResetZoom(bool silent=false)
		{
			if (this.m_chart==null)
			{
				return false;
			}
			bool flag=false;
			// The temporary center has no owner and is disposed at the end of the block.
			// SetZoomCenter copies its values, so m_pucZoomCenter does not refer to it afterwards.
			using (PointUnitCircle pointUnitCircle=new PointUnitCircle(0d, 0d, (IChartNode)null))
			{
				flag |= this.SetZoomCenter(pointUnitCircle, !silent);
			}
			flag |= this.SetZoomScale((double)1, !silent);
			return flag;
		}

		/// <summary>
		/// After the base recomputes the margins, the natural diameter and the drawing center are
		/// derived again and the view is marked dirty.
		/// </summary>
		protected override void CalcMarginEffects()
		{
			base.CalcMarginEffects();
			this.m_fDiameterNaturalPx=this.CalcNaturalDiameter();
			if (this.m_pucZoomCenter!=null)
			{
				this.mtyjj(this.ZoomCenterToCoord(this.m_pucZoomCenter));
			}
			this.HandleViewChanged();
		}

		/// <summary>
		/// Example: a 400x300 margin area gives 300, so the unzoomed circle fits the shorter side.
		/// </summary>
		private float CalcNaturalDiameter()
		{
			RD_DX::RectangleRD rectangleRD=this.m_rectfMarginArea;
			return System.Math.Min(rectangleRD.Width, rectangleRD.Height);
		}

		/// <summary>
		/// Converts a pixel to unit-circle values as (x*dpiX - cx)/mtyiw and (y*dpiY -
		/// cy)/(-mtyiw). Example without DIP: center (200,150), mtyiw 100 and pixel (250,100) give
		/// (0.5,0.5). It throws ArgumentException when the view has no chart.
		/// </summary>
		public void CoordsToUCValue(ref PointFloat screenCoords, bool useDip=true)
		{
			if (this.m_chart==null)
			{
				throw new ArgumentException("LightningChart has not engine yet");
			}
			RD_DX::PointFloat center=this.DrawingCenter;
			double num=(double)this.mtyiw;
			// With useDip true, the input is in device-independent units, so it is first scaled by
			// the chart's amxbu and m_fDPIYCoeff factors. The Y axis is inverted because
			// unit-circle Y grows upward.
			screenCoords.X=(float)((screenCoords.X * (useDip ? this.m_chart.amxbu : (double)1) - center.X) / num);
			screenCoords.Y=(float)((screenCoords.Y * (useDip ? this.m_chart.m_fDPIYCoeff : (double)1) - center.Y) / (double)(-num));
		}
		internal void CoordsToUCValue(ref RD_DX::PointFloat coords, bool useDip=true)
		{
			if (this.m_chart==null)
			{
				throw new ArgumentException("LightningChart has not engine yet");
			}
			RD_DX::PointFloat center=this.DrawingCenter;
			double num=(double)this.mtyiw;
			coords.X=(float)((coords.X * (useDip ? this.m_chart.amxbu : (double)1) - center.X) / num);
			coords.Y=(float)((coords.Y * (useDip ? this.m_chart.m_fDPIYCoeff : (double)1) - center.Y) / (double)(-num));
		}

		/// <summary>
		/// Value overload. It works on the copy passed in and wraps the result in an unowned
		/// PointUnitCircle.
		/// </summary>
		public PointUnitCircle CoordsToUCValue(PointFloat screenCoords, bool useDip=true)
		{
			this.CoordsToUCValue(ref screenCoords, useDip);
			return new PointUnitCircle(screenCoords.X, screenCoords.Y, null);
		}

		internal PointUnitCircle CoordsToUCValue(RD_DX::PointFloat coords, bool useDip=true)
		{
			this.CoordsToUCValue(ref coords, useDip);
			return new PointUnitCircle(coords.X, coords.Y, null);
		}

		/// <summary>
		/// Inverse of CoordsToUCValue. Example without DIP: (0.5,0.5) with center (200,150) and
		/// mtyiw 100 gives (250,100). Unlike CoordsToUCValue, it has no chart check.
		/// </summary>
		public void UCValueToCoord(ref PointFloat coords, bool useDip=true)
		{
			RD_DX::PointFloat center=this.DrawingCenter;
			double num=(double)this.mtyiw;
			coords.X=(float)((coords.X * num + center.X) / (useDip ? this.m_chart.amxbu : 1));
			coords.Y=(float)((-(double)coords.Y * num + center.Y) / (useDip ? this.m_chart.m_fDPIYCoeff : 1));
		}

		internal void UCValueToCoord(ref RD_DX::PointFloat coords, bool useDip=true)
		{
			RD_DX::PointFloat center=this.DrawingCenter;
			double num=(double)this.mtyiw;
			coords.X=(float)((coords.X * num + center.X) / (useDip ? this.m_chart.amxbu : 1));
			coords.Y=(float)((-(double)coords.Y * num + center.Y) / (useDip ? this.m_chart.m_fDPIYCoeff : 1));
		}

		public PointFloat UCValueToCoord(PointFloat ucValue, bool useDip=true)
		{
			this.UCValueToCoord(ref ucValue, useDip);
			return ucValue;
		}

		internal RD_DX::PointFloat UCValueToCoord(RD_DX::PointFloat coords, bool useDip=true)
		{
			this.UCValueToCoord(ref coords, useDip);
			return coords;
		}

		/// <summary>
		/// Takes X and Y from the PointUnitCircle and returns pixels, in DIP when useDip is true.
		/// </summary>
		public PointFloat UCValueToCoord(PointUnitCircle ucValue, bool useDip=true)
		{
			PointFloat pointFloat=new PointFloat((float)ucValue.X, (float)ucValue.Y);
			this.UCValueToCoord(ref pointFloat, useDip);
			return pointFloat;
		}

		/// <summary>
		/// Sends child change notifications to the matching frees. The zoom center is recognised by
		/// reference, series and axes by type, annotations separately. Then flag bits decide the
		/// wider frees, and finally the notification is forwarded to the base with this view as
		/// sender.
		/// </summary>
		internal override void ChildPropertyChanged(object sender, object item, uint flags, string propertyName)
		{
			// A change to the zoom center rebuilds the view and moves the drawing center. The
			// round-item and axis branches are then skipped.
			if (item==this.m_pucZoomCenter)
			{
				this.HandleViewChanged();
				this.ZoomCenterChanged();
			}
			else if (sender is RoundItemBase)
			{
				// For a round item, a series title or bit 32 frees that item's draw data.
				// Otherwise bit 2 does the same.
				if (item is ElvaRo.WPF.ChartingMVVM.Titles.RoundSeriesTitle || (flags & 32) == 32)
				{
					((RoundItemBase)sender).FreeDrawData(false);
				}
				else if ((flags & 2) == 2)
				{
					((RoundItemBase)sender).FreeDrawData(false);
				}
			}
			else if (sender is AxisRoundBase)
			{
				// Any axis change marks the axes dirty. Bit 128 also frees the axis and the
				// annotations and series bound to it, either as polar axis or as Smith axis.
				this.m_bAxesDirty=true;
				if ((flags & 128) == 128)
				{
					(sender as AxisRoundBase).FreeDrawData();
					foreach (ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationRound annotationRound in this.GetAnnotations(false))
					{
						if (annotationRound.m_axisPolar!=sender && annotationRound.m_axisSmith!=sender)
						{
							continue;
						}
						annotationRound.FreeDrawData(FreeDrawDataReason.None);
					}
					foreach (SeriesBaseRound series in this.GetAllSeries())
					{
						if (series.m_axisPolar!=sender && !(series is ElvaRo.WPF.ChartingMVVM.SeriesSmith.SeriesBaseSmith && (series as ElvaRo.WPF.ChartingMVVM.SeriesSmith.SeriesBaseSmith).m_axisSmith==sender))
						{
							continue;
						}
						series.FreeDrawData(false);
					}
				}
			}
			// Annotations are handled even if an earlier branch matched. Bit 8192 goes to
			// reordering, and any other change frees only that annotation.
			if (sender is ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationRound)
			{
				ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationRound annotationRou=(ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationRound)sender;
				if ((flags & 8192) == 8192)
				{
					this.ChangeAnnotationOrder(annotationRou, propertyName, this);
				}
				else
				{
					annotationRou.FreeDrawData(FreeDrawDataReason.None);
				}
			}
			// Bit 1024 frees legend icons, all series, every annotation and the axes. Bit 1
			// without 1024 frees only legend icons and series.
			if ((flags & 1024) == 1024)
			{
				this.FreeAllLegendBoxIconData();
				this.FreeAllSeriesDrawData(false);
				this.mtybf(FreeDrawDataReason.PropertyChanged);
				this.FreeAxesDrawData();
			}
			else if ((flags & 1) == 1)
			{
				this.FreeAllLegendBoxIconData();
				this.FreeAllSeriesDrawData(false);
			}
			// An axis title forces bit 16, so every series' legend icon is freed below, as it is
			// for bit 64.
			if (item is RoundAxisTitle)
			{
				flags |= 16;
			}
			if ((flags & 16) == 16 || (flags & 64) == 64)
			{
				foreach (RoundItemBase roundItemBase1 in this.GetAllSeries())
				{
					roundItemBase1.FreeLegendBoxIconData();
				}
			}
			// mtzeg returns false here. Subclasses can override it to request a legend icon
			// refresh on every notification.
			if (this.mtzeg())
			{
				this.FreeAllLegendBoxIconData();
			}
			// Forwarded with this view as the sender, so the base sees the view, not the original
			// child.
			base.ChildPropertyChanged(this, item, flags, propertyName);
		}

		/// <summary>
		/// Shared rebuild after a zoom, pan, resize or renderer change. It frees annotation and
		/// marker draw data, recomputes the drawing center from the zoom center, marks the view and
		/// mask dirty and clears any pending sizing request.
		/// </summary>
		protected virtual void HandleViewChanged()
		{
			this.mtybf(FreeDrawDataReason.PropertyChanged);
			this.FreeMarkersDrawData(false);
			if (this.m_pucZoomCenter!=null)
			{
				this.mtyjj(this.ZoomCenterToCoord(this.m_pucZoomCenter));
			}
			this.m_bViewDirty=true;
			this.m_bSizingDirty=false;
			this.m_bContentMaskDirty=true;
		}

		/// <summary>
		/// Axis and series draw data is freed before the base applies the new size.
		/// </summary>
		internal override void SizeChanged(int width, int height)
		{
			this.FreeAxesDrawData();
			this.FreeAllSeriesDrawData(false);
			base.SizeChanged(width, height);
		}

		/// <summary>
		/// Without an owner every position counts as over the graph. Otherwise the pointer must be
		/// strictly inside the circle whose squared radius is m_dOuterRadSq.
		/// </summary>
		protected override bool PositionOverGraph(CoordXY coord)
		{
			if (this.m_owner==null)
			{
				return true;
			}
			RD_DX::PointFloat pointFloat=new RD_DX::PointFloat((float)coord.X, (float)coord.Y);
			double num=this.m_dOuterRadSq;
			return pointFloat.DistanceCbSquareTo(this.DrawingCenter) < num;
		}

		/// <summary>
		/// Offers a button press to targets in priority order and stops at the first that takes it.
		/// Only when nothing takes it does the press start a rectangle zoom or a pan, according to
		/// the button mapping in the zoom options.
		/// </summary>
		protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			if (this.m_chart==null)
			{
				return false;
			}
			base.DeviceButtonDown(eventArguments, eventType, chart);
			// Hit tests below receive whether the pointer is outside the circle, as set by the
			// base call.
			bool outsideGraph=!this.m_bUserInteractiveDeviceIsOverGraph;
			if (this.m_chart.m_title!=null && this.m_chart.m_title.m_bVisible && this.m_chart.m_title.m_bUserInteraction && this.HandleDeviceButtonDownAction(eventArguments, outsideGraph, this.m_chart.m_title))
			{
				return true;
			}
			if (this.HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, outsideGraph))
			{
				return true;
			}
			if (this.HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, outsideGraph))
			{
				return true;
			}
			RD_DX::Double2 position=this.m_chart.m_d2UserInteractiveDeviceEventCoord;
			int x=(int)position.X;
			int y=(int)position.Y;
			if (this.m_legendBox!=null && this.m_legendBox.m_bVisible && this.m_legendBox.m_bUserInteraction)
			{
				// Series legend entries are tested only when the pointer lies inside the legend's
				// mtxfx bounds. Scroll bars and the legend box itself are tried even outside those
				// bounds.
				if (x >= this.m_legendBox.mtxfx.X && x <= this.m_legendBox.mtxfx.Right && y >= this.m_legendBox.mtxfx.Y && y <= this.m_legendBox.mtxfx.Bottom)
				{
					List<RoundItemBase> roundItemBases=this.GetAllSeries();
					this.m_legendBox.mtxgb=null;
					this.m_legendBox.mtxgc=null;
					// With checkboxes, a series takes the click through its checkbox handler.
					// Without checkboxes, series are tried only when m_bMoveFromSeriesTitle is
					// false.
					if (this.m_legendBox.m_bShowCheckboxes)
					{
						foreach (RoundItemBase roundItemBase in roundItemBases)
						{
							if (!((LegendBoxObject)roundItemBase).HandleDeviceButtonClickedOnLegendBox(x, y, this.m_legendBox, this))
							{
								continue;
							}
							return true;
						}
					}
					else if (!this.m_legendBox.m_bMoveFromSeriesTitle)
					{
						foreach (RoundItemBase roundItemBase1 in roundItemBases)
						{
							if (!((LegendBoxObject)roundItemBase1).HandleDeviceButtonClickedOnLegendBoxNoCheckBox(x, y, this.m_legendBox, this))
							{
								continue;
							}
							return true;
						}
					}
				}
				if (this.HandleDeviceButtonDownOnLegendBoxScrollBars(this.m_legendBox, eventArguments, eventType, outsideGraph))
				{
					return true;
				}
				if (this.HandleDeviceButtonDownAction(eventArguments, outsideGraph, this.m_legendBox))
				{
					return true;
				}
			}
			foreach (ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationRound annotationRound in this.GetAnnotations(true))
			{
				if (!this.HandleDeviceButtonDownAction(eventArguments, outsideGraph, annotationRound))
				{
					continue;
				}
				return true;
			}
			if (0 < this.mtyjg.Count)
			{
				// Iterated from the last entry down, so a later entry in the list wins over an
				// earlier one at the same position.
				for (int i=this.mtyjg.Count - 1; 0 <= i; i--)
				{
					if (this.mtyjg[i].m_objectRelated is ElvaRo.WPF.ChartingMVVM.Titles.TitleBase && this.HandleDeviceButtonDownAction(eventArguments, outsideGraph, this.mtyjg[i].m_objectRelated as ElvaRo.WPF.ChartingMVVM.Titles.TitleBase))
					{
						return true;
					}
				}
			}
			if (0 < this.m_listRoundAxisTitles.Count)
			{
				for (int j=this.m_listRoundAxisTitles.Count - 1; 0 <= j; j--)
				{
					if (this.m_listRoundAxisTitles[j].m_objectRelated==null || !this.HandleDeviceButtonDownAction(eventArguments, outsideGraph, this.m_listRoundAxisTitles[j].m_objectRelated as ElvaRo.WPF.ChartingMVVM.Titles.TitleBase))
					{
						continue;
					}
					return true;
				}
			}
			IEnumerator<ElvaRo.WPF.ChartingMVVM.EventMarkers.RoundEventMarkerBase> enumerator=this.GetEventMarkerEnumerator(true);
			while (enumerator.MoveNext())
			{
				if (!this.HandleDeviceButtonDownAction(eventArguments, outsideGraph, enumerator.Current))
				{
					continue;
				}
				return true;
			}
			// Subclass hooks run in order: axis, sectors with front false, series, then sectors
			// with front true. The base hooks return false.
			if (this.DeviceButtonDownCheck(View2D.ObjectType.Axis, eventArguments, outsideGraph, true))
			{
				return true;
			}
			if (this.DeviceButtonDownCheck(View2D.ObjectType.Sectors, eventArguments, outsideGraph, false))
			{
				return true;
			}
			if (this.DeviceButtonDownCheck(View2D.ObjectType.Series, eventArguments, outsideGraph, true))
			{
				return true;
			}
			if (this.DeviceButtonDownCheck(View2D.ObjectType.Sectors, eventArguments, outsideGraph, true))
			{
				return true;
			}
			bool primaryPressed=eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
			bool tertiaryPressed=eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);
			bool secondaryPressed=eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
			ZoomPanOptionsRound zoomPanOptions=this.GetZoomPanOptions();
			// The expression is true when any button mapped to Zoom is pressed. The ternary only
			// joins the third case to the first two with a logical or.
			if ((zoomPanOptions.m_mouseButtonActionLeft==UserInteractiveDeviceButtonAction.Zoom & primaryPressed || zoomPanOptions.m_mouseButtonActionMiddle==UserInteractiveDeviceButtonAction.Zoom & tertiaryPressed ? true : zoomPanOptions.m_mouseButtonActionRight==UserInteractiveDeviceButtonAction.Zoom & secondaryPressed))
			{
				this.m_mousedObject.Item=null;
				bool startZoom=true;
				// A map annotation is made interactive just for this hit test. If it takes the
				// press, no zoom starts. Its interaction flags and selected state are reset either
				// way.
				if (this.m_chart.m_annotationMapPowered!=null)
				{
					ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationXY annotationXY=this.m_chart.m_annotationMapPowered;
					annotationXY.m_bUserInteraction=true;
					if (this.HandleDeviceButtonDownAction(eventArguments, outsideGraph, this.m_chart.m_annotationMapPowered))
					{
						startZoom=false;
					}
					annotationXY.m_bUserInteraction=false;
					annotationXY.m_bKeepCurrentState=false;
					annotationXY.m_eSelectedState=ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationBase.SelectedState.Idle;
				}
				if (startZoom)
				{
					this.m_ptZoomStart=new PointInt(x, y);
					this.SetChartCursor(MouseCursors.Cross);
					this.ZoomPanState=View2D.ZoomPanState2D.Zooming;
				}
				// Both zoom preview rectangles are cleared, and the press counts as handled even
				// when the map annotation stopped the zoom.
				this.anabb=RD_DX::RectangleRD.Empty;
				this.anabc=RD_DX::RectangleRD.Empty;
				return true;
			}
			if ((zoomPanOptions.m_mouseButtonActionLeft==UserInteractiveDeviceButtonAction.Pan & primaryPressed || zoomPanOptions.m_mouseButtonActionMiddle==UserInteractiveDeviceButtonAction.Pan & tertiaryPressed ? true : zoomPanOptions.m_mouseButtonActionRight==UserInteractiveDeviceButtonAction.Pan & secondaryPressed))
			{
				this.m_mousedObject.Item=null;
				this.mtyiy=new RD_DX::PointFloat(x, y);
				// With the m_KeyDebugZoom modifiers held, the pan start center is not captured,
				// and the previous m_PanStartZP is used again.
				if (this.m_chart.getKeyboardModifiers()!=LightningChart.m_KeyDebugZoom)
				{
					this.m_PanStartZP=this.m_ptCenter;
				}
				this.ZoomPanState=View2D.ZoomPanState2D.Panning;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Hook for subclasses. The base never takes the press.
		/// </summary>
		protected virtual bool DeviceButtonDownCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front=true)
		{
			return false;
		}

		/// <summary>
		/// Unlike button down, most targets here get the release through ref flags and do not end
		/// the method. A later target still sees the event, and handled collects the result. Legend
		/// entry hits are the only early returns.
		/// </summary>
		protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			if (this.m_owner==null)
			{
				return false;
			}
			base.DeviceButtonUp(eventArguments, eventType, chart);
			bool outsideGraph=!this.m_bUserInteractiveDeviceIsOverGraph;
			bool objectFirst=true;
			bool handled=false;
			if (this.m_chart.m_title.m_bVisible && this.m_chart.m_title.m_bUserInteraction)
			{
				this.HandleDeviceButtonUpAction(eventArguments, eventType, outsideGraph, ref objectFirst, ref handled, this.m_chart.m_title);
			}
			this.HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, outsideGraph, ref objectFirst, ref handled);
			this.HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, outsideGraph, ref objectFirst, ref handled);
			RD_DX::Double2 position=this.m_chart.m_d2UserInteractiveDeviceEventCoord;
			int x=(int)position.X;
			int y=(int)position.Y;
			if (this.m_legendBox!=null && this.m_legendBox.m_bVisible)
			{
				this.m_legendBox.mtxgb=null;
				this.m_legendBox.mtxgc=null;
				if (this.m_legendBox.m_bShowCheckboxes)
				{
					foreach (RoundItemBase roundItemBase in this.GetAllSeries())
					{
						if (!((LegendBoxObject)roundItemBase).HandleDeviceButtonUpOnLegendBox(x, y, this.m_legendBox, this))
						{
							continue;
						}
						// mtxgb is read after the hit test. When it is set, the series' visibility
						// toggles and is written back through SetCurrentValue, and the series is
						// freed so it redraws.
						if (this.m_legendBox.mtxgb!=null)
						{
							roundItemBase.m_bVisible=!roundItemBase.m_bVisible;
							roundItemBase.SetCurrentValue(RoundItemBase.VisibleProperty, roundItemBase.m_bVisible);
						}
						roundItemBase.FreeDrawData(false);
						return true;
					}
				}
				else if (!this.m_legendBox.m_bMoveFromSeriesTitle)
				{
					foreach (RoundItemBase roundItemBase1 in this.GetAllSeries())
					{
						if (!((LegendBoxObject)roundItemBase1).HandleDeviceButtonUpOnLegendBoxNoCheckboxes(x, y, this.m_legendBox, this))
						{
							continue;
						}
						return true;
					}
				}
				this.HandleDeviceButtonUpOnLegendBoxScrollBars(this.m_legendBox, eventArguments, eventType, outsideGraph, ref objectFirst, ref handled);
				this.HandleDeviceButtonUpAction(eventArguments, eventType, outsideGraph, ref objectFirst, ref handled, this.m_legendBox);
			}
			foreach (ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationRound annotationRound in this.GetAnnotations(true))
			{
				this.HandleDeviceButtonUpAction(eventArguments, eventType, outsideGraph, ref objectFirst, ref handled, annotationRound);
			}
			for (int i=this.mtyjg.Count - 1; 0 <= i; i--)
			{
				if (this.mtyjg[i].m_objectRelated is ElvaRo.WPF.ChartingMVVM.Titles.TitleBase)
				{
					ElvaRo.WPF.ChartingMVVM.Titles.TitleBase title=this.mtyjg[i].m_objectRelated as ElvaRo.WPF.ChartingMVVM.Titles.TitleBase;
					this.HandleDeviceButtonUpAction(eventArguments, eventType, outsideGraph, ref objectFirst, ref handled, title);
				}
			}
			if (0 < this.m_listRoundAxisTitles.Count)
			{
				for (int j=this.m_listRoundAxisTitles.Count - 1; 0 <= j; j--)
				{
					if (this.m_listRoundAxisTitles[j].m_objectRelated!=null)
					{
						UserInteractiveObject userInteractiveObject=this.m_listRoundAxisTitles[j].m_objectRelated as ElvaRo.WPF.ChartingMVVM.Titles.TitleBase;
						this.HandleDeviceButtonUpAction(eventArguments, eventType, outsideGraph, ref objectFirst, ref handled, userInteractiveObject);
					}
				}
			}
			IEnumerator<ElvaRo.WPF.ChartingMVVM.EventMarkers.RoundEventMarkerBase> enumerator=this.GetEventMarkerEnumerator(true);
			while (enumerator.MoveNext())
			{
				this.HandleDeviceButtonUpAction(eventArguments, eventType, outsideGraph, ref objectFirst, ref handled, enumerator.Current);
			}
			this.DeviceButtonUpCheck(View2D.ObjectType.Axis, eventArguments, eventType, outsideGraph, ref objectFirst, ref handled, true);
			this.DeviceButtonUpCheck(View2D.ObjectType.Sectors, eventArguments, eventType, outsideGraph, ref objectFirst, ref handled, true);
			this.DeviceButtonUpCheck(View2D.ObjectType.Series, eventArguments, eventType, outsideGraph, ref objectFirst, ref handled, true);
			this.DeviceButtonUpCheck(View2D.ObjectType.Sectors, eventArguments, eventType, outsideGraph, ref objectFirst, ref handled, false);
			// When no drag is in progress, the pan flag is cleared here.
			if (this.ZoomPanState==View2D.ZoomPanState2D.Idle)
			{
				this.m_bPanning=false;
			}
			else if (this.ZoomPanState==View2D.ZoomPanState2D.Zooming)
			{
				ZoomPanOptionsRound zoomPanOptions=this.GetZoomPanOptions();
				// The rectangle zoom runs through mtyad, so the inner zoom steps see an open
				// update count. The preview rectangles are cleared and the state goes back to
				// idle.
				if (zoomPanOptions.m_mouseButtonActionLeft==UserInteractiveDeviceButtonAction.Zoom || zoomPanOptions.m_mouseButtonActionMiddle==UserInteractiveDeviceButtonAction.Zoom || zoomPanOptions.m_mouseButtonActionRight==UserInteractiveDeviceButtonAction.Zoom)
				{
					this.mtyad(this.m_ptZoomStart.X, this.m_ptZoomStart.Y, x, y);
					ViewBase.SetInteractiveObjectToIdle(this.m_mousedObject.Item as UserInteractiveObject);
					handled=true;
				}
				this.anabb=RD_DX::RectangleRD.Empty;
				this.anabc=RD_DX::RectangleRD.Empty;
				this.ZoomPanState=View2D.ZoomPanState2D.Idle;
			}
			else if (this.ZoomPanState==View2D.ZoomPanState2D.Panning)
			{
				this.ZoomPanState=View2D.ZoomPanState2D.Idle;
			}
			return handled;
		}
		/// <summary>
		/// Wheel zoom about the pointer. Up scrolls zoom in by 1 + factor*delta/1000, capped at 8.
		/// Down scrolls zoom out by 1 - factor*|delta|/1000, floored at 0.2. Nothing happens while
		/// a scroll bar is being dragged or when delta is 0.
		/// </summary>
		public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
		{
			ZoomPanOptionsRound zoomPanOptions=this.GetZoomPanOptions();
			if (this.m_chart==null || zoomPanOptions==null)
			{
				return false;
			}
			base.WheelScrolled(eventArguments, chart);
			double zoomFactor=zoomPanOptions.m_dZoomFactor;
			if (zoomPanOptions.m_mouseWheelZooming && this.m_chart.m_scrollBarUnderDragging==null && eventArguments.Delta!=0)
			{
				PointInt position=ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointInt(new RD_DX::Double2(eventArguments.Position.X, eventArguments.Position.Y), ElvaRo.Common.InternalEnums.RoundingType.Direct);
				if (eventArguments.Delta > 0)
				{
					// Example: a zoom factor of 2 and delta 120 give 1.24. A delta of 4000 would
					// give 9, which is capped to 8.
					double factorIn=1 + zoomFactor * eventArguments.Delta / 1000;
					if (factorIn > 8)
					{
						factorIn=8;
					}
					this.mtyau(position, factorIn);
					this.ZoomPanState=View2D.ZoomPanState2D.Idle;
					// After the zoom, every SeriesBasePolar in the chart's m_viewPolar is
					// invalidated, whatever this view's own type.
					foreach (RoundItemBase roundItemBase in this.m_chart.m_viewPolar.GetAllSeries())
					{
						ElvaRo.WPF.ChartingMVVM.SeriesPolar.SeriesBasePolar seriesBasePolar=roundItemBase as ElvaRo.WPF.ChartingMVVM.SeriesPolar.SeriesBasePolar;
						if (seriesBasePolar==null)
						{
							continue;
						}
						seriesBasePolar.InvalidateData();
					}
					return true;
				}
				if (eventArguments.Delta < 0)
				{
					// Example: a zoom factor of 2 and delta -120 give 0.76. A delta of -500 would
					// give 0, which is raised to 0.2.
					double factorOut=1 - zoomFactor * (double)-eventArguments.Delta / 1000;
					if (factorOut < 0.2)
					{
						factorOut=0.2;
					}
					this.mtyau(position, factorOut);
					this.ZoomPanState=View2D.ZoomPanState2D.Idle;
					foreach (RoundItemBase roundItemBase1 in this.m_chart.m_viewPolar.GetAllSeries())
					{
						ElvaRo.WPF.ChartingMVVM.SeriesPolar.SeriesBasePolar seriesBasePolar1=roundItemBase1 as ElvaRo.WPF.ChartingMVVM.SeriesPolar.SeriesBasePolar;
						if (seriesBasePolar1==null)
						{
							continue;
						}
						seriesBasePolar1.InvalidateData();
					}
					return true;
				}
			}
			return false;
		}

		protected virtual void DeviceButtonUpCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool interactedObjectFirst, ref bool bExit, bool front=true)
		{
		}

		/// <summary>
		/// Polar axes get their own release handling. The release counts as handled if this axis
		/// was the moused object, or if the axis reports a state change and is not Free. Other
		/// items go to the base handler.
		/// </summary>
		protected override void HandleDeviceButtonUpAction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, UserInteractiveObject item)
		{
			if (item is AxisPolarBase)
			{
				bExit = bExit | this.m_mousedObject.Item==item;
				AxisPolarBase axisPolarBase=item as AxisPolarBase;
				if (axisPolarBase.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false) && axisPolarBase.m_mouseOverState!=AxisRoundBase.MouseOverState.Free)
				{
					// If another object already took the release, this axis is set back to idle.
					// The first axis to take it becomes the moused object if there was none.
					if (!bMousedObjectFirst)
					{
						ViewBase.SetInteractiveObjectToIdle(axisPolarBase);
					}
					bMousedObjectFirst=false;
					bExit=true;
					if (this.m_mousedObject.Item==null)
					{
						this.m_mousedObject.Item=item;
						return;
					}
				}
			}
			else
			{
				base.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, item);
			}
		}

		/// <summary>
		/// Offers a click to targets in priority order and makes the first one with a non-zero
		/// interaction state the moused object. The subclass check hooks come last.
		/// </summary>
		protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			this.UserDeviceCheckStarting();
			if (this.m_chart==null)
			{
				return false;
			}
			base.DeviceButtonClicked(eventArguments, eventType, chart);
			bool outsideGraph=!this.m_bUserInteractiveDeviceIsOverGraph;
			RD_DX::Double2 position=this.m_chart.m_d2UserInteractiveDeviceEventCoord;
			int x=(int)position.X;
			int y=(int)position.Y;
			if (this.m_chart.m_title!=null && this.m_chart.m_title.m_bVisible && this.m_chart.m_title.m_bUserInteraction)
			{
				this.m_chart.m_title.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, outsideGraph, false);
				if (this.m_chart.m_title.m_interactionState!=0)
				{
					this.m_mousedObject.Item=this.m_chart.m_title;
					return true;
				}
			}
			if (this.HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, outsideGraph))
			{
				return true;
			}
			if (this.HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, outsideGraph))
			{
				return true;
			}
			if (this.m_legendBox!=null && this.m_legendBox.m_bVisible && this.m_legendBox.m_bUserInteraction)
			{
				if (x >= this.m_legendBox.mtxfx.X && x <= this.m_legendBox.mtxfx.Right && y >= this.m_legendBox.mtxfx.Y && y <= this.m_legendBox.mtxfx.Bottom)
				{
					this.m_legendBox.mtxgb=null;
					this.m_legendBox.mtxgc=null;
					IEnumerator enumerator=this.GetLegedBoxObjectContainersIterator();
					if (this.m_legendBox.m_bShowCheckboxes)
					{
						while (enumerator.MoveNext())
						{
							if (!((ILegendBoxObjectContainer)enumerator.Current).getLegendBoxObject().HandleDeviceButtonClickedOnLegendBox(x, y, this.m_legendBox, this))
							{
								continue;
							}
							return true;
						}
					}
					else if (!this.m_legendBox.m_bMoveFromSeriesTitle)
					{
						while (enumerator.MoveNext()) {
							if (!((ILegendBoxObjectContainer)enumerator.Current).getLegendBoxObject().HandleDeviceButtonClickedOnLegendBoxNoCheckBox(x, y, this.m_legendBox, this))
							{
								continue;
							}
							return true;
						}
					}
				}
				if (this.HandleDeviceButtonClickedOnLegendBoxScrollBars(this.m_legendBox, eventArguments, eventType, outsideGraph))
				{
					return true;
				}
				this.m_legendBox.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, !this.m_bUserInteractiveDeviceIsOverGraph, false);
				if (this.m_legendBox.m_interactionState!=0)
				{
					this.m_mousedObject.Item=this.m_legendBox;
					return true;
				}
			}
			foreach (ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationRound annotationRound in this.GetAnnotations(true))
			{
				annotationRound.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, outsideGraph, false);
				if (annotationRound.m_interactionState!=0)
				{
					this.m_mousedObject.Item=annotationRound;
					// An annotation that keeps its current state clears that state on every other
					// annotation that also keeps it, so that at most one stays selected. If any
					// was cleared, a notification with flags 0 is sent.
					if (annotationRound.m_bKeepCurrentState)
					{
						bool deselected=false;
						foreach (ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationRound other in this.GetAnnotations(false))
						{
							if (other==annotationRound || !other.m_bKeepCurrentState)
							{
								continue;
							}
							other.m_bKeepCurrentState=false;
							other.FreeDrawData(FreeDrawDataReason.None);
							deselected=true;
						}
						if (deselected)
						{
							this.ChildPropertyChanged(this, this, 0, "");
						}
					}
					return true;
				}
			}
			int count=this.mtyjg.Count;
			if (0 < count)
			{
				for (int i=count - 1; 0 <= i; i--)
				{
					if (!(this.mtyjg[i].m_objectRelated is ElvaRo.WPF.ChartingMVVM.Titles.TitleBase))
					{
						continue;
					}
					ElvaRo.WPF.ChartingMVVM.Titles.TitleBase titleBase=this.mtyjg[i].m_objectRelated as ElvaRo.WPF.ChartingMVVM.Titles.TitleBase;
					titleBase.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, outsideGraph, false);
					if (titleBase.m_interactionState==0)
					{
						continue;
					}
					this.m_mousedObject.Item=titleBase;
					return true;
				}
			}
			int count2=this.m_listRoundAxisTitles.Count;
			if (0 < count2)
			{
				for (int j=count2 - 1; 0 <= j; j--)
				{
					if (this.m_listRoundAxisTitles[j].m_objectRelated==null)
					{
						continue;
					}
					ElvaRo.WPF.ChartingMVVM.Titles.TitleBase titleBase1=this.m_listRoundAxisTitles[j].m_objectRelated as ElvaRo.WPF.ChartingMVVM.Titles.TitleBase;
					titleBase1.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, outsideGraph, false);
					if (titleBase1.m_interactionState==0)
					{
						continue;
					}
					this.m_mousedObject.Item=titleBase1;
					return true;
				}
			}
			IEnumerator<ElvaRo.WPF.ChartingMVVM.EventMarkers.RoundEventMarkerBase> markers=this.GetEventMarkerEnumerator(true);
			while (markers.MoveNext())
			{
				markers.Current.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, outsideGraph, false);
				if (markers.Current.m_interactionState==0)
				{
					continue;
				}
				this.m_mousedObject.Item=markers.Current;
				return true;
			}
			if (this.DeviceButtonClickCheck(View2D.ObjectType.Axis, eventArguments, eventType, outsideGraph, true))
			{
				return true;
			}
			if (this.DeviceButtonClickCheck(View2D.ObjectType.Sectors, eventArguments, eventType, outsideGraph, true))
			{
				return true;
			}
			if (this.DeviceButtonClickCheck(View2D.ObjectType.Series, eventArguments, eventType, outsideGraph, true))
			{
				return true;
			}
			if (this.DeviceButtonClickCheck(View2D.ObjectType.Sectors, eventArguments, eventType, outsideGraph, false))
			{
				return true;
			}
			return false;
		}

		protected virtual bool DeviceButtonClickCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool front=true)
		{
			return false;
		}

		/// <summary>
		/// Called at the start of click and move handling. The base does nothing.
		/// </summary>
		protected virtual void UserDeviceCheckStarting()
		{
		}

		/// <summary>
		/// Moves are ignored at an unchanged position. While idle, the object already being dragged
		/// keeps the move first, and other targets are tried in the same order as for clicks. While
		/// zooming, the preview rectangle is redrawn. While panning, the center follows the
		/// pointer.
		/// </summary>
		protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			this.UserDeviceCheckStarting();
			if (this.m_owner==null)
			{
				return false;
			}
			base.UserInteractiveDeviceMoved(eventArguments, eventType, chart);
			bool outsideGraph=!this.m_bUserInteractiveDeviceIsOverGraph;
			RD_DX::Double2 position=this.m_chart.m_d2UserInteractiveDeviceEventCoord;
			int x=(int)position.X;
			int y=(int)position.Y;
			if (this.MoveOnSameCoordinate(x, y))
			{
				return false;
			}
			UserInteractiveObject handledObject=null;
			if (this.ZoomPanState==View2D.ZoomPanState2D.Idle)
			{
				if (this.m_mousedObject.Item is UserInteractiveObject)
				{
					UserInteractiveObject activeObject=this.m_mousedObject.Item as UserInteractiveObject;
					// An object still in an active interaction state keeps receiving moves. If it
					// no longer takes them, or its state is 0, it stops being the moused object.
					if (activeObject.m_interactionState!=UserInteractiveObject.InteractionState.IdleOver && activeObject.m_interactionState!=0 && activeObject.m_interactionState!=UserInteractiveObject.InteractionState.Release)
					{
						handledObject=activeObject;
						if (this.HandleDeviceMoveAction(eventArguments, outsideGraph, activeObject))
						{
							return true;
						}
						this.m_mousedObject.Item=null;
					}
					else if (activeObject.m_interactionState==0)
					{
						this.m_mousedObject.Item=null;
					}
				}
				if (this.m_chart.m_title.m_bVisible && this.m_chart.m_title.m_bUserInteraction && this.m_chart.m_title!=handledObject && this.HandleDeviceMoveAction(eventArguments, outsideGraph, this.m_chart.m_title))
				{
					return true;
				}
				if (this.HandleHorizontalScrollBarsDeviceMove(eventArguments, outsideGraph, handledObject))
				{
					return true;
				}
				if (this.HandleHorizontalScrollBarsDeviceMove(eventArguments, outsideGraph, handledObject))
				{
					return true;
				}
				if (this.m_legendBox!=null)
				{
					this.m_legendBox.mtxgb=null;
					this.m_legendBox.mtxgc=null;
					if (this.m_legendBox.m_bVisible && this.m_legendBox.m_bUserInteraction && this.m_legendBox!=handledObject)
					{
						bool legendChanged=false;
						// Only the first legend entry under the pointer gets a permanent
						// highlight, and the others are cleared. A change in an item's
						// m_bMoveOverTitle raises the legend's move-over event.
						if (this.m_legendBox.LegendBoxTitleStateUpdateEnabled())
						{
							bool itemFound=false;
							IEnumerator enumerator=this.GetLegedBoxObjectContainersIterator();
							this.m_legendBox.mtxgn=false;
							while (enumerator.MoveNext())
							{
								ChartNode current=(ChartNode)enumerator.Current;
								UserInteractiveObject interactiveItem=enumerator.Current as UserInteractiveObject;
								IHighlightingItemInt highlightingItem=enumerator.Current as HighlightingItemBase;
								LegendBoxObject legendBoxObject=(current is ILegendBoxObjectContainer ? (current as ILegendBoxObjectContainer).getLegendBoxObject() : null);
								bool highlightedAfter=false;
								if (interactiveItem!=null && legendBoxObject!=null)
								{
									bool highlightedBefore=interactiveItem.m_bMoveOverTitle;
									if (!itemFound && legendBoxObject.IsOverOnMove(x, y, this.m_legendBox, this))
									{
										if (highlightingItem!=null)
										{
											highlightingItem.SetLegendBoxPermanentHighlight(true);
										}
										legendChanged=true;
										itemFound=true;
									}
									else if (highlightingItem!=null)
									{
										highlightingItem.SetLegendBoxPermanentHighlight(false);
									}
									highlightedAfter=interactiveItem.m_bMoveOverTitle;
									if (highlightedBefore!=highlightedAfter)
									{
										this.SetLegendHighlight(highlightedAfter, current as HighlightingItemBase);
										legendChanged=true;
									}
								}
							}
							if (itemFound)
							{
								this.m_legendBox.m_enumPrevState=this.m_legendBox.m_interactionState;
								this.m_legendBox.mtxgn=true;
								if (this.m_mousedObject.Item==null)
								{
									this.m_mousedObject.Item=this.m_legendBox;
								}
								this.m_legendBox.m_bRefreshDraw=true;
								return true;
							}
						}
						// Once the pointer has left every entry and the legend is idle, all
						// permanent highlights are removed.
						if (this.m_legendBox.mtxgn && this.m_legendBox.m_interactionState==0)
						{
							IEnumerator enumerator1=this.GetLegedBoxObjectContainersIterator();
							while (enumerator1.MoveNext())
							{
								IHighlightingItemInt highlightingItem1=enumerator1.Current as HighlightingItemBase;
								if (highlightingItem1==null)
								{
									continue;
								}
								highlightingItem1.SetLegendBoxPermanentHighlight(false);
							}
							this.m_legendBox.mtxgn=false;
						}
						if (this.HandleDeviceMoveOnLegendBoxScrollBars(this.m_legendBox, eventArguments, outsideGraph))
						{
							if (legendChanged)
							{
								this.m_legendBox.m_bRefreshDraw=true;
							}
							return true;
						}
						if (this.HandleDeviceMoveAction(eventArguments, outsideGraph, this.m_legendBox))
						{
							if (legendChanged)
							{
								this.m_legendBox.m_bRefreshDraw=true;
							}
							return true;
						}
						if (legendChanged)
						{
							return true;
						}
					}
				}
				foreach (ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationRound annotationRound in this.GetAnnotations(true))
				{
					if (!annotationRound.m_bVisible || annotationRound==handledObject || !this.HandleDeviceMoveAction(eventArguments, outsideGraph, annotationRound))
					{
						continue;
					}
					return true;
				}
				for (int i=this.mtyjg.Count - 1; 0 <= i; i--)
				{
					if (!(this.mtyjg[i].m_objectRelated is ElvaRo.WPF.ChartingMVVM.Titles.TitleBase))
					{
						continue;
					}
					ElvaRo.WPF.ChartingMVVM.Titles.TitleBase titleBase=this.mtyjg[i].m_objectRelated as ElvaRo.WPF.ChartingMVVM.Titles.TitleBase;
					if (!titleBase.m_bVisible || titleBase==handledObject || !this.HandleDeviceMoveAction(eventArguments, outsideGraph, titleBase))
					{
						continue;
					}
					return true;
				}
				for (int j=this.m_listRoundAxisTitles.Count - 1; 0 <= j; j--)
				{
					if (this.m_listRoundAxisTitles[j].m_objectRelated==null)
					{
						continue;
					}
					ElvaRo.WPF.ChartingMVVM.Titles.TitleBase titleBase1=this.m_listRoundAxisTitles[j].m_objectRelated as ElvaRo.WPF.ChartingMVVM.Titles.TitleBase;
					if (!titleBase1.m_bVisible || titleBase1==handledObject || !this.HandleDeviceMoveAction(eventArguments, outsideGraph, titleBase1))
					{
						continue;
					}
					return true;
				}
				IEnumerator<ElvaRo.WPF.ChartingMVVM.EventMarkers.RoundEventMarkerBase> markers=this.GetEventMarkerEnumerator(true);
				while (markers.MoveNext())
				{
					if (markers.Current==handledObject || !this.HandleDeviceMoveAction(eventArguments, outsideGraph, markers.Current))
					{
						continue;
					}
					return true;
				}
				if (this.HandleDeviceMoved(View2D.ObjectType.Axis, eventArguments, outsideGraph, handledObject, true))
				{
					return true;
				}
				if (this.HandleDeviceMoved(View2D.ObjectType.Sectors, eventArguments, outsideGraph, handledObject, true))
				{
					return true;
				}
				if (this.HandleDeviceMoved(View2D.ObjectType.Series, eventArguments, outsideGraph, handledObject, true))
				{
					return true;
				}
				if (this.HandleDeviceMoved(View2D.ObjectType.Sectors, eventArguments, outsideGraph, handledObject, false))
				{
					return true;
				}
			}
			if (this.ZoomPanState==View2D.ZoomPanState2D.Zooming)
			{
				this.m_ptZoomEnd=new PointInt(x, y);
				this.FreeZoomDrawData();
				// Built from the drag start and the current pointer, then given the view's aspect
				// ratio, or centred on the start point when RectangleZoomAboutOrigin is set. A
				// zero-height result shows no preview.
				RectangleXYF rectangleXYF=new RectangleXYF((float)this.m_ptZoomStart.X, (float)this.m_ptZoomStart.Y, (float)(this.m_ptZoomEnd.X - this.m_ptZoomStart.X), (float)(this.m_ptZoomEnd.Y - this.m_ptZoomStart.Y));
				this.NormalizeZoomRectangle(ref rectangleXYF);
				RD_DX::PointFloat topLeft=ElvaRo.Common.InternalExtensions.InternalExtensions.LTC(rectangleXYF);
				RD_DX::PointFloat bottomRight=ElvaRo.Common.InternalExtensions.InternalExtensions.RBC(rectangleXYF);
				float left=topLeft.X;
				float right=bottomRight.X;
				float top=topLeft.Y;
				float bottom=bottomRight.Y;
				if (top==bottom)
				{
					this.anabb=RD_DX::RectangleRD.Empty;
					this.anabc=RD_DX::RectangleRD.Empty;
					return true;
				}
				bool rightToLeft=this.m_ptZoomStart.X > this.m_ptZoomEnd.X;
				ZoomPanOptionsRound zoomPanOptions=this.GetZoomPanOptions();
				// A right-to-left drag, unless that direction means RectangleZoomIn, draws a
				// crossed frame in the zoom-out line style. Any other drag draws a plain border
				// rectangle in the zoom line style.
				if (!(zoomPanOptions.m_rightToLeftZoomAction==RightToLeftZoomActionRound.RectangleZoomIn) & rightToLeft)
				{
					RD_DX::PointFloat[] crossPoints=new RD_DX::PointFloat[] { new RD_DX::PointFloat(left, top), new RD_DX::PointFloat(right, bottom), new RD_DX::PointFloat(right, top), new RD_DX::PointFloat(left, bottom) };
					RD_DX::PointFloat[] framePoints=new RD_DX::PointFloat[] { new RD_DX::PointFloat(left, top), new RD_DX::PointFloat(right, top), new RD_DX::PointFloat(right, bottom), new RD_DX::PointFloat(left, bottom), new RD_DX::PointFloat(left, top) };
					this.FreeZoomDrawData();
					this.anabe=this.m_chart.m_rd.MakeLineDrawData(crossPoints, true, (float)zoomPanOptions.m_zoomOutRectLine.m_dWidth, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(zoomPanOptions.m_zoomOutRectLine.m_enumPattern), zoomPanOptions.m_zoomOutRectLine.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)zoomPanOptions.m_zoomOutRectLine.m_enumAntiAliasing, zoomPanOptions.m_zoomOutRectLine.m_color.ToArgb(), zoomPanOptions.m_zoomOutRectLine.m_lineState, true, false, true);
					this.anabd=this.m_chart.m_rd.MakeLineDrawData(framePoints, false, (float)zoomPanOptions.m_zoomOutRectLine.m_dWidth, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(zoomPanOptions.m_zoomOutRectLine.m_enumPattern), zoomPanOptions.m_zoomOutRectLine.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)zoomPanOptions.m_zoomOutRectLine.m_enumAntiAliasing, zoomPanOptions.m_zoomOutRectLine.m_color.ToArgb(), zoomPanOptions.m_zoomOutRectLine.m_lineState, true, false, true);
					this.anabb=RD_DX::RectangleRD.Empty;
					this.anabc=new RD_DX::RectangleRD(framePoints[0].X, System.Math.Min(crossPoints[0].Y, crossPoints[1].Y), crossPoints[1].X - crossPoints[0].X, System.Math.Abs(crossPoints[1].Y - crossPoints[0].Y));
				}
				else
				{
					global::ElvaRo.RenderingEngine.DrawData.Dispose(this.anabd);
					this.anabb=new RD_DX::RectangleRD(left, top, right - left, bottom - top);
					this.anabc=RD_DX::RectangleRD.Empty;
					this.anabd=this.m_chart.m_rd.MakeBorderRectDrawData(this.anabb, false, (float)zoomPanOptions.m_zoomRectLine.m_dWidth, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(zoomPanOptions.m_zoomRectLine.m_enumPattern), zoomPanOptions.m_zoomRectLine.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)zoomPanOptions.m_zoomRectLine.m_enumAntiAliasing, zoomPanOptions.m_zoomRectLine.m_color.ToArgb(), zoomPanOptions.m_zoomRectLine.m_lineState);
				}
				((IChartNodeInt)this.m_chart).OnChartObjectPropertyChanged(this, this, 0u, "");
				return true;
			}
			if (this.ZoomPanState==View2D.ZoomPanState2D.Panning)
			{
				// Pixel offset from the pan start. Panning begins once either axis moves at least
				// m_iMousePanThreshold, and then continues at any distance.
				RD_DX::PointFloat pointFloat=new RD_DX::PointFloat(x, y) - this.mtyiy;
				if (this.m_bPanning || System.Math.Abs(pointFloat.X) >= this.GetZoomPanOptions().m_iMousePanThreshold || System.Math.Abs(pointFloat.Y) >= this.GetZoomPanOptions().m_iMousePanThreshold)
				{
					this.m_bPanning=true;
					// The new drawing center is the start center plus the offset. For example,
					// (200,150) dragged by (30,-20) becomes (230,130), and that position is
					// converted back into a zoom center.
					this.SetZoomCenter(this.CoordToZoomCenter(this.m_PanStartZP + pointFloat), true);
					this.HandleViewChanged();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Hook for subclasses. The base never handles the move.
		/// </summary>
		protected virtual bool HandleDeviceMoved(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front=true)
		{
			return false;
		}

		/// <summary>
		/// Raises the legend's series-title move-over event for a non-null item. The body is the
		/// same as SetLegendHighlight.
		/// </summary>
		internal void mtyjt(bool highlighted, HighlightingItemBase item)
		{
			if (item!=null)
			{
				this.m_legendBox.RaiseSeriesTitleDeviceMoveOverOnOff(highlighted, item);
			}
		}

		private void SetLegendHighlight(bool highlighted, HighlightingItemBase item)
		{
			if (item!=null)
			{
				this.m_legendBox.RaiseSeriesTitleDeviceMoveOverOnOff(highlighted, item);
			}
		}

		/// <summary>
		/// Disposes a replaced legend box, but not when the same instance is set again. Legend
		/// icons are always freed afterwards.
		/// </summary>
		protected void SetLegendBox(LegendBoxRound value)
		{
			if (this.m_legendBox!=value && this.m_legendBox!=null)
			{
				this.m_legendBox.Dispose();
			}
			this.m_legendBox=value;
			if (this.m_legendBox!=null)
			{
				this.m_legendBox.SetSubNodeOwners(this);
			}
			this.FreeAllLegendBoxIconData();
		}

		/// <summary>
		/// Consumes a pending sizing request from mtyjv by running HandleViewChanged once. It
		/// returns whether that happened.
		/// </summary>
		internal bool mtyju()
		{
			if (this.m_bSizingDirty)
			{
				this.HandleViewChanged();
				this.m_bSizingDirty=false;
				return true;
			}
			return false;
		}

		internal void mtyjv()
		{
			this.m_bSizingDirty=true;
		}

		internal void mtyjw()
		{
			this.m_bContentMaskDirty=true;
		}

		internal bool mtyki
		{
			get
			{
				return this.m_bAxesDirty;
			}
		}
		/// <summary>
		/// Called to clear the axes dirty flag that mtyki reports.
		/// </summary>
		internal virtual void mueho()
		{
			this.m_bAxesDirty=false;
		}

		/// <summary>
		/// Clears both the zoom scale dirty flag and the view dirty flag.
		/// </summary>
		internal virtual void mtqyw()
		{
			this.m_bZoomScaleDirty=false;
			this.m_bViewDirty=false;
		}

		/// <summary>
		/// Example with RectangleZoomAboutOrigin: start (100,100) with extents (40,30) becomes X
		/// 60, Y 70, width 80, height 60, centred on the start. Otherwise, negative sizes are
		/// flipped so the rectangle runs from its top-left.
		/// </summary>
		private void NormalizeZoomRectangle(ref RectangleXYF rect)
		{
			this.FixAspectRatio(ref rect, false);
			if (!this.GetZoomPanOptions().m_bRectangleZoomAboutOrigin)
			{
				if (rect.Width < 0)
				{
					rect.X = rect.X + rect.Width;
					rect.Width = rect.Width * -1;
				}
				if (rect.Height < 0)
				{
					rect.Y = rect.Y + rect.Height;
					rect.Height = rect.Height * -1;
					return;
				}
			}
			else
			{
				float single=System.Math.Abs(rect.Width);
				float single1=System.Math.Abs(rect.Height);
				rect.X=rect.X - single;
				rect.Y=rect.Y - single1;
				rect.Width=2 * single;
				rect.Height=2 * single1;
			}
		}

		/// <summary>
		/// Widens or heightens the rectangle to the view's aspect ratio, keeping the sign of the
		/// side it changes. Example: view 400x300 and rectangle 100x150 give width 1.333*150 = 200.
		/// With center true, X moves left by 50.
		/// </summary>
		protected void FixAspectRatio(ref RectangleXYF rect, bool center=false)
		{
			RD_DX::PointFloat mtoxc=this.ViewSize;
			float single=mtoxc.X / mtoxc.Y;
			float width=rect.Width / rect.Height;
			if (single > System.Math.Abs(width))
			{
				float height=((single * System.Math.Abs(rect.Height)) * (rect.Width > 0 ? 1 : -1));
				float width1=height - rect.Width;
				rect.Width=height;
				if (center)
				{
					rect.X=rect.X - width1 / 2;
				}
			}
			else
			{
				float width2=(System.Math.Abs(rect.Width) / single * (rect.Height > 0 ? 1 : -1));
				float height1=width2 - rect.Height;
				rect.Height=width2;
				if (center)
				{
					rect.Y=rect.Y - height1 / 2;
				}
			}
		}

		/// <summary>
		/// Base returns false. An override that returns true makes every child change free legend
		/// icons.
		/// </summary>
		internal virtual bool mtzeg()
		{
			return false;
		}

		/// <summary>
		/// Cursor priority: the cross while zooming, then the pan cursor once a pan has passed its
		/// threshold, then the default cursor when no item is under the pointer. Otherwise the
		/// cursor is left alone.
		/// </summary>
		internal void mtxnt(UserInteractiveObject item)
		{
			bool cursorSet=false;
			if (this.ZoomPanState==View2D.ZoomPanState2D.Zooming)
			{
				this.SetChartCursor(MouseCursors.Cross);
				cursorSet=true;
			}
			if (!cursorSet && this.ZoomPanState==View2D.ZoomPanState2D.Panning && this.m_bPanning)
			{
				this.SetChartCursor(MouseCursors.Pan);
				cursorSet=true;
			}
			if (!cursorSet && item==null)
			{
				this.SetChartCursor(MouseCursors.Default);
			}
		}

		/// <summary>
		/// Checks only series with marker snapping enabled. A strictly smaller distance wins, so
		/// ties keep the earlier series. nearestPoint is written only when a series was found.
		/// </summary>
		internal virtual bool FindClosestPoint(RD_DX::PointFloat point, ref RD_DX::PointFloat nearestPoint)
		{
			RD_DX::PointFloat pointFloat;
			List<RoundItemBase> roundItemBases=this.GetAllSeries();
			RD_DX::PointFloat bestPoint=new RD_DX::PointFloat(float.NaN, float.NaN);
			double distance=double.NaN;
			double bestDistance=double.NaN;
			bool found=false;
			foreach (SeriesBaseRound series in roundItemBases)
			{
				if (!series.AllowMarkerSnapping)
				{
					continue;
				}
				pointFloat=this.FindClosestPoint(point, series, out distance);
				if (double.IsNaN(bestDistance) || distance < bestDistance)
				{
					bestDistance=distance;
					bestPoint=pointFloat;
					found=true;
					seriesFound=series;
				}
			}
			if (found)
			{
				nearestPoint=bestPoint;
			}
			return found;
		}

		/// <summary>
		/// Builds or reuses a full-circle mask around m_ptCenter. While it is not dirty, the cached
		/// mask is returned whatever axis and flags are passed.
		/// </summary>
		internal global::ElvaRo.RenderingEngine.DrawData mtyjy(AxisRoundBase axis, bool outerOnly, bool innerCircle)
		{
			if (!this.m_bContentMaskDirty && this.m_contentMask!=null)
			{
				return this.m_contentMask;
			}
			RD_DX::PointFloat[] pointFloatArray=null;
			RD_DX::RectangleRD rectangleRD=new RD_DX::RectangleRD();
			double outerRadius;
			double innerRadius;
			global::ElvaRo.RenderingEngine.DrawData mask=this.m_contentMask;
			// A non-polar axis gets a solid disc of radius mtyiv/2. With innerCircle and not
			// outerOnly, a polar axis gets a disc of radius gridDiameterMax*percent/200. For
			// example, 400 and 25 give 50.
			if (!(axis is AxisPolar))
			{
				outerRadius=this.mtyiv / 2;
				innerRadius=outerRadius;
			}
			else if (!outerOnly && innerCircle)
			{
				outerRadius=(axis as AxisPolar).m_dGridDiameterMax * (axis as AxisPolar).InnerCircleRadiusPercentage / 200d;
				innerRadius=outerRadius;
			}
			else
			{
				// Otherwise the outer radius is mtyiv/2. With innerCircle, the inner radius is
				// that value minus the inner-circle radius, which forms a ring.
				outerRadius=this.mtyiv / 2;
				innerRadius=(innerCircle ? this.mtyiv / 2 - (axis as AxisPolar).m_dGridDiameterMax * (axis as AxisPolar).InnerCircleRadiusPercentage / 200d : outerRadius);
			}
			this.m_chart.m_rd.MakeCircleSectorDrawData(this.m_ptCenter, 0, 6.283185307179586, 0, 0, outerRadius, RD_DX::ColorRD.White, RD_DX::ColorRD.White, innerRadius, ref pointFloatArray, ref rectangleRD, ref mask);
			this.m_contentMask=mask;
			this.m_bContentMaskDirty=false;
			return this.m_contentMask;
		}

		/// <summary>
		/// Clips rendering to the margin area and returns the previous clip. That value must be
		/// passed to the mtyjz overload that takes a clip to restore it.
		/// </summary>
		internal RD_DX::RectangleRD mtyjz()
		{
			if (this.m_chart==null || this.m_chart.m_rd==null)
			{
				return RD_DX::RectangleRD.Empty;
			}
			ElvaRo.RenderingEngine.IRenderingEngine renderingEngine = this.m_chart.m_rd;
			RD_DX::RectangleRD previousClip = renderingEngine.GetClipRect();
			RD_DX::RectangleRD rectangleRD = this.m_rectfMarginArea;
			renderingEngine.SetClipRect(rectangleRD);
			return previousClip;
		}

		internal void mtyjz(RD_DX::RectangleRD clip)
		{
			if (this.m_chart==null || this.m_chart.m_rd==null)
			{
				return;
			}
			this.m_chart.m_rd.SetClipRect(clip);
		}

		public override string ToString()
		{
			return "ViewRoundBase";
		}

		/// <summary>
		/// Returns false and zeros without a chart. Casting truncates, so a diameter of 299.7 is
		/// reported as 299.
		/// </summary>
		public bool GetChartDiameterAndCenter(out int diameter, out int centerX, out int centerY)
		{
			diameter=0;
			centerX=0;
			centerY=0;
			if (this.m_chart==null)
			{
				return false;
			}
			diameter=(int)this.mtyiu;
			centerX=(int)this.m_ptCenter.X;
			centerY=(int)this.m_ptCenter.Y;
			return true;
		}

		/// <summary>
		/// Applies a finished rectangle drag. Small drags and a held Escape key do nothing.
		/// Right-to-left drags follow RightToLeftZoomAction, left-to-right drags zoom to the
		/// rectangle, and except for the stack-pop action the resulting state is pushed.
		/// </summary>
		[Description("Zoom the chart in or out.")]
		public void Zoom(int startX, int startY, int stopX, int stopY)
		{
			// The preview drawings are disposed first, so they disappear even when the zoom is
			// then abandoned.
			if (this.anabd!=null)
			{
				this.anabd.Dispose();
				this.anabd=null;
			}
			if (this.anabe!=null)
			{
				this.anabe.Dispose();
				this.anabe=null;
			}
			if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Escape))
			{
				return;
			}
			ZoomPanOptionsRound zoomPanOptions=this.GetZoomPanOptions();
			if (this.m_chart==null || zoomPanOptions==null || zoomPanOptions.m_rectangleZoomingThreshold==null)
			{
				return;
			}
			bool zoomToRectangle=false;
			bool pushToStack=true;
			// If either side of the drag is within the threshold, for example 3 pixels against a
			// threshold of 4, the drag is ignored and nothing is pushed.
			if (System.Math.Abs(startX - stopX) <= zoomPanOptions.m_rectangleZoomingThreshold.m_iX || System.Math.Abs(startY - stopY) <= zoomPanOptions.m_rectangleZoomingThreshold.m_iY)
			{
				return;
			}
			RectangleXYF rectangleXYF=new RectangleXYF((float)startX, (float)startY, (float)(stopX - startX), (float)(stopY - startY));
			this.NormalizeZoomRectangle(ref rectangleXYF);
			RightToLeftZoomActionRound rightToLeftZoomActionRound=zoomPanOptions.m_rightToLeftZoomAction;
			if (stopX < startX && rightToLeftZoomActionRound!=RightToLeftZoomActionRound.Off)
			{
				if (rightToLeftZoomActionRound==RightToLeftZoomActionRound.PopFromZoomStack)
				{
					if (this.m_zoomStack.Count > 0)
					{
						bool restore=true;
						ZoomState state=this.m_zoomStack.Pop();
						// The top entry is the state pushed after the latest zoom, so it usually
						// equals the current view. In that case the entry below it is restored. If
						// there is none, the action falls back to ZoomToLabelsArea.
						if (state.Center.X==this.m_pucZoomCenter.X && state.Center.Y==this.m_pucZoomCenter.Y && state.Scale==this.m_dZoomScale)
						{
							if (this.m_zoomStack.Count <= 0)
							{
								rightToLeftZoomActionRound=RightToLeftZoomActionRound.ZoomToLabelsArea;
								restore=false;
							}
							else
							{
								state=this.m_zoomStack.Pop();
							}
						}
						if (restore)
						{
							lock (this.m_chart.m_renderingStateLock)
							{
								this.m_chart.m_iBeginEndUpdateCount++;
							}
							if (this.SetZoomCenter(state.Center, false) | this.SetZoomScale(state.Scale, true))
							{
								this.HandleViewChanged();
							}
							lock (this.m_chart.m_renderingStateLock)
							{
								this.m_chart.m_iBeginEndUpdateCount--;
							}
						}
					}
					else
					{
						rightToLeftZoomActionRound=RightToLeftZoomActionRound.ZoomToLabelsArea;
					}
					pushToStack=false;
				}
				else if (rightToLeftZoomActionRound!=RightToLeftZoomActionRound.RectangleZoomIn)
				{
					if (rightToLeftZoomActionRound==RightToLeftZoomActionRound.ZoomOut)
					{
						// Example: scale 4 with ZoomFactor 2 becomes 2.
						if (this.SetZoomScale((float)(this.m_dZoomScale * (1 / zoomPanOptions.ZoomFactor)), true))
						{
							this.HandleViewChanged();
						}
					}
				}
				else
				{
					zoomToRectangle=true;
				}
				if (rightToLeftZoomActionRound==RightToLeftZoomActionRound.DefaultSettings)
				{
					this.ZoomToFit(ZoomAreaRound.DefaultSettings);
				}
				if (rightToLeftZoomActionRound==RightToLeftZoomActionRound.ZoomToLabelsArea)
				{
					this.ZoomToLabelsArea();
				}
				else if (rightToLeftZoomActionRound==RightToLeftZoomActionRound.ZoomToData)
				{
					this.ZoomToDataBounds();
				}
			}
			else if (stopX > startX)
			{
				zoomToRectangle=true;
			}
			if (zoomToRectangle)
			{
				this.mtyjo(rectangleXYF);
			}
			// The state after the zoom is pushed. Its center is a new PointUnitCircle with the
			// current values, so later changes to m_pucZoomCenter do not alter the snapshot.
			if (pushToStack)
			{
				ZoomState current=new ZoomState()
				{
					Center = new PointUnitCircle(this.m_pucZoomCenter.X, this.m_pucZoomCenter.Y),
					Scale = (float)this.m_dZoomScale
				};
				this.m_zoomStack.Push(current);
			}
		}

		/// <summary>
		/// Converts the pixel to a unit-circle value and multiplies the current scale by
		/// zoomFactor. Unlike mtyau, the center is the converted pixel itself, not the fixed-point
		/// formula.
		/// </summary>
		public void ZoomByFactor(PointInt zoomCenterCoord, float zoomFactor, bool UseDIP=true)
		{
			PointUnitCircle pointUnitCircle=this.CoordsToUCValue(new PointFloat(zoomCenterCoord.X, zoomCenterCoord.Y), UseDIP);
			this.ZoomRelative(pointUnitCircle, (double)zoomFactor);
		}

		/// <summary>
		/// An unknown enum value raises a chart warning message and changes nothing. The
		/// DefaultSettings case rebuilds the view only if the reset changed something.
		/// </summary>
		public void ZoomToFit(ZoomAreaRound zoomArea=ZoomAreaRound.Data)
		{
			switch (zoomArea)
			{
				case ZoomAreaRound.Data:
				{
					this.ZoomToDataBounds();
					return;
				}
				case ZoomAreaRound.LabelsArea:
				{
					this.ZoomToLabelsArea();
					return;
				}
				case ZoomAreaRound.DefaultSettings:
				{
					if (this.ResetZoom(false))
					{
						this.HandleViewChanged();
					}
					return;
				}
				default:
				{
					this.HandleChartMessage(MessageSeverity.Warning, MessageType.MissingImplementation, "Unknown enumeration ZoomAreaPolar.", null, false, null, null);
					break;
				}
			}
		}

		/// <summary>
		/// Data bounds are given the view's aspect ratio, centred, before the rectangle zoom is
		/// applied.
		/// </summary>
		private void ZoomToDataBounds()
		{
			RectangleXYF dataBounds=this.GetDataBounds();
			this.FixAspectRatio(ref dataBounds, true);
			this.mtyjo(dataBounds);
		}
		/// <summary>
		/// Example: a 400x300 margin area, padding (40,40) and a natural diameter of 300 give
		/// min(360,260)/300 = 0.867. The offset between the margin-area center and the zoom-pad
		/// area center, with Y flipped and divided by the radius, becomes the new center.
		/// </summary>
		public void ZoomToLabelsArea()
		{
			RD_DX::PointFloat padding=ElvaRo.Common.InternalExtensions.InternalExtensions.SizeAsRDPF(this.GetZoomPadding());
			double zoomScale=(double)System.Math.Min(this.m_rectfMarginArea.Size.Width - padding.X, this.m_rectfMarginArea.Size.Height - padding.Y) / (double)this.m_fDiameterNaturalPx;
			double radius=this.CalcRadius(zoomScale);
			RD_DX::PointFloat offset=ElvaRo.Common.InternalExtensions.InternalExtensions.CenterWithOffset(this.m_rectfMarginArea) - ElvaRo.Common.InternalExtensions.InternalExtensions.CenterWithOffset(this.m_rectZoomPadArea);
			offset.Y = offset.Y * -1;
			RD_DX::PointFloat center=offset / (float)radius;
			this.SetZoomScale((double)((float)zoomScale), true);
			this.SetZoomCenter(new PointUnitCircle(ElvaRo.Common.InternalExtensions.InternalExtensions.ToChart(center)), true);
		}
		/// <summary>
		/// Example: a natural diameter of 300 at zoom 2 gives 600 pixels, which the axis adjusts
		/// through ApplyMinMaxMargin before halving it.
		/// </summary>
		protected double CalcRadius(double zoomFactor, AxisRoundBase axis)
		{
			double mFDiameterNaturalPx=this.m_fDiameterNaturalPx * zoomFactor;
			return axis.ApplyMinMaxMargin(mFDiameterNaturalPx) / 2;
		}

		[Category("Chart"), Description("Zooming is about to start.")]
		[field: NonSerialized]
		public event BeforeZoomingEventHandler BeforeZooming;

		[Category("Chart"), Description("Zooming has ended.")]
		[field: NonSerialized]
		public event ZoomedEventHandler Zoomed;

		[Category("Chart"), Description("Panning is about to start.")]
		[field: NonSerialized]
		public event BeforePanningEventHandler BeforePanning;

		[Category("Chart"), Description("Panning has ended.")]
		[field: NonSerialized]
		public event PannedEventHandler Panned;

		/// <summary>
		/// Returns true when a handler set Cancel. The old value is the current drawing center
		/// converted without DIP.
		/// </summary>
		protected virtual bool FireBeforePanningEvent(PointUnitCircle NewCenter)
		{
			BeforePanningEventHandler handler=this.BeforePanning;
			if (handler!=null)
			{
				BeforePanningRoundEventArgs args = new BeforePanningRoundEventArgs(){Cancel = false,NewValue = NewCenter,OldValue = this.CoordsToUCValue(ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(this.DrawingCenter), false)};
				handler(this, args);
				return args.Cancel;
			}
			return false;
		}

		/// <summary>
		/// Returns the handler's CancelRendering. The new value is read from the drawing center
		/// after the change.
		/// </summary>
		protected virtual bool FirePannedEvent(PointUnitCircle OldCenter)
		{
			PannedEventHandler handler=this.Panned;
			if (handler!=null)
			{
				PannedRoundEventArgs args = new PannedRoundEventArgs(){CancelRendering = false,NewValue = this.CoordsToUCValue(ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(this.DrawingCenter), false),OldValue = OldCenter};
				handler(this, args);
				return args.CancelRendering;
			}
			return false;
		}

		/// <summary>
		/// Returns true when a handler set Cancel. The old value is read from the ZoomScale
		/// property.
		/// </summary>
		protected virtual bool FireBeforeZoomingEvent(float NewScale)
		{
			BeforeZoomingEventHandler handler=this.BeforeZooming;
			if (handler!=null)
			{
				BeforeZoomingRoundEventArgs args = new BeforeZoomingRoundEventArgs(){Cancel = false,NewValue = NewScale,OldValue = (float)this.ZoomScale};
				handler(this, args);
				return args.Cancel;
			}
			return false;
		}

		/// <summary>
		/// The new value is read from the ZoomScale property, which SetZoomScale has already
		/// updated.
		/// </summary>
		protected virtual bool FireAfterZoomingEvent(float OldScale)
		{
			ZoomedEventHandler handler=this.Zoomed;
			if (handler!=null)
			{
				ZoomedRoundEventArgs args = new ZoomedRoundEventArgs(){CancelRendering = false,NewValue = (float)this.ZoomScale,OldValue = OldScale};
				handler(this, args);
				return args.CancelRendering;
			}
			return false;
		}
		/// <summary>
		/// Starts a pan from code. The deltas are not used here. It captures the current center,
		/// clears the threshold flag and sets the panning state.
		/// </summary>
		internal void mtykb(float deltaX, float deltaY)
		{
			this.m_PanStartZP=this.m_ptCenter;
			this.m_bPanning=false;
			this.ZoomPanState=View2D.ZoomPanState2D.Panning;
		}

		/// <summary>
		/// Continues the pan started by mtykb. The deltas are taken from that start, and the same
		/// threshold rule as pointer panning applies.
		/// </summary>
		internal void mtykc(float deltaX, float deltaY)
		{
			if (this.m_bPanning || System.Math.Abs(deltaX) >= this.GetZoomPanOptions().m_iMousePanThreshold || System.Math.Abs(deltaY) >= this.GetZoomPanOptions().m_iMousePanThreshold)
			{
				this.m_bPanning=true;
				RD_DX::PointFloat pointFloat=new RD_DX::PointFloat(deltaX, deltaY);
				this.SetZoomCenter(this.CoordToZoomCenter(this.m_PanStartZP + pointFloat), true);
				this.HandleViewChanged();
			}
		}

		/// <summary>
		/// Callback for a legend box property. It replaces the legend when the instance differs or
		/// the new value is null, and then invalidates the chart.
		/// </summary>
		internal static void mtykd(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewRoundBase viewRoundBase=(ViewRoundBase)d;
			LegendBoxRound mNewValue=(LegendBoxRound)e.NewValue;
			if (viewRoundBase.m_legendBox!=mNewValue || mNewValue==null)
			{
				viewRoundBase.SetLegendBox(mNewValue);
				viewRoundBase.InvalidateChart(0, null);
			}
		}

		/// <summary>
		/// Copies the series count, so a clone does not free all series on its first
		/// SetSubNodeOwners.
		/// </summary>
		protected override void ClonePrivates(Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);
			ViewRoundBase viewRoundBase=sourceFreezable as ViewRoundBase;
			this.m_iItemCount=viewRoundBase.m_iItemCount;
		}

		/// <summary>
		/// Handles values set on ZoomScale from outside. When the value differs from m_dZoomScale,
		/// SetZoomScale runs with events. The chart is invalidated whenever the view is dirty.
		/// </summary>
		private static void ZoomScale_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewRoundBase viewRoundBase=d as ViewRoundBase;
			double mNewValue=(double)e.NewValue;
			if (viewRoundBase.m_dZoomScale!=mNewValue)
			{
				if (viewRoundBase.SetZoomScale(mNewValue, true))
				{
					viewRoundBase.HandleViewChanged();
				}
				if (viewRoundBase.m_bViewDirty)
				{
					viewRoundBase.InvalidateChart(0, null);
				}
			}
		}

		private static void AutoSizeMargins_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewRoundBase viewRoundBase=(ViewRoundBase)d;
			bool mNewValue=(bool)e.NewValue;
			// A real change sends flag 1024, which rebuilds items, annotations and view data in
			// angla. An unchanged value still sends an empty notification.
			uint changeFlags=(uint)0;
			if (mNewValue!=viewRoundBase.m_bAutoSizeMargins)
			{
				viewRoundBase.m_bAutoSizeMargins=mNewValue;
				viewRoundBase.HandleMarginsChanged();
				changeFlags=(uint)1024;
			}
			viewRoundBase.InvalidateChart(changeFlags, null);
		}

		/// <summary>
		/// Stores the new border without disposing the old one, and invalidates the chart only when
		/// the view is already dirty.
		/// </summary>
		private static void Border_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewRoundBase viewRoundBase=(ViewRoundBase)d;
			ThinBorder mNewValue=(ThinBorder)e.NewValue;
			if (mNewValue!=viewRoundBase.m_tbMarginBorder)
			{
				viewRoundBase.m_tbMarginBorder=mNewValue;
			}
			if (viewRoundBase.m_bViewDirty)
			{
				viewRoundBase.InvalidateChart(0, null);
			}
		}

		[Category("Chart"), Description("Border Options")]
		public ThinBorder Border
		{
			get
			{
				return (ThinBorder)this.GetValue(BorderProperty);
			}
			set
			{
				this.SetValue(BorderProperty, value);
			}
		}

		[Description("Current zooming level."), Category("Chart")]
		public double ZoomScale
		{
			get
			{
				return (double)this.GetValue(ZoomScaleProperty);
			}
			set
			{
				this.SetValue(ZoomScaleProperty, value);
			}
		}

		[Description("Automatically size margins based on LegendBox position and size. This is a dependency property.")]
		public bool AutoSizeMargins
		{
			get
			{
				return (bool)this.GetValue(AutoSizeMarginsProperty);
			}
			set
			{
				this.SetValue(AutoSizeMarginsProperty, value);
			}
		}

		[Description("The delegate to use for handlers that receive the BeforePanning event.")]
		public delegate void BeforePanningEventHandler(object sender, BeforePanningRoundEventArgs e);

		[Description("The delegate to use for handlers that receive the BeforeZooming event.")]
		public delegate void BeforeZoomingEventHandler(object sender, BeforeZoomingRoundEventArgs e);

		[Description("The delegate to use for handlers that receive the Panned event.")]
		public delegate void PannedEventHandler(object sender, PannedRoundEventArgs e);

		[Description("The delegate to use for handlers that receive the Zoomed event.")]
		public delegate void ZoomedEventHandler(object sender, ZoomedRoundEventArgs e);
	}
}
