using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Placement state for one series label. Anchor and shown positions are in axis values and are
	/// turned into screen coordinates through the owning series' axes.
	/// </summary>
	[TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Description("Automatically positioned label item.")]
	internal class AutoItemLabel
	{
		/// <summary>
		/// Label text.
		/// </summary>
		[NonSerialized]
		internal SeriesLabel m_label;

		/// <summary>
		/// Series label belongs to.
		/// </summary>
		internal int m_iSeriesIndex;

		/// <summary>
		/// Exact anchor position for auto-placed label.
		/// </summary>
		internal PointDouble2D[] m_pointAnchor;

		/// <summary>
		/// X axis.
		/// </summary>
		internal AxisX m_axisX;

		/// <summary>
		/// Y axis.
		/// </summary>
		internal AxisY m_axisY;

		/// <summary>
		/// Exact actual anchor position given by user. (Used only for storing the actual anchor.)
		/// </summary>
		internal PointDouble2D m_point = new PointDouble2D(double.NaN, double.NaN);

		/// <summary>
		/// Exact position shown in graph.
		/// </summary>
		internal PointDouble2D m_pointShown = new PointDouble2D(double.NaN, double.NaN);

		/// <summary>
		/// Index into m_pointAnchor that selects the anchor currently in use.
		/// </summary>
		internal int m_iAnchorIndex;

		[NonSerialized]
		internal RenderingDefinitions.PointFloat[] m_ptsCoords;

		ViewXY m_viewXY;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="label">Label.</param>
		public AutoItemLabel(SeriesLabel label)
		{
			m_label = label;
			Init();
		}

		/// <summary>
		/// Init.
		/// </summary>
		internal void Init()
		{
			// Axes are taken only from XY series. For any other owner they stay null, and the
			// coordinate methods below would fail.
			if (m_label.OwnerSeries is SeriesBaseXY)
			{
				SeriesBaseXY ownerSeriesXY = m_label.OwnerSeries as SeriesBaseXY;
				m_axisX = ownerSeriesXY.m_axisX;
				m_axisY = ownerSeriesXY.m_axisY;
				if (m_axisX != null)
				{
					m_viewXY = m_axisX.m_viewOwner as ViewXY;
				}
			}
			else
			{
				m_axisX = null;
				m_axisY = null;
			}
		}

		/// <summary>
		/// 2D collision check with another AutoItemLabel.
		/// </summary>
		/// <param name="cmpAutoLabel">Label to compare with.</param>
		/// <returns>True, if collision occurs between auto labels</returns>
		internal bool Collides(AutoItemLabel cmpAutoLabel)
		{
			// Only the series types listed below provide a title. A label owned by any other type
			// never collides.
			TitleBase titleThis = null;
			TitleBase titleCmp = null;

			if (m_label.OwnerSeries is PointLineSeriesBase)
			{
				titleThis = (m_label.OwnerSeries as PointLineSeriesBase).m_title;
			}
			else if (m_label.OwnerSeries is BarSeries)
			{
				titleThis = (m_label.OwnerSeries as BarSeries).m_title;
			}
			else if (m_label.OwnerSeries is PolygonSeries)
			{
				titleThis = (m_label.OwnerSeries as PolygonSeries).m_title;
			}
			else if (m_label.OwnerSeries is ConstantLine)
			{
				titleThis = (m_label.OwnerSeries as ConstantLine).m_title;
			}
			else if (m_label.OwnerSeries is Band)
			{
				titleThis = (m_label.OwnerSeries as Band).m_title;
			}

			if (cmpAutoLabel.m_label.OwnerSeries is PointLineSeriesBase)
			{
				titleCmp = (cmpAutoLabel.m_label.OwnerSeries as PointLineSeriesBase).m_title;
			}
			else if (cmpAutoLabel.m_label.OwnerSeries is BarSeries)
			{
				titleCmp = (cmpAutoLabel.m_label.OwnerSeries as BarSeries).m_title;
			}
			else if (cmpAutoLabel.m_label.OwnerSeries is PolygonSeries)
			{
				titleCmp = (cmpAutoLabel.m_label.OwnerSeries as PolygonSeries).m_title;
			}
			else if (cmpAutoLabel.m_label.OwnerSeries is ConstantLine)
			{
				titleCmp = (cmpAutoLabel.m_label.OwnerSeries as ConstantLine).m_title;
			}
			else if (cmpAutoLabel.m_label.OwnerSeries is Band)
			{
				titleCmp = (cmpAutoLabel.m_label.OwnerSeries as Band).m_title;
			}

			if (titleCmp == null || titleThis == null) return false;

			PointFloat pointLeftThis = new PointFloat();
			pointLeftThis.X = m_axisX.ValueToCoord(m_pointShown.X, true);
			pointLeftThis.Y = m_axisY.ValueToCoordInverted(m_pointShown.Y);

			// Builds a box the size of the title, centered on the shown point. Example: a point at
			// (100, 50) with a 40 by 20 title gives a box from (80, 40) to (120, 60).
			RectangleRD rectLeftThis = new RectangleRD(
				(int)(pointLeftThis.X - titleThis.m_ptSize.Width / 2),
				(int)(pointLeftThis.Y - titleThis.m_ptSize.Height / 2),
				(int)titleThis.m_ptSize.Width,
				(int)titleThis.m_ptSize.Height);


			PointFloat pointLeftCmp = new PointFloat();
			pointLeftCmp.X = cmpAutoLabel.m_axisX.ValueToCoord(cmpAutoLabel.m_pointShown.X, true);
			pointLeftCmp.Y = cmpAutoLabel.m_axisY.ValueToCoordInverted(cmpAutoLabel.m_pointShown.Y);

			RectangleRD rectLeftCmp = new RectangleRD(
				(int)(pointLeftCmp.X - titleCmp.m_ptSize.Width / 2),
				(int)(pointLeftCmp.Y - titleCmp.m_ptSize.Height / 2),
				titleCmp.m_ptSize.Width,
				titleCmp.m_ptSize.Height);

			// Inclusive test, so boxes that only touch at an edge also count as colliding.
			return rectLeftThis.IntersectsWithInclusive(rectLeftCmp);
		}

		/// <summary>
		/// Reset.
		/// </summary>
		internal void Reset()
		{
			// Only the coordinate array is cleared under the lock on this instance. The remaining
			// fields are reset outside it.
			lock (this)
			{
				m_ptsCoords = null;
			}
			m_pointAnchor = null;
			// The shown point is reset to (0, 0), not to the NaN it starts with.
			m_pointShown = new PointDouble2D(0, 0);
			m_iAnchorIndex = 0;
		}

		/// <summary>
		/// Returns coordinate for auto label.
		/// </summary>
		/// <returns>Coordinate for auto label.</returns>
		internal RenderingDefinitions.PointFloat GetShownCoordForAutoLabel()
		{
			return new RenderingDefinitions.PointFloat(m_axisX.ValueToCoord(m_pointShown.X, true), m_axisY.ValueToCoordInverted(m_pointShown.Y));
		}

		/// <summary>
		/// Returns coordinate of passed anchor index for auto label.
		/// </summary>
		/// <param name="index">Anchor index.</param>
		/// <returns>Coordinate of passed anchor index for auto label.</returns>
		internal RenderingDefinitions.PointFloat GetAnchorCoordForAutoLabel(int index)
		{
			// With no anchors, MaxValue coordinates are returned so the point lies far outside any
			// drawing area. The index is not range-checked.
			if (m_pointAnchor == null) return new RenderingDefinitions.PointFloat(float.MaxValue, float.MaxValue);
			return new RenderingDefinitions.PointFloat(m_axisX.ValueToCoord(m_pointAnchor[index].X, true), m_axisY.ValueToCoordInverted(m_pointAnchor[index].Y));
		}
	}
}
