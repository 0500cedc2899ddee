/*
 * Holds and sizes the data cursor's result table: per-series groups of titled rows of value
 * strings, plus the background, border, padding, fonts, rotation and text color used to draw them.
 * Callers fill the table with SetSeriesValues or empty it with ClearEntries, then call MeasureSize
 * with a rendering engine. MeasureSize caches title bounds, row heights and widths on the entries
 * and stores the overall size in m_size. Each styling value is kept twice: in a dependency
 * property for WPF and in an m_ field read by the measuring code. The static change callbacks copy
 * property changes into those fields and invalidate the chart, while the rendering-side font and
 * color copies and the entries are not serialized and are rebuilt after deserialization.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.RenderingDefinitions;


namespace ElvaRo.WPF.ChartingMVVM.DataCursor
{
    /// <summary>
    /// Result table showing information about the closest data value to the mouse cursor.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ElvaRo.WPF.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    [System.ComponentModel.Description("Result table showing information about the closest data value to the mouse cursor.")]
    public class ResultTable : ChartNode
    {
        #region PRIVATE DATA
        internal static float ValueOffset = 12f;

        /// <summary>
        /// One line group inside a series entry: a title shown on the left and the value strings
        /// laid out to its right.
        /// </summary>
        internal class DataRow
        {
            internal string Title;
            /// <summary>
            /// Set by MeasureSize to the row's line count times the measured line height, where the
            /// line count is the larger of the title's lines and any value's lines.
            /// </summary>
            internal float Height;
            /// <summary>
            /// Only ever raised by MeasureSize, so it holds the widest total value width this row
            /// has had across all measurements.
            /// </summary>
            internal float ValuesWidth;
            internal List<string> Values;

            public DataRow()
            {
                this.Values = new List<string>();
            }
        }

        /// <summary>
        /// Groups the rows shown for one series; SetSeriesValues finds an existing entry by
        /// comparing this Series field, so each series gets at most one entry.
        /// </summary>
        internal class SeriesEntry
        {
            internal ChartNode Series;
            internal string Title;
            internal List<DataRow> Rows;
            /// <summary>
            /// Cached by MeasureSize from measuring Title with the title font.
            /// </summary>
            internal ElvaRo.RenderingDefinitions.RectangleRD TitleBounds;
            /// <summary>
            /// Widest line among this entry's row titles, in data row font units; it stays
            /// float.MinValue when MeasureSize skips the entry's rows.
            /// </summary>
            internal float RowTitleWidth;

            public SeriesEntry()
            {
                this.Rows = new List<DataRow>();
            }
        }

        /// <summary>
        /// The background, border and fonts are disposable objects owned by the table: their
        /// setters dispose the previous instance when it is replaced, and Dispose releases them.
        /// </summary>
        internal Fill m_backGround;

        internal Border m_border;

        internal Thickness m_padding;

        internal WpfFont m_titleFont;

        internal double m_dRotateAngle;

        internal bool m_bUseSeriesTitleColor = true;

        /// <summary>
        /// The WPF color is the serialized form; m_textColor is the rendering copy derived from it
        /// and rebuilt in OnDeserialized.
        /// </summary>
        internal Color m_textColorUI;
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD m_textColor;

        internal WpfFont m_dataRowFont;

        /// <summary>
        /// Rendering-side fonts used by MeasureSize; SetFont and OnDeserialized recompute them from
        /// the WpfFont fields so both stay in step.
        /// </summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingDefinitions.SharedFont m_titleFontRD;

        [NonSerialized]
        internal global::ElvaRo.RenderingDefinitions.SharedFont m_dataRowFontRD;

        /// <summary>
        /// Not serialized, so a deserialized table starts with no entries until SetSeriesValues is
        /// called again.
        /// </summary>
        [NonSerialized]
        internal List<SeriesEntry> m_entries;

        /// <summary>
        /// Result of MeasureSize: content width and height plus padding and fixed margins.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.SizeFloat m_size;

        #endregion


        #region CREATE AND DESTROY


        /// <summary>
        /// Initializes the result table with default values.
        /// </summary>
        public ResultTable()
            : this(null)
        {
        }


        /// <summary>
        /// Initializes the result table with default values and using given chart as the owner.
        /// </summary>
        /// <param name="owner">chart acting as the owner</param>
        public ResultTable(IChartNode owner)
            : base(owner)
        {
            // Fills every field with defaults and then pushes them into the dependency properties.
            init();
        }


        #endregion


        #region INTERNALS


        internal void SetBackground(Fill value)
        {
            // The old fill is disposed only when a different object replaces it, so setting the
            // same instance again keeps it usable; passing null disposes the old fill and leaves
            // the field null.
            if (m_backGround != null && m_backGround != value)
            {
                m_backGround.Dispose();
            }
            m_backGround = value;
        }


        internal void SetBorder(Border value)
        {
            if (m_border != null && m_border != value)
            {
                m_border.Dispose();
            }
            m_border = value;
        }


        internal void SetPadding(Thickness value)
        {
            m_padding = value;
        }


        internal void SetFont(WpfFont value, ref WpfFont font, ref global::ElvaRo.RenderingDefinitions.SharedFont renderFont)
        {
            // Same ownership rule as the background: the old font is disposed only when replaced
            // by a different object.
            if (font != null && font != value)
            {
                font.Dispose();
            }
            font = value;
            // The rendering font is rebuilt from the new value so MeasureSize measures with the
            // font that was just set.
            renderFont = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(font);
        }


        internal void SetTextColor(Color value)
        {
            m_textColorUI = value;
            // Both forms of the text color are set together so the WPF and rendering copies never
            // disagree.
            m_textColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_textColorUI);
        }


        /// <summary>
        /// Adds or updates one row of a series. The series is found with ==; inside it the row is
        /// found by exact title text. A new series gets a one-row entry; an existing one gets its
        /// title replaced and the matching row's values overwritten, or a new row appended when no
        /// title matches. For example, calling twice with the same series and row title but values
        /// ["1","2"] then ["3"] leaves one row holding ["3"]. values must not be null, since
        /// AddRange is called on it.
        /// </summary>
        internal void SetSeriesValues(ChartNode series, string title, string rowTitle, List<string> values)
        {
            SeriesEntry entry = null;
            for (int i = 0; i < m_entries.Count; i++)
            {
                if (m_entries[i].Series == series)
                {
                    entry = m_entries[i];
                    break;
                }
            }
            if (entry == null)
            {
                entry = new SeriesEntry();
                entry.Series = series;
                entry.Title = title;
                DataRow newRow = new DataRow();
                newRow.Title = rowTitle;
                newRow.Values.AddRange(values);
                entry.Rows.Add(newRow);
                m_entries.Add(entry);
                return;
            }
            // The series title is refreshed on every call, even when only a row value changes.
            entry.Title = title;
            List<DataRow> rows = entry.Rows;
            for (int j = 0; j < rows.Count; j++)
            {
                if (rows[j].Title == rowTitle)
                {
                    DataRow row = rows[j];
                    // With the same number of values the strings are overwritten in place, keeping
                    // the list object and its capacity.
                    if (row.Values.Count == values.Count)
                    {
                        for (int k = 0; k < values.Count; k++)
                        {
                            row.Values[k] = values[k];
                        }
                        return;
                    }
                    // A different count replaces the list contents entirely.
                    row.Values.Clear();
                    row.Values.AddRange(values);
                    return;
                }
            }
            // No row with this title exists yet, so it is appended after the existing rows,
            // keeping insertion order for display.
            DataRow addedRow = new DataRow();
            addedRow.Title = rowTitle;
            addedRow.Values.AddRange(values);
            rows.Add(addedRow);
        }


        /// <summary>
        /// Removes all series groups; a later MeasureSize then yields only the padding and fixed
        /// margins.
        /// </summary>
        internal void ClearEntries()
        {
            m_entries.Clear();
        }


        /// <summary>
        /// Computes the table size from the current entries. Each series adds its title height plus
        /// 8; unless EqualsNext reports that the next entry holds the same values, its rows add
        /// line height times their line count. Width is the larger of the widest title and the
        /// widest row title plus summed value widths plus 14. With no entries the content is 0 by
        /// 0, so padding 2 on every side gives a size of 20 by 14.
        /// </summary>
        internal void MeasureSize(ElvaRo.RenderingEngine.IRenderingEngine engine)
        {
            float maxWidth = 0f;
            float totalHeight = 0f;
            // Starts at float.MinValue so the first measured title always replaces it.
            float maxTitleWidth = float.MinValue;
            for (int i = 0; i < m_entries.Count; i++)
            {
                SeriesEntry entry = m_entries[i];
                ElvaRo.RenderingDefinitions.RectangleRD titleBounds = engine.MeasureString(entry.Title, m_titleFontRD);
                // Stored on the entry so later drawing can reuse the title bounds without
                // measuring again.
                m_entries[i].TitleBounds = titleBounds;
                float titleWidth = (float)titleBounds.Width;
                if (maxWidth < titleWidth)
                {
                    maxWidth = titleWidth;
                }
                if (maxTitleWidth < titleWidth)
                {
                    maxTitleWidth = titleWidth;
                }
                totalHeight += (float)titleBounds.Height + 8f;
                // Reset before each measurement so a shorter title set after an update can shrink
                // the width.
                entry.RowTitleWidth = float.MinValue;
                float rowTitleWidth = float.MinValue;
                float valuesWidth = float.MinValue;
                // An entry whose rows match the next entry value by value is skipped, so its rows
                // add no height or width and only its title is counted.
                if (!EqualsNext(i))
                {
                    List<DataRow> rows = entry.Rows;
                    // Line height comes from measuring one capital letter in the data row font,
                    // rounded to whole pixels, and is used for every row line.
                    int lineHeight = MathRoutines.RoundToInt(engine.MeasureString("H", m_dataRowFontRD).Height);
                    int lineCount = 0;
                    for (int j = 0; j < rows.Count; j++)
                    {
                        // Row titles may span several lines; they are split on the platform
                        // newline, "\n", "\r" and one more separator. Empty pieces are kept, so
                        // "A\nB" counts two lines and a trailing break adds an empty line. Row
                        // titles must not be null here, since Split is called on them.
                        string[] titleLines = rows[j].Title.Split(new string[] { Environment.NewLine, "\n", "\r", global::tastd.anfys(34032) }, StringSplitOptions.None);
                        foreach (string line in titleLines)
                        {
                            float lineWidth = engine.MeasureString(line, m_dataRowFontRD).Width;
                            if (rowTitleWidth < lineWidth)
                            {
                                rowTitleWidth = lineWidth;
                            }
                        }
                        int rowLines = titleLines.Length;
                        float rowValuesWidth = 0f;
                        for (int k = 0; k < rows[j].Values.Count; k++)
                        {
                            // Null values take no width and add no lines.
                            if (rows[j].Values[k] != null)
                            {
                                float valueWidth = engine.MeasureString(rows[j].Values[k], m_dataRowFontRD).Width;
                                // Each value adds its measured width plus a 4 gap, so values of
                                // widths 30 and 20 give 34 + 24 = 58.
                                rowValuesWidth += valueWidth + 4f;
                                // A multi-line value can make the row taller than its title, so
                                // the row uses the larger line count.
                                int valueLines = rows[j].Values[k].Split(new string[] { Environment.NewLine, "\n", "\r", global::tastd.anfys(34032) }, StringSplitOptions.None).Length;
                                if (rowLines < valueLines)
                                {
                                    rowLines = valueLines;
                                }
                            }
                        }
                        // For example, a title "A\nB" (2 lines) next to a 3-line value with line
                        // height 14 gives a row height of 3 × 14 = 42.
                        entry.Rows[j].Height = (float)rowLines * lineHeight;
                        if (valuesWidth < rowValuesWidth)
                        {
                            valuesWidth = rowValuesWidth;
                        }
                        if (entry.Rows[j].ValuesWidth < rowValuesWidth)
                        {
                            entry.Rows[j].ValuesWidth = rowValuesWidth;
                        }
                        lineCount += rowLines;
                    }
                    // All the entry's rows are added at once as total lines times line height,
                    // matching the sum of their Height values.
                    totalHeight += (float)(lineHeight * lineCount);
                }
                if (entry.RowTitleWidth < rowTitleWidth)
                {
                    entry.RowTitleWidth = rowTitleWidth;
                }
                // The row part is the row title column plus the values plus 14; with a row title
                // width of 40 and values of 58 that is 112. For a skipped entry both widths are
                // still float.MinValue, so this sum is far below zero and never raises maxWidth.
                if (maxWidth < entry.RowTitleWidth + valuesWidth + 14f)
                {
                    maxWidth = entry.RowTitleWidth + valuesWidth + 14f;
                }
            }
            float contentWidth = maxTitleWidth;
            if (contentWidth < maxWidth)
            {
                contentWidth = maxWidth;
            }
            // Horizontal padding plus a fixed 16 is added around the content width.
            m_size.Width = contentWidth + (float)(m_padding.Left + m_padding.Right) + 16f;
            // Vertical padding plus a fixed 10 is added around the content height.
            m_size.Height = totalHeight + (float)(m_padding.Top + m_padding.Bottom) + 10f;
        }


        /// <summary>
        /// Reports whether the entry at index and the one after it have the same number of rows
        /// and, row by row, the same number of values with equal strings. Row titles and series
        /// titles are not compared. The last index, or any index past it, returns false because
        /// there is no next entry.
        /// </summary>
        internal bool EqualsNext(int index)
        {
            if (index < m_entries.Count - 1 && m_entries[index].Rows.Count == m_entries[index + 1].Rows.Count)
            {
                for (int i = 0; i < m_entries[index].Rows.Count; i++)
                {
                    if (m_entries[index].Rows[i].Values.Count == m_entries[index + 1].Rows[i].Values.Count)
                    {
                        for (int j = 0; j < m_entries[index].Rows[i].Values.Count; j++)
                        {
                            // String comparison here is by value, so two separately built lists
                            // with the same text count as equal.
                            if (m_entries[index].Rows[i].Values[j] != m_entries[index + 1].Rows[i].Values[j])
                            {
                                return false;
                            }
                        }
                        continue;
                    }
                    return false;
                }
                return true;
            }
            return false;
        }


        #endregion


        #region IMPLEMENTATION


        private void init()
        {
            m_backGround = new Fill(this);
            // The fill's rendering color and WPF color are both set from the default table
            // background.
            ChartTools.SetColorAndUpdateColorWPF(ref m_backGround.m_color, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.DataCursorTableBack), ref m_backGround.m_colorUI);
            m_backGround.m_enumStyle = RectFillStyle.ColorOnly;
            m_backGround.m_enumGradientFillType = GradientFill.Solid;
            m_border = new Border(this);
            m_border.m_dWidth = 2;
            // The border starts with no visible style, though its width and two colors are preset
            // for when a style is chosen.
            m_border.m_style = BorderType.None;
            ChartTools.SetColorAndUpdateColorWPF(ref m_border.m_color1, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.DataCursorTableBorder), ref m_border.m_color1UI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_border.m_color2, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SemiTransparentYellow), ref m_border.m_color2UI);
            m_padding = new Thickness(2);
            // Each font is created on the rendering side first and then converted into its WPF
            // form, so the pair starts in step.
            m_titleFontRD = DefaultFonts.Create(FontUsage.DataCursorResultTableTitle);
            m_titleFont = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_titleFontRD, this);
            m_dataRowFontRD = DefaultFonts.Create(FontUsage.DataCursorResultTableRow);
            m_dataRowFont = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_dataRowFontRD, this);
            m_entries = new List<SeriesEntry>();
            ChartTools.SetColorAndUpdateColorWPF(ref m_textColor, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.DataCursorTableText), ref m_textColorUI);
            // Runs last so every field it copies from is already set.
            UpdateDependencyProperties();
        }


        /// <summary>
        /// Copies the field values into the dependency properties, including those on the fill and
        /// border objects. The change callbacks fire for these values, but each finds the field
        /// already holds the same instance or value and returns early, so nothing is disposed or
        /// invalidated.
        /// </summary>
        private void UpdateDependencyProperties()
        {
            SetCurrentValue(BackgroundProperty, m_backGround);
            m_backGround.SetCurrentValue(Fill.ColorProperty, m_backGround.m_colorUI);
            m_backGround.SetCurrentValue(Fill.StyleProperty, m_backGround.m_enumStyle);
            m_backGround.SetCurrentValue(Fill.GradientFillProperty, m_backGround.m_enumGradientFillType);
            SetCurrentValue(BorderProperty, m_border);
            m_border.SetCurrentValue(Border.WidthProperty, m_border.m_dWidth);
            m_border.SetCurrentValue(Border.StyleProperty, m_border.m_style);
            m_border.SetCurrentValue(Border.Color1Property, m_border.m_color1UI);
            m_border.SetCurrentValue(Border.Color2Property, m_border.m_color2UI);
            SetCurrentValue(PaddingProperty, m_padding);
            SetCurrentValue(TitleFontProperty, m_titleFont);
            SetCurrentValue(DataRowFontProperty, m_dataRowFont);
            SetCurrentValue(UseSeriesTitleColorProperty, m_bUseSeriesTitleColor);
            SetCurrentValue(TextColorProperty, m_textColorUI);
        }


        /// <summary>
        /// Only an engine change makes the background drop its cached drawing data; other reasons
        /// are ignored here.
        /// </summary>
        internal void HandleRenderingEvent(global::ElvaRo.Common.InternalEnums.FreeDrawDataReason eventType)
        {
            if (eventType == global::ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged)
            {
                m_backGround.FreeDrawData();
            }
        }


        /// <summary>
        /// Releases all internal resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Managed objects are disposed only on the explicit path; the fields are cleared and
            // the entries emptied in both cases.
            if (disposing)
            {
                m_backGround.Dispose();
                m_border.Dispose();
                m_titleFont.Dispose();
                m_dataRowFont.Dispose();
            }
            m_backGround = null;
            m_border = null;
            m_titleFont = null;
            m_dataRowFont = null;
            m_entries.Clear();
            m_entries = null;
            base.Dispose(disposing);
        }


        /// <summary>
        /// Rebuilds the state that is not serialized: an empty entry list, rendering fonts from the
        /// stored WpfFonts and the rendering text color from the stored WPF color, then mirrors
        /// everything into the dependency properties.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_entries = new List<SeriesEntry>();
            m_titleFontRD = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_titleFont);
            m_dataRowFontRD = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_dataRowFont);
            m_textColor = (ElvaRo.RenderingDefinitions.ColorRD)this.m_textColorUI.ToCurrentPlat();
            UpdateDependencyProperties();
        }

        public override string ToString()
        {
            return "";
        }

        #endregion


        #region PROPERTIES


        /// <summary>
        /// Gets and sets background fill. This is a dependency property.
        /// </summary>
        [Description("Gets and sets background fill. This is a dependency property.")]
        public Fill Background
        {
            get
            {
                return (Fill)GetValue(BackgroundProperty);
            }
            set
            {
                SetValue(BackgroundProperty, value);
            }
        }


        /// <summary>
        /// Gets and sets the border. This is a dependency property.
        /// </summary>
        [Description("Gets and sets the border. This is a dependency property.")]
        public Border Border
        {
            get
            {
                return (Border)GetValue(BorderProperty);
            }
            set
            {
                SetValue(BorderProperty, value);
            }
        }


        /// <summary>
        /// Gets and sets the empty space between the border and internal visuals. This is a dependency property.
        /// </summary>
        [Description("Gets and sets the empty space between the border and internal visuals. This is a dependency property.")]
        public Thickness Padding
        {
            get
            {
                return (Thickness)GetValue(PaddingProperty);
            }
            set
            {
                SetValue(PaddingProperty, value);
            }
        }


        /// <summary>
        /// Gets and sets the title text font. This is a dependency property.
        /// </summary>
        [Description("Gets and sets the title text font. This is a dependency property.")]
        public WpfFont TitleFont
        {
            get
            {
                return (WpfFont)GetValue(TitleFontProperty);
            }
            set
            {
                SetValue(TitleFontProperty, value);
            }
        }


        /// <summary>
        /// Gets and sets data row text font. This is a dependency property.
        /// </summary>
        [Description("Gets and sets data row text font. This is a dependency property.")]
        public WpfFont DataRowFont
        {
            get
            {
                return (WpfFont)GetValue(DataRowFontProperty);
            }
            set
            {
                SetValue(DataRowFontProperty, value);
            }
        }


        /// <summary>
        /// Rotation angle in degrees. The rotation is done around the element's closest corner point. This is a dependency property.
        /// </summary>
        [Description("Rotation angle in degrees. The rotation is done around the element's closest corner point. This is a dependency property.")]
        public double RotateAngle
        {
            get
            {
                return (double)GetValue(RotateAngleProperty);
            }
            set
            {
                SetValue(RotateAngleProperty, value);
            }
        }


        /// <summary>
        /// Use series title color instead of TextColor property in the texts. This is a dependency property.
        /// </summary>
        [Description("Use series title color instead of TextColor property in the texts. This is a dependency property.")]
        [DefaultValue(true)]
        public bool UseSeriesTitleColor
        {
            get
            {
                return (bool)GetValue(UseSeriesTitleColorProperty);
            }
            set
            {
                SetValue(UseSeriesTitleColorProperty, value);
            }
        }


        /// <summary>
        /// Text color. This is a dependency property.
        /// </summary>
        [Description("Text color. This is a dependency property.")]
        public Color TextColor
        {
            get
            {
                return (Color)GetValue(TextColorProperty);
            }
            set
            {
                SetValue(TextColorProperty, value);
            }
        }


        #endregion


        #region EXTERNAL EVENT HANDLING


        /// <summary>
        /// Keeps m_backGround in step with the Background property. The early return when the same
        /// fill is already held avoids a redundant redraw; otherwise SetBackground disposes the old
        /// fill and the chart is invalidated.
        /// </summary>
        internal static void OnBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ResultTable resultTable = d as ResultTable;
            var newValue = e.NewValue as Fill;
            // When the table has no fill yet, this check does not stop the update, so a first
            // value always goes through SetBackground.
            if (resultTable.m_backGround != null && resultTable.m_backGround == newValue)
            {
                return;
            }
            resultTable.SetBackground(newValue);
            resultTable.InvalidateChart(0u, null);
        }


        /// <summary>
        /// Same pattern as the background: an identical border returns early, a different one
        /// replaces and disposes the old border and triggers a redraw.
        /// </summary>
        internal static void OnBorderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ResultTable resultTable = d as ResultTable;
            var newValue = e.NewValue as Border;
            if (resultTable.m_border != null && resultTable.m_border == newValue)
            {
                return;
            }
            resultTable.SetBorder(newValue);
            resultTable.InvalidateChart(0u, null);
        }


        internal static void OnPaddingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ResultTable resultTable = d as ResultTable;
            Thickness newValue = (Thickness)e.NewValue;
            // Thickness is compared by value, so a new instance with the same four sides causes no
            // redraw.
            if (resultTable.m_padding == newValue)
            {
                return;
            }
            resultTable.SetPadding(newValue);
            resultTable.InvalidateChart(0u, null);
        }


        /// <summary>
        /// Replaces the title font and its rendering copy together through SetFont, so the next
        /// MeasureSize uses the new font.
        /// </summary>
        internal static void OnTitleFontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ResultTable resultTable = d as ResultTable;
            var newValue = e.NewValue as WpfFont;
            if (resultTable.m_titleFont != null && resultTable.m_titleFont == newValue)
            {
                return;
            }
            resultTable.SetFont(newValue, ref resultTable.m_titleFont, ref resultTable.m_titleFontRD);
            resultTable.InvalidateChart(0u, null);
        }


        /// <summary>
        /// Same as the title font but for the data row font, which sets row line height and value
        /// widths in MeasureSize.
        /// </summary>
        internal static void OnDataRowFontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ResultTable resultTable = d as ResultTable;
            var newValue = e.NewValue as WpfFont;
            if (resultTable.m_dataRowFont != null && resultTable.m_dataRowFont == newValue)
            {
                return;
            }
            resultTable.SetFont(newValue, ref resultTable.m_dataRowFont, ref resultTable.m_dataRowFontRD);
            resultTable.InvalidateChart(0u, null);
        }


        /// <summary>
        /// The angle is only stored and a redraw requested; MeasureSize does not use it, so the
        /// measured size is unrotated.
        /// </summary>
        internal static void OnRotateAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ResultTable resultTable = d as ResultTable;
            double newValue = (double)e.NewValue;
            if (resultTable.m_dRotateAngle == newValue)
            {
                return;
            }
            resultTable.m_dRotateAngle = newValue;
            resultTable.InvalidateChart(0u, null);
        }


        internal static void OnUseSeriesTitleColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ResultTable resultTable = d as ResultTable;
            bool newValue = (bool)e.NewValue;
            if (resultTable.m_bUseSeriesTitleColor == newValue)
            {
                return;
            }
            resultTable.m_bUseSeriesTitleColor = newValue;
            resultTable.InvalidateChart(0u, null);
        }


        /// <summary>
        /// Compares against the stored WPF color and, when it differs, updates both color forms
        /// through SetTextColor before redrawing.
        /// </summary>
        internal static void OnTextColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ResultTable resultTable = d as ResultTable;
            Color newValue = (Color)e.NewValue;
            if (resultTable.m_textColorUI == newValue)
            {
                return;
            }
            resultTable.SetTextColor((Color)ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(newValue));
            resultTable.InvalidateChart(0u, null);
        }
        #endregion 


        #region DEPENDENCY PROPERTIES

        /// <summary>
        /// Identifies the Background dependency property.
        /// </summary>
        public readonly static DependencyProperty BackgroundProperty =
            ChartNode.RegisterDependencyProperty<Fill, ResultTable>(global::tastd.anfys(33824), null, new PropertyChangedCallback(OnBackgroundChanged), null, null);

        /// <summary>
        /// Identifies the Border dependency property.
        /// </summary>
        public readonly static DependencyProperty BorderProperty =
            ChartNode.RegisterDependencyProperty<Border, ResultTable>(global::tastd.anfys(34189), null, new PropertyChangedCallback(OnBorderChanged), null, null);

        /// <summary>
        /// Identifies the Padding dependency property.
        /// </summary>
        public readonly static DependencyProperty PaddingProperty =
            ChartNode.RegisterDependencyProperty<Thickness, ResultTable>(global::tastd.anfys(34280), new Thickness(), new PropertyChangedCallback(OnPaddingChanged), null, null);

        /// <summary>
        /// Identifies the TitleFont dependency property.
        /// </summary>
        public readonly static DependencyProperty TitleFontProperty =
            ChartNode.RegisterDependencyProperty<WpfFont, ResultTable>(global::tastd.anfys(34064), null, new PropertyChangedCallback(OnTitleFontChanged), null, null);

        /// <summary>
        /// Identifies the DataRowFont dependency property.
        /// </summary>
        public readonly static DependencyProperty DataRowFontProperty =
            ChartNode.RegisterDependencyProperty<WpfFont, ResultTable>(global::tastd.anfys(34074), null, new PropertyChangedCallback(OnDataRowFontChanged), null, null);

        /// <summary>
        /// Identifies the RotateAngle dependency property.
        /// </summary>
        public readonly static DependencyProperty RotateAngleProperty =
            ChartNode.RegisterDependencyProperty<double, ResultTable>(global::tastd.anfys(34062), 0d, new PropertyChangedCallback(OnRotateAngleChanged), null, null);

        /// <summary>
        /// Identifies the UseSeriesTitleColor dependency property.
        /// </summary>
        public readonly static DependencyProperty UseSeriesTitleColorProperty =
            ChartNode.RegisterDependencyProperty<bool, ResultTable>(global::tastd.anfys(34098), true, new PropertyChangedCallback(OnUseSeriesTitleColorChanged), null, null);

        /// <summary>
        /// Identifies the TextColor dependency property.
        /// </summary>
        public readonly static DependencyProperty TextColorProperty =
            ChartNode.RegisterDependencyProperty<Color, ResultTable>(global::tastd.anfys(34094), DefaultColors.DataCursorTableText, new PropertyChangedCallback(OnTextColorChanged), null, null);


        #endregion
    }
}
