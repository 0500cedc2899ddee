/*
 * Holds one Smith chart gridline as a circle arc in unit chart coordinates. Real-type lines are
 * circles through (1,0) with centers on the real axis, and imaginary-type lines are circles that
 * touch the real axis at (1,0). Each line keeps a value, a cut point where it meets its parent,
 * and the arc angles between its start and end points. Setting Value or CutPoint only marks the
 * line dirty; UpdateArcDefs then rebuilds the circle, and after it the points and angles, and
 * ViewRectOptimizeInternal trims the arc to the view rectangle. AddChild links a child of the
 * opposite type and registers it in the owning GridLineTree's list for that type.
 */
using System.Collections.Generic;
using System;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.RenderingDefinitions;
using System.Collections.Concurrent;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.EventMarkers;
using ElvaRo.WPF.BindableCharting.SeriesSmith;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Extensions;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.BindableCharting.Views.ViewSmith
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;

    // GridLineTree fixes issues in smith axis gridline calculations
    // Gridlines are in trees with two separate lists "real" and "img"
    // Each gridline that is not "root" gridline has parent.
    // Relations work mostly with gridline crosspoints.
    // Gridlines cannot be calculated at once, but levels need to be separated.
    // level 1 = creates all the gridlines with that have difference of Distance, with some limits, of course
    // level 2 = creates all the other gridlines and they can have crosspoint with any object.
    // Circle is handled internally in GridLine with arc definitions.
    #region GridLine - class
    internal class GridLine
    {
        /// <summary>
        /// Level 0 is used for roots and 1 and up for lines added while the tree is built; -1 is
        /// the default for lines made outside the build. Every line, copies included, takes the
        /// next number from the static Count as its Index.
        /// </summary>
        internal GridLine(GridLineTree parentTree, GridLineType type, GridLine parent, double value, int level)
        {
            Index = Count++;
            Tree = parentTree;
            Parent = parent;
            Type = type;
            Level = level;
            m_dValue = value;

            // (1,0) is the point shared by every real and imaginary circle, so a root needs no
            // parent to define where it starts.
            if (parent == null)
            {
                // if Type=Real, parent gridline is "external" and Point(1,0) is grid starting point
                // if Type=Img, parent gridline is "horizontal". CutPoint = Point(1,0) = "intersection"
                this.CutPoint = new PointFloat(1, 0);
            }
        }

        internal GridLine(GridLineTree parentTree, GridLineType type, GridLine parent = null, double value = double.NaN)
            : this(parentTree, type, parent, value, -1)
        {
        }

        /// <summary>
        /// Copies the computed geometry and dirty flags so CreateInverseOf can mirror an already
        /// computed line. Children, label point, custom options and the Updated flag start fresh,
        /// and the copy gets its own Index.
        /// </summary>
        internal GridLine(GridLine src)
            : this(src.Tree, src.Type, src.Parent, src.Value, src.Level)
        {
            this.InitialStartPoint = src.InitialStartPoint;
            this.StartPoint = src.StartPoint;
            this.InitialEndPoint = src.InitialEndPoint;
            this.EndPoint = src.EndPoint;
            this.CirclePoint = src.CirclePoint;
            this.CircleAngle = src.CircleAngle;
            this.CutPoint = src.CutPoint;
            this.ValueStr = src.ValueStr;
            this.Visible = src.Visible;
            this.Arc = src.Arc;
            this.m_bCutPointDirty = src.m_bCutPointDirty;
            this.m_bValueDirty = src.m_bValueDirty;

            // Other members are not, as they should not clone from source
        }

        /// <summary>
        /// Builds the mirror image of an imaginary line across the real axis; for example, value
        /// 0.5 becomes -0.5 with its arc flipped. Real circles are symmetric about that axis, so
        /// they are rejected.
        /// </summary>
        internal static GridLine CreateInverseOf(GridLine src)
        {
            if (src.Type != GridLineType.Img)
            {
                throw new ArgumentException("Method is applicable only for imaginary gridlines");
            }

            GridLine invGridLine = new GridLine(src);
            invGridLine.InverseY();
            return invGridLine;
        }

        internal void InverseY()
        {
            // Going through the Value setter marks both dirty flags whenever the value is nonzero,
            // so a later UpdateArcDefs rebuilds the arc from the negated value.
            Value *= -1; // MEMO: No use triggering constatnt updates with member function or property.

            // Circle definitions can be dirty but that's ok. Not triggering since private parameters.
            Arc.InitialStartAngle = 360 - Arc.InitialStartAngle;
            // Reflecting over the real axis maps an angle a to 360 - a, so 30 becomes 330.
            Arc.InitialEndAngle = 360 - Arc.InitialEndAngle;
            Arc.Center.Y *= -1;
            // The imaginary radius is signed and CalcCenter places the center at (1, Rad), so
            // center Y and Rad flip together.
            Arc.Rad *= -1;

            // Update other coordinates that are based on circle definitions
            this.InitialStartPoint.Y *= -1;
            this.InitialEndPoint.Y *= -1;
            // Writing the field directly skips the CutPoint setter's comparison and its dirty
            // marking.
            this.m_pfCutPoint.Y *= -1; // using private parameter so set order does not matter.
            this.CirclePoint.Y *= -1;
            this.CircleAngle = 360 - this.CircleAngle;

            // Reset startangle and endangle
            Arc.StartAngle = Arc.InitialStartAngle;
            Arc.EndAngle = Arc.InitialEndAngle;

            // Reset startPoint and EndPoint
            this.StartPoint = this.InitialStartPoint;
            this.EndPoint = this.InitialEndPoint;
        }

        /// <summary>
        /// A change only invalidates the end points and angles; the circle itself depends on Value
        /// alone.
        /// </summary>
        internal PointFloat CutPoint
        {
            get { return m_pfCutPoint; }
            set
            {
                if (m_pfCutPoint != value)
                {
                    m_pfCutPoint = value;
                    m_bCutPointDirty = true;
                }
            }
        }

        /// <summary>
        /// A new value invalidates the circle and, through it, every point measured on that circle.
        /// </summary>
        internal double Value
        {
            get { return m_dValue; }
            set
            {
                if (m_dValue != value)
                {
                    m_dValue = value;
                    m_bValueDirty = true;
                    m_bCutPointDirty = true;
                }
            }
        }

        /// <summary>
        /// CalcCenter reads Arc.Rad, so the new ArcDef must be assigned before the center is
        /// computed.
        /// </summary>
        private void UpdateCircleData()
        {
            if (Tree.m_Axis.m_View == null)
            {
                return; // Not possible to update when no view.
            }

            Arc = new ArcDef
            {
                Rad = CalcRad(),
                StartAngle = 0,
                EndAngle = 0
            };
            Arc.Center = CalcCenter().ToChartType();
        }

        /// <summary>
        /// Radius of this line's circle at scale 1, taken from the real or the imaginary formula of
        /// AxisSmithBase depending on Type.
        /// </summary>
        internal double CalcRad()
        {
            if (Type == GridLineType.Real)
            {
                return AxisSmithBase.NormRealToRad(Value, 1);
            }
            return AxisSmithBase.NormImgToRad(Value, 1);
        }

        /// <summary>
        /// A real circle of radius r has its center at (1 - r, 0), so it passes through (1,0); r =
        /// 0.25 gives center (0.75, 0). An imaginary circle has its center at (1, r) and touches
        /// the real axis at (1,0); a negative r puts it below the axis.
        /// </summary>
        internal PointFloat CalcCenter()
        {
            if (Type == GridLineType.Real)
            {
                return new PointFloat((float)(1 - Arc.Rad), 0);
            }
            return new PointFloat(1, (float)Arc.Rad);
        }

        /// <summary>
        /// Shared by all instances; each constructor call increments it to number the lines.
        /// </summary>
        public static int Count = 0;

        /// <summary>
        /// An imaginary arc runs between the cut point and CirclePoint, the point with real part
        /// zero and this line's imaginary value, and the higher of the two becomes the start. A
        /// real arc runs from its cut point to the mirrored point below the axis, so (0.3, 0.4)
        /// gives end (0.3, -0.4). With no cut point, a real line keeps its previous start and end.
        /// </summary>
        private void UpdateInitialPoints()
        {
            var myCutPoint = this.CutPoint;
            if (this.Type == GridLineType.Img)
            {
                CirclePoint = Tree.m_Axis.NormValueToUCValue(new PointDouble(0, this.Value)).RDConv();
                if (myCutPoint.IsNaN)
                {
                    // An imaginary line without a cut point is treated as starting at the shared
                    // point (1,0).
                    myCutPoint = new PointFloat(1, 0);
                }

                if (CirclePoint.Y > myCutPoint.Y)
                {
                    StartPoint = CirclePoint;
                    EndPoint = myCutPoint;
                }
                else
                {
                    StartPoint = myCutPoint;
                    EndPoint = CirclePoint;
                }
            }
            else
            {
                if (!myCutPoint.IsNaN)
                {
                    var otherCutPoint = myCutPoint;
                    this.StartPoint = myCutPoint;
                    otherCutPoint.Y -= 2 * myCutPoint.Y;
                    this.EndPoint = otherCutPoint;
                }
            }
            this.InitialStartPoint = StartPoint;
            this.InitialEndPoint = EndPoint;
        }

        /// <summary>
        /// Converts the initial end points into degrees around the arc center, so it must run after
        /// UpdateCircleData and UpdateInitialPoints.
        /// </summary>
        private void UpdateInitialAngles()
        {
            // Update initial angles
            Arc.StartAngle = Arc.Center.AngleToPoint(this.InitialStartPoint, true).RadToDeg();
            Arc.EndAngle = Arc.Center.AngleToPoint(this.InitialEndPoint, true).RadToDeg();

            // Equal case must be handled
            if (Arc.StartAngle == Arc.EndAngle)
            {
                // Coinciding end points mean a full circle, for example a real root whose cut
                // point (1,0) mirrors onto itself. The end is therefore moved one turn on.
                Arc.EndAngle += 360;
            }

            // CircleAngle is the angle of whichever end CirclePoint became. It uses the same
            // comparison as UpdateInitialPoints, with a missing cut point read as Y = 0.
            if (this.CirclePoint.Y > (this.CutPoint.IsNaN ? 0f : this.CutPoint.Y))
            {
                CircleAngle = Arc.StartAngle;
            }
            else
            {
                CircleAngle = Arc.EndAngle;
            }

            Arc.InitialStartAngle = Arc.StartAngle;
            Arc.InitialEndAngle = Arc.EndAngle;
        }

        private PointFloat m_pfCutPoint = new PointFloat(float.NaN, float.NaN);
        private double m_dValue = double.NaN;

        /// <summary>
        /// 0 for roots, 1 and up for the build round that created the line, and -1 for lines made
        /// outside the tree build.
        /// </summary>
        public int Level = -1;
        public int Index;
        /// <summary>
        /// Children always have the opposite type, which AddChild enforces.
        /// </summary>
        public List<GridLine> Childs = new List<GridLine>();
        public GridLineType Type;
        public GridLineTree Tree;
        public GridLine Parent;
        public ArcDef Arc;
        /// <summary>
        /// Set at the end of every ViewRectOptimizeInternal call.
        /// </summary>
        public bool Updated;
        public bool Visible = true;
        public string ValueStr = "";
        public PointFloat StartPoint;
        public PointFloat InitialStartPoint;
        public PointFloat EndPoint;
        public PointFloat InitialEndPoint;
        public PointFloat CirclePoint;
        /// <summary>
        /// A position on the real axis for real lines and CirclePoint for imaginary lines; it is
        /// set in ViewRectOptimizeInternal.
        /// </summary>
        public PointFloat LabelPoint;
        internal PointFloat DebugPoint = new PointFloat(0, 0);
        public double CircleAngle = 0;

        public GridOptionsRound CustomOptions;

        private bool m_bValueDirty = true;
        private bool m_bCutPointDirty = true;

        internal bool DebugHilight = false;

        /// <summary>
        /// Trims the arc to the view rectangle in view coordinates and writes the start and end
        /// points back as unit values. It first restores the initial angles and points, so repeated
        /// calls do not narrow the arc further. With an empty rectangle, only LabelPoint,
        /// CircleAngle and Updated change.
        /// </summary>
        internal void ViewRectOptimizeInternal(RectangleRD rectView)
        {
            // For a real circle with center 1 - r, the far side on the real axis lies at 1 - 2r; r
            // = 0.25 gives a label at (0.5, 0).
            LabelPoint = (Type == GridLineType.Real) ? new PointFloat(-2 * (float)Arc.Rad + 1, 0) : CirclePoint;

            if (rectView.Width > 0 && rectView.Height > 0)
            {
                var centerPoint = Tree.m_Axis.m_View.UCValueToCoord(Arc.Center, false);
                var labelPoint = Tree.m_Axis.m_View.UCValueToCoord(LabelPoint, false);
                // Arc radius in view units: the tree radius scales the unit-circle radius, and Abs
                // removes the sign that imaginary radii carry.
                double rad = Math.Abs(Tree.Rad * Arc.Rad);

                Arc.StartAngle = Arc.InitialStartAngle;
                Arc.EndAngle = Arc.InitialEndAngle;

                this.StartPoint = this.InitialStartPoint;
                this.EndPoint = this.InitialEndPoint;

                var startPoint = Tree.m_Axis.m_View.UCValueToCoord(this.StartPoint, false);
                var endPoint = Tree.m_Axis.m_View.UCValueToCoord(this.EndPoint, false);

                if (Tree.ClipToCircle == false)
                {
                    if (this.Type == GridLineType.Img)
                    {
                        // Start and end points are determined by where in real gridline intersects
                        // real axis. Therefore, gridline that would go over real axis would be drawn
                        // incorrectly because edge cases are formed like this:
                        //    *--------X--*
                        //    ^          ^
                        // startPoint  endPoint
                        // Single area that is rectangle, not regular gridline

                        PointFloat rightCenter = Tree.m_Axis.m_View.UCValueToCoord(new PointFloat(1, 0), false);

                        // Above the axis the arc now starts at (1,0), and below it the arc ends
                        // there. Angles are stored as 360 minus the measured angle, and one turn
                        // is added or subtracted so that start stays at or below end.
                        if (Arc.Center.Y > 0)
                        {
                            startPoint = rightCenter;
                            Arc.StartAngle = 360 - centerPoint.AngleToPoint(startPoint, true).RadToDeg();

                            if (Arc.StartAngle > Arc.EndAngle)
                            {
                                Arc.StartAngle -= 360;
                            }
                        }
                        else
                        {
                            endPoint = rightCenter;
                            Arc.EndAngle = 360 - centerPoint.AngleToPoint(endPoint, true).RadToDeg();

                            if (Arc.StartAngle > Arc.EndAngle)
                            {
                                Arc.EndAngle += 360;
                            }
                        }
                    }

                    // Converts the possibly replaced ends from view coordinates back to unit
                    // values.
                    Tree.m_Axis.m_View.CoordsToUCValue(ref startPoint, false);
                    Tree.m_Axis.m_View.CoordsToUCValue(ref endPoint, false);
                    this.StartPoint = startPoint;
                    this.EndPoint = endPoint;
                }

                bool startPointInside = rectView.Contains(startPoint.X, startPoint.Y);
                bool endPointInside = rectView.Contains(endPoint.X, endPoint.Y);
                bool labelPointInside = rectView.Contains(labelPoint.X, labelPoint.Y);

                Visible = true;

                if (Tree.ClipToCircle == true)
                {
                    // Either start or endpoint going over, but not both
                    if (startPointInside == false || endPointInside == false || labelPointInside == false)
                    {
                        List<PointFloat> isectPoints = rectView.CircleIntersections(centerPoint.ToRenderingType(), rad, Arc.StartAngle, Arc.EndAngle);

                        // A label outside the view on its own leaves the arc unchanged; only an
                        // end outside the view triggers trimming.
                        if (startPointInside == false || endPointInside == false)
                        {
                            if (isectPoints.Count <= 0)
                            {
                                Visible = false; // Point was not inside and not intersecting, hide
                            }
                            else if (isectPoints.Count == 1)
                            {
                                if (startPointInside)
                                {
                                    // Use startPoint as is, update endPoint
                                    endPoint = isectPoints[0];
                                    Arc.EndAngle = 360 - centerPoint.AngleToPoint(endPoint, true).RadToDeg();
                                }
                                else
                                {
                                    // Use endPoint as is, update startPoint
                                    startPoint = isectPoints[0];
                                    Arc.StartAngle = 360 - centerPoint.AngleToPoint(startPoint, true).RadToDeg();
                                }
                            }
                            else if (isectPoints.Count == 2)
                            {
                                // With two crossings, the crossing with the larger angle becomes
                                // the start.
                                double angle1 = 360 - centerPoint.AngleToPoint(isectPoints[0], true).RadToDeg();
                                double angle2 = 360 - centerPoint.AngleToPoint(isectPoints[1], true).RadToDeg();

                                if (angle1 > angle2)
                                {
                                    startPoint = isectPoints[0];
                                    endPoint = isectPoints[1];
                                    Arc.StartAngle = angle1;
                                    Arc.EndAngle = angle2;
                                }
                                else
                                {
                                    endPoint = isectPoints[0];
                                    startPoint = isectPoints[1];
                                    Arc.EndAngle = angle1;
                                    Arc.StartAngle = angle2;
                                }
                            }

                            // Update start and endpoints again.
                            Tree.m_Axis.m_View.CoordsToUCValue(ref startPoint, false);
                            Tree.m_Axis.m_View.CoordsToUCValue(ref endPoint, false);
                            this.StartPoint = startPoint;
                            this.EndPoint = endPoint;
                        }
                    }
                }
            }

            // Re-evaluate circlePoint
            if (CirclePoint.Y > (CutPoint.IsNaN ? 0f : CutPoint.Y))
            {
                // Uses the possibly trimmed start or end angle, so CircleAngle follows the visible
                // arc.
                CircleAngle = Arc.StartAngle;
            }
            else
            {
                CircleAngle = Arc.EndAngle;
            }
            Updated = true;
        }

        #region Methods
        /// <summary>
        /// Creates a child of the opposite type, because only lines of different types cross.
        /// </summary>
        internal GridLine AddChild(double Value, int Level)
        {
            var child = new GridLine(this.Tree, Type.Inverse(), this, Value, Level);
            AddChild(child);
            return child;
        }

        /// <summary>
        /// Links parent and child in both directions and adds the child to the tree's list for its
        /// type.
        /// </summary>
        internal void AddChild(GridLine child)
        {
            if (child.Type == this.Type)
            {
                throw new ArgumentException("Given child is of same type as this. This is invalid, no possible crosspoint!");
            }
            child.Tree = this.Tree;
            child.Parent = this;
            Tree.InsertChild(child);
            Childs.Add(child);
        }

        /// <summary>
        /// Used for imaginary lines: the mirror below the real axis gets the same parent as the
        /// source.
        /// </summary>
        internal GridLine AddInverseChild(GridLine src)
        {
            var invChild = CreateInverseOf(src);
            AddChild(invChild);
            return invChild;
        }

        /// <summary>
        /// Returns the chart coordinates where this line crosses a line of the other type with the
        /// given value. PointSmith always takes the real part first, so a real line of value 0.5
        /// with argument 1 builds PointSmith(0.5, 1).
        /// </summary>
        internal ElvaRo.WPF.BindableCharting.PointFloat Intersection(double Value)
        {
            if (Type == GridLineType.Real)
            {
                using (var ps = new PointSmith(this.Value, Value))
                {
                    return Tree.m_Axis.ValueToCoord(ps, false);
                }
            }

            using (var ps = new PointSmith(Value, this.Value))
            {
                return Tree.m_Axis.ValueToCoord(ps, false);
            }
        }

        /// <summary>
        /// Refreshes in two stages: the circle is rebuilt only after a value change, and the points
        /// and angles after a value or cut point change. The stages run in that order because the
        /// points are measured around the new center.
        /// </summary>
        internal void UpdateArcDefs()
        {
            if (m_bValueDirty)
            {
                // Updated (based on value)
                UpdateCircleData();
                // Without a view the value flag stays set, so a later call retries.
                if (Tree.m_Axis.m_View == null) return;
                m_bValueDirty = false;
                m_bCutPointDirty = true;
            }

            if (m_bCutPointDirty)
            {
                // Updated(based on distance and value)
                UpdateInitialPoints();
                UpdateInitialAngles();
                m_bCutPointDirty = false;
            }
        }
        #endregion


    }
    #endregion // GridLine - class
}
