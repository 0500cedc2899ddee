/*
 * Holds and measures the data cursor's result table. It is a chart node whose background, border,
 * padding, fonts, rotation and text colors are dependency properties, and each property's change
 * callback mirrors the value into an internal field and then calls mtvhe(0, null). Callers fill
 * the table through AddDataRow, which groups rows per source ChartNode and overwrites a row with a
 * matching title, and empty it with ClearData. Measure then computes m_size from custom rows when
 * any exist, otherwise from the series rows, and writes per-row heights and alignment widths back
 * onto the row objects. Defaults are built into the fields first and then pushed into the
 * dependency properties, and the same push runs again after deserialization.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media;
using System.Runtime.Serialization;
using ElvaRo.WPF.ChartingMVVM.Constants;
using ElvaRo.RenderingEngine;
using IRenderingEngine = ElvaRo.RenderingEngine.IRenderingEngine;
using RectangleRD = ElvaRo.RenderingDefinitions.RectangleRD;
using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
using ColorRD = ElvaRo.RenderingDefinitions.ColorRD;
using EngineFont = ElvaRo.RenderingEngine.WpfFont;

namespace ElvaRo.WPF.ChartingMVVM.DataCursor
{
    /// <summary>
    /// Result table showing information about the closest data value to the mouse cursor.
    /// </summary>
    [Serializable]
    [Description("Result table showing information about the closest data value to the mouse cursor.")]
    public class ResultTable : ChartNode
    {
        /// <summary>
        /// Extra horizontal space added to the width only in the series layout of Measure; it is
        /// static and writable, so changing it affects every table.
        /// </summary>
        internal static float ValueOffset = 12f;

        /// <summary>
        /// Output of Measure and MeasureCustomRows: the table's Width and Height including padding.
        /// </summary>
        [NonSerialized]
        internal SizeFloat m_size; // Result table size

        /// <summary>
        /// Engine-side text color derived from m_textColorUI through ChartTools.mttis; it is not
        /// serialized, so OnDeserialized rebuilds it.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_textColor;

        /// <summary>
        /// Engine font paired with m_titleFont; SetFont and OnDeserialized keep the two in step
        /// through ChartTools.mttmd.
        /// </summary>
        [NonSerialized]
        internal EngineFont m_titleFontRD;

        /// <summary>
        /// Engine font for data rows and custom rows; the text heights measured with it set the
        /// line height in both layouts.
        /// </summary>
        [NonSerialized]
        internal EngineFont m_dataRowFontRD;

        /// <summary>
        /// Free-form rows of node and text; when this list has any entries, Measure sizes the table
        /// from them alone and ignores m_seriesRows.
        /// </summary>
        [NonSerialized]
        internal List<Tuple<ChartNode, string>> m_customRows;

        /// <summary>
        /// Grouped result data, one SeriesRow per distinct source node in insertion order;
        /// AddDataRow fills it, ClearData empties it and OnDeserialized recreates it.
        /// </summary>
        [NonSerialized]
        internal List<SeriesRow> m_seriesRows;

        /// <summary>
        /// Serialized, unlike m_dataRowFontRD, so OnDeserialized can rebuild the engine font from
        /// it.
        /// </summary>
        internal WpfFont m_dataRowFont;

        public ResultTable() : this(null)
        {
        }

        public ResultTable(IChartNode owner) : base(owner)
        {
            // Builds every default field value and then pushes them into the dependency
            // properties; see InitDefaults.
            InitDefaults();
        }

        #region Dependency properties -----------------------------------------

        /// <summary>
        /// Cached copies of the dependency property values; the change callbacks compare against
        /// them to skip repeated values, and the measuring code reads them instead of calling
        /// GetValue.
        /// </summary>
        internal Fill m_backGround;
        internal Border m_border;
        internal Thickness m_padding;
        internal WpfFont m_titleFont;
        internal double m_dRotateAngle;
        internal bool m_bUseSeriesTitleColor;
        internal Color m_textColorUI;

        /// <summary>
        /// Gets and sets background fill.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets and sets background fill. This is a dependency property.")]
        public Fill Background
        {
            get { return (Fill)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }
        /// <summary>
        /// Dependency property key for the Background.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty = mtucz<Fill, ResultTable>("Background", null, OnBackgroundChanged, null, null);

        /// <summary>
        /// Gets and sets the border.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets and sets the border. This is a dependency property.")]
        public Border Border
        {
            get { return (Border)GetValue(BorderProperty); }
            set { SetValue(BorderProperty, value); }
        }
        /// <summary>
        /// Dependency property key for the Border.
        /// </summary>
        public static readonly DependencyProperty BorderProperty = mtucz<Border, ResultTable>("Border", null, OnBorderChanged, null, null);

        /// <summary>
        /// Gets and sets the empty space between the border and internal visuals.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets and sets the empty space between the border and internal visuals. This is a dependency property.")]
        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }
        /// <summary>
        /// Dependency property key for the Padding.
        /// </summary>
        public static readonly DependencyProperty PaddingProperty = mtucz<Thickness, ResultTable>("Padding", new Thickness(0.0f, 0.0f, 0.0f, 0.0f), OnPaddingChanged, null, null);
        
        /// <summary>
        /// Gets and sets the title text font.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets and sets the title text font. This is a dependency property.")]
        public WpfFont TitleFont
        {
            get { return (WpfFont)GetValue(TitleFontProperty); }
            set { SetValue(TitleFontProperty, value); }
        }
        /// <summary>
        /// Dependency property key for the Font.
        /// </summary>
        public static readonly DependencyProperty TitleFontProperty = mtucz<WpfFont, ResultTable>("TitleFont", null, OnTitleFontChanged, null, null);

        /// <summary>
        /// Gets and sets data row text font.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets and sets data row text font. This is a dependency property.")]
        public WpfFont DataRowFont
        {
            get { return (WpfFont)GetValue(DataRowFontProperty); }
            set { SetValue(DataRowFontProperty, value); }
        }
        /// <summary>
        /// Dependency property key for the Font.
        /// </summary>
        public static readonly DependencyProperty DataRowFontProperty = mtucz<WpfFont, ResultTable>("DataRowFont", null, OnDataRowFontChanged, null, null);
        
        /// <summary>
        /// Rotation angle in degrees. The rotation is done around the element's closest corner point.
        /// This is a dependency property.
        /// </summary>
        [Description("Rotation angle in degrees. The rotation is done around the element's closest corner point. This is a dependency property.")]
        public double RotateAngle
        {
            get { return (double)GetValue(RotateAngleProperty); }
            set { SetValue(RotateAngleProperty, value); }
        }
        /// <summary>
        /// Dependency property key for the RotateAngle.
        /// </summary>
        public static readonly DependencyProperty RotateAngleProperty = mtucz<double, ResultTable>("RotateAngle", 0, OnRotateAngleChanged, null, null);

        /// <summary>
        /// Use series title color instead of TextColor property in the texts.
        /// This is a dependency property.
        /// </summary>
        [Description("Use series title color instead of TextColor property in the texts. This is a dependency property.")]
        public bool UseSeriesTitleColor
        {
            get { return (bool)GetValue(UseSeriesTitleColorProperty); }
            set { SetValue(UseSeriesTitleColorProperty, value); }
        }
        /// <summary>
        /// Dependency property key for the UseSeriesTitleColor.
        /// </summary>
        public static readonly DependencyProperty UseSeriesTitleColorProperty = mtucz<bool, ResultTable>("UseSeriesTitleColor", true, OnUseSeriesTitleColorChanged, null, null);

        /// <summary>
        /// Text color.
        /// This is a dependency property.
        /// </summary>
        [Description("Text color. This is a dependency property.")]
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }
        /// <summary>
        /// Dependency property key for the TextColor.
        /// </summary>
        public static readonly DependencyProperty TextColorProperty = mtucz<Color, ResultTable>("TextColor", DefaultColors.Black, OnTextColorChanged, null, null);

        #endregion DepVars -----------------------------------------------------

        #region Init ----------------------------------------------------------

        /// <summary>
        /// Pattern shared by the reference-typed callbacks below: return early only when a cached
        /// value exists and equals the new one, so pushing the already-cached default instance from
        /// ApplyPropertyValues does not dispose it; otherwise replace the cached value, which
        /// disposes the old one, and call mtvhe(0, null).
        /// </summary>
        internal static void OnBackgroundChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ResultTable table = (ResultTable)sender;
            Fill newValue = (Fill)e.NewValue;
            if (table.m_backGround != null && table.m_backGround == newValue) return;
            table.SetBackground(newValue);
            table.mtvhe(0, null);
        }

        internal static void OnBorderChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ResultTable table = (ResultTable)sender;
            Border newValue = (Border)e.NewValue;
            if (table.m_border != null && table.m_border == newValue) return;
            table.SetBorder(newValue);
            table.mtvhe(0, null);
        }

        /// <summary>
        /// Value-type callback: Thickness equality compares all four sides, so setting equal
        /// padding again is ignored.
        /// </summary>
        internal static void OnPaddingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ResultTable table = (ResultTable)sender;
            Thickness newValue = (Thickness)e.NewValue;
            if (table.m_padding == newValue) return;
            table.SetPadding(newValue);
            table.mtvhe(0, null);
        }

        /// <summary>
        /// Updates the WPF font and its engine counterpart m_titleFontRD in one call, so Measure
        /// reads matching fonts.
        /// </summary>
        internal static void OnTitleFontChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ResultTable table = (ResultTable)sender;
            WpfFont newValue = (WpfFont)e.NewValue;
            if (table.m_titleFont != null && table.m_titleFont == newValue) return;
            table.SetFont(newValue, ref table.m_titleFont, ref table.m_titleFontRD);
            table.mtvhe(0, null);
        }

        internal static void OnDataRowFontChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ResultTable table = (ResultTable)sender;
            WpfFont newValue = (WpfFont)e.NewValue;
            if (table.m_dataRowFont != null && table.m_dataRowFont == newValue) return;
            table.SetFont(newValue, ref table.m_dataRowFont, ref table.m_dataRowFontRD);
            table.mtvhe(0, null);
        }

        /// <summary>
        /// Stores the angle as given, in degrees per the property description, with no
        /// normalization.
        /// </summary>
        internal static void OnRotateAngleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ResultTable table = (ResultTable)sender;
            double newValue = (double)e.NewValue;
            if (table.m_dRotateAngle == newValue) return;
            table.m_dRotateAngle = newValue;
            table.mtvhe(0, null);
        }

        internal static void OnUseSeriesTitleColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ResultTable table = (ResultTable)sender;
            bool newValue = (bool)e.NewValue;
            if (table.m_bUseSeriesTitleColor == newValue) return;
            table.m_bUseSeriesTitleColor = newValue;
            table.mtvhe(0, null);
        }

        /// <summary>
        /// Compares the incoming color against m_textColorUI before any conversion, then passes the
        /// result of ChartTools.mttis, cast back to Color, to SetTextColor, which stores it and
        /// derives m_textColor from it.
        /// </summary>
        internal static void OnTextColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ResultTable table = (ResultTable)sender;
            Color newValue = (Color)e.NewValue;
            if (table.m_textColorUI == newValue) return;
            table.SetTextColor((Color)ChartTools.mttis(newValue));
            table.mtvhe(0, null);
        }
        #endregion Init --------------------------------------------------------

        #region Colors & stroke -----------------------------------------------

        /// <summary>
        /// Takes ownership of the fill: a previous, different fill is disposed, so callers must not
        /// keep using the old instance; passing the current instance again keeps it alive.
        /// </summary>
        internal void SetBackground(Fill fill)
        {
            if (m_backGround != null && m_backGround != fill) m_backGround.Dispose();
            m_backGround = fill;
        }

        /// <summary>
        /// Same ownership rule as SetBackground, applied to the border.
        /// </summary>
        internal void SetBorder(Border border)
        {
            if (m_border != null && m_border != border) m_border.Dispose();
            m_border = border;
        }

        internal void SetPadding(Thickness padding)
        {
            m_padding = padding;
        }

        /// <summary>
        /// Shared by both font properties; the ref parameters choose which WPF font field and
        /// engine font field are updated. The old WPF font is disposed only when replaced by a
        /// different one, while the engine font is rederived from the new value through
        /// ChartTools.mttmd even when the same instance is passed.
        /// </summary>
        internal void SetFont(WpfFont font, ref WpfFont fontField, ref EngineFont engineFont)
        {
            if (fontField != null && fontField != font) fontField.Dispose();
            fontField = font;
            engineFont = ChartTools.mttmd(fontField);
        }

        /// <summary>
        /// Stores the WPF color and derives the engine color from it, so the two fields stay
        /// paired.
        /// </summary>
        internal void SetTextColor(Color color)
        {
            m_textColorUI = color;
            m_textColor = ChartTools.mttis(m_textColorUI);
        }
        #endregion Colors & stroke ---------------------------------------------

        /// <summary>
        /// Merges one data row into m_seriesRows, matching series by node reference and rows within
        /// a series by exact title text. An unknown node appends a new series holding this row; a
        /// known node has its title refreshed and then either overwrites the row with the same
        /// title or gains a new row. Example: adding title X with cells 1, then title X with cells
        /// 2 and 3, leaves one row whose cells are 2 and 3.
        /// </summary>
        internal void AddDataRow(ChartNode node, string seriesTitle, string titleText, List<string> dataText)
        {
            // Add data row.
            // node - Associated ChartNode (source of the data).
            // seriesTitle - Series title text.
            // titleText - Pieces' names (series' title text, point values X and Y etc.).
            // dataText - Point values X and Y etc.

            // Add series row if not added previously.
            SeriesRow seriesRow = null;
            // Linear search using reference equality on the node; the first match is taken.
            for (int i = 0; i < m_seriesRows.Count; i++)
            {
                if (m_seriesRows[i].Node == node)
                {
                    seriesRow = m_seriesRows[i];
                    break;
                }
            }
            if (seriesRow == null)
            {
                // Create new series row and add the data.
                seriesRow = new SeriesRow() { Node = node, SeriesTitle = seriesTitle };
                DataRow newRow = new DataRow() { Title = titleText };
                newRow.Cells.AddRange(dataText);
                seriesRow.Rows.Add(newRow);
                m_seriesRows.Add(seriesRow);
            }
            else
            {
                // Series row found.
                seriesRow.SeriesTitle = seriesTitle;
                // Check if the data has been added previously.
                List<DataRow> rows = seriesRow.Rows;
                // Titles compare with string ==, which is ordinal and case-sensitive, and only the
                // first row with that title is updated.
                for (int i = 0; i < rows.Count; i++)
                {
                    if (rows[i].Title == titleText)
                    {
                        // Overwrite values.
                        DataRow existingRow = rows[i];
                        // When the cell counts are equal, the cells are overwritten in place; any
                        // change in count, larger or smaller, replaces the whole cell list.
                        if (existingRow.Cells.Count == dataText.Count)
                        {
                            // Constant columns overwrite.
                            for (int j = 0; j < dataText.Count; j++)
                            {
                                existingRow.Cells[j] = dataText[j];
                            }
                        }
                        else
                        {
                            // More columns than before overwrite.
                            existingRow.Cells.Clear();
                            existingRow.Cells.AddRange(dataText);
                        }
                        // Done.
                        return;
                    }
                }
                // Rows don't contain the data, add new.
                DataRow addedRow = new DataRow() { Title = titleText };
                addedRow.Cells.AddRange(dataText);
                rows.Add(addedRow);
            }
        }

        /// <summary>
        /// Drops all series rows; custom rows and the last measured size are left as they are.
        /// </summary>
        internal void ClearData()
        {
            m_seriesRows.Clear();
        }

        /// <summary>
        /// Layout used when custom rows exist. Every text line gets the same height, taken from a
        /// fixed sample string, and the width is the widest single line. Example: one row with two
        /// lines and one row with one line, at a 14-unit line height, give 42 plus top and bottom
        /// padding plus 4.
        /// </summary>
        private void MeasureCustomRows(IRenderingEngine engine, DataCursor cursor)
        {
            // Default rendering
            if (m_customRows == null || m_customRows.Count < 1) return;

            float maxWidth = 0;
            float height;
            float fullHeight;
            
            // Height
            RectangleRD sampleRect = engine.mttee("0123456789:;ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz", m_dataRowFontRD);
            // The sample's height becomes the line height for every custom line, whatever letters
            // that line contains.
            height = sampleRect.Height;

            // Width and full height
            fullHeight = 0;
            foreach (var line in m_customRows)
            {
                string strText = line.Item2;
                // Null or empty texts add neither width nor height, but they still count toward
                // the color indicator height below.
                if (!string.IsNullOrEmpty(strText))
                {
                    // Listing CRLF before the lone CR and LF separators keeps a CRLF pair as one
                    // break; consecutive breaks still yield empty lines, and those count toward
                    // the height.
                    string[] lines = strText.Split(new string[] { Environment.NewLine, "\r\n", "\r", "\n" }, StringSplitOptions.None);
                    foreach (var text in lines)
                    {
                        RectangleRD textRect = engine.mttee(text, m_dataRowFontRD);
                        float headerWidth = textRect.Width;
                        if (maxWidth < headerWidth)
                        {
                            maxWidth = headerWidth;
                        }
                        fullHeight += height;
                    }
                }
            }

            // Result table size
            m_size.Width = maxWidth + (float)(m_padding.Left + m_padding.Right) + 4;
            m_size.Height = fullHeight + (float)(m_padding.Top + m_padding.Bottom) + 4;

            // Color indicator height.
            if (cursor.m_bShowColorIndicator)
            {
                // Adds a quarter line per custom row, counted over all rows including empty ones;
                // for example, 3 rows at height 16 add 12.
                m_size.Height += m_customRows.Count * (height / 4);
            }
        }

        /// <summary>
        /// Computes m_size and, along the way, each series' TitleRect and TitleAlignWidth and each
        /// data row's Height and AlignWidth. Without custom rows, each series contributes its title
        /// line, an optional quarter-height indicator, its data lines unless IsSameAsNext skips
        /// them, and a 2-unit separator.
        /// </summary>
        internal void Measure(IRenderingEngine engine, DataCursor cursor)
        {
            // Custom rows take over the whole layout, and the series rows are not measured at all
            // in that case.
            if (m_customRows != null && 0 < m_customRows.Count)
            {
                MeasureCustomRows(engine, cursor);
                return;
            }

            // Calculate result table size.

            float strDataTitleMaxWidth = 0; // Widest row (series title or data row)
            float fullHeight = 0; // Resulttable height
            // Starts at float.MinValue so any measured title wins. With no series, the width falls
            // back to strDataTitleMaxWidth, which is 0, giving 0 + padding + ValueOffset + 4: 20
            // with the default padding of 2.
            float strSeriesTitleMaxWidth = float.MinValue; // Widest series title text

            // Line heights come from the height mttee returns for M, rounded to whole units, so
            // every line in a given font gets the same height.
            int defStringHeight = MathRoutines.RoundToInt(engine.mttee("M", m_dataRowFontRD).Height); // Row height
            int defTitleStringHeight = MathRoutines.RoundToInt(engine.mttee("M", m_titleFontRD).Height); // Row height for series title

            // For each series:
            for (int i = 0; i < m_seriesRows.Count; i++)
            {
                SeriesRow item = m_seriesRows[i];
                
                // Series title
                RectangleRD seriesTitleSize = engine.mttee(item.SeriesTitle, m_titleFontRD);
                // The title rectangle keeps its measured width but takes the uniform title line
                // height.
                seriesTitleSize.Height = defTitleStringHeight;
                m_seriesRows[i].TitleRect = seriesTitleSize;
                float seriesTitleWidth = seriesTitleSize.Width;
                if (strDataTitleMaxWidth < seriesTitleWidth)
                {
                    strDataTitleMaxWidth = seriesTitleWidth;
                }
                if (strSeriesTitleMaxWidth < seriesTitleWidth)
                {
                    strSeriesTitleMaxWidth = seriesTitleWidth;
                }
                // Add series title height.
                fullHeight += defTitleStringHeight;
                // Color indicator height
                if (cursor.m_bShowColorIndicator)
                {
                    // Integer division: a title height of 17 adds 4, not 4.25.
                    fullHeight += defTitleStringHeight / 4;
                }

                // Reset on every Measure so the value reflects only the current rows; it and the
                // two locals stay at float.MinValue when this series' data rows are skipped.
                item.TitleAlignWidth = float.MinValue;
                float strDataTitleMaxWidthLocal = float.MinValue;
                float strDataValueMaxWidthLocal = float.MinValue;
                
                // Each result row if not constant
                if (!(IsSameAsNext(i)))
                {
                    // Values
                    List<DataRow> rows = item.Rows;
                    // A series whose cells match the next series' cells is skipped here, so a run
                    // of identical series adds data height only once, for the last series in the
                    // run. lineCount sums text lines over the rows, with each row counting its
                    // tallest part.
                    int lineCount = 0;
                    for (int j = 0; j < rows.Count; j++)
                    {
                        // Measure titles
                        string[] titleLines = rows[j].Title.Split(new string[] { Environment.NewLine, "\r\n", "\r", "\n" }, StringSplitOptions.None);
                        foreach (var titleLine in titleLines)
                        {
                            float strDataTitleWidth = engine.mttee(rows[j].Title, m_dataRowFontRD).Width;
                            if (strDataTitleMaxWidthLocal < strDataTitleWidth)
                            {
                                strDataTitleMaxWidthLocal = strDataTitleWidth;
                            }
                        }
                        // A row spans at least as many lines as its title has.
                        int rowHeight = titleLines.Length;
                        
                        // Measure values
                        float dataValueWidth = 0;
                        for (int k = 0; k < rows[j].Cells.Count; k++)
                        {
                            if (rows[j].Cells[k] != null)
                            {
                                // Each non-null cell adds its width plus a 4-unit gap, so cells 20
                                // and 30 wide give 58; null cells add neither width nor height.
                                dataValueWidth += engine.mttee(rows[j].Cells[k], m_dataRowFontRD).Width + 4;
                                // Header height
                                int headerHeight = rows[j].Cells[k].Split(new string[] { Environment.NewLine, "\r\n", "\r", "\n" }, StringSplitOptions.None).Length;
                                // Use tallest value text to calculate the row height, because the heights can be different
                                if (rowHeight < headerHeight)
                                {
                                    rowHeight = headerHeight;
                                }
                            }
                        }

                        // Row height
                        rows[j].Height = rowHeight * defStringHeight;

                        // Widest value of this series.
                        if (strDataValueMaxWidthLocal < dataValueWidth)
                        {
                            strDataValueMaxWidthLocal = dataValueWidth;
                        }

                        // Data Values width
                        if (rows[j].AlignWidth < strDataValueMaxWidthLocal)
                        {
                            // AlignWidth is raised to the running maximum within this series, so a
                            // row gets the widest value width seen up to and including itself:
                            // widths 30, 50, 40 in order give 30, 50, 50 for fresh rows. Measure
                            // only ever raises this field and does not reset it.
                            rows[j].AlignWidth = strDataValueMaxWidthLocal;
                        }

                        // Example: a two-line title beside one-line cells gives rowHeight 2, so
                        // with a 15-unit line the row's Height is 30 and lineCount grows by 2.
                        lineCount += rowHeight;
                    }
                    // Add data height
                    fullHeight += defStringHeight * lineCount;
                }
                // Row separator height
                fullHeight += 2;

                // Sum of the widest data title text and the data values text.
                if (item.TitleAlignWidth < strDataTitleMaxWidthLocal)
                {
                    // Stays float.MinValue for a skipped series.
                    item.TitleAlignWidth = strDataTitleMaxWidthLocal;
                }
                // A series' width is its widest data title plus its widest value run plus 4. For a
                // skipped series both terms are float.MinValue, their sum is negative infinity,
                // and the overall width is left unchanged.
                if (strDataTitleMaxWidth < item.TitleAlignWidth + strDataValueMaxWidthLocal + 4)
                {
                    strDataTitleMaxWidth = item.TitleAlignWidth + strDataValueMaxWidthLocal + 4;
                }
            }

            // Ensure that each row has the same alignment, by setting the maximum value as an alignment property
            float resultTableWidth = strSeriesTitleMaxWidth;
            if (resultTableWidth < strDataTitleMaxWidth)
            {
                resultTableWidth = strDataTitleMaxWidth;
            }

            // Result table size
            m_size.Width = resultTableWidth + (float)(m_padding.Left + m_padding.Right) + ValueOffset + 4;
            // Height adds only the vertical padding, with no extra 4 as in MeasureCustomRows; the
            // per-series separators already add 2 each.
            m_size.Height = fullHeight + (float)(m_padding.Top + m_padding.Bottom);
        }

        /// <summary>
        /// True when the series at index has as many rows as the next series and every row pair has
        /// equal cell counts and equal cell strings; row titles and series titles are not compared.
        /// The last index returns false, and two series with no rows count as the same. Measure
        /// uses this to skip measuring repeated data.
        /// </summary>
        internal bool IsSameAsNext(int index)
        {
            // Is the rows identical
            if (index < m_seriesRows.Count - 1 && m_seriesRows[index].Rows.Count == m_seriesRows[index + 1].Rows.Count)
            {
                for (int j = 0; j < m_seriesRows[index].Rows.Count; j++)
                {
                    if (m_seriesRows[index].Rows[j].Cells.Count == m_seriesRows[index + 1].Rows[j].Cells.Count)
                    {
                        for (int i = 0; i < m_seriesRows[index].Rows[j].Cells.Count; i++)
                        {
                            // String != compares contents, so equal values coming from different
                            // nodes still match.
                            if (m_seriesRows[index].Rows[j].Cells[i] != m_seriesRows[index + 1].Rows[j].Cells[i])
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

        #region Events --------------------------------------------------------

        /// <summary>
        /// Builds the defaults directly into the fields, creating the background and border with
        /// this node as owner, before ApplyPropertyValues copies them into the dependency
        /// properties. Because the fields already hold the values being pushed, each of this
        /// table's change callbacks returns early, and none of these new objects is disposed.
        /// </summary>
        private void InitDefaults()
        {
            // Default values
            
            m_backGround = new Fill(this);
            ChartTools.mtufq(ref m_backGround.mtsnw, ChartTools.mttis(DefaultColors.White), ref m_backGround.m_colorUI);
            m_backGround.m_enumStyle = RectFillStyle.ColorOnly;
            m_backGround.m_enumGradientFillType = GradientFill.Solid;

            m_border = new Border(this);
            m_border.m_dWidth = 2;
            m_border.m_style = BorderType.None;
            ChartTools.mtufq(ref m_border.mtubx, ChartTools.mttis(DefaultColors.PinkishGray), ref m_border.m_color1UI);
            ChartTools.mtufq(ref m_border.mtuby, ChartTools.mttis(DefaultColors.PinkishGray2), ref m_border.m_color2UI);
            
            m_padding = new Thickness(2, 2, 2, 2);

            // The title and data row fonts start at different sizes; each WPF font is produced
            // from its engine font through ChartTools.mtqrg with this node passed in.
            m_titleFontRD = ChartTools.mtskd(WpfFont.DefaultFontSize); // Title font
            m_titleFont = ChartTools.mtqrg(m_titleFontRD, this);

            m_dataRowFontRD = ChartTools.mtskd(WpfFont.SmallFontSize); // Data row font
            m_dataRowFont = ChartTools.mtqrg(m_dataRowFontRD, this);

            // Must exist before any AddDataRow, Measure or ClearData call, because none of them
            // checks for null.
            m_seriesRows = new List<SeriesRow>();

            ChartTools.mtufq(ref m_textColor, ChartTools.mttis(DefaultColors.Black), ref m_textColorUI);
            
            // UIElement properties & init
            ApplyPropertyValues();
        }

        /// <summary>
        /// SetCurrentValue is the WPF call that sets a property's current value without replacing
        /// bindings or styles on it. This method is called from both InitDefaults and
        /// OnDeserialized and reads every field it pushes, so those fields must be set beforehand.
        /// </summary>
        private void ApplyPropertyValues()
        {
            // Default values
            SetCurrentValue(BackgroundProperty, m_backGround);
            // The nested Fill and Border properties are pushed from their own cached fields in the
            // same way.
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
        /// Only a theme change acts, calling mtuov on the background; any other reason is ignored.
        /// </summary>
        internal void OnResourceChanged(WpfResourceChangedReason reason)
        {
            if (reason == WpfResourceChangedReason.Theme)
            {
                m_backGround.mtuov();
           }
        }

        /// <summary>
        /// Owned objects are disposed only on the disposing path, but all references are dropped
        /// either way. After this, m_seriesRows is null, so AddDataRow, ClearData and Measure
        /// cannot be used on a disposed table.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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
            m_seriesRows.Clear();
            m_seriesRows = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Non-serialized fields come back null or default. The series list, both engine fonts and
        /// the engine text color are therefore rebuilt from the serialized WPF-side fields before
        /// ApplyPropertyValues pushes the values into the dependency properties. m_customRows stays
        /// null, so Measure uses the series layout.
        /// </summary>
        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            // Restore after clone/deserialization.
            m_seriesRows = new List<SeriesRow>();

            // Deserialize non-serialized and/or changed values
            m_titleFontRD = ChartTools.mttmd(m_titleFont);
            m_dataRowFontRD = ChartTools.mttmd(m_dataRowFont);
            m_textColor = (ColorRD)m_textColorUI.ToCurrentPlat();

            // Restore property values by default values.
            ApplyPropertyValues();
        }

        /// <summary>
        /// Returns an empty string instead of the default type name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        #endregion Events -----------------------------------------------------

        /// <summary>
        /// One labeled group of lines in a series: a title, its value cells, and the layout numbers
        /// that Measure writes back.
        /// </summary>
        internal class DataRow
        {
            // Description text (row title)
            internal string Title;
            
            // Row height.
            internal float Height;

            // Width for alignment.
            internal float AlignWidth;
            
            // Row cells.
            internal List<string> Cells;

            /// <summary>
            /// Cells starts as an empty list, so AddRange in AddDataRow can fill a new row
            /// directly.
            /// </summary>
            public DataRow()
            {
                Cells = new List<string>();
            }
        }

        /// <summary>
        /// Groups the rows from one source node under a series title; Measure fills in TitleRect
        /// and TitleAlignWidth.
        /// </summary>
        internal class SeriesRow
        {
            // Series.
            internal ChartNode Node;
            
            // Series title text.
            internal string SeriesTitle;
            
            // Data rows where each cell represents one column.
            internal List<DataRow> Rows;

            // Size of the Series title text.
            internal RectangleRD TitleRect;

            // Width for alignment.
            internal float TitleAlignWidth;

            /// <summary>
            /// Rows starts as an empty list, so AddDataRow can append to it straight away.
            /// </summary>
            public SeriesRow()
            {
                Rows = new List<DataRow>();
            }
        }
    }
}
