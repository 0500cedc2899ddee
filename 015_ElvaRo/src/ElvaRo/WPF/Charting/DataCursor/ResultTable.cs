/*
 * Holds the data cursor's result table: per-owner groups of titled rows of string values, or a
 * plain list of text rows, plus its style, padding and fonts. SetResult fills the groups, and
 * Measure computes the table's pixel size into m_size; it also stores each group's title rectangle
 * and first-column width and each row's height and value width. Property setters dispose a
 * replaced Fill, Border or font before storing the new one, then raise a change notification.
 * Render fonts and the render text color are not serialized, so OnDeserialized rebuilds them from
 * the WPF fonts and color and starts with no results.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using ElvaRo;
using ElvaRo.RenderingDefinitions;
using System.Windows.Media;
using System.ComponentModel;

namespace ElvaRo.WPF.Charting.DataCursor
{
    /// <summary>
    /// Result information presented about the closest data value to the mouse cursor.  
    /// </summary>
    [Serializable]
    [Description("Result table showing information about the closest data value to the mouse cursor.")]
    public class ResultTable : ChartNode
    {
        /// <summary>
        /// One labelled row of a group. Title may hold line breaks, and Values holds its value
        /// strings. Measure sets Height and ValueWidth.
        /// </summary>
        internal class ResultRow
        {
            internal string Title;
            internal float Height;
            internal float ValueWidth;
            internal List<string> Values;

            public ResultRow()
            {
                Values = new List<string>();
            }
        }
        /// <summary>
        /// The rows reported by one owner node. SetResult uses Owner, matched by reference, as the
        /// group's key. Measure sets TitleRect and FirstColumnWidth.
        /// </summary>
        internal class ResultGroup
        {
            internal ChartNode Owner;
            internal string Title;
            internal List<ResultRow> Rows;
            internal RectangleRD TitleRect;
            internal float FirstColumnWidth;

            public ResultGroup()
            {
                Rows = new List<ResultRow>();
            }
        }

        /// <summary>
        /// The table owns this fill: SetBackground disposes the old one when it is replaced, and
        /// Dispose disposes the current one.
        /// </summary>
        internal Fill m_backGround;
        internal Border m_border;
        internal System.Windows.Thickness m_padding;
        internal WpfFont m_titleFont;
        internal double m_dRotateAngle;
        internal bool m_bUseSeriesTitleColor;
        internal System.Windows.Media.Color m_textColorUI;

        /// <summary>
        /// Render form of m_textColorUI, derived from it by SetTextColor and OnDeserialized, so it
        /// need not be serialized.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_textColor;

        internal WpfFont m_dataRowFont;
        /// <summary>
        /// Render fonts derived from the WPF font fields by SetFont and OnDeserialized.
        /// </summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingDefinitions.SharedFont m_titleRenderFont;
        [NonSerialized]
        internal global::ElvaRo.RenderingDefinitions.SharedFont m_dataRowRenderFont;
        /// <summary>
        /// When this is non-null and non-empty, Measure sizes the table from these text rows and
        /// ignores m_groups.
        /// </summary>
        [NonSerialized]
        internal List<Tuple<ChartNode, string>> m_textRows;
        /// <summary>
        /// Created in InitializeDefaults and OnDeserialized; set to null by Dispose.
        /// </summary>
        [NonSerialized]
        internal List<ResultGroup> m_groups;

        /// <summary>
        /// Output of Measure: the table's total width and height in pixels, padding included.
        /// </summary>
        [NonSerialized]
        internal SizeFloat m_size;

        /// <summary>
        /// Static, so its value is shared by every table; Measure adds it once to the table width.
        /// </summary>
        internal static float ValueOffset = 12;


        /// <summary>
        /// Initializes a new instance of the <see cref="ResultTable"/> class.
        /// </summary>
        public ResultTable()
            : this(null)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResultTable"/> class.
        /// </summary>
        public ResultTable(IChartNode owner)
            : base(owner)
        {
            // Creates the default fill, border, padding, fonts, text color and the empty group
            // list.
            InitializeDefaults();
        }

        internal void SetBackground(Fill value)
        {
            // The old fill is disposed only when a different instance replaces it, so assigning
            // the current fill again leaves it usable.
            if (!ReferenceEquals(m_backGround, null) && !ReferenceEquals(m_backGround, value))
            {
                m_backGround.Dispose();
            }
            m_backGround = value;
        }

        /// <summary>
        /// Gets or sets background fill of result table.
        /// </summary>
        [Description("Result table background fill.")]
        public Fill Background
        {
            get { return m_backGround; }
            set
            {
                SetBackground(value);
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        internal void SetBorder(Border value)
        {
            // Same rule as SetBackground: reassigning the same border does not dispose it.
            if (!ReferenceEquals(m_border, null) && !ReferenceEquals(m_border, value))
            {
                m_border.Dispose();
            }
            m_border = value;
        }

        /// <summary>
        /// Gets or sets properties of the border around the result table window.
        /// </summary>
        [Description("Border options for the result table.")]
        public Border Border
        {
            get { return m_border; }
            set
            {
                SetBorder(value);
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        internal void SetPadding(System.Windows.Thickness value)
        {
            m_padding = value;
        }

        /// <summary>
        /// Gets and sets padding.
        /// </summary>
        [Description("Padding is the empty space between the border and internal visuals.")]
        public System.Windows.Thickness Padding
        {
            get { return m_padding; }
            set
            {
                SetPadding(value);
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Shared by both font properties; the ref parameters choose which WPF font and render font
        /// pair is updated. The old font is disposed only when a different instance replaces it,
        /// and the render font is always rebuilt from the new value.
        /// </summary>
        internal void SetFont(WpfFont value, ref WpfFont font, ref global::ElvaRo.RenderingDefinitions.SharedFont renderFont)
        {
            if (!ReferenceEquals(font, null) && !ReferenceEquals(font, value))
            {
                font.Dispose();
            }
            font = value;
            renderFont = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(font);
        }

        /// <summary>
        /// Get and set title font.
        /// </summary>
        [Description("Title text font.")]
        public WpfFont TitleFont
        {
            get { return m_titleFont; }
            set
            {
                SetFont(value, ref m_titleFont, ref m_titleRenderFont);
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Get and set data row font.
        /// </summary>
        [Description("Data row font.")]
        public WpfFont DataRowFont
        {
            get { return m_dataRowFont; }
            set
            {
                SetFont(value, ref m_dataRowFont, ref m_dataRowRenderFont);
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Gets or sets the rotation angle
        /// </summary>
        [Description("Rotation angle in degrees. The rotation is done around the element's closest corner point.")]
        public double RotateAngle
        {
            get { return m_dRotateAngle; }
            set
            {
                // The notification is raised only when the angle actually changes.
                if (value != m_dRotateAngle)
                {
                    m_dRotateAngle = value;
                    this.OnPropertyChanged(this, this, 0, "");
                }
            }
        }

        /// <summary>
        /// Gets and sets bool whether to use series title color.
        /// </summary>
        [Description("When enabled, uses series title color instead of TextColor property in the texts.")]
        public bool UseSeriesTitleColor
        {
            get { return m_bUseSeriesTitleColor; }
            set
            {
                // The notification is raised only on a real change.
                if (value != m_bUseSeriesTitleColor)
                {
                    m_bUseSeriesTitleColor = value;
                    this.OnPropertyChanged(this, this, 0, "");
                }
            }
        }

        /// <summary>
        /// Keeps the WPF color and its render form in step; setting m_textColorUI without this
        /// would leave drawing with the old color.
        /// </summary>
        internal void SetTextColor(System.Windows.Media.Color color)
        {
            m_textColorUI = color;
            m_textColor = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_textColorUI);
        }

        /// <summary>
        /// Get and set text color.
        /// </summary>
        [Description("Text color.")]
        public System.Windows.Media.Color TextColor
        {
            get { return m_textColorUI; }
            set
            {
                // Unchanged colors neither convert nor notify.
                if (value != m_textColorUI)
                {
                    SetTextColor(value);
                    this.OnPropertyChanged(this, this, 0, "");
                }
            }
        }

        /// <summary>
        /// Adds or updates one row. Groups are found by owner reference; a new owner gets a new
        /// group with this single row. For a known owner the group title is replaced, and the row
        /// whose title equals rowTitle is updated; if no row matches, the row is appended. For
        /// example, calling with owner A and row "X" values ["1"], then A/"X"/["2"], leaves one row
        /// holding "2", while A/"Y" adds a second row. values is passed to List.AddRange, which
        /// throws on null, and m_groups must exist, so this cannot be called after Dispose.
        /// </summary>
        internal void SetResult(ChartNode owner, string groupTitle, string rowTitle, List<string> values)
        {
            ResultGroup group = null;
            for (int i = 0; i < m_groups.Count; i++)
            {
                if (ReferenceEquals(m_groups[i].Owner, owner))
                {
                    group = m_groups[i];
                    break;
                }
            }
            if (group == null)
            {
                group = new ResultGroup();
                group.Owner = owner;
                group.Title = groupTitle;

                ResultRow row = new ResultRow();
                row.Title = rowTitle;
                row.Values.AddRange(values);

                group.Rows.Add(row);
                m_groups.Add(group);
            }
            else
            {
                group.Title = groupTitle;
                List<ResultRow> TableRows = group.Rows;

                // Titles are compared with ordinal string equality, and only the first matching
                // row is updated.
                for (int i = 0; i < TableRows.Count; i++)
                {
                    if (TableRows[i].Title == rowTitle)
                    {
                        ResultRow row = TableRows[i];
                        // With an equal count the strings are overwritten in place, keeping the
                        // same list instance; otherwise the list is cleared and refilled.
                        if (row.Values.Count == values.Count)
                        {
                            for (int i2 = 0; i2 < values.Count; i2++)
                            {
                                row.Values[i2] = values[i2];
                            }
                        }
                        else
                        {
                            row.Values.Clear();
                            row.Values.AddRange(values);
                        }
                        return;
                    }
                }

                ResultRow nRow = new ResultRow();
                nRow.Title = rowTitle;
                nRow.Values.AddRange(values);
                TableRows.Add(nRow);
            }
        }

        /// <summary>
        /// Drops every group; the next SetResult starts the list over.
        /// </summary>
        internal void ClearResults()
        {
            m_groups.Clear();
        }

        /// <summary>
        /// Sizes the plain text layout. Each text row is split into lines; width is the widest line
        /// and height is line count times the height of "|". For example, rows "a\nb" and "c" at
        /// line height 16 with padding 2 on every side give 48 + 4 + 4 = 56. When the color
        /// indicator is shown, a quarter line is added per text row, not per line: 2 × 4 = 8,
        /// giving 64.
        /// </summary>
        private void MeasureTextRows(ElvaRo.RenderingEngine.IRenderingEngine engine, DataCursor cursor)
        {
            if (m_textRows == null || m_textRows.Count < 1)
            {
                return;
            }
            float dMaxRowLen = 0;
            RectangleRD rectMeasure = engine.MeasureString("|", m_dataRowRenderFont);
            float dHeight = rectMeasure.Height;
            float dTotalHeight = 0;
            foreach (var row in m_textRows)
            {
                // Null or empty rows add neither width nor height.
                if (!string.IsNullOrEmpty(row.Item2))
                {
                    // Environment.NewLine is tried first, so a "\r\n" pair counts as one break,
                    // not two. StringSplitOptions.None keeps empty lines, so blank lines still add
                    // height.
                    string[] splitArray = row.Item2.Split(new string[] { System.Environment.NewLine, "\n\r", "\n", "\r" }, StringSplitOptions.None);
                    foreach (string split in splitArray)
                    {
                        RectangleRD rect = engine.MeasureString(split, m_dataRowRenderFont);
                        float width = rect.Width;
                        if (dMaxRowLen < width)
                        {
                            dMaxRowLen = width;
                        }
                        dTotalHeight += dHeight;
                    }
                }
            }
            // Adds the 4 pixels on top of the horizontal padding.
            m_size.Width = dMaxRowLen + (float)(m_padding.Left + m_padding.Right) + 4;
            m_size.Height = dTotalHeight + (float)(m_padding.Top + m_padding.Bottom) + 4;
            if (cursor.m_bShowColorIndicator)
            {
                m_size.Height += m_textRows.Count * (dHeight / 4);
            }
        }

        /// <summary>
        /// Sizes the grouped layout unless text rows are present. Each group adds a title line in
        /// the title font and, unless it equals the next group, its rows. The first column is the
        /// widest row title line. The second column is the sum of a row's value widths plus 4 each.
        /// A row's height is its largest line count, over its title and each value, times the data
        /// row height.
        /// </summary>
        internal void Measure(ElvaRo.RenderingEngine.IRenderingEngine engine, DataCursor cursor)
        {
            if (m_textRows != null && 0 < m_textRows.Count)
            {
                MeasureTextRows(engine, cursor);
                return;
            }
            float dMaxTableLen = 0;
            float dMaxFirstColumnLen = 0;
            // Only group title widths feed this, so with no groups it stays at float.MinValue and
            // dMaxTableLen (0) decides the width.
            float dMaxSecondColumnLen = float.MinValue;
            // "|g" spans ascender and descender; the heights are rounded to whole pixels, so all
            // rows share one integer line height.
            int rowHeight = MathRoutines.RoundToInt(engine.MeasureString("|g", m_dataRowRenderFont).Height);
            int rowHeight2 = MathRoutines.RoundToInt(engine.MeasureString("|g", m_titleRenderFont).Height);
            float dTotalHeight = 0;
            for (int i = 0; i < m_groups.Count; i++)
            {
                ResultGroup ResultMatrix = m_groups[i];
                RectangleRD rect = engine.MeasureString(ResultMatrix.Title, m_titleRenderFont);
                // The measured height is replaced by the rounded title line height before the
                // rectangle is kept for later use.
                rect.Height = rowHeight2;
                m_groups[i].TitleRect = rect;
                float width = rect.Width;
                if (dMaxTableLen < width)
                {
                    dMaxTableLen = width;
                }
                if (dMaxSecondColumnLen < width)
                {
                    dMaxSecondColumnLen = width;
                }
                dTotalHeight += rowHeight2;
                if (cursor.m_bShowColorIndicator)
                {
                    // Integer division: a title height of 18 adds 4, not 4.5.
                    dTotalHeight += rowHeight2 / 4;
                }
                // Reset on every measure. If the group's rows are skipped, it and
                // dThisValueSecondColumn stay at float.MinValue; their sum is then negative, so
                // only the group's title affects the width.
                ResultMatrix.FirstColumnWidth = float.MinValue;
                float dThisMaxRowFirstColumn = float.MinValue, dThisValueSecondColumn = float.MinValue;
                // A group whose rows match the next group's values contributes only its title, so
                // identical values are measured and counted once.
                if (!IsSameAsNext(i))
                {
                    List<ResultRow> ResultRows = ResultMatrix.Rows;
                    int totalRowCount = 0;
                    for (int i2 = 0; i2 < ResultRows.Count; i2++)
                    {
                        ResultRow TableRow = ResultRows[i2];
                        string[] Chunk = TableRow.Title.Split(new string[] { System.Environment.NewLine, "\n\r", "\n", "\r" }, StringSplitOptions.None);
                        for (int i3 = 0; i3 < Chunk.Length; i3++)
                        {
                            float _tempLen = engine.MeasureString(Chunk[i3], m_dataRowRenderFont).Width;
                            if (dThisMaxRowFirstColumn < _tempLen)
                            {
                                dThisMaxRowFirstColumn = _tempLen;
                            }
                        }
                        // The row needs at least as many lines as its title; a value with more
                        // lines raises the count.
                        int rowCount = Chunk.Length;
                        float MyMaxLen = 0;
                        for (int i4 = 0; i4 < TableRow.Values.Count; i4++)
                        {
                            // Null values add no width and no lines.
                            if (TableRow.Values[i4] != null)
                            {
                                MyMaxLen += engine.MeasureString(TableRow.Values[i4], m_dataRowRenderFont).Width + 4;
                                int TempRowCount = TableRow.Values[i4].Split(new string[] { System.Environment.NewLine, "\n\r", "\n", "\r" }, StringSplitOptions.None).Length;
                                if (rowCount < TempRowCount)
                                {
                                    rowCount = TempRowCount;
                                }
                            }
                        }
                        // Example: title "A" with values "1\n2" and "3" needs 2 lines; at a row
                        // height of 16 that is 32.
                        ResultMatrix.Rows[i2].Height = rowCount * rowHeight;
                        // dThisValueSecondColumn is a running maximum over the group's rows so
                        // far, so a row's ValueWidth covers itself and earlier rows only.
                        // ValueWidth is only ever raised, so a row kept by SetResult keeps its
                        // widest width from earlier measures.
                        if (dThisValueSecondColumn < MyMaxLen)
                        {
                            dThisValueSecondColumn = MyMaxLen;
                        }
                        if (ResultMatrix.Rows[i2].ValueWidth < dThisValueSecondColumn)
                        {
                            ResultMatrix.Rows[i2].ValueWidth = dThisValueSecondColumn;
                        }
                        totalRowCount += rowCount;
                    }
                    dTotalHeight += rowHeight * totalRowCount;
                }
                // Two pixels of spacing per group, skipped rows included.
                dTotalHeight += 2;
                if (ResultMatrix.FirstColumnWidth < dThisMaxRowFirstColumn)
                {
                    ResultMatrix.FirstColumnWidth = dThisMaxRowFirstColumn;
                }
                // A group's width candidate is first column + second column + 4.
                if (dMaxTableLen < ResultMatrix.FirstColumnWidth + dThisValueSecondColumn + 4)
                {
                    dMaxTableLen = ResultMatrix.FirstColumnWidth + dThisValueSecondColumn + 4;
                }
            }
            float dMaxMaxLen = dMaxSecondColumnLen;
            if (dMaxMaxLen < dMaxTableLen)
            {
                dMaxMaxLen = dMaxTableLen;
            }
            // Example: widest title 80, first column 40, second 60 gives 104; with padding 2 + 2,
            // ValueOffset 12 and 4 the width is 124.
            m_size.Width = dMaxMaxLen + (float)(m_padding.Left + m_padding.Right) + ValueOffset + 4;
            // Unlike the text row layout, no extra 4 pixels are added to the height.
            m_size.Height = dTotalHeight + (float)(m_padding.Top + m_padding.Bottom);
        }

        /// <summary>
        /// True only when a next group exists, has the same row count, and each row pair has the
        /// same value count and equal value strings. Group titles and row titles are not compared,
        /// and the last group always yields false. Two adjacent groups with no rows yield true.
        /// </summary>
        internal bool IsSameAsNext(int index)
        {
            if (index < m_groups.Count - 1 && m_groups[index].Rows.Count == m_groups[index + 1].Rows.Count)
            {
                for (int i = 0; i < m_groups[index].Rows.Count; i++)
                {
                    if (m_groups[index].Rows[i].Values.Count == m_groups[index + 1].Rows[i].Values.Count)
                    {
                        for (int i2 = 0; i2 < m_groups[index].Rows[i].Values.Count; i2++)
                        {
                            if (m_groups[index].Rows[i].Values[i2] != m_groups[index + 1].Rows[i].Values[i2])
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
        /// The default border has width 2 but style None. The fonts are created in render form
        /// first and then converted to WPF fonts owned by this table. m_textRows is not created
        /// here, so it stays null until assigned.
        /// </summary>
        private void InitializeDefaults()
        {
            m_backGround = new Fill(this);
            ChartTools.SetColorAndUpdateColorWPF(ref this.m_backGround.m_color, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.DataCursorTableBack), ref this.m_backGround.m_colorUI);
            m_backGround.m_enumStyle = RectFillStyle.ColorOnly;
            m_backGround.m_enumGradientFillType = GradientFill.Solid;
            m_border = new Border(this);
            m_border.m_dWidth = 2;
            m_border.m_style = BorderType.None;
            ChartTools.SetColorAndUpdateColorWPF(ref this.m_border.m_color1, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.DataCursorTableBorder1), ref this.m_border.m_color1UI);
            ChartTools.SetColorAndUpdateColorWPF(ref this.m_border.m_color2, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.DataCursorTableBorder2), ref this.m_border.m_color2UI);
            m_padding = new System.Windows.Thickness(2);
            m_titleRenderFont = DefaultFonts.Create(FontUsage.DataCursorResultTableTitle);
            m_titleFont = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_titleRenderFont, this);
            m_dataRowRenderFont = DefaultFonts.Create(FontUsage.DataCursorResultTableRow);
            m_dataRowFont = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_dataRowRenderFont, this);
            m_groups = new List<ResultGroup>();
            ChartTools.SetColorAndUpdateColorWPF(ref this.m_textColor, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.DataCursorTableText), ref this.m_textColorUI);
            this.UpdateDefaults();
        }

        private void UpdateDefaults()
        {
        }

        /// <summary>
        /// Only an engine change frees the background's draw data; other reasons are ignored.
        /// </summary>
        internal void HandleDeviceEvent(global::ElvaRo.Common.InternalEnums.FreeDrawDataReason kind)
        {
            if (kind == global::ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged)
            {
                m_backGround.FreeDrawData();
            }
        }

        /// <summary>
        /// Releases the result table's resources.
        /// </summary>
        /// <param name="disposing">Value indicating have the Dispose method been called by user or runtime.</param>
        protected override void Dispose(bool disposing)
        {
            // Owned members are disposed only on an explicit dispose, but the fields are cleared
            // either way. After this, m_groups is null, so SetResult, Measure and ClearResults
            // must not be called.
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
            m_groups.Clear();
            this.m_groups = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Restores non-serialized state. Results are not persisted, so an empty group list is
        /// created. Render fonts and the render color are rebuilt from the serialized WPF values.
        /// m_textRows and m_size are not restored.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_groups = new List<ResultTable.ResultGroup>();
            m_titleRenderFont = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_titleFont);
            m_dataRowRenderFont = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_dataRowFont);
            m_textColor = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_textColorUI);

            UpdateDefaults();
        }

        /// <summary>
        /// Returns an empty string instead of the default type name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }
}
