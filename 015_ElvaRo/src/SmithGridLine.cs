/*
 * Represents one arc of a Smith grid as a node in a tree of lines owned by a SmithGridLines
 * collection. Setting Value or EndPoint only raises dirty flags. Update later rebuilds the taweq
 * arc (radius and center in unit-chart coordinates), then the arc's end points and angles. Clip
 * then trims those against a viewport in view coordinates. Unclipped base angles and points are
 * stored apart, so each Clip call starts again from the full arc. A child must differ in kind from
 * its parent and is also registered in the owner's per-kind line lists.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Extensions;
using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using ChartPointFloat = ElvaRo.WPF.Charting.PointFloat;

internal class SmithGridLine
{
	/// <summary>
	/// Shared by all instances; every constructor call takes the next value as its Id.
	/// </summary>
	public static int s_counter;

	public int Id;

	public tawep Kind;

	public SmithGridLines Owner;

	public SmithGridLine Parent;

	public taweq Arc;

	public bool Clipped;

	public PointFloat ArcStart;

	public PointFloat BaseArcStart;

	public PointFloat ArcEnd;

	public PointFloat BaseArcEnd;

	public PointFloat AxisPoint;

	public PointFloat ClipPoint;

	public double LabelAngle;

	internal bool Processed;

	public GridOptionsRound GridOptions;

	public bool Visible = true;

	public string ValueStr = "";

	public List<SmithGridLine> Children = new List<SmithGridLine>();

	internal PointFloat Offset = new PointFloat(0f, 0f);

	public int Level = -1;

	/// <summary>
	/// NaN marks an end point that has not been set; CalculateEndPoints and the label-angle checks
	/// treat NaN as missing.
	/// </summary>
	private PointFloat m_endPoint = new PointFloat(float.NaN, float.NaN);

	private double m_value = double.NaN;

	private bool m_valueChanged = true;

	/// <summary>
	/// Both flags start true, so the first Update builds the arc and its geometry.
	/// </summary>
	private bool m_geometryChanged = true;

	/// <summary>
	/// A root line with no parent gets end point (1,0), a point that every arc built by
	/// CalculateCenter passes through.
	/// </summary>
	internal SmithGridLine(SmithGridLines owner, tawep kind, SmithGridLine parent, double value, int level)
	{
		Id = s_counter++;
		Owner = owner;
		Parent = parent;
		Kind = kind;
		Level = level;
		m_value = value;
		if (parent == null)
		{
			EndPoint = new PointFloat(1f, 0f);
		}
	}

	internal SmithGridLine(SmithGridLines owner, tawep kind, SmithGridLine parent = null, double value = double.NaN)
		: this(owner, kind, parent, value, -1)
	{
	}

	/// <summary>
	/// Copies the geometry and the dirty flags but not Children, GridOptions, ClipPoint or Clipped.
	/// The copy keeps the same Parent reference but is not added to that parent's Children.
	/// </summary>
	internal SmithGridLine(SmithGridLine source)
		: this(source.Owner, source.Kind, source.Parent, source.Value, source.Level)
	{
		BaseArcStart = source.BaseArcStart;
		ArcStart = source.ArcStart;
		BaseArcEnd = source.BaseArcEnd;
		ArcEnd = source.ArcEnd;
		AxisPoint = source.AxisPoint;
		LabelAngle = source.LabelAngle;
		EndPoint = source.EndPoint;
		ValueStr = source.ValueStr;
		Visible = source.Visible;
		Arc = source.Arc;
		m_geometryChanged = source.m_geometryChanged;
		m_valueChanged = source.m_valueChanged;
	}

	/// <summary>
	/// Only rbmft lines can be mirrored; any other kind raises ArgumentException. The copy is
	/// reflected across the X axis and is not attached to any parent.
	/// </summary>
	internal static SmithGridLine CreateMirrored(SmithGridLine source)
	{
		if (source.Kind != tawep.rbmft)
		{
			throw new ArgumentException(tawgm.rbqwg(44649));
		}
		SmithGridLine mirrored = new SmithGridLine(source);
		mirrored.Mirror();
		return mirrored;
	}

	/// <summary>
	/// Reflects the line across the X axis. Y coordinates of the center and points are negated, the
	/// radius sign flips, and each stored base angle a becomes 360 - a, so 30 becomes 330. Value is
	/// negated through its setter, which marks the line dirty when the value actually changes, so a
	/// later Update rebuilds the arc. The current angles and points are reset to the mirrored base
	/// values, which drops any earlier clipping.
	/// </summary>
	internal void Mirror()
	{
		Value *= -1.0;
		Arc.rbmfv = 360.0 - Arc.rbmfv;
		Arc.rbmfw = 360.0 - Arc.rbmfw;
		Arc.rbgsk.Y *= -1f;
		Arc.rbmfx *= -1.0;
		BaseArcStart.Y *= -1f;
		BaseArcEnd.Y *= -1f;
		m_endPoint.Y *= -1f;
		AxisPoint.Y *= -1f;
		LabelAngle = 360.0 - LabelAngle;
		Arc.rbmfu = Arc.rbmfv;
		Arc.EndAngle = Arc.rbmfw;
		ArcStart = BaseArcStart;
		ArcEnd = BaseArcEnd;
	}

	internal PointFloat EndPoint
	{
		get
		{
			return m_endPoint;
		}
		set
		{
			// Only a real change marks the geometry dirty, so assigning the same point again costs
			// no recalculation.
			if (m_endPoint != value)
			{
				m_endPoint = value;
				m_geometryChanged = true;
			}
		}
	}

	internal double Value
	{
		get
		{
			return m_value;
		}
		set
		{
			// Sets both flags, because a new value needs a new radius and center and, from them,
			// new end points and angles.
			if (m_value != value)
			{
				m_value = value;
				m_valueChanged = true;
				m_geometryChanged = true;
			}
		}
	}

	private void CreateArc()
	{
		// Without a view nothing is built. Update then returns early with the value flag still
		// set, so a later call retries.
		if (Owner.Axis.m_View == null)
		{
			return;
		}
		// The radius must be stored before CalculateCenter runs, because the center is read from
		// Arc.rbmfx.
		Arc = new taweq() { rbmfx = CalculateRadius(), rbmfu = 0.0, EndAngle = 0.0 };
		Arc.rbgsk = CalculateCenter();
	}

	/// <summary>
	/// Gives the radius on a unit chart (scale 1.0): NormRealToRad for rbmfu lines, NormImgToRad
	/// for all others.
	/// </summary>
	internal double CalculateRadius()
	{
		if (Kind == tawep.rbmfu)
		{
			return AxisSmithBase.NormRealToRad(Value, 1.0);
		}
		return AxisSmithBase.NormImgToRad(Value, 1.0);
	}

	/// <summary>
	/// Both kinds keep (1,0) on the circle. For rbmfu, radius r gives center (1 - r, 0); r = 0.25
	/// gives (0.75, 0), so the circle touches (1,0) and (0.5,0). Otherwise the center is (1, r), r
	/// above (1,0).
	/// </summary>
	internal PointFloat CalculateCenter()
	{
		if (Kind == tawep.rbmfu)
		{
			return new PointFloat((float)(1.0 - Arc.rbmfx), 0f);
		}
		return new PointFloat(1f, (float)Arc.rbmfx);
	}

	private void CalculateEndPoints()
	{
		PointFloat endPoint = EndPoint;
		if (Kind == tawep.rbmft)
		{
			// For rbmft lines the second end is AxisPoint, from anfgw at Value. Whichever end has
			// the larger Y becomes ArcStart.
			AxisPoint = global::ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(Owner.Axis.anfgw(new PointDouble(0.0, Value)));
			if (endPoint.IsNaN)
			{
				endPoint = new PointFloat(1f, 0f);
			}
			if (AxisPoint.Y > endPoint.Y)
			{
				ArcStart = AxisPoint;
				ArcEnd = endPoint;
			}
			else
			{
				ArcStart = endPoint;
				ArcEnd = AxisPoint;
			}
		}
		else if (!endPoint.IsNaN)
		{
			// For other kinds the arc runs from the end point to its reflection across the X axis,
			// so (0.3, 0.4) gives (0.3, -0.4). With a NaN end point the previous ArcStart and
			// ArcEnd stay.
			PointFloat mirrored = endPoint;
			ArcStart = mirrored;
			mirrored.Y -= 2f * endPoint.Y;
			ArcEnd = mirrored;
		}
		BaseArcStart = ArcStart;
		BaseArcEnd = ArcEnd;
	}

	private void CalculateAngles()
	{
		// Angles are measured from the arc center to the base points and converted from radians to
		// degrees.
		Arc.rbmfu = Extensions.RadToDeg(Arc.rbgsk.rbgwi(BaseArcStart, true));
		Arc.EndAngle = Extensions.RadToDeg(Arc.rbgsk.rbgwi(BaseArcEnd, true));
		// Equal angles mean the start and end coincide, as for a root rbmfu line whose end point
		// (1,0) reflects onto itself. Adding 360 then draws the full circle.
		if (Arc.rbmfu == Arc.EndAngle)
		{
			Arc.EndAngle += 360.0;
		}
		// The label goes at the start angle if AxisPoint lies above the end point, else at the end
		// angle. A NaN end point counts as Y = 0.
		if (AxisPoint.Y > (EndPoint.IsNaN ? 0f : EndPoint.Y))
		{
			LabelAngle = Arc.rbmfu;
		}
		else
		{
			LabelAngle = Arc.EndAngle;
		}
		// The unclipped angles are saved so Clip and Mirror can restore them.
		Arc.rbmfv = Arc.rbmfu;
		Arc.rbmfw = Arc.EndAngle;
	}

	/// <summary>
	/// Works in view coordinates, then converts the trimmed end points back to chart values. A
	/// viewport with zero width or height skips all trimming but still recomputes LabelAngle and
	/// sets Clipped.
	/// </summary>
	internal void Clip(RectangleRD viewport)
	{
		// For rbmfu the clip point is the far side of the circle on the X axis. The center 1 - r
		// minus r gives 1 - 2r, so r = 0.25 gives 0.5.
		ClipPoint = Kind == tawep.rbmfu ? new PointFloat(-2f * (float)Arc.rbmfx + 1f, 0f) : AxisPoint;
		if (viewport.Width > 0f && viewport.Height > 0f)
		{
			PointFloat center = Owner.Axis.m_View.UCValueToCoord(Arc.rbgsk, false);
			PointFloat clipPoint = Owner.Axis.m_View.UCValueToCoord(ClipPoint, false);
			// Converts the unit radius to view units by scaling it with the owner's Radius. Abs
			// covers negative radii such as mirrored arcs.
			double radius = Math.Abs(Owner.Radius * Arc.rbmfx);
			// Restores the unclipped arc, so repeated calls never trim an arc that is already
			// trimmed.
			Arc.rbmfu = Arc.rbmfv;
			Arc.EndAngle = Arc.rbmfw;
			ArcStart = BaseArcStart;
			ArcEnd = BaseArcEnd;
			PointFloat start = Owner.Axis.m_View.UCValueToCoord(ArcStart, false);
			PointFloat end = Owner.Axis.m_View.UCValueToCoord(ArcEnd, false);
			// Without viewport clipping, rbmft arcs are cut at the view point of (1,0): at the
			// start when the center lies above the X axis, else at the end. The ±360 adjustment
			// keeps the start angle below the end angle.
			if (!Owner.ClipToViewport)
			{
				if (Kind == tawep.rbmft)
				{
					PointFloat rightEdge = Owner.Axis.m_View.UCValueToCoord(new PointFloat(1f, 0f), false);
					if (Arc.rbgsk.Y > 0f)
					{
						start = rightEdge;
						Arc.rbmfu = 360.0 - Extensions.RadToDeg(center.rbgwi(start, true));
						if (Arc.rbmfu > Arc.EndAngle)
						{
							Arc.rbmfu -= 360.0;
						}
					}
					else
					{
						end = rightEdge;
						Arc.EndAngle = 360.0 - Extensions.RadToDeg(center.rbgwi(end, true));
						if (Arc.rbmfu > Arc.EndAngle)
						{
							Arc.EndAngle += 360.0;
						}
					}
				}
				Owner.Axis.m_View.CoordsToUCValue(ref start, false);
				Owner.Axis.m_View.CoordsToUCValue(ref end, false);
				ArcStart = start;
				ArcEnd = end;
			}
			// These tests are read only under ClipToViewport, where start and end are still in
			// view coordinates.
			bool startInside = viewport.Contains(start.X, start.Y);
			bool endInside = viewport.Contains(end.X, end.Y);
			bool clipPointInside = viewport.Contains(clipPoint.X, clipPoint.Y);
			// Reset on every call, so a line hidden earlier can reappear.
			Visible = true;
			if (Owner.ClipToViewport)
			{
				if (!startInside || !endInside || !clipPointInside)
				{
					List<PointFloat> intersections = global::ElvaRo.Common.InternalExtensions.InternalExtensions.CircleIntersections(viewport, center, radius, Arc.rbmfu, Arc.EndAngle);
					// Only arcs with an end outside are trimmed. No intersection hides the line.
					// One intersection replaces the outside end. Two intersections become the new
					// ends, with the larger angle taken as the start.
					if (!startInside || !endInside)
					{
						if (intersections.Count <= 0)
						{
							Visible = false;
						}
						else if (intersections.Count == 1)
						{
							if (startInside)
							{
								end = intersections[0];
								Arc.EndAngle = 360.0 - Extensions.RadToDeg(center.rbgwi(end, true));
							}
							else
							{
								start = intersections[0];
								Arc.rbmfu = 360.0 - Extensions.RadToDeg(center.rbgwi(start, true));
							}
						}
						else if (intersections.Count == 2)
						{
							double firstAngle = 360.0 - Extensions.RadToDeg(center.rbgwi(intersections[0], true));
							double secondAngle = 360.0 - Extensions.RadToDeg(center.rbgwi(intersections[1], true));
							if (firstAngle > secondAngle)
							{
								start = intersections[0];
								end = intersections[1];
								Arc.rbmfu = firstAngle;
								Arc.EndAngle = secondAngle;
							}
							else
							{
								end = intersections[0];
								start = intersections[1];
								Arc.EndAngle = firstAngle;
								Arc.rbmfu = secondAngle;
							}
						}
						Owner.Axis.m_View.CoordsToUCValue(ref start, false);
						Owner.Axis.m_View.CoordsToUCValue(ref end, false);
						ArcStart = start;
						ArcEnd = end;
					}
				}
			}
		}
		if (AxisPoint.Y > (EndPoint.IsNaN ? 0f : EndPoint.Y))
		{
			LabelAngle = Arc.rbmfu;
		}
		else
		{
			LabelAngle = Arc.EndAngle;
		}
		Clipped = true;
	}

	/// <summary>
	/// The child gets the kind returned by Inverse for this line's kind.
	/// </summary>
	internal SmithGridLine AddChild(double value, int level)
	{
		SmithGridLine child = new SmithGridLine(Owner, global::ElvaRo.Common.InternalExtensions.InternalExtensions.Inverse(Kind), this, value, level);
		AddChild(child);
		return child;
	}

	/// <summary>
	/// The child must differ in kind from this line. It is also appended to the owner's list for
	/// its kind, so owner Update processes it.
	/// </summary>
	internal void AddChild(SmithGridLine child)
	{
		if (child.Kind == Kind)
		{
			throw new ArgumentException(tawgm.rbqwg(44603));
		}
		child.Owner = Owner;
		child.Parent = this;
		Owner.AddLine(child);
		Children.Add(child);
	}

	internal SmithGridLine AddMirroredChild(SmithGridLine source)
	{
		SmithGridLine mirrored = CreateMirrored(source);
		AddChild(mirrored);
		return mirrored;
	}

	/// <summary>
	/// Returns, in view coordinates, the point where this line meets the inverse-kind line of the
	/// given value. Depending on kind, this line's Value fills one coordinate of the PointSmith and
	/// the argument fills the other. The PointSmith is disposed after conversion.
	/// </summary>
	internal ChartPointFloat PointAt(double value)
	{
		ChartPointFloat point;
		if (Kind == tawep.rbmfu)
		{
			using (PointSmith smithPoint = new PointSmith(Value, value, true, (IChartNode)null))
			{
				point = Owner.Axis.ValueToCoord(smithPoint, false);
			}
		}
		else
		{
			using (PointSmith smithPoint = new PointSmith(value, Value, true, (IChartNode)null))
			{
				point = Owner.Axis.ValueToCoord(smithPoint, false);
			}
		}
		return point;
	}

	/// <summary>
	/// Rebuilds lazily: the arc when the value changed, then the end points and angles when the
	/// geometry changed. The geometry steps need the arc, so they are skipped while no view exists.
	/// </summary>
	internal void Update()
	{
		if (m_valueChanged)
		{
			CreateArc();
			if (Owner.Axis.m_View == null)
			{
				return;
			}
			m_valueChanged = false;
			m_geometryChanged = true;
		}
		if (m_geometryChanged)
		{
			CalculateEndPoints();
			CalculateAngles();
			m_geometryChanged = false;
		}
	}
}
