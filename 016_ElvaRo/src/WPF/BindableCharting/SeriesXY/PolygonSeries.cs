/*
 * Draws an XY polygon series: a filled polygon with an optional border, taken from a Points
 * collection of data values. RebuildDrawData holds the data lock while it computes extents, closes
 * the outline and converts it to screen coordinates. It then builds the border lines and turns the
 * outline into a triangle list by ear clipping (Snip and InsideTriangle), first splitting
 * self-crossing outlines into simple loops when IntersectionsAllowed is set. Sweep page 0 keeps
 * its draw data in parallel paged lists chosen by GetActivePageIndex; any other sweep page uses
 * single "1" fields. Hit testing and the data cursor read that stored data, and the dependency
 * property callbacks mirror each value into an m_ field before invalidating the chart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.DataCursor;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using InternalEnums = ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using UIElementState = ElvaRo.WPF.BindableCharting.UserInteractiveObject.InteractionState;
	/// <summary>
	/// Triangle/Quadrilateral series
	/// </summary>
	[DescriptionAttribute("Polygon series. Points must be in clockwise order."),
	Serializable]
	public class PolygonSeries : SeriesBaseXY, IDataCursor<PointDouble2D>
	{
		/// <summary>
		/// Data values in data units, shared with the Points dependency property; RebuildDrawData
		/// reads at most m_iActualPointCount of them.
		/// </summary>
		internal PointDouble2DCollection m_aPoints;
		internal bool m_bAntialias;
		/// <summary>
		/// Mirror fields like this one are kept equal to their dependency property by the change
		/// callbacks, so rendering code reads them without GetValue.
		/// </summary>
		internal PolygonSeriesTitle m_title;
		/// <summary>
		/// Hides the base field of the same name; its default of true matches the
		/// BorderVisibleProperty default.
		/// </summary>
		internal new bool m_bBorderVisible = true;
		internal Fill m_fill;
		internal LineStyle m_lineStyle;
		/// <summary>
		/// Set only by BehindChanged; nothing else in this class reads it.
		/// </summary>
		internal bool m_bBehind;
		/// <summary>
		/// Picks which TriangulatePolygon overload CalculateTriangulation calls: the splitting one
		/// when true, the simple ear clipper when false.
		/// </summary>
		internal bool m_intersectionsAllowed;
		/// <summary>
		/// The WPF copy of the simple highlight colour; it is serialized, and OnDeserialized
		/// rebuilds m_colorSimpleHighlight from it.
		/// </summary>
		internal System.Windows.Media.Color m_colorSimpleHighlightUI;
		/// <summary>
		/// Reported while a triangulation conversion is in progress.
		/// </summary>
		[DescriptionAttribute("Triangulation conversion progress indication.")]
		public enum ConversionProgress
		{
			[DescriptionAttribute("Conversion is running.")]
			Running,
			[DescriptionAttribute("Conversion is done.")]
			Done
		}
		/// <summary>
		/// Extents and point count filled in by RebuildDrawData; StatDataValid stays false while
		/// they are being computed.
		/// </summary>
		[NonSerialized]
		internal LineSeriesStat m_stat;
		[NonSerialized]
		internal PointDouble2D[] m_aTriangulatedPoints;
		/// <summary>
		/// Render-engine copy of SimpleHighlightColor; the default of half-transparent white
		/// matches the property default.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_colorSimpleHighlight = ColorRD.FromArgb(128, ColorRD.White);
		/// <summary>
		/// Fields ending in 1 hold draw data for a sweep page other than 0; each rebuild on such a
		/// page replaces them.
		/// </summary>
		[NonSerialized]
		internal DrawData m_ddFillStencil1;
		[NonSerialized]
		internal DrawData m_ddBorder1;
		[NonSerialized]
		internal DrawData m_ddBorder1FillWidth1;
		[NonSerialized]
		internal DrawData m_ddLegendBoxIcon;
		[NonSerialized]
		internal DrawData m_ddLegendBoxIconBorder;
		/// <summary>
		/// Screen bounding box of the data on a sweep page other than 0, clipped to the graph;
		/// IsPositionOver uses it as a quick reject.
		/// </summary>
		[NonSerialized]
		internal RectangleRD m_rectFill1;
		/// <summary>
		/// Point count captured when Points was last assigned; RebuildDrawData and the data cursor
		/// return early while it is below 1.
		/// </summary>
		[NonSerialized]
		internal int m_iActualPointCount;
		internal bool m_bPointsCreatedByDesignerRandomizer;
		[NonSerialized]
		internal PointFloat m_pnCenterOfGravity;
		/// <summary>
		/// After RebuildDrawData this holds the triangle list, three points per triangle, not the
		/// outline, because CalculateTriangulation replaces it.
		/// </summary>
		[NonSerialized]
		internal PointFloat[] m_aCoords;
		/// <summary>
		/// Screen coordinates of the closed outline, whose last point repeats the first; border
		/// draw data and vertex snapping use it.
		/// </summary>
		[NonSerialized]
		internal PointFloat[] m_aCoordsEdges;
		/// <summary>
		/// Paged lists for sweep page 0: entry i of this list, m_ddBorder0, m_ddBorder0FillWidth1
		/// and m_rectFill0 all belong to the same X-axis range. GetActivePageIndex adds to all four
		/// together.
		/// </summary>
		[NonSerialized]
		internal List<PagedDrawData> m_ddFillStencil0 = new List<PagedDrawData>();
		[NonSerialized]
		internal List<PagedDrawData> m_ddBorder0 = new List<PagedDrawData>();
		[NonSerialized]
		internal List<PagedDrawData> m_ddBorder0FillWidth1 = new List<PagedDrawData>();
		/// <summary>
		/// Per-page screen bounding boxes, the page-0 counterpart of m_rectFill1.
		/// </summary>
		[NonSerialized]
		internal List<RectangleRD> m_rectFill0 = new List<RectangleRD>();
		/// <summary>
		/// Set to false during a rebuild and left false when a stack-limited series lies fully
		/// outside the axis ranges.
		/// </summary>
		[NonSerialized]
		internal bool m_bDataVisible = true;
		/// <summary>
		/// Smallest signed doubled area Snip accepts for an ear, so collinear or reversed vertex
		/// triples are rejected.
		/// </summary>
		[NonSerialized]
		private static float EPSILON = 1e-09f;
		/// <summary>
		/// Each registration below links a public property to a static callback that updates the
		/// matching m_ field.
		/// </summary>
		public static readonly System.Windows.DependencyProperty AntialiasProperty = System.Windows.DependencyProperty.Register("Antialias", typeof(bool), typeof(PolygonSeries), new PropertyMetadata(false, AntialiasChanged));
		public static readonly System.Windows.DependencyProperty TitleProperty = System.Windows.DependencyProperty.Register("Title", typeof(PolygonSeriesTitle), typeof(PolygonSeries), new PropertyMetadata(null, TitleChanged));
		public static readonly System.Windows.DependencyProperty FillProperty = System.Windows.DependencyProperty.Register("Fill", typeof(Fill), typeof(PolygonSeries), new PropertyMetadata(null, FillChanged));
		public static readonly System.Windows.DependencyProperty BorderProperty = System.Windows.DependencyProperty.Register("Border", typeof(LineStyle), typeof(PolygonSeries), new PropertyMetadata(null, BorderChanged));
		public static readonly System.Windows.DependencyProperty BorderVisibleProperty = System.Windows.DependencyProperty.Register("BorderVisible", typeof(bool), typeof(PolygonSeries), new PropertyMetadata(true, BorderVisibleChanged));
		public static readonly System.Windows.DependencyProperty PointsProperty = System.Windows.DependencyProperty.Register("Points", typeof(PointDouble2DCollection), typeof(PolygonSeries), new PropertyMetadata(null, PointsChanged));
		public static readonly System.Windows.DependencyProperty SimpleHighlightColorProperty = System.Windows.DependencyProperty.Register("SimpleHighlightColor", typeof(System.Windows.Media.Color), typeof(PolygonSeries), new PropertyMetadata(System.Windows.Media.Color.FromArgb(128, System.Windows.Media.Colors.White.R, System.Windows.Media.Colors.White.G, System.Windows.Media.Colors.White.B), SimpleHighlightColorChanged));
		public static readonly System.Windows.DependencyProperty BehindProperty = System.Windows.DependencyProperty.Register("Behind", typeof(bool), typeof(PolygonSeries), new PropertyMetadata(false, BehindChanged));
		public static readonly System.Windows.DependencyProperty StatisticsProperty = System.Windows.DependencyProperty.Register("Statistics", typeof(LineSeriesStat), typeof(PolygonSeries), new PropertyMetadata(new LineSeriesStat(), ReadOnlyChanged));
		public static readonly System.Windows.DependencyProperty IntersectionsAllowedProperty = System.Windows.DependencyProperty.Register("IntersectionsAllowed", typeof(bool), typeof(PolygonSeries), new PropertyMetadata(false, IntersectionsAllowedChanged));
		/// <summary>
		/// Registered through ChartNode's helper rather than DependencyProperty.Register directly.
		/// </summary>
		public static readonly System.Windows.DependencyProperty CursorTrackEnabledProperty = ChartNode.RegisterDependencyProperty<bool, PolygonSeries>("CursorTrackEnabled", true, CursorTrackEnabledChanged);

		#region Constructors
		/// <summary>
		/// Parameterless construction, used by CreateInstanceCore, leaves the owner and axes unset;
		/// RebuildDrawData returns early until the axes are assigned.
		/// </summary>
		public PolygonSeries()
		{
			Construct();
		}

		public PolygonSeries(Views.ViewXY.ViewXY owner, Axes.AxisX axisX, Axes.AxisY axisY)
			: base(owner)
		{
			// The axes are assigned before UpdateAxisIndexes runs so that it sees them.
			m_axisY = axisY;
			m_axisX = axisX;
			UpdateAxisIndexes(owner);
			Construct();
		}

		/// <inheritdoc></inheritdoc>
		protected override void Construct()
		{
			base.Construct();
			// Assigning Points runs PointsChanged, which subscribes to the new collection and
			// resets the point count through SetPoints.
			Points = new PointDouble2DCollection();
			CreateFill();
			CreateLineStyle();
			CreateTitle();
			// Statistics start invalid until the first RebuildDrawData fills them.
			m_stat.StatDataValid = false;
			// Sets both highlight colour copies from the default render colour before they are
			// written into the dependency properties.
			SetSimpleHighLightColor(m_colorSimpleHighlight.ToPlatColor());
			SetCurrentValue(StatisticsProperty, m_stat);
			SetCurrentValue(SimpleHighlightColorProperty, m_colorSimpleHighlightUI);
		}
		#endregion

		#region Dispose
		/// <inheritdoc></inheritdoc>
		protected override void Dispose(bool disposing)
		{
			// Child objects are disposed only on an explicit dispose; the references are cleared
			// in both cases.
			if (disposing)
			{
				if (m_title != null)
					m_title.Dispose();
				if (m_fill != null)
					m_fill.Dispose();
				if (m_lineStyle != null)
					m_lineStyle.Dispose();
			}
			// Dirty marks the triangulation for rebuilding if the series is drawn again.
			m_bTrianglesDirty = true;
			m_title = null;
			m_fill = null;
			m_lineStyle = null;
			m_aPoints = null;
			base.Dispose(disposing);
		}
		#endregion

		internal override bool IsTitleShownInLegendBox(out string titleText)
		{
			// The legend text comes from the title, while visibility in the legend comes from the
			// series flag.
			titleText = m_title.m_strTitleText;
			return m_bShowInLegendBox;
		}

		internal override ColorRD GetTitleTextColor()
		{
			return m_title.m_color;
		}

		/// <summary>
		/// Return true if added triangle is ok
		/// </summary>
		/// <param name="contour"></param>
		/// <param name="u"></param>
		/// <param name="v"></param>
		/// <param name="w"></param>
		/// <param name="n"></param>
		/// <param name="V"></param>
		/// <returns></returns>
		private static bool Snip(PointFloat[] contour, int u, int v, int w, int n, int[] V)
		{
			// A, B and C are the vertices at positions u, v and w of the index map V, not of the
			// contour itself.
			float xA = contour[V[u]].X;
			float yA = contour[V[u]].Y;

			float xB = contour[V[v]].X;
			float yB = contour[V[v]].Y;

			float xC = contour[V[w]].X;
			float yC = contour[V[w]].Y;

			// The doubled signed area of A, B and C must exceed EPSILON. For A(0,0), B(1,0),
			// C(0,1) it is 1·1 − 0·0 = 1, so the ear is convex; a value of zero or below means a
			// collinear or reflex corner and rejects the ear.
			if (EPSILON > (((xB - xA) * (yC - yA)) - ((yB - yA) * (xC - xA))))
				return false;

			// No remaining vertex may lie inside or on the candidate triangle, or clipping it
			// would cut across the polygon.
			for (int p = 0; p < n; ++p)
			{
				float xP = contour[V[p]].X;
				float yP = contour[V[p]].Y;
				// Vertices at the same position as a corner are skipped, so duplicated points do
				// not block their own ear.
				if ((xP == xA && yP == yA) || (xP == xB && yP == yB) || (xP == xC && yP == yC))
					continue;

				if (InsideTriangle(xA, yA, xB, yB, xC, yC, xP, yP))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Triangulates a polygon which may or may not contain edge intersections.
		/// </summary>
		/// <param name="contour">Polygon points</param>
		/// <param name="result">Triangulation result</param>
		/// <param name="bHole"></param>
		/// <param name="intersectionsAllowed">True/False</param>
		/// <returns>True/False</returns>
		internal static bool TriangulatePolygon(PointFloat[] contour, List<PointFloat> result, out bool bHole, bool intersectionsAllowed)
		{
			// Without intersections the outline goes straight to the simple ear clipper.
			if (!intersectionsAllowed)
				return TriangulatePolygon(contour, result, out bHole);

			//Split polygon into parts without intersections or holes.
			LinkedList<LinkedList<PointFloat>> polygons = new LinkedList<LinkedList<PointFloat>>();
			// The linked list lets intersection points be inserted in place while the edges are
			// being walked.
			LinkedList<PointFloat> points = new LinkedList<PointFloat>(contour);
			polygons.AddLast(points);
			// The appended copy of the first point makes the closing edge an ordinary edge of the
			// walk.
			points.AddLast(points.First.Value);		//Add first point to end of list to denote closed polygon
			LinkedListNode<PointFloat> node0 = points.First;
			LinkedListNode<PointFloat> node1 = node0.Next;
			// The outer loop takes each edge node0→node1 in turn, including edges shortened by
			// points already inserted.
			while (node1 != null)		//For all points in original polygon - add intersections to points. Node-1 == Node0 
			{
				// The inner loop starts two nodes ahead, so the edge next to node0→node1, which
				// shares node1, is never tested against it.
				LinkedListNode<PointFloat> node2 = node1.Next;
				LinkedListNode<PointFloat> node3 = node2?.Next;
				while (node3 != null)	//For all points in original polygon - find all intersections to from line (p0-p1) to (p1-p2)
				{
					if (MathRoutines.LineIntersection(node0.Value, node1.Value, node2.Value, node3.Value, out PointFloat intersection))
					{
						// A crossing at an endpoint of the current edge is not inserted, because
						// the point is already in the list.
						if (!node0.Value.EqualPosition(intersection) && !node1.Value.EqualPosition(intersection))
						{
							points.AddAfter(node0, intersection);
							// After an insertion the current edge ends at the new point, and the
							// remaining later edges are tested against this shorter edge.
							node1 = node0.Next;     //Skip intersection point. Next legpoint was previous leg-p0
						}
						// The same point is also inserted into the other edge, unless it lies on
						// that edge's endpoints, so each crossing appears twice in the list.
						if (!node2.Value.EqualPosition(intersection) && !node3.Value.EqualPosition(intersection))
						{
							points.AddAfter(node2, intersection);
						}
					}
					// Advancing to the old node3 skips any point just inserted after node2.
					node2 = node3;
					node3 = node2.Next;
				}
				node0 = node1;
				node1 = node0.Next;
			}

			//Split points list into many open polygons at points of intersection.
			LinkedList<LinkedList<PointFloat>> polygonsNoIntersect = new LinkedList<LinkedList<PointFloat>>();
			// Each pass takes the first queued list and walks its nodes. When a later node holds
			// an equal point, the nodes from the current one up to that repeat are moved into a
			// new list queued on polygons, and the walk continues from the repeat. This cuts the
			// loop between two visits of a crossing into a polygon of its own.
			do
			{
				LinkedList<PointFloat> polygonNoIntersectLocal = new LinkedList<PointFloat>();
				polygonsNoIntersect.AddLast(polygonNoIntersectLocal);
				// The node is taken before the list leaves the queue; the nodes keep their links,
				// so walking continues.
				LinkedListNode<PointFloat> node = polygons.First.Value.First;
				polygons.RemoveFirst();
				while (node != null)
				{
					for (LinkedListNode<PointFloat> node2 = node.Next; node2 != null; node2 = node2.Next)
					{
						if (node.Value.Equals(node2.Value))		//Intersection
						{
							LinkedList<PointFloat> polygonAfterIntersect = new LinkedList<PointFloat>();
							polygons.AddLast(polygonAfterIntersect);
							do
							{
								polygonAfterIntersect.AddLast(node.Value);
								node = node.Next;
							}
							while (!node.Value.Equals(node2.Value));
						}
					}
					// The repeat node, or any node with no repeat, stays in the current piece.
					polygonNoIntersectLocal.AddLast(node.Value);
					node = node.Next;
				}
			}
			while (0 < polygons.Count);

			bool retVal = true;     //Success
			// bHole starts true and stays true only if every piece reports counterClockWise;
			// retVal is false if any piece fails to triangulate.
			bHole = true;
			//Create list triangles from separate polygons.
			foreach (LinkedList<PointFloat> poly in polygonsNoIntersect)
			{
				PointFloat[] polyarray = new PointFloat[poly.Count];
				poly.CopyTo(polyarray, 0);
				List<PointFloat> inresultmerg = new List<PointFloat>();
				bool bHoleLocal = false;
				retVal &= TriangulatePolygon(polyarray, inresultmerg, out bHoleLocal);
				bHole &= bHoleLocal;
				// Triangles from all pieces are joined into one list of three points per triangle.
				result.AddRange(inresultmerg);
			}
			return retVal;
		}

		/// <summary>
		/// Triangulates a polygon without edge intersections
		/// </summary>
		/// <param name="contour">Polygon points</param>
		/// <param name="result">Triangulation result</param>
		/// <param name="counterClockWise">Polygon orientation direction</param>
		/// <returns>True/False</returns>
		internal static bool TriangulatePolygon(PointFloat[] contour, List<PointFloat> result, out bool counterClockWise)
		{
			int n = contour.Length;
			counterClockWise = false;
			// Fewer than three points cannot form a triangle; nothing is added to result.
			if (n < 3)
				return false;

			int[] V = new int[n];

			// V maps working positions to contour indices. When the area is positive it is the
			// identity; otherwise it is reversed, so the ear test in Snip always sees a positive
			// orientation. For n=4 the reversed map is 3,2,1,0.
			if (0d < ChartTools.CalcPolygonArea(contour))
			{
				counterClockWise = true;
				for (int v = 0; v < n; ++v)
					V[v] = v;
			}
			else
			{
				counterClockWise = false;
				for (int v = 0; v < n; ++v)
					V[v] = (n - 1) - v;
			}

			int nv = n;
			// count limits how many vertex triples are tried without finding an ear; it is reset
			// after each successful clip.
			int count = 2 * nv;
			int triangleCnt = 0;

			// The loop runs until two vertices remain. A simple polygon with n vertices yields n−2
			// triangles; a square gives 2 triangles, or 6 points in result.
			for (int v = nv - 1; 2 < nv;)
			{
				// After 2·nv tries with no ear the input is degenerate. With three vertices left,
				// success is still reported when the first and third coincide, so the last
				// triangle would have no area. Triangles added so far stay in result.
				if (0 >= count--)
				{
					Debug.Assert(false, "TriangulatePolygon generation failed due to last snip failure");
					if (nv == 3)
					{
						int u = V[0];
						int w = V[2];
						bool dupe = (contour[u].X == contour[w].X && contour[u].Y == contour[w].Y);
						return dupe;
					}
					return false;
				}

				// u2, v and w2 are three consecutive working positions, each wrapping to 0 past
				// the end. From v=nv−1 they become nv−1, 0, 1.
				int u2 = v;
				if (nv <= u2)
					u2 = 0;
				v = u2 + 1;
				if (nv <= v)
					v = 0;
				int w2 = v + 1;
				if (nv <= w2)
					w2 = 0;

				if (Snip(contour, u2, v, w2, nv, V))
				{
					int a = V[u2];
					int b = V[v];
					int c = V[w2];
					result.Add(contour[a]);
					result.Add(contour[b]);
					result.Add(contour[c]);
					++triangleCnt;
					// Removes the clipped middle vertex by shifting the later entries of V down
					// one place; the next search resumes at that position.
					int s = v;
					for (int t = v + 1; t < nv; ++t)
					{
						V[s] = V[t];
						++s;
					}
					--nv;
					count = 2 * nv;
				}
			}
			return true;
		}

		internal void RebuildDrawData(float fGraphSegmentTop, float fSegmentHeight, double xAxisMin, double xAxisMax, int sweepPageIndex, RectangleRD clipRect)
		{
			// Nothing is built without both axes, a chart with an XY view, at least one point, and
			// visibility.
			if (null == m_axisY || null == m_axisX || m_chart == null || null == m_chart.m_viewXY || m_iActualPointCount < 1 || !m_bVisible)
				return;

			double yAxisMin = m_axisY.m_dMinimum,
				yAxisMax = m_axisY.m_dMaximum;
			// The point data is read under the series data lock, so the points stay stable while
			// statistics and coordinates are built.
			lock (m_lockDataPoints)
			{
				m_stat.StatDataValid = false;
				#region Calculate Statistics
				double pointX, pointY;
				double xmin = double.MaxValue, xmax = double.MinValue;
				double ymin = double.MaxValue, ymax = double.MinValue;
				int arrayIndex;
				int actualPointCount = m_iActualPointCount;
				m_stat.PointCount = actualPointCount;
				// Only the first m_iActualPointCount entries are scanned, the count captured when
				// Points was assigned.
				for (arrayIndex = 0; arrayIndex < actualPointCount; arrayIndex++)
				{
					pointX = m_aPoints[arrayIndex].m_X;
					pointY = m_aPoints[arrayIndex].m_Y;

					if (pointY < ymin)
						ymin = pointY;
					if (ymax < pointY)
						ymax = pointY;
					if (pointX < xmin)
						xmin = pointX;
					if (xmax < pointX)
						xmax = pointX;
				}
				m_stat.XMin = xmin;
				m_stat.XMax = xmax;
				// The visible extents are set to the full data extents; no clipping to the axis
				// range takes place here.
				m_stat.VisibleYMax = ymax;
				m_stat.VisibleYMin = ymin;
				m_stat.VisibleXMin = xmin;
				m_stat.VisibleXMax = xmax;
				m_stat.StatDataValid = true;
				#endregion
				m_bDataVisible = false;

				// A series limited to its stack segment skips the rest of the build when its
				// bounding box lies entirely outside the X or Y axis range, leaving m_bDataVisible
				// false.
				if (m_bLimitYToStackSegment)
				{
					// Skip the whole data range if outside the X or Y axis range
					if (xmax < xAxisMin || xAxisMax < xmin ||
						ymax < yAxisMin || yAxisMax < ymin)
						return;
				}
				//! Store data about whether data is visible

				m_bDataVisible = true;
				// Build data points for drawing
				PointDouble2D[] aPoints = new PointDouble2D[actualPointCount];
				for (int i = 0; i < actualPointCount; i++)
					aPoints[i] = m_aPoints[i];

				#region Outline closed
				// The outline is closed by appending the first point when the last differs. A
				// triangle (0,0),(1,0),(0,1) becomes four points ending in (0,0), so the border is
				// drawn as a closed loop.
				if (aPoints[0].X != aPoints[actualPointCount - 1].X ||
					aPoints[0].Y != aPoints[actualPointCount - 1].Y)
				{
					var closingPoint = new PointDouble2D()
					{
						X = aPoints[0].X,
						Y = aPoints[0].Y
					};
					Array.Resize(ref aPoints, actualPointCount + 1);
					aPoints[actualPointCount] = closingPoint;
				}
				#endregion

				m_chart.m_viewXY.ValuesToCoords(sweepPageIndex, aPoints, fGraphSegmentTop, fSegmentHeight, xAxisMin, xAxisMax, m_axisX, m_axisY, ref m_aCoordsEdges);
				int datalength = m_aCoordsEdges.Length;
				// Called for every sweep page, so a page entry for the active X range exists even
				// when the data here goes to the "1" fields.
				int pageIndex = GetActivePageIndex();
				#region Border
				if (m_bBorderVisible)
				{
					int colorint = m_lineStyle.m_color.ToArgb();
					// The highlight colour applies only while the mouse interaction state is not
					// Normal. Simple highlight blends the line colour 50 percent toward the
					// default highlight gradient colour; any other mode blends toward the blink
					// colour and counts an active effect for the chart.
					if (m_mouseHighlight != Highlight.None && m_interactionState != UIElementState.Normal)
					{
						if (m_mouseHighlight == Highlight.Simple)
							colorint = m_lineStyle.m_color.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50.0).ToArgb();
						else
						{
							m_chart.m_iActiveEffectCount++;
							colorint = m_lineStyle.m_color.CalculateGradient(m_chart.m_colorBlinkGradient, 50.0).ToArgb();
						}
					}
					// Build border
					if (sweepPageIndex == 0)
					{
						// Two borders are built: one with the full line style, and one solid and
						// one pixel wide. Page 0 appends both to the active page; other pages
						// replace the single fields.
						DrawData dd = m_chart.m_rd.MakeLineDrawData(m_aCoordsEdges, false, (float)m_lineStyle.m_dWidth, (ElvaRo.RenderingDefinitions.LinePattern)m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, colorint, m_lineStyle.m_enumJointMitering, true);
						m_ddBorder0[pageIndex].AddDrawData(dd);
						dd = m_chart.m_rd.MakeLineDrawData(m_aCoordsEdges, false, 1, ElvaRo.RenderingDefinitions.LinePattern.Solid, m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, colorint, m_lineStyle.m_enumJointMitering, true);
						m_ddBorder0FillWidth1[pageIndex].AddDrawData(dd);
					}
					else
					{
						m_ddBorder1 = m_chart.m_rd.MakeLineDrawData(m_aCoordsEdges, false, (float)m_lineStyle.m_dWidth, (ElvaRo.RenderingDefinitions.LinePattern)m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, colorint, m_lineStyle.m_enumJointMitering, true);
						m_ddBorder1FillWidth1 = m_chart.m_rd.MakeLineDrawData(m_aCoordsEdges, false, 1, ElvaRo.RenderingDefinitions.LinePattern.Solid, m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, colorint, m_lineStyle.m_enumJointMitering, true);
					}
				}
				#endregion
				// Calculate screen bounds
				PointDouble2D[] tmp = { new PointDouble2D(xmin, ymin), new PointDouble2D(xmax, ymax) };
				PointFloat[] fillpoints = null;

				// The data bounding box corners are converted to screen coordinates. A reversed
				// axis can swap them, so Min and Abs rebuild a rectangle with positive size.
				m_chart.m_viewXY.ValuesToCoords(sweepPageIndex, tmp, fGraphSegmentTop, fSegmentHeight, xAxisMin, xAxisMax, m_axisX, m_axisY, ref fillpoints);

				if (sweepPageIndex == 0)	//Use rectangle to skip point in point-picking-test
				{
					RectangleRD rTmp = new RectangleRD(Math.Min(fillpoints[0].X, fillpoints[1].X),
						Math.Min(fillpoints[0].Y, fillpoints[1].Y),
						Math.Abs(fillpoints[1].X - fillpoints[0].X),
						Math.Abs(fillpoints[1].Y - fillpoints[0].Y));
					rTmp.Intersect(clipRect);
					m_rectFill0[pageIndex] = rTmp;
				}
				else
				{
					m_rectFill1 = new RectangleRD(Math.Min(fillpoints[0].X, fillpoints[1].X),
						Math.Min(fillpoints[0].Y, fillpoints[1].Y),
						Math.Abs(fillpoints[1].X - fillpoints[0].X),
						Math.Abs(fillpoints[1].Y - fillpoints[0].Y));
					m_rectFill1.Intersect(clipRect);
				}

				// Convert values to coords                
				m_chart.m_viewXY.ValuesToCoords(sweepPageIndex, m_aPoints, fGraphSegmentTop, fSegmentHeight, xAxisMin, xAxisMax, m_axisX, m_axisY, ref m_aCoords);
				if (m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.CenterOfGravity)
				{
					//Need the same end and start point to calculate center of gravity
					PointFloat[] pointsclosed = new PointFloat[m_aCoords.Length + 1];
					Array.Copy(m_aCoords, pointsclosed, m_aCoords.Length);
					pointsclosed[m_aCoords.Length] = pointsclosed[0];
					PointFloat center = ChartTools.CalcPolygonCenterOfGravity(pointsclosed);
					m_pnCenterOfGravity = new PointFloat(center.X, center.Y);		//Save value to property
				}
				// Turns m_aCoords into a triangle list, which MakeTriangleDrawData expects.
				CalculateTriangulation();
				#region Fill
				// Build fill (if regular series)
				if (sweepPageIndex == 0)
				{
					DrawData ddLocal = null;
					// One reversed axis mirrors the plot and flips the triangle winding; two
					// reversed axes cancel, hence the XOR. The fill is built in white.
					m_chart.m_rd.MakeTriangleDrawData(ref ddLocal, m_aCoords, ColorRD.White, m_axisY.m_bReversed ^ m_axisX.m_bReversed);
					m_ddFillStencil0[pageIndex].AddDrawData(ddLocal);
				}
				#endregion
				#region Fill
				// Build fill (if series has X sweep)
				else
				{
					m_chart.m_rd.MakeTriangleDrawData(ref m_ddFillStencil1, m_aCoords, ColorRD.White, m_axisY.m_bReversed ^ m_axisX.m_bReversed);
				}
				#endregion
			}
		}

		/// <summary>
		/// Gets minimum and maximum point values in specified X range
		/// </summary>
		/// <param name="dMin">Minimum Y-value</param>
		/// <param name="dMax">Maximum Y-value</param>
		/// <param name="dXRangeStart">X-axis range start</param>
		/// <param name="dXRangeEnd">X-axis range end</param>
		/// <param name="ignoreZeros">True/False</param>
		/// <returns>True/False</returns>
		internal bool GetMinMaxFromXRange(
			out double dMin, out double dMax,
			double dXRangeStart, double dXRangeEnd,
			bool ignoreZeros)
		{
			// Scans the whole collection, not just m_iActualPointCount entries. The X bounds are
			// inclusive, and the method always returns true.
			int count = m_aPoints.Count;
			dMin = double.MaxValue;
			dMax = double.MinValue;

			for (int i = 0; i < count; ++i)
			{
				if (dXRangeStart <= m_aPoints[i].m_X &&
					m_aPoints[i].m_X <= dXRangeEnd)
				{
					// With ignoreZeros set, points with Y exactly 0 add nothing to the range.
					if (ignoreZeros &&
						m_aPoints[i].m_Y == 0.0)
					{
						continue;
					}
					if (m_aPoints[i].m_Y < dMin)
						dMin = m_aPoints[i].m_Y;
					if (dMax < m_aPoints[i].m_Y)
						dMax = m_aPoints[i].m_Y;
				}
			}

			// When no point matches, dMin stays at double.MaxValue and dMax at double.MinValue, so
			// callers can detect an empty range by dMin > dMax.
			return true;
		}

		#region GetMinMaxValues
		/// <summary>
		/// Get minimum and maximum point values.
		/// </summary>
		/// <param name="xMin">Output: xMin Value</param>
		/// <param name="xMax">Output: xMax Value</param>
		/// <param name="yMin">Output: yMin Value</param>
		/// <param name="yMax">Output: yMax Value</param>
		/// <returns></returns>
		public bool GetMinMaxValues(out double xMin, out double xMax, out double yMin, out double yMax)
		{
			xMin = 0;
			xMax = 0;
			yMin = 0;
			yMax = 0;
			int pointCount = 0;
			pointCount = m_aPoints.Count;
			// An empty collection returns false with all four outputs at 0.
			if (pointCount < 1)
				return false;
			xMin = double.MaxValue;
			xMax = double.MinValue;
			yMin = double.MaxValue;
			yMax = double.MinValue;

			for (int i = 0; i < pointCount; i++)
			{
				if (m_aPoints[i].m_X < xMin)					xMin = m_aPoints[i].m_X;
				if (m_aPoints[i].m_X > xMax)					xMax = m_aPoints[i].m_X;
				if (m_aPoints[i].m_Y < yMin)					yMin = m_aPoints[i].m_Y;
				if (m_aPoints[i].m_Y > yMax)					yMax = m_aPoints[i].m_Y;
			}
			return true;
		}
		#endregion

		#region Clear
		///<inheritdoc></inheritdoc>
		public override void Clear()
		{
			// Clearing the points also frees all draw data, so no stale shapes are hit-tested or
			// drawn.
			m_aPoints.Clear();
			FreeDrawData(false);
		}
		#endregion
		#region FreeDrawData
		/// <summary>
		/// spi 0 frees the paged lists, after which GetActivePageIndex creates new pages; any other
		/// value frees the single sweep-page fields and empties their bounds.
		/// </summary>
		private void FreeDrawData(int spi)
		{
			if (spi == 0)
			{
				m_ddBorder0.DisposeAllAndClear();
				m_ddBorder0FillWidth1.DisposeAllAndClear();
				m_ddFillStencil0.DisposeAllAndClear();
				m_rectFill0.Clear();
			}
			else
			{
				DrawData.DisposeAndNull(ref m_ddBorder1);
				DrawData.DisposeAndNull(ref m_ddBorder1FillWidth1);
				DrawData.DisposeAndNull(ref m_ddFillStencil1);
				m_rectFill1 = RectangleRD.Empty;
			}
			if (m_fill != null)
				m_fill.FreeDrawData();
		}

		#region FreeDrawData
		/// <summary>
		/// Free any Draw Data created for this object.
		/// </summary>
		internal override void FreeDrawData(bool engineChanged = false)
		{
			// Frees base, title, both sweep variants and fill draw data; a later RebuildDrawData
			// recreates them.
			base.FreeDrawData(engineChanged);

			if (m_title != null)
				m_title.FreeDrawData();;
			FreeDrawData(0);
			FreeDrawData(1);

			if (m_fill != null)
				m_fill.FreeDrawData();
		}

		internal override void FreeLegendBoxIconData()
		{
			base.FreeLegendBoxIconData();
			DrawData.DisposeAndNull(ref m_ddLegendBoxIcon);
			DrawData.DisposeAndNull(ref m_ddLegendBoxIconBorder);
		}

		internal void FreeBitmapFillTexture()
		{
			// A negative texture handle means no texture is held, so nothing is disposed.
			if (0 <= m_fill.m_bitmapFill.m_texture)
				m_chart.DisposeTexture(ref m_fill.m_bitmapFill.m_texture);
		}
		#endregion
		#endregion
		#region ChildPropertyChanged
		/// <inheritdoc></inheritdoc>
		[Description("Child object property has changed.")]
		internal override void ChildPropertyChanged(
			object relayer,
			object source,
			uint flags,
			string param)
		{
			// A change in the border style or the title adds bit 32, the same 0x20 bit that
			// InvalidateData sends, and the change is forwarded with this series as relayer.
			if (source == m_lineStyle)
				flags = flags | 32;

			if (relayer == m_title)
				flags = flags | 32;
			base.ChildPropertyChanged(this, source, flags, param);
		}
		#endregion

		#region SetSubNodeOwners
		/// <inheritdoc></inheritdoc>
		[Description("Set subnode owners.")]
		internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
		{
			bool result = base.SetSubNodeOwners(ownerNode);
			// A missing title triggers Construct, which also assigns a new empty Points collection
			// and new fill and border objects; otherwise the existing title is re-owned.
			if (null == m_title)
			{
				Construct();
				result = true;
			}
			else
				result |= m_title.SetSubNodeOwners(this);

			if (m_fill != null)
				result |= m_fill.SetSubNodeOwners(this);
			if (m_lineStyle != null)
				result |= m_lineStyle.SetSubNodeOwners(this);
			return result;
		}
		#endregion

		#region Invalidate data
		/// <summary>
		/// Call just before the WPF PointCollection is to be changed.
		/// Method tells to <see cref="ElvaRo.WPF.BindableCharting.Views.ViewXY.ViewXY"/> invalidate renderer data.
		/// </summary>
		public override void InvalidateData()
		{
			// Marks the triangulation stale and raises the same 0x20 change as a child edit.
			m_bTrianglesDirty = true;
			ChildPropertyChanged(this, this, 0x20, "");    // Force min/max
		}

		[NonSerialized]
		private bool m_bTrianglesDirty = true;

		#endregion
		#region InteractiveDeviceStateChanged
		/// <inheritdoc></inheritdoc>
		internal override bool InteractiveDeviceStateChanged(
			UserInteractiveDeviceEventArgs eventArgs,
			UserInteractiveDeviceEventType eventType,
			Common.InternalEnums.PositionOverStatus positionOverStatus,
			bool dontAllowCursorChange,
			bool isOutsideGraphArea, bool isCursorInsideResizingMargin)
		{
			bool result = base.InteractiveDeviceStateChanged(eventArgs, eventType,
				positionOverStatus, dontAllowCursorChange, isOutsideGraphArea, isCursorInsideResizingMargin);
			// When the interaction state changes the draw data is dropped, so the next rebuild
			// uses the border highlight colours for the new state.
			if (m_enumPrevState != m_interactionState)
				FreeDrawData();
			return result;
		}
		#endregion

		#region IsPositionOver
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			if ((null == m_chart) || (null == m_chart.m_rd))
				return false;

			// Later comparisons are in pixels, so DIP input is converted first.
			if (useDIP)
				ConvertDIPsToPixels(ref x, ref y);

			// A stack-limited series accepts no point above or below its Y segment.
			if (m_bLimitYToStackSegment && m_axisY is AxisY yax)
			{
				yax.GetGraphSegmentTopAndHeight(out float top, out float height);
				if (y < top || (top + height) < y)
					return false;
			}

			// Being inside any page-0 bounding box skips the sweep-page box test; otherwise a
			// point outside m_rectFill1 is rejected before the costlier draw-data tests.
			bool proceed = true;
			if (m_rectFill0 != null)
			{
				foreach (var rf in m_rectFill0)
				{
					if (rf.X <= x && x <= rf.Right &&
						rf.Y <= y && y <= rf.Bottom)
					{
						proceed = false;
						break;
					}
				}
			}

			if (proceed)
			{
				if (x < m_rectFill1.Left || m_rectFill1.Right < x ||
					y < m_rectFill1.Top || m_rectFill1.Bottom < y)
				{
					return false;
				}
			}

			// The fill triangles are tested first, then the full-width borders; the one-pixel
			// borders are not tested.
			foreach (var dd in m_ddFillStencil0)
			{
				if (dd.IsPointInside(x, y, m_chart.m_rd))
					return true;
			}
			if (m_chart.m_rd.IsMouseOverDrawData(m_ddFillStencil1, x, y))
				return true;

			foreach (var dd in m_ddBorder0)
			{
				if (dd.IsPointInside(x, y, m_chart.m_rd))
					return true;
			}
			if (m_chart.m_rd.IsMouseOverDrawData(m_ddBorder1, x, y))
				return true;

			return false;
		}
		#endregion

		#region LoadFromCSV
		/// <summary>
		/// Load commad-separated values from CSV file
		/// </summary>
		/// <param name="file">Filename</param>
		/// <param name="separator">Separator char</param>
		/// <returns>True/False</returns>
		public override bool LoadFromCSV(
			string file,
			SeparatorCSV separator)
		{
			// Returns false without reading when the file cannot be accessed.
			if (!ChartTools.FileReadyForAccess(file))
				return false;

			char cValueSepar;
			char cDecimal;
			ChartTools.GetCSVSeparatorChars(separator, out cValueSepar, out cDecimal);

			var listPoints = new List<PointDouble2D>();

			ChartTools.CSVLoadHelperMethod func = delegate (string line)
			{
				string[] strXY = line.Split(cValueSepar);
				// Each line must split into exactly two fields, X and Y; otherwise the delegate
				// returns false for that line.
				if (strXY.Length != 2)
					return false;

				PointDouble2D pnt = new PointDouble2D();
				pnt.m_X = ParseDouble(strXY[0]);
				pnt.m_Y = ParseDouble(strXY[1]);
				listPoints.Add(pnt);
				return true;
			};
			bool bReadingOK;
			(bReadingOK, _) = ChartTools.LoadFromCSVHelper(file, separator, func);

			// The current points are replaced only after the whole file has been read
			// successfully; on failure they stay unchanged.
			if (bReadingOK)
			{
				Points.Clear();
				Points.AddRange(listPoints);
				return true;
			}
			return false;
		}
		#endregion
		#region SaveToCSV
		/// <summary>
		/// Save commad-separated values to CSV file
		/// </summary>
		/// <param name="file">Filename</param>
		/// <param name="separator">Separator char</param>
		/// <returns>True/False</returns>
		public override bool SaveToCSV(
			string file,
			SeparatorCSV separator)
		{
			bool result = false;
			// The file is deleted and then recreated, so the output never holds old content.
			ChartTools.DeleteFile(file);
			using (StreamWriter sw = System.IO.File.CreateText(file))
			{
				// Write points
				if (m_aPoints != null)
				{
					char cValueSepar;
					char cDecimal;
					PointDouble2D pnt;
					ChartTools.GetCSVSeparatorChars(separator, out cValueSepar, out cDecimal);
					// The header puts a separator after both X and Y, so it has one more separator
					// than each data line.
					sw.WriteLine("X" + cValueSepar.ToString() +
						 "Y" + cValueSepar.ToString());
					int iSize = m_aPoints.Count;
					for (int i = 0; i < iSize; i++)
					{
						pnt = m_aPoints[i];
						// Values are formatted with the decimal character that matches the chosen
						// separator, so the values do not clash with the separator.
						string str = string.Format(
							"{0}" + cValueSepar.ToString() + "{1}",
							ChartTools.FormatValueForCSV(pnt.m_X, cDecimal),
							ChartTools.FormatValueForCSV(pnt.m_Y, cDecimal));
						sw.WriteLine(str);
					}
				}
				result = true;
			}
			return result;
		}
		#endregion

		private void CalculateTriangulation()
		{
			// Returns without changes unless the triangles are marked dirty or when there are no
			// points.
			if (!m_bTrianglesDirty)
				return;
			if (m_aPoints == null)
				return;

			List<PointFloat> result = new List<PointFloat>();
			bool bHole;
			// The return value and orientation flag are not used; only the triangles in result are
			// kept.
			TriangulatePolygon(m_aCoords, result, out bHole, m_intersectionsAllowed);                    //Relative slow operation for free hand polygons
			// m_aCoords is replaced with the triangle list, three points per triangle.
			m_aCoords = result.ToArray();
		}

		/// <summary>
		/// Check if point is inside triangle. If point is on triangle edge, it is counted as inside.
		/// </summary>
		/// <param name="Ax">Triangle point</param>
		/// <param name="Ay">Triangle point</param>
		/// <param name="Bx">Triangle point</param>
		/// <param name="By">Triangle point</param>
		/// <param name="Cx">Triangle point</param>
		/// <param name="Cy">Triangle point</param>
		/// <param name="Px">Point to test</param>
		/// <param name="Py">Point to test</param>
		/// <returns></returns>
		private static bool InsideTriangle(double Ax, double Ay,
						   double Bx, double By,
						   double Cx, double Cy,
						   double Px, double Py)
		{
			// a, b and c are the triangle edge vectors, and ap, bp and cp are vectors from each
			// corner to P.
			double ax = Cx - Bx; double ay = Cy - By;
			double bx = Ax - Cx; double by = Ay - Cy;
			double cx = Bx - Ax; double cy = By - Ay;
			double apx = Px - Ax; double apy = Py - Ay;
			double bpx = Px - Bx; double bpy = Py - By;
			double cpx = Px - Cx; double cpy = Py - Cy;

			//determinant
			double aCROSSbp = ax * bpy - ay * bpx;
			double cCROSSap = bx * cpy - by * cpx;
			double bCROSScp = cx * apy - cy * apx;

			// P is inside or on an edge when all three cross products are non-negative, which
			// holds for triangles with positive orientation as Snip requires. For A(0,0), B(1,0),
			// C(0,1) and P(0.2,0.2) the products are 0.6, 0.2 and 0.2, so P is inside.
			return aCROSSbp >= 0.0 && cCROSSap >= 0.0 && bCROSScp >= 0.0;
		}

		internal int GetActivePageIndex()
		{
			int pageIndex = -1;

			// Looks for a page whose range contains the X axis's active range, checking the fill
			// list, then the border list, then the thin-border list.
			if (0 < m_ddFillStencil0.Count)
			{
				for (int i = 0; i < m_ddFillStencil0.Count; ++i)
				{
					if (m_ddFillStencil0[i].Contains(m_axisX.m_activeAxisRange))
					{
						pageIndex = i;
						break;
					}
				}
			}
			if (pageIndex < 0)
			{
				for (int i = 0; i < m_ddBorder0.Count; ++i)
				{
					if (m_ddBorder0[i].Contains(m_axisX.m_activeAxisRange))
					{
						pageIndex = i;
						break;
					}
				}
			}
			if (pageIndex < 0)
			{
				for (int i = 0; i < m_ddBorder0FillWidth1.Count; ++i)
				{
					if (m_ddBorder0FillWidth1[i].Contains(m_axisX.m_activeAxisRange))
					{
						pageIndex = i;
						break;
					}
				}
			}
			// With no match, a page is added to all four lists at once so they stay the same
			// length, and its index is returned.
			if (pageIndex < 0)
			{
				m_ddFillStencil0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
				m_ddBorder0FillWidth1.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
				m_ddBorder0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
				m_rectFill0.Add(default(RectangleRD));
				pageIndex = m_ddFillStencil0.Count - 1;
			}
			return pageIndex;
		}

		#region OnDeserialized
		/// <inheritdoc></inheritdoc>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Binary deserialization runs no constructor or field initializer, so non-serialized
			// state is rebuilt here: the highlight colour from its serialized UI copy, empty paged
			// lists, and dirty triangles.
			SetSimpleHighLightColor(m_colorSimpleHighlightUI);
			m_rectFill0 = new List<RectangleRD>();
			m_ddFillStencil0 = new List<PagedDrawData>();
			m_ddBorder0 = new List<PagedDrawData>();
			m_ddBorder0FillWidth1 = new List<PagedDrawData>();
			m_bTrianglesDirty = true;
			m_rectFill1 = default(RectangleRD);
		}
		#endregion

		internal override string GetTitleText()
		{
			if (m_title == null)
				return "";
			return m_title.m_strTitleText;
		}
		internal override ColorRD GetDataCursorLabelColor()
		{
			// The data cursor label uses the fill colour.
			return this.m_fill.m_color;
		}

		/// <summary>
		/// Three modes. Snapping returns the nearest outline vertex. Otherwise a position inside
		/// the polygon returns its own values at distance 0. Otherwise the closest point on the
		/// outline edges is searched. When nothing is found the values and screen coordinates are
		/// NaN.
		/// </summary>
		// IDataCursor takes the public PointFloat; the search (GetNearestDataPointRD) works in the engine's.
		PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(ElvaRo.WPF.BindableCharting.PointFloat pos, global::ElvaRo.WPF.BindableCharting.DataCursor.DataCursor cursor, out ElvaRo.WPF.BindableCharting.PointFloat screenCoordinates, out float distance)
		{
		    // Converts the cursor position to the engine's point type and converts the resulting
		    // screen coordinates back.
		    PointDouble2D value = GetNearestDataPointRD(pos.ToRenderingType(), cursor, out ElvaRo.RenderingDefinitions.PointFloat coord, out distance);
		    screenCoordinates = coord.ToChartType();
		    return value;
		}

		private PointDouble2D GetNearestDataPointRD(PointFloat refPos, DataCursor.DataCursor cursor, out PointFloat screenCoordinates, out float closestDistance)
		{
			#region Local vars
			// NaN values and screen coordinates mean nothing was found; they are returned
			// unchanged on every early exit.
			closestDistance = float.MaxValue;
			var pnt = new PointFloat(float.NaN, float.NaN);
			var retVal = new PointDouble2D(double.NaN, double.NaN);
			screenCoordinates = pnt;
			#endregion

			if (m_aCoords == null || !m_bVisible || m_iActualPointCount < 1)
				return retVal;

			// The axis range under the cursor X gives the graph rectangle for the search; with no
			// range nothing is found.
			int sweepPageIndex = m_axisX.GetSweepPageIndexFromCoordinate(refPos.X);
			AxisRange ar = m_axisX.GetAxisRangeOnPoint((int)(refPos.X), 0, sweepPageIndex);
			if (ar == null)
				return retVal;

			float distSmallest = float.MaxValue;
			int dpIndex = -1;

			var rectGraph = ar.DrawRectangle;
			// For a stack-limited series the rectangle is narrowed vertically to the series'
			// segment.
			if (m_bLimitYToStackSegment)
			{
				m_axisY.GetGraphSegmentTopAndHeight(out float top, out float height);
				rectGraph.Y = top;
				rectGraph.Height = height;
			}

			if (cursor.m_bSnapToNearestDataPoint)
			{
				// Snapping measures the distance to each outline vertex and keeps the closest one
				// and its index. For a limited series, vertices outside the segment are skipped.
				if (m_aCoordsEdges != null)
				{
					for (int j = 0; j < m_aCoordsEdges.Length; j++)
					{
						var dataPoint = m_aCoordsEdges[j];
						if (m_bLimitYToStackSegment && !rectGraph.Contains(dataPoint))
							continue;

						float dist = MathRoutines.RelativeDistanceOfPoints(refPos, dataPoint);
						if (dist < distSmallest)
						{
							distSmallest = dist;
							pnt.X = dataPoint.X;
							pnt.Y = dataPoint.Y;
							dpIndex = j;
						}
					}
				}
			}
			else if (MathRoutines.PointInsidePolygon(refPos, m_aCoords))
			{
				// Inside the polygon the cursor position itself is the result, with Y clamped into
				// the segment for a limited series and distance set to 0.
				m_axisX.CoordToValueNonDPI((int)refPos.X, out double xValue);
				double yValue;
				float yCoord = refPos.Y;

				if (m_bLimitYToStackSegment)
				{
					if (yCoord < rectGraph.Y)
						yCoord = rectGraph.Y;
					else if (rectGraph.Bottom < yCoord)
						yCoord = rectGraph.Bottom;
					m_axisY.CoordToValueNonDPI(yCoord, out yValue);
				}
				else
					m_axisY.CoordToValueNonDPI(refPos.Y, out yValue);

				retVal.m_X = xValue;
				retVal.m_Y = yValue;
				pnt.X = refPos.X;
				pnt.Y = yCoord;
				distSmallest = 0;
			}
			else if (m_aCoordsEdges != null)
			{
				// Figure out the search interval based on the received mousepoint position.
				PointFloat[] pt = new PointFloat[2];
				// Each outline edge p1→p2 is clipped to the graph rectangle, and the closest point
				// on it is updated through the shared helper with the edge's end indices.
				PointFloat p1 = m_aCoordsEdges[0];
				int i = 0;
				for (int j = 1; j < m_aCoordsEdges.Length; j++)
				{
					var p2 = m_aCoordsEdges[j];
					List<PointFloat> intersectPoints = this.CheckAndModifyLinePointsInsideGraphRectangle(p1, p2, rectGraph, ar, sweepPageIndex);
					List<PointFloat> originalPointStatusPts = new List<PointFloat>(m_aCoordsEdges.Length);
					if (intersectPoints != null && 0 < intersectPoints.Count)
						originalPointStatusPts.AddRange(intersectPoints);

					pt[0] = p1;
					pt[1] = p2;
					List<bool> status = GetOriginalPointStatusOfIntersectingPoints(originalPointStatusPts, pt);

					// Passed as -1 to fill the helper's time argument.
					long fakeTimeValue = -1;
					// Calculation the distance of each point in the search interval to mouse position. The point 'pnt' containing shortest distance to mouse position will be returned.
					this.UpdateIndexesAndDistanceToClosestPoint(originalPointStatusPts, status, p1.X, j - 1,
						1, p2.X, j, 1, refPos, ref pnt, ref fakeTimeValue, ref i, ref distSmallest);
					p1 = p2;
				}
			}

			if (distSmallest < float.MaxValue)
			{
				double xValue, yValue;
				// Only snapping sets dpIndex. The closing vertex of the outline has an index one
				// past the last point and maps back to point 0. For a three-point triangle, edge
				// index 3 gives point 0.
				if (0 <= dpIndex)
				{
					if (m_aPoints.Length <= dpIndex)
						dpIndex = 0;
					xValue = m_aPoints[dpIndex].m_X;
					yValue = m_aPoints[dpIndex].m_Y;
				}
				else
				{
					// Without a vertex index the value comes from converting the found screen
					// point back through both axes.
					m_axisX.CoordToValueNonDPI((int)pnt.X, out xValue);
					m_axisY.CoordToValueNonDPI(pnt.Y, out yValue);
				}
				retVal.m_X = xValue;
				retVal.m_Y = yValue;
				screenCoordinates = pnt;
			}

			return retVal;
		}

		public override string ToString()
		{
			return "";
		}

		#region Event handlers
		#region Antialias
		internal static void AntialiasChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PolygonSeries ps = (PolygonSeries)d;
			bool newValue = (bool)e.NewValue;
			// Each callback returns early when the mirrored field already holds the value. This
			// also stops the recursive call that occurs when a Create method writes its new object
			// back with SetCurrentValue.
			if (newValue == ps.m_bAntialias)
				return;
			ps.m_bAntialias = newValue;
			// Changes that affect the geometry or colours pass bit 32 to InvalidateChart; title,
			// fill, border object and Behind changes pass 0.
			ps.InvalidateChart(32u, null);
		}
		#endregion
		#region Title
		internal static void TitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PolygonSeries ps = (PolygonSeries)d;
			PolygonSeriesTitle newValue = (PolygonSeriesTitle)e.NewValue;
			if (ps.m_title == newValue)
				return;
			ps.SetTitle(newValue);
			ps.InvalidateChart(0u, null);
		}
		private void SetTitle(PolygonSeriesTitle value)
		{
			// The old title is disposed only if it differs from the new one. A null title is
			// replaced with a new default one, so m_title is not null after this call.
			if (null != m_title && m_title != value)
				m_title.Dispose();
			m_title = value;
			if (m_title != null)
				m_title.SetSubNodeOwners(this);
			else
				CreateTitle();
		}

		/// <inheritdoc></inheritdoc>
		protected override void CreateTitle()
		{
			base.CreateTitle();
			// Any existing title is disposed before it is replaced.
			if (m_title != null)
				m_title.Dispose();
			m_title = new PolygonSeriesTitle(this);
			m_title.m_shadow.SetSubNodeOwners(m_title);

			// The title is kept inside the graph margins by default, and the dependency property
			// is given the same value.
			m_title.m_bLimitInsideGraphMargins = true;
			m_title.SetCurrentValue(PolygonSeriesTitle.LimitInsideGraphMarginsProperty, m_title.m_bLimitInsideGraphMargins);

			// Writing back through SetCurrentValue runs TitleChanged, which returns early because
			// m_title already equals the value.
			SetCurrentValue(TitleProperty, m_title);
		}
		#endregion
		#region Fill
		internal static void FillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PolygonSeries ps = (PolygonSeries)d;
			Fill newValue = (Fill)e.NewValue;
			if (ps.m_fill == newValue)
				return;
			ps.SetFill(newValue);
			ps.InvalidateChart(0u, null);
		}
		private void SetFill(Fill value)
		{
			// A null fill is replaced with a new default, so m_fill is not null after this call.
			if (null != m_fill && m_fill != value)
				m_fill.Dispose();
			m_fill = value;
			if (m_fill != null)
				m_fill.SetSubNodeOwners(this);
			else
				CreateFill();
		}
		private void CreateFill()
		{
			if (null != m_fill)
				m_fill.Dispose();
			m_fill = new Fill(this);
			SetCurrentValue(FillProperty, m_fill);
		}
		#endregion
		#region Border
		internal static void BorderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PolygonSeries ps = (PolygonSeries)d;
			LineStyle newValue = (LineStyle)e.NewValue;
			if (ps.m_lineStyle == newValue)
				return;
			ps.SetBorder(newValue);
			ps.InvalidateChart(0u, null);
		}
		private void SetBorder(LineStyle value)
		{
			// A null border is replaced with the default style from CreateLineStyle.
			if (null != m_lineStyle && m_lineStyle != value)
				m_lineStyle.Dispose();
			m_lineStyle = value;
			if (m_lineStyle != null)
				m_lineStyle.SetSubNodeOwners(this);
			else
				CreateLineStyle();
		}
		private void CreateLineStyle()
		{
			if (null != m_lineStyle)
				m_lineStyle.Dispose();
			m_lineStyle = new LineStyle(this);
			// Default border: black, 2 pixels wide, normal antialiasing. Each value is also
			// written into the matching LineStyle dependency property so that both stay in sync.
			ChartTools.SetColorRD(ref m_lineStyle.m_color, ColorRD.Black, ref m_lineStyle.m_colorUI);
			m_lineStyle.m_dWidth = 2.0;
			m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
			m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, m_lineStyle.m_colorUI);
			m_lineStyle.SetCurrentValue(LineStyle.WidthProperty, m_lineStyle.m_dWidth);
			m_lineStyle.SetCurrentValue(LineStyle.AntiAliasingProperty, m_lineStyle.m_enumAntiAliasing);
			SetCurrentValue(BorderProperty, m_lineStyle);
		}
		#endregion
		#region BorderVisible
		internal static void BorderVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PolygonSeries ps = (PolygonSeries)d;
			bool newValue = (bool)e.NewValue;
			if (newValue == ps.m_bBorderVisible)
				return;
			ps.m_bBorderVisible = newValue;
			ps.InvalidateChart(32u, null);
		}
		#endregion
		#region IntersectionsAllowed
		internal static void IntersectionsAllowedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PolygonSeries ps = (PolygonSeries)d;
			bool newValue = (bool)e.NewValue;
			if (newValue == ps.m_intersectionsAllowed)
				return;
			ps.m_intersectionsAllowed = newValue;
			ps.InvalidateChart(32u, null);
		}
		#endregion
		#region Points
		internal static void PointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var ps = d as PolygonSeries;
			var oldValue = e.OldValue as PointDouble2DCollection;
			var newValue = e.NewValue as PointDouble2DCollection;
			// Nothing happens when both the old and new collections are null.
			if (newValue == null && oldValue == null)
				return;
			if (oldValue != newValue)
			{
				// The old collection loses its owner link and change subscription, and the new one
				// gains them, so collection edits reach only the current series.
				if (null != oldValue)
				{
					oldValue.m_ownerWeakReference.Target = null;
					oldValue.UnsubscribeFromCollectionChanged();
				}
				if (null != newValue)
				{
					newValue.m_ownerWeakReference.Target = ps;
					newValue.SubscribeToCollectionChanged();
				}
			}
			ps.SetPoints(newValue);
			// A collection with m_bIgnoreChangedCallback set is assigned without redrawing the
			// chart.
			if (newValue == null || !newValue.m_bIgnoreChangedCallback)
				ps.InvalidateChart(32u, null);
		}
		private void SetPoints(PointDouble2DCollection value)
		{
			// The count is taken when the collection is assigned; RebuildDrawData reads only this
			// many points.
			int count = value == null ? 0 : value.Count;
			m_aPoints = value;
			// New points need a new triangulation.
			m_bTrianglesDirty = true;
			m_iActualPointCount = count;
			m_bPointsCreatedByDesignerRandomizer = false;
			m_stat.PointCount = m_iActualPointCount;
		}
		#endregion
		#region SimpleHighlightColor
		internal static void SimpleHighlightColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PolygonSeries ps = (PolygonSeries)d;
			System.Windows.Media.Color newValue = (System.Windows.Media.Color)e.NewValue;
			if (ps.m_colorSimpleHighlightUI == newValue)
				return;
			ps.SetSimpleHighLightColor(newValue);
			ps.InvalidateChart(32u, null);
		}
		private void SetSimpleHighLightColor(System.Windows.Media.Color color)
		{
			// The WPF colour and its render-engine copy are always set together.
			m_colorSimpleHighlightUI = color;
			m_colorSimpleHighlight = m_colorSimpleHighlightUI.ToColorRD();
		}
		#endregion
		#region Behind
		internal static void BehindChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PolygonSeries ps = (PolygonSeries)d;
			bool newValue = (bool)e.NewValue;
			if (ps.m_bBehind == newValue)
				return;
			ps.m_bBehind = newValue;
			ps.InvalidateChart(0u, null);
		}
		#endregion
		#endregion

		#region Properties

		#region Antialias
		/// <summary>
		/// Gets or sets if antialias area is drawn<br></br>
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets if antialias area is drawn. This is a dependency property.")]
		public bool Antialias
		{
			get { return (bool)GetValue(AntialiasProperty); }
			set { SetValue(AntialiasProperty, value); }
		}
		#endregion
		#region Title
		/// <summary>
		/// Gets or sets series title<br></br>
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets series title. This is a dependency property.")]
		public PolygonSeriesTitle Title
		{
			get { return (PolygonSeriesTitle)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}
		#endregion
		#region Fill
		/// <summary>
		/// Gets or sets polygon fill<br></br>
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets polygon fill. This is a dependency property.")]
		public Fill Fill
		{
			get { return (Fill)GetValue(FillProperty); }
			set { SetValue(FillProperty, value); }
		}
		#endregion
		#region Border
		/// <summary>
		/// Gets or sets border style<br></br>
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets border style. This is a dependency property.")]
		public LineStyle Border
		{
			get { return (LineStyle)GetValue(BorderProperty); }
			set { SetValue(BorderProperty, value); }
		}
		#endregion
		#region BorderVisible
		/// <summary>
		/// Gets or sets if show border<br></br>
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets if show border. This is a dependency property.")]
		public bool BorderVisible
		{
			get { return (bool)GetValue(BorderVisibleProperty); }
			set { SetValue(BorderVisibleProperty, value); }
		}
		#endregion
		#region Points
		/// <summary>
		/// Gets or sets series points<br></br>
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets series points. This is a dependency property.")]
		public PointDouble2DCollection Points
		{
			get { return GetValue(PointsProperty) as PointDouble2DCollection; }
			set { SetValue(PointsProperty, value); }
		}
		#endregion
		#region SimpleHighlightColor
		/// <summary>
		/// Gets or sets simple highlight color when user interactive device over<br></br>
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets simple highlight color when user interactive device over. This is a dependency property.")]
		public System.Windows.Media.Color SimpleHighlightColor
		{
			get { return (System.Windows.Media.Color)GetValue(SimpleHighlightColorProperty); }
			set { SetValue(SimpleHighlightColorProperty, value); }
		}
		#endregion
		#region Behind
		/// <summary>
		/// Gets or sets if draw behind series<br></br>
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets if draw behind series. This is a dependency property.")]
		public bool Behind
		{
			get { return (bool)GetValue(BehindProperty); }
			set { SetValue(BehindProperty, value); }
		}
		#endregion
		#region Statistics
		/// <summary>
		/// Gets statistics of the series<br></br>
		/// This is a dependency property.
		/// </summary>
		[Description("Gets statistics of the series. This is a dependency property.")]
		public LineSeriesStat Statistics
		{
			// Read-only from code: there is no setter, and the value is set internally with
			// SetCurrentValue.
			get { return (LineSeriesStat)GetValue(StatisticsProperty); }
		}
		#endregion
		#region IntersectionsAllowed
		/// <summary>
		/// Intersections of poligon lines is allowed<br></br>
		/// This is a dependency property.
		/// </summary>
		[Description("Intersections of poligon lines is allowed.")]
		public bool IntersectionsAllowed
		{
			get { return (bool)GetValue(IntersectionsAllowedProperty); }
			set { SetValue(IntersectionsAllowedProperty, value); }
		}
		#endregion
		#region CursorTrackEnabled
		/// <summary>
		/// Cursor tracking enabled<br></br>
		/// This is a dependency property.
		/// </summary>
		[Description("Cursor tracking enabled. This is a dependency property.")]
		public bool CursorTrackEnabled
		{
			get { return (bool)GetValue(CursorTrackEnabledProperty); }
			set { SetValue(CursorTrackEnabledProperty, value); }
		}
		#endregion
		#endregion

		#region CreateInstanceCore
		/// <inheritdoc></inheritdoc>
		protected override System.Windows.Freezable CreateInstanceCore()
		{
			// Freezable cloning creates instances through the parameterless constructor.
			return new PolygonSeries();
		}
		#endregion
	}
}
