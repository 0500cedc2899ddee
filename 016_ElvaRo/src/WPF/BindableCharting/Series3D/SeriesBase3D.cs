/*
 * Abstract base for 3D chart series, with two small Freezable point types. Each dependency
 * property's change callback copies the new value into an m_ field, returns early when the field
 * already holds it, and then invalidates the chart with flags. The axis bindings choose the owner
 * View3D's primary or secondary axis, cached in m_xAxis, m_yAxis and m_zAxis. GetPoints needs
 * those cached axes, so UpdateAxesFromOwner, or SetSubNodeOwners when any axis is null, must run
 * first. Subclasses supply the points through GetPointCount and GetPoint; GetMinMaxValues caches
 * bounds until InvalidateData clears the flag. Mouse events reach InteractiveObjectStateChanged,
 * which updates the over state and reports whether the interaction state changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.Common;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.DataCursor;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using InternalEnums = ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.BindableCharting.Series3D
{
	[Serializable]
	[Description("Base class for all 3D series.")]
	[TypeConverter(typeof(GeneralTypeConverter))]
	public abstract class SeriesBase3D : TransparencyRenderItem, ILegendBoxObjectContainer, IDataCursor<PointDouble3D>
	{
		#region Private fields

		/// <summary>
		/// View passed to the parameterized constructor; UpdateAxesFromOwnerOnDeserialisation reads
		/// axes from it instead of m_owner.
		/// </summary>
		private View3D OwnerViewDeSerialization;

		#endregion

		#region Dependency properties


		/// <summary>
		/// Defaults to null; MaterialChanged copies the value into m_material, and a null value is
		/// replaced by a new material.
		/// </summary>
		public static readonly DependencyProperty MaterialProperty = DependencyProperty.Register("Material", typeof(Material3D), typeof(SeriesBase3D), new PropertyMetadata(null, MaterialChanged));

		[Description("Gets or sets series material. This is a dependency property.")]
		public Material3D Material
		{
			get
			{
				return (Material3D)GetValue(MaterialProperty);
			}
			set
			{
				SetValue(MaterialProperty, value);
			}
		}
		/// <summary>
		/// Defaults to Primary; the Y and Z bindings below follow the same pattern, and each change
		/// also re-resolves the cached axis.
		/// </summary>
		public static readonly DependencyProperty XAxisBindingProperty = DependencyProperty.Register("XAxisBinding", typeof(Axis3DBinding), typeof(SeriesBase3D), new PropertyMetadata(Axis3DBinding.Primary, XAxisBindingChanged));

		[DefaultValue(Axis3DBinding.Primary)]
		[Description("Gets or sets X axis binding. This is a dependency property.")]
		public Axis3DBinding XAxisBinding
		{
			get
			{
				return (Axis3DBinding)GetValue(XAxisBindingProperty);
			}
			set
			{
				SetValue(XAxisBindingProperty, value);
			}
		}
		public static readonly DependencyProperty YAxisBindingProperty = DependencyProperty.Register("YAxisBinding", typeof(Axis3DBinding), typeof(SeriesBase3D), new PropertyMetadata(Axis3DBinding.Primary, YAxisBindingChanged));

		[DefaultValue(Axis3DBinding.Primary)]
		[Description("Gets or sets Y axis binding. This is a dependency property.")]
		public Axis3DBinding YAxisBinding
		{
			get
			{
				return (Axis3DBinding)GetValue(YAxisBindingProperty);
			}
			set
			{
				SetValue(YAxisBindingProperty, value);
			}
		}
		public static readonly DependencyProperty ZAxisBindingProperty = DependencyProperty.Register("ZAxisBinding", typeof(Axis3DBinding), typeof(SeriesBase3D), new PropertyMetadata(Axis3DBinding.Primary, ZAxisBindingChanged));

		[DefaultValue(Axis3DBinding.Primary)]
		[Description("Gets or sets Z axis binding. This is a dependency property.")]
		public Axis3DBinding ZAxisBinding
		{
			get
			{
				return (Axis3DBinding)GetValue(ZAxisBindingProperty);
			}
			set
			{
				SetValue(ZAxisBindingProperty, value);
			}
		}
		/// <summary>
		/// Defaults to false, matching m_bIncludeInAutoFit, so the callback sees no change until a
		/// true value is set.
		/// </summary>
		public static readonly DependencyProperty IncludeInAutoFitProperty = DependencyProperty.Register("IncludeInAutoFit", typeof(bool), typeof(SeriesBase3D), new PropertyMetadata(false, IncludeInAutoFitChanged));

		[Description("Gets or sets if included in autofit. This is a dependency property.")]
		public bool IncludeInAutoFit
		{
			get
			{
				return (bool)GetValue(IncludeInAutoFitProperty);
			}
			set
			{
				SetValue(IncludeInAutoFitProperty, value);
			}
		}
		/// <summary>
		/// Defaults to true; VisibleChanged copies the value into m_bVisible and requests an
		/// autofit.
		/// </summary>
		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(SeriesBase3D), new PropertyMetadata(true, VisibleChanged));

		[Description("Gets or sets if the series is visible. This is a dependency property.")]
		public bool Visible
		{
			get
			{
				return (bool)GetValue(VisibleProperty);
			}
			set
			{
				SetValue(VisibleProperty, value);
			}
		}
		public static readonly DependencyProperty ShowInLegendBoxProperty = DependencyProperty.Register("ShowInLegendBox", typeof(bool), typeof(SeriesBase3D), new PropertyMetadata(true, ShowInLegendBoxChanged));

		[Description("Gets or sets if enlists the series title text in Legend box of the chart. This is a dependency property.")]
		public bool ShowInLegendBox
		{
			get
			{
				return (bool)GetValue(ShowInLegendBoxProperty);
			}
			set
			{
				SetValue(ShowInLegendBoxProperty, value);
			}
		}
		/// <summary>
		/// Registered through ChartNode.RegisterDependencyProperty with default true and
		/// UserInteractiveObject.CursorTrackEnabledChanged as its handler.
		/// </summary>
		public static readonly DependencyProperty CursorTrackEnabledProperty =
			ChartNode.RegisterDependencyProperty<bool, PointLineSeries3D>("CursorTrackEnabled",
			                                                              true, UserInteractiveObject.CursorTrackEnabledChanged);

		[Description("Cursor tracking enabled. This is a dependency property.")]
		public bool CursorTrackEnabled
		{
			get
			{
				return (bool)GetValue(CursorTrackEnabledProperty);
			}
			set
			{
				SetValue(CursorTrackEnabledProperty, value);
			}
		}

		#endregion

		#region Temporary storages for Mouse-Over Check

		/// <summary>
		/// Cached axis objects resolved from the bindings; they are not serialized and are rebuilt
		/// by UpdateAxesFromOwner and the SetXAxisBinding family.
		/// </summary>
		[NonSerialized]
		internal Axis3DBase m_xAxis;

		[NonSerialized]
		internal Axis3DBase m_yAxis;

		[NonSerialized]
		internal Axis3DBase m_zAxis;

		/// <summary>
		/// Legend icon draw data, disposed and nulled by FreeLegendBoxIconData.
		/// </summary>
		[NonSerialized]
		internal DrawData m_ddLegendIcon = null;

		/// <summary>
		/// Legend entry for this series, created in Construct and OnDeserialized and exposed by the
		/// implicit conversion and GetLegendBoxObject.
		/// </summary>
		[NonSerialized]
		internal LegendBoxObject m_lbMouseObject = null;

		#endregion

		#region Public properties

		/// <summary>
		/// Mirrors of the dependency properties; the change callbacks compare against these to skip
		/// repeated values.
		/// </summary>
		internal Material3D m_material;
		internal Axis3DBinding m_xAxisBinding;
		internal Axis3DBinding m_yAxisBinding;
		internal Axis3DBinding m_zAxisBinding;
		internal bool m_bIncludeInAutoFit;
		internal bool m_bShowInLegendBox = true;

		[NonSerialized]
		internal bool m_bUseTemporaryMouseOverCheckVariables;

		[Browsable(false)]
		[Description("Owner view.")]
		public View3D OwnerView
		{
			// Returns null when the owner is missing or not a View3D.
			get
			{
				return m_owner as View3D;
			}
		}

		/// <summary>
		/// Reads the owner's axis on every call instead of the m_xAxis cache; any binding other
		/// than Primary selects the secondary axis.
		/// </summary>
		public Axis3DBase GetXAxis()
		{
			View3D v = m_owner as View3D;
			if (m_xAxisBinding == Axis3DBinding.Primary)
				return v.m_XAxisPrimary3D;
			return v.m_XAxisSecondary3D;
		}

		public Axis3DBase GetYAxis()
		{
			View3D v = m_owner as View3D;
			if (m_yAxisBinding == Axis3DBinding.Primary)
				return v.m_YAxisPrimary3D;
			return v.m_YAxisSecondary3D;
		}

		public Axis3DBase GetZAxis()
		{
			View3D v = m_owner as View3D;
			if (m_zAxisBinding == Axis3DBinding.Primary)
				return v.m_ZAxisPrimary3D;
			return v.m_ZAxisSecondary3D;
		}

		/// <summary>
		/// Appends to coords without clearing it and converts each value through the cached axes. A
		/// point is skipped only when X, Y and Z all equal double.MinValue, so (MinValue, 5,
		/// MinValue) is still added. Passing by ref lets a value-type list implementation be
		/// changed in place.
		/// </summary>
		internal void GetPoints<T>(ref T coords) where T : IList<SharpDX.Vector3>
		{
			for (int i = 0; i < GetPointCount(); i++)
			{
				PointDouble3D p = GetPoint(i);
				if (p.X != double.MinValue || p.Y != double.MinValue || p.Z != double.MinValue)
				{
					coords.Add(new SharpDX.Vector3((float)m_xAxis.ValueTo3DWorldCoord(p.X), (float)m_yAxis.ValueTo3DWorldCoord(p.Y), (float)m_zAxis.ValueTo3DWorldCoord(p.Z)));
				}
			}
		}


		/// <summary>
		/// Returns true when the interaction state differs after HandleOver or HandleNotOver has
		/// run. With user interaction off, the state is forced to Idle and no mouse data is stored.
		/// </summary>
		internal virtual bool InteractiveObjectStateChanged(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, SharpDX.Ray pickRay, InternalEnums.PositionOverStatus userinteactiveObjectOverStatus)
		{
			if (!m_bUserInteraction)
			{
				m_interactionState = InteractionState.Idle;
				return false;
			}

			if (m_owner == null || m_chart == null || m_chart.m_rd == null)
				return false;

			// Store eventArgs if provided.
			m_userInteractiveDeviceEventArguments = eventArgs;
			m_userInteractiveDeviceEventType = eventType;

			Double2 d2CurrMousePos = m_chart.m_d2UserInteractiveDeviceEventCoord;

			int currMouseX = (int)d2CurrMousePos.X;
			int currMouseY = (int)d2CurrMousePos.Y;

			// Cleared here so that only the handlers below and a state change can request a
			// redraw.
			m_bRefreshDraw = false;

			// By default use the same mouse position as current.
			if (eventType == UserInteractiveDeviceEventType.MouseDown)
			{
				// On a press the last and current positions match, giving a zero delta. On a move
				// from (100,50) to (104,52), last becomes (100,50) and current becomes (104,52).
				m_iLastMouseX = currMouseX;
				m_iLastMouseY = currMouseY;
			}
			else
			{
				m_iLastMouseX = m_iMouseX;
				m_iLastMouseY = m_iMouseY;
			}
			m_iMouseX = currMouseX;
			m_iMouseY = currMouseY;

			// Snapshot taken before the handlers so the return value can detect a state change.
			m_enumPrevState = m_interactionState;

            // A caller that already knows Over or NotOver skips the ray test; only Unknown runs
            // IsPositionOver with the supplied pick ray.
            if(userinteactiveObjectOverStatus == InternalEnums.PositionOverStatus.Over)
                m_bMouseOver = true;

            if (userinteactiveObjectOverStatus == InternalEnums.PositionOverStatus.NotOver)
                m_bMouseOver = false;

            if (userinteactiveObjectOverStatus == InternalEnums.PositionOverStatus.Unknown)
            {
				// The initial value is overwritten by the out parameter.
				float mouseObjectDistance = 10;
				m_bMouseOver = IsPositionOver(m_iMouseX, m_iMouseY, pickRay, out mouseObjectDistance, false);
            }

			// Handle over or out state if allowed.
			if (m_bMouseOver)
				HandleOver();
			else
				HandleNotOver();

			m_bRefreshDraw |= !(m_enumPrevState == m_interactionState);
			return !(m_enumPrevState == m_interactionState);
		}
        #endregion


        /// <summary>
        /// Resets both legend rectangles to default RectangleRD values and disposes the icon, so
        /// the legend layout and icon are rebuilt.
        /// </summary>
        internal virtual void FreeLegendBoxIconData()
		{
			if (m_lbMouseObject != null)
			{
				m_lbMouseObject.m_rectLegendBoxTitleText = new RectangleRD();
				m_lbMouseObject.m_rectLegendCheckBox = new RectangleRD();
			}
			DrawData.DisposeAndNull(ref m_ddLegendIcon);
		}

		#region Public Methods

		/// <summary>
		/// Needs the chart, its active 3D view and its m_rd. DIPs are converted to pixels first, so
		/// the ray overload is called with useDIP false.
		/// </summary>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			if (m_chart == null || m_chart.m_activeView3D == null || m_chart.m_rd == null)
				return false;

			float mouseObjectDistance = 10;
			
			if (useDIP)
				UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);

            return IsPositionOver(x,y,m_chart.m_activeView3D.ConvertScreenCoordToRayFromCameraLocation(new SharpDX.Vector2((float)x,(float)y)),out mouseObjectDistance ,false);
		}

        /// <summary>
        /// The base version hits nothing and reports distance -1; subclasses override it with a
        /// real hit test.
        /// </summary>
        internal virtual bool IsPositionOver(int x, int y, SharpDX.Ray pickRay, out float distance, bool useDIP = false)
        {
            distance = -1;
            return false;
        }

        /// <summary>
        /// Clearing the flag makes the next GetMinMaxValues rescan all points; the notification
        /// requests a redraw of the data graphics and an autofit.
        /// </summary>
        public virtual void InvalidateData()
		{
			m_bMinMaxCalculated = false;
			ChildPropertyChanged(this, this, (uint)(EInvalidate.INVALIDATE_DATA_GRAPHICS | EInvalidate.PERFORM_AUTOFIT), "");
		}

		/// <summary>
		/// With the base count of 0, GetPoints adds nothing and GetMinMaxValues returns false, so
		/// the base GetPoint is never reached.
		/// </summary>
		internal virtual int GetPointCount()
		{
			return 0;
		}

		internal virtual PointDouble3D GetPoint(int index)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Cached bounds are valid only while this flag is true; the flag is not serialized, so
		/// bounds are recomputed after loading.
		/// </summary>
		[NonSerialized]
		protected bool m_bMinMaxCalculated = false;
		PointDouble3D m_pMin;
		PointDouble3D m_pMax;

		public abstract void Clear();

		/// <summary>
		/// Returns copies of the cached bounds when they are valid. With no points it returns zeros
		/// and false without caching anything.
		/// </summary>
		public virtual bool GetMinMaxValues(out PointDouble3D pMin, out PointDouble3D pMax)
		{
			if (m_bMinMaxCalculated)
			{
				pMin = new PointDouble3D(m_pMin.X, m_pMin.Y, m_pMin.Z);
				pMax = new PointDouble3D(m_pMax.X, m_pMax.Y, m_pMax.Z);
				return true;
			}

			int count = GetPointCount();
			if (count < 1)
			{
				pMin = new PointDouble3D(0.0, 0.0, 0.0);
				pMax = new PointDouble3D(0.0, 0.0, 0.0);
				return false;
			}

			double minX = double.MaxValue;
			double minY = double.MaxValue;
			double minZ = double.MaxValue;

			double maxX = double.MinValue;
			double maxY = double.MinValue;
			double maxZ = double.MinValue;

			// Bars start their Y range at the base level, so the level stays inside the bounds.
			// Base level 0 with bar values from 3 to 8 gives Y from 0 to 8.
			if (this is BarSeries3D)
			{
				minY = (this as BarSeries3D).m_dBaseLevel;
				maxY = (this as BarSeries3D).m_dBaseLevel;
			}

			for (int i = 0; i < count; i ++)
			{
				PointDouble3D p = GetPoint(i);
				// Points whose X, Y and Z are all double.MinValue are never drawn, so they are skipped.
				if (p.X == double.MinValue && p.Y == double.MinValue && p.Z == double.MinValue) continue;
				if (p.X < minX) minX = p.X;
				if (p.Y < minY) minY = p.Y;
				if (p.Z < minZ) minZ = p.Z;
				if (maxX < p.X) maxX = p.X;
				if (maxY < p.Y) maxY = p.Y;
				if (maxZ < p.Z) maxZ = p.Z;
			}

			// Fills the cache and the out values together.
			pMin.X = m_pMin.X = minX;
			pMin.Y = m_pMin.Y = minY;
			pMin.Z = m_pMin.Z = minZ;

			pMax.X = m_pMax.X = maxX;
			pMax.Y = m_pMax.Y = maxY;
			pMax.Z = m_pMax.Z = maxZ;

			pMin = new PointDouble3D(minX, minY, minZ);
			pMax = new PointDouble3D(maxX, maxY, maxZ);
			m_bMinMaxCalculated = true;

			return true;
		}

		#endregion

		#region Protected methods

		// Parses a double value from a string. "," and "." are always valid.
		internal double ParseDouble(string value)
		{
			// Any exception, including a null value, yields NaN.
			double val = double.NaN;
			try
			{
				// After this replacement "3,14" parses as 3.14, but "1,234.5" becomes "1.234.5"
				// and returns NaN.
				value = value.Replace(',', '.');
				val = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch { }

			return val;
		}

		/// <summary>
		/// Delegates to ChartTools.GetValueFromCSV; exceptions are swallowed, and val starts as
		/// NaN.
		/// </summary>
		internal double ParseDouble(string value, char separator)
		{
			double val = double.NaN;
			try
			{
				ChartTools.GetValueFromCSV(value, separator, out val);
			}
			catch { }

			return val;
		}

		internal float ParseFloat(string value, char separator)
		{
			float val = float.NaN;
			try
			{
				ChartTools.GetValueFromCSV(value, separator, out val);
			}
			catch { }

			return val;
		}


		#endregion


		#region Internal methods


		/// <summary>
		/// Default label color; subclasses may override it.
		/// </summary>
		internal virtual ColorRD GetDataCursorLabelColor()
		{
			return ColorRD.White;
		}

		#endregion

		#region IDataCursor<T> implementation

		/// <summary>
		/// Reports no point: a NaN point, NaN screen coordinates and the largest possible distance.
		/// </summary>
		PointDouble3D IDataCursor<PointDouble3D>.GetNearestDataPoint(PointFloat pos, DataCursor.DataCursor cursor, out PointFloat screenCoordinates, out float closestDistance)
		{
			screenCoordinates = PointFloat.NaN;
			closestDistance = Single.MaxValue;

			return PointDouble3D.NaN;
		}


		#endregion

		#region File handling

		/// <summary>
		/// CSV load and save are unsupported at this level and return false unless overridden.
		/// </summary>
		public virtual bool LoadFromCSV(string file, ElvaRo.WPF.BindableCharting.SeparatorCSV separator)
		{
			return false;
		}

		public virtual bool SaveToCSV(string file, ElvaRo.WPF.BindableCharting.SeparatorCSV separator)
		{
			return false;
		}
		#endregion


		#region Framework
		/// <summary>
		/// Always passes this as the relayer upward, whatever relayer it received.
		/// </summary>
		internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param)
		{
			base.ChildPropertyChanged(this, source, flags, param);
		}

		/// <summary>
		/// Restores fields that are not serialized: no collision distance, dirty draw data and a
		/// new legend object.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			m_fMouseCollisionDistance = -1.0f;
			m_bIsDrawDataDirty = true;
			m_lbMouseObject = new Views.LegendBoxObject(this);
		}

		/// <summary>
		/// Returns an empty string in place of a type name.
		/// </summary>
		public override string ToString()
		{
			return "";
		}

		#endregion

		/// <summary>
		/// Returns null after Dispose, because Dispose nulls m_lbMouseObject.
		/// </summary>
		public static implicit operator LegendBoxObject(SeriesBase3D s)
		{
			return s.m_lbMouseObject;
		}

        Views.LegendBoxObject ILegendBoxObjectContainer.GetLegendBoxObject()
        {
            return m_lbMouseObject;
        }

		/// <summary>
		/// m_material is set before SetCurrentValue, so MaterialChanged finds equal values and
		/// returns without recursing. SetCurrentValue leaves any binding on the property in place.
		/// </summary>
		protected virtual void CreateMaterial()
		{
			m_material = new Material3D(this);
			SetCurrentValue(MaterialProperty, m_material);
		}

		/// <summary>
		/// Does nothing when no view was given to the constructor.
		/// </summary>
		internal void UpdateAxesFromOwnerOnDeserialisation()
		{
			if (OwnerViewDeSerialization == null) return;
			if (m_xAxisBinding == Axis3DBinding.Primary)
				m_xAxis = OwnerViewDeSerialization.m_XAxisPrimary3D;
			else
				m_xAxis = OwnerViewDeSerialization.m_XAxisSecondary3D;

			if (m_yAxisBinding == Axis3DBinding.Primary)
				m_yAxis = OwnerViewDeSerialization.m_YAxisPrimary3D;
			else
				m_yAxis = OwnerViewDeSerialization.m_YAxisSecondary3D;

			if (m_zAxisBinding == Axis3DBinding.Primary)
				m_zAxis = OwnerViewDeSerialization.m_ZAxisPrimary3D;
			else
				m_zAxis = OwnerViewDeSerialization.m_ZAxisSecondary3D;
		}

		/// <summary>
		/// Does nothing without an owner, and expects a non-null owner to be a View3D.
		/// </summary>
		internal void UpdateAxesFromOwner()
		{
			if (m_owner == null) return;
			View3D v3d = m_owner as View3D;
			if (m_xAxisBinding == Axis3DBinding.Primary)
				m_xAxis = v3d.m_XAxisPrimary3D;
			else
				m_xAxis = v3d.m_XAxisSecondary3D;

			if (m_yAxisBinding == Axis3DBinding.Primary)
				m_yAxis = v3d.m_YAxisPrimary3D;
			else
				m_yAxis = v3d.m_YAxisSecondary3D;

			if (m_zAxisBinding == Axis3DBinding.Primary)
				m_zAxis = v3d.m_ZAxisPrimary3D;
			else
				m_zAxis = v3d.m_ZAxisSecondary3D;
		}
		/// <summary>
		/// Order: material, then axes, then interaction turned off, then the legend object, then
		/// the AllowUserInteraction property set to match.
		/// </summary>
		private void Construct()
		{
			CreateMaterial();
			UpdateAxesFromOwner();
			m_bUserInteraction = false;
			m_lbMouseObject = new Views.LegendBoxObject(this);
			SetCurrentValue(UserInteractiveObject.AllowUserInteractionProperty, m_bUserInteraction);
		}

		/// <summary>
		/// Runs no Construct, so the material, axes and legend object stay unset; SetSubNodeOwners
		/// resolves the axes once an owner exists.
		/// </summary>
		public SeriesBase3D()
		{

		}
		public SeriesBase3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
			: base(owner)
		{
			OwnerViewDeSerialization = owner;
			// The fields are set before SetCurrentValue, so the binding callbacks find equal
			// values and return early.
			m_xAxisBinding = xAxis;
			m_yAxisBinding = yAxis;
			m_zAxisBinding = zAxis;
			SetCurrentValue(XAxisBindingProperty, m_xAxisBinding);
			SetCurrentValue(YAxisBindingProperty, m_yAxisBinding);
			SetCurrentValue(ZAxisBindingProperty, m_zAxisBinding);
			Construct();
		}

		/// <summary>
		/// Managed objects are disposed only when disposing is true; the references are nulled in
		/// both cases.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_material != null)
					m_material.Dispose();
				if (m_lbMouseObject != null)
					m_lbMouseObject.Dispose();
				FreeDrawData();
			}

			// Null all references.
			m_lbMouseObject = null;
			m_material = null;
			m_xAxis = null;
			m_yAxis = null;
			m_zAxis = null;

			base.Dispose(disposing);
		}


		/// <summary>
		/// Throws unless a subclass overrides it.
		/// </summary>
		internal virtual string GetTitleText()
		{
			throw new NotImplementedException();
		}
		internal abstract void FreeDrawData();

		internal virtual ColorRD GetTitleTextColor()
		{
			return ColorRD.Gray;
		}
		/// <summary>
		/// Re-resolves the axes only when one of them is missing, then drops the draw data and
		/// legend icon so they are rebuilt against those axes. Returns true if the base call or the
		/// material reports a change.
		/// </summary>
		internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
		{
			bool hasChanges = base.SetSubNodeOwners(ownerNode);

			if (m_xAxis == null || m_yAxis == null || m_zAxis == null)
			{
				UpdateAxesFromOwner();
				FreeDrawData();
				FreeLegendBoxIconData();
			}

			if (m_material != null)
				hasChanges |= m_material.SetSubNodeOwners(this);
			return hasChanges;

		}
		/// <summary>
		/// After SetMaterial, a null value has already been replaced through CreateMaterial, whose
		/// nested callback returns early; transparency is then invalidated once.
		/// </summary>
		internal static void MaterialChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBase3D p = (SeriesBase3D)d;
			Material3D NewValue = (Material3D)e.NewValue;
			if (p.m_material == NewValue)
				return;
			p.SetMaterial(NewValue);
			p.InvalidateChart((uint)EInvalidate.INVALIDATE_TRANSPARENCY, null);

		}

		/// <summary>
		/// Stores the binding, swaps the cached axis and invalidates with the shown flags.
		/// </summary>
		internal static void XAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBase3D p = (SeriesBase3D)d;
			Axis3DBinding NewValue = (Axis3DBinding)e.NewValue;
			if (p.m_xAxisBinding == NewValue)
				return;
			p.SetXAxisBinding(NewValue);
			p.InvalidateChart((uint)(EInvalidate.INVALIDATE_AXIS_NOT | EInvalidate.INVALIDATE_DATA_GRAPHICS | EInvalidate.PERFORM_AUTOFIT_NOT), null);

		}
		internal static void YAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBase3D p = (SeriesBase3D)d;
			Axis3DBinding NewValue = (Axis3DBinding)e.NewValue;
			if (p.m_yAxisBinding == NewValue)
				return;
			p.SetYAxisBinding(NewValue);
			p.InvalidateChart((uint)(EInvalidate.INVALIDATE_AXIS_NOT | EInvalidate.INVALIDATE_DATA_GRAPHICS | EInvalidate.PERFORM_AUTOFIT_NOT), null);
		}
		internal static void ZAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBase3D p = (SeriesBase3D)d;
			Axis3DBinding NewValue = (Axis3DBinding)e.NewValue;
			if (p.m_zAxisBinding == NewValue)
				return;
			p.SetZAxisBinding(NewValue);
			p.InvalidateChart((uint)(EInvalidate.INVALIDATE_AXIS_NOT | EInvalidate.INVALIDATE_DATA_GRAPHICS | EInvalidate.PERFORM_AUTOFIT_NOT), null);
		}

		private void SetMaterial(Material3D value)
		{
			m_material = value;
			if (m_material != null)
				m_material.SetSubNodeOwners(this);
			else
				CreateMaterial();
		}
		/// <summary>
		/// Without a View3D owner only the binding is stored and the cached axis keeps its old
		/// value.
		/// </summary>
		private void SetXAxisBinding(Axis3DBinding value)
		{
			m_xAxisBinding = value;
			View3D v3d = m_owner as View3D;
			if (v3d != null)
			{
				if (m_xAxisBinding == Axis3DBinding.Primary)
					m_xAxis = v3d.m_XAxisPrimary3D;
				else
					m_xAxis = v3d.m_XAxisSecondary3D;
			}
		}
		private void SetYAxisBinding(Axis3DBinding value)
		{
			m_yAxisBinding = value;
			View3D v3d = m_owner as View3D;
			if (v3d != null)
			{
				if (m_yAxisBinding == Axis3DBinding.Primary)
					m_yAxis = v3d.m_YAxisPrimary3D;
				else
					m_yAxis = v3d.m_YAxisSecondary3D;
			}
		}
		private void SetZAxisBinding(Axis3DBinding value)
		{
			m_zAxisBinding = value;
			View3D v3d = m_owner as View3D;
			if (v3d != null)
			{
				if (m_zAxisBinding == Axis3DBinding.Primary)
					m_zAxis = v3d.m_ZAxisPrimary3D;
				else
					m_zAxis = v3d.m_ZAxisSecondary3D;
			}
		}
		/// <summary>
		/// Changing autofit membership only requests an autofit.
		/// </summary>
		internal static void IncludeInAutoFitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBase3D p = (SeriesBase3D)d;
			bool NewValue = (bool)e.NewValue;
			if (p.m_bIncludeInAutoFit == NewValue)
				return;
			p.m_bIncludeInAutoFit = NewValue;
			p.InvalidateChart((uint)EInvalidate.PERFORM_AUTOFIT, null);
		}

		/// <summary>
		/// Visibility changes request only an autofit.
		/// </summary>
		internal static void VisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBase3D p = (SeriesBase3D)d;
			bool NewValue = (bool)e.NewValue;
			if (p.m_bVisible == NewValue)
				return;
			p.m_bVisible = NewValue;
			p.InvalidateChart((uint)EInvalidate.PERFORM_AUTOFIT, null);
		}
		/// <summary>
		/// Legend membership changes use INVALIDATE_DATA_GRAPHICS_NOT_SERIES.
		/// </summary>
		internal static void ShowInLegendBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{

			SeriesBase3D p = (SeriesBase3D)d;
			bool NewValue = (bool)e.NewValue;
			if (p.m_bShowInLegendBox == NewValue)
				return;
			p.m_bShowInLegendBox = NewValue;
			p.InvalidateChart((uint)EInvalidate.INVALIDATE_DATA_GRAPHICS_NOT_SERIES, null);
		}

        #region internal fields
		/// <summary>
		/// Starts dirty and is set dirty again after deserialization.
		/// </summary>
		[NonSerialized]
		internal bool m_bIsDrawDataDirty = true;
		[NonSerialized]
		internal float m_fMouseCollisionDistance = -1.0f;
		#endregion

    }



	/// <summary>
	/// Represents a 3D series point with a specified color.
	/// </summary>
	public class SeriesPoint3D : Freezable
	{
		#region Attributes
		/// <summary>
		/// Coordinates default to 0.0 when unset.
		/// </summary>
		public static readonly DependencyProperty XProperty = DependencyProperty.Register("X",
			  typeof(double), typeof(SeriesPoint3D), new PropertyMetadata(0.0));
		public double X
		{
			get
			{
				return (double)GetValue(XProperty);
			}
			set
			{
				SetValue(XProperty, value);
			}
		}
		public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y",
			  typeof(double), typeof(SeriesPoint3D), new PropertyMetadata(0.0));
		public double Y
		{
			get
			{
				return (double)GetValue(YProperty);
			}
			set
			{
				SetValue(YProperty, value);
			}
		}
		public static readonly DependencyProperty ZProperty = DependencyProperty.Register("Z",
			  typeof(double), typeof(SeriesPoint3D), new PropertyMetadata(0.0));
		public double Z
		{
			get
			{
				return (double)GetValue(ZProperty);
			}
			set
			{
				SetValue(ZProperty, value);
			}
		}
		/// <summary>
		/// Defaults to opaque blue, with alpha 0xff and blue 0xff.
		/// </summary>
		public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color",
			  typeof(Color), typeof(SeriesPoint3D), new PropertyMetadata((Color)(Color.FromArgb(0xff, 0x00, 0x00, 0xff))));
		public Color Color
		{
			get
			{
				return (Color)GetValue(ColorProperty);
			}
			set
			{
				SetValue(ColorProperty, value);
			}
		}
		/// <summary>
		/// Defaults to 0.
		/// </summary>
		public static readonly DependencyProperty SizeFactorProperty = DependencyProperty.Register("SizeFactor",
			  typeof(float), typeof(SeriesPoint3D), new PropertyMetadata((float)0.0));
		public float SizeFactor
		{
			get
			{
				return (float)GetValue(SizeFactorProperty);
			}
			set
			{
				SetValue(SizeFactorProperty, value);
			}
		}

		/// <summary>
		/// Arbitrary user object kept with the point.
		/// </summary>
		public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag",
			  typeof(object), typeof(SeriesPoint3D), new PropertyMetadata(null));
		public object Tag
		{
			get
			{
				return GetValue(TagProperty);
			}
			set
			{
				SetValue(TagProperty, value);
			}
		}
		#endregion
		/// <summary>
		/// Freezable uses this factory when cloning.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new SeriesPoint3D();
		}

		#region Constructors
		public SeriesPoint3D()
		{
		}

		/// <summary>
		/// Sets only the coordinates; Color, SizeFactor and Tag keep their defaults.
		/// </summary>
		public SeriesPoint3D(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}
		#endregion
	}
	/// <summary>
	/// Point holding only X, Y and Z, without color, size or tag.
	/// </summary>
	public class SeriesPointCompact3D : Freezable
	{
		#region Attributes
		public static readonly DependencyProperty XProperty = DependencyProperty.Register("X",
			  typeof(double), typeof(SeriesPointCompact3D), new PropertyMetadata(0.0));
		public double X
		{
			get
			{
				return (double)GetValue(XProperty);
			}
			set
			{
				SetValue(XProperty, value);
			}
		}
		public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y",
			  typeof(double), typeof(SeriesPointCompact3D), new PropertyMetadata(0.0));
		public double Y
		{
			get
			{
				return (double)GetValue(YProperty);
			}
			set
			{
				SetValue(YProperty, value);
			}
		}
		public static readonly DependencyProperty ZProperty = DependencyProperty.Register("Z",
			  typeof(double), typeof(SeriesPointCompact3D), new PropertyMetadata(0.0));
		public double Z
		{
			get
			{
				return (double)GetValue(ZProperty);
			}
			set
			{
				SetValue(ZProperty, value);
			}
		}
		#endregion
		/// <summary>
		/// Factory used by Freezable cloning.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new SeriesPointCompact3D();
		}

		#region Constructors
		public SeriesPointCompact3D()
		{
		}

		public SeriesPointCompact3D(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}
		#endregion
	}
}
