/*
 * Defines a chart series whose points each carry an X value and separate high and low Y values,
 * with its own line style, point style and visibility flags for each edge plus a reverse fill.
 * Construct builds default styles and a title, stores each in a backing field and then pushes it
 * into the matching dependency property with SetCurrentValue. The static change callbacks go the
 * other way: they copy incoming dependency-property values into the fields, return early when
 * nothing changed, reattach or recreate the object, and invalidate the chart. The Points property
 * subscribes to the collection's change notifications and keeps m_iActualPointCount in step, and
 * GetPoint and SaveToCSV treat that count as the number of valid entries.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Windows;



using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using System.Windows.Controls;
using System.Windows.Markup;

using ElvaRo.Common.InternalExtensions;
using System.ComponentModel;
using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    /// <summary>
    /// Represents one high-low series.
    /// </summary>
    [Serializable()]
    [Description("HighLow series.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class HighLowSeries : HighLowSeriesBase
    {
        /// <summary>
        /// Parameterless constructor used by CreateInstanceCore; like the owner-aware constructor,
        /// it runs Construct so every default style exists.
        /// </summary>
        public HighLowSeries()
        {
            Construct();
        }
        /// <summary>
        /// Hands owner and axes to the base, then builds the same defaults as the parameterless
        /// constructor.
        /// </summary>
        public HighLowSeries(ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner, axisX, axisY)
        {
            Construct();
        }

        #region Construction & destruction

        /// <summary>
        /// Order matters: the base must run first, because CreateLineStyleHigh reads the
        /// m_lineStyle field that base.CreateLineStyle fills, and CreateTitle starts from the base
        /// title.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();

            // Assigning through the dependency property runs PointsChanged, which subscribes to
            // the new collection and sets m_iActualPointCount from its Count.
            Points = new HighLowSeriesPointCollection();

            CreateLineStyleLow();
            CreateLineStyleHigh();

            CreatePointStyleHigh();
            CreatePointStyleLow();

            CreateTitle();
            // Mirrors whatever m_fillReverse holds into ReverseFillProperty so GetValue reports
            // it; if the callback runs, its equality guard returns at once because the field
            // already holds that object.
            SetCurrentValue(ReverseFillProperty, m_fillReverse);
        }
        /// <summary>
        /// Lets the base build the title, then replaces its defaults: shadow off, text
        /// "HighLowSeries", right and top alignment, a series-title font and black colour.
        /// </summary>
        protected override void CreateTitle()
        {
            base.CreateTitle();

            m_title.m_shadow.m_style = TextShadowStyle.Off;

            m_title.m_strTitleText = "HighLowSeries";
            m_title.m_enumHorizAlign = AlignmentHorizontal.Right;
            m_title.m_enumVertAlign = AlignmentVertical.Top;

            // Disposes the platform font created for the base title before a new one replaces the
            // reference, so the old one is released.
            if (m_title.m_fontRef != null)
                m_title.m_fontRef.Dispose();
            m_title.m_font = DefaultFonts.Create(FontUsage.HighLowSeriesTitle);
            m_title.m_fontRef = m_title.m_font.ToPlatFont(m_title);

            ChartTools.SetColorRD(ref m_title.m_color, ElvaRo.RenderingDefinitions.ColorRD.Black,
                ref m_title.m_colorUI);

            // Fields are set first and then mirrored into the dependency properties, so the
            // title's fields and its properties hold the same values.
            m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);

            m_title.SetCurrentValue(Titles.TitleBase.TextProperty, m_title.m_strTitleText);
            m_title.SetCurrentValue(Titles.SeriesTitle.HorizontalAlignProperty, m_title.m_enumHorizAlign);
            m_title.SetCurrentValue(Titles.SeriesTitle.VerticalAlignProperty, m_title.m_enumVertAlign);
            m_title.SetCurrentValue(Titles.TitleBase.FontProperty, m_title.m_fontRef);
            m_title.SetCurrentValue(Titles.TitleBase.ColorProperty, m_title.m_color.ToPlatColor());

            // Publishes the finished title through TitleProperty only after all of its values are
            // set.
            SetCurrentValue(TitleProperty, m_title);
        }
        /// <summary>
        /// Default high-edge markers are rectangles; SetPointStyleHigh calls this again when null
        /// is assigned, so PointStyleHigh ends up with a default style rather than null.
        /// </summary>
        protected virtual void CreatePointStyleHigh()
        {
            m_pointStyleHigh = new PointShapeStyle(this);
            m_pointStyleHigh.m_enumShape = Shape.Rectangle;
            m_pointStyleHigh.SetCurrentValue(PointShapeStyleBase<Shape>.ShapeProperty, m_pointStyleHigh.m_enumShape);

            SetCurrentValue(PointStyleHighProperty, m_pointStyleHigh);
        }
        /// <summary>
        /// Default low-edge markers are triangles, which tells them apart from the rectangles on
        /// the high edge; SetMember receives this method in SetPointStyleLow.
        /// </summary>
        protected virtual void CreatePointStyleLow()
        {
            m_pointStyleLow = new PointShapeStyle(this);
            m_pointStyleLow.m_enumShape = Shape.Triangle;
            m_pointStyleLow.SetCurrentValue(PointShapeStyleBase<Shape>.ShapeProperty, m_pointStyleLow.m_enumShape);

            SetCurrentValue(PointStyleLowProperty, m_pointStyleLow);
        }

        /// <summary>
        /// Default low edge: width 2.0, normal antialiasing and red, set on the fields first and
        /// then copied into the style's dependency properties.
        /// </summary>
        protected virtual void CreateLineStyleLow()
        {
            m_lineStyleLow = new LineStyle(this);
            m_lineStyleLow.m_dWidth = 2.0;
            m_lineStyleLow.m_enumAntiAliasing = LineAntialias.Normal;

            ChartTools.SetColorRD(ref m_lineStyleLow.m_color, ElvaRo.RenderingDefinitions.ColorRD.Red,
                ref m_lineStyleLow.m_colorUI);

            m_lineStyleLow.SetCurrentValue(LineStyle.WidthProperty, m_lineStyleLow.m_dWidth);
            m_lineStyleLow.SetCurrentValue(LineStyle.AntiAliasingProperty, m_lineStyleLow.m_enumAntiAliasing);
            m_lineStyleLow.SetCurrentValue(LineStyle.ColorProperty, m_lineStyleLow.m_color.ToPlatColor());

            SetCurrentValue(LineStyleLowProperty, m_lineStyleLow);
        }
        /// <summary>
        /// The high edge reuses the inherited m_lineStyle field, so the hidden LineStyle property
        /// and LineStyleHigh return one and the same object.
        /// </summary>
        private void CreateLineStyleHigh()
        {
            base.CreateLineStyle();
            SetCurrentValue(LineStyleHighProperty, m_lineStyle);
        }

        /// <summary>
        /// Adds no cleanup of its own and forwards straight to the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region Disabled properties
        /// <summary>
        /// Hidden from designers and editors. The getter returns the high-edge style, and the
        /// setter discards any value, so only LineStyleHigh can change it.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override LineStyle LineStyle
        {
            get
            {
                return m_lineStyle;
            }
            set
            {
            }
        }
        /// <summary>
        /// Hidden; returns m_pointStyle, which this class never assigns, because its markers are
        /// kept in m_pointStyleHigh and m_pointStyleLow.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override PointShapeStyle PointStyle
        {
            get
            {
                return m_pointStyle;
            }
        }
        /// <summary>
        /// Hidden; returns m_bPointsVisible, which none of this class's callbacks write, so it
        /// reflects neither PointsVisibleHigh nor PointsVisibleLow.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool PointsVisible
        {
            get
            {
                return m_bPointsVisible;
            }
        }
        /// <summary>
        /// Hidden; returns m_bLineVisible, which LineVisibleHighChanged writes, so it follows
        /// LineVisibleHigh.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool LineVisible
        {
            get
            {
                return m_bLineVisible;
            }
        }

        #endregion

        #region Mutators
        /// <summary>
        /// A non-null fill is adopted and its sub-nodes are made to point at this series; null
        /// makes CreateReversedFill build a replacement, so the field does not stay null.
        /// </summary>
        private void SetReverseFill(Fill value)
        {
            m_fillReverse = value;
            if (m_fillReverse != null)
                m_fillReverse.SetSubNodeOwners(this);
            else
                CreateReversedFill();
        }

        /// <summary>
        /// Passes the field, the new value, this series and CreateLineStyleLow to SetMember.
        /// </summary>
        private void SetLineStyleLow(LineStyle value)
        {
            SetMember(ref m_lineStyleLow, value, this, CreateLineStyleLow);
        }
        private void SetPointStyleLow(PointShapeStyle value)
        {
            SetMember(ref m_pointStyleLow, value, this, CreatePointStyleLow);
        }
        /// <summary>
        /// Same pattern as SetReverseFill: attach the owner for a non-null style, or rebuild the
        /// default for null.
        /// </summary>
        private void SetPointStyleHigh(PointShapeStyle value)
        {
            m_pointStyleHigh = value;
            if (m_pointStyleHigh != null)
                m_pointStyleHigh.SetSubNodeOwners(this);
            else
                CreatePointStyleHigh();
        }
        #endregion

        #region Public functions and events
        /// <summary>
        /// Empties the existing collection instead of replacing it, so the subscription set up in
        /// PointsChanged stays in place.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            Points.Clear();
        }

        /// <summary>
        /// Gets point of the series.
        /// </summary>
        /// <param name="index">Index of the point to retrieve.</param>
        /// <param name="point">(output) Point retrieved.</param>
        /// <returns>True, if point retrieved successfully, false otherwise.</returns>
        public bool GetPoint(int index, out HighLowSeriesPoint point)
        {
            // The out value is initialised first, so callers get a default point when the method
            // returns false.
            point = new HighLowSeriesPoint();
            // Bounds are checked against m_iActualPointCount, not the collection itself; with a
            // count of 3, indexes 0 to 2 succeed and -1 or 3 return false.
            if (index >= 0 && index < m_iActualPointCount)
            {
                point.X = m_points[index].X;
                point.YHigh = m_points[index].YHigh;
                point.YLow = m_points[index].YLow;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false without reading anything when ChartTools reports that the file is not
        /// ready for access.
        /// </summary>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            if (!ChartTools.FileReadyForAccess(file))
                return false;

            System.Collections.Generic.List<HighLowSeriesPoint> listPoints = new System.Collections.Generic.List<HighLowSeriesPoint>();

            // The decimal separator is scoped to the inner block and dropped; the line parser uses
            // only the value separator and leaves number parsing to ParseDouble.
            char cValueSepar;
            {
                char cDecimalSepar;
                ChartTools.GetCSVSeparatorChars(separator, out cValueSepar, out cDecimalSepar);
            }

            // Each parsed line is appended to a local list, so the series' own points are not
            // touched while the file is being read.
            ChartTools.CSVLoadHelperMethod funcLoadPointFromCSV = line =>
            {
                string[] arrParsedLine = line.Split(cValueSepar);
                // A line must split into exactly three fields; with ';' as the separator, "1;5;2"
                // gives X=1, YHigh=5, YLow=2, while "1;5" returns false for that line.
                if (arrParsedLine.Length != 3)
                    return false;

                HighLowSeriesPoint point = new HighLowSeriesPoint();

                point.X = ParseDouble( arrParsedLine[0]);
                point.YHigh = ParseDouble(arrParsedLine[1]);
                point.YLow = ParseDouble(arrParsedLine[2]);
                
                listPoints.Add(point);

                return true;
            };

            // Item1 of the helper's result is the success flag; the points are replaced only when
            // it is true, otherwise the existing data is left as it was.
            if (ChartTools.LoadFromCSVHelper(file, separator, funcLoadPointFromCSV).Item1)
            {
                // Clear followed by AddRange on the same collection keeps the PointsChanged
                // subscription and the owner link.
                Points.Clear();
                Points.AddRange(listPoints);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Any existing file is deleted and then recreated with File.CreateText; exceptions raised
        /// while opening or writing propagate to the caller.
        /// </summary>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            bool bReturn = false;

            ChartTools.DeleteFile(file);

            using (StreamWriter writer = File.CreateText(file))
            {
                // If m_points is null the file is created empty, with no header, and the method
                // still returns true.
                if (m_points != null)
                {
                    HighLowSeriesPoint point;
                    String strLine;
                    char chSepar, chDecimalSepar;
                    ChartTools.GetCSVSeparatorChars(separator, out chSepar, out chDecimalSepar);

                    // The header row names the three columns in the same order that LoadFromCSV
                    // reads them.
                    writer.WriteLine("X" + chSepar.ToString() + "YHigh" + chSepar.ToString() + "YLow");

                    // Writes only the first m_iActualPointCount entries, the same limit GetPoint
                    // uses.
                    for (int i = 0; i < m_iActualPointCount; ++i)
                    {
                        point = m_points[i];
                        // FormatValueForCSV applies the decimal separator to each value, and the
                        // value separator joins the three fields, so a file saved with one
                        // SeparatorCSV setting can be loaded with the same setting.
                        strLine = String.Format("{0}" + chSepar.ToString() + "{1}" + chSepar.ToString() + "{2}",
                            ChartTools.FormatValueForCSV(point.X, chDecimalSepar),
                            ChartTools.FormatValueForCSV(point.YHigh, chDecimalSepar),
                            ChartTools.FormatValueForCSV(point.YLow, chDecimalSepar));

                        writer.WriteLine(strLine);
                    }
                }
                // Reached only once the writer has been created without throwing.
                bReturn = true;
            }
            return bReturn;
        }

        #endregion

        #region Dependency properties

        #region ReverseFill
        /// <summary>
        /// Every callback below follows the same shape: cast the sender, skip if the field already
        /// holds the new value, store it, then call InvalidateChart with the same flag.
        /// </summary>
        internal static void ReverseFillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeries highLowSeries = (HighLowSeries)d;
            Fill value = (Fill)e.NewValue;
            // Reference comparison; the Create methods assign the field before calling
            // SetCurrentValue, so when this callback re-enters from them the guard returns and no
            // loop starts.
            if (highLowSeries.m_fillReverse == value)
                return;
            highLowSeries.SetReverseFill(value);
            highLowSeries.InvalidateChart(32u);
        }
        #endregion

        #region LineStyleHigh
        /// <summary>
        /// Writes the inherited m_lineStyle field directly, with CreateLineStyleHigh given to
        /// SetMember; that method calls SetCurrentValue again, and the guard stops the re-entry.
        /// </summary>
        internal static void LineStyleHighChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeries highLowSeries = (HighLowSeries)d;
            LineStyle value = (LineStyle)e.NewValue;
            if (highLowSeries.m_lineStyle == value)
                return;
            SetMember(ref highLowSeries.m_lineStyle, value, highLowSeries, highLowSeries.CreateLineStyleHigh);
            highLowSeries.InvalidateChart(32u);
        }
        #endregion

        #region LineStyleLow
        internal static void LineStyleLowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeries highLowSeries = (HighLowSeries)d;
            LineStyle value = (LineStyle)e.NewValue;
            if (highLowSeries.m_lineStyleLow == value)
                return;
            highLowSeries.SetLineStyleLow(value);
            highLowSeries.InvalidateChart(32u);
        }
        #endregion

        #region PointStyleLow
        internal static void PointStyleLowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeries highLowSeries = (HighLowSeries)d;
            PointShapeStyle value = (PointShapeStyle)e.NewValue;
            if (highLowSeries.m_pointStyleLow == value)
                return;
            highLowSeries.SetPointStyleLow(value);
            highLowSeries.InvalidateChart(32u);
        }
        #endregion

        #region PointStyleHigh
        internal static void PointStyleHighChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeries highLowSeries = (HighLowSeries)d;
            PointShapeStyle value = (PointShapeStyle)e.NewValue;
            if (highLowSeries.m_pointStyleHigh == value)
                return;
            highLowSeries.SetPointStyleHigh(value);
            highLowSeries.InvalidateChart(32u);
        }
        #endregion

        #region LineVisibleHigh
        /// <summary>
        /// The high-edge flag is stored in the inherited m_bLineVisible field, which is also what
        /// the hidden LineVisible getter returns.
        /// </summary>
        internal static void LineVisibleHighChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeries highLowSeries = (HighLowSeries)d;
            bool value = (bool)e.NewValue;
            if (highLowSeries.m_bLineVisible == value)
                return;
            highLowSeries.m_bLineVisible = value;
            highLowSeries.InvalidateChart(32u);
        }
        #endregion

        #region LineVisibleLow
        /// <summary>
        /// The low edge has its own field, m_bLineVisibleLow, which is separate from the inherited
        /// line flag.
        /// </summary>
        internal static void LineVisibleLowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeries highLowSeries = (HighLowSeries)d;
            bool value = (bool)e.NewValue;
            if (highLowSeries.m_bLineVisibleLow == value)
                return;
            highLowSeries.m_bLineVisibleLow = value;
            highLowSeries.InvalidateChart(32u);
        }
        #endregion

        #region PointsVisibleLow
        /// <summary>
        /// Stores the low-edge marker flag in its own field; the registered default is false.
        /// </summary>
        internal static void PointsVisibleLowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeries highLowSeries = (HighLowSeries)d;
            bool value = (bool)e.NewValue;
            if (highLowSeries.m_bPointsVisibleLow == value)
                return;
            highLowSeries.m_bPointsVisibleLow = value;
            highLowSeries.InvalidateChart(32u);
        }
        #endregion

        #region PointsVisibleHigh
        /// <summary>
        /// Stores the high-edge marker flag in its own field; the registered default is false.
        /// </summary>
        internal static void PointsVisibleHighChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighLowSeries highLowSeries = (HighLowSeries)d;
            bool value = (bool)e.NewValue;
            if (highLowSeries.m_bPointsVisibleHigh == value)
                return;
            highLowSeries.m_bPointsVisibleHigh = value;
            highLowSeries.InvalidateChart(32u);
        }
        #endregion

        #region Points
        /// <summary>
        /// Runs both when a different collection is assigned and when the same collection is
        /// reported again.
        /// </summary>
        internal static void PointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = d as HighLowSeries;
            var oldValue = e.OldValue as HighLowSeriesPointCollection;
            var value = e.NewValue as HighLowSeriesPointCollection;
            // For the same instance, it redraws only when Count still equals m_iPreviousCount and
            // m_bIgnoreChangedCallback is not set; either way it returns without touching the
            // subscription.
            if (value == oldValue)
            {
                if (value.m_iPreviousCount == value.Count && !value.m_bIgnoreChangedCallback)
                    series.InvalidateChart(32u);
                return;
            }

            // Unsubscribe from the event of the old value.
            if (oldValue != null)
            {
                // Clearing the weak owner and unsubscribing means a replaced collection no longer
                // reaches this series.
                oldValue.m_ownerWeakReference.Target = null;
                oldValue.UnsubscribeFromCollectionChanged();
            }

            // Register to the event of the new value.
            if (value != null)
            {
                // The weak reference lets the collection find its series without the collection
                // keeping that series alive.
                value.m_ownerWeakReference.Target = series;
                value.SubscribeToCollectionChanged();
                // The cached count becomes Count for a new collection and 0 for null, so GetPoint
                // and SaveToCSV never read past the data.
                series.m_iActualPointCount = value.Count;
            }
            else
            {
                series.m_iActualPointCount = 0;
            }

            series.m_points = value;
            series.InvalidateChart(32u);
        }
        #endregion

        /// <summary>
        /// After the base refresh, pushes the current m_points back into PointsProperty so the
        /// property matches the field.
        /// </summary>
        internal override void UpdateDPValuesOfData()
        {
            base.UpdateDPValuesOfData();
            SetCurrentValue(HighLowSeries.PointsProperty, m_points);
        }

        #region Style properties

        /// <summary>
        /// Gets or sets reverse fill. This is a dependency property.
        /// </summary>
        [Description("Gets or sets reverse fill. This is a dependency property.")]
        public Fill ReverseFill
        {
            // Every wrapper below goes through GetValue and SetValue, so assignments from code and
            // from bindings both reach the static change callbacks.
            get => (Fill)GetValue(ReverseFillProperty);
            set => SetValue(ReverseFillProperty, value);
        }
        /// <summary>
        /// Gets or sets line style for high edge. This is a dependency property.
        /// </summary>
        [Description("Gets or sets line style for high edge. This is a dependency property.")]
        public LineStyle LineStyleHigh
        {
            get => (LineStyle)GetValue(LineStyleHighProperty);
            set => SetValue(LineStyleHighProperty, value);
        }
        /// <summary>
        /// Gets or sets line style for low edge. This is a dependency property.
        /// </summary>
        [Description("Gets or sets line style for low edge. This is a dependency property.")]
        public LineStyle LineStyleLow
        {
            get => (LineStyle)GetValue(LineStyleLowProperty);
            set => SetValue(LineStyleLowProperty, value);
        }
        /// <summary>
        /// Gets or sets point style low. This is a dependency property.
        /// </summary>
        [Description("Gets or sets point style low. This is a dependency property.")]
        public PointShapeStyle PointStyleLow
        {
            get => (PointShapeStyle)GetValue(PointStyleLowProperty);
            set => SetValue(PointStyleLowProperty, value);
        }
        /// <summary>
        /// Gets or sets point style high. This is a dependency property.
        /// </summary>
        [Description("Gets or sets point style high. This is a dependency property.")]
        public PointShapeStyle PointStyleHigh
        {
            get => (PointShapeStyle)GetValue(PointStyleHighProperty);
            set => SetValue(PointStyleHighProperty, value);
        }
        /// <summary>
        /// Gets or sets high line visibility. This is a dependency property.
        /// </summary>
        [Description("Gets or sets high line visibility. This is a dependency property.")]
        public bool LineVisibleHigh
        {
            // The registered default is true, matching the default for LineVisibleLow.
            get => (bool)GetValue(LineVisibleHighProperty);
            set => SetValue(LineVisibleHighProperty, value);
        }
        /// <summary>
        /// Gets or sets low line visibility. This is a dependency property.
        /// </summary>
        [Description("Gets or sets low line visibility. This is a dependency property.")]
        public bool LineVisibleLow
        {
            get => (bool)GetValue(LineVisibleLowProperty);
            set => SetValue(LineVisibleLowProperty, value);
        }
        /// <summary>
        /// Gets or sets low points visibility. This is a dependency property.
        /// </summary>
        [Description("Gets or sets low points visibility. This is a dependency property.")]
        public bool PointsVisibleLow
        {
            get => (bool)GetValue(PointsVisibleLowProperty);
            set => SetValue(PointsVisibleLowProperty, value);
        }
        /// <summary>
        /// Gets or sets high points visibility. This is a dependency property.
        /// </summary>
        [Description("Gets or sets high points visibility. This is a dependency property.")]
        public bool PointsVisibleHigh
        {
            get => (bool)GetValue(PointsVisibleHighProperty);
            set => SetValue(PointsVisibleHighProperty, value);
        }
        /// <summary>
        /// The DependencyProperty for the ReverseFill property.
        /// </summary>
        public static readonly DependencyProperty ReverseFillProperty
            = DependencyProperty.Register(nameof(ReverseFill), typeof(Fill), typeof(HighLowSeries),
                new PropertyMetadata(null, ReverseFillChanged));
        /// <summary>
        /// The DependencyProperty for the LineStyleHigh property.
        /// </summary>
        public static readonly DependencyProperty LineStyleHighProperty
            = DependencyProperty.Register(nameof(LineStyleHigh), typeof(LineStyle), typeof(HighLowSeries),
                new PropertyMetadata(null, LineStyleHighChanged));
        /// <summary>
        /// The DependencyProperty for the LineStyleLow property.
        /// </summary>
        public static readonly DependencyProperty LineStyleLowProperty
            = DependencyProperty.Register(nameof(LineStyleLow), typeof(LineStyle), typeof(HighLowSeries), 
                new PropertyMetadata(null, LineStyleLowChanged));
        /// <summary>
        /// The DependencyProperty for the PointStyleLow property.
        /// </summary>
        public static readonly DependencyProperty PointStyleLowProperty
            = DependencyProperty.Register(nameof(PointStyleLow), typeof(PointShapeStyle), typeof(HighLowSeries),
                new PropertyMetadata(null, PointStyleLowChanged));
        /// <summary>
        /// The DependencyProperty for the PointStyleHigh property.
        /// </summary>
        public static readonly DependencyProperty PointStyleHighProperty
            = DependencyProperty.Register(nameof(PointStyleHigh), typeof(PointShapeStyle), typeof(HighLowSeries),
                new PropertyMetadata(null, PointStyleHighChanged));
        /// <summary>
        /// The DependencyProperty for the LineVisibleHigh property.
        /// </summary>
        public static readonly DependencyProperty LineVisibleHighProperty
            = DependencyProperty.Register(nameof(LineVisibleHigh), typeof(bool), typeof(HighLowSeries), 
                new PropertyMetadata(true, LineVisibleHighChanged));
        /// <summary>
        /// The DependencyProperty for the LineVisibleLow property.
        /// </summary>
        public static readonly DependencyProperty LineVisibleLowProperty
            = DependencyProperty.Register(nameof(LineVisibleLow), typeof(bool), typeof(HighLowSeries),
                new PropertyMetadata(true, LineVisibleLowChanged));
        /// <summary>
        /// The DependencyProperty for the PointsVisibleLow property.
        /// </summary>
        public static readonly DependencyProperty PointsVisibleLowProperty
            = DependencyProperty.Register(nameof(PointsVisibleLow), typeof(bool), typeof(HighLowSeries),
                new PropertyMetadata(false, PointsVisibleLowChanged));
        /// <summary>
        /// The DependencyProperty for the PointsVisibleHigh property.
        /// </summary>
        public static readonly DependencyProperty PointsVisibleHighProperty
             = DependencyProperty.Register(nameof(PointsVisibleHigh), typeof(bool), typeof(HighLowSeries),
                 new PropertyMetadata(false, PointsVisibleHighChanged));

        #endregion

        #region Point collection

        /// <summary>
        /// Gets or sets points collection. This is a dependency property.
        /// </summary>
        [Description("Gets or sets points collection. This is a dependency property.")]
        public HighLowSeriesPointCollection Points
        {
            // Uses "as", so a value of another type reads as null instead of throwing.
            get => GetValue(PointsProperty) as HighLowSeriesPointCollection;
            set => SetValue(PointsProperty, value);
        }
        /// <summary>
        /// The DependencyProperty for the Points property.
        /// </summary>
        public static readonly DependencyProperty PointsProperty
            = DependencyProperty.Register(nameof(Points), typeof(HighLowSeriesPointCollection), typeof(HighLowSeries),
                new PropertyMetadata(null, PointsChanged));
        #endregion

        #endregion

        /// <summary>
        /// Freezable calls this when it needs a new instance, for example when cloning; the
        /// parameterless constructor runs Construct, so the new series starts with default styles.
        /// </summary>
        protected override Freezable CreateInstanceCore() => new HighLowSeries();
    }
}
