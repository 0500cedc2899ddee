/*
 * Builds and lays out the circle-and-arc grid of a Smith chart axis. axis_smith_grid_system keeps
 * one list of grid lines per line type (real in Lines[0], imaginary in Lines[1]) and three root
 * lines. Rebuild walks value by value, rounds each value to a label and hangs one new line of each
 * type onto a crossing line of the other type, so the lines form a parent/child tree. Each
 * axis_smith_grid caches its arc behind dirty flags: setting Value or AnchorPoint marks them,
 * Update recomputes geometry, then end points and angles, and Arrange fits the arc to a screen
 * rectangle. The system's Arrange runs Rebuild first, then updates and arranges every listed line
 * in parallel.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Extensions;
using Axes = ElvaRo.WPF.ChartingMVVM.Axes;
using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using ChartPointFloat = ElvaRo.WPF.ChartingMVVM.PointFloat;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith; // GridLineType, ArcDef (the grid tree below names them under scrambled names)
using ElvaRo.Common.InternalExtensions; // DistanceTo/AngleToPoint

/// <summary>
/// One grid line, either a circle of constant real value or an arc of constant imaginary value,
/// stored in unit-chart value space and linked into a tree where each child has the opposite line
/// type of its parent.
/// </summary>
internal class axis_smith_grid
{
    /// <summary>
    /// Shared by all instances; each constructor call takes the next number as its Id.
    /// </summary>
    public static int InstanceCount;
    public int Id;

    public GridLineType LineType;
    /// <summary>
    /// Owning grid system; supplies the axis, view, radius and clipping setting that every layout
    /// step reads.
    /// </summary>
    public axis_smith_grid_system Owner;

    /// <summary>
    /// Null for the three root lines, which also get the fixed anchor (1, 0) in the constructor.
    /// </summary>
    public axis_smith_grid Parent;
    /// <summary>
    /// ArcDef is a struct, so assigning Geometry copies it and the Mirror and Arrange edits touch
    /// only this line's arc.
    /// </summary>
    public ArcDef Geometry;

    public bool IsVisible = true;
    public string Title = "";

    public List<axis_smith_grid> Children = new List<axis_smith_grid>();

    public bool IsArranged;
    /// <summary>
    /// Base points are the unclipped ends computed by UpdateEndPoints; StartPoint and EndPoint are
    /// the ends after Arrange clips or extends the arc. OppositePoint is filled in by Arrange.
    /// </summary>
    public PointFloat StartPoint, BaseStartPoint, EndPoint, BaseEndPoint, EdgePoint, OppositePoint;
    public double LabelAngle;

    internal PointFloat LabelOffset = new PointFloat(0, 0);
    /// <summary>
    /// Nesting depth set by Rebuild (0 for roots, then 1, 2 and so on per pass); -1 when built
    /// without a level.
    /// </summary>
    public int Level = -1;
    internal bool IsMarked;

    /// <summary>
    /// NaN marks "no anchor yet"; UpdateEndPoints checks IsNaN to tell this case apart.
    /// </summary>
    private PointFloat m_anchorPoint = new PointFloat(float.NaN, float.NaN);

    #region internal properties
    /// <summary>
    /// Point where this line meets its parent. Changing it only marks the end points dirty, because
    /// the radius and centre depend on Value alone.
    /// </summary>
    internal PointFloat AnchorPoint
    {
        get { return m_anchorPoint; }
        set
        {
            if (m_anchorPoint != value)
            {
                m_anchorPoint = value;
                m_pointsDirty = true;
            }
        }
    }
    /// <summary>
    /// Set only for lines built from ExtraLines in GetExtraLines.
    /// </summary>
    public GridOptionsRound Options;
    #endregion

    private double m_value = double.NaN;
    /// <summary>
    /// A new value changes radius and centre, so both flags are set and the next Update redoes the
    /// whole chain. Because NaN never equals NaN, writing NaN over NaN still marks the line dirty.
    /// </summary>
    internal double Value
    {
        get { return m_value; }
        set
        {
            if (m_value != value)
            {
                m_value = value;
                m_geometryDirty = true;
                m_pointsDirty = true;
            }
        }
    }

    private bool m_geometryDirty = true;
    private bool m_pointsDirty = true;

    #region internal methods
    /// <summary>
    /// Writes m_value directly, so the dirty flags keep their initial true and the first Update
    /// computes everything.
    /// </summary>
    internal axis_smith_grid(axis_smith_grid_system owner, GridLineType lineType, axis_smith_grid parent, double value, int level)
    {
        this.Id = InstanceCount++;
        Owner = owner;
        Parent = parent;
        LineType = lineType;
        Level = level;
        this.m_value = value;

        if (parent == null)
        {
            this.AnchorPoint = new PointFloat(1, 0);
        }
    }
    /// <summary>
    /// Short form with level -1, used for lines that have no place in the level tree.
    /// </summary>
    internal axis_smith_grid(axis_smith_grid_system owner, GridLineType lineType, axis_smith_grid parent = null, double value = double.NaN) : this(owner, lineType, parent, value, -1)
    { }

    /// <summary>
    /// ArcDef is a struct, so the copy holds its own Geometry values and Mirror changes only
    /// the copy's.
    /// </summary>
    internal axis_smith_grid(axis_smith_grid line) : this(line.Owner, line.LineType, line.Parent, line.Value, line.Level)
    {
        // The chained constructor already gave root copies the anchor (1, 0); the copied
        // AnchorPoint below overwrites it.
        this.BaseStartPoint = line.BaseStartPoint;
        this.StartPoint = line.StartPoint;
        this.BaseEndPoint = line.BaseEndPoint;
        this.EndPoint = line.EndPoint;
        this.EdgePoint = line.EdgePoint;
        this.LabelAngle = line.LabelAngle;
        this.AnchorPoint = line.AnchorPoint;
        this.Title = line.Title;
        this.IsVisible = line.IsVisible;
        this.Geometry = line.Geometry;
        // The dirty flags are copied last because the AnchorPoint setter above may have set
        // m_pointsDirty; this restores the source's exact state.
        this.m_pointsDirty = line.m_pointsDirty;
        this.m_geometryDirty = line.m_geometryDirty;
    }
    /// <summary>
    /// Builds a copy of an imaginary-type line reflected across the real axis. Any other line type
    /// throws ArgumentException.
    /// </summary>
    internal static axis_smith_grid CreateMirrored(axis_smith_grid line)
    {
        if (line.LineType != GridLineType.Img)
        {
            throw new ArgumentException(jjkxj.mudtt(46183));
        }

        axis_smith_grid _new = new axis_smith_grid(line);
        _new.Mirror();

        return _new;
    }
    /// <summary>
    /// Reflects the line across the horizontal axis by negating Y values and radius and turning
    /// each angle a into 360 - a. For example, Value 0.5 with start angle 30 becomes Value -0.5
    /// with start angle 330.
    /// </summary>
    internal void Mirror()
    {
        // Goes through the Value setter, so both dirty flags are set again and a later Update
        // recomputes from the negated value.
        this.Value *= -1;
        this.Geometry.InitialStartAngle = 360 - this.Geometry.InitialStartAngle;
        this.Geometry.InitialEndAngle = 360 - this.Geometry.InitialEndAngle;

        this.Geometry.Center.Y *= -1;
        this.Geometry.Rad *= -1;

        this.BaseStartPoint.Y *= -1;
        this.BaseEndPoint.Y *= -1;

        // Written to the field, not the property, so the sign flip does not go through the
        // setter's change check.
        this.m_anchorPoint.Y *= -1;
        this.EdgePoint.Y *= -1;

        this.LabelAngle = 360 - this.LabelAngle;
        // Current angles and points are reset to the mirrored initial and base values, dropping
        // any clipping from an earlier Arrange.
        this.Geometry.StartAngle = this.Geometry.InitialStartAngle;
        this.Geometry.EndAngle = this.Geometry.InitialEndAngle;
        this.StartPoint = this.BaseStartPoint;
        this.EndPoint = this.BaseEndPoint;
    }

    /// <summary>
    /// Without a view the old Geometry is kept unchanged.
    /// </summary>
    private void UpdateGeometry()
    {
        if (this.Owner.Axis.m_View == null)
        {
            return;
        }

        this.Geometry = new ArcDef
        {
            Rad = GetRadius(),
            StartAngle = 0,
            EndAngle = 0,
        };
        // Set after the initializer because GetCenter reads Geometry.Rad, which must already hold
        // the new radius.
        this.Geometry.Center = GetCenter();
    }
    /// <summary>
    /// Radius depends only on Value and line type. The helper's second argument is 1, so the result
    /// is in unit-chart units.
    /// </summary>
    internal double GetRadius()
    {
        if (this.LineType == GridLineType.Real)
        {
            return Axes.AxisSmithBase.anfgt(this.Value, 1);
        }
        else
        {
            return Axes.AxisSmithBase.anfgs(this.Value, 1);
        }
    }
    /// <summary>
    /// Both centres put the circle through (1, 0). A real circle of radius 0.25 is centred at
    /// (0.75, 0), and an imaginary arc of radius 0.25 is centred at (1, 0.25).
    /// </summary>
    internal PointFloat GetCenter()
    {
        if (this.LineType == GridLineType.Real)
        {
            return new PointFloat((float)(1 - this.Geometry.Rad), 0);
        }
        else
        {
            return new PointFloat(1, (float)this.Geometry.Rad);
        }
    }

    /// <summary>
    /// Sets the base ends from the anchor. Imaginary arcs run between the anchor and their edge
    /// point, with the point of larger Y as the start. Real circles run from the anchor to its
    /// reflection across the X axis.
    /// </summary>
    private void UpdateEndPoints()
    {
        PointFloat cicenter = this.AnchorPoint;

        if (this.LineType == GridLineType.Img)
        {
            // Edge point is the unit-chart position of the normalized value (0, Value).
            this.EdgePoint = ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(this.Owner.Axis.NormValueToUCValue(new PointDouble(0, this.Value)));
            if (cicenter.IsNaN)
            {
                // Arcs without an anchor start at (1, 0), where every arc meets.
                cicenter = new PointFloat(1, 0);
            }

            if (this.EdgePoint.Y > cicenter.Y)
            {
                this.StartPoint = this.EdgePoint;
                this.EndPoint = cicenter;
            }
            else
            {
                this.StartPoint = cicenter;
                this.EndPoint = this.EdgePoint;
            }
        }
        else if (!cicenter.IsNaN)
        {
            PointFloat _t = cicenter;
            this.StartPoint = _t;
            // Reflects the anchor: (0.6, 0.4) gives an end point of (0.6, -0.4). For a root anchor
            // at (1, 0), start and end coincide.
            _t.Y -= 2 * cicenter.Y;
            this.EndPoint = _t;
        }

        this.BaseStartPoint = this.StartPoint;
        this.BaseEndPoint = this.EndPoint;
    }
    /// <summary>
    /// Turns the base ends into angles around the centre and saves them as the initial angles that
    /// Arrange and Mirror restore.
    /// </summary>
    private void UpdateAngles()
    {
        this.Geometry.StartAngle = this.Geometry.Center.AngleToPoint(this.BaseStartPoint, true).RadToDeg();
        this.Geometry.EndAngle = this.Geometry.Center.AngleToPoint(this.BaseEndPoint, true).RadToDeg();

        // Equal angles mean start and end coincide, as for a root circle anchored at (1, 0), so
        // the arc becomes a full 360-degree circle.
        if (this.Geometry.StartAngle == this.Geometry.EndAngle)
        {
            this.Geometry.EndAngle += 360;
        }
        // The label sits at whichever end lies on the edge side of the anchor.
        if (this.EdgePoint.Y > this.AnchorPoint.Y)
        {
            this.LabelAngle = this.Geometry.StartAngle;
        }
        else
        {
            this.LabelAngle = this.Geometry.EndAngle;
        }
        this.Geometry.InitialStartAngle = this.Geometry.StartAngle;
        this.Geometry.InitialEndAngle = this.Geometry.EndAngle;
    }

    /// <summary>
    /// Maps the arc to screen space for one layout pass. It restores the initial angles and base
    /// ends, then either extends imaginary arcs to the origin or clips the arc to the area, and
    /// finally converts the ends back to chart values. An empty area skips this work and only
    /// refreshes the label angle.
    /// </summary>
    internal void Arrange(RectangleRD area)
    {
        // For a real circle through (1, 0) with radius r, the opposite side is (1 - 2r, 0); r =
        // 0.25 gives (0.5, 0). Imaginary arcs use their edge point instead.
        this.OppositePoint = (this.LineType == GridLineType.Real) ? new PointFloat(-2f * (float)this.Geometry.Rad + 1f, 0) : this.EdgePoint;
        if (area.Width > 0 && area.Height > 0)
        {
            PointFloat _tfrom = this.Owner.Axis.m_View.UCValueToCoord(this.Geometry.Center, false);
            PointFloat _t = this.Owner.Axis.m_View.UCValueToCoord(this.OppositePoint, false);

            // Screen radius; Rad is negative on mirrored arcs, hence Abs.
            double radius = Math.Abs(this.Owner.Radius * this.Geometry.Rad);

            // Starting each pass from the initial values keeps repeated Arrange calls from
            // trimming an already clipped arc again.
            this.Geometry.StartAngle = this.Geometry.InitialStartAngle;
            this.Geometry.EndAngle = this.Geometry.InitialEndAngle;

            this.StartPoint = this.BaseStartPoint;
            this.EndPoint = this.BaseEndPoint;

            PointFloat startScreen = this.Owner.Axis.m_View.UCValueToCoord(this.StartPoint, false);
            PointFloat stopScreen = this.Owner.Axis.m_View.UCValueToCoord(this.EndPoint, false);

            // With clipping off, imaginary arcs are drawn all the way to the chart origin (1, 0)
            // instead of stopping at their anchor.
            if (this.Owner.ClipToArea == false)
            {
                if (this.LineType == GridLineType.Img)
                {
                    PointFloat originScreen = this.Owner.Axis.m_View.UCValueToCoord(new PointFloat(1, 0), false);

                    // Arcs centred above the axis get their start moved to the origin, and arcs
                    // below get their end moved. Screen angles are turned with 360 minus, like the
                    // other screen-derived angles, and shifted by 360 so start stays below end.
                    if (this.Geometry.Center.Y > 0)
                    {
                        startScreen = originScreen;
                        this.Geometry.StartAngle = 360 - _tfrom.AngleToPoint(startScreen, true).RadToDeg();
                        if (this.Geometry.StartAngle > this.Geometry.EndAngle)
                        {
                            this.Geometry.StartAngle -= 360;
                        }
                    }
                    else
                    {
                        stopScreen = originScreen;
                        this.Geometry.EndAngle = 360 - _tfrom.AngleToPoint(stopScreen, true).RadToDeg();
                        if (this.Geometry.StartAngle > this.Geometry.EndAngle)
                        {
                            this.Geometry.EndAngle += 360;
                        }
                    }
                }

                // Converts the screen ends back in place to chart values before storing them as
                // the current ends.
                this.Owner.Axis.m_View.CoordsToUCValue(ref startScreen, false);
                this.Owner.Axis.m_View.CoordsToUCValue(ref stopScreen, false);
                this.StartPoint = startScreen;
                this.EndPoint = stopScreen;
            }

            bool isstartinside = area.Contains(startScreen.X, startScreen.Y);
            bool isstopinside = area.Contains(stopScreen.X, stopScreen.Y);
            // Tests the far side of the circle, not its centre, for being inside the area.
            bool iscenterinside = area.Contains(_t.X, _t.Y);

            this.IsVisible = true;

            if (this.Owner.ClipToArea == true)
            {
                // Intersections are only needed when some test point lies outside. The ends change
                // only when the start or end is outside; if only the far side is outside, the arc
                // stays as it is.
                if (isstartinside == false || isstopinside == false || iscenterinside == false)
                {
                    List<PointFloat> intersections = ElvaRo.Common.InternalExtensions.InternalExtensions.CircleIntersections(area, _tfrom, radius, this.Geometry.StartAngle, this.Geometry.EndAngle);
                    if (isstartinside == false || isstopinside == false)
                    {
                        // No crossing with the area means the arc lies wholly outside and is
                        // hidden.
                        if (intersections.Count <= 0)
                        {
                            this.IsVisible = false;
                        }
                        else if (intersections.Count == 1)
                        {
                            // With one crossing, the end that lies outside is replaced by that
                            // crossing point and its angle recomputed.
                            if (isstartinside)
                            {
                                stopScreen = intersections[0];
                                this.Geometry.EndAngle = 360 - _tfrom.AngleToPoint(stopScreen, true).RadToDeg();
                            }
                            else
                            {
                                startScreen = intersections[0];
                                this.Geometry.StartAngle = 360 - _tfrom.AngleToPoint(startScreen, true).RadToDeg();
                            }
                        }
                        else if (intersections.Count == 2)
                        {
                            double distance1 = 360 - _tfrom.AngleToPoint(intersections[0], true).RadToDeg();
                            double distance2 = 360 - _tfrom.AngleToPoint(intersections[1], true).RadToDeg();

                            // With two crossings, the one at the larger screen-derived angle
                            // becomes the start, so the visible part runs between them.
                            if (distance1 > distance2)
                            {
                                startScreen = intersections[0];
                                stopScreen = intersections[1];

                                this.Geometry.StartAngle = distance1;
                                this.Geometry.EndAngle = distance2;
                            }
                            else
                            {
                                stopScreen = intersections[0];
                                startScreen = intersections[1];

                                this.Geometry.EndAngle = distance1;
                                this.Geometry.StartAngle = distance2;
                            }
                        }

                        this.Owner.Axis.m_View.CoordsToUCValue(ref startScreen, false);
                        this.Owner.Axis.m_View.CoordsToUCValue(ref stopScreen, false);
                        this.StartPoint = startScreen;
                        this.EndPoint = stopScreen;
                    }
                }
            }
        }

        // Same label rule as UpdateAngles, applied to the angles after clipping.
        if (this.EdgePoint.Y > this.AnchorPoint.Y)
        {
            this.LabelAngle = this.Geometry.StartAngle;
        }
        else
        {
            this.LabelAngle = this.Geometry.EndAngle;
        }
        this.IsArranged = true;
    }
    /// <summary>
    /// Creates a child of the opposite line type at the given value and level and registers it.
    /// </summary>
    internal axis_smith_grid AddChild(double value, int level)
    {
        axis_smith_grid child = new axis_smith_grid(Owner, ElvaRo.Common.InternalExtensions.InternalExtensions.Inverse(this.LineType), this, value, level);
        AddChild(child);
        return child;
    }
    internal void AddChild(axis_smith_grid child)
    {
        // Children must have the opposite line type; a child of the same type throws.
        if (child.LineType == this.LineType)
        {
            throw new ArgumentException(jjkxj.mudtt(46208));
        }
        child.Owner = this.Owner;
        child.Parent = this;
        // Registering puts the child into the owner's per-type list, which is what the system's
        // Arrange walks.
        this.Owner.Register(child);
        this.Children.Add(child);
    }
    /// <summary>
    /// Adds a mirrored copy of an imaginary line as a child; CreateMirrored throws for any other
    /// type.
    /// </summary>
    internal axis_smith_grid AddMirroredChild(axis_smith_grid line)
    {
        axis_smith_grid child = axis_smith_grid.CreateMirrored(line);
        AddChild(child);
        return child;
    }

    #region ChartPointFloat GetCoordAtValue(double value)

    /// <summary>
    /// Given a value, calculates the position on the line where the value falls
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    internal ChartPointFloat GetCoordAtValue(double value)
    {
        // On a real line the line's own value is the real part and the argument is the imaginary
        // part; imaginary lines swap the two. The point is disposed once it has been mapped.
        if (this.LineType == GridLineType.Real)
        {
            using (PointSmith p = new PointSmith(this.Value, value, true, (IChartNode)null))
            {
                return this.Owner.Axis.ValueToCoord(p, false);
            }
        }
        else
        {
            using (PointSmith p = new PointSmith(value, this.Value, true, (IChartNode)null))
            {
                return this.Owner.Axis.ValueToCoord(p, false);
            }
        }
    }

    #endregion

    /// <summary>
    /// Geometry must be refreshed before the end points and angles, because they read the centre;
    /// that is why a geometry refresh also forces the points step.
    /// </summary>
    internal void Update()
    {
        if (this.m_geometryDirty)
        {
            this.UpdateGeometry();
            this.m_geometryDirty = false;
            this.m_pointsDirty = true;
        }

        if (this.m_pointsDirty)
        {
            this.UpdateEndPoints();
            this.UpdateAngles();
            this.m_pointsDirty = false;
        }
    }
    #endregion
}
/// <summary>
/// Owns every grid line of one Smith axis, holds the spacing settings that decide how dense the
/// grid is, and rebuilds the line tree only when the size or settings have changed.
/// </summary>
internal class axis_smith_grid_system
{
    internal Axes.AxisSmith Axis;
    private double m_radius = double.NaN;


    private double m_spacingMargin;
    /// <summary>
    /// Two per-type lists, indexed by converting a GridLineType to int as Register does; Reset puts
    /// the real root in [0] and both imaginary roots in [1].
    /// </summary>
    internal List<axis_smith_grid>[] Lines = new List<axis_smith_grid>[] {

        new List<axis_smith_grid>(),
        new List<axis_smith_grid>(),
    };

    /// <summary>
    /// Root lines: [0] real, [1] and [2] imaginary with opposite signs.
    /// </summary>
    internal axis_smith_grid[] RootLines = new axis_smith_grid[3];
    internal IList<GridOptionsSmithExtraLine>[] ExtraLines = new IList<GridOptionsSmithExtraLine>[2];

    private double m_referenceImpedance = double.NaN;
    private bool m_sizeDirty = true;

    /// <summary>
    /// Defaults: minimum spacing 80 divided by 2 gives 40 with no margin, and the spacing drops to
    /// half once lines are within 2 levels of each other.
    /// </summary>
    private double m_spacingDivisor = 2;
    private double m_gridSpacing = 80;
    private int m_levelDistance = 2;

    internal bool ArrangeEnabled = true;
    private bool m_clipToArea = true;
    private bool m_normalizedValues;
    private bool m_settingsDirty = true;



    #region internal methods
    internal axis_smith_grid_system(Axes.AxisSmith axis, double zoomFactor = double.NaN)
    {
        this.Axis = axis;
        Reset(zoomFactor);
    }

    /// <summary>
    /// Clears both lists and puts back only the three roots, which are created once and kept across
    /// resets. Each root then gets the origin value and is updated.
    /// </summary>
    internal void Reset(double origin)
    {
        foreach (var c in this.Lines)
        {
            c.Clear();
        }

        for (int cc = 0; cc < 3; cc++)
        {
            if (this.RootLines[cc] == null)
            {
                this.RootLines[cc] = new axis_smith_grid(this, (cc == 0) ? GridLineType.Real : GridLineType.Img, null, double.NaN, 0);
            }
        }
        this.Lines[0].Add(this.RootLines[0]); //RESISTANCE CIRCLES
        this.Lines[1].Add(this.RootLines[1]); this.Lines[1].Add(this.RootLines[2]); //REACTANCE ARCS

        this.RootLines[0].Value = origin; //resistance circles
        // The two imaginary roots take -origin and +origin, one on each side of the real axis.
        this.RootLines[1].Value = -origin; //reactance arcs
        this.RootLines[2].Value = origin;

        foreach (axis_smith_grid grid in this.RootLines)
            grid.Update();
    }

    /// <summary>
    /// A new radius marks the size dirty, so the next Rebuild lays out the grid again.
    /// </summary>
    internal double Radius
    {
        get { return m_radius; }
        set
        {
            if (m_radius != value)
            {
                m_radius = value;
                m_sizeDirty = true;    // initialise grid labels
            }
        }
    }

    internal double ReferenceImpedance
    {
        get { return m_referenceImpedance; }
        set
        {
            if (m_referenceImpedance != value)
            {
                m_referenceImpedance = value;

                //invaliddate grid labels
                if (m_normalizedValues == false)
                {
                    m_settingsDirty = true;
                }
            }
        }
    }
    internal double SpacingDivisor
    {
        get { return m_spacingDivisor; }
        set
        {
            if (m_spacingDivisor != value)
            {
                m_spacingDivisor = value;
                m_settingsDirty = true;
            }
        }
    }
    internal double SpacingMargin
    {
        get { return m_spacingMargin; }
        set
        {
            if (m_spacingMargin != value)
            {
                m_spacingMargin = value;
                m_settingsDirty = true;
            }
        }
    }
    internal double GridSpacing
    {
        get { return m_gridSpacing; }
        set
        {
            if (m_gridSpacing != value)
            {
                m_gridSpacing = value;
                m_settingsDirty = true;
            }
        }
    }
    internal int LevelDistance
    {
        get { return m_levelDistance; }
        set
        {
            if (m_levelDistance != value)
            {
                m_levelDistance = value;
                m_settingsDirty = true;
            }
        }
    }

    /// <summary>
    /// Changing clipping marks nothing dirty, because Arrange reads it on every layout pass.
    /// </summary>
    internal bool ClipToArea
    {
        get { return m_clipToArea; }
        set
        {
            if (m_clipToArea != value)
            {
                m_clipToArea = value;
            }
        }
    }

    internal bool NormalizedValues
    {
        get { return m_normalizedValues; }
        set
        {
            if (m_normalizedValues != value)
            {
                m_normalizedValues = value;
                m_settingsDirty = true;
            }
        }
    }
    #endregion

    #region List<axis_smith_grid> GetExtraLines(GridLineType lineType, RectangleRD area)

    /// <summary>
    /// Converts the custom lines of the provided type to the grid lines
    /// </summary>
    /// <param name="lineType">The type of grid line to fetch</param>
    /// <param name="area">The area the lines are arranged in</param>
    /// <returns></returns>
    internal List<axis_smith_grid> GetExtraLines(GridLineType lineType, RectangleRD area)
    {
        List<axis_smith_grid> gridLines = new List<axis_smith_grid>();

        if (ExtraLines[ElvaRo.Common.InternalExtensions.InternalExtensions.Int(lineType)] != null)
        {
            foreach (var customLine in ExtraLines[ElvaRo.Common.InternalExtensions.InternalExtensions.Int(lineType)])
            {
                var line = new axis_smith_grid(this, lineType, null, Axis.NormImg(customLine.Value));

                if (customLine.Visible)
                {
                    line.Options = customLine;
                    line.Update();
                    line.Arrange(area);
                    gridLines.Add(line);
                }
            }
        }

        return gridLines;
    }

    #endregion

    #region internal methods

    internal void Register(axis_smith_grid line)
    {
        this.Lines[ElvaRo.Common.InternalExtensions.InternalExtensions.Int(line.LineType)].Add(line);
    }
    /// <summary>
    /// Rebuild reports whether the tree was rebuilt; lines are only updated in that case but are
    /// arranged on every pass while ArrangeEnabled is set.
    /// </summary>
    internal void Arrange(RectangleRD area)
    {
        bool grid_invalidated = this.Rebuild();
        int count0 = this.Lines[0].Count;
        int count1 = count0 + this.Lines[1].Count;

        // One flat index covers both lists: with 3 real and 5 imaginary lines, i runs from 0 to 7
        // and i = 4 maps to Lines[1][1]. Update and Arrange write only the line's own fields.
        Parallel.For(0, count1, ElvaRo.SM.DefaultParallelOptions, (i) =>
        {
            axis_smith_grid gridline = i < count0 ? this.Lines[0][i] : this.Lines[1][i - count0];
            if (grid_invalidated)
                gridline.Update();
            if (this.ArrangeEnabled)
                gridline.Arrange(area);
        });
    }

    #endregion

    /// <summary>
    /// Regenerates the whole line tree. It starts at a rounded origin value and, on each pass,
    /// picks the next value, rounds it to a label, and adds one new line of each type at that
    /// value. Each new line hangs on a crossing line of the other type chosen by spacing. It
    /// returns true only when a full rebuild ran and cleared both dirty flags.
    /// </summary>
    internal bool Rebuild()
    {
        if (this.Axis == null)
            throw new Exception(jjkxj.mudtt(46302));

        if (this.m_sizeDirty == false && this.m_settingsDirty == false)
            return false;

        #region Determine the image value of the origin
        // Origin value: the helper result for a third of the grid spacing, converted to absolute
        // units, rounded to a whole number and normalized again.
        double nOrigin = this.Axis.NormReal(Math.Round(this.Axis.AbsReal(Axes.AxisSmithBase.anfgv((this.m_gridSpacing * 1 / 3), m_radius))));
        #endregion

        Reset(nOrigin);

        // When the spacing exceeds the radius only the roots remain, and the flags stay dirty, so
        // every later call tries again.
        if (this.m_gridSpacing > this.m_radius)
        {
            return false;
        }

        double previous = nOrigin;

        int c_main_label;
        c_main_label = 1;

        int ctr = 0;

        while (true)
        {
            string title = "";
            double next = this.NextValue(nOrigin);

            // Values are expected to fall toward zero; the loop ends at the first value that is
            // not positive.
            if (next <= 0)
                break;

            nOrigin = this.RoundValue(next, nOrigin, ref title);
            // The seventh time a rounded value fails to drop below the previous one, Rebuild
            // throws. The counter is never reset.
            if (previous <= nOrigin)
            {
                if (ctr++ > 5)
                    throw new Exception(jjkxj.mudtt(46295));
            }
            previous = nOrigin;

            // Runs for list 1 and then list 0. Each new line takes the type of the list's last
            // line, so each pass adds one imaginary and one real line.
            for (int l = 1; l >= 0; l--)
            {
                int _v = this.Lines[l].Count - 1;
                var cur_wi = this.Lines[l][_v];

                // Candidate parents are the lines of the opposite type, checked from newest to
                // oldest.
                List<axis_smith_grid> wis = this.Lines[ElvaRo.Common.InternalExtensions.InternalExtensions.InverseInt(cur_wi.LineType)];
                int i = 0;

                axis_smith_grid wii = null;
                PointFloat p_grid = PointFloat.NaN;

                for (i = wis.Count - 1; i >= 0; i--)
                {
                    wii = wis[i];

                    p_grid = ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(wii.GetCoordAtValue(nOrigin)); //grid pozicija
                    // A root line always ends the search, so the new line can always hang on some
                    // line.
                    if (wii.Parent == null)
                    {
                        break;
                    }

                    // Minimum allowed gap between crossing points, in the units GetCoordAtValue
                    // returns; with the defaults it is 80 / 2 - 0 = 40.
                    double min = this.m_gridSpacing / this.m_spacingDivisor - this.m_spacingMargin;

                    // Steps back through this list until it reaches a line whose parent sits below
                    // the candidate's level.
                    while (cur_wi.Parent != null && cur_wi.Parent.Level >= wii.Level)
                    {
                        cur_wi = this.Lines[l][_v = _v - 1];
                    }

                    // Lines whose levels are within LevelDistance of each other may sit closer, at
                    // half the gap: 20 with the defaults.
                    if (cur_wi.Parent != null && cur_wi.Parent.Level + this.m_levelDistance >= wii.Level)
                    {
                        min = this.m_gridSpacing / this.m_spacingDivisor * 0.5 - this.m_spacingMargin;
                    }

                    PointFloat p_dom = ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(cur_wi.GetCoordAtValue(wii.Value)); //domaca pozicija
                    // If the new line would cross the candidate closer than min to where the
                    // previous line crosses it, the new line stops at this candidate.
                    if (p_grid.DistanceTo(p_dom) < min)
                    {
                        break;
                    }
                }

                // index to value
                ChartPointFloat p_grid_round = ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(p_grid);
                // The chosen crossing point is converted from screen coordinates back to chart
                // values to serve as the new line's anchor.
                this.Axis.m_View.CoordsToUCValue(ref p_grid_round, false);

                var _new = new axis_smith_grid(this, ElvaRo.Common.InternalExtensions.InternalExtensions.Inverse(wii.LineType), wii, nOrigin, c_main_label);
                _new.AnchorPoint = ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(p_grid_round);
                _new.Title = title;

                // A new imaginary arc is updated first so its mirrored twin copies finished
                // geometry. The twin is added before the original, so the original stays last in
                // Lines[1].
                if (wii.LineType == GridLineType.Real)
                {
                    _new.Update();
                    wii.AddMirroredChild(_new);
                }
                wii.AddChild(_new);
            }
            c_main_label++;
        }

        this.m_sizeDirty = false;
        this.m_settingsDirty = false;

        return true;
    }

    #region double NextValue(double value)

    /// <summary>
    /// Finds the next grid value one grid spacing further from the given value
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private double NextValue(double value)
    {
        double next = Axes.AxisSmithBase.anfgv(Axes.AxisSmithBase.anfgt(value, m_radius) + m_gridSpacing, m_radius);
        // Reset always puts two root arcs in Lines[1], so the list is not empty here.
        axis_smith_grid lastResistance = this.Lines[1][Math.Max(this.Lines[1].Count - 1, 0)];
        PointFloat direction = PointFloat.FromAngle(lastResistance.LabelAngle.DegToRad(), m_gridSpacing);
        // Flipping Y turns the chart-space angle into screen direction before it is added to the
        // screen position.
        direction.Y *= -1;

        PointFloat offsetPosition = this.Axis.m_View.UCValueToCoord(lastResistance.EdgePoint, false) + direction;

        double offsetValue = this.Axis.NormImg(this.Axis.CoordToValue(ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(offsetPosition), false).ImgValue);
        next = Math.Max(next, offsetValue);
        return next;
    }

    #endregion

    #region double RoundValue(double resistance, double normOrigin, ref string origin)

    /// <summary>
    /// Rounds the value at the position of the first non-zero decimal
    /// of the distance to the value half a grid spacing further
    /// </summary>
    /// <param name="resistance"></param>
    /// <param name="normOrigin"></param>
    /// <param name="origin"></param>
    /// <returns></returns>
    private double RoundValue(double resistance, double normOrigin, ref string origin)
    {
        double rounded = double.NaN;

        double zoomedResistance = Axes.AxisSmithBase.anfgv(Axes.AxisSmithBase.anfgt(resistance, m_radius) + 0.5 * m_gridSpacing, m_radius);

        double v1 = resistance;
        double v2 = zoomedResistance;

        if (m_normalizedValues == false)
        {
            v1 = this.Axis.AbsReal(v1);
            v2 = this.Axis.AbsReal(v2);
        }
        // Step size between this value and the one half a spacing further, in absolute units
        // unless values are normalized.
        double radialDifference = Math.Abs(v1 - v2);

        // When the half-spacing step or the origin crosses 1, the line is placed exactly at 1.
        if ((zoomedResistance < 1 && 1 < resistance) || (resistance < 1 && 1 < normOrigin))
        {
            //directly round to 1
            resistance = 1;

            rounded = resistance;
            double label = 1;

            if (m_normalizedValues == false)
            {
                v1 = this.Axis.AbsReal(resistance);

                double magnitude = Math.Log10(radialDifference);
                label = Math.Round(v1, (int)(Math.Floor(Math.Abs(magnitude))) + 1);

                // The label is the reference impedance rather than 1. For 50 with difference 0.3,
                // log10 is about -0.52, so it is rounded to 1 decimal and gives "50".
                if (this.m_referenceImpedance >= 10f)
                {
                    if (magnitude < 0)
                    {
                        label = Math.Round(this.m_referenceImpedance, (int)(Math.Floor(Math.Abs(magnitude))) + 1);
                    }
                    else
                    {
                        label = Math.Round(this.m_referenceImpedance);
                    }
                }
                else
                {
                    label = Math.Round(this.m_referenceImpedance, (int)(Math.Floor(Math.Abs(magnitude))) + 1);
                }
            }

            origin = origin + label.ToString();
        }
        else
        {
            double magnitudeOfRoundingValue = Math.Log10(v1);

            // Values above 10 use a step of 5 times a power of ten: 73 gives step 5 and rounds
            // down to 70.
            if (Math.Log10(v1) > 1)
            {
                double result = Math.Pow(10, Math.Floor(magnitudeOfRoundingValue - 1)) * 5f;
                rounded = Math.Floor(v1 / result) * result;
                // If 70 leaves 3 of a difference of 5 (0.6 > 0.4), a finer step of 2 times the
                // difference's power of ten is used instead: 73 rounds to 72.
                if ((v1 - rounded) / radialDifference > 0.4) // don't want a "2" label before "1"
                {
                    magnitudeOfRoundingValue = Math.Log10(radialDifference);
                    result = Math.Pow(10, Math.Floor(magnitudeOfRoundingValue)) * 2f;
                    rounded = Math.Floor(v1 / result) * result;
                }
            }
            else if (!double.IsNaN(resistance))
            {
                // Smaller values keep one decimal more than the difference's magnitude: a
                // difference of 0.03 keeps 2 decimals, so 0.4567 becomes 0.46.
                magnitudeOfRoundingValue = Math.Log10(radialDifference);

                rounded = Math.Round(v1, (int)(Math.Floor(Math.Abs(magnitudeOfRoundingValue))) + 1);
            }

            if (m_normalizedValues == false)
            {
                rounded = this.Axis.NormReal(rounded);
            }
        }

        // A value no branch could produce is returned as 0, which ends Rebuild's loop.
        if (double.IsNaN(rounded))
            return 0;

        return rounded;
    }

    #endregion
}

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewSmith
{
    #region public class PointLineSeriesSmithCollection
    /// <summary>
    /// Typed collection of Smith point-line series; both constructors only pass through to
    /// ChildObjectCollection.
    /// </summary>
    public class PointLineSeriesSmithCollection : ChildObjectCollection<ElvaRo.WPF.ChartingMVVM.SeriesSmith.PointLineSeriesSmith>
    {
        public PointLineSeriesSmithCollection() : base()
        {

        }
        public PointLineSeriesSmithCollection(IList<ElvaRo.WPF.ChartingMVVM.SeriesSmith.PointLineSeriesSmith> list) : base(list)
        {

        }
    }
    #endregion

    #region public class SmithEventMarkerCollection
    /// <summary>
    /// Typed collection of Smith event markers; it adds nothing to the base collection.
    /// </summary>
    public class SmithEventMarkerCollection : ChildObjectCollection<ElvaRo.WPF.ChartingMVVM.EventMarkers.SmithEventMarker>
    {
        public SmithEventMarkerCollection() : base()
        {

        }
        public SmithEventMarkerCollection(IList<ElvaRo.WPF.ChartingMVVM.EventMarkers.SmithEventMarker> list) : base(list)
        {

        }
    }
    #endregion

    #region public class AnnotationSmithCollection
    /// <summary>
    /// Typed collection of Smith annotations, empty or filled from an existing list.
    /// </summary>
    public class AnnotationSmithCollection : ChildObjectCollection<ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationSmith>
    {
        public AnnotationSmithCollection() : base()
        {

        }
        public AnnotationSmithCollection(IList<ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationSmith> list) : base(list)
        {

        }
    }
    #endregion
}
