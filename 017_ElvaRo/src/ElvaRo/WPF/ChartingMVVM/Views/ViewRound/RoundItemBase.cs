/*
 * Base class for items drawn in a round view. Each constructor sets its defaults and then calls
 * Init, which creates and owns three sub-objects: a hidden title, a value-range palette and a
 * legend box object. Dependency-property callbacks copy public property values into the internal
 * m_ fields. Changes that affect drawing set m_bChanged or call InvalidateChart. The palette is
 * kept non-null: assigning a new one disposes the old one, and assigning null creates a fresh
 * default. The legend box object is not serialized, so it is rebuilt after deserialization.
 * Dispose releases all three owned objects.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Axes;
using System.Runtime.Serialization;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewRound
{
    /// <summary>
    /// Base class for items used in <see cref="ViewRound"/>.
    /// </summary>
	[Serializable]
    [Description("Base class for items used in ViewRound.")]
    public class RoundItemBase : HighlightingItemBase, ILegendBoxObjectContainer
    {
        #region Constructors ...

        /// <summary>
        /// Uses only the field initializers, so the legend values format stays "{0:F1}" and the
        /// units text stays empty, unlike the owner constructors.
        /// </summary>
        public RoundItemBase()
        {
			Init();
        }
        /// <summary>
        /// Constructor.
		/// </summary>
		/// <param name="owner"> Owner </param>
		[Description("Constructor.")]
        public RoundItemBase(ViewRoundBase owner)
			: base(owner)
        {
            // These values repeat the field initializers except the format "{0:F2}", which shows
            // 12.345 as "12.35" in a culture that uses a dot as the decimal separator.
            m_iLegendBoxOrderIndex = -1;
            m_bIncludeInAutoFit = true;
            m_bShowInLegendBox = true;
            m_strUnitsText = "";
            m_strLegendBoxValuesFormat = "{0:F2}";
            m_bChanged = true;

			Init();
		}
        /// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner"> Owner </param>
		/// <param name="axis"> Axis </param>
		[Description("Constructor.")]
        public RoundItemBase(ViewRoundBase owner, AxisPolar axis)
			: base(owner)
		{
            m_iLegendBoxOrderIndex = -1;
            m_bIncludeInAutoFit = true;
            m_bShowInLegendBox = true;
            // With this constructor, legend values use one decimal and a degree sign, so 12.345 is
            // shown as "12.3°".
            m_strUnitsText = "Units";
            m_strLegendBoxValuesFormat = "{0:F1}°";
            m_bChanged = true;
			// m_axisPolar is [NonSerialized], so this reference is not restored by
			// deserialization.
			m_axisPolar = axis;
			
			Init();
		}
		
		/// <summary>
		/// Every constructor calls this after its own field assignments, so the defaults are in
		/// place before the sub-objects are built.
		/// </summary>
		private void Init()
		{
			FInitTitle();
            FInitPalette();
            FInitLegendBoxObject();
		}
        private void FInitPalette()
        {
            // The field is set before SetCurrentValue. The property-changed callback then finds
            // that m_palette already equals the new value and returns, so this palette is not
            // disposed or reassigned.
            m_palette = new ValueRangePalette();
            m_palette.SetSubNodeOwners(this);
            this.SetCurrentValue(ValueRangePaletteProperty, m_palette);
        }
        #endregion

        #region Public ...

        /// <summary>
        /// Assigns a new title and takes ownership of it.
        /// </summary>
        /// <param name="new_object"> New title </param>
        internal void AssignAndOwn(RoundSeriesTitle new_object)
		{
			// Replaces m_title through ChartNode.SetMember, passing this item as the owner.
			ChartNode.SetMember<RoundSeriesTitle>(ref m_title, new_object, this, null);
		}

		private void FInitTitle()
		{
			// The title's backing fields are set first. Lines below then copy each one into its
			// dependency property with SetCurrentValue, so both hold the same value without
			// replacing any binding.
			m_title = new RoundSeriesTitle(this, FontUsage.SeriesBaseRoundTitle);
			
            m_title.m_bVisible = false;
            // The default text is the runtime type name, so a derived series shows its own class
            // name.
            m_title.m_strTitleText = GetType().Name;
            m_title.m_dAngle = 0.0;
			ChartTools.SetColorAndUpdateColorRD(ref m_title.m_colorUI, Colors.Red, ref m_title.m_color);
			// The drop shadow is black with alpha 200 and offset by one unit in both X and Y.
			ChartTools.SetColorAndUpdateColorWPF(ref m_title.m_shadow.m_color, ColorRD.FromArgb(200, ColorRD.Black), ref m_title.m_shadow.m_colorUI);
			m_title.m_shadow.m_style = TextShadowStyle.DropShadow;
			m_title.m_shadow.m_offset.m_iX = 1;
			m_title.m_shadow.m_offset.m_iY = 1;

            m_title.SetCurrentValue(TitleBase.VisibleProperty, m_title.m_bVisible);
            m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
            m_title.SetCurrentValue(TitleBase.AngleProperty, m_title.m_dAngle);
            m_title.SetCurrentValue(TitleBase.ColorProperty, m_title.m_colorUI);
            m_title.m_shadow.SetCurrentValue(TextShadow.DropColorProperty, m_title.m_shadow.m_colorUI);
            m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
            m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_title.m_shadow.m_offset.m_iX);
            m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_title.m_shadow.m_offset.m_iY);
        }

        private void FInitLegendBoxObject()
		{
			p_lbobj = new LegendBoxObject(this);
			// Marks the item as changed so the next draw picks up the new legend box object.
			m_bChanged = true;
        }

        /// <summary>
        /// The legend box object and m_bChanged are [NonSerialized]. The formatter does not run
        /// constructors or field initializers, so both are recreated here.
        /// </summary>
        [OnDeserialized()]
        private void FOnDeserialized(StreamingContext context)
        {
            FInitLegendBoxObject();
        }

        /// <summary>
        /// Default is a no-op. The Start/End pair and FreeDrawData are overridden where the item
        /// needs them.
        /// </summary>
        internal virtual void SetPieSampledRadiusStart(double dRadius)
        {

        }

        internal virtual void FreeDrawData(bool rnoUseDynamicArray = false)
        {

        }

        internal virtual bool SetPieSampledRadiusEnd(out string htmlText)
        {
            // The base version produces no HTML text and returns false.
            htmlText = "";
            return false;
        }

        #region ValueRangePalette ...

        /// <summary>
        /// Explicitly set 'ValueRangePalette'.
        /// This action uses reference counting, so it's recommended that each and every palette is disposed, when done.
        /// </summary>
        /// <param name="new_palette"> ValueRange palette to assign and own </param>
        private void FAssignAndOwnValueRangePalette(ValueRangePalette new_palette)
        {
            // The old palette is disposed only when it differs from the new one, so assigning the
            // same palette again keeps it alive.
            if (m_palette != null && m_palette != new_palette)
            {
                m_palette.Dispose();
            }
            m_palette = new_palette;
            if (m_palette != null)
            {
                m_palette.SetSubNodeOwners(this);
            }
            else // Never accept null palette
            {
                // A null assignment is replaced by a new default palette through FInitPalette, so
                // m_palette is never null after this method.
                FInitPalette();
            }
            m_palette.rblhk();
        }
        #endregion ValueRangePalette

        #region Iterating functions ...
        /// <summary>
        /// Get minimum and maximum amplitude values from angle range.
        /// These values can be used for determining auto-fit area etc... 
        /// </summary>
        public virtual bool GetMinMaxFromAngleRange(out double minAmplitude, out double maxAmplitude, double minAngle, double maxAngle)
        {
            // The base version returns false and sets the widest possible range. Callers should
            // use the outputs only when the method returns true.
            minAmplitude = Double.MinValue;
            maxAmplitude = Double.MaxValue;
            return false;
        }

        /// <summary>
        /// Returns true only when the value actually changes. In that case it also sets m_bChanged.
        /// </summary>
        internal bool FVChangedDrawOutside(bool bDrawOutside)
		{
			if (m_bDrawOutside != bDrawOutside)
			{
                m_bDrawOutside = bDrawOutside;
				m_bChanged = true;
				return true;
			}
			return false;
		}

		internal virtual void FreeLegendBoxIconData()
		{

		}

		#endregion

		#region IDisposable
		/// <summary>
		/// Owned sub-objects are disposed only when disposing is true. The references are cleared
		/// in both cases.
		/// </summary>
		protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (p_lbobj != null)
                {
                    p_lbobj.Dispose();
                }
                m_palette?.Dispose();
				m_title?.Dispose();
			}
			
            p_lbobj = null;
            m_palette = null;
			m_title = null;
            base.Dispose(disposing);
        }
        #endregion IDisposable

        #endregion Public

        #region Dependency properties... 

        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(Boolean), typeof(RoundItemBase), new PropertyMetadata(true, new PropertyChangedCallback(FOnVisiblePropertyChanged)));
        /// <summary>
        /// The callback inverts this value: ClipInsideGraph true means m_bDrawOutside false. This
        /// matches the field's default of false.
        /// </summary>
        public static readonly DependencyProperty ClipInsideGraphProperty = DependencyProperty.Register("ClipInsideGraph", typeof(Boolean), typeof(RoundItemBase), new PropertyMetadata(true, new PropertyChangedCallback(FOnClipInsideGraphPropertyChanged)));
        /// <summary>
        /// Cursor tracking uses the shared handler from UserInteractiveObject rather than a
        /// callback in this class.
        /// </summary>
        public static readonly DependencyProperty CursorTrackEnabledProperty = DependencyProperty.Register("CursorTrackEnabled", typeof(Boolean), typeof(RoundItemBase), new PropertyMetadata(true, new PropertyChangedCallback(UserInteractiveObject.EnableCursorTrackingChanged)));
        public static readonly DependencyProperty ValueRangePaletteProperty = DependencyProperty.Register("ValueRangePalette", typeof(ValueRangePalette), typeof(RoundItemBase), new PropertyMetadata(null, new PropertyChangedCallback(FOnValueRangePalettePropertyChanged)));
		/// <summary>
		/// The default of -1 matches the initializer of m_iLegendBoxOrderIndex.
		/// </summary>
		public static readonly DependencyProperty LegendBoxOrderIndexProperty = DependencyProperty.Register("LegendBoxOrderIndex", typeof(Int32), typeof(RoundItemBase), new PropertyMetadata(-1, new PropertyChangedCallback(FOnLegendBoxOrderIndexPropertyChanged)));
        
        /// <summary>
        /// Only mirrors the value into m_bVisible. It does not mark the item changed or invalidate
        /// the chart.
        /// </summary>
        internal static void FOnVisiblePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((RoundItemBase)obj).m_bVisible = (Boolean)e.NewValue;
        }
        internal static void FOnClipInsideGraphPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((RoundItemBase)obj).FVChangedDrawOutside(!((Boolean)e.NewValue));
        }
        /// <summary>
        /// Set the color palette.
        /// </summary>
        /// <param name="obj"> DependencyObject </param>
        /// <param name="e"> Event arguments </param>
        internal static void FOnValueRangePalettePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Returns early when the old and new values are the same object.
            if (e.NewValue == e.OldValue)
                return;

            RoundItemBase vrt = (RoundItemBase)obj;
            ValueRangePalette palette = (ValueRangePalette)e.NewValue;
            // Returns when the field already holds this non-null palette, for example after
            // FInitPalette. A null value goes on and is replaced by a default palette.
            if (vrt.m_palette == palette && palette != null)
            {
                return;
            }

            vrt.FAssignAndOwnValueRangePalette(palette);
            // A new palette changes colours only, so the draw properties are marked changed (the
            // item's draw data is rebuilt with the new colours) rather than the whole view.
            vrt.InvalidateChart((uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.DRAWPROPS_CHANGED, null);
        }

        internal static void FOnLegendBoxOrderIndexPropertyChanged(DependencyObject dpObj, DependencyPropertyChangedEventArgs e)
		{
			RoundItemBase item = (RoundItemBase)dpObj;

			Int32 new_val = (Int32)e.NewValue;
			// Setting the same index again does not invalidate the legend box.
			if (item.m_iLegendBoxOrderIndex == new_val)
				return; 

			item.m_iLegendBoxOrderIndex = new_val;
			item.InvalidateChart((uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.LEGENDBOX_CHANGED, null);
        }

		#endregion Dependency properties... 

		#region Public properties...

		/// <summary>
		/// Gets or sets visible status. This is a dependency property.
		/// </summary>
		[Description("Gets or sets visible status. This is a dependency property.")]
		[DefaultValue(true)]
        public bool Visible
        {
            get { return (Boolean)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }
        /// <summary>
        /// Defines if draw this outside the main chart circle.
        /// </summary>
        [Description("Defines if draw this outside the main chart circle.")]
        [DefaultValue(true)]
        public bool ClipInsideGraph
        {
            get { return (Boolean)GetValue(ClipInsideGraphProperty); }
            set { SetValue(ClipInsideGraphProperty, value); }
        }

        /// <summary>
        /// Gets or sets if cursor tracking is enabled. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if cursor tracking is enabled. This is a dependency property.")]
        [DefaultValue(true)]
        public bool CursorTrackEnabled
        {
            get { return (Boolean)GetValue(CursorTrackEnabledProperty); }
            set { SetValue(CursorTrackEnabledProperty, value); }
        }
        /// <summary>
        /// Gets or sets color palette for value information. This is a dependency property.
        /// </summary>
        [Description("Gets or sets color palette for value information. This is a dependency property.")]
        public ValueRangePalette ValueRangePalette
        {
            get { return (ValueRangePalette)GetValue(ValueRangePaletteProperty); }
            set { SetValue(ValueRangePaletteProperty, value); }
        }
        /// <summary>
        /// Gets or sets LegendBoxOrderIndex. This is a dependency property.
        /// </summary>
        [Description("Gets or sets LegendBoxOrderIndex. This is a dependency property.")]
        public Int32 LegendBoxOrderIndex
		{
			get { return (Int32)GetValue(LegendBoxOrderIndexProperty); }
			set { SetValue(LegendBoxOrderIndexProperty, value); }
		}

		#endregion Public properties...

		#region ILegendBoxObjectContainer

		/// <summary> 
		/// Implicit conversion into LegendBoxObject.
		/// </summary>
		public static implicit operator LegendBoxObject(RoundItemBase s)
		{
			// s must not be null. After Dispose the result is null.
			return s.p_lbobj;
        }
        LegendBoxObject ILegendBoxObjectContainer.getLegendBoxObject()
		{
			return p_lbobj;
		}

		#endregion ILegendBoxObjectContainer

		#region Internal variables...

		/// <summary>
		/// Kept in step with LegendBoxOrderIndexProperty by its changed callback.
		/// </summary>
		internal int m_iLegendBoxOrderIndex = -1;
		internal bool m_bDrawOutside;
        internal bool m_bIncludeInAutoFit = true;
        internal bool m_bShowInLegendBox = true;
        internal string m_strUnitsText = "";
        internal string m_strLegendBoxValuesFormat = "{0:F1}";
        [NonSerialized]
        internal LegendBoxObject p_lbobj;
        /// <summary>
        /// This index is serialized, while the m_axisPolar reference below is not.
        /// </summary>
        internal int m_iAssignPolarAxisIndex;
        [NonSerialized]
        internal AxisPolar m_axisPolar;
        internal RoundSeriesTitle m_title;
        [NonSerialized]
        internal PointFloat p_pfCache;
        /// <summary>
        /// Owned by this item: replaced through FAssignAndOwnValueRangePalette and disposed in
        /// Dispose.
        /// </summary>
        internal ValueRangePalette m_palette;
        internal CenterClipping m_centerClipping;
        [NonSerialized]
        internal bool m_bChanged = true;
        // The rebuild flag: IntensityGridSeriesPolar clears it before rebuilding and FreeDrawData sets it.
        internal bool mtyin = true;
        #endregion Internal variables...
    }
}
