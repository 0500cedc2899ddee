/*
 * Stores an array of 3D bar values and turns them into draw items for a 3D chart view: one solid
 * per value, plus optional series-title and value-label items. Property changes arrive through
 * dependency-property callbacks. Each callback copies the new value into a cached field, discards
 * existing draw data and invalidates the chart. RebuildDrawData later rebuilds the item list from
 * those cached fields, using CalculateBarPosition to place each bar according to the view's
 * grouping mode. Drawing, ray hit testing and data-cursor lookup all read that same list, so
 * picking only sees what the last rebuild produced. Values are appended under a lock into an array
 * that can be larger than the live count, and can be loaded from or saved to CSV files.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;

namespace ElvaRo.WPF.ChartingMVVM.Series3D
{
    /// <summary>
    /// Serializable, but every field marked NonSerialized is rebuilt or reset in OnDeserialized, or
    /// is only rebuilt on the next draw-data rebuild.
    /// </summary>
    [Serializable]
    [DescriptionAttribute("3D Bar series.")]
    public class BarSeries3D : SeriesBase3D, IDataCursor<PointDouble3D>
    {
        /// <summary>
        /// Draw items from the last RebuildDrawData: bars, title anchors and value labels, in the
        /// order they were added. IsPositionOver walks this list, so it must reflect the current
        /// geometry before picking is meaningful.
        /// </summary>
        [NonSerialized]
        internal List<BarDrawItemData3D> m_listBarItemDrawData;

        /// <summary>
        /// Backing store for the values. After AddValues it can hold more slots than values; only
        /// the first m_iActualPointCount entries are live, and entries may be null.
        /// </summary>
        internal BarSeriesValue3D[] m_aValues;

        /// <summary>
        /// Number of live entries at the front of m_aValues. Every reader bounds its index by this,
        /// not by the array length.
        /// </summary>
        internal int m_iActualPointCount;

        /// <summary>
        /// Cached copy of ValueLabelSettings; RebuildDrawData reads the visibility, offset and
        /// shadow style from here when it creates value-label items.
        /// </summary>
        internal ValueTitle3DBar m_valueLabelStyle;

        /// <summary>
        /// Cached copy of Title. Its visibility decides whether title anchor items are created, and
        /// its offset shifts their positions.
        /// </summary>
        internal SeriesTitle3DBar m_title;

        /// <summary>
        /// Cached BaseLevel. In most grouping modes it becomes the Y value each bar starts from.
        /// </summary>
        internal double m_dBaseLevel;

        /// <summary>
        /// Cached Shape. It selects which geometry builder RebuildDrawData calls for each bar.
        /// </summary>
        internal BarShape3D m_shape;

        /// <summary>
        /// Sphere draw data created during RebuildDrawData only when the shape is Ellipsoid. It is
        /// disposed on rebuild, on FreeDrawData and on Dispose.
        /// </summary>
        [NonSerialized]
        internal object m_mesh;

        /// <summary>
        /// In Manhattan grouping, CalculateBarPosition places this series at Z slot andci within
        /// the Z axis range. It also positions the Manhattan title the same way.
        /// </summary>
        [NonSerialized]
        internal int andci;

        /// <summary>
        /// AddValues accumulates the absolute Y of every added non-null value here; Clear and
        /// FreeDrawData reset it to zero.
        /// </summary>
        [NonSerialized]
        internal double andcj;

        [NonSerialized]
        internal double andck;

        [NonSerialized]
        internal double andcl;

        /// <summary>
        /// Initial count of values; set to zero.
        /// </summary>
        protected const int ciValueInitialCount = 0;

        /// <summary>
        /// Produces the value-label text. When a SupplyCustomValueString handler is attached, that
        /// handler alone must fill ValueAsString and the default formatting is skipped; otherwise
        /// the value's own ToString is used.
        /// </summary>
        protected void ValueToString(object sender, SupplyCustomValueStringEventArgs e)
        {
            if (SupplyCustomValueString != null)
            {
                SupplyCustomValueString(sender, e);
                return;
            }
            e.ValueAsString = e.Value.ToString();
        }

        /// <summary>
        /// Index of the bar last hit by the IsPositionOver override, or -1 when no bar was hit.
        /// GetBarInfoOnUserInteractiveDeviceLocation reads it.
        /// </summary>
        [NonSerialized]
        internal int m_iMousedBarIndex = -1;

        /// <summary>
        /// The field initializers for width, depth, corner percentage and detail level match the
        /// defaults registered on their dependency properties. Change callbacks only fire on a
        /// change, so a mismatch here would leave the cached field out of step with the property
        /// until it is first set.
        /// </summary>
        internal double m_dBarWidth = 2.0;

        private double m_dBarDepth = 2.0;

        private double m_dCornerPercentage = 25.0;

        private int m_iDetailLevel = 60;

        /// <summary>
        /// Serializes AddValues and Clear. Because it is not serialized, OnDeserialized creates a
        /// new one.
        /// </summary>
        [NonSerialized]
        private object m_lock = new object();

        /// <summary>
        /// Index of the bar found by the last findNearestSourcePoint call, or -1 when it found
        /// none; GetDataCursorLabelColor reads it.
        /// </summary>
        [NonSerialized]
        private int m_cursorValueIndex = -1;

        [DescriptionAttribute("The delegate to use for handlers that receive the SupplyCustomValueString event.")]
        public delegate void SupplyCustomValueStringEventHandler(object sender, SupplyCustomValueStringEventArgs e);

        [DescriptionAttribute("The event for formatting a value to a custom string.")]
        public event SupplyCustomValueStringEventHandler SupplyCustomValueString;

        /// <summary>
        /// Runs when Values changes. It stores the new array and sets the live count to its full
        /// length, or to 0 for null. It then mirrors the count into ValueCount and drops draw data.
        /// The reference check stops the work when the field already holds the array, which is what
        /// happens when AddValues pushes its own array back through the property.
        /// </summary>
        internal static void OnValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BarSeries3D barSeries3D = (BarSeries3D)d;
            BarSeriesValue3D[] array = (BarSeriesValue3D[])e.NewValue;
            if (barSeries3D.m_aValues == array)
            {
                return;
            }
            barSeries3D.m_aValues = array;
            if (barSeries3D.m_aValues != null)
            {
                barSeries3D.m_iActualPointCount = barSeries3D.m_aValues.Length;
            }
            else
            {
                barSeries3D.m_iActualPointCount = 0;
            }
            // ValueCount is only assigned through SetCurrentValue calls like this one, in here,
            // AddValues and Clear.
            barSeries3D.SetCurrentValue(BarSeries3D.ValueCountProperty, barSeries3D.m_iActualPointCount);
            barSeries3D.FreeDrawData();
            barSeries3D.InvalidateChart(0u, null);
        }

        internal static void OnValueCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Swaps in a new value-label settings object through SetValueLabelStyle. It returns early
        /// when the cached field is already that object, which ends the re-entrant call made by
        /// CreateValueLabelStyle.
        /// </summary>
        internal static void OnValueLabelSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BarSeries3D barSeries3D = (BarSeries3D)d;
            ValueTitle3DBar valueTitle3DBar = (ValueTitle3DBar)e.NewValue;
            if (barSeries3D.m_valueLabelStyle == valueTitle3DBar)
            {
                return;
            }
            barSeries3D.SetValueLabelStyle(valueTitle3DBar);
            barSeries3D.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Same pattern as the label settings: SetTitle takes ownership, and the equality check
        /// ends the re-entrant call from CreateTitle.
        /// </summary>
        internal static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BarSeries3D barSeries3D = (BarSeries3D)d;
            SeriesTitle3DBar seriesTitle3DBar = (SeriesTitle3DBar)e.NewValue;
            if (barSeries3D.m_title == seriesTitle3DBar)
            {
                return;
            }
            barSeries3D.SetTitle(seriesTitle3DBar);
            barSeries3D.InvalidateChart(0u, null);
        }

        /// <summary>
        /// BaseLevel, Shape, BarWidth, BarDepth, CornerPercentage and DetailLevel all follow one
        /// pattern: ignore an equal value, cache the new one, free draw data so the next rebuild
        /// uses it, and invalidate the chart.
        /// </summary>
        internal static void OnBaseLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BarSeries3D barSeries3D = (BarSeries3D)d;
            double num = (double)e.NewValue;
            if (barSeries3D.m_dBaseLevel == num)
            {
                return;
            }
            barSeries3D.m_dBaseLevel = num;
            barSeries3D.FreeDrawData();
            barSeries3D.InvalidateChart(0u, null);
        }

        internal static void OnShapeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BarSeries3D barSeries3D = (BarSeries3D)d;
            BarShape3D barShape3D = (BarShape3D)e.NewValue;
            if (barSeries3D.m_shape == barShape3D)
            {
                return;
            }
            barSeries3D.m_shape = barShape3D;
            barSeries3D.FreeDrawData();
            barSeries3D.InvalidateChart(0u, null);
        }

        internal static void OnBarWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BarSeries3D barSeries3D = (BarSeries3D)d;
            double num = (double)e.NewValue;
            if (barSeries3D.m_dBarWidth == num)
            {
                return;
            }
            barSeries3D.m_dBarWidth = num;
            barSeries3D.FreeDrawData();
            barSeries3D.InvalidateChart(0u, null);
        }

        internal static void OnBarDepthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BarSeries3D barSeries3D = (BarSeries3D)d;
            double num = (double)e.NewValue;
            if (barSeries3D.m_dBarDepth == num)
            {
                return;
            }
            barSeries3D.m_dBarDepth = num;
            barSeries3D.FreeDrawData();
            barSeries3D.InvalidateChart(0u, null);
        }

        internal static void OnCornerPercentageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BarSeries3D barSeries3D = (BarSeries3D)d;
            double num = (double)e.NewValue;
            if (barSeries3D.m_dCornerPercentage == num)
            {
                return;
            }
            barSeries3D.m_dCornerPercentage = num;
            barSeries3D.FreeDrawData();
            barSeries3D.InvalidateChart(0u, null);
        }

        internal static void OnDetailLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BarSeries3D barSeries3D = (BarSeries3D)d;
            int num = (int)e.NewValue;
            if (barSeries3D.m_iDetailLevel == num)
            {
                return;
            }
            barSeries3D.m_iDetailLevel = num;
            barSeries3D.FreeDrawData();
            barSeries3D.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Validation accepts corner percentages from 1 to 50 inclusive.
        /// </summary>
        private static bool IsValidCornerPercentage(object value)
        {
            double num = (double)value;
            return 1.0 <= num && num <= 50.0;
        }

        /// <summary>
        /// Validation accepts detail levels of 5 and above.
        /// </summary>
        private static bool IsValidDetailLevel(object value)
        {
            int num = (int)value;
            return 4 < num;
        }

        /// <summary>
        /// Coercion maps a negative percentage to 1 and anything above 50 to 50; values from 0 up
        /// to 50 pass through unchanged, for example 75 becomes 50 and -3 becomes 1.
        /// </summary>
        private static object CoerceCornerPercentage(DependencyObject d, object value)
        {
            double num = (double)value;
            if (num < 0.0)
            {
                num = 1.0;
            }
            else if (50.0 < num)
            {
                num = 50.0;
            }
            return num;
        }

        /// <summary>
        /// Coercion raises any detail level below 4 to 4; for example 2 becomes 4.
        /// </summary>
        private static object CoerceDetailLevel(DependencyObject d, object value)
        {
            int num = (int)value;
            if (num < 4)
            {
                num = 4;
            }
            return num;
        }

        /// <summary>
        /// Assigning an array replaces all values, and OnValuesChanged treats its full length as
        /// the live count. To append without replacing, use AddValues.
        /// </summary>
        [DescriptionAttribute("Gets or sets values array. This is a dependency property.")]
        public BarSeriesValue3D[] Values
        {
            get
            {
                return (BarSeriesValue3D[])GetValue(ValuesProperty);
            }
            set
            {
                SetValue(ValuesProperty, value);
            }
        }

        /// <summary>
        /// Read-only for callers. It is kept in step with m_iActualPointCount by the Values
        /// callback, AddValues and Clear.
        /// </summary>
        [DescriptionAttribute("Gets value count stored in the Values array. This is a dependency property.")]
        public int ValueCount
        {
            get
            {
                return (int)GetValue(ValueCountProperty);
            }
        }

        [DescriptionAttribute("Gets or sets series value text display properties. This is a dependency property.")]
        public ValueTitle3DBar ValueLabelSettings
        {
            get
            {
                return (ValueTitle3DBar)GetValue(ValueLabelSettingsProperty);
            }
            set
            {
                SetValue(ValueLabelSettingsProperty, value);
            }
        }

        [DescriptionAttribute("Gets or sets series title. This is a dependency property.")]
        public SeriesTitle3DBar Title
        {
            get
            {
                return (SeriesTitle3DBar)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        [DescriptionAttribute("Gets or sets base level. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double BaseLevel
        {
            get
            {
                return (double)GetValue(BaseLevelProperty);
            }
            set
            {
                SetValue(BaseLevelProperty, value);
            }
        }

        [DescriptionAttribute("Gets or sets bar shape. This is a dependency property.")]
        [DefaultValue(BarShape3D.Simple)]
        public BarShape3D Shape
        {
            get
            {
                return (BarShape3D)GetValue(ShapeProperty);
            }
            set
            {
                SetValue(ShapeProperty, value);
            }
        }

        [DescriptionAttribute("Gets or sets bar width. This is a dependency property.")]
        [DefaultValue(typeof(double), "2")]
        public double BarWidth
        {
            get
            {
                return (double)GetValue(BarWidthProperty);
            }
            set
            {
                SetValue(BarWidthProperty, value);
            }
        }

        [DescriptionAttribute("Gets or sets bar depth. This is a dependency property.")]
        [DefaultValue(typeof(double), "2")]
        public double BarDepth
        {
            get
            {
                return (double)GetValue(BarDepthProperty);
            }
            set
            {
                SetValue(BarDepthProperty, value);
            }
        }

        [DescriptionAttribute("Gets or sets corner percentage on roudend cylinder and beveled styles. This is a dependency property.")]
        [DefaultValue(typeof(double), "25")]
        public double CornerPercentage
        {
            get
            {
                return (double)GetValue(CornerPercentageProperty);
            }
            set
            {
                SetValue(CornerPercentageProperty, value);
            }
        }

        [DescriptionAttribute("Gets or sets detail level on some draw styles. This is a dependency property.")]
        [DefaultValue(60)]
        public int DetailLevel
        {
            get
            {
                return (int)GetValue(DetailLevelProperty);
            }
            set
            {
                SetValue(DetailLevelProperty, value);
            }
        }

        /// <summary>
        /// Freezable needs this override to create a fresh instance when the series is cloned.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BarSeries3D();
        }

        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register("Values", typeof(BarSeriesValue3D[]), typeof(BarSeries3D), new PropertyMetadata(null, OnValuesChanged));

        public static readonly DependencyProperty ValueCountProperty = DependencyProperty.Register("ValueCount", typeof(int), typeof(BarSeries3D), new PropertyMetadata(0, OnValueCountChanged));

        public static readonly DependencyProperty ValueLabelSettingsProperty = DependencyProperty.Register("ValueLabelSettings", typeof(ValueTitle3DBar), typeof(BarSeries3D), new PropertyMetadata(null, OnValueLabelSettingsChanged));

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(SeriesTitle3DBar), typeof(BarSeries3D), new PropertyMetadata(null, OnTitleChanged));

        public static readonly DependencyProperty BaseLevelProperty = DependencyProperty.Register("BaseLevel", typeof(double), typeof(BarSeries3D), new PropertyMetadata(0.0, OnBaseLevelChanged));

        public static readonly DependencyProperty ShapeProperty = DependencyProperty.Register("Shape", typeof(BarShape3D), typeof(BarSeries3D), new PropertyMetadata(BarShape3D.Simple, OnShapeChanged));

        public static readonly DependencyProperty BarWidthProperty = DependencyProperty.Register("BarWidth", typeof(double), typeof(BarSeries3D), new PropertyMetadata(2.0, OnBarWidthChanged));

        public static readonly DependencyProperty BarDepthProperty = DependencyProperty.Register("BarDepth", typeof(double), typeof(BarSeries3D), new PropertyMetadata(2.0, OnBarDepthChanged));

        /// <summary>
        /// Corner percentage and detail level are registered through
        /// ChartNode.RegisterDependencyProperty, which also takes the coercion and validation
        /// callbacks defined above.
        /// </summary>
        public static readonly DependencyProperty CornerPercentageProperty = ChartNode.RegisterDependencyProperty<double, BarSeries3D>("CornerPercentage", 25.0, OnCornerPercentageChanged, CoerceCornerPercentage, IsValidCornerPercentage);

        public static readonly DependencyProperty DetailLevelProperty = ChartNode.RegisterDependencyProperty<int, BarSeries3D>("DetailLevel", 60, OnDetailLevelChanged, CoerceDetailLevel, IsValidDetailLevel);

        /// <summary>
        /// With no owner the series has no View3D yet. Geometry code casts m_owner to View3D, so a
        /// rebuild needs an owner to have been set.
        /// </summary>
        public BarSeries3D()
            : base(null, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
        {
            Initialize();
        }

        public BarSeries3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner, xAxis, yAxis, zAxis)
        {
            Initialize();
        }

        /// <summary>
        /// Reads the cached title directly, so it relies on m_title being set; Initialize and
        /// SetTitle always leave one in place.
        /// </summary>
        internal override ColorRD GetTitleTextColor()
        {
            return m_title.m_color;
        }

        /// <summary>
        /// Creates the draw-item list, then default label settings and a default title. Each of
        /// these publishes itself through SetCurrentValue, so the dependency properties start out
        /// holding the same objects as the cached fields.
        /// </summary>
        private void Initialize()
        {
            m_listBarItemDrawData = new List<BarDrawItemData3D>();
            CreateValueLabelStyle();
            CreateTitle();
        }

        /// <summary>
        /// Builds hidden default value-label settings: empty text, black text, an outer 2-wide
        /// border, a light-gray fill with a dark-gray radial gradient color, and no shadow. The raw
        /// fields are set first and then pushed into the matching dependency properties, so both
        /// views of each setting agree.
        /// </summary>
        private void CreateValueLabelStyle()
        {
            m_valueLabelStyle = new ValueTitle3DBar(this, FontUsage.BarSeries3DLabels);
            m_valueLabelStyle.m_shadow.SetSubNodeOwners(m_title);
            m_valueLabelStyle.m_bVisible = false;
            m_valueLabelStyle.m_strTitleText = "";
            m_valueLabelStyle.m_dAngle = 0.0;
            ChartTools.SetColorAndUpdateColorWPF(ref m_valueLabelStyle.m_color, ColorRD.Black, ref m_valueLabelStyle.m_colorUI);
            m_valueLabelStyle.m_border.m_style = BorderType.Outer;
            m_valueLabelStyle.m_border.m_dWidth = 2.0;
            m_valueLabelStyle.m_fill.m_enumStyle = RectFillStyle.ColorOnly;
            m_valueLabelStyle.m_fill.m_enumGradientFillType = GradientFill.Radial;
            ChartTools.SetColorAndUpdateColorWPF(ref m_valueLabelStyle.m_fill.m_color, ColorRD.LightGray, ref m_valueLabelStyle.m_fill.m_colorUI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_valueLabelStyle.m_fill.m_colorGradient, ColorRD.DarkGray, ref m_valueLabelStyle.m_fill.m_colorGradientUI);
            m_valueLabelStyle.m_shadow.m_style = TextShadowStyle.Off;
            m_valueLabelStyle.SetCurrentValue(TitleBase.VisibleProperty, m_valueLabelStyle.m_bVisible);
            m_valueLabelStyle.SetCurrentValue(TitleBase.TextProperty, m_valueLabelStyle.m_strTitleText);
            m_valueLabelStyle.SetCurrentValue(TitleBase.AngleProperty, m_valueLabelStyle.m_dAngle);
            m_valueLabelStyle.SetCurrentValue(TitleBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_valueLabelStyle.m_color));
            m_valueLabelStyle.m_border.SetCurrentValue(Border.StyleProperty, m_valueLabelStyle.m_border.m_style);
            m_valueLabelStyle.m_border.SetCurrentValue(Border.WidthProperty, m_valueLabelStyle.m_border.m_dWidth);
            m_valueLabelStyle.m_fill.SetCurrentValue(Fill.StyleProperty, m_valueLabelStyle.m_fill.m_enumStyle);
            m_valueLabelStyle.m_fill.SetCurrentValue(Fill.GradientFillProperty, m_valueLabelStyle.m_fill.m_enumGradientFillType);
            m_valueLabelStyle.m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_valueLabelStyle.m_fill.m_color));
            m_valueLabelStyle.m_fill.SetCurrentValue(Fill.GradientColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_valueLabelStyle.m_fill.m_colorGradient));
            m_valueLabelStyle.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_valueLabelStyle.m_shadow.m_style);
            // m_valueLabelStyle is assigned before this call, so OnValueLabelSettingsChanged sees
            // an equal object and returns without disposing or recreating anything.
            SetCurrentValue(ValueLabelSettingsProperty, m_valueLabelStyle);
        }
        /// <summary>
        /// Builds a hidden default title: red text, a semi-transparent black shadow offset by one
        /// unit in X and Y with the shadow turned off, and empty text. As with the label settings,
        /// the fields are set first and then mirrored into dependency properties.
        /// </summary>
        private void CreateTitle()
        {
            m_title = new SeriesTitle3DBar(this, FontUsage.BarSeries3DTitle);
            m_title.m_bVisible = false;
            m_title.m_dAngle = 0.0;
            ChartTools.SetColorAndUpdateColorWPF(ref m_title.m_color, ColorRD.Red, ref m_title.m_colorUI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_title.m_shadow.m_color, ColorRD.FromArgb(200, ColorRD.Black), ref m_title.m_shadow.m_colorUI);
            m_title.m_shadow.m_offset.m_iX = 1;
            m_title.m_shadow.m_offset.m_iY = 1;
            m_title.m_shadow.m_style = TextShadowStyle.Off;
            m_title.m_strTitleText = "";
            m_title.SetCurrentValue(TitleBase.VisibleProperty, m_title.m_bVisible);
            m_title.SetCurrentValue(TitleBase.AngleProperty, m_title.m_dAngle);
            m_title.SetCurrentValue(TitleBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_title.m_color));
            m_title.m_shadow.SetCurrentValue(TextShadow.DropColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_title.m_shadow.m_color));
            m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_title.m_shadow.m_offset.m_iX);
            m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_title.m_shadow.m_offset.m_iY);
            m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
            m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
            SetCurrentValue(TitleProperty, m_title);
        }

        /// <summary>
        /// Disposes the previous settings only when a different object replaces them, then
        /// re-parents the new one to this series. Passing null falls back to freshly built
        /// defaults, so m_valueLabelStyle is non-null after this returns.
        /// </summary>
        private void SetValueLabelStyle(ValueTitle3DBar valueLabelStyle)
        {
            if (m_valueLabelStyle != null && m_valueLabelStyle != valueLabelStyle)
            {
                m_valueLabelStyle.Dispose();
            }
            m_valueLabelStyle = valueLabelStyle;
            if (m_valueLabelStyle != null)
            {
                m_valueLabelStyle.SetSubNodeOwners(this);
            }
            else
            {
                CreateValueLabelStyle();
            }
        }

        /// <summary>
        /// Mirrors SetValueLabelStyle for the title: the old title is disposed when replaced, the
        /// new one is re-parented, and null is replaced by a default title.
        /// </summary>
        private void SetTitle(SeriesTitle3DBar title)
        {
            if (m_title != null && m_title != title)
            {
                m_title.Dispose();
            }
            m_title = title;
            if (m_title != null)
            {
                m_title.SetSubNodeOwners(this);
            }
            else
            {
                CreateTitle();
            }
        }

        /// <summary>
        /// Appends values under m_lock and returns the new live count. Each non-null value is first
        /// pointed back at this series. Then there are three cases: copy into a fresh array when
        /// there are no values yet, reallocate when capacity runs out, or write in place. The array
        /// is then pushed through ValuesProperty and the count through ValueCountProperty.
        /// </summary>
        public int AddValues(BarSeriesValue3D[] values, bool invalidateChart)
        {
            int result;
            lock (m_lock)
            {
                int num = values.Length;
                for (int i = 0; i < num; i++)
                {
                    if (values[i] != null)
                    {
                        values[i].m_series = this;
                    }
                }
                // Marks geometry and min/max as stale so the next draw and axis fitting recompute
                // them.
                m_bIsDrawDataDirty = true;
                m_bMinMaxCalculated = false;
                if (m_aValues == null)
                {
                    m_aValues = new BarSeriesValue3D[values.Length];
                    Array.Copy(values, 0, m_aValues, 0, values.Length);
                    m_iActualPointCount = values.Length;
                }
                else if (m_iActualPointCount + values.Length > m_aValues.Length)
                {
                    // Growth is 1.5 times the needed size, rounded down. For example, with 10 live
                    // values in a full 10-slot array, adding 4 needs 14 slots and allocates 6 * 14
                    // / 4 = 21.
                    int num2 = 6 * (m_iActualPointCount + values.Length) / 4;
                    BarSeriesValue3D[] array = null;
                    try
                    {
                        array = new BarSeriesValue3D[num2];
                    }
                    catch (OutOfMemoryException)
                    {
                        // After one OutOfMemoryException a garbage collection is forced and the
                        // allocation tried once more. If that also fails, the error is reported to
                        // a valid chart and the unchanged count is returned without adding
                        // anything.
                        GC.Collect();
                        try
                        {
                            array = new BarSeriesValue3D[num2];
                        }
                        catch (OutOfMemoryException ex)
                        {
                            if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
                            {
                                m_chart.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Not enough memory for problem resolving. Change: MaxDataPointsX value.", ex.StackTrace, false, ex);
                            }
                            return m_iActualPointCount;
                        }
                    }
                    Array.Copy(m_aValues, array, m_iActualPointCount);
                    for (int j = m_iActualPointCount; j < m_iActualPointCount + num; j++)
                    {
                        array[j] = values[j - m_iActualPointCount];
                    }
                    m_aValues = array;
                    m_iActualPointCount += num;
                }
                else
                {
                    // There is room in the existing array, so the new values fill the slots just
                    // past the live count and the array reference stays the same.
                    for (int k = m_iActualPointCount; k < m_iActualPointCount + num; k++)
                    {
                        m_aValues[k] = values[k - m_iActualPointCount];
                    }
                    m_iActualPointCount += num;
                }
                // Runs over the incoming values only, so andcj grows by the absolute Y of the new
                // values; null entries add nothing.
                BarSeriesValue3D[] array2 = values;
                foreach (BarSeriesValue3D barSeriesValue3D in array2)
                {
                    if (barSeriesValue3D != null)
                    {
                        andcj += Math.Abs(barSeriesValue3D.Y);
                    }
                }
            }
            // The count is captured before the values go back through the dependency property.
            result = m_iActualPointCount;
            // OnValuesChanged returns early because m_aValues already holds this array. Without
            // that check it would set the count to the array length, which would be 21 rather than
            // 14 in the growth example.
            SetCurrentValue(ValuesProperty, m_aValues);
            m_iActualPointCount = result;
            SetCurrentValue(ValueCountProperty, m_iActualPointCount);
            if (invalidateChart)
            {
                // When requested, this runs the same free-and-notify path as any child change, so
                // draw data and the legend icon are rebuilt.
                ChildPropertyChanged(this, this, 0u, "");
            }
            return m_iActualPointCount;
        }

        /// <summary>
        /// Convenience wrapper that appends one value built from the given coordinates and text.
        /// </summary>
        public int AddValue(double xValue, double yValue, double zValue, string text, bool invalidateChart)
        {
            BarSeriesValue3D[] array = new BarSeriesValue3D[1]
            {
            new BarSeriesValue3D(xValue, yValue, zValue, text)
            };
            return AddValues(array, invalidateChart);
        }

        /// <summary>
        /// The X, Y, Z and Text getters return 0 or an empty string for an index outside the live
        /// range or for a null entry, instead of throwing.
        /// </summary>
        public double GetXValue(int valueIndex)
        {
            if (valueIndex >= 0 && valueIndex < m_iActualPointCount && m_aValues[valueIndex] != null)
            {
                return m_aValues[valueIndex].X;
            }
            return 0.0;
        }

        public double GetYValue(int valueIndex)
        {
            if (valueIndex >= 0 && valueIndex < m_iActualPointCount && m_aValues[valueIndex] != null)
            {
                return m_aValues[valueIndex].Y;
            }
            return 0.0;
        }

        public double GetZValue(int valueIndex)
        {
            if (valueIndex >= 0 && valueIndex < m_iActualPointCount && m_aValues[valueIndex] != null)
            {
                return m_aValues[valueIndex].Z;
            }
            return 0.0;
        }

        public string GetText(int valueIndex)
        {
            if (valueIndex >= 0 && valueIndex < m_iActualPointCount && m_aValues[valueIndex] != null)
            {
                return m_aValues[valueIndex].Text;
            }
            return "";
        }

        internal override bool ProcessUserInteraction(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, SharpDX.Ray ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus state)
        {
            return base.ProcessUserInteraction(args, eventType, ray, state);
        }

        /// <summary>
        /// Reports the bar picked by the last IsPositionOver override call. It returns false and
        /// zeros when nothing was hit, so call it after a pointer position has been tested.
        /// </summary>
        public bool GetBarInfoOnUserInteractiveDeviceLocation(out int barValueIndex, out double xValue, out double yValue, out double zValue)
        {
            if (m_iMousedBarIndex < 0)
            {
                barValueIndex = -1;
                xValue = 0.0;
                yValue = 0.0;
                zValue = 0.0;
                return false;
            }
            barValueIndex = m_iMousedBarIndex;
            xValue = m_aValues[m_iMousedBarIndex].X;
            yValue = m_aValues[m_iMousedBarIndex].Y;
            zValue = m_aValues[m_iMousedBarIndex].Z;
            return true;
        }

        /// <summary>
        /// Stores the picked value index in m_iMousedBarIndex, so every pointer test updates the
        /// state read by GetBarInfoOnUserInteractiveDeviceLocation.
        /// </summary>
        internal override bool IsPositionOver(int x, int y, SharpDX.Ray ray, out float distance, bool option = false)
        {
            return IsPositionOver(x, y, ray, out distance, out m_iMousedBarIndex, option);
        }

        /// <summary>
        /// Casts the ray against the bounds of every draw item and keeps the nearest hit, measured
        /// from the ray origin, among Bar items only. Title and label items have zero-size bounds
        /// and are never chosen. The result is false with index -1 and distance -1 when user
        /// interaction is off or nothing is hit.
        /// </summary>
        internal bool IsPositionOver(int x, int y, SharpDX.Ray ray, out float distance, out int valueIndex, bool option = false)
        {
            valueIndex = -1;
            distance = -1f;
            if (!m_bUserInteraction)
            {
                return false;
            }
            float num = float.MaxValue;
            int num2 = -1;
            foreach (BarDrawItemData3D item in m_listBarItemDrawData)
            {
                if (!ray.Intersects(ref item.Bounds, out SharpDX.Vector3 intersection))
                {
                    continue;
                }
                float num3 = SharpDX.Vector3.Distance(ray.Position, intersection);
                // Only bars are candidates; a closer title or label hit does not hide a bar behind
                // it.
                if (num3 < num && item.ItemType == BarDrawItemType3D.Bar)
                {
                    num = num3;
                    num2 = item.Index;
                }
            }
            if (num < float.MaxValue)
            {
                distance = num;
                valueIndex = num2;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Computes the axis position of one bar for the view's grouping mode. It also returns the
        /// Y the bar starts from (baseY) and its height in axis units (y). It writes the shared
        /// layout values through ref, and callers use the returned x, y, z and baseY. worldPerPixel
        /// converts the view's width units into X-axis units.
        /// </summary>
        private void CalculateBarPosition(int valueIndex, View3D view, double seriesVisibleCount, double seriesMaxValueCount, double seriesDepth, double worldPerPixel, double barSpacing, ref float barWidth, ref double groupSpacing, ref double barStep, ref double groupStep, ref double groupOffset, out double x, out double y, out double z, out double baseY)
        {
            x = m_aValues[valueIndex].X;
            y = m_aValues[valueIndex].Y;
            z = m_aValues[valueIndex].Z;
            baseY = 0.0;
            // With a logarithmic Y axis a zero base cannot be mapped, so the default base is 1.
            // The grouped and Manhattan modes replace it with m_dBaseLevel, while the stacked
            // modes add their start offset to it.
            if (view.m_YAxisPrimary3D.m_scaleType == ScaleType.Logarithmic)
            {
                baseY = 1.0;
            }
            switch (view.m_barViewOptions.m_enumViewGrouping)
            {
                case BarViewGrouping3D.Manhattan:
                    // Manhattan gives each series its own Z slot. For example, with Z from 0 to 30
                    // and 3 visible series, seriesDepth is 10, so andci = 1 puts the bar at z =
                    // 15. The value's own Z is ignored in this mode.
                    z = m_axisZ.m_dMinimum + seriesDepth / 2.0 + andci * seriesDepth;
                    baseY = m_dBaseLevel;
                    break;
                // GroupedIndexed lays values out side by side by index. The width not used by bars
                // is shared out as gaps between groups, and each bar is then offset inside its
                // group by the cumulative widths and spacing of the series before it.
                case BarViewGrouping3D.GroupedIndexed:
                    {
                        double num5 = m_dBarWidth + ((0.0 < seriesVisibleCount) ? barSpacing : 0.0);
                        barStep = num5 * worldPerPixel;
                        // Spacing between groups shares out the width not used by bars across
                        // seriesMaxValueCount - 1 gaps, at least one.
                        groupSpacing = (view.m_dimensions.m_dWidth - view.m_barViewOptions.m_dBarSeriesTotalWidth) / Math.Max(1.0, seriesMaxValueCount - 1.0);
                        // Bars and gaps of one index group, plus one group gap, in view width
                        // units; multiplied by worldPerPixel it becomes groupStep.
                        double num6 = m_aValues[valueIndex].m_status.m_dBarWidthSum + (seriesVisibleCount - 1.0) * barSpacing + ((0.0 < seriesVisibleCount) ? groupSpacing : 0.0);
                        // Start of the value's slot, scaling its position m_status.m_dX by width /
                        // seriesMaxValueCount. For example, with a width of 100 and 4 values per
                        // series, m_dX = 2 gives 50.
                        double num7 = m_aValues[valueIndex].m_status.m_dX * view.m_dimensions.m_dWidth / seriesMaxValueCount;
                        groupStep = num6 * worldPerPixel;
                        groupOffset = (groupSpacing / 2.0 + m_dBarWidth / 2.0 + m_aValues[valueIndex].m_dDrawCumulativeGroupWidth + m_aValues[valueIndex].m_dDrawGroupIndex * barSpacing) * worldPerPixel;
                        x = m_axisX.m_dMinimum + groupOffset + num7 * worldPerPixel;
                        barWidth = (float)m_dBarWidth;
                        baseY = m_dBaseLevel;
                        break;
                    }
                // Fit-width mode derives the bar width so that all groups fill the view. For
                // example, with width 100, side margins 5, 4 values, group distance 10, 2 bar gaps
                // of spacing 2 and 8 bars in total, each bar is (100 - 10 - 30 - 4) / 8 = 7 wide.
                case BarViewGrouping3D.GroupedIndexedFitWidth:
                    {
                        groupSpacing = view.m_barViewOptions.m_dIndexGroupingFitGroupDistance;
                        double num3 = view.m_barViewOptions.m_dIndexGroupingFitGroupSideMargins;
                        double num4 = (view.m_dimensions.m_dWidth - 2.0 * num3 - (seriesMaxValueCount - 1.0) * groupSpacing - view.m_barViewOptions.m_dBarSeriesTotalBarGapCount * barSpacing) / view.m_barViewOptions.m_dBarSeriesTotalBarCount;
                        double num7 = num4 * worldPerPixel;
                        barStep = num7 + ((0.0 < seriesVisibleCount) ? (barSpacing * worldPerPixel) : 0.0);
                        double num8 = num3 * worldPerPixel;
                        groupStep = seriesVisibleCount * num7 + ((seriesVisibleCount - 1.0) * barSpacing + groupSpacing) * worldPerPixel;
                        groupOffset = num8 + num7 / 2.0;
                        // X steps one group per value index and one bar step per draw-group
                        // position inside the group. This mode therefore ignores the value's X and
                        // the series' own BarWidth.
                        x = m_axisX.m_dMinimum + groupOffset + valueIndex * groupStep + barStep * m_aValues[valueIndex].m_dDrawGroupIndex;
                        barWidth = (float)num4;
                        baseY = m_dBaseLevel;
                        break;
                    }
                // GroupedByXValue keeps the value's own X and shifts it so that all series' bars
                // at that X are centred on it; each bar moves by its cumulative group width and
                // spacing minus half of the group's total width.
                case BarViewGrouping3D.GroupedByXValue:
                    {
                        double num2 = ((0.0 - (m_aValues[valueIndex].m_status.m_dBarWidthSum + (seriesVisibleCount - 1.0) * barSpacing)) / 2.0 + m_aValues[valueIndex].m_dDrawCumulativeGroupWidth + m_aValues[valueIndex].m_dDrawGroupIndex * barSpacing + m_dBarWidth / 2.0) * worldPerPixel;
                        x += num2;
                        barWidth = (float)m_dBarWidth;
                        baseY = m_dBaseLevel;
                        break;
                    }
                // Stacked modes leave x, y and z unchanged and start the bar on top of the values
                // below it (m_dDrawStartY).
                case BarViewGrouping3D.StackedIndexed:
                case BarViewGrouping3D.StackedByXValue:
                    {
                        baseY += m_aValues[valueIndex].m_dDrawStartY;
                        break;
                    }
                // Stretched stacking rescales each stack so that its absolute values add up to the
                // view's stack sum. For example, with Y = 5, an absolute sum of 20 and a stack sum
                // of 100, the bar height becomes 25 and its start offset scales by the same factor
                // of 5.
                case BarViewGrouping3D.StackedStretchedToSum:
                    baseY += m_aValues[valueIndex].m_dDrawStartY * view.m_barViewOptions.m_dStackSum / m_aValues[valueIndex].m_status.m_dYAbsValuesSum;
                    y = m_aValues[valueIndex].Y * view.m_barViewOptions.m_dStackSum / m_aValues[valueIndex].m_status.m_dYAbsValuesSum;
                    break;
            }
        }

        /// <summary>
        /// Rebuilds m_listBarItemDrawData from scratch. It first disposes the old items and mesh,
        /// then makes sure the axes exist, and stops after that if the series is hidden or has no
        /// values. Otherwise it adds the title anchors for the stacked and Manhattan modes, and
        /// then, for each non-null live value, an optional per-bar title, the bar and an optional
        /// value label. It clears the dirty flag at the end.
        /// </summary>
        internal void RebuildDrawData()
        {
            // Geometry is built through m_chart.m_rd, so there is nothing to rebuild without a
            // chart and its m_rd.
            if (m_chart == null || m_chart.m_rd == null)
            {
                return;
            }
            ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_mesh as IDisposable);
            m_mesh = null;
            foreach (BarDrawItemData3D item2 in m_listBarItemDrawData)
            {
                global::ElvaRo.RenderingEngine.DrawData.Dispose(item2.DrawData);
            }
            m_listBarItemDrawData.Clear();
            if (m_axisX == null || m_axisY == null || m_axisZ == null)
            {
                // Axes are resolved before the visibility check, so they are bound even when the
                // series draws nothing.
                UpdateAxis();
            }
            if (!m_bVisible || m_aValues == null)
            {
                return;
            }
            View3D view3D = m_owner as View3D;
            // Unit size of the sphere mesh; each ellipsoid is later scaled from it by the bar's
            // width, height and depth.
            float num = 1f;
            if (m_shape == BarShape3D.Ellipsoid)
            {
                m_mesh = m_chart.m_rd.CreateSphere(num / 2f, m_iDetailLevel / 2, m_iDetailLevel / 2);
            }
            double num2 = m_axisX.m_dMaximum - m_axisX.m_dMinimum;
            float num4 = (float)m_dBarWidth;
            float num5 = (float)m_dBarDepth;
            // These layout inputs come from the view's bar options and are shared by all bars, so
            // they are read once before the loop.
            double num6 = view3D.m_barViewOptions.m_iBarSeriesVisibleCount;
            double num7 = view3D.m_barViewOptions.m_iBarSeriesMaxValueCount;
            // Z range divided by the number of visible series: the slot depth used by Manhattan
            // grouping.
            double num8 = (m_axisZ.m_dMaximum - m_axisZ.m_dMinimum) / num6;
            // X-axis units per view width unit; for example, an X range of 10 over a width of 100
            // gives 0.1.
            double num10 = num2 / view3D.m_dimensions.m_dWidth;
            double num11 = view3D.m_barViewOptions.m_dBarSpacing;
            // Title anchors are zero-size boxes at a world position plus the title's world offset.
            // Manhattan places one at the series' X maximum and Z slot; the stacked modes place
            // one at the middle height of the first value's bar.
            if (m_title.m_bVisible)
            {
                switch (view3D.m_barViewOptions.m_enumViewGrouping)
                {
                    case BarViewGrouping3D.Manhattan:
                        {
                            BarDrawItemData3D barDrawData3D4 = new BarDrawItemData3D(this, BarDrawItemType3D.Title);
                            SharpDX.Vector3 vector5 = view3D.Point3DToCoordW(m_axisX.m_dMaximum, m_dBaseLevel, m_axisZ.m_dMinimum + num8 / 2.0 + andci * num8, this);
                            SharpDX.Vector3 position = new SharpDX.Vector3((float)(vector5.X + m_title.m_worldOffset.X), (float)(vector5.Y + m_title.m_worldOffset.Y), (float)(vector5.Z + m_title.m_worldOffset.Z));
                            barDrawData3D4.Bounds.Minimum = position;
                            barDrawData3D4.Bounds.Maximum = position;
                            barDrawData3D4.Title = m_title;
                            m_listBarItemDrawData.Add(barDrawData3D4);
                            break;
                        }
                    case BarViewGrouping3D.StackedIndexed:
                    case BarViewGrouping3D.StackedByXValue:
                        {
                            BarDrawItemData3D barDrawData3D3 = new BarDrawItemData3D(this, BarDrawItemType3D.Title);
                            SharpDX.Vector3 vector4 = view3D.Point3DToCoordW(m_axisX.m_dMinimum, m_dBaseLevel + m_aValues[0].m_dDrawStartY + m_aValues[0].Y / 2.0, m_axisZ.m_dMinimum, this);
                            SharpDX.Vector3 position2 = new SharpDX.Vector3((float)(vector4.X + m_title.m_worldOffset.X), (float)(vector4.Y + m_title.m_worldOffset.Y), (float)(vector4.Z + m_title.m_worldOffset.Z));
                            barDrawData3D3.Bounds.Minimum = position2;
                            barDrawData3D3.Bounds.Maximum = position2;
                            barDrawData3D3.Title = m_title;
                            m_listBarItemDrawData.Add(barDrawData3D3);
                            break;
                        }
                    case BarViewGrouping3D.StackedStretchedToSum:
                        {
                            BarDrawItemData3D barDrawData3D = new BarDrawItemData3D(this, BarDrawItemType3D.Title);
                            // The stretched-stack title uses the same scaling as
                            // CalculateBarPosition, so it sits halfway up the first rescaled bar.
                            double num13 = m_dBaseLevel + m_aValues[0].m_dDrawStartY * view3D.m_barViewOptions.m_dStackSum / m_aValues[0].m_status.m_dYAbsValuesSum + m_aValues[0].Y * view3D.m_barViewOptions.m_dStackSum / m_aValues[0].m_status.m_dYAbsValuesSum / 2.0;
                            SharpDX.Vector3 vector3 = view3D.Point3DToCoordW(m_axisX.m_dMinimum, num13, m_axisZ.m_dMinimum, this);
                            SharpDX.Vector3 position3 = new SharpDX.Vector3((float)(vector3.X + m_title.m_worldOffset.X), (float)(vector3.Y + m_title.m_worldOffset.Y), (float)(vector3.Z + m_title.m_worldOffset.Z));
                            barDrawData3D.Bounds.Minimum = position3;
                            barDrawData3D.Bounds.Maximum = position3;
                            barDrawData3D.Title = m_title;
                            m_listBarItemDrawData.Add(barDrawData3D);
                            break;
                        }
                }
            }
            // These ref values carry layout state between CalculateBarPosition calls in this loop.
            double groupSpacing = 0.0;
            double barStep = 0.0;
            double groupStep = 0.0;
            double groupOffset = 0.0;
            for (int i = 0; i < m_iActualPointCount; i++)
            {
                if (m_aValues[i] == null)
                {
                    continue;
                }
                CalculateBarPosition(i, view3D, num6, num7, num8, num10, num11, ref num4, ref groupSpacing, ref barStep, ref groupStep, ref groupOffset, out var x, out var y, out var z, out var baseY);
                if (m_title.m_bVisible)
                {
                    BarViewGrouping3D grouping = view3D.m_barViewOptions.m_enumViewGrouping;
                    // In grouped modes each bar gets its own title anchor, placed at the bar's X
                    // and the Y and Z axis minimums.
                    if (grouping == BarViewGrouping3D.GroupedByXValue || grouping == BarViewGrouping3D.GroupedIndexed || grouping == BarViewGrouping3D.GroupedIndexedFitWidth)
                    {
                        BarDrawItemData3D barDrawData3D5 = new BarDrawItemData3D(this, BarDrawItemType3D.Title, i);
                        SharpDX.Vector3 vector6 = view3D.Point3DToCoordW(x, m_axisY.m_dMinimum, m_axisZ.m_dMinimum, this);
                        SharpDX.Vector3 position4 = new SharpDX.Vector3((float)(vector6.X + m_title.m_worldOffset.X), (float)(vector6.Y + m_title.m_worldOffset.Y), (float)(vector6.Z + m_title.m_worldOffset.Z));
                        barDrawData3D5.Bounds.Minimum = position4;
                        barDrawData3D5.Bounds.Maximum = position4;
                        barDrawData3D5.Title = m_title;
                        m_listBarItemDrawData.Add(barDrawData3D5);
                    }
                }
                // Every bar builder produces geometry of the bar's pixel height centred at the
                // origin; the world transform set below then moves it to the bar's centre.
                BarDrawItemData3D barDrawData3D = new BarDrawItemData3D(this, BarDrawItemType3D.Bar, i);
                switch (m_shape)
                {
                    case BarShape3D.Simple:
                        barDrawData3D.DrawData = CreateSimpleBar(y, baseY, num4, num5);
                        break;
                    case BarShape3D.Cone:
                        barDrawData3D.DrawData = CreateConeBar(y, baseY, num4, num5, m_iDetailLevel);
                        break;
                    case BarShape3D.ReversedCone:
                        barDrawData3D.DrawData = CreateConeBar(y, baseY, num4, num5, m_iDetailLevel, reversed: true);
                        break;
                    case BarShape3D.Cylinder:
                        barDrawData3D.DrawData = CreateCylinderBar(y, baseY, num4, num5, m_iDetailLevel);
                        break;
                    case BarShape3D.Beveled:
                        barDrawData3D.DrawData = CreateBeveledBar(y, baseY, num4, num5);
                        break;
                    case BarShape3D.Pyramid:
                        barDrawData3D.DrawData = CreatePyramidBar(y, baseY, num4, num5);
                        break;
                    case BarShape3D.ReversedPyramid:
                        barDrawData3D.DrawData = CreatePyramidBar(y, baseY, num4, num5, reversed: true);
                        break;
                    case BarShape3D.RoundedCylinder:
                        // The corner detail is a quarter of the main detail level; for example, 60
                        // gives 15.
                        barDrawData3D.DrawData = CreateRoundedCylinderBar(y, baseY, num4, num5, m_iDetailLevel, m_iDetailLevel / 4);
                        break;
                    // Ellipsoids start from a unit sphere coloured with the material's diffuse
                    // colour. Its vertex positions are scaled by the width, pixel height and
                    // depth, and the sphere is then translated to the bar's midpoint, so the
                    // normal transform is reset to identity after use.
                    case BarShape3D.Ellipsoid:
                        {
                            double num17 = m_axisY.AxisValueToCoord(baseY, view3D.m_dimensions.m_dHeight);
                            double num16 = m_axisY.AxisValueToCoord(y + baseY, view3D.m_dimensions.m_dHeight);
                            // Midpoint between the base and top pixel coordinates; for example,
                            // base 10 and top 40 give 25.
                            float num14 = (float)(num17 + (num16 - num17) / 2.0);
                            float x1 = m_axisX.AxisValueToCoord(x, view3D.m_dimensions.m_dWidth);
                            float z1 = m_axisZ.AxisValueToCoord(z, view3D.m_dimensions.m_dDepth);
                            SharpDX.Vector3 vector7 = new SharpDX.Vector3(x1, num14, z1);
                            barDrawData3D.Bounds.Minimum = view3D.Point3DToCoordW(x, baseY, z, this) - new SharpDX.Vector3(num4 / 2f, 0f, num5 / 2f);
                            barDrawData3D.Bounds.Maximum = view3D.Point3DToCoordW(x, y + baseY, z, this) + new SharpDX.Vector3(num4 / 2f, 0f, num5 / 2f);
                            barDrawData3D.DrawData = m_chart.m_rd.CreateSphere(num / 2f, m_iDetailLevel / 2, m_iDetailLevel / 2);
                            m_chart.m_rd.ChangeVerticeColors3D(barDrawData3D.DrawData, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_material.DiffuseColor));
                            float num15 = (float)Math.Abs(num17 - num16);
                            barDrawData3D.NormalTransform = SharpDX.Matrix.Scaling(num4, num15, num5);
                            m_chart.m_rd.Transform3DDrawDataPositions(barDrawData3D.DrawData, ref barDrawData3D.NormalTransform);
                            barDrawData3D.WorldTransform = SharpDX.Matrix.Translation(vector7);
                            barDrawData3D.NormalTransform = SharpDX.Matrix.Identity;
                            break;
                        }
                }
                // For the other shapes the hit box runs from the base to the top in world space,
                // widened by half the width and depth. The translation goes to the midpoint
                // between base and top, so a negative value extends the bar below its base.
                if (m_shape != BarShape3D.Ellipsoid)
                {
                    barDrawData3D.Bounds.Minimum = view3D.Point3DToCoordW(x, baseY, z, this) - new SharpDX.Vector3((float)num4 / 2f, 0f, (float)num5 / 2f);
                    barDrawData3D.Bounds.Maximum = view3D.Point3DToCoordW(x, y + baseY, z, this) + new SharpDX.Vector3((float)num4 / 2f, 0f, (float)num5 / 2f);
                    double num18 = m_axisY.AxisValueToCoord(baseY, view3D.m_dimensions.m_dHeight);
                    float num19 = (float)(num18 + (m_axisY.AxisValueToCoord(y + baseY, view3D.m_dimensions.m_dHeight) - num18) / 2.0);
                    float x2 = m_axisX.AxisValueToCoord(x, view3D.m_dimensions.m_dWidth);
                    float z2 = m_axisZ.AxisValueToCoord(z, view3D.m_dimensions.m_dDepth);
                    SharpDX.Vector3 vector8 = new SharpDX.Vector3(x2, (float)num19, z2);
                    barDrawData3D.WorldTransform = SharpDX.Matrix.Translation(vector8);
                    barDrawData3D.NormalTransform = SharpDX.Matrix.Identity;
                }
                m_listBarItemDrawData.Add(barDrawData3D);
                // Value labels are only built when the label settings are visible; otherwise the
                // loop moves to the next value.
                if (!m_valueLabelStyle.m_bVisible)
                {
                    continue;
                }
                BarDrawItemData3D barDrawData3D2 = new BarDrawItemData3D(this, BarDrawItemType3D.Value, i);
                // The label anchors at the top of the bar (y + baseY) plus the label's world
                // offset. Its text is the raw, unscaled Y, even in stretched stacking.
                SharpDX.Vector3 vector9 = view3D.Point3DToCoordW(x, y + baseY, z, this);
                SharpDX.Vector3 position5 = new SharpDX.Vector3((float)(vector9.X + m_valueLabelStyle.m_worldOffset.X), (float)(vector9.Y + m_valueLabelStyle.m_worldOffset.Y), (float)(vector9.Z + m_valueLabelStyle.m_worldOffset.Z));
                barDrawData3D2.Bounds.Minimum = position5;
                barDrawData3D2.Bounds.Maximum = position5;
                // Marked records whether the label's shadow is switched on.
                barDrawData3D2.Marked = m_valueLabelStyle.m_shadow.m_style != TextShadowStyle.Off;
                m_valueLabelStyle.m_rectTextMeasured = RectangleRD.Empty;
                SupplyCustomValueStringEventArgs supplyCustomValueStringEventArgs = new SupplyCustomValueStringEventArgs();
                supplyCustomValueStringEventArgs.Series = this;
                supplyCustomValueStringEventArgs.Value = m_aValues[i].Y;
                ValueToString(this, supplyCustomValueStringEventArgs);
                barDrawData3D2.Text = supplyCustomValueStringEventArgs.ValueAsString;
                m_listBarItemDrawData.Add(barDrawData3D2);
            }
            m_bIsDrawDataDirty = false;
        }

        /// <summary>
        /// Height is the absolute pixel distance between base and top; for example, coordinates 10
        /// and 40 give a box 30 high. The box is centred at the origin in the material's diffuse
        /// colour.
        /// </summary>
        private global::ElvaRo.RenderingEngine.DrawData CreateSimpleBar(double yValue, double baseLevel, float width, float depth)
        {
            View3D view3D = m_owner as View3D;
            double num = m_axisY.AxisValueToCoord(baseLevel, view3D.m_dimensions.m_dHeight);
            double num2 = m_axisY.AxisValueToCoord(yValue + baseLevel, view3D.m_dimensions.m_dHeight);
            float num3 = (float)Math.Abs(num2 - num);
            return m_chart.m_rd.MakeBoxDrawData3D(width, num3, depth, new SharpDX.Vector3(0f, 0f, 0f), m_material.m_material.m_diffuseColor);
        }

        /// <summary>
        /// The bevel is CornerPercentage of the width; for example, 25 percent of width 2 is 0.5.
        /// </summary>
        private global::ElvaRo.RenderingEngine.DrawData CreateBeveledBar(double yValue, double baseLevel, float width, float depth)
        {
            float bevel = (float)m_dCornerPercentage * width / 100f;
            View3D view3D = m_owner as View3D;
            double num = m_axisY.AxisValueToCoord(baseLevel, view3D.m_dimensions.m_dHeight);
            double num2 = m_axisY.AxisValueToCoord(yValue + baseLevel, view3D.m_dimensions.m_dHeight);
            float num3 = (float)Math.Abs(num2 - num);
            return m_chart.m_rd.MakeBeveledBoxDrawData3D(width, num3, depth, bevel, new SharpDX.Vector3(0f, 0f, 0f), m_material.m_material.m_diffuseColor);
        }

        /// <summary>
        /// The radius is half the bar width; depth is not used, so the cylinder's footprint follows
        /// the width alone.
        /// </summary>
        private global::ElvaRo.RenderingEngine.DrawData CreateCylinderBar(double yValue, double baseLevel, float width, float depth, int detailLevel)
        {
            View3D view3D = m_owner as View3D;
            double num = m_axisY.AxisValueToCoord(baseLevel, view3D.m_dimensions.m_dHeight);
            double num2 = m_axisY.AxisValueToCoord(yValue + baseLevel, view3D.m_dimensions.m_dHeight);
            float num3 = (float)Math.Abs(num2 - num);
            return m_chart.m_rd.MakeCylinderDrawData3D(width / 2f, num3, detailLevel, new SharpDX.Vector3(0f, 0f, 0f), m_material.m_material.m_diffuseColor);
        }

        /// <summary>
        /// Same radius rule as the cylinder; reversed selects the inverted cone used by
        /// ReversedCone.
        /// </summary>
        private global::ElvaRo.RenderingEngine.DrawData CreateConeBar(double yValue, double baseLevel, float width, float depth, int detailLevel, bool reversed = false)
        {
            View3D view3D = m_owner as View3D;
            double num = m_axisY.AxisValueToCoord(baseLevel, view3D.m_dimensions.m_dHeight);
            double num2 = m_axisY.AxisValueToCoord(yValue + baseLevel, view3D.m_dimensions.m_dHeight);
            float num3 = (float)Math.Abs(num2 - num);
            return m_chart.m_rd.MakeConeDrawData3D(width / 2f, num3, detailLevel, new SharpDX.Vector3(0f, 0f, 0f), m_material.m_material.m_diffuseColor, reversed);
        }

        /// <summary>
        /// The corner size is CornerPercentage of the width, and the radius is half the width.
        /// </summary>
        private global::ElvaRo.RenderingEngine.DrawData CreateRoundedCylinderBar(double yValue, double baseLevel, float width, float depth, int detailLevel, int cornerDetailLevel)
        {
            View3D view3D = m_owner as View3D;
            float num = (float)m_dCornerPercentage * width / 100f;
            double num2 = m_axisY.AxisValueToCoord(baseLevel, view3D.m_dimensions.m_dHeight);
            double num3 = m_axisY.AxisValueToCoord(yValue + baseLevel, view3D.m_dimensions.m_dHeight);
            float num4 = (float)Math.Abs(num3 - num2);
            return m_chart.m_rd.MakeRoundedCylinderDrawData3D(width / 2f, num4, num, detailLevel, cornerDetailLevel, new SharpDX.Vector3(0f, 0f, 0f), m_material.m_material.m_diffuseColor);
        }

        /// <summary>
        /// Uses both width and depth for the base; reversed selects the shape used by
        /// ReversedPyramid.
        /// </summary>
        private global::ElvaRo.RenderingEngine.DrawData CreatePyramidBar(double yValue, double baseLevel, float width, float depth, bool reversed = false)
        {
            View3D view3D = m_owner as View3D;
            double num = m_axisY.AxisValueToCoord(baseLevel, view3D.m_dimensions.m_dHeight);
            double num2 = m_axisY.AxisValueToCoord(yValue + baseLevel, view3D.m_dimensions.m_dHeight);
            float num3 = (float)Math.Abs(num2 - num);
            return m_chart.m_rd.MakePyramidDrawData3D(width, num3, depth, new SharpDX.Vector3(0f, 0f, 0f), m_material.m_material.m_diffuseColor, reversed);
        }

        /// <summary>
        /// Recreates the non-serialized list and lock and clears the hover index, so AddValues,
        /// Clear and RebuildDrawData work on a deserialized series.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_listBarItemDrawData = new List<BarDrawItemData3D>();
            m_lock = new object();
            m_iMousedBarIndex = -1;
        }

        /// <summary>
        /// Drops all values under the lock and resets the count, hover index, andcj and min/max
        /// state. It then notifies, which frees draw data and the legend icon.
        /// </summary>
        public override void Clear()
        {
            lock (m_lock)
            {
                m_bIsDrawDataDirty = true;
                m_aValues = null;
                m_iActualPointCount = 0;
                m_iMousedBarIndex = -1;
                andcj = 0.0;
                m_bMinMaxCalculated = false;
                SetCurrentValue(ValuesProperty, m_aValues);
                SetCurrentValue(ValueCountProperty, m_iActualPointCount);
            }
            ChildPropertyChanged(this, this, 0u, "");
        }

        /// <summary>
        /// Frees GPU-side data but keeps the item list, so picking still walks the old bounds until
        /// RebuildDrawData runs again. The dirty flag set here is what asks for that rebuild.
        /// </summary>
        internal override void FreeDrawData()
        {
            m_bIsDrawDataDirty = true;
            andcj = 0.0;
            m_bMinMaxCalculated = false;
            foreach (BarDrawItemData3D item in m_listBarItemDrawData)
            {
                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref item.DrawData);
            }
            if (m_title != null)
            {
                m_title.FreeDrawData();
            }
            if (m_valueLabelStyle != null)
            {
                m_valueLabelStyle.FreeDrawData();
            }
            ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_mesh as IDisposable);
            m_mesh = null;
        }

        /// <summary>
        /// Besides the base cleanup, it disposes this series' own legend icon draw data.
        /// </summary>
        internal override void FreeLegendBoxIconData()
        {
            base.FreeLegendBoxIconData();
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddLegendIcon);
        }

        /// <summary>
        /// With disposing true it releases the draw data, mesh, title and label settings. The
        /// references are cleared either way before the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (BarDrawItemData3D item in m_listBarItemDrawData)
                {
                    global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref item.DrawData);
                }
                m_listBarItemDrawData.Clear();
                ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_mesh as IDisposable);
                if (m_title != null)
                {
                    m_title.Dispose();
                }
                if (m_valueLabelStyle != null)
                {
                    m_valueLabelStyle.Dispose();
                }
            }
            m_title = null;
            m_valueLabelStyle = null;
            m_mesh = null;
            base.Dispose(disposing);
        }

        internal override int GetPointCount()
        {
            return m_iActualPointCount;
        }

        /// <summary>
        /// An index past the live count or a missing value array gives a point of double.MinValue
        /// in every coordinate.
        /// </summary>
        internal override PointDouble3D GetPoint(int valueIndex)
        {
            if (m_aValues != null && valueIndex < m_iActualPointCount)
            {
                BarSeriesValue3D barSeriesValue3D = m_aValues[valueIndex];
                return new PointDouble3D(barSeriesValue3D.X, barSeriesValue3D.Y, barSeriesValue3D.Z);
            }
            return new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
        }

        internal override string GetDescriptionText()
        {
            if (m_title == null)
            {
                return null;
            }
            return m_title.m_strTitleText;
        }

        /// <summary>
        /// Transparent while the cursor is not over a bar; otherwise the material's UI diffuse
        /// colour.
        /// </summary>
        internal override ColorRD GetDataCursorLabelColor()
        {
            if (0 > m_cursorValueIndex)
            {
                return ColorRD.Transparent;
            }
            return ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_material.m_diffuseColorUI);
        }

        /// <summary>
        /// Data-cursor lookup. It builds a pick ray from the active 3D view and reuses
        /// IsPositionOver with user interaction forced on, restoring the previous setting on both
        /// paths. It returns the top centre of the hit bar in axis units, with the squared hit
        /// distance. A hidden series, or one with cursor tracking off, returns NaN.
        /// </summary>
        PointDouble3D IDataCursor<PointDouble3D>.findNearestSourcePoint(PointFloat location, DataCursor.DataCursor cursor, out PointFloat nearestLocation, out float distanceSquared)
        {
            nearestLocation = PointFloat.NaN;
            distanceSquared = float.MaxValue;
            m_cursorValueIndex = -1;
            if (!m_bVisible || !m_bEnableCursorTracking)
            {
                return PointDouble3D.NaN;
            }
            SharpDX.Ray ray = m_chart.m_activeView3D.CreatePickRay(new SharpDX.Vector2(location.X, location.Y));
            bool userInteraction = m_bUserInteraction;
            m_bUserInteraction = true;
            if (IsPositionOver((int)location.X, (int)location.Y, ray, out var distance, out var valueIndex))
            {
                m_cursorValueIndex = valueIndex;
                m_bUserInteraction = userInteraction;
                nearestLocation = location;
                distanceSquared = distance * distance;
                View3D view3D = m_owner as View3D;
                float num = (float)m_dBarWidth;
                double m_iBarSeriesVisibleCount = view3D.m_barViewOptions.m_iBarSeriesVisibleCount;
                double m_iBarSeriesMaxValueCount = view3D.m_barViewOptions.m_iBarSeriesMaxValueCount;
                double num2 = (m_axisZ.m_dMaximum - m_axisZ.m_dMinimum) / m_iBarSeriesVisibleCount;
                double num3 = (m_axisX.m_dMaximum - m_axisX.m_dMinimum) / view3D.m_dimensions.m_dWidth;
                double m_dBarSpacing = view3D.m_barViewOptions.m_dBarSpacing;
                double groupSpacing = 0.0;
                double barStep = 0.0;
                double groupStep = 0.0;
                double groupOffset = 0.0;
                // The bar's position is recomputed with the same layout inputs RebuildDrawData
                // uses, so the returned point matches the drawn bar.
                CalculateBarPosition(valueIndex, view3D, m_iBarSeriesVisibleCount, m_iBarSeriesMaxValueCount, num2, num3, m_dBarSpacing, ref num, ref groupSpacing, ref barStep, ref groupStep, ref groupOffset, out var x, out var y, out var z, out var baseY);
                return new PointDouble3D(x, baseY + y, z);
            }
            m_bUserInteraction = userInteraction;
            return PointDouble3D.NaN;
        }

        /// <summary>
        /// Any child change discards draw data and the legend icon before the notification is
        /// passed up with this series as sender.
        /// </summary>
        internal override void ChildPropertyChanged(object sender, object source, uint flags, string reason)
        {
            FreeDrawData();
            FreeLegendBoxIconData();
            base.ChildPropertyChanged(this, source, flags, reason);
        }

        /// <summary>
        /// Re-points every non-null slot of the whole array at this series, including spare
        /// capacity, and re-parents the material. It returns true if the base call or the material
        /// call reported true.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt owner)
        {
            bool num = base.SetSubNodeOwners(owner);
            if (m_aValues != null)
            {
                for (int i = m_aValues.Length, j = 0; j < i; j++)
                {
                    if (m_aValues[j] != null)
                    {
                        m_aValues[j].m_series = this;
                    }
                }
            }
            if (m_material != null)
            {
                num |= m_material.SetSubNodeOwners(this);
            }
            return num;
        }

        /// <summary>
        /// Reads rows of exactly four fields (X, Y, Z, Text) with the series separator. The parsed
        /// list replaces Values only when the reader reports success, and a missing file returns
        /// false.
        /// </summary>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            if (!ChartTools.FileExists(file))
            {
                return false;
            }
            ChartTools.SeparatorCSV_GetValuesForSeries(separator, out char separator2, out _);
            List<BarSeriesValue3D> list = new List<BarSeriesValue3D>();
            bool readRow(string row)
            {
                string[] array = row.Split(separator2);
                if (array.Length != 4)
                {
                    // A row with any other field count is refused by returning false.
                    return false;
                }
                BarSeriesValue3D barSeriesValue3D = new BarSeriesValue3D();
                barSeriesValue3D.X = ParseDouble(array[0]);
                barSeriesValue3D.Y = ParseDouble(array[1]);
                barSeriesValue3D.Z = ParseDouble(array[2]);
                barSeriesValue3D.Text = array[3];
                list.Add(barSeriesValue3D);
                return true;
            }
            ChartTools.CsvLineReader reader = new ChartTools.CsvLineReader(readRow);
            if (ChartTools.ReadCsvFile(file, separator, reader).Item1)
            {
                Values = list.ToArray();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes any existing file and writes a header followed by one line per non-null live
        /// value, with numbers formatted for the chosen decimal separator. With no value array the
        /// file is created empty. The result is true once writing finishes.
        /// </summary>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            bool result = false;
            ChartTools.TryDelete(file);
            using (StreamWriter streamWriter = File.CreateText(file))
            {
                if (m_aValues != null)
                {
                    BarSeriesValue3D barSeriesValue3D = null;
                    ChartTools.SeparatorCSV_GetValuesForSeries(separator, out var separator2, out var separatorDecimalPoint);
                    streamWriter.WriteLine("X" + separator2 + "Y" + separator2 + "Z" + separator2 + "Text");
                    BarSeriesValue3D[] values = m_aValues;
                    // Bounded by both the live count and the array length, so spare capacity is
                    // never read.
                    int num = Math.Min(m_iActualPointCount, values.Length);
                    for (int num2 = 0; num2 < num; num2++)
                    {
                        barSeriesValue3D = values[num2];
                        if (barSeriesValue3D == null)
                        {
                            continue;
                        }
                        string value2 = string.Format("{0}" + separator2 + "{1}" + separator2 + "{2}" + separator2 + "{3}", ChartTools.DoubleValueToLineCSV(barSeriesValue3D.X, separatorDecimalPoint), ChartTools.DoubleValueToLineCSV(barSeriesValue3D.Y, separatorDecimalPoint), ChartTools.DoubleValueToLineCSV(barSeriesValue3D.Z, separatorDecimalPoint), barSeriesValue3D.Text);
                        streamWriter.WriteLine(value2);
                    }
                }
                result = true;
            }
            return result;
        }

        public override string ToString()
        {
            return "";
        }
    }
}
