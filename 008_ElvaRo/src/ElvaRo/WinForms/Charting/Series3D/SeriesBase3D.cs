/*
 * Abstract base for 3D chart series. It binds each series to the primary or secondary X, Y and Z
 * axes of its owning View3D, and owns a material and a legend box object. It also caches the
 * data's minimum and maximum, maps data points to world-space vectors, routes mouse-over handling,
 * and serves the legend box, visibility and data cursor interfaces. Subclasses supply the points
 * through GetDataPointCount and whdfg; the base reports zero points. The axis fields must be
 * resolved through PullNodesViewInL, PullChartNodes or ChangeParentChartNode before FillVectors
 * runs, because it reads them without checks.
 */
using ElvaRo.RenderingDefinitions;
using ValueRangePaletteFrame = ElvaRo.WinForms.Charting.ValueRangePalette;
namespace ElvaRo.WinForms.Charting.Series3D
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using ComponentModel = System.ComponentModel;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters.Binary;
	using RenderingDefinitions;
	using PointDouble3D = ElvaRo.WinForms.Charting.PointDouble3D;
	using RenderingEngine;
	using ElvaRo.WinForms.Charting.Axes;
	using ElvaRo.WinForms.Charting.Views.View3D;
	using ElvaRo.WinForms.Charting.DataCursor;
	using Views;

	/// <summary>
	/// Base class for all 3D series.
	/// </summary>
	[ 
	Serializable,
	ComponentModel.Description("Base class for all 3D series."),
	TypeConverter( typeof( System.ComponentModel.ExpandableObjectConverter ) ),
	]
	public abstract partial class SeriesBase3D : TransparencyRenderItem, ILegendBoxObjectContainer, IDataCursor<PointDouble3D>, IVisible, ILegendBoxItem
	{
		[NonSerialized] internal bool natsc = true; // m_bIsDrawDataDirty
		// Hooks that the subclasses override; the base does nothing.
		[NonSerialized] internal ElvaRo.RenderingEngine.DrawData nattm; // m_ddLegendIcon, freed by the subclasses' whdfa
		/// <summary>
		/// The base returns a default point. FillVectors and GetMinMaxValues call it for each index
		/// from 0 to GetDataPointCount() - 1.
		/// </summary>
		internal virtual PointDouble3D whdfg(int index) { return default; }

		/// <summary>
		/// Set only by the view-taking constructor. It is not marked NonSerialized, and
		/// PullChartNodes reads the axes from it rather than from m_Parent.
		/// </summary>
		private View3D OwnerViewDeSerialization = null;

		/// <summary>
		/// The axis fields are not serialized, so they stay null after deserialization until
		/// rebound. ChangeParentChartNode rebinds them when any is null, and ILegendBoxItem.IsValid
		/// is false while any is null.
		/// </summary>
		[ NonSerialized ]
		internal Axis3DBase	m_XAxis = null;
		[ NonSerialized ]
		internal Axis3DBase	m_YAxis = null;
		[ NonSerialized ]
		internal Axis3DBase	m_ZAxis = null;

		/// <summary>
		/// RefreshData releases this palette through ValueRangePaletteFrame.Release.
		/// </summary>
		[ NonSerialized ]
		internal ValueRangePaletteFrame m_palette = null;

		/// <summary>
		/// Built in Initialize and rebuilt in OnDeserialized, because it is not serialized.
		/// </summary>
		[ NonSerialized ]
		internal LegendBoxObject m_legendBoxObject = null;

		[ NonSerialized ]
		internal bool	m_bValid = false;
		/// <summary>
		/// Serialized with the series. Dispose disposes it and sets the field to null.
		/// </summary>
		internal Material3D m_material = null;
		internal bool b_defaultConstruction = true; // a null material is replaced by a new default
		// Only the CursorTrackEnabled setter calls it: stores the value and tells whether it changed.
		private static bool SetVariableValue<T>(ref T field, T value)
		{
			// Returns false without writing when the values are equal, so CursorTrackEnabled skips
			// InvalidateChart for an unchanged value.
			if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, value))
				return false;
			field = value;
			return true;
		}

		/// <summary>
		/// These bindings are serialized, and PullChartNodes, PullNodesViewInL and the Get*Axis
		/// methods use them to choose the primary or secondary axis.
		/// </summary>
		internal Axis3DBinding m_xAxisBinding = Axis3DBinding.Primary;
		internal Axis3DBinding m_yAxisBinding = Axis3DBinding.Primary;
		internal Axis3DBinding m_zAxisBinding = Axis3DBinding.Primary;

		/// <summary>
		/// Include in autofit.
		/// </summary>
		internal bool 	m_bIncludeInAutoFit = false;
		internal bool 	m_bShowInLegendBox = true;
		/// <summary>
		/// -1 is the default; ILegendBoxItem.LegendBoxOrderIndex returns it unchanged.
		/// </summary>
		internal int 	m_iLegendBoxOrderIndex = -1;

		/// <summary>
		/// OnDeserialized resets this to -1.
		/// </summary>
		[ NonSerialized ]
		internal float	m_legendBoxZIndex = -1;
		[ NonSerialized ]
		internal bool	m_bLegendBoxConfigurationValid = true;
		/// <summary>
		/// While false, GetMinMaxValues rescans every point; InvalidateData sets it back to false.
		/// </summary>
		[ NonSerialized ]
		internal bool	m_bDataMinMaxValid = false;

		/// <summary>
		/// Cached extremes, meaningful only while m_bDataMinMaxValid is true.
		/// </summary>
		private PointDouble3D m_pMin;
		private PointDouble3D m_pMax;

		public abstract void Clear();

		/// <summary>
		/// Dispose calls it only when disposing, and ChangeParentChartNode calls it when any axis
		/// is missing.
		/// </summary>
		internal abstract void FreeDrawData();

		/// <summary>
		/// Does not run Initialize, so the material and legend box object stay null here.
		/// </summary>
		public SeriesBase3D()
		{
		}

		/// <summary>
		/// Constructor called from view constructor.
		/// </summary>
		/// <param name="owner"></param>
		public SeriesBase3D( View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis ) : base( owner )
		{
			this.OwnerViewDeSerialization = owner;
			this.m_xAxisBinding = xAxis;
			this.m_yAxisBinding = yAxis;
			this.m_zAxisBinding = zAxis;

			// Must run after the bindings are assigned, because PullNodesViewInL reads them.
			Initialize();
		}

		/// <summary>
		/// Common initialization for all series in constructors.
		/// </summary>
		private void Initialize()
		{
			// A virtual call from the constructor, so a subclass override runs before the subclass
			// constructor body.
			this.CreateMaterial();

			// Reads m_Parent; if it is null, the axis fields stay null.
			PullNodesViewInL();
			// Interaction starts disabled, so DoMouseMove returns false at once until it is
			// enabled.
			base.m_bUserInteraction	= false;
			m_legendBoxObject		= new LegendBoxObject( this );
		}
	
		/// <summary>
		/// Restores only the legend state that is not serialized; the axes are not rebound here.
		/// </summary>
		[ OnDeserialized ]
		private void OnDeserialized( StreamingContext context )
		{
			m_legendBoxZIndex		= -1;
			m_bLegendBoxConfigurationValid = true;

			m_legendBoxObject		= new LegendBoxObject( this );
		}

		/// <summary>
		/// Also called by SetMaterial when null is assigned and b_defaultConstruction is true.
		/// </summary>
		protected virtual void CreateMaterial()
		{
			this.m_material = new Material3D( this );
		}

		/// <summary>
		/// Binds the axes of the view given in the constructor.
		/// </summary>
		internal void PullChartNodes()
		{
			// Without a stored owner view, the axes are left unchanged.
			if ( this.OwnerViewDeSerialization == null )
				return;

			if( this.m_xAxisBinding == Axis3DBinding.Primary )
				this.m_XAxis = this.OwnerViewDeSerialization.m_XAxisPrimary3D;
			else
				this.m_XAxis = this.OwnerViewDeSerialization.m_XAxisSecondary3D;

			if( this.m_yAxisBinding == Axis3DBinding.Primary )
				this.m_YAxis = this.OwnerViewDeSerialization.m_YAxisPrimary3D;
			else
				this.m_YAxis = this.OwnerViewDeSerialization.m_YAxisSecondary3D;

			if( this.m_zAxisBinding == Axis3DBinding.Primary )
				this.m_ZAxis = this.OwnerViewDeSerialization.m_ZAxisPrimary3D;
			else
				this.m_ZAxis = this.OwnerViewDeSerialization.m_ZAxisSecondary3D;
		}

		internal void PullNodesViewInL()
		{
			// Same mapping as PullChartNodes, but the view comes from m_Parent; a null parent
			// leaves the axes unchanged.
			if ( this.m_Parent == null )
				return;

			View3D view = this.m_Parent as View3D;

			if( this.m_xAxisBinding == Axis3DBinding.Primary )
				this.m_XAxis = view.m_XAxisPrimary3D;
			else
				this.m_XAxis = view.m_XAxisSecondary3D;

			if( this.m_yAxisBinding == Axis3DBinding.Primary )
				this.m_YAxis = view.m_YAxisPrimary3D;
			else
				this.m_YAxis = view.m_YAxisSecondary3D;

			if( this.m_zAxisBinding == Axis3DBinding.Primary )
				this.m_ZAxis = view.m_ZAxisPrimary3D;
			else
				this.m_ZAxis = view.m_ZAxisSecondary3D;
		}

		/// <summary>
		/// The base tone is gray; subclasses may override it.
		/// </summary>
		internal virtual RenderingDefinitions.ColorRD GetToneColor()
		{
			return ElvaRo.RenderingDefinitions.ColorRD.Gray;
		}

		#region ILegendBoxObjectContainer Members

		public static implicit operator LegendBoxObject( SeriesBase3D s )
		{
			// Returns the field itself, so the result is null after Dispose or when the
			// parameterless constructor was used.
			return s.m_legendBoxObject;
		}

		LegendBoxObject ILegendBoxObjectContainer.whdez()
		{
			return this.m_legendBoxObject;
		}

		#endregion
		

		/// <summary>
		/// Dispose pattern.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned objects are disposed only when disposing. References are cleared on both
			// paths, so later access sees null rather than disposed objects.
			if ( disposing )
			{
				if ( this.m_material != null )
					this.m_material.Dispose();
				if ( this.m_legendBoxObject != null )
					this.m_legendBoxObject.Dispose();

				// Runs after the material and legend object are disposed; the base Dispose runs
				// last.
				FreeDrawData();
			}

			this.m_legendBoxObject = null;
			this.m_material = null;

			this.m_XAxis = null;
			this.m_YAxis = null;
			this.m_ZAxis = null;

			base.Dispose( disposing );
		}


		/// <summary>
		/// Get text specifying title.
		/// </summary>
		/// <returns></returns>
		public virtual string GetTitleText()
		{
			// The base has no title.
			return string.Empty;
		}

		#region properties

		/// <summary>
		/// Series material.
		/// </summary>
		[ ComponentModel.Description("Series material.") ]
		public Material3D Material 
		{
			get 
			{
				return this.m_material;
			}
			set 
			{
				// Assigns the material and then invalidates with reason 0, even when the value is
				// unchanged.
				SetMaterial( value );
				InvalidateChart(0u, "");
			}
		}

		/// <summary>
		/// A non-null material is reparented to this series. Assigning null with
		/// b_defaultConstruction true replaces it with a fresh default from CreateMaterial;
		/// otherwise the material stays null.
		/// </summary>
		private void SetMaterial( Material3D m )
		{
			this.m_material = m;
			if ( this.m_material != null )
				this.m_material.ChangeParentChartNode( this );
			else if (this.b_defaultConstruction)
				CreateMaterial();
		}

		/// <summary>
		/// X axis binding.
		/// </summary>
		[ ComponentModel.Description("X axis binding."),
		DefaultValue( Axis3DBinding.Primary ) ]
		public Axis3DBinding XAxisBinding
		{
			get 
			{
				return this.m_xAxisBinding;
			}
			set 
			{
				// Assigns the binding before the invalidation so the redraw sees the new axis.
				SetXAxisBinding( value );
				InvalidateChart(96u, "");
			}
		}

		private void SetXAxisBinding( Axis3DBinding b )
		{
			// The cached axis updates at once only under a View3D parent. Otherwise only the
			// binding is stored, and PullNodesViewInL resolves it later.
			this.m_xAxisBinding = b;
			View3D view = this.m_Parent as View3D;
			if ( view != null )
			{
				if ( m_xAxisBinding == Axis3DBinding.Primary )
					this.m_XAxis = view.m_XAxisPrimary3D;
				else
					this.m_XAxis = view.m_XAxisSecondary3D;
			}	
		}

		/// <summary>
		/// Y axis binding.
		/// </summary>
		[ ComponentModel.Description("Y axis binding."),
		DefaultValue( Axis3DBinding.Primary ) ]
		public Axis3DBinding YAxisBinding
		{
			get 
			{
				return this.m_yAxisBinding;
			}
			set 
			{
				SetYAxisBinding( value );
				InvalidateChart(96u, "");
				
			}
		}

		private void SetYAxisBinding( Axis3DBinding b )
		{
			// Same scheme as SetXAxisBinding, for the Y axis.
			this.m_yAxisBinding = b;
			View3D view = this.m_Parent as View3D;
			if ( view != null )
			{
				if ( m_yAxisBinding == Axis3DBinding.Primary )
					this.m_YAxis = view.m_YAxisPrimary3D;
				else
					this.m_YAxis = view.m_YAxisSecondary3D;
			}	
		}

		/// <summary>
		/// Z axis binding.
		/// </summary>
		[ ComponentModel.Description("Z axis binding."),
		DefaultValue( Axis3DBinding.Primary ) ]
		public Axis3DBinding ZAxisBinding
		{
			get 
			{
				return this.m_zAxisBinding;
			}
			set 
			{
				SetZAxisBinding( value );
				InvalidateChart(96u, "");
			}
		}

		private void SetZAxisBinding( Axis3DBinding b )
		{
			// Same scheme as SetXAxisBinding, for the Z axis.
			this.m_zAxisBinding = b;
			View3D view = this.m_Parent as View3D;
			if ( view != null )
			{
				if ( m_zAxisBinding == Axis3DBinding.Primary )
					this.m_ZAxis = view.m_ZAxisPrimary3D;
				else
					this.m_ZAxis = view.m_ZAxisSecondary3D;
			}	
		}

		/// <summary>
		/// Include in autofit.
		/// </summary>
		[ ComponentModel.Description("Include in autofit.") ]
		public bool IncludeInAutoFit
		{
			set
			{
				// Always invalidates, even when the value is unchanged.
				m_bIncludeInAutoFit = value;
				InvalidateChart(0u, "");
			}
			get
			{
				return m_bIncludeInAutoFit;
			}
		}

		/// <summary>
		/// Is the series visible.
		/// </summary>
		[ ComponentModel.Description("Is the series visible.") ]
		public bool Visible
		{
			set
			{
				// Shares m_bVisible with IVisible.SetVisible, but only this setter invalidates the
				// chart.
				m_bVisible = value;
				InvalidateChart(0u, "");
			}
			get
			{
				return m_bVisible;
			}
		}

		/// <summary>
		/// Enlists the series title text in Legend box of the chart.
		/// </summary>
		[ ComponentModel.Description("Enlists the series title text in Legend box of the chart.") ]
		public bool ShowInLegendBox
		{
			set
			{
				// ILegendBoxItem.IsShownInLegendBox reports this flag.
				m_bShowInLegendBox = value;
				InvalidateChart(16u, "");
			}
			get
			{
				return this.m_bShowInLegendBox;
			}
		}

		/// <summary>
		/// Owner view.
		/// </summary>
		[ ComponentModel.Browsable(false),
		ComponentModel.Description("Owner view.") ]
		public new View3D OwnerView
		{
			get
			{
				// Null when the parent is not a View3D; the new keyword hides the base OwnerView.
				return this.m_Parent as View3D;
			}
		}

		/// <summary>
		/// Cursor tracking enabled.
		/// </summary>
		[ ComponentModel.Description("Cursor tracking enabled.") ]
		public bool CursorTrackEnabled
		{
			set
			{
				// Invalidates only when the flag actually changed.
				if ( SetVariableValue<bool>( ref this.m_bEnableCursorTracking, value ) )
					InvalidateChart(0u, "");
			}
			get
			{
				return m_bEnableCursorTracking;
			}
		}

		/// <summary>
		/// Series index in LegendBox.
		/// </summary>
		[ 
		ComponentModel.Description("Series index in LegendBox."),
		DefaultValue( -1 )
		]
		public int LegendBoxOrderIndex
		{
			set
			{
				m_iLegendBoxOrderIndex = value;
				InvalidateChart(16u, "");
			}
			get
			{
				return m_iLegendBoxOrderIndex;
			}
		}
		#endregion	// properties

		public Axis3DBase GetXAxis()
		{
			// Resolves the axis from the binding on every call instead of using the cached
			// m_XAxis, so it reflects the view's current axes.
			View3D view = (m_Parent as View3D);
			if ( this.m_xAxisBinding == Axis3DBinding.Primary )
				return view.m_XAxisPrimary3D;
			return view.m_XAxisSecondary3D;

		}

		public Axis3DBase GetYAxis()
		{
			View3D view = (m_Parent as View3D);
			if ( this.m_yAxisBinding == Axis3DBinding.Primary )
				return view.m_YAxisPrimary3D;
			return view.m_YAxisSecondary3D;
		}

		public Axis3DBase GetZAxis()
		{
			View3D view = (m_Parent as View3D);
			if ( this.m_zAxisBinding == Axis3DBinding.Primary )
				return view.m_ZAxisPrimary3D;
			return view.m_ZAxisSecondary3D;
		}

		#region data handling

		/// <summary>
		/// Appends a vector for each kept point and does not clear the list first. A point is
		/// dropped only when X, Y and Z are all double.MinValue, matching GetMinMaxValues. Example:
		/// with 3 points where point 1 is all MinValue, 2 vectors are appended.
		/// </summary>
		internal void FillVectors<A>( ref A toenta ) where A : IList<SharpDX.Vector3>
		{
			// GetDataPointCount is re-evaluated on every iteration.
			for ( int i = 0; i < GetDataPointCount(); i++ )
			{
				PointDouble3D p = whdfg( i );
				if ( p.X != double.MinValue || p.Y != double.MinValue || p.Z != double.MinValue )
				{
					// Each coordinate goes through its bound axis's ValueTo3DWorldCoord, so the
					// axes must already be resolved.
					toenta.Add( new SharpDX.Vector3( 
						m_XAxis.ValueTo3DWorldCoord( p.X ),
						m_YAxis.ValueTo3DWorldCoord( p.Y ), 
						m_ZAxis.ValueTo3DWorldCoord( p.Z ) ) );
				}
			}
		}

		#endregion

		#region mouse

		/// <summary>
		/// Called to propagate mouse event on View3D's series3D tree.
		/// </summary>
		/// <param name="args">Mouse event.</param>
		/// <param name="eventType">Event type.</param>
		/// <param name="pickRay">Picking ray.</param>
		/// <param name="overMode">How the mouse-over state is determined.</param>
		/// <returns></returns>
		internal virtual bool DoMouseMove( UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, SharpDX.Ray pickRay, ElvaRo.Common.InternalEnums.PositionOverStatus overMode )
		{
			// With interaction disabled, the state is forced to Idle and no change is reported.
			if ( !base.m_bUserInteraction ) 
			{
				m_eInteraction = UserInteractiveObject.InteractionState.Idle;
				return false;
			}

			// Returns without touching mouse state when the parent, chart or m_rd is missing.
			if ( m_Parent == null || m_Chart == null || m_Chart.m_rd == null )
				return false;
  
			m_tievent	= args;
			m_enumInputWhat = eventType;
			Double2 d = m_Chart.lmtfd;
			// The chart's position values are truncated to int; 10.7 becomes 10.
			int mouseX = (int)d.X;
			int mouseY = (int)d.Y;

			m_bFireUserInteractiveEvent = false;
			// For Moved, the previous position is set equal to the new one. Other events keep the
			// last stored position as the previous one.
			if ( eventType == UserInteractiveDeviceEventType.Moved )
			{
				m_iMouseXPrev = mouseX;
				m_iMouseYPrev = mouseY;
			}
			else
			{
				m_iMouseXPrev = m_iMouseX;
				m_iMouseYPrev = m_iMouseY;
			}
			m_iMouseX	= mouseX;
			m_iMouseY	= mouseY;
			// Captured before HandleOver or HandleNotOver so the state change can be detected
			// afterward.
			m_eInteractionPrev = m_eInteraction;

			// The default value and apois set the hover state without testing the ray. Only apoit
			// calls IsPositionOver.
			if ( overMode == default(ElvaRo.Common.InternalEnums.PositionOverStatus) )
				m_bMouseOverItem = true;
			if ( overMode == ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver )
				m_bMouseOverItem = false;
			if ( overMode == ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown )
			{
				// The hit distance from the ray test is discarded; only the over flag is kept.
				float t = 0;
				m_bMouseOverItem = IsPositionOver( m_iMouseX, m_iMouseY, pickRay, out t );
			}
				

			if ( m_bMouseOverItem )
				HandleOver();
			else
				HandleNotOver();

			// m_bFireUserInteractiveEvent was cleared above, so after this it is true exactly when
			// the interaction state changed.
			m_bFireUserInteractiveEvent |= ( m_eInteractionPrev == m_eInteraction )? false : true;

			// True when HandleOver or HandleNotOver left a different interaction state than
			// before.
			return m_eInteractionPrev != m_eInteraction;
		}

		/// <summary>
		/// Refreshes internal data of the series.
		/// </summary>
		internal virtual void RefreshData()
		{
			// Resets the color box and title rectangles but not the checkbox rectangle, then
			// releases the cached palette.
			if ( m_legendBoxObject != null )
			{
				m_legendBoxObject.m_rectColorBox = new RectangleRD();
				m_legendBoxObject.m_rectTitle = new RectangleRD();
			}
			ValueRangePaletteFrame.Release( ref m_palette );
		}

		public override bool IsPositionOver( int x, int y, bool useDIP = false )
		{
			// Needs the chart, lmtbs and m_rd, because the pick ray is built from lmtbs.
			if ( m_Chart == null || m_Chart.lmtbs == null || m_Chart.m_rd == null )
				return false;

			float toen = 0;
			if ( useDIP )
				UserInteractiveObject.DipToPixels( ref x, ref y );
			return IsPositionOver( x, y, m_Chart.lmtbs.CreatePickRay( new SharpDX.Vector2( x, y ) ), out toen );
		}

		internal virtual bool IsPositionOver( int x, int y, SharpDX.Ray ray, out float distance, bool useDIP = false )
		{
			// The base never reports a hit and sets the distance to -1; subclasses override this.
			distance = -1;

			bool isOver = false;
			return isOver;
		}

		#endregion	// mouse

		#region invalidation

		/// <summary>
		/// Invalidates data in mExposeList - all data in control.
		/// </summary>
		public virtual void InvalidateData()
		{
			// Clears the min/max cache first so listeners reacting to the notification get fresh
			// extremes.
			this.m_bDataMinMaxValid = false;
			this.ExecPropertyChanged(this, this, 32u, "");
		}
	
		#endregion	// invalidation

		#region data retrieval

		/// <summary>
		/// Determines number of points in series.
		/// </summary>
		/// <returns>Point count.</returns>
		internal virtual int GetDataPointCount()
		{ 	
			// With zero points, FillVectors adds nothing and GetMinMaxValues returns false.
			return 0;
		}

		/// <summary>
		/// Gets series minimum and maximum values.
		/// </summary>
		/// <param name="pMin">Receives minimum P(x,y,z) coordinates.</param>
		/// <param name="pMax">Receives maximum P(x,y,z) coordinates.</param>
		/// <returns></returns>
		public virtual bool GetMinMaxValues( out PointDouble3D pMin, out PointDouble3D pMax )
		{
			if ( this.m_bDataMinMaxValid )
			{
				// Returns copies of the cached extremes.
				pMin = new PointDouble3D( this.m_pMin.X, this.m_pMin.Y, this.m_pMin.Z );
				pMax = new PointDouble3D( this.m_pMax.X, this.m_pMax.Y, this.m_pMax.Z );

				return true;
			}

			int pCount = GetDataPointCount();
			// Empty data yields zeros and false, and the cache stays invalid, so the next call
			// rescans.
			if ( pCount < 1 )
			{
				pMin = new PointDouble3D( 0, 0, 0 );
				pMax = new PointDouble3D( 0, 0, 0 );
				return false;
			}

			// Start values for the scan. If every point is skipped, these remain and true is still
			// returned.
			double minx = double.MaxValue,
				miny = double.MaxValue,
				minz = double.MaxValue,
				maxx = double.MinValue,
				maxy = double.MinValue,
				maxz = double.MinValue;

			// Seeds the Y range with the bar base level so it always includes it. Example: base
			// level 0 with Y values 5 to 8 gives miny 0 and maxy 8.
			if ( this is BarSeries3D )
			{
				miny = ( this as BarSeries3D ).m_dBaseLevel;
				maxy = ( this as BarSeries3D ).m_dBaseLevel;
			}

			for ( int i = 0; i < pCount; i++ )
			{
				PointDouble3D p = whdfg( i );

				// Points whose X, Y and Z are all double.MinValue are never drawn, so they are skipped.
				if ( p.X == double.MinValue && p.Y == double.MinValue && p.Z == double.MinValue )
					continue;

				if ( p.X < minx )
					minx = p.X;
				if ( p.Y < miny )
					miny = p.Y;
				if ( p.Z < minz )
					minz = p.Z;

				if ( maxx < p.X )
					maxx = p.X;
				if ( maxy < p.Y )
					maxy = p.Y;
				if ( maxz < p.Z )
					maxz = p.Z;

			}

			// Writes the cache and the out values together.
			pMin.X	= m_pMin.X = minx;
			pMin.Y	= m_pMin.Y = miny;
			pMin.Z = m_pMin.Z = minz;
			pMax.X	= m_pMax.X = maxx;
			pMax.Y	= m_pMax.Y = maxy;
			pMax.Z = m_pMax.Z = maxz;

			pMin	= new PointDouble3D( minx, miny, minz );
			pMax	= new PointDouble3D( maxx, maxy, maxz );
			m_bDataMinMaxValid = true;
			return true;
		}

		#endregion	// data retrieval

		#region data from strings

		/// <summary>
		/// Extracts double from string.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		internal double ToDouble( string s )
		{
			double d = double.NaN;
			try
			{
				// Commas become dots before an invariant-culture parse, so "1,5" gives 1.5.
				// "1,234.5" becomes "1.234.5", which fails and gives NaN.
				s = s.Replace( ',', '.' );
				// Any exception, including a null string, leaves d at NaN.
				d = double.Parse( s, System.Globalization.CultureInfo.InvariantCulture );
			}
			catch
			{
			}
			
			return d;
		}

		/// <summary>
		/// Extracts double, using specified separator ch, from string s.
		/// </summary>
		/// <param name="s">String.</param>
		/// <param name="ch">Separator.</param>
		/// <returns>Extracted double.</returns>
		internal double ToDouble( string s, char ch )
		{
			double d = double.NaN;
			try
			{
				// Exceptions leave d at NaN; otherwise d is whatever ChartTools writes to it.
				ChartTools.TextToDoubleNumber( s, ch, out d );
			}
			catch
			{
			}
			
			return d;
		}

		/// <summary>
		/// Extracts float, using specified separator ch, from string s.
		/// </summary>
		/// <param name="s">String.</param>
		/// <param name="ch">Separator.</param>
		/// <returns>Extracted float.</returns>
		internal float ToFloat( string s, char ch )
		{
			float f = float.NaN;
			try
			{
				// Exceptions leave f at NaN; otherwise f is whatever ChartTools writes to it.
				ChartTools.TextToFloatNumber( s, ch, out f );
			}
			catch
			{
			}

			return f;
		}

		#endregion	// data from strings

		#region LegendBox

		/// <summary>
		/// Get the legend box color.
		/// </summary>
		/// <returns></returns>
		internal virtual RenderingDefinitions.ColorRD GetLegendBoxColor()
		{
			// The base legend color is white; subclasses may override it.
			return ElvaRo.RenderingDefinitions.ColorRD.White;
		}

		#endregion	// LegendBox

		#region DataCursors

		PointDouble3D IDataCursor<PointDouble3D>.ycqvk( ElvaRo.WinForms.Charting.PointFloat mousePosition, ElvaRo.WinForms.Charting.DataCursor.DataCursor dataCursor, out ElvaRo.WinForms.Charting.PointFloat closestPointLocation, out float pixelDistance )
		{
			// The base implementation finds no point: it returns NaN positions and float.MaxValue
			// as the distance.
			closestPointLocation = ElvaRo.WinForms.Charting.PointFloat.NaN;
			pixelDistance = float.MaxValue;
			return PointDouble3D.NaN;
		
		}
		#endregion	// DataCursors

		#region CSV

		public virtual bool LoadFromCSV( string file, SeparatorCSV separator )
		{
			// Base CSV loading and saving do nothing and return false.
			return false;
		}

		public virtual bool SaveToCSV( string file, SeparatorCSV separator )
		{
			return false;
		}

		#endregion

		#region notifications

		internal override void ExecPropertyChanged( object sender, object context, uint invalidateReason, string component )
		{
			// Always passes this series as the sender, whatever sender was given.
			base.ExecPropertyChanged( this, context, invalidateReason, component );
		}

		internal override bool ChangeParentChartNode( IChartNodeInt newOwner )
		{
			// When any axis is missing, axes are rebound from the new parent and cached draw data
			// is rebuilt. The material's dirty result is OR-ed into the return value.
			bool somethingDirty = base.ChangeParentChartNode( newOwner );
			if ( m_XAxis == null || m_YAxis == null || m_ZAxis == null )
			{
				PullNodesViewInL();
				FreeDrawData();
				RefreshData();
			}

			if ( m_material != null )
				somethingDirty |= m_material.ChangeParentChartNode( this );	

			return somethingDirty;
		}

		#endregion	// notifications

		#region ToString

		public override string ToString()
		{
			// The base returns an empty string.
			return "";
		}


		#endregion	// ToString

		#region IVisible Members

		void IVisible.SetVisible( bool visible )
		{
			// Unlike the Visible setter, this does not invalidate the chart.
			if ( visible != m_bVisible )
				m_bVisible = visible;
		}

		bool IVisible.IsVisible
		{
			get
			{
				return m_bVisible;
			}
		}

		#endregion	// IVisible Members

		#region ILegendBoxItem Members

		void ILegendBoxItem.whdew( RectangleRD rect )
		{
			// These setters are ignored when the legend object is null.
			if ( m_legendBoxObject != null )
				m_legendBoxObject.m_rectColorBox = rect;
		}

		void ILegendBoxItem.whdeu( RectangleRD rect )
		{
			if ( m_legendBoxObject != null )
				m_legendBoxObject.m_rectTitle = rect;
		}

		void ILegendBoxItem.whdev( RectangleRD rect )
		{
			if ( m_legendBoxObject != null )
				m_legendBoxObject.m_rectCheckBox = rect;
		}

		bool ILegendBoxItem.IsValid
		{
			get
			{
				// The item counts as valid only when all three axes are bound.
				return m_XAxis != null && m_YAxis != null && m_ZAxis != null;
			}
		}

		bool ILegendBoxItem.IsShownInLegendBox
		{
			get
			{
				return m_bShowInLegendBox;
			}
		}

		bool ILegendBoxItem.IsVisible
		{
			get
			{
				return m_bVisible;
			}
		}

		bool ILegendBoxItem.RenderWithScale
		{
			get
			{
				return false;
			}
		}

		bool ILegendBoxItem.IsHighlighted
		{
			get
			{
				return IsHighlighted();
			}
		}

		/// <summary>
		/// Always 0 here; ordering comes from LegendBoxOrderIndex.
		/// </summary>
		int ILegendBoxItem.LegendBoxIndex
		{
			get
			{
				return 0;
			}
		}

		int ILegendBoxItem.LegendBoxOrderIndex
		{
			get
			{
				return m_iLegendBoxOrderIndex;
			}
		}

		ValueRangePalette ILegendBoxItem.Palette
		{
			get
			{
				// The base reports no palette, and IsPaletted is false.
				return null;
			}
		}

		bool ILegendBoxItem.IsPaletted
		{
			get
			{
				return false;
			}
		}

		UserInteractiveObject.InteractionState ILegendBoxItem.InteractionState
		{
			get
			{
				// Reports the state maintained by DoMouseMove.
				return m_eInteraction;
			}
		}

		#endregion	// ILegendBoxItem Members
	}
}
