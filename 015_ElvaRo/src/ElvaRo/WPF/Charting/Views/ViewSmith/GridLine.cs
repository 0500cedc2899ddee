/*
 * Models one Smith chart grid line, a real-part circle or an imaginary-part arc, as a node in a
 * GridLineTree. Setting Value or CutPoint only raises dirty flags. UpdateArcDefs then rebuilds the
 * circle (radius and center) and, after that, the unclipped end points and angles.
 * ViewRectOptimizeInternal restores those unclipped values and clips them against the view
 * rectangle, in pixels, through the tree's view. Children always have the opposite type of their
 * parent, and adding one also registers it in the tree's per-type lists. Imaginary lines can be
 * mirrored about the horizontal axis to make the line of opposite sign.
 */
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElvaRo.WPF.Charting.Views.ViewSmith
{
    /// <summary>
    /// Class presents single gridline.
    /// </summary>
    class GridLine
    {
        /// <summary>
        /// Shared across all instances and only ever incremented, so each new line gets a higher
        /// Index than the ones before it.
        /// </summary>
        internal static int Count = 0;
        internal int Index = 0;
        internal GridLineType Type = GridLineType.Real;

        internal GridLineTree Tree = null;
        internal GridLine Parent = null;
        internal List<GridLine> Childs = new List<GridLine>();
        /// <summary>
        /// StartAngle and EndAngle are working values that view clipping overwrites;
        /// InitialStartAngle and InitialEndAngle keep the unclipped arc so it can be restored.
        /// </summary>
        internal ArcDef Arc;
        /// <summary>
        /// StartPoint and EndPoint are the current, possibly clipped, ends; the Initial pair keeps
        /// the unclipped ends in chart units.
        /// </summary>
        internal RenderingDefinitions.PointFloat  StartPoint;
        internal RenderingDefinitions.PointFloat  InitialStartPoint;
        internal RenderingDefinitions.PointFloat  EndPoint;
        internal RenderingDefinitions.PointFloat InitialEndPoint;
        internal RenderingDefinitions.PointFloat CirclePoint;
        internal RenderingDefinitions.PointFloat LabelPoint;
        internal double CircleAngle = 0;
        internal bool Visible = true;

        internal string ValueStr = "";
        internal bool Updated = false;
        internal bool DebugHilight = false;
        internal RenderingDefinitions.PointFloat DebugPoint = new RenderingDefinitions.PointFloat(0, 0);

        //Custom gridline options. Used ONLY in  extra gridlines.
        internal GridOptionsRound CustomOptions = null;
        /// <summary>
        /// NaN means no cut point is set. Imaginary lines then fall back to (1,0), and real lines
        /// keep their previous end points.
        /// </summary>
        private RenderingDefinitions.PointFloat m_pfCutPoint = new RenderingDefinitions.PointFloat(float.NaN, float.NaN);

        // Level of grid line. i.e. number of gridlines where this<->root<->0
        internal int Level = -1;
        /// <summary>
        /// Value is written to the backing field, not through the setter, so both dirty flags keep
        /// their initial true value and the first UpdateArcDefs rebuilds everything.
        /// </summary>
        internal GridLine(GridLineTree parentTree, GridLineType type, GridLine parent, double value, int level)
        {
            Index = Count++;
            Tree = parentTree;
            Parent = parent;
            Type = type;
            Level = level;
            m_dValue = value;
            // Lines with no parent are cut at (1,0), the point where every circle built by
            // CalcCenter meets.
            if (parent == null)
            {
                CutPoint = new RenderingDefinitions.PointFloat(1, 0);
            }
        }
        internal GridLine(GridLineTree parentTree, GridLineType type, GridLine parent = null, double value = double.NaN)
            : this(parentTree, type, parent, value, -1)
        {
        }
        /// <summary>
        /// Copy constructor
        /// </summary>
        internal GridLine(GridLine src)
            : this(src.Tree, src.Type, src.Parent, src.Value, src.Level)
        {
            // Children, CustomOptions and LabelPoint are not copied, so the copy starts as a leaf
            // with no label point.
            InitialStartPoint = src.InitialStartPoint;
            StartPoint = src.StartPoint;
            InitialEndPoint = src.InitialEndPoint;
            EndPoint= src.EndPoint;
            CirclePoint = src.CirclePoint;
            CircleAngle = src.CircleAngle;
            CutPoint = src.CutPoint;
            ValueStr = src.ValueStr;
            Visible = src.Visible;
            Arc = src.Arc;
            m_bCutPointDirty = src.m_bCutPointDirty;
            m_bValueDirty = src.m_bValueDirty;
        }
        /// <summary>
        /// Creates copy gridline of given src gridline with
        /// Y values of arcdefs inversed.
        /// </summary>
        /// <param name="src">External gridline</param>
        internal static GridLine CreateInverseOf(GridLine src)
        {
            // Mirroring is limited to imaginary lines; a real line throws ArgumentException.
            if(src.Type != GridLineType.Img) throw new ArgumentException("Method is applicable only for imaginary gridlines");
            var tmp = new GridLine(src);
            tmp.InverseY();
            return tmp;
        }
        /// <summary>
        /// Mirrors the line about the horizontal axis. Value goes through its setter, so unless it
        /// is 0 the dirty flags rise and a later UpdateArcDefs rebuilds the arc from the negated
        /// value.
        /// </summary>
        internal void InverseY()
        {
            Value *= -1;
            // Angles are mirrored as 360 minus the angle; for example 30 becomes 330.
            Arc.InitialStartAngle = 360d - Arc.InitialStartAngle;
            Arc.InitialEndAngle = 360d - Arc.InitialEndAngle;
            Arc.Center.Y *= -1;
            // A negative radius marks the mirrored arc; CalcCenter then places the center below
            // the axis, and ViewRectOptimizeInternal takes the absolute value for the pixel
            // radius.
            Arc.Rad *= -1;
            InitialStartPoint.Y *= -1;
            InitialEndPoint.Y *= -1;
            // Written to the field directly, so the CutPoint setter's change check is bypassed.
            m_pfCutPoint.Y *= -1;
            CirclePoint.Y *= -1;
            CircleAngle = 360d - CircleAngle;
            // Current angles and points are reset to the mirrored unclipped values.
            Arc.StartAngle = Arc.InitialStartAngle;
            Arc.EndAngle = Arc.InitialEndAngle;
            StartPoint = InitialStartPoint;
            EndPoint = InitialEndPoint;
        }
        internal RenderingDefinitions.PointFloat CutPoint
        {
            get
            {
                return m_pfCutPoint;
            }
            set
            {
                // Assigning the same point again leaves the flag alone, so no recomputation is
                // triggered.
                if(m_pfCutPoint != value)
                {
                    m_pfCutPoint = value;
                    m_bCutPointDirty = true;
                }
            }
        }
        private double m_dValue = double.NaN;
        internal double Value
        {
            get
            {
                return m_dValue;
            }
            set
            {
                // A NaN value never equals itself, so assigning NaN always marks the line dirty.
                if(m_dValue != value)
                {
                      m_dValue = value;  
                      m_bValueDirty = true;
                      m_bCutPointDirty = true;
                }
            }
        }
        private bool m_bValueDirty = true;
        private bool m_bCutPointDirty = true;
        /// <summary>
        /// With no view attached it returns early and Arc stays unchanged.
        /// </summary>
        private void UpdateCircleData()
        {
            if(Tree.m_Axis.m_View == null) return;
            Arc = new ArcDef()
            {
                Rad = this.CalcRad(),
                StartAngle = 0,
                EndAngle = 0
            };
            // Set after the initializer because CalcCenter reads Arc.Rad, which must already hold
            // the new radius.
            Arc.Center = this.CalcCenter().ToChartType();
        }
        /// <summary>
        /// Radius of the line on a unit chart circle, from the AxisSmithBase conversion that
        /// matches the line's type.
        /// </summary>
        internal double CalcRad()
        {
            if(this.Type == GridLineType.Real)
            {
                return AxisSmithBase.NormRealToRad(Value, 1d);
            }
            else
            {
                return AxisSmithBase.NormImgToRad(Value, 1d);
            }
        }
        /// <summary>
        /// Real circles are centered at (1 - r, 0) and imaginary arcs at (1, r), so both pass
        /// through (1,0). For example r = 0.5 gives a real center of (0.5, 0).
        /// </summary>
        internal RenderingDefinitions.PointFloat CalcCenter()
        {
            if(this.Type == GridLineType.Real)
            {
                return new RenderingDefinitions.PointFloat((float)(1d - Arc.Rad), 0);
            }
            else
            {
                return new RenderingDefinitions.PointFloat(1, (float)(Arc.Rad));
            }
        }
        /// <summary>
        /// Derives the unclipped end points from the cut point. The result depends on Value and
        /// CutPoint, so it must run after UpdateCircleData.
        /// </summary>
        private void UpdateInitialPoints()
        {
            RenderingDefinitions.PointFloat cutPoint = CutPoint;
            if (this.Type == GridLineType.Img)
            {
                // Position in chart units of the point with real part 0 and this imaginary value.
                CirclePoint = Tree.m_Axis.NormValueToUCValue(new PointDouble(0, Value)).RDConv();
                if(cutPoint.IsNaN)
                {
                    cutPoint = new RenderingDefinitions.PointFloat(1, 0);
                }
                // The end with the larger Y becomes the start.
                if (CirclePoint.Y > cutPoint.Y)
                {
                    StartPoint = CirclePoint;
                    EndPoint = cutPoint;
                }
                else
                {
                    StartPoint = cutPoint;
                    EndPoint = CirclePoint;
                }
            }
            else
            {
                if (!cutPoint.IsNaN)
                {
                    var tmpPoint = cutPoint;
                    StartPoint = tmpPoint;
                    // The end point is the cut point mirrored across the X axis; for example (0.3,
                    // 0.4) gives (0.3, -0.4).
                    tmpPoint.Y -= 2*cutPoint.Y;
                    EndPoint = tmpPoint;
                }
            }
            InitialStartPoint = StartPoint;
            InitialEndPoint = EndPoint;
        }
        private void UpdateInitialAngles()
        {
            // Angles run from the arc center to each end, in degrees.
            Arc.StartAngle = Arc.Center.AngleToPoint(InitialStartPoint, true).RadToDeg();
            Arc.EndAngle = Arc.Center.AngleToPoint(InitialEndPoint, true).RadToDeg();
            // Both ends at the same angle, as for a root cut at (1,0), turns the arc into 0 to 360
            // degrees.
            if (Arc.StartAngle == Arc.EndAngle) Arc.EndAngle += 360; // Full circle.
            //Calculates the point of gridline where text label should be drawn
            //So on left: CirclePoint.Value > cutPoint.Value use StartAngle
            //              else use EndAngle
            if (CirclePoint.Y > (CutPoint.IsNaN ? 0f : CutPoint.Y))
            {
                CircleAngle = Arc.StartAngle;
            }
            else
            {
                CircleAngle = Arc.EndAngle;
            }
            // Saved so ViewRectOptimizeInternal can start each pass from the unclipped arc.
            Arc.InitialStartAngle = Arc.StartAngle;
            Arc.InitialEndAngle = Arc.EndAngle;
        }
        
        
        /// <summary>
        /// Needs UpdateArcDefs to have run first, because it starts from the Initial angles and
        /// points.
        /// </summary>
        internal void ViewRectOptimizeInternal(RectangleRD rectView)
        {
            if (Type != GridLineType.Real)
            {
                LabelPoint = CirclePoint;
            }
            else
            {
                // For a real circle the label sits at 1 - 2r, the axis point opposite (1,0); for
                // example r = 0.25 gives 0.5.
                LabelPoint = ((new RenderingDefinitions.PointFloat(-2 * (float)Arc.Rad + 1, 0)));
            }
            if (rectView.Width > 0 && rectView.Height > 0)
            {
                RenderingDefinitions.PointFloat center = Tree.m_Axis.m_View.UCValueToCoord(Arc.Center).ToRenderingType();
                RenderingDefinitions.PointFloat labelPoint = Tree.m_Axis.m_View.UCValueToCoord(LabelPoint);
                // Pixel radius, taken as an absolute value so mirrored lines with a negative
                // Arc.Rad still give a positive length.
                double radPixels = Math.Abs(Tree.Rad * (Arc.Rad));
                // Restoring the unclipped state here keeps clipping from building up over repeated
                // calls.
                Arc.StartAngle = Arc.InitialStartAngle;
                Arc.EndAngle = Arc.InitialEndAngle;
                StartPoint = InitialStartPoint;
                EndPoint = InitialEndPoint;
                RenderingDefinitions.PointFloat startPoint = Tree.m_Axis.m_View.UCValueToCoord(StartPoint);
                RenderingDefinitions.PointFloat endPoint = Tree.m_Axis.m_View.UCValueToCoord(EndPoint);
                bool startInside, endInside, labelInside;
                // When the grid is not clipped to the chart circle, imaginary arcs are stretched
                // to end at the pixel position of (1,0).
                if (!Tree.ClipToCircle)
                {
                    if(Type == GridLineType.Img)
                    {
                        RenderingDefinitions.PointFloat realsInCoords = Tree.m_Axis.m_View.UCValueToCoord(new RenderingDefinitions.PointFloat(1, 0));
                        if (Arc.Center.Y > 0)
                        {
                            startPoint = realsInCoords;
                            // Pixel Y runs downward, so angles measured in pixels are turned into
                            // chart angles as 360 minus the angle.
                            Arc.StartAngle = 360d - center.AngleToPoint(startPoint, true).RadToDeg();
                            // The 360-degree adjustment keeps StartAngle at or below EndAngle so
                            // the sweep stays positive.
                            if (Arc.StartAngle > Arc.EndAngle) Arc.StartAngle -= 360d;
                        }
                        else
                        {
                            endPoint = realsInCoords;
                            Arc.EndAngle = 360d - center.AngleToPoint(endPoint, true).RadToDeg();
                            if (Arc.StartAngle > Arc.EndAngle) Arc.EndAngle += 360d;
                        }
                    }
                    Tree.m_Axis.m_View.CoordsToUCValue(ref startPoint);
                    Tree.m_Axis.m_View.CoordsToUCValue(ref endPoint);
                    StartPoint = startPoint;
                    EndPoint = endPoint;
                }
                startInside = rectView.Contains(startPoint.X, startPoint.Y);
                endInside = rectView.Contains(endPoint.X, endPoint.Y);
                labelInside = rectView.Contains(labelPoint.X, labelPoint.Y);
                Visible = true;
                // Clipping only changes the arc when an end point is outside the view; a label
                // alone outside changes nothing below.
                if (Tree.ClipToCircle && (!startInside || !endInside || !labelInside))
                {
                    List<RenderingDefinitions.PointFloat> intersections = global::ElvaRo.Common.InternalExtensions.InternalExtensions.CircleIntersections(rectView, center, radPixels, Arc.StartAngle, Arc.EndAngle);



                    if (!startInside || !endInside)
                    {
                        // No crossing with the rectangle leaves the arc entirely outside, so the
                        // line is hidden.
                        if (intersections.Count <= 0)
                        {
                            Visible = false;
                        }
                        else if (intersections.Count == 1)
                        {
                            // With one crossing, the end that lies outside is moved to it.
                            if (startInside)
                            {
                                endPoint = intersections[0];
                                Arc.EndAngle = 360d - center.AngleToPoint(endPoint, true).RadToDeg();
                            }
                            else
                            {
                                startPoint = intersections[0];
                                Arc.StartAngle = 360d - center.AngleToPoint(startPoint, true).RadToDeg();
                            }
                        }
                        else if (intersections.Count == 2)
                        {
                            double int1Angle = 360d - center.AngleToPoint(intersections[0], true).RadToDeg();
                            double int2Angle = 360d - center.AngleToPoint(intersections[1], true).RadToDeg();
                            // With two crossings, the one at the larger angle becomes the start,
                            // so the arc keeps its start-to-end order.
                            if (int1Angle > int2Angle)
                            {
                                startPoint = intersections[0];
                                endPoint = intersections[1];
                                Arc.StartAngle = int1Angle;
                                Arc.EndAngle = int2Angle;
                            }
                            else
                            {
                                endPoint = intersections[0];
                                startPoint = intersections[1];
                                Arc.EndAngle = int1Angle;
                                Arc.StartAngle = int2Angle;
                            }
                        }
                        //Update Smith
                        Tree.m_Axis.m_View.CoordsToUCValue(ref startPoint);
                        Tree.m_Axis.m_View.CoordsToUCValue(ref endPoint);
                        StartPoint = startPoint;
                        EndPoint = endPoint;
                    }
                }
            }
            // Recomputed after clipping so the label follows the end that may have moved.
            if (CirclePoint.Y > (CutPoint.IsNaN ? 0f : CutPoint.Y))
            {
                CircleAngle = Arc.StartAngle;
            }
            else
            {
                CircleAngle = Arc.EndAngle;
            }

            Updated = true;
        }
        internal GridLine AddChild(double Value, int Level)
        {
            // The child is created with the opposite type, as AddChild(GridLine) requires.
            var child = new GridLine(Tree, global::ElvaRo.Common.InternalExtensions.InternalExtensions.Inverse(Type) , this, Value, Level);
            AddChild(child);
            return child;
        }
        internal void AddChild(GridLine child)
        {
            // Only lines of opposite types cross, so a same-type child throws ArgumentException.
            if(child.Type == this.Type) throw new ArgumentException("Given child is of same type as this. This is invalid, no possible crosspoint!");
            child.Tree = Tree;
            child.Parent = this;
            // Tree is set before InsertChild, so the child lands in this tree's list for its type.
            Tree.InsertChild(child);
            Childs.Add(child);
        }
        /// <summary>
        /// Adds the mirrored copy of an imaginary line as a child; a real src throws through
        /// CreateInverseOf.
        /// </summary>
        internal GridLine AddInverseChild(GridLine src)
        {
            var inverseChild = GridLine.CreateInverseOf(src);
            AddChild(inverseChild);
            return inverseChild;
        }



        /// <summary>
        /// Returns the Intersection of given gridline from PARENT to this.
        /// </summary>
        internal PointFloat Intersection(double Value)
        {
            // The real line's own value is the real part and the argument is the imaginary part;
            // imaginary lines swap the two. The result is the pixel position of that crossing.
            if (this.Type == GridLineType.Real)
            {
                using (var pointSmith = new PointSmith(this.Value, Value, true))
                {
                    return Tree.m_Axis.ValueToCoord(pointSmith);
                }
            }
            else
            {
                using (var pointSmith = new PointSmith(Value, this.Value, true))
                {
                    return Tree.m_Axis.ValueToCoord(pointSmith);
                }
            }
        }

        /// <summary>
        /// Value changes trigger the full rebuild, while cut point changes redo only points and
        /// angles.
        /// </summary>
        internal void UpdateArcDefs()
        {
            if (m_bValueDirty)
            {
                UpdateCircleData();
                // With no view, the value flag stays set, so a later call retries the rebuild.
                if (Tree.m_Axis.m_View == null) return;
                m_bValueDirty = false;
                // A new circle invalidates the points and angles, so the second stage is forced.
                m_bCutPointDirty = true;
            }
            if (m_bCutPointDirty)
            {
                UpdateInitialPoints();
                UpdateInitialAngles();
                m_bCutPointDirty = false;
            }
        }
    }
}
