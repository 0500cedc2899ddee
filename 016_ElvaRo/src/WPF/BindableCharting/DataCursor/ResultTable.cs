/*
 * Holds, for each chart series, rows of a label plus value strings for the data cursor's result
 * table, measures them with a rendering engine, and exposes the table's look as WPF dependency
 * properties. Callers fill the table through RefreshData or empty it with ClearData. They then
 * call CalculateSize, which writes per-row sizes and the total size into m_size. Each
 * property-changed callback copies the new value into its m_ field, disposing a replaced fill,
 * border or font, and invalidates the chart. Construct and OnDeserialized set the fields first and
 * then push them into the properties, and OnDeserialized also rebuilds the NonSerialized fields.
 */
using System;
using System.Collections.Generic;
using ElvaRo.Common;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting.DataCursor
{
    /// <summary>
    /// Result table showing information about the closest data value to the mouse cursor. 
    /// </summary>
    [System.Serializable,
     System.ComponentModel.Description(
         "Result table showing information about the closest data value to the mouse cursor."),
     System.ComponentModel.TypeConverter(typeof(GeneralTypeConverter))]
    public class ResultTable : ChartNode
    {
        /// <summary>
        /// One table line: a label and the value strings shown with it. CalculateSize writes
        /// LabelsMaxHeight and ValuesMaxWidth, and nothing in this class resets them.
        /// </summary>
        internal class Row
        {
            internal string Label;
            internal float LabelsMaxHeight;
            internal float ValuesMaxWidth;
            internal List<string> Values;

            public Row()
            {
                this.Values = new List<string>();
            }
        }
        
        /// <summary>
        /// The rows of one series. RefreshData finds an entry by comparing Series by reference and
        /// adds one only when none matches, so each series object has at most one entry.
        /// </summary>
        internal class SeriesData
        {
            internal ChartNode Series; 
            internal string Title;    
            internal List<Row> DataRows;
            /// <summary>
            /// The measured title rectangle, stored by CalculateSize.
            /// </summary>
            internal RectangleRD RectTitle;
            /// <summary>
            /// The widest label measured for this series by CalculateSize. It stays float.MinValue
            /// when the series' rows were not measured.
            /// </summary>
            internal float LabelsMaxWidth;

            public SeriesData()
            {
                this.DataRows = new List<Row>();
            }
        }

        /// <summary>
        /// These m_ fields mirror the dependency properties and are what CalculateSize and the rest
        /// of this class read. The changed callbacks keep them in step.
        /// </summary>
        internal Fill m_backGround;       
        internal Border m_border;           
        internal System.Windows.Thickness m_padding;
        internal WpfFont m_titleFont;
        internal double m_dRotateAngle;
        /// <summary>
        /// Starts true, matching the UseSeriesTitleColor property default, so pushing it in
        /// UpdateBindableProperties changes nothing.
        /// </summary>
        internal bool m_bUseSeriesTitleColor = true;
        /// <summary>
        /// The UI-side text color. m_textColor is its rendering-side copy; because that copy is
        /// NonSerialized, OnDeserialized rebuilds it from this field.
        /// </summary>
        internal System.Windows.Media.Color m_textColorUI; 

        [NonSerialized]
        internal ColorRD m_textColor;

        internal WpfFont m_dataRowFont;

        /// <summary>
        /// Rendering-engine fonts that CalculateSize measures with. SetFont, Construct and
        /// OnDeserialized keep each one matching its WpfFont field.
        /// </summary>
        [NonSerialized]
        internal SharedFont m_titleFontShared;
        [NonSerialized]
        internal SharedFont m_dataRowFontShared;

        /// <summary>
        /// Not serialized. OnDeserialized starts it empty, so cursor data is not restored after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        internal List<SeriesData> m_listSeriesData;

        /// <summary>
        /// The total table size written by CalculateSize. It keeps its default value until that
        /// method runs.
        /// </summary>
        [NonSerialized]
        internal SizeFloat m_size;

        internal static float ValueOffset = 12f;

        /// <summary>
        /// Each changed callback below compares the new value with its m_ field and returns early
        /// when they are the same.
        /// </summary>
        public static readonly System.Windows.DependencyProperty BackgroundProperty = RegisterDependencyProperty<Fill, ResultTable>
            ("Background", null, BackgroundChanged);
        public static readonly System.Windows.DependencyProperty BorderProperty = RegisterDependencyProperty<Border, ResultTable>
            ("Border", null, BorderChanged);
        public static readonly System.Windows.DependencyProperty PaddingProperty = RegisterDependencyProperty<System.Windows.Thickness, ResultTable>
            ("Padding", default(System.Windows.Thickness), PaddingChanged);
        public static readonly System.Windows.DependencyProperty TitleFontProperty = RegisterDependencyProperty<WpfFont, ResultTable>
            ("TitleFont", null, TitleFontChanged);
        public static readonly System.Windows.DependencyProperty DataRowFontProperty = RegisterDependencyProperty<WpfFont, ResultTable>
            ("DataRowFont", null, DataRowFontChanged);
        public static readonly System.Windows.DependencyProperty RotateAngleProperty = RegisterDependencyProperty<double, ResultTable>
            ("RotateAngle", 0.0, RotateAngleChanged);
        public static readonly System.Windows.DependencyProperty UseSeriesTitleColorProperty = RegisterDependencyProperty<bool, ResultTable>
            ("UseSeriesTitleColor", true, UseSeriesTitleColorChanged);
        /// <summary>
        /// The default matches the color Construct puts into m_textColorUI.
        /// </summary>
        public static readonly System.Windows.DependencyProperty TextColorProperty = RegisterDependencyProperty<System.Windows.Media.Color, ResultTable>
            ("TextColor", DefaultColors.DataCursorTableText, TextColorChanged);
        
        public ResultTable()
            : this(null)
        {
        }

        public ResultTable(IChartNode owner)
            : base(owner)
        {
            // Construct must run before any other member is used, because it creates the fill,
            // border, fonts and data list those members read.
            this.Construct();
        }

        #region Methods

        /// <summary>
        /// Disposes the previous fill only when a different instance replaces it, so setting the
        /// same object again keeps it alive. A null value is stored after the old fill is disposed.
        /// </summary>
        internal void SetBackground(Fill value)
        {
            if (this.m_backGround != null && this.m_backGround != value)
            {
                this.m_backGround.Dispose();
            }
            this.m_backGround = value;
        }

        /// <summary>
        /// Same rule as SetBackground: the old border is disposed only when another instance
        /// replaces it.
        /// </summary>
        internal void SetBorder(Border value)
        {
            if (this.m_border != null && this.m_border != value)
            {
                this.m_border.Dispose();
            }
            this.m_border = value;
        }

        internal void SetPadding(System.Windows.Thickness value)
        {
            this.m_padding = value;
        }

        /// <summary>
        /// The ref parameters let one method serve both font pairs. The old WpfFont is disposed
        /// when a different one replaces it, then the shared font is rebuilt from the new one, so
        /// the pair stays in step.
        /// </summary>
        internal void SetFont(WpfFont value, ref WpfFont font, ref SharedFont sharedFont)
        {
            if (font != null && font != value)
            {
                font.Dispose();
            }
            font = value;
            sharedFont = font.ToSharedFont();
        }

        /// <summary>
        /// Keeps the UI color and its rendering-side conversion together.
        /// </summary>
        internal void SetTextColor(System.Windows.Media.Color color)
        {
            this.m_textColorUI = color;
            this.m_textColor = m_textColorUI.ToColorRD();
        }

        /// <summary>
        /// Adds or updates one row. The series is looked up by reference, and a new series gets an
        /// entry holding just this row. For a known series the title is overwritten and the row is
        /// matched by label using ordinal string equality. A matching row has its values replaced;
        /// otherwise a new row is appended. For example, calls with labels "X", "Y", "X" leave two
        /// rows, and the second "X" call updates the first row. Rows are removed only by ClearData.
        /// </summary>
        internal void RefreshData(ChartNode series, string seriesTitle, string label, List<string> values)
        {
            SeriesData seriesData = null;
            for (int i = 0; i < this.m_listSeriesData.Count; i++)
            {
                if (this.m_listSeriesData[i].Series == series)
                {
                    seriesData = this.m_listSeriesData[i];
                    break;
                }
            }

            if (seriesData == null)
            {
                seriesData = new SeriesData();
                seriesData.Series = series;
                seriesData.Title = seriesTitle;
                Row row = new Row();
                row.Label = label;
                row.Values.AddRange(values);
                seriesData.DataRows.Add(row);
                this.m_listSeriesData.Add(seriesData);
            }
            else
            {
                seriesData.Title = seriesTitle;
                List<Row> rows = seriesData.DataRows;
                for (int i = 0; i < rows.Count; i++)
                {
                    if (rows[i].Label == label)
                    {
                        Row row = rows[i];
                        // With the same number of values, they are overwritten in place and the
                        // list instance is kept. A different count clears and refills the list.
                        if (row.Values.Count == values.Count)
                        {
                            for (int j = 0; j < values.Count; j++)
                            {
                                row.Values[j] = values[j];
                            }
                        }
                        else
                        {
                            row.Values.Clear();
                            row.Values.AddRange(values);
                        }
                        // Returning here skips the append below, so through this method a label
                        // occurs at most once per series.
                        return;
                    }
                }
              
                Row newRow = new Row();
                newRow.Label = label;
                newRow.Values.AddRange(values);
                rows.Add(newRow);
            }
        }

        /// <summary>
        /// Drops all series. The size from an earlier CalculateSize stays in m_size until that
        /// method runs again.
        /// </summary>
        internal void ClearData()
        {
            this.m_listSeriesData.Clear();
        }

        /// <summary>
        /// Measures every series title, adding title height plus 8 to the total height. It also
        /// measures the series' rows, unless SameDataForNextSeries reports that the next series
        /// holds the same values. The width is the larger of the widest title and, per series,
        /// widest label + summed value widths + 14. Padding plus 16 is then added to the width and
        /// padding plus 10 to the height. With no series the size is just padding + 16 by padding +
        /// 10.
        /// </summary>
        internal void CalculateSize(IRenderingEngine engine)
        {
            float maxTitleWidth = 0;
            float height = 0;
            // Starts at float.MinValue so any measured width replaces it.
            float maxWidth = float.MinValue;
            for (int i = 0; i < m_listSeriesData.Count; i++)
            {
                SeriesData seriesData = m_listSeriesData[i];
                RectangleRD rect = engine.MeasureString(seriesData.Title, m_titleFontShared);
                m_listSeriesData[i].RectTitle = rect;
                float width = (float)rect.Width;
                if (maxTitleWidth < width)
                {
                    maxTitleWidth = width;
                }
                if (maxWidth < width)
                {
                    maxWidth = width;
                }

                height += (float)rect.Height + 8f;
                // LabelsMaxWidth, labelWidth and valueWidth start at float.MinValue. When the rows
                // are skipped or empty, the sum checked at the end of this loop is negative
                // infinity and never widens the table, so the series counts by its title alone.
                seriesData.LabelsMaxWidth = float.MinValue;

                float labelWidth = float.MinValue;
                float valueWidth = float.MinValue;
                // Rows of a series whose values equal the next series' rows are not measured and
                // add no height. SameDataForNextSeries is always false for the last series, so the
                // last of a run of equal series is the one measured.
                if (SameDataForNextSeries(i) == false)
                {
                    List<Row> rows = seriesData.DataRows;
                    // The measured height of this sample text, rounded to a whole number, is used
                    // as the height of every text line.
                    RectangleRD testHeight = engine.MeasureString("Åg", m_dataRowFontShared);
                    int rowHeight = MathRoutines.RoundToInt(testHeight.Height);
                    int totalNumberOfLines = 0;
                    for (int j = 0; j < rows.Count; j++)
                    {
                        // Splitting with StringSplitOptions.None keeps empty parts. "A\nB" gives 2
                        // lines, and "A\nB\n" gives 3 because of the trailing newline.
                        string[] lines = rows[j].Label.Split(new string[] { System.Environment.NewLine, "\n\r", "\r", "\n" }, StringSplitOptions.None);
                        foreach (var line in lines)
                        {
                            RectangleRD rectLabel = engine.MeasureString(rows[j].Label, m_dataRowFontShared);
                            float rowWidth = rectLabel.Width;
                            if (labelWidth < rowWidth)
                            {
                                labelWidth = rowWidth;
                            }
                        }

                        // A row is as tall as its label or its tallest value, whichever has more
                        // lines.
                        int numberOfRows = lines.Length;

                        float valuesMaxWidth = 0;
                        for (int k = 0; k < rows[j].Values.Count; k++)
                        {
                            // Null values add neither width nor lines.
                            if (rows[j].Values[k] != null)
                            {
                                RectangleRD rectValue = engine.MeasureString(rows[j].Values[k], m_dataRowFontShared);
                                // Values are summed with 4 units of spacing each, so widths 30 and
                                // 20 give 58.
                                valuesMaxWidth += rectValue.Width + 4;

                                int numberOfLinesPerValue = rows[j].Values[k].Split(new string[] { Environment.NewLine, "\n\r", "\r", "\n" }, StringSplitOptions.None).Length;
                                if (numberOfRows < numberOfLinesPerValue)
                                {
                                    numberOfRows = numberOfLinesPerValue; 
                                }
                            }
                        }
                       
                        // For example, 3 lines at a row height of 15 give 45.
                        m_listSeriesData[i].DataRows[j].LabelsMaxHeight = numberOfRows * rowHeight;

                        if (valueWidth < valuesMaxWidth)
                        {
                            valueWidth = valuesMaxWidth;
                        }
                        // This value only grows. Rows persist across RefreshData calls, so it
                        // holds the widest value set measured since the row was created.
                        if (m_listSeriesData[i].DataRows[j].ValuesMaxWidth < valuesMaxWidth)
                        {
                            m_listSeriesData[i].DataRows[j].ValuesMaxWidth = valuesMaxWidth;
                        }

                        totalNumberOfLines += numberOfRows; 
                    }

                    height += rowHeight * totalNumberOfLines;
                }
                if (seriesData.LabelsMaxWidth < labelWidth)
                {
                    seriesData.LabelsMaxWidth = labelWidth;
                }
                // Adds 14 units between the label column and the values, so a label of 40 with
                // values of 58 needs 112.
                if (maxWidth < seriesData.LabelsMaxWidth + valueWidth + 14f)
                {
                    maxWidth = seriesData.LabelsMaxWidth + valueWidth + 14f;
                }
            }

            float maxRectLabels = maxTitleWidth;
            if (maxRectLabels < maxWidth)
            {
                maxRectLabels = maxWidth;
            }

            // 2 * 8 adds 16 beyond the left and right padding.
            this.m_size.Width = maxRectLabels + (float)(m_padding.Left + m_padding.Right) + 2 * 8;
            this.m_size.Height = height + (float)(m_padding.Top + m_padding.Bottom) + 10f;
         
        }

        /// <summary>
        /// True only when a next series exists, has the same number of rows, and each row pair
        /// holds the same number of values with equal strings in the same order. Labels and titles
        /// are not compared. Two series with no rows count as the same, and the last index always
        /// gives false.
        /// </summary>
        internal bool SameDataForNextSeries(int seriesIndex)
        {
            if (seriesIndex < m_listSeriesData.Count - 1 &&
                m_listSeriesData[seriesIndex].DataRows.Count == m_listSeriesData[seriesIndex+1].DataRows.Count)
            {
                for (int i = 0; i < m_listSeriesData[seriesIndex].DataRows.Count; i++)
                {
                    if (
                        m_listSeriesData[seriesIndex].DataRows[i].Values.Count ==
                        m_listSeriesData[seriesIndex + 1].DataRows[i].Values.Count)
                    {
                        for (int j = 0; j < m_listSeriesData[seriesIndex].DataRows[i].Values.Count; j++)
                        {
                            if (m_listSeriesData[seriesIndex].DataRows[i].Values[j] !=
                                m_listSeriesData[seriesIndex + 1].DataRows[i].Values[j])
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }

            return false;
        }


        /// <summary>
        /// Builds the defaults: a solid color fill, a border of width 2 with style None, padding 2,
        /// fonts from the default set and an empty data list. It then pushes these into the
        /// dependency properties. The fields are set first so each ResultTable changed callback
        /// finds its field already equal to the new value and returns without disposing or
        /// invalidating.
        /// </summary>
        private void Construct()
        {
            this.m_backGround = new Fill(this);
            ChartTools.SetColorRD(ref this.m_backGround.m_color, DefaultColors.DataCursorTableBack.ToColorRD(), ref this.m_backGround.m_colorUI);
            this.m_backGround.m_enumStyle = RectFillStyle.ColorOnly;
            this.m_backGround.m_enumGradientFillType = GradientFill.Solid;

            this.m_border = new Border(this);
            this.m_border.m_dWidth = 2;
            this.m_border.m_style = BorderType.None;
            ChartTools.SetColorRD(ref this.m_border.m_color1, DefaultColors.DataCursorTableBorder1.ToColorRD(), ref this.m_border.m_color1UI);
            ChartTools.SetColorRD(ref this.m_border.m_color2, DefaultColors.DataCursorTableBorder2.ToColorRD(), ref this.m_border.m_color2UI);

            this.m_padding = new System.Windows.Thickness(2);

            // Each WpfFont is derived from its shared font here; SetFont and OnDeserialized derive
            // in the opposite direction.
            this.m_titleFontShared = DefaultFonts.Create(FontUsage.DataCursorResultTableTitle);
            this.m_titleFont = m_titleFontShared.ToPlatFont(this);

            this.m_dataRowFontShared = DefaultFonts.Create(FontUsage.DataCursorResultTableRow);
            this.m_dataRowFont = m_dataRowFontShared.ToPlatFont(this);

            this.m_listSeriesData = new List<SeriesData>();

            ChartTools.SetColorRD(ref this.m_textColor, DefaultColors.DataCursorTableText.ToColorRD(), ref this.m_textColorUI);

            UpdateBindableProperties();
        }

        /// <summary>
        /// SetCurrentValue changes the effective value without replacing bindings or the value
        /// source, so the properties start from the field values. Called from Construct and
        /// OnDeserialized, and the nested Fill and Border properties are synced the same way.
        /// </summary>
        private void UpdateBindableProperties()
        {
            this.SetCurrentValue(ResultTable.BackgroundProperty, this.m_backGround);
            this.m_backGround.SetCurrentValue(Fill.ColorProperty, this.m_backGround.m_colorUI);
            this.m_backGround.SetCurrentValue(Fill.StyleProperty, this.m_backGround.m_enumStyle);
            this.m_backGround.SetCurrentValue(Fill.GradientFillProperty, this.m_backGround.m_enumGradientFillType);

            this.SetCurrentValue(ResultTable.BorderProperty, this.m_border);
            this.m_border.SetCurrentValue(ElvaRo.WPF.BindableCharting.Border.WidthProperty, this.m_border.m_dWidth);
            this.m_border.SetCurrentValue(ElvaRo.WPF.BindableCharting.Border.StyleProperty, this.m_border.m_style);
            this.m_border.SetCurrentValue(ElvaRo.WPF.BindableCharting.Border.Color1Property, this.m_border.m_color1UI);
            this.m_border.SetCurrentValue(ElvaRo.WPF.BindableCharting.Border.Color2Property, this.m_border.m_color2UI);

            this.SetCurrentValue(ResultTable.PaddingProperty, this.m_padding);
            this.SetCurrentValue(ResultTable.TitleFontProperty, this.m_titleFont);
            this.SetCurrentValue(ResultTable.DataRowFontProperty, this.m_dataRowFont);
            this.SetCurrentValue(ResultTable.UseSeriesTitleColorProperty, this.m_bUseSeriesTitleColor);
            this.SetCurrentValue(ResultTable.TextColorProperty, this.m_textColorUI);
        }

        /// <summary>
        /// Only an engine change frees cached drawing data, and only the background's.
        /// </summary>
        internal void FreeDrawData(FreeDrawDataReason reason)
        {
            if (reason == FreeDrawDataReason.EngineChanged)
            {
                this.m_backGround.FreeDrawData();
            }
        }


        /// <summary>
        /// Child objects are disposed only when disposing is true. References are dropped and the
        /// data list is cleared in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.m_backGround.Dispose();
                this.m_border.Dispose();
                this.m_titleFont.Dispose();
                this.m_dataRowFont.Dispose();
            }
   
            this.m_backGround = null;
            this.m_border = null;
            this.m_titleFont = null;
            this.m_dataRowFont = null;
            this.m_listSeriesData.Clear();
            this.m_listSeriesData = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Rebuilds what is NonSerialized: an empty data list, the shared fonts from the serialized
        /// WpfFonts, and the rendering text color. It then syncs the dependency properties. m_size
        /// keeps its default until CalculateSize runs.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized()]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            this.m_listSeriesData = new List<SeriesData>();
            this.m_titleFontShared = m_titleFont.ToSharedFont();
            this.m_dataRowFontShared = m_dataRowFont.ToSharedFont();

            var ctp = m_textColorUI.ToCurrentPlat();
            m_textColor = (ColorRD)ctp;

            UpdateBindableProperties();
        }

        /// <summary>
        /// Returns string representation the object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }
               
        #endregion

        #region Properties

        /// <summary>
        /// Gets and sets background fill. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets background fill. This is a dependency property.")]
        public Fill Background
        {
            // Reads the dependency property. m_backGround holds the same object once
            // BackgroundChanged has run, and the properties below follow the same pattern with
            // their own fields.
            get { return (Fill)this.GetValue(BackgroundProperty); }
            set { this.SetValue(BackgroundProperty, value); }
        }

        /// <summary>
        /// Gets and sets the border. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets the border. This is a dependency property.")]
        public Border Border
        {
            get { return (Border)this.GetValue(BorderProperty); }
            set { this.SetValue(BorderProperty, value); }
        }

        /// <summary>
        /// Gets and sets the empty space between the border and internal visuals. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets the empty space between the border and internal visuals. This is a dependency property.")]
        public System.Windows.Thickness Padding
        {
            get { return (System.Windows.Thickness)this.GetValue(PaddingProperty); }
            set { this.SetValue(PaddingProperty, value); }
        }

        /// <summary>
        /// Gets and sets the title text font. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets the title text font. This is a dependency property.")]
        public WpfFont TitleFont
        {
            get
            {
                return (WpfFont)this.GetValue(TitleFontProperty);
            }
            set
            {
                this.SetValue(TitleFontProperty, value);
            }
        }

        /// <summary>
        ///  Gets and sets data row text font. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets and sets data row text font. This is a dependency property.")]
        public WpfFont DataRowFont
        {
            get
            {
                return (WpfFont)this.GetValue(DataRowFontProperty);
            }
            set
            {
                this.SetValue(DataRowFontProperty, value);
            }
        }

        /// <summary>
        /// Rotation angle in degrees. The rotation is done around the element's closest corner point. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Rotation angle in degrees. The rotation is done around the element's closest corner point. This is a dependency property.")]
        public double RotateAngle
        {
            get { return (double)this.GetValue(RotateAngleProperty); }
            set { this.SetValue(RotateAngleProperty, value); }
        }

        /// <summary>
        /// Use series title color instead of TextColor property in the texts. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Use series title color instead of TextColor property in the texts. This is a dependency property.")]
        public bool UseSeriesTitleColor
        {
            get { return (bool)this.GetValue(UseSeriesTitleColorProperty); }
            set { this.SetValue(UseSeriesTitleColorProperty, value); }
        }

        /// <summary>
        /// Text color. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Text color. This is a dependency property.")]
        public System.Windows.Media.Color TextColor
        {
            get { return (System.Windows.Media.Color)this.GetValue(TextColorProperty); }
            set { this.SetValue(TextColorProperty, value); }
        }
        #endregion

        #region DependencyPropertyChanged

        /// <summary>
        /// Returns early when the field already holds this instance, as happens for the
        /// SetCurrentValue calls in UpdateBindableProperties. Otherwise the old fill is disposed
        /// and the chart is invalidated.
        /// </summary>
        internal static void BackgroundChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var resultTable = ((ResultTable)d);
            Fill value = (Fill)e.NewValue;
            if (resultTable.m_backGround != null && resultTable.m_backGround == value)
            {
                return;
            }
            resultTable.SetBackground(value);
            resultTable.InvalidateChart();
        }

        internal static void BorderChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var resultTable = ((ResultTable)d);
            Border value = (Border)e.NewValue;
            if (resultTable.m_border != null && resultTable.m_border == value)
            {
                return;
            }
            resultTable.SetBorder(value);
            resultTable.InvalidateChart();
        }

        /// <summary>
        /// Thickness is compared by value, so setting an equal padding does not invalidate the
        /// chart.
        /// </summary>
        internal static void PaddingChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var resultTable = ((ResultTable)d);
            System.Windows.Thickness value = (System.Windows.Thickness)e.NewValue;
            if (resultTable.m_padding == value)
            {
                return;
            }
            resultTable.SetPadding(value);
            resultTable.InvalidateChart();
        }

        /// <summary>
        /// TitleFont and DataRowFont both go through SetFont, which disposes the replaced font and
        /// rebuilds its shared copy before the chart is invalidated.
        /// </summary>
        internal static void TitleFontChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var resultTable = ((ResultTable)d);
            WpfFont value = (WpfFont)e.NewValue;
            if (resultTable.m_titleFont != null && resultTable.m_titleFont == value)
            {
                return;
            }
            resultTable.SetFont(value, ref resultTable.m_titleFont, ref resultTable.m_titleFontShared);
            resultTable.InvalidateChart();
        }

        internal static void DataRowFontChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var resultTable = ((ResultTable)d);
            WpfFont value = (WpfFont)e.NewValue;
            if (resultTable.m_dataRowFont != null && resultTable.m_dataRowFont == value)
            {
                return;
            }
            resultTable.SetFont(value, ref resultTable.m_dataRowFont, ref resultTable.m_dataRowFontShared);
            resultTable.InvalidateChart();
        }

        /// <summary>
        /// The angle is only stored, with no clamping, so any double is kept, including negatives
        /// and values above 360.
        /// </summary>
        internal static void RotateAngleChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var resultTable = ((ResultTable)d);
            double value = (double)e.NewValue;
            if (resultTable.m_dRotateAngle == value)
            {
                return;
            }
            resultTable.m_dRotateAngle = value;
            resultTable.InvalidateChart();
        }

        internal static void UseSeriesTitleColorChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var resultTable = ((ResultTable)d);
            bool value = (bool)e.NewValue;
            if (resultTable.m_bUseSeriesTitleColor == value)
            {
                return;
            }
            resultTable.m_bUseSeriesTitleColor = value;
            resultTable.InvalidateChart();
        }

        internal static void TextColorChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var resultTable = ((ResultTable)d);
            System.Windows.Media.Color value = (System.Windows.Media.Color)e.NewValue;
            // An unchanged color returns before any conversion or invalidation.
            if (resultTable.m_textColorUI == value)
            {
                return;
            }
            resultTable.SetTextColor((System.Windows.Media.Color)value.ToColorRD());
            resultTable.InvalidateChart();
        }

        #endregion
    }
}
