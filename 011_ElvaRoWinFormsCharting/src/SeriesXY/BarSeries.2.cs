/*
 * Keeps a bar series' values, each a location, a value and a text, in an array that is replaced as
 * a whole on add, delete or clear, with most of those changes made under m_lockValues. Construct
 * builds the fill, shadow, label style and title objects, and Refresh refreshes them or rebuilds
 * them when the shadow is missing. Hit tests and cursor tracking read bar rectangles from the
 * vertices manager, or from the clipped copy in m_listRectangles. Most changes to values or
 * appearance end with Invalidate, with a dimension that matches what changed. Values can be read
 * from and written to CSV files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingDefinitions.Server;
using ElvaRo.RenderingDefinitions.Server.Messages;
using System.Linq;
using System.ComponentModel;
using System.Drawing;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
	/// <summary>
	/// Bars series present the data as vertical column(s).
	/// </summary>
	[Serializable()]
	[Description("Bars series present the data as vertical column(s).")]
	public class BarSeries : SeriesBaseXY, IDataCursor<PointDouble2D>
	{
		#region Fields
		/// <summary>
		/// The render caches are not serialized; FreeDrawData releases both, Dispose releases the
		/// background cache and DisposeIconData releases the icon cache.
		/// </summary>
		[NonSerialized]
		internal RenderCache m_ccBackground;
		[NonSerialized]
		internal RenderCache m_ccBackgroundIcon;
		/// <summary>
		/// The values array starts empty, not null, so ValuesCount is 0 and AddValue can copy from
		/// it straight away.
		/// </summary>
		private const int ciValuesInitialSize = 0;
		/// <summary>
		/// This serialized copy of the border color is what OnDeserialized uses to rebuild
		/// m_colorBorder, which is not serialized.
		/// </summary>
		private System.Drawing.Color m_colorBorderUI;
		internal SeriesTitle m_title;
		internal Fill m_fill;
		internal BarLabelsStyle m_labelStyle;
		internal Shadow m_shadow;
		/// <summary>
		/// Cursor tracking uses the base level as the other end of each bar and snaps to it when it
		/// is closer to the mouse than the bar value is.
		/// </summary>
		internal double m_dBaseLevel;
		[NonSerialized]
		internal VerticesManager m_verticesManager;
		internal Fill m_fillLegendIcon;
		/// <summary>
		/// Cleared by the Values setter and after deserialization.
		/// </summary>
		internal bool m_bValuesCreatedByDesignerRandomizer;
		internal BarSeriesValue[] m_aValues = new BarSeriesValue[ciValuesInitialSize];
		/// <summary>
		/// Taken when m_aValues is replaced or changed in Clear, DeleteValue, DeleteValuesBeforeX,
		/// AddValue, SetValue and the Values setter; the getters, SortData and InvalidateData read
		/// or write without it.
		/// </summary>
		protected object m_lockValues = new object();
		/// <summary>
		/// The BorderWidth setter clamps this to the range 0 to 10.
		/// </summary>
		internal double m_dBorderWidth = 1d;
		/// <summary>
		/// The BarThickness setter keeps this at 1 or more.
		/// </summary>
		internal int m_iBarThickness = 40;
		[NonSerialized]
		private List<RectangleRD> m_listRectangles = new List<RectangleRD>();
		[NonSerialized]
		internal ColorRD m_colorBorder = ColorRD.FromArgb(128, ColorRD.Black);
		#endregion

		#region Constructors
		/// <summary>
		/// Constructs BarSeries.
		/// </summary>
		public BarSeries()
		{

			// Without a view, the axes stay unset until the series is attached elsewhere.
			Construct();
		}

		public BarSeries(ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY ownerView, AxisX axisX, AxisY axisY)
			: base(ownerView)
		{
			// The axes are assigned before Construct, so the sub-objects built there already see
			// them.
			m_axisY = axisY;
			m_axisX = axisX;
			SetOwnerView(ownerView);
			Construct();
		}

		/// <summary>
		/// Called by both constructors, and by Refresh when m_shadow is null.
		/// </summary>
		protected override void Construct()
		{
			base.Construct();

			m_verticesManager = new VerticesManager(this);
			// Derives the UI color from the default render color so that both border fields start
			// in step.
			m_colorBorderUI = m_colorBorder.ToColorUI();
			// Each Construct* helper except ConstructTitle disposes the object it replaces.
			ConstructFill();
			ConstructShadow();
			ConstructLabelStyle();
			ConstructTitle();
		}
		private void ConstructFill()
		{
			if (m_fill != null)
			{
				m_fill.Dispose();
			}
			m_fill = new Fill(this);
			// CalcGradientColors fills the render and UI color fields by ref from the default bar
			// color, both for the main color and for the gradient color.
			ChartTools.CalcGradientColors(ref m_fill.m_colorRD, DefaultColors.Bars.ToColorRD(), ref m_fill.m_colorUI);
			ChartTools.CalcGradientColors(ref m_fill.m_colorGradientRD, DefaultColors.Bars.ToColorRD(), ref m_fill.m_colorGradientUI);
		}
		private void ConstructShadow()
		{
			if (m_shadow != null)
			{
				m_shadow.Dispose();
			}
			m_shadow = new Shadow(this);
		}
		private void ConstructLabelStyle()
		{
			if (m_labelStyle != null)
			{
				m_labelStyle.Dispose();
			}

			m_labelStyle = new BarLabelsStyle(this);
		}
		private void ConstructTitle()
		{
			m_title = new SeriesTitle(this);
		}
		#endregion

		/// <summary>
		/// Releases the resources used by this component.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Sub-objects are disposed only when disposing is true, but their references are
			// cleared in either case.
			if (disposing)
			{
				if (m_ccBackground != null)
				{
					RenderCache.Dispose(ref m_ccBackground);
				}
				if (m_verticesManager != null)
				{
					m_verticesManager.Dispose();
				}
				if (m_shadow != null)
				{
					m_shadow.Dispose();
				}
				if (m_title != null)
				{
					m_title.Dispose();
				}
				if (m_fill != null)
				{
					m_fill.Dispose();
				}
				if (m_labelStyle != null)
				{
					m_labelStyle.Dispose();
				}
				if (m_fillLegendIcon != null)
				{
					m_fillLegendIcon.Dispose();
				}
			}
			// After this the values array is null, so members that read m_aValues.Length must not
			// be called on a disposed series.
			m_aValues = null;
			m_verticesManager = null;
			m_shadow = null;
			m_title = null;
			m_fill = null;
			m_labelStyle = null;
			m_fillLegendIcon = null;

			base.Dispose(disposing);
		}
		/// <summary>
		/// Rebuilds the state that is not serialized: a new vertices manager, an empty hit-test
		/// list and the render border color, taken from the serialized UI color.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized()]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			m_verticesManager = new VerticesManager(this);
			m_listRectangles = new System.Collections.Generic.List<RectangleRD>();
			m_bValuesCreatedByDesignerRandomizer = false;
			SetBorderColor(m_colorBorderUI);
		}

		#region Internal methods
		/// <summary>
		/// The legend text comes from the title; the return value is the show-in-legend flag.
		/// </summary>
		internal override bool GetLegendInfo(out String info)
		{
			info = this.m_title.m_strTitleText;

			return this.m_bShowInLegendBox;
		}
        internal override ColorRD GetLegendLineColor()
        {
			return this.m_title.m_colorRD;
		}
		internal override SeriesTitle GetNonDefaultLegendText()
		{
			return m_title;
		}
		/// <summary>
		/// Runs the base refresh first. A null shadow is taken to mean the sub-objects were never
		/// built, so Construct rebuilds them all and only the base result is returned. Otherwise
		/// the result is true if the base refresh or any sub-object's Refresh returned true.
		/// </summary>
		internal override bool Refresh(IChartNodeInt container)
		{
			bool b = base.Refresh(container);

			if (m_shadow == null)
			{
				Construct();
			}
			else
			{

				if (m_shadow != null)
				{
					b |= m_shadow.Refresh(this);
				}
				if (m_fill != null)
				{
					b |= m_fill.Refresh(this);
				}
				if (m_labelStyle != null)
				{
					b |= m_labelStyle.Refresh(this);
				}
				if (m_title != null)
				{
					b |= m_title.Refresh(this);
				}
			}
			return b;
		}
		#endregion
		#region Setters
		/// <summary>
		/// Disposes the current title before adopting the new one; a null argument is replaced by a
		/// new default title.
		/// </summary>
		private void SetTitle(SeriesTitle title)
		{
			if (m_title != null)
			{
				m_title.Dispose();
			}
			m_title = title;
			if (m_title != null)
			{
				m_title.Refresh(this);
			}
			else
			{
				ConstructTitle();
			}
		}
		/// <summary>
		/// The same-instance check stops the fill from being disposed when the property is set to
		/// its current value. A null argument makes ConstructFill build the default fill.
		/// </summary>
		private void SetFill(Fill fill)
		{
			if (m_fill == fill)
			{
				return;
			}
			if (m_fill != null)
			{
				m_fill.Dispose();
			}
			m_fill = fill;
			if (m_fill != null)
			{
				m_fill.Refresh(this);
			}
			else
			{
				ConstructFill();
			}
		}
		/// <summary>
		/// A null argument is replaced by a new default label style.
		/// </summary>
		private void SetLabelStyle(BarLabelsStyle barSeriesLabelStyle)
		{
			if (m_labelStyle != null)
			{
				m_labelStyle.Dispose();
			}
			m_labelStyle = barSeriesLabelStyle;

			if (m_labelStyle != null)
			{
				m_labelStyle.Refresh(this);
			}
			else
			{
				ConstructLabelStyle();
			}
		}
		/// <summary>
		/// A null argument is replaced by a new default shadow.
		/// </summary>
		private void SetShadow(Shadow shadow)
		{
			m_shadow = shadow;

			if (m_shadow != null)
			{
				m_shadow.Refresh(this);
			}
			else
			{
				ConstructShadow();
			}
		}
		/// <summary>
		/// Keeps the UI and render forms of the border color in step.
		/// </summary>
		private void SetBorderColor(Color bdrColor)
		{
			this.m_colorBorderUI = bdrColor;
			this.m_colorBorder = m_colorBorderUI.ToColorRD();
		}
		#endregion
		#region Methods

		/// <summary>
		/// Clears bar series
		/// </summary>
		public override void Clear()
		{
			// The values are replaced with an empty array rather than null, so the count and the
			// getters keep working. Invalidate is called outside the lock.
			lock (m_lockValues)
			{
				m_aValues = new BarSeriesValue[0];
			}

			Invalidate(this, this, InvalidateDimension.All);
		}
		/// <summary>
		/// Orders by Value only; Location and Text play no part.
		/// </summary>
		internal int Comparison_Ascending(BarSeriesValue value1, BarSeriesValue value2)
		{
			if (value1.Value < value2.Value)
			{
				return -1;
			}
			else if (value1.Value == value2.Value)
			{
				return 0;
			}
			return 1;
		}
		internal int Comparison_Descending(BarSeriesValue value1, BarSeriesValue value2)
		{
			if (value1.Value < value2.Value)
			{
				return 1;
			}
			else if (value1.Value == value2.Value)
			{
				return 0;
			}
			return -1;
		}
		/// <summary>
		/// Releases per-render data only: the title draw data, the vertices manager buffers, the
		/// hit-test rectangles and both render caches. The fill is marked invalid, and the values
		/// are left alone.
		/// </summary>
		internal override void FreeDrawData(bool force = false)
		{
			base.FreeDrawData(force);

			if (m_title != null)
			{
				m_title.FreeDrawData();
			}

			if (m_verticesManager != null)
			{
				m_verticesManager.CleanUp();
			}

			if (m_listRectangles != null)
			{
				m_listRectangles.Clear();
			}
			RenderCache.Dispose(ref m_ccBackground);
			RenderCache.Dispose(ref m_ccBackgroundIcon);
			if (m_fill != null)
			{
				m_fill.Invalidate();
			}
		}
		/// <summary>
		/// The legend icon fill is disposed and set to null, so a later icon render must create it
		/// again.
		/// </summary>
		internal override void DisposeIconData()
		{
			base.DisposeIconData();

			RenderCache.Dispose(ref m_ccBackgroundIcon);
			if (m_fillLegendIcon != null)
			{
				m_fillLegendIcon.Dispose();
			}
			m_fillLegendIcon = null;
		}
		/// <summary>
		/// Intersects each vertices-manager rectangle with the given one when that has a positive
		/// width, then appends it to m_listRectangles if the result still has a positive width.
		/// Entries accumulate until FreeDrawData clears the list.
		/// </summary>
		internal void AddImmidiateRenderingRectangle(RectangleRD rectangle)
		{
			if (m_verticesManager == null || m_verticesManager.m_listRectangles == null)
			{
				return;
			}

			foreach (RectangleRD r in m_verticesManager.m_listRectangles)
			{
				if (0 < rectangle.Width)
				{
					r.Intersect(rectangle);
				}
				if (0 < r.Width)
				{
					m_listRectangles.Add(r);
				}
			}
		}

		/// <summary>
		/// Returns true if the specified position overlaps with series' bars.
		/// </summary>
		/// <param name="x">Specified position X coordinate</param>
		/// <param name="y">Specified position Y coordinate</param>
		/// <param name="useDIP">If true then unscaled pixel coordinates are used. Otherwise scaled pixel coordinates</param>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			// The base test must pass before any bar rectangle is checked.
			if (!base.IsPositionOver(x, y, useDIP))
				return false;

			// Converts to scaled pixels so the point compares with the rectangle coordinates.
			if (useDIP)
				UserInteractiveObject.ToPixels(ref x, ref y);

			//check for bars
			if ((m_listRectangles != null) && (0 < m_listRectangles.Count))
			{
				foreach (RectangleRD r in m_listRectangles)
				{
					// The bounds are inclusive, so a point on the right or bottom edge counts as a
					// hit.
					if ((x >= r.X) && (x <= r.Right) && (y >= r.Y) && (y <= r.Bottom))
					{
						return true;
					}
				}
			}

			return false;
		}
		/// <summary>
		/// Returns true if the specified position overlaps with series' bars. Index of the bar position over is returned in valueIndex.
		/// </summary>
		/// <param name="x">Specified position X coordinate</param>
		/// <param name="y">Specified position Y coordinate</param>
		/// <param name="valueIndex">On return, index of the bar is stored here, if the position overlaps with series' bars.</param>
		/// <param name="useDIP">If this is true, specified coordinates are unscaled. Otherwise they are scaled.</param>
		public bool IsPositionOver(int x, int y, out int valueIndex, bool useDIP = false)
		{
			// Stays -1 on every path that returns false.
			valueIndex = -1;

			if (!base.IsPositionOver(x, y, useDIP))
				return false;

			if (useDIP)
				UserInteractiveObject.ToPixels(ref x, ref y);

			int index = 0;
			//check for bars
			if (m_verticesManager != null)
			{
				for (int i = 0; i < m_verticesManager.m_listRectangles.Count; i++)
				{
					RectangleRD r = m_verticesManager.m_listRectangles[i];
					if ((x >= r.X) && (x <= r.Right) && (y >= r.Y) && (y <= r.Bottom))
					{
						valueIndex = m_verticesManager.m_listIndices[i];
						return true;
					}
					index++;
				}
			}
			return false;
		}
		/// <summary>
		/// Gets the bar rectangles.
		/// </summary>
		public RectangleXY[] GetBarRectangles()
		{
			// Float coordinates are cast to int, which truncates toward zero: X 10.7 and width
			// 20.9 give 10 and 20. Returns null without a vertices manager and an empty array when
			// there are no rectangles.
			if (m_verticesManager != null)
			{
				RectangleXY[] r = new RectangleXY[m_verticesManager.m_listRectangles.Count];
				for (int i = 0; i < r.Length; i++)
				{
					r[i] = new RectangleXY((int)m_verticesManager.m_listRectangles[i].X, (int)m_verticesManager.m_listRectangles[i].Y,
						(int)m_verticesManager.m_listRectangles[i].Width, (int)m_verticesManager.m_listRectangles[i].Height);
				}
				return r;
			}
			return null;
		}
		/// <summary>
		/// Disposes and removes up to remBr vertex buffers, starting at index countBars. With 5
		/// buffers, countBars 2 and remBr 3, buffers 2, 3 and 4 are disposed and 2 remain. Callers
		/// must keep countBars plus the clamped count within the list.
		/// </summary>
		internal void DeleteContinuosBars(int countBars, int remBr)
		{
			int hh = remBr;
			if (m_verticesManager.m_listVBuffers.Count < remBr)
			{
				hh = m_verticesManager.m_listVBuffers.Count;
			}
			int k = countBars;
			for (int i = 0; i < hh; i++)
			{
				m_verticesManager.m_listVBuffers[k++].Dispose();
			}
			m_verticesManager.m_listVBuffers.RemoveRange(countBars, hh);
		}
		public override bool LoadFromCSV(string file, SeparatorCSV separator)
		{
			// Returns false at once if CheckLoading rejects the file.
			if (!ChartTools.CheckLoading(file)) return false;
			char fieldSeparator;
			char decimalSeparator;
			ChartTools.GetSeparators(separator, out fieldSeparator, out decimalSeparator);
			List<BarSeriesValue> l = new List<BarSeriesValue>();
			bool ok = ChartTools.ImportCsv(file, separator, delegate (string s)
				{
					string[] a = s.Split(fieldSeparator);
					// Each line must split into exactly three fields: location, value and text. A
					// text that contains the field separator gives more fields, and the line is
					// rejected.
					if (a.Length != 3) return false;

					BarSeriesValue bsv = new BarSeriesValue();
					bsv.Location = StringToDouble(a[0]);
					bsv.Value = StringToDouble(a[1]);
					bsv.Text = a[2];
					// Clears the cached rectangle and intersect marker on the new value.
					bsv.m_rectangle = RectangleRD.Empty;
					bsv.m_intersectX = -1;
					l.Add(bsv);
					return true;
				}
			   ).ok;
			if (ok)
			{
				// Assigned through the property, so the lock, the reset of the randomizer flag and
				// the full invalidation all apply. Nothing changes when the import fails.
				Values = l.ToArray();
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// Builds an array one shorter and copies the parts before and after the removed value.
		/// With length 5 and index 2, elements 0 and 1 are copied, then 3 and 4, giving four
		/// values. An index out of range returns false, but the chart is still invalidated when
		/// asked.
		/// </summary>
		public bool DeleteValue(int valueIndex, bool invalidateChart)
		{
			bool b = false;

			lock (m_lockValues)
			{
				if ((valueIndex >= 0) && (valueIndex < m_aValues.Length))
				{
					int length = m_aValues.Length - 1;
					BarSeriesValue[] newValues = new BarSeriesValue[length];
					Array.Copy(m_aValues, newValues, valueIndex);
					Array.Copy(m_aValues, valueIndex + 1, newValues, valueIndex, length - valueIndex);
					m_aValues = newValues;
					b = true;
				}
			}
			if (invalidateChart)
			{
				Invalidate(this, this, InvalidateDimension.All);
			}
			return b;
		}
		[Description("Values count stored in the Values array.")]
		public int ValuesCount
		{
			get
			{
				return m_aValues.Length;
			}
		}
		/// <summary>
		/// An index out of range gives 0, which cannot be told apart from a real location of 0; the
		/// same holds for GetYValue, and for GetText with "".
		/// </summary>
		public double GetXValue(int valueIndex)
		{
			if (valueIndex >= 0 && valueIndex < m_aValues.Length)
			{
				return m_aValues[valueIndex].Location;
			}
			return 0;
		}
		public double GetYValue(int valueIndex)
		{
			if (valueIndex >= 0 && valueIndex < m_aValues.Length)
			{
				return m_aValues[valueIndex].Value;
			}
			return 0;
		}
		public string GetText(int valueIndex)
		{
			if (valueIndex >= 0 && valueIndex < m_aValues.Length)
			{
				return m_aValues[valueIndex].Text;
			}
			return "";
		}
		/// <summary>
		/// Sorts data based on Y value.
		/// This only sorts the data in Values array.
		/// To have values order in descending (from left to right) use ascending=true. 
		/// </summary>
		/// <param name="ascending">If true, positive values are sorted in descending and negative values in ascending order.</param>
		public void SortData(bool ascending)
		{
			if ((m_aValues == null) || (m_aValues.Length < 1))
			{
				return;
			}
			// Zero counts as a positive value. Positives always come first, then negatives. For 3,
			// -1, 5, -4, 0 with ascending true, the positives sort to 5, 3, 0 and the negatives to
			// -4, -1, giving 5, 3, 0, -4, -1.
			int c = m_aValues.Length;
			List<BarSeriesValue> plusValues = new List<BarSeriesValue>(c);
			List<BarSeriesValue> minusValues = new List<BarSeriesValue>(c);
			for (int i = 0; i < c; i++)
			{
				if (m_aValues[i].Value < 0)
				{
					minusValues.Add(m_aValues[i]);
				}
				else
				{
					plusValues.Add(m_aValues[i]);
				}
			}
			if (ascending)
			{
				// List.Sort is not stable, so values that compare equal may change their relative
				// order.
				plusValues.Sort(Comparison_Descending);
				minusValues.Sort(Comparison_Ascending);
			}
			else
			{
				plusValues.Sort(Comparison_Ascending);
				minusValues.Sort(Comparison_Descending);
			}
			List<BarSeriesValue> temp = new List<BarSeriesValue>(c);
			temp.AddRange(plusValues);
			temp.AddRange(minusValues);
			// Only the array order changes: locations are kept and no invalidation is raised.
			m_aValues = temp.ToArray();
		}
		/// <summary>
		/// Counts only the leading run of values with Location below xValue and stops at the first
		/// that is not. With locations 1, 2, 5, 3 and x 4, two are dropped and 5, 3 remain. Nothing
		/// is invalidated and OldDataDropped is not raised.
		/// </summary>
		public void DeleteValuesBeforeX(double xValue)
		{
			lock (m_lockValues)
			{
				int l = m_aValues.Length;
				int del = 0;
				for (int i = 0; i < l; i++)
				{
					if ((m_aValues[i].Location < xValue))
					{
						del++;
					}
					else
					{
						break;
					}
				}
				BarSeriesValue[] temp = new BarSeriesValue[l - del];
				Array.Copy(m_aValues, del, temp, 0, l - del);
				m_aValues = temp;
			}
		}
		public override bool SaveToCSV(string file, SeparatorCSV separator)
		{
			bool b = false;
			// File.CreateText creates or overwrites the file. A null values array gives an empty
			// file and still returns true.
			ChartTools.CheckSaving(file);
			using (StreamWriter streamWriter = File.CreateText(file))
			{
				if (m_aValues != null)
				{
					char fieldSeparator, decimalSeparator;
					ChartTools.GetSeparators(separator, out fieldSeparator, out decimalSeparator);
					// Writes a header line first, then one line per value with numbers formatted
					// using the chosen decimal separator. Text is written as it is, unquoted.
					streamWriter.WriteLine("DateTime X" + fieldSeparator.ToString() + "DateTime Y" + fieldSeparator.ToString() + "Text");
					BarSeriesValue barValue;
					int l = m_aValues.Length;
					for (int i = 0; i < l; i++)
					{
						barValue = m_aValues[i];
						string line = string.Format("{0}" + fieldSeparator.ToString() + "{1}" + fieldSeparator.ToString() + "{2}",
							ChartTools.FormatNumber(barValue.Location, decimalSeparator),
							ChartTools.FormatNumber(barValue.Value, decimalSeparator),
							barValue.Text);
						streamWriter.WriteLine(line);
					}
				}
				b = true;
			}
			return b;
		}
		#endregion
		#region Events
		/// <summary>
		/// The delegate to use for handlers that receive the OldDataDropped event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the OldDataDropped event.")]
		public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedBarSeriesEventArgs e);
		/// <summary>
		/// The handler is copied to a local before the null check, so an unsubscribe between the
		/// check and the call cannot leave a null delegate to invoke.
		/// </summary>
		internal void InvokeOldDataDroppedEventHandler(double existingDataPointMinX, double droppedBeforeX)
		{
			OldDataDroppedEventHandler handler = OldDataDropped;
			if (handler != null)
			{
				OldDataDroppedBarSeriesEventArgs args = new OldDataDroppedBarSeriesEventArgs();
				args.DroppedBeforeX = droppedBeforeX;
				args.ExistingDataPointMinX = existingDataPointMinX;
				args.Series = this;
				handler(this, args);
			}
		}
		/// <summary>
		/// Occurs when old data points have been dropped.
		/// </summary>
		[Description("Occurs when old data points have been dropped.")]
		[field: NonSerialized]
		public event OldDataDroppedEventHandler OldDataDropped;
		#endregion
		/// <summary>
		/// string override.
		/// </summary>
		public override string ToString()
		{
			return "";
		}
		/// <summary>
		/// Grows the array by one on every call by copying it, so each add costs time in proportion
		/// to the count. Returns the new index, for example 3 when three values were already there.
		/// </summary>
		public int AddValue(double xValue, double yValue, string text, bool invalidateChart)
		{
			lock (m_lockValues)
			{
				int l = m_aValues.Length + 1;
				BarSeriesValue[] temp = new BarSeriesValue[l];
				Array.Copy(m_aValues, temp, m_aValues.Length);
				temp[l - 1].Location = xValue;
				temp[l - 1].Value = yValue;
				temp[l - 1].Text = text;
				m_aValues = temp;
			}
			if (invalidateChart)
			{
				Invalidate(this, this, InvalidateDimension.All);
			}
			return m_aValues.Length - 1;
		}
		/// <summary>
		/// Also resets the cached rectangle, so no stale rectangle stays attached to the changed
		/// value. An index out of range returns false.
		/// </summary>
		public bool SetValue(int valueIndex, double xValue, double yValue, string text, bool invalidateChart)
		{
			bool ok = false;

			lock (m_lockValues)
			{
				if ((valueIndex >= 0) && (valueIndex < m_aValues.Length))
				{
					m_aValues[valueIndex].Location = xValue;
					m_aValues[valueIndex].Value = yValue;
					m_aValues[valueIndex].Text = text;
					m_aValues[valueIndex].m_rectangle = RectangleRD.Empty;
					ok = true;
				}
			}
			if (invalidateChart)
			{
				Invalidate(this, this, InvalidateDimension.All);
			}
			return ok;
		}
		/// <summary>
		/// Clears every value's cached rectangle before the base invalidation.
		/// </summary>
		public override void InvalidateData()
		{
			for (int i = 0; i < m_aValues.Length; i++)
			{
				m_aValues[i].m_rectangle = RectangleRD.Empty;
			}
			base.InvalidateData();
		}
		#region internal members

		internal override string GetSeriesTitle()
		{
			if (m_title == null)
			{
				return "";
			}
			return m_title.m_strTitleText;
		}
		/// <summary>
		/// Returns the fill color, while GetLegendLineColor returns the title color.
		/// </summary>
		internal override ColorRD GetSeriesTitleColor()
		{
			return m_fill.m_colorRD;
		}
		#endregion
		#region data cursor
		/// <summary>
		/// Returns a NaN point when tracking is off, the series is hidden, there are no values or
		/// the mouse X has no lower value index. The result is also NaN when no axis interval is
		/// found at the mouse.
		/// </summary>
		PointDouble2D IDataCursor<PointDouble2D>.GetClosestPoint(PointFloat mouseLocation, DataCursor.DataCursor cursor, out PointFloat cursorScreenLocation, out float distance)
		{
			cursorScreenLocation = new PointFloat(float.NaN, float.NaN);
			distance = float.MaxValue;
			int l = (m_aValues == null) ? 0 : m_aValues.Length;
			int index = this.m_axisX.GetLowerIndexXValues(mouseLocation.X);
			PointDouble2D ret = new PointDouble2D(double.NaN, double.NaN);
			if ((!m_bEnableCursorTracking) || (!m_bVisible) || (m_aValues == null) || (l < 1) || (index < 0))
			{
				return ret;
			}
			AxisXInterval axisXInterval = this.m_axisX.GetInterval((int)mouseLocation.X, 0, index, true);
			if (axisXInterval == null)
			{
				return ret;
			}
			RectangleRD viewPlotArea = axisXInterval.m_axisXIndexInterval;

			// With stack segments, the plot area's vertical extent is replaced by the Y axis
			// segment's top and height, and the bar ends are clipped to it below.
			if (m_bLimitYToStackSegment)
			{
				float big;
				float small;
				this.m_axisY.GetGraphSegmentTopAndHeight(out big, out small);
				viewPlotArea.Y = big;
				viewPlotArea.Height = small;
			}
			float closestDistance = float.MaxValue;
			PointFloat closestPoint = new PointFloat(float.NaN, float.NaN);
			double mouseXvalue;
			m_axisX.GetValueFromScreenSpace((int)mouseLocation.X, out mouseXvalue, false);
			double mouseYvalue;
			m_axisY.GetValueFromScreenSpace(mouseLocation.Y, out mouseYvalue);
			bool isHorizontalBar = ((m_ownerView as ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY).m_barViewOptions.m_orientation == BarsOrientation.Horizontal);
			double yLocation = double.NaN;
			float currentDist = float.MaxValue;
			int currentIndex = -1;
			// Scans every bar whose span along the category direction contains the mouse, and
			// keeps the smallest squared pixel distance from the mouse to either end of the bar
			// across all bars.
			for (int i = 0; i < m_verticesManager.m_listRectangles.Count; i++)
			{
				RectangleRD r = m_verticesManager.m_listRectangles[i];
				if (isHorizontalBar)
				{
					if ((r.Top <= mouseLocation.Y) && (mouseLocation.Y <= r.Bottom))
					{
						float dist = r.Left - mouseLocation.X;
						dist *= dist;
						bool found = false;
						if (dist < currentDist)
						{
							currentDist = dist;
							found = true;
						}
						dist = r.Right - mouseLocation.X;
						dist *= dist;
						if (dist < currentDist)
						{
							currentDist = dist;
							found = true;
						}
						if (found)
						{
							currentIndex = i;
							// The bar's closer end in value terms becomes the cursor value: with
							// base 0, bar value 10 and mouse value 7, |7 - 0| = 7 is not below |7
							// - 10| = 3, so the cursor snaps to 10.
							if (Math.Abs(mouseXvalue - m_dBaseLevel) < Math.Abs(mouseXvalue - this.m_verticesManager.m_listYvalues[i]))
							{
								yLocation = m_dBaseLevel;
							}
							else
							{
								yLocation = this.m_verticesManager.m_listYvalues[i];
							}
							closestPoint.X = this.m_axisX.GetScreenPosFromValue(yLocation, false, null);
						}
					}
				}
				else
				{
					if ((r.Left <= mouseLocation.X) && (mouseLocation.X <= r.Right))
					{
						float brbt = r.Top;
						float brbb = r.Bottom;
						if (this.m_bLimitYToStackSegment)
						{
							if (brbt < viewPlotArea.Y)
							{
								brbt = viewPlotArea.Y;
							}
							if (viewPlotArea.Bottom < brbb)
							{
								brbb = viewPlotArea.Bottom;
							}
						}
						float dist = brbt - mouseLocation.Y;
						dist *= dist;
						bool found = false;
						if (dist < currentDist)
						{
							currentDist = dist;
							found = true;
						}
						dist = brbb - mouseLocation.Y;
						dist *= dist;
						if (dist < currentDist)
						{
							currentDist = dist;
							found = true;
						}
						if (found)
						{
							currentIndex = i;
							if (Math.Abs(mouseYvalue - m_dBaseLevel) < Math.Abs(mouseYvalue - this.m_verticesManager.m_listYvalues[i]))
							{
								yLocation = m_dBaseLevel;
							}
							else
							{
								yLocation = this.m_verticesManager.m_listYvalues[i];
							}
							closestPoint.Y = this.m_axisY.GetScreenPosFromValue(yLocation);
						}
					}
				}
			}
			// Vertical bars give the mouse X value together with the snapped value. Horizontal
			// bars put the snapped value in X and take Y from the mouse position.
			if ((0 <= currentIndex) && (currentDist < closestDistance))
			{
				closestDistance = currentDist;
				if (isHorizontalBar)
				{
					ret.X = yLocation;
					closestPoint.Y = mouseLocation.Y;
					double val;
					m_axisY.GetValueFromScreenSpace(closestPoint.Y, out val);
					ret.Y = val;
				}
				else
				{
					closestPoint.X = mouseLocation.X;
					ret.X = mouseXvalue;
					ret.Y = yLocation;
				}
			}
			cursorScreenLocation = closestPoint;
			return ret;
		}

		#endregion
		#region Properties
		[Description("Series title.")]
		public SeriesTitle Title
		{
			get
			{
				return m_title;
			}
			// A null title is replaced with a default title.
			set
			{
				SetTitle(value);
				Invalidate(this, this, InvalidateDimension.None);
			}
		}
		[Description("Fill.")]
		public Fill Fill
		{
			get
			{
				return m_fill;
			}
			set
			{
				SetFill(value);
				Invalidate(this, this, InvalidateDimension.FillColors);
			}
		}
		[Description("Bar labels style.")]
		public BarLabelsStyle LabelStyle
		{
			get
			{
				return m_labelStyle;
			}
			set
			{
				SetLabelStyle(value);
				Invalidate(this, this, InvalidateDimension.None);
			}
		}

		[DefaultValue((double)1)]
		[Description("Border width.")]
		public double BorderWidth
		{
			get
			{
				return m_dBorderWidth;
			}
			// Out-of-range widths are clamped rather than rejected: 12 becomes 10 and -1 becomes
			// 0.
			set
			{
				if (value < 0)
				{
					value = 0;
				}
				if (value > 10)
				{
					value = 10;
				}

				m_dBorderWidth = value;
				Invalidate(this, this, InvalidateDimension.FillColors);
			}
		}
		[Description("Border color.")]
		public System.Drawing.Color BorderColor
		{
			get
			{
				return m_colorBorderUI;
			}
			set
			{
				SetBorderColor(value);
				Invalidate(this, this, InvalidateDimension.FillColors);
			}
		}
		[Description("Shadow below the bar.")]
		public Shadow Shadow
		{
			get
			{
				return m_shadow;
			}
			set
			{
				SetShadow(value);
				Invalidate(this, this, InvalidateDimension.None);
			}
		}
		[Description("Series values.")]
		public BarSeriesValue[] Values
		{

			get
			{
				return m_aValues;
			}
			// Stores the caller's array itself, so later edits to that array change the series
			// without any invalidation.
			set
			{
				lock (m_lockValues)
				{
					m_aValues = value;
				}
				m_bValuesCreatedByDesignerRandomizer = false;
				Invalidate(this, this, InvalidateDimension.All);
			}
		}
		[DefaultValue((int)40)]
		[Description("Bar thickness in pixels.")]
		public int BarThickness
		{
			get { return m_iBarThickness; }
			// Values below 1 become 1, so 0 gives a one-pixel bar.
			set
			{
				if (value < 1)
				{
					value = 1;
				}

				m_iBarThickness = value;
				Invalidate(this, this, InvalidateDimension.All);
			}
		}
		[DefaultValue(0)]
		[Description("Base level value.")]
		public double BaseLevel
		{
			get
			{
				return m_dBaseLevel;
			}
			set
			{
				m_dBaseLevel = value;
				Invalidate(this, this, InvalidateDimension.All);
			}
		}

		[DefaultValue(true)]
		[Description("Cursor tracking enabled.")]
		public bool CursorTrackEnabled
		{
			get
			{
				return m_bEnableCursorTracking;
			}
			// When this is false, GetClosestPoint returns a NaN point.
			set
			{
				m_bEnableCursorTracking = value;
				Invalidate(this, this, InvalidateDimension.None);
			}
		}
        #endregion
    }
}
