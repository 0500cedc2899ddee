/*
 * Builds and draws one axis of the chart's 3D view, and hands back the text items that go with it:
 * tick labels, title, units and the title and units shadow stacks. RenderAxis3D needs both
 * m_view3D and lmtbs. When it has them, it rebuilds only if the axis is flagged, has no nauww yet,
 * has a pending title interaction or is blinking; otherwise it reuses what the last rebuild cached
 * on the axis. A rebuild picks the two box corners and the plane for the axis location, lets
 * SetAxisPosition derive all corners, and fills the body, nib and tick buffers from tick values
 * found by the automatic, custom, logarithmic or linear path. It also creates the label, title and
 * units items, placing each label with CalculateLabelEllipseAlignedCenter. Every call that gets
 * past the checks then sets blend states, draws the cached buffers and the title and units boxes,
 * restores the 3D state and returns the cached items.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        #region RenderAxis3D(Axis3DBase axis)

        /// <summary>
        /// Renders a 3D axis
        /// </summary>
        /// <param name="axis"></param>
        /// <param name="_rectsAxisLabels"></param>
        /// <param name="_axisUnits"></param>
        /// <param name="_rectsAxisUnitsShadows"></param>
        /// <param name="_axisTitle"></param>
        /// <param name="_rectsAxisTitleShadows"></param>
        private void RenderAxis3D(Axis3DBase axis, out List<BatchTextDrawItem> _rectsAxisLabels,
            out BatchTextDrawItem _axisUnits, out List<BatchTextDrawItem> _rectsAxisUnitsShadows,
            out BatchTextDrawItem _axisTitle, out List<BatchTextDrawItem> _rectsAxisTitleShadows)
        {
            // Every out parameter must be set before any return, so all five start as null; the
            // no-view return just below hands back exactly these nulls.
            _rectsAxisLabels = null;
            _axisUnits = null;
            _rectsAxisUnitsShadows = null;
            _axisTitle = null;
            _rectsAxisTitleShadows = null;

            // Without a 3D view there is no box to measure and no parent for the axis, so the
            // method posts a debug-severity null-reference message through ReportChartMessage and
            // leaves without drawing anything.
            if (m_view3D == null)
            {
                ReportChartMessage(MessageSeverity.Debug, MessageType.NullReference, m_view3D, global::gtbbp.ljpln(83765), null, false, null);
                return;
            }

            // Parents the axis to the current view on every call, whether or not a rebuild
            // follows, so the parent is set again even on calls that only redraw cached buffers.
            axis?.ChangeParentChartNode(m_view3D);

            // With lmtbs missing, no corners, camera or screen conversions are available. The
            // title, units and shadow items cached by the last rebuild are handed back as they
            // are, labels come back null, and nothing is drawn on this call.
            if (lmtbs == null)
            {
                _rectsAxisLabels = null;
                _axisUnits = axis.nauxd;
                _rectsAxisUnitsShadows = axis.nauxf;
                _axisTitle = axis.nauxc;
                _rectsAxisTitleShadows = axis.nauxe;
                return;
            }

            // A rebuild is forced when natsc is set, when nauww is still null (it only receives a
            // value at the end of a rebuild, so an axis never rebuilt is rebuilt), when the
            // title's m_bFireUserInteractiveEvent is set, or when the axis is under user
            // interaction with Blink highlight, which makes a blinking axis rebuild on every call.
            // natsc and the title flag are cleared once the rebuild finishes.
            bool forceRedraw = false;
            if (axis.natsc || axis.nauww == null || (axis.m_title != null && axis.m_title.m_bFireUserInteractiveEvent) ||
                (axis.m_bUserInteraction && axis.m_mouseHighlight == Highlight.Blink))
                forceRedraw = true;

            // Everything inside this block runs only on a rebuild; the colour refresh, state
            // changes and drawing after it run on every call that reaches them.
            if (forceRedraw)
            {
                // Corners of the view box. Each location branch below takes two of them as the
                // axis ends and copies the across-axis coordinates of one of them into the shift
                // values.
                Views.View3D.BoundBox3D lCorners = lmtbs.GetViewBoundBox();

                // Drops the cached title, units and shadow items before rebuilding. They are
                // recreated further down only when the title or units object exists and is
                // visible, so a hidden one is left null here and the box-drawing steps after the
                // rebuild skip it.
                _axisUnits = null;
                _axisTitle = null;
                _rectsAxisUnitsShadows = null;
                _rectsAxisTitleShadows = null;
                axis.nauxc = null;
                axis.nauxe = null;
                axis.nauxd = null;
                axis.nauxf = null;

                //Axisdrawing
                global::ElvaRo.RenderingEngine.DrawData lrftAxisDrawing = null;
                // Fresh buffers for this rebuild: the axis body, the handle nib and the rectangle
                // nib. They replace nauww, nauwu and nauwv at the end of the rebuild, right after
                // the old ones are disposed.
                global::ElvaRo.RenderingEngine.DrawData lRDclrAxisDrawing = null;
                global::ElvaRo.RenderingEngine.DrawData lRDrtfRectangle = null;

                // Label items are rebuilt from scratch: the tick loop appends one
                // BatchTextDrawItem per tick value inside the range, and this same list object is
                // handed back through _rectsAxisLabels.
                axis.nauwz.Clear();

                // Colour 1 goes to the axis body, and colours 2 and 3 both start as the drag nib
                // colour. The highlight block may replace colour 2 for the minimum nib, colour 3
                // for the maximum nib, or colour 1 for the line, going by which part each matched
                // flag stands for.
                int lAxisColor1 = axis.m_axisColor.ToArgb();
                int lAxisColor2 = axis.m_axisDragNib.natja.ToArgb();
                int lAxisColor3 = axis.m_axisDragNib.natja.ToArgb();
                int lSegmentCount = 6;

                // Axis end points chosen by the location branches; they stay at the origin if no
                // location value matches.
                SharpDX.Vector3 lAxisStartCornerLight = new SharpDX.Vector3();
                SharpDX.Vector3 lAxisEndCornerLight = new SharpDX.Vector3();
                SharpDX.Vector3 laxistitletrans = new SharpDX.Vector3();
                SharpDX.Vector3 ldistanceunitstoaxisshift = new SharpDX.Vector3();

                // Passed unchanged to every Update3DAxisPosition and Update3DAxisNibPosition call
                // below.
                bool lbDrawFlag = true;

                // Any highlight mode other than None enables recolouring; whether a part is
                // recoloured depends on the hit part and drag mode tested below.
                bool bHighLightXYZ = axis.m_mouseHighlight != Highlight.None;

                if (bHighLightXYZ)
                {
                    // Each flag pairs a hit part with a drag mode: matchedX is the minimum nib or
                    // a ScaleMinimum drag, matchedY the maximum nib or a ScaleMaximum drag,
                    // matchedZ the line or a Scroll drag. A part counts as matched if the mouse is
                    // over it or it is being dragged.
                    var matchedX = axis.m_hitPart == Axis3DBase.HitPart.MinimumNib ||
                                   axis.m_dragMode == Axis3DBase.DragMode.ScaleMinimum;
                    var matchedY = axis.m_hitPart == Axis3DBase.HitPart.MaximumNib ||
                                   axis.m_dragMode == Axis3DBase.DragMode.ScaleMaximum;
                    var matchedZ = axis.m_hitPart == Axis3DBase.HitPart.Line ||
                                   axis.m_dragMode == Axis3DBase.DragMode.Scroll;

                    // Blink uses the lmtby colour and increments lmtcq on each rebuild; other
                    // modes use DefaultColors.SimpleHighlightGradient. In both, nibs change only
                    // when not scrolling and the line only when not scaling. Example: hovering the
                    // minimum nib with no drag recolours colour 2 only, while a Scroll drag
                    // recolours colour 1 even if the pointer sits over a nib. If both nib flags
                    // hold, the else-if lets the minimum nib win.
                    if (axis.m_mouseHighlight == Highlight.Blink)
                    {
                        lmtcq++;

                        if (matchedX && axis.m_dragMode != Axis3DBase.DragMode.Scroll) lAxisColor2 = lmtby.ToArgb();
                        else if (matchedY && axis.m_dragMode != Axis3DBase.DragMode.Scroll) lAxisColor3 = lmtby.ToArgb();

                        if (matchedZ && (axis.m_dragMode != Axis3DBase.DragMode.ScaleMaximum
                                         && axis.m_dragMode != Axis3DBase.DragMode.ScaleMinimum))
                        { lAxisColor1 = lmtby.ToArgb(); }
                    }
                    else
                    {
                        if (matchedX && axis.m_dragMode != Axis3DBase.DragMode.Scroll) lAxisColor2 = DefaultColors.SimpleHighlightGradient.ToArgb();
                        else if (matchedY && axis.m_dragMode != Axis3DBase.DragMode.Scroll) lAxisColor3 = DefaultColors.SimpleHighlightGradient.ToArgb();

                        if (matchedZ && (axis.m_dragMode != Axis3DBase.DragMode.ScaleMaximum
                                         && axis.m_dragMode != Axis3DBase.DragMode.ScaleMinimum))
                        { lAxisColor1 = DefaultColors.SimpleHighlightGradient.ToArgb(); }
                    }
                }

                // Length of the view box along this axis (width, height or depth);
                // AxisValueToCoord maps each tick value into it. It stays 0 if m_dimension matches
                // none of X, Y and Z.
                double lRangeLength = 0.0;

                // Creates the three empty buffers from the colours, the six-segment count and
                // m_bReversed; Update3DAxisPosition and Update3DAxisNibPosition fill them further
                // down.
                m_rd.Initialize3DAxisDrawData(lAxisColor1, lAxisColor2, lAxisColor3, lSegmentCount,
                 axis.m_bReversed, out lrftAxisDrawing, out lRDclrAxisDrawing,
                 out lRDrtfRectangle);

                // Write index shared by the Update3D calls; it is reset to 0 before each nib
                // buffer so that every buffer is filled from its start.
                int lArrayIndex = 0;

                #region Form titles and units

                float lAxisThicknessSharp;

                // Axis thickness as a float for the vector math; the location branches derive
                // lthicknessplus from it.
                lAxisThicknessSharp = (float)axis.m_dAxisThickness;

                // lthicknesstickmajor and ltickminorthickness hold the major and minor tick line
                // lengths. lthickness and lthicknessminor are filled by SetTickThickness or SetTitleThickness.
                float lthicknesstickmajor = 0,
                    lthickness = 0,
                    lthicknessminor = 0,
                    ltickminorthickness = 0,
                    lthicknessplus = 0;

                // Tick offsets. The location branches copy the two across-axis components from a
                // box corner, and the along-axis component is overwritten for each major or minor
                // tick value from AxisValueToCoord. All three are added to the tick ends from
                // SetAxisPosition.
                float lShiftX = 0,
                    lShiftY = 0,
                    lShiftZ = 0;

                // True when the title or units alignment is one of the three Outside values. In
                // each branch it sets the sign of the offset that moves the title or units away
                // from the axis.
                bool ltitlebytickmajorbylengthright = false,
                    lunitsbytickmajorbylengthright = false;

                // Offsets of the title and units from the axis, read from their m_dDistanceToAxis;
                // they stay 0 when the objects are absent.
                float ldistancetitletoaxis = 0,
                      ldistanceunitstoaxis = 0;

                if (axis.m_title != null)
                {
                    if (axis.m_title != null)
                    {
                        // OutsideBeginning, OutsideCenter and OutsideEnd set the flag; every
                        // Inside value leaves it false.
                        ltitlebytickmajorbylengthright = axis.m_title.Alignment ==
                                                         AxisTitleAlignment3D.OutsideBeginning ||
                                                         axis.m_title.Alignment == AxisTitleAlignment3D.OutsideCenter ||
                                                         axis.m_title.Alignment == AxisTitleAlignment3D.OutsideEnd;

                        ldistancetitletoaxis = (float)axis.m_title.m_dDistanceToAxis;
                    }

                    if (axis.m_units != null)
                    {
                        lunitsbytickmajorbylengthright = axis.m_units.Alignment ==
                                                         AxisTitleAlignment3D.OutsideBeginning ||
                                                         axis.m_units.Alignment == AxisTitleAlignment3D.OutsideCenter ||
                                                         axis.m_units.Alignment == AxisTitleAlignment3D.OutsideEnd;

                        ldistanceunitstoaxis = (float)axis.m_units.m_dDistanceToAxis;
                    }
                }

                // A missing tick style leaves its line length at 0, and SetAxisPosition then receives a zero
                // length.
                if (axis.m_majorTickStyle != null)
                { lthicknesstickmajor = axis.m_majorTickStyle.m_iLineLength; }

                if (axis.m_minorTickStyle != null)
                { ltickminorthickness = axis.m_minorTickStyle.m_iLineLength; }
                #endregion

                // Plane the axis is built in, passed to SetAxisPosition; the matching location
                // branch overwrites this XY default. Across all 24 location and plane cases, the
                // Inside pattern (SetTitleThickness) moves Outside-aligned title and units in the
                // + direction of the offset axis, and the Outside pattern (SetTickThickness) moves
                // them in the − direction.
                Plane3D startplane = Plane3D.XY;

                // Each location branch does four things: picks the two box corners the axis runs
                // between, fixes the two shift components that do not move along the axis, sets
                // lthicknessplus and the tick thicknesses, and sets the title and units offsets.
                // In every branch the alignment passed on is the one that shifts by the full
                // thickness: Outside goes to SetTickThickness, Inside goes to SetTitleThickness.
                if (axis.m_dimension == AxisDimension3D.X)
                {
                    // The cast relies on m_dimension agreeing with the axis subclass; if they
                    // disagree, the cast throws InvalidCastException.
                    AxisX3D tmpX = (AxisX3D)axis;

                    lRangeLength = lmtbs.m_dimensions.m_dWidth;

                    // TopFront runs from fkryy to fkryz. fkryy also starts the TopLeft Z axis and
                    // ends the FrontLeft Y axis, so those three axes meet at that corner.
                    if (tmpX.m_location == AxisXLocation3D.TopFront)
                    {
                        lAxisStartCornerLight = lCorners.fkryy;
                        lAxisEndCornerLight = lCorners.fkryz;

                        // lShiftY and lShiftZ take the start corner's Y and Z; lShiftX stays 0
                        // until the tick loop sets it for each value.
                        lShiftY = lCorners.fkryy.Y;
                        lShiftZ = lCorners.fkryy.Z;

                        // XY plane, Inside pattern: lthicknessplus is the full −thickness for
                        // Inside alignment, half of it for AtCorner and 0 for Outside. Example:
                        // thickness 4 with AtCorner gives −2. Title and units shift along Y, by
                        // +distance for Outside alignments and −distance otherwise.
                        if (tmpX.m_orientationPlane == PlaneXAxis3D.XY)
                        {
                            startplane = Plane3D.XY;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            // SetTitleThickness fills lthickness and lthicknessminor, which go on
                            // to SetAxisPosition together with the two tick lengths.
                            SetTitleThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Inside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(0, ldistancetitletoaxis, 0);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(0, -ldistancetitletoaxis, 0);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, ldistanceunitstoaxis, 0);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, -ldistanceunitstoaxis, 0);
                            }
                        }
                        else
                        {
                            // In the XZ plane TopFront uses the Outside pattern: Outside alignment
                            // gets the full −thickness, SetTickThickness supplies the thickness
                            // values, and title and units shift along Z, by −distance for Outside
                            // alignments and +distance otherwise. Example: distance 10 with
                            // OutsideCenter gives (0, 0, −10).
                            startplane = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            // SetTickThickness fills lthickness and lthicknessminor here in place
                            // of SetTitleThickness.
                            SetTickThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Outside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(0, 0, -ldistancetitletoaxis);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(0, 0, ldistancetitletoaxis);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, 0, -ldistanceunitstoaxis);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, 0, ldistanceunitstoaxis);
                            }
                        }
                    }
                    else if (tmpX.m_location == AxisXLocation3D.TopBack)
                    {
                        // TopBack runs from fkrzc to fkrzd and keeps the Inside pattern in both
                        // planes: full −thickness for Inside alignment, half for AtCorner,
                        // SetTitleThickness for the rest. Outside alignments move +Y in XY and +Z
                        // in XZ, the opposite Z sign from TopFront in XZ.
                        lAxisStartCornerLight = lCorners.fkrzc;
                        lAxisEndCornerLight = lCorners.fkrzd;

                        lShiftY = lCorners.fkrzc.Y;
                        lShiftZ = lCorners.fkrzc.Z;

                        if (tmpX.m_orientationPlane == PlaneXAxis3D.XY)
                        {
                            startplane = Plane3D.XY;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            SetTitleThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Inside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(0, ldistancetitletoaxis, 0);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(0, -ldistancetitletoaxis, 0);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, ldistanceunitstoaxis, 0);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, -ldistanceunitstoaxis, 0);
                            }
                        }
                        else
                        {
                            startplane = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            SetTitleThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Inside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(0, 0, ldistancetitletoaxis);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(0, 0, -ldistancetitletoaxis);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, 0, ldistanceunitstoaxis);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, 0, -ldistanceunitstoaxis);
                            }
                        }
                    }
                    else if (tmpX.m_location == AxisXLocation3D.BottomBack)
                    {
                        // BottomBack runs from fkrze to fkrzf. In XY it uses the Outside pattern,
                        // with Outside alignments moving −Y, the reverse of the top edges; in XZ
                        // it uses the Inside pattern with the same +Z offsets as TopBack.
                        lAxisStartCornerLight = lCorners.fkrze;
                        lAxisEndCornerLight = lCorners.fkrzf;

                        lShiftY = lCorners.fkrze.Y;
                        lShiftZ = lCorners.fkrze.Z;

                        if (tmpX.m_orientationPlane == PlaneXAxis3D.XY)
                        {
                            startplane = Plane3D.XY;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            SetTickThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Outside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(0, -ldistancetitletoaxis, 0);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(0, ldistancetitletoaxis, 0);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, -ldistanceunitstoaxis, 0);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, ldistanceunitstoaxis, 0);
                            }
                        }
                        else
                        {
                            startplane = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            SetTitleThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Inside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(0, 0, ldistancetitletoaxis);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(0, 0, -ldistancetitletoaxis);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, 0, ldistanceunitstoaxis);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, 0, -ldistanceunitstoaxis);
                            }
                        }
                    }
                    else if (tmpX.m_location == AxisXLocation3D.BottomFront)
                    {
                        // BottomFront runs from fkrza to fkrzb and uses the Outside pattern in
                        // both planes. Outside alignments move −Y in XY and −Z in XZ. Example:
                        // distance 12 in XZ gives (0, 0, −12) for OutsideBeginning and (0, 0, 12)
                        // for InsideBeginning.
                        lAxisStartCornerLight = lCorners.fkrza;
                        lAxisEndCornerLight = lCorners.fkrzb;

                        lShiftY = lCorners.fkrza.Y;
                        lShiftZ = lCorners.fkrza.Z;

                        if (tmpX.m_orientationPlane == PlaneXAxis3D.XY)
                        {
                            startplane = Plane3D.XY;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            SetTickThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Outside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(0, -ldistancetitletoaxis, 0);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(0, ldistancetitletoaxis, 0);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, -ldistanceunitstoaxis, 0);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, ldistanceunitstoaxis, 0);
                            }
                        }
                        else
                        {
                            startplane = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            SetTickThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Outside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(0, 0, -ldistancetitletoaxis);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(0, 0, ldistancetitletoaxis);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, 0, -ldistanceunitstoaxis);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, 0, ldistanceunitstoaxis);
                            }
                        }
                    }
                }
                else if (axis.m_dimension == AxisDimension3D.Y)
                {
                    // Y axes span the box height; as with X, the cast relies on m_dimension
                    // agreeing with the subclass.
                    AxisY3D tmpY = (AxisY3D)axis;
                    lRangeLength = lmtbs.m_dimensions.m_dHeight;

                    // FrontLeft runs from fkrza up to fkryy, and its across-axis shifts come from
                    // the end corner fkryy. Both planes use the Outside pattern; Outside
                    // alignments move −X in XY and −Z in YZ.
                    if (tmpY.m_location == AxisYLocation3D.FrontLeft)
                    {
                        lAxisStartCornerLight = lCorners.fkrza;
                        lAxisEndCornerLight = lCorners.fkryy;

                        // For Y axes lShiftX and lShiftZ are copied from a corner, and lShiftY is
                        // left for the tick loop.
                        lShiftX = lCorners.fkryy.X;
                        lShiftZ = lCorners.fkryy.Z;

                        if (tmpY.m_orientationPlane == PlaneYAxis3D.XY)
                        {
                            startplane = Plane3D.XY;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            SetTickThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Outside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(-ldistancetitletoaxis, 0, 0);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(ldistancetitletoaxis, 0, 0);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(-ldistanceunitstoaxis, 0, 0);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(ldistanceunitstoaxis, 0, 0);
                            }
                        }
                        else
                        {
                            startplane = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            SetTickThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Outside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(0, 0, -ldistancetitletoaxis);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(0, 0, ldistancetitletoaxis);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, 0, -ldistanceunitstoaxis);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, 0, ldistanceunitstoaxis);
                            }
                        }
                    }
                    else if (tmpY.m_location == AxisYLocation3D.FrontRight)
                    {
                        // FrontRight runs from fkrzb to fkryz. In XY it switches to the Inside
                        // pattern, with Outside alignments moving +X, the mirror of FrontLeft; in
                        // YZ it keeps the Outside pattern, with −Z for Outside alignments.
                        lAxisStartCornerLight = lCorners.fkrzb;
                        lAxisEndCornerLight = lCorners.fkryz;

                        lShiftX = lCorners.fkryz.X;
                        lShiftZ = lCorners.fkryz.Z;

                        if (tmpY.m_orientationPlane == PlaneYAxis3D.XY)
                        {
                            startplane = Plane3D.XY;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            SetTitleThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Inside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(ldistancetitletoaxis, 0, 0);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(-ldistancetitletoaxis, 0, 0);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(ldistanceunitstoaxis, 0, 0);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(-ldistanceunitstoaxis, 0, 0);
                            }
                        }
                        else
                        {
                            startplane = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            SetTickThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Outside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(0, 0, -ldistancetitletoaxis);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(0, 0, ldistancetitletoaxis);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, 0, -ldistanceunitstoaxis);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, 0, ldistanceunitstoaxis);
                            }
                        }
                    }
                    else if (tmpY.m_location == AxisYLocation3D.BackLeft)
                    {
                        // BackLeft runs from fkrze to fkrzc. XY uses the Outside pattern with −X
                        // for Outside alignments, like FrontLeft; YZ uses the Inside pattern with
                        // +Z for Outside alignments, the opposite of the front edges.
                        lAxisStartCornerLight = lCorners.fkrze;
                        lAxisEndCornerLight = lCorners.fkrzc;

                        lShiftX = lCorners.fkrzc.X;
                        lShiftZ = lCorners.fkrzc.Z;

                        if (tmpY.m_orientationPlane == PlaneYAxis3D.XY)
                        {
                            startplane = Plane3D.XY;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            SetTickThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Outside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(-ldistancetitletoaxis, 0, 0);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(ldistancetitletoaxis, 0, 0);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(-ldistanceunitstoaxis, 0, 0);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(ldistanceunitstoaxis, 0, 0);
                            }
                        }
                        else
                        {
                            startplane = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            SetTitleThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Inside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(0, 0, ldistancetitletoaxis);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(0, 0, -ldistancetitletoaxis);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, 0, ldistanceunitstoaxis);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, 0, -ldistanceunitstoaxis);
                            }
                        }
                    }
                    else if (tmpY.m_location == AxisYLocation3D.BackRight)
                    {
                        // BackRight runs from fkrzf to fkrzd and uses the Inside pattern in both
                        // planes: Outside alignments move +X in XY and +Z in YZ.
                        lAxisStartCornerLight = lCorners.fkrzf;
                        lAxisEndCornerLight = lCorners.fkrzd;

                        lShiftX = lCorners.fkrzd.X;
                        lShiftZ = lCorners.fkrzd.Z;

                        if (tmpY.m_orientationPlane == PlaneYAxis3D.XY)
                        {
                            startplane = Plane3D.XY;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            SetTitleThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Inside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(ldistancetitletoaxis, 0, 0);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(-ldistancetitletoaxis, 0, 0);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(ldistanceunitstoaxis, 0, 0);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(-ldistanceunitstoaxis, 0, 0);
                            }
                        }
                        else
                        {
                            startplane = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            SetTitleThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Inside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(0, 0, ldistancetitletoaxis);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(0, 0, -ldistancetitletoaxis);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, 0, ldistanceunitstoaxis);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, 0, -ldistanceunitstoaxis);
                            }
                        }
                    }
                }
                else if (axis.m_dimension == AxisDimension3D.Z)
                {
                    // Z axes span the box depth. Each runs from a corner that a front X or Y edge
                    // above uses to one that a back edge uses.
                    AxisZ3D tmpZ = (AxisZ3D)axis;

                    lRangeLength = lmtbs.m_dimensions.m_dDepth;

                    // TopLeft runs from fkryy to fkrzc. XZ uses the Outside pattern with −X for
                    // Outside alignments; YZ uses the Inside pattern with +Y for Outside
                    // alignments.
                    if (tmpZ.m_location == AxisZLocation3D.TopLeft)
                    {
                        lAxisStartCornerLight = lCorners.fkryy;
                        lAxisEndCornerLight = lCorners.fkrzc;

                        // For Z axes lShiftX and lShiftY are copied from the start corner, and
                        // lShiftZ is left for the tick loop.
                        lShiftX = lCorners.fkryy.X;
                        lShiftY = lCorners.fkryy.Y;

                        if (tmpZ.m_orientationPlane == PlaneZAxis3D.XZ)
                        {
                            startplane = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            SetTickThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Outside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(-ldistancetitletoaxis, 0, 0);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(ldistancetitletoaxis, 0, 0);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(-ldistanceunitstoaxis, 0, 0);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(ldistanceunitstoaxis, 0, 0);
                            }
                        }
                        else
                        {
                            startplane = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            SetTitleThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Inside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(0, ldistancetitletoaxis, 0);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(0, -ldistancetitletoaxis, 0);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, ldistanceunitstoaxis, 0);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, -ldistanceunitstoaxis, 0);
                            }
                        }
                    }
                    // These Z location tests are separate ifs rather than an else-if chain;
                    // because each compares the same m_location with a different value, at most
                    // one body runs. TopRight runs from fkryz to fkrzd with the Inside pattern in
                    // both planes: Outside alignments move +X in XZ and +Y in YZ.
                    if (tmpZ.m_location == AxisZLocation3D.TopRight)
                    {
                        lAxisStartCornerLight = lCorners.fkryz;
                        lAxisEndCornerLight = lCorners.fkrzd;

                        lShiftX = lCorners.fkryz.X;
                        lShiftY = lCorners.fkryz.Y;

                        if (tmpZ.m_orientationPlane == PlaneZAxis3D.XZ)
                        {
                            startplane = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            SetTitleThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Inside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(ldistancetitletoaxis, 0, 0);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(-ldistancetitletoaxis, 0, 0);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(ldistanceunitstoaxis, 0, 0);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(-ldistanceunitstoaxis, 0, 0);
                            }
                        }
                        else
                        {
                            startplane = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            SetTitleThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Inside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(0, ldistancetitletoaxis, 0);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(0, -ldistancetitletoaxis, 0);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, ldistanceunitstoaxis, 0);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, -ldistanceunitstoaxis, 0);
                            }
                        }
                    }
                    // BottomLeft runs from fkrza to fkrze with the Outside pattern in both planes:
                    // Outside alignments move −X in XZ and −Y in YZ.
                    if (tmpZ.m_location == AxisZLocation3D.BottomLeft)
                    {
                        lAxisStartCornerLight = lCorners.fkrza;
                        lAxisEndCornerLight = lCorners.fkrze;

                        lShiftX = lCorners.fkrza.X;
                        lShiftY = lCorners.fkrza.Y;

                        if (tmpZ.m_orientationPlane == PlaneZAxis3D.XZ)
                        {
                            startplane = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            SetTickThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Outside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(-ldistancetitletoaxis, 0, 0);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(ldistancetitletoaxis, 0, 0);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(-ldistanceunitstoaxis, 0, 0);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(ldistanceunitstoaxis, 0, 0);
                            }
                        }
                        else
                        {
                            startplane = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            SetTickThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Outside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(0, -ldistancetitletoaxis, 0);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(0, ldistancetitletoaxis, 0);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, -ldistanceunitstoaxis, 0);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, ldistanceunitstoaxis, 0);
                            }
                        }
                    }
                    // BottomRight runs from fkrzb to fkrzf. XZ uses the Inside pattern with +X for
                    // Outside alignments; YZ uses the Outside pattern with −Y for Outside
                    // alignments.
                    if (tmpZ.m_location == AxisZLocation3D.BottomRight)
                    {
                        lAxisStartCornerLight = lCorners.fkrzb;
                        lAxisEndCornerLight = lCorners.fkrzf;

                        lShiftX = lCorners.fkrzb.X;
                        lShiftY = lCorners.fkrzb.Y;

                        if (tmpZ.m_orientationPlane == PlaneZAxis3D.XZ)
                        {
                            startplane = Plane3D.XZ;

                            if (axis.m_alignment == AxisAlignment3D.Inside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            SetTitleThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Inside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(ldistancetitletoaxis, 0, 0);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(-ldistancetitletoaxis, 0, 0);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(ldistanceunitstoaxis, 0, 0);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(-ldistanceunitstoaxis, 0, 0);
                            }
                        }
                        else
                        {
                            startplane = Plane3D.YZ;

                            if (axis.m_alignment == AxisAlignment3D.Outside)
                            {
                                lthicknessplus = -lAxisThicknessSharp;
                            }
                            else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                            {
                                lthicknessplus = -lAxisThicknessSharp / 2.0f;
                            }

                            SetTickThickness(axis, out lthickness, out lthicknessminor, AxisAlignment3D.Outside);

                            if (ltitlebytickmajorbylengthright)
                            {
                                laxistitletrans = new SharpDX.Vector3(0, -ldistancetitletoaxis, 0);
                            }
                            else
                            {
                                laxistitletrans = new SharpDX.Vector3(0, ldistancetitletoaxis, 0);
                            }

                            if (lunitsbytickmajorbylengthright)
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, -ldistanceunitstoaxis, 0);
                            }
                            else
                            {
                                ldistanceunitstoaxisshift = new SharpDX.Vector3(0, ldistanceunitstoaxis, 0);
                            }
                        }
                    }
                }

                // Both ends pass through lmtbs.ysdap with 0.25f before SetAxisPosition, while tick
                // end points later use 0.5f. The label direction test and the title and units
                // lines all measure from these adjusted ends.
                lAxisStartCornerLight = lmtbs.ysdap(lAxisStartCornerLight, 0.25f);
                lAxisEndCornerLight = lmtbs.ysdap(lAxisEndCornerLight, 0.25f);

                SharpDX.Vector3 lAxisCorner1, lAxisCorner2, lAxisCorner3, lAxisCorner4,
                    lHandleCorner1, lHandleCorner2, lHandleCorner3, lHandleCorner4,
                    lRectCorner1, lRectCorner2, lRectCorner3, lRectCorner4,
                    lMajorTickStart, lMajorTickEnd, lMinorTickStart, lMinorTickEnd,
                    lBoundsMin, lBoundsMax;

                // SetAxisPosition derives every corner from the two ends, the plane and the thickness
                // values. All boxes and buffers below use only its outputs.
                SetAxisPosition(axis, lAxisStartCornerLight, lAxisEndCornerLight, startplane, lAxisThicknessSharp,
                    lthicknessplus, lthicknesstickmajor, lthickness, ltickminorthickness, lthicknessminor,
                    out lAxisCorner1, out lAxisCorner2, out lAxisCorner3, out lAxisCorner4,
                    out lHandleCorner1, out lHandleCorner2, out lHandleCorner3, out lHandleCorner4,
                    out lRectCorner1, out lRectCorner2, out lRectCorner3, out lRectCorner4,
                    out lMajorTickStart, out lMajorTickEnd, out lMinorTickStart, out lMinorTickEnd,
                    out lBoundsMin, out lBoundsMax);

                // draw axis line.
                m_rd.Update3DAxisPosition(ref lrftAxisDrawing, ref lArrayIndex, ref lAxisCorner1,
                    ref lAxisCorner2, ref lAxisCorner3, ref lAxisCorner4,
                    ref lmtbs.m_camera.relativeViewPos, lbDrawFlag);

                // m_axisDrawData stores the body box from corners 1 and 4, and nauxk the overall
                // bounds from SetAxisPosition; both are refreshed only on a rebuild.
                axis.m_axisDrawData = new SharpDX.BoundingBox(lAxisCorner1, lAxisCorner4);

                axis.nauxk = new SharpDX.BoundingBox(lBoundsMin, lBoundsMax);

                // Nib geometry and hit boxes are built only when mouse scaling is allowed.
                // Otherwise nauwu and nauwv are still replaced at the end by the unfilled buffers,
                // nauxi and nauxj keep their earlier boxes, and the draw step skips both nib
                // buffers.
                if (axis.m_bAllowMouseScaling)
                {
                    lArrayIndex = 0; //nullify

                    // Draw axis cursorHandles
                    m_rd.Update3DAxisNibPosition(ref lRDclrAxisDrawing, ref lArrayIndex,
                   ref lHandleCorner1, ref lHandleCorner2,
                   ref lHandleCorner3, ref lHandleCorner4,
                   ref lmtbs.m_camera.relativeViewPos, lbDrawFlag);

                    // The handle box and rectangle box trade places when the axis is reversed:
                    // normally nauxi gets the handle corners and nauxj the rectangle corners, and
                    // reversed it is the other way round. The buffers are not swapped: handle
                    // corners always go to lRDclrAxisDrawing and rectangle corners to
                    // lRDrtfRectangle.
                    if (axis.m_bReversed)
                    {
                        axis.nauxi = new SharpDX.BoundingBox(lRectCorner1,
                       lRectCorner3);

                        axis.nauxj = new SharpDX.BoundingBox(lHandleCorner1,
                            lHandleCorner3);
                    }
                    else
                    {
                        axis.nauxi = new SharpDX.BoundingBox(lHandleCorner1,
                     lHandleCorner3);

                        axis.nauxj = new SharpDX.BoundingBox(lRectCorner1,
                       lRectCorner3);
                    }

                    lArrayIndex = 0; //nullify

                    // Draw axis cursorHandles
                    m_rd.Update3DAxisNibPosition(ref lRDrtfRectangle, ref lArrayIndex,
                   ref lRectCorner1, ref lRectCorner2,
                   ref lRectCorner3, ref lRectCorner4,
                   ref lmtbs.m_camera.relativeViewPos, lbDrawFlag);
                }

                // Half of the view's width, height and depth; the sign pattern chosen below scales
                // it into the point of the plane stored in nauxr.
                SharpDX.Vector3 rangecenter = new SharpDX.Vector3((float)(m_view3D.m_dimensions.m_dWidth / 2.0),
                      (float)(m_view3D.m_dimensions.m_dHeight / 2.0),
                      (float)(m_view3D.m_dimensions.m_dDepth / 2.0));

                SharpDX.Vector3 rangecentering1 = new SharpDX.Vector3();
                SharpDX.Vector3 rangecentering2 = new SharpDX.Vector3();

                // Here the axis subclass, rather than m_dimension, picks the plane data.
                if (axis is AxisX3D)
                {
                    AxisX3D tmp = axis as AxisX3D;
                    // The plane normal is Z when the X axis lies in XY and Y otherwise.
                    // rangecentering2 holds ±1 on each across-axis component: in this plane data,
                    // top, right and back are + and bottom, left and front are −.
                    rangecentering1 = tmp.m_orientationPlane == PlaneXAxis3D.XY ? new SharpDX.Vector3(0, 0, 1) : new SharpDX.Vector3(0, 1, 0);
                    switch (tmp.m_location)
                    {
                        case AxisXLocation3D.BottomBack:
                            {
                                rangecentering2 = new SharpDX.Vector3(0, -1, 1);
                                break;
                            }
                        case AxisXLocation3D.BottomFront:
                            {
                                rangecentering2 = new SharpDX.Vector3(0, -1, -1);
                                break;
                            }
                        case AxisXLocation3D.TopBack:
                            {
                                rangecentering2 = new SharpDX.Vector3(0, 1, 1);
                                break;
                            }
                        case AxisXLocation3D.TopFront:
                            {
                                rangecentering2 = new SharpDX.Vector3(0, 1, -1);
                                break;
                            }
                    }
                }
                else if (axis is AxisY3D)
                {
                    AxisY3D tmp = axis as AxisY3D;
                    // Y axes: the normal is Z in the XY plane and X otherwise; the sign pattern
                    // sets X by left or right and Z by front or back.
                    rangecentering1 = tmp.m_orientationPlane == PlaneYAxis3D.XY ? new SharpDX.Vector3(0, 0, 1) : new SharpDX.Vector3(1, 0, 0);
                    switch (tmp.m_location)
                    {
                        case AxisYLocation3D.FrontLeft:
                            {
                                rangecentering2 = new SharpDX.Vector3(-1, 0, -1);
                                break;
                            }
                        case AxisYLocation3D.BackLeft:
                            {
                                rangecentering2 = new SharpDX.Vector3(-1, 0, 1);
                                break;
                            }
                        case AxisYLocation3D.FrontRight:
                            {
                                rangecentering2 = new SharpDX.Vector3(1, 0, -1);
                                break;
                            }
                        case AxisYLocation3D.BackRight:
                            {
                                rangecentering2 = new SharpDX.Vector3(1, 0, 1);
                                break;
                            }
                    }
                }
                else if (axis is AxisZ3D)
                {
                    AxisZ3D tmp = axis as AxisZ3D;
                    // Z axes: the normal is Y in the XZ plane and X otherwise; the sign pattern
                    // sets X by left or right and Y by top or bottom.
                    rangecentering1 = tmp.m_orientationPlane == PlaneZAxis3D.XZ ? new SharpDX.Vector3(0, 1, 0) : new SharpDX.Vector3(1, 0, 0);
                    switch (tmp.m_location)
                    {
                        case AxisZLocation3D.BottomRight:
                            {
                                rangecentering2 = new SharpDX.Vector3(1, -1, 0);
                                break;
                            }
                        case AxisZLocation3D.BottomLeft:
                            {
                                rangecentering2 = new SharpDX.Vector3(-1, -1, 0);
                                break;
                            }
                        case AxisZLocation3D.TopLeft:
                            {
                                rangecentering2 = new SharpDX.Vector3(-1, 1, 0);
                                break;
                            }
                        case AxisZLocation3D.TopRight:
                            {
                                rangecentering2 = new SharpDX.Vector3(1, 1, 0);
                                break;
                            }
                    }
                }

                // SharpDX multiplies Vector3 by Vector3 per component. Example: a 200 × 100 × 50
                // view gives rangecenter (100, 50, 25), and an X axis at BottomFront in XY gives
                // point (0, −50, −25) and normal (0, 0, 1), so the plane is z = −25. A location
                // matching no case leaves rangecentering2 at zero, so the plane passes through the
                // origin.
                SharpDX.Plane rangeaxis = new SharpDX.Plane(rangecentering2 * rangecenter, rangecentering1);
                axis.nauxr = rangeaxis;

                // Fallback precision string from gtbbp.ljpln; cakwf or CalculateAutolabelsFormat
                // overwrite it when automatic formatting runs.
                string lstrAutoPrecision = global::gtbbp.ljpln(83718);
                string lstrFormat = axis.m_strLabelsNumberFormat;
                // Screen positions of corners 1 and 2. Their difference is the on-screen axis
                // vector used for the label extent and for the value count asked of
                // CalculateMajorTicks.
                SharpDX.Vector2 lRDpntAxisStartCorner = lmtbs.Convert3DWorldCoordToScreenCoord(lAxisCorner1, false);
                SharpDX.Vector2 lRDpntAxisEndCorner = lmtbs.Convert3DWorldCoordToScreenCoord(lAxisCorner2, false);

                String lstrTimeFormat = axis.m_strLabelsTimeFormat;

                // Decides between CalculateMajorTicksLog and the linear paths, and also turns off
                // automatic spacing.
                bool lbScaleTypeLogarithmic = axis.m_scaleType == ScaleType.Logarithmic;

                // One font serves both for measuring the longest label and for every tick label.
                SharedFont lfntLabelsFont = axis.nauzl;

                // These three arrays are filled only for custom ticks: a colour per kept tick, the
                // index of that tick in the sorted list, and two world points per tick for the
                // DirectX 11 line path.
                int[] lintDivPositionsColors = null;
                int[] lintDivPositionsTicks = null;

                SharpDX.Vector3[] ldrfDivPositionsLvl3 = null;
                int lintLength = 0;

                // Automatic spacing applies only to linear axes without custom ticks. With auto
                // formatting, the computed precision becomes the time format for Time and DateTime
                // axes and the number format otherwise.
                if (axis.m_bAutoDivSpacing && !lbScaleTypeLogarithmic && !axis.m_bCustomTicksEnabled)
                {
                    // cakwf derives the tick values from the two screen ends and returns the
                    // precision it chose through lstrAutoPrecision.
                    axis.nauya = axis.cakwf(lRDpntAxisStartCorner,
                        lRDpntAxisEndCorner, out lstrAutoPrecision);

                    if (axis.m_bAutoFormatLabels)
                    {
                        if (axis.m_valueType == AxisValueType.Time || axis.m_valueType == AxisValueType.DateTime)
                        {
                            lstrTimeFormat = lstrAutoPrecision;
                        }
                        else
                        {
                            lstrFormat = lstrAutoPrecision;
                        }
                    }
                }
                else
                {
                    // Non-automatic path. The string from cakwe is measured in the label font, and
                    // nauxv gets Tools3D.MaxProjectedExtent of that size for the label angle and
                    // the on-screen axis vector, rounded half up by the +0.5 before the int cast.
                    // Example: 37.6 becomes 38 and 37.4 becomes 37.
                    string LongString = axis.cakwe();

                    RectangleRD lRDrtfLongestLabelSize = lmtgt.Invoke(LongString, lfntLabelsFont);

                    SharpDX.Vector2 v = lRDpntAxisStartCorner - lRDpntAxisEndCorner;

                    axis.nauxv = (int)(global::Tools3D.MaxProjectedExtent(lRDrtfLongestLabelSize,
                        axis.m_dLabelsAngle, v) + 0.5);

                    // With custom ticks, the sorted list is rebuilt first when nauyi is set, and
                    // nauye is then read in that order.
                    if (axis.m_bCustomTicksEnabled)
                    {
                        if (axis.nauyi == true)
                        {
                            axis.UpdateSortedCustomAxisTickList();
                        }

                        // Array slots below match positions in nauye as it stands after the
                        // optional sort.
                        IList<CustomAxisTick> lheTick = axis.nauye;

                        int lheintvisibleline = lheTick.Count;

                        double[] ldblDivPositions = new double[lheintvisibleline];
                        double lheval;
                        int lheintvisible = 0;

                        lintDivPositionsColors = new int[lheintvisibleline];
                        lintDivPositionsTicks = new int[lheintvisibleline];

                        ldrfDivPositionsLvl3 = new SharpDX.Vector3[lheintvisibleline * 2];

                        // Keeps ticks that are visible and inside the axis range, packing them to
                        // the front of the arrays. Example: of five ticks, with tick 1 hidden and
                        // tick 4 above the maximum, ticks 0, 2 and 3 are kept; the value and
                        // colour arrays shrink to 3 and lintDivPositionsTicks starts 0, 2, 3.
                        for (int lheintdx = 0; lheintdx < lheintvisibleline; lheintdx++)
                        {
                            if (lheTick[lheintdx].m_bVisible == true)
                            {
                                lheval = lheTick[lheintdx].m_dValue;

                                // Both range ends are inclusive, so a tick exactly at m_dMinimum
                                // or m_dMaximum is kept.
                                if (axis.m_dMinimum <= lheval && lheval <= axis.m_dMaximum)
                                {
                                    lintDivPositionsColors[lheintvisible] = lheTick[lheintdx].natja.ToArgb();
                                    lintDivPositionsTicks[lheintvisible] = lheintdx;
                                    ldblDivPositions[lheintvisible++] = lheval;
                                }
                            }
                        }

                        if (lheintvisible != lheintvisibleline)
                        {
                            Array.Resize(ref ldblDivPositions, lheintvisible);
                            Array.Resize(ref lintDivPositionsColors, lheintvisible);
                        }

                        // The kept values become the tick values drawn and labelled below.
                        axis.nauya = ldblDivPositions;
                    }
                    else if (lbScaleTypeLogarithmic)
                    {
                        // Logarithmic axes take their values from CalculateMajorTicksLog and keep
                        // the fallback or user formats, since no auto-format step runs for them
                        // here.
                        axis.nauya = axis.CalculateMajorTicksLog();
                    }
                    else
                    {
                        // Linear axes without auto spacing ask CalculateMajorTicks for values
                        // between minimum and maximum, passing the on-screen axis length truncated
                        // to an int.
                        axis.nauya = axis.CalculateMajorTicks(axis.m_dMinimum,
                            axis.m_dMaximum, (int)v.Length());

                        lintLength = axis.nauya.Length;

                        if (axis.m_bAutoFormatLabels)
                        {
                            // The step is (max − min) / (count − 1), with count forced to at least
                            // 2 so the division never uses zero. Example: 0 to 100 with 6 values
                            // gives a step of 20; with a single value the count becomes 2 and the
                            // step 100.
                            int lintDivsLength = 2;

                            if (axis.nauya != null)
                                lintDivsLength = axis.nauya.Length;

                            if (lintDivsLength < 2)
                                lintDivsLength = 2;

                            double tempval = 0d;

                            axis.CalculateAutolabelsFormat((axis.m_dMaximum - axis.m_dMinimum) /
                                (lintDivsLength - 1), ref lstrAutoPrecision,
                                ref tempval, double.NaN);

                            if (axis.m_valueType == AxisValueType.Time || axis.m_valueType == AxisValueType.DateTime)
                            {
                                lstrTimeFormat = lstrAutoPrecision;
                            }
                            else
                            {
                                lstrFormat = lstrAutoPrecision;
                            }
                        }
                    }
                }

                // Tick count for the buffers and the loop; it stays 0 when nauya is null.
                if (axis.nauya != null)
                {
                    lintLength = axis.nauya.Length;
                }

                // Two vertices per tick because nauwx is a line list, one segment from each tick's
                // start to its end.
                int lrfclength = lintLength * 2;

                m_rd.Initialize3DVertices(lrfclength, ElvaRo.RenderingDefinitions.DrawDataType3D.LineListPrimitives, ref axis.nauwx);

                int lrftcount = 0;

                // Passed by ref to every label item created in the loop; it starts empty.
                RectangleRD Size = RectangleRD.Empty;
                int lintForeground = 0;
                // Regular ticks share the major tick style colour; with custom ticks each tick
                // passes its own colour, and this stays 0.
                if (!axis.m_bCustomTicksEnabled && axis.m_majorTickStyle != null)
                {
                    lintForeground = axis.m_majorTickStyle.natja.ToArgb();
                }

                // Scratch values reused across ticks: bpnt1 and bpnt2 are the label point in world
                // and screen space, One and Two the current tick's ends.
                SharpDX.Vector3 bpnt1 = new SharpDX.Vector3();
                SharpDX.Vector2 bpnt2 = new SharpDX.Vector2();
                float prlabelaxisshift = 0f;

                SharpDX.Vector3 One = new SharpDX.Vector3(), Two = new SharpDX.Vector3();
                // lbb marks whether the label direction has been worked out. That happens once, on
                // the first label, and lbbb and btrans1 are then reused for every later label.
                bool lbbb = true, lbb = false;

                SharpDX.Vector3 btrans1 = new SharpDX.Vector3();

                int lAxisCoordinateCount = lintLength;

                // Label angle in radians for CalculateLabelEllipseAlignedCenter, while the text
                // item keeps degrees. Example: 90° becomes about 1.5708.
                float larratan = (float)(axis.m_dLabelsAngle / 180.0
                    * Math.PI);

                // When there is at least one tick value, the viewport and camera matrices are set
                // before the loop, and the same three calls are repeated after it.
                if (0 < lAxisCoordinateCount)
                {
                    m_rd.SetViewPort(m_view3D.MarginsRect);

                    m_view3D.CalcCameraProjectionScaling();

                    m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.matViewProjection);
                }

                for (int linti = 0; linti < lAxisCoordinateCount; linti++)
                {
                    // Values outside the range get no tick and no label, and the vertex index does
                    // not advance for them, so trailing vertex slots of nauwx stay unused.
                    double ldbDivPos = axis.nauya[linti];

                    if (axis.m_dMinimum <= ldbDivPos && ldbDivPos <= axis.m_dMaximum)
                    {
                        // The along-axis shift for this value replaces the matching component, so
                        // the same tick start and end points slide along the axis for each value.
                        prlabelaxisshift = axis.AxisValueToCoord(ldbDivPos, lRangeLength);

                        if (axis.m_dimension == AxisDimension3D.X)
                        {
                            lShiftX = prlabelaxisshift;
                        }
                        else if (axis.m_dimension == AxisDimension3D.Y)
                        {
                            lShiftY = prlabelaxisshift;
                        }
                        else if (axis.m_dimension == AxisDimension3D.Z)
                        {
                            lShiftZ = prlabelaxisshift;
                        }

                        #region   draw ticks
                        // Custom tick branch: the list is read again, and re-sorted if it is empty
                        // and nauyi is set, before the tick for this value is found through
                        // lintDivPositionsTicks, which maps a kept position back to its index in
                        // the sorted list.
                        if (axis.m_bCustomTicksEnabled)
                        {
                            IList<CustomAxisTick> lheTick = axis.nauye;

                            int lheintvisibleline = lheTick.Count;

                            if (lheTick == null || lheintvisibleline < 1)
                            {
                                if (axis.nauyi == true)
                                { axis.UpdateSortedCustomAxisTickList(); }

                                lheTick = axis.nauye;

                                lheintvisibleline = lheTick.Count;
                            }

                            CustomAxisTick lheltc = null;

                            // The lookup is checked both against the index array and against the
                            // list's current count; when either check fails, lheltc stays null and
                            // the tick writes nothing.
                            if (lintDivPositionsTicks != null && linti < lintDivPositionsTicks.Length && lintDivPositionsTicks[linti] < lheintvisibleline)
                            {
                                lheltc = lheTick[lintDivPositionsTicks[linti]];
                            }

                            // Ticks styled Tick, Grid or TickAndGrid are written to both
                            // ldrfDivPositionsLvl3 and nauwx in their own colour. Other styles
                            // write nothing, but One and Two are still computed for the label.
                            if (lheltc != null && (lheltc.m_style == CustomTickStyle.TickAndGrid ||
                                   lheltc.m_style == CustomTickStyle.Tick || lheltc.m_style == CustomTickStyle.Grid))
                            {
                                // The custom tick length replaces the major tick length by moving
                                // one end by their difference: the start Y for X axes, the start X
                                // for Y axes, and the end X with the opposite sign for Z axes.
                                // Example: a major length of 8 and a custom length of 5 move the
                                // X-axis start Y by +3.
                                if (axis.m_dimension == AxisDimension3D.X)
                                {
                                    One = lmtbs.ysdap(new SharpDX.Vector3(lMajorTickStart.X + lShiftX,
                                        lMajorTickStart.Y + lShiftY + lthicknesstickmajor - lheltc.m_iLength,
                                        lMajorTickStart.Z + lShiftZ), 0.5f);

                                    Two = lmtbs.ysdap(new SharpDX.Vector3(lMajorTickEnd.X + lShiftX,
                                        lMajorTickEnd.Y + lShiftY,
                                        lMajorTickEnd.Z + lShiftZ), 0.5f);
                                }
                                else if (axis.m_dimension == AxisDimension3D.Y)
                                {
                                    One = lmtbs.ysdap(new SharpDX.Vector3(lMajorTickStart.X + lShiftX +
                                        lthicknesstickmajor - lheltc.m_iLength,
                                        lMajorTickStart.Y + lShiftY,
                                        lMajorTickStart.Z + lShiftZ), 0.5f);

                                    Two = lmtbs.ysdap(new SharpDX.Vector3(lMajorTickEnd.X + lShiftX,
                                        lMajorTickEnd.Y + lShiftY,
                                        lMajorTickEnd.Z + lShiftZ), 0.5f);
                                }
                                else
                                {
                                    One = lmtbs.ysdap(new SharpDX.Vector3(lMajorTickStart.X + lShiftX,
                                        lMajorTickStart.Y + lShiftY,
                                        lMajorTickStart.Z + lShiftZ), 0.5f);

                                    Two = lmtbs.ysdap(new SharpDX.Vector3(lMajorTickEnd.X + lShiftX -
                                        lthicknesstickmajor + lheltc.m_iLength,
                                        lMajorTickEnd.Y + lShiftY,
                                        lMajorTickEnd.Z + lShiftZ), 0.5f);
                                }

                                ldrfDivPositionsLvl3[lrftcount] = One;
                                m_rd.Update3DDrawDataPoint(ref axis.nauwx, ref lrftcount,
                                    ref One, lheltc.natja.ToArgb());

                                ldrfDivPositionsLvl3[lrftcount] = Two;
                                m_rd.Update3DDrawDataPoint(ref axis.nauwx, ref lrftcount,
                                    ref Two, lheltc.natja.ToArgb());
                            }
                            else
                            {
                                One = lmtbs.ysdap(new SharpDX.Vector3(lMajorTickStart.X + lShiftX,
                                    lMajorTickStart.Y + lShiftY,
                                    lMajorTickStart.Z + lShiftZ), 0.5f);

                                Two = lmtbs.ysdap(new SharpDX.Vector3(lMajorTickEnd.X + lShiftX,
                                    lMajorTickEnd.Y + lShiftY,
                                    lMajorTickEnd.Z + lShiftZ), 0.5f);
                            }
                        }
                        else
                        {
                            // Regular ticks: both ends are offset by the shifts, passed through
                            // ysdap with 0.5f, and written to nauwx in the major tick colour.
                            One = lmtbs.ysdap(new SharpDX.Vector3(lMajorTickStart.X + lShiftX,
                                lMajorTickStart.Y + lShiftY,
                                lMajorTickStart.Z + lShiftZ), 0.5f);

                            Two = lmtbs.ysdap(new SharpDX.Vector3(lMajorTickEnd.X + lShiftX,
                                lMajorTickEnd.Y + lShiftY,
                                lMajorTickEnd.Z + lShiftZ), 0.5f);

                            m_rd.Update3DDrawDataPoint(ref axis.nauwx, ref lrftcount, ref One, lintForeground);
                            m_rd.Update3DDrawDataPoint(ref axis.nauwx, ref lrftcount, ref Two, lintForeground);
                        }
                        #endregion
                        if (axis.m_bLabelsVisible)
                        {
                            if (lbb == false)
                            {
                                // On the first label, lbbb records whether One lies farther than
                                // Two from the adjusted axis start. btrans1 becomes a unit vector
                                // from the nearer end toward the farther one, scaled by
                                // m_dLabelTickGap. Example: with One = Two + (0, −8, 0), One the
                                // farther end and a gap of 6, btrans1 = (0, −6, 0).
                                lbbb = SharpDX.Vector3.DistanceSquared(lAxisStartCornerLight, One) >
                                    SharpDX.Vector3.DistanceSquared(lAxisStartCornerLight, Two);

                                lbb = true;

                                if (lbbb == true)
                                { btrans1 = One - Two; }
                                else
                                { btrans1 = Two - One; }

                                btrans1.Normalize();

                                btrans1 = (float)axis.m_dLabelTickGap * btrans1;
                            }

                            RenderingDefinitions.PointFloat pnt1;

                            // The label point sits one gap beyond the farther tick end, and the
                            // nearer end's screen position becomes the target for
                            // CalculateLabelEllipseAlignedCenter.
                            if (lbbb == true)
                            {
                                bpnt1 = One + btrans1;

                                pnt1 = ChartExtensions.Vector2ToPointRD(lmtbs.Convert3DWorldCoordToScreenCoord(Two, false));
                            }
                            else
                            {
                                bpnt1 = Two + btrans1;

                                pnt1 = ChartExtensions.Vector2ToPointRD(lmtbs.Convert3DWorldCoordToScreenCoord(One, false));
                            }

                            // Projects the label point to screen space; it becomes the center
                            // argument of CalculateLabelEllipseAlignedCenter.
                            bpnt2 = lmtbs.Convert3DWorldCoordToScreenCoord(bpnt1, false);

                            // Formats with the time and number formats, which hold the auto-chosen
                            // precision wherever auto formatting replaced them above.
                            string lstrCurrLabel = axis.DoFormatLabelValue(ldbDivPos,
                              lstrTimeFormat, lstrFormat,
                              out bool nullify);

                            RenderingDefinitions.PointFloat pnt2 = new RenderingDefinitions.PointFloat(bpnt2.X, bpnt2.Y);

                            // Each label is measured with lmtgt in the shared label font, and the
                            // size feeds the ellipse offset.
                            RectangleRD Sizeii = lmtgt.Invoke(lstrCurrLabel, lfntLabelsFont);

                            // CalculateLabelEllipseAlignedCenter places the label using four inputs: the screen point beyond
                            // the tick, the opposite tick end as anchor, the measured size, and
                            // the angle in radians.
                            RenderingDefinitions.PointFloat labelcenter = CalculateLabelEllipseAlignedCenter(pnt2, pnt1, Sizeii, larratan);

                            // Each label is centred both ways on the computed point and rotated by
                            // m_dLabelsAngle in degrees.
                            axis.nauwz.Add(new ElvaRo.RenderingDefinitions.BatchTextDrawItem(axis, null, lstrCurrLabel,
                                labelcenter, lfntLabelsFont, axis.m_labelsFontColor, ElvaRo.RenderingDefinitions.Alignment.Center,
                                ElvaRo.RenderingDefinitions.Alignment.Center, axis.m_dLabelsAngle, ref Size));
                        }
                    }
                }

                if (0 < lAxisCoordinateCount)
                {
                    m_rd.SetViewPort(m_view3D.MarginsRect);

                    m_view3D.CalcCameraProjectionScaling();

                    m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.matViewProjection);
                }

                // With custom ticks under DirectX 11, nauwx is replaced by line draw data built
                // from the stored custom tick points: solid hairlines of width 1, one per pair.
                // Each tick colour goes to both vertices, so colours [A, B] become [A, A, B, B].
                if (axis.m_bCustomTicksEnabled && m_rd.GetDirectX() == 11)
                {
                    ColorRD[] tmppixcolors = new ColorRD[ldrfDivPositionsLvl3.Length];
                    for (int zz = 0; zz < lintDivPositionsColors.Length; zz++)
                    {
                        tmppixcolors[zz * 2] = ColorRD.FromArgb(lintDivPositionsColors[zz]);
                        tmppixcolors[zz * 2 + 1] = ColorRD.FromArgb(lintDivPositionsColors[zz]);
                    }

                    global::ElvaRo.RenderingEngine.DrawData tmppix = m_rd.MakeLineDrawData3D(ldrfDivPositionsLvl3, true,
                            1f, ElvaRo.RenderingDefinitions.LineOptimization.Hairline, ElvaRo.RenderingDefinitions.LinePattern.Solid,
                            1, ElvaRo.RenderingDefinitions.LineAntialias.Normal,
                            tmppixcolors, ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);

                    // SafeDispose releases the line list built in the tick loop before the new
                    // draw data takes its place.
                    ChartExtensions.SafeDispose(axis.nauwx);

                    axis.nauwx = tmppix;
                }

                // Minor ticks are rebuilt only when the minor style exists, is visible and custom
                // ticks are off. The draw step applies the same test, so nauwy is drawn only under
                // the condition that fills it. CreateMinorTickValues is handed the major values in
                // nauya.
                if (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible &&
                    !axis.m_bCustomTicksEnabled)
                {
                    axis.nauxb = CreateMinorTickValues(axis.nauya, axis);

                    // Two vertices per minor value; lintLength is reused as the write index into
                    // nauwy and restarts at 0.
                    lArrayIndex = axis.nauxb.Length;
                    lrfclength = lArrayIndex * 2;

                    m_rd.Initialize3DVertices(lrfclength, ElvaRo.RenderingDefinitions.DrawDataType3D.LineListPrimitives, ref axis.nauwy);

                    double temp;

                    lintLength = 0;
                    // All minor ticks share the minor style colour.
                    lintForeground = axis.m_minorTickStyle.natja.ToArgb();
                    for (int linti = 0; linti < lArrayIndex; linti++)
                    {
                        temp = axis.nauxb[linti];

                        // Same range rule and shift as the major ticks, but using the minor tick
                        // ends; out-of-range values are skipped without advancing the index.
                        if (axis.m_dMinimum <= temp && temp <= axis.m_dMaximum)
                        {
                            prlabelaxisshift = axis.AxisValueToCoord(temp, lRangeLength);

                            if (axis.m_dimension == AxisDimension3D.X)
                            {
                                lShiftX = prlabelaxisshift;
                            }
                            else if (axis.m_dimension == AxisDimension3D.Y)
                            {
                                lShiftY = prlabelaxisshift;
                            }
                            else if (axis.m_dimension == AxisDimension3D.Z)
                            {
                                lShiftZ = prlabelaxisshift;
                            }

                            One = lmtbs.ysdap(new SharpDX.Vector3(lMinorTickStart.X + lShiftX,
                                lMinorTickStart.Y + lShiftY,
                                lMinorTickStart.Z + lShiftZ), 0.5f);

                            Two = lmtbs.ysdap(new SharpDX.Vector3(lMinorTickEnd.X + lShiftX,
                                lMinorTickEnd.Y + lShiftY,
                                lMinorTickEnd.Z + lShiftZ), 0.5f);

                            m_rd.Update3DDrawDataPoint(ref axis.nauwy, ref lintLength, ref One, lintForeground);
                            m_rd.Update3DDrawDataPoint(ref axis.nauwy, ref lintLength, ref Two, lintForeground);
                        }
                    }
                }

                if (axis.m_title != null && axis.m_title.m_bVisible)
                {
                    // The title runs along a copy of the axis moved by laxistitletrans. Its angle
                    // is the on-screen direction of that copy, in degrees with the sign flipped,
                    // plus the title's own m_dAngle.
                    SharpDX.Vector3 lfirstpoint = lAxisStartCornerLight + laxistitletrans;
                    SharpDX.Vector3 lsecondpoint = lAxisEndCornerLight + laxistitletrans;

                    SharpDX.Vector2 lfirstpointref = lmtbs.Convert3DWorldCoordToScreenCoord(lfirstpoint, false);
                    SharpDX.Vector2 lsecondpointref = lmtbs.Convert3DWorldCoordToScreenCoord(lsecondpoint, false);

                    // CalcAngleOfLineVectorFloat gives radians, and −180/π turns them into degrees
                    // with the sign reversed. Example: a screen angle of π/6 becomes −30 before
                    // m_dAngle is added.
                    double angle = (-180 * MathRoutines.CalcAngleOfLineVectorFloat(new RenderingDefinitions.PointFloat(lfirstpointref.X, lfirstpointref.Y),
                            new RenderingDefinitions.PointFloat(lsecondpointref.X, lsecondpointref.Y)) / Math.PI) + axis.m_title.m_dAngle;

                    // Unless upside-down text is allowed, a negative angle gets 360 added once,
                    // and an angle strictly between 90 and 270 is turned by 180. Example: −30
                    // becomes 330 and stays; 200 becomes 20; exactly 90 or 270 is left alone.
                    if (!axis.m_title.m_bAllowUpsideDown)
                    {
                        if (angle < 0)
                        {
                            angle += 360;
                        }

                        if (angle > 90 && angle < 270)
                        {
                            angle -= 180;
                        }
                    }

                    SharpDX.Vector3 lAxisTitleStartCorner = new SharpDX.Vector3();

                    // Beginning alignments anchor at the start end and End alignments at the far
                    // end; any other value, such as the Center ones, anchors at the midpoint.
                    if (axis.m_title.m_alignment == AxisTitleAlignment3D.InsideBeginning ||
                        axis.m_title.m_alignment == AxisTitleAlignment3D.OutsideBeginning)
                    {
                        lAxisTitleStartCorner = lfirstpoint;
                    }
                    else if (axis.m_title.m_alignment == AxisTitleAlignment3D.InsideEnd ||
                    axis.m_title.m_alignment == AxisTitleAlignment3D.OutsideEnd)
                    {
                        lAxisTitleStartCorner = lsecondpoint;
                    }
                    else
                    {
                        lAxisTitleStartCorner = (lfirstpoint + lsecondpoint) / 2.0f;
                    }

                    // The text size is measured once and cached in m_rectText; later rebuilds
                    // reuse it while it is non-empty.
                    if (axis.m_title.m_rectText == RectangleRD.Empty)
                    {
                        axis.m_title.m_rectText = lmtgt.Invoke(axis.m_title.m_strTitleText, axis.m_title.m_font);
                    }

                    // The title item is centred both ways on this screen point and carries the
                    // folded angle.
                    SharpDX.Vector2 center = lmtbs.Convert3DWorldCoordToScreenCoord(lAxisTitleStartCorner, false);
                    RenderingDefinitions.PointFloat lcenter = new RenderingDefinitions.PointFloat(center.X, center.Y);
                    // nauxc is the title item handed back as _axisTitle; it receives m_rectText by
                    // ref, and its shadow stack goes into nauxe.
                    axis.nauxc = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(axis.m_title, axis.m_title, axis.m_title.m_strTitleText,
                      lcenter, axis.m_title.m_font, axis.m_title.m_color, ElvaRo.RenderingDefinitions.Alignment.Center,
                      ElvaRo.RenderingDefinitions.Alignment.Center, angle, ref axis.m_title.m_rectText);

                    axis.m_title.nvjtr = angle;

                    // m_rectDraw is the unrotated text box centred on the title's screen point,
                    // truncated to ints. Example: centre (100.6, 50.2) and size 40 × 12 give X 80,
                    // Y 44, width 40, height 12.
                    axis.m_title.m_rectDraw.X = (int)(lcenter.X - axis.m_title.m_rectText.Width / 2.0f);

                    axis.m_title.m_rectDraw.Y = (int)(lcenter.Y - axis.m_title.m_rectText.Height / 2.0f);

                    axis.m_title.m_rectDraw.Width = (int)axis.m_title.m_rectText.Width;

                    axis.m_title.m_rectDraw.Height = (int)axis.m_title.m_rectText.Height;

                    axis.nauxe = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

                    axis.nauxe.AddRange(axis.m_title.m_shadow.CreateShadowStackItems(axis.nauxc));
                }
                // Units follow the title steps with their own offset and alignment. Their angle is
                // folded out of the range between 90 and 270 every time, because there is no
                // upside-down option here, and no m_rectDraw or stored angle is set.
                if (axis.m_units != null && axis.m_units.m_bVisible)
                {
                    SharpDX.Vector3 lfirstpoint = lAxisStartCornerLight + ldistanceunitstoaxisshift;
                    SharpDX.Vector3 lsecondpoint = lAxisEndCornerLight + ldistanceunitstoaxisshift;

                    SharpDX.Vector2 lfirstpointref = lmtbs.Convert3DWorldCoordToScreenCoord(lfirstpoint, false);
                    SharpDX.Vector2 lsecondpointref = lmtbs.Convert3DWorldCoordToScreenCoord(lsecondpoint, false);

                    // Same angle formula as the title, using the units' m_dAngle.
                    double angle = (-180 * MathRoutines.CalcAngleOfLineVectorFloat(new RenderingDefinitions.PointFloat(lfirstpointref.X, lfirstpointref.Y),
                     new RenderingDefinitions.PointFloat(lsecondpointref.X, lsecondpointref.Y)) / Math.PI) + axis.m_units.m_dAngle;

                    if (angle < 0)
                    {
                        angle += 360;
                    }

                    if (angle > 90 && angle < 270)
                    {
                        angle -= 180;
                    }

                    SharpDX.Vector3 lAxisUnitsStartCorner = new SharpDX.Vector3();

                    if (axis.m_units.m_alignment == AxisTitleAlignment3D.InsideBeginning ||
                        axis.m_units.m_alignment == AxisTitleAlignment3D.OutsideBeginning)
                    {
                        lAxisUnitsStartCorner = lfirstpoint;
                    }
                    else if (axis.m_units.m_alignment == AxisTitleAlignment3D.InsideEnd ||
                     axis.m_units.m_alignment == AxisTitleAlignment3D.OutsideEnd)
                    {
                        lAxisUnitsStartCorner = lsecondpoint;
                    }
                    else
                    {
                        lAxisUnitsStartCorner = (lfirstpoint + lsecondpoint) / 2.0f;
                    }

                    if (axis.m_units.m_rectText == RectangleRD.Empty)
                    {
                        axis.m_units.m_rectText = lmtgt.Invoke(axis.m_units.m_strTitleText, axis.m_units.m_font);
                    }

                    SharpDX.Vector2 center = lmtbs.Convert3DWorldCoordToScreenCoord(lAxisUnitsStartCorner, false);
                    RenderingDefinitions.PointFloat lcenter = new RenderingDefinitions.PointFloat(center.X, center.Y);
                    // nauxd is the units item handed back as _axisUnits, with its shadow stack in
                    // nauxf.
                    axis.nauxd = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(axis.m_units, axis.m_units, axis.m_units.m_strTitleText,
                      lcenter, axis.m_units.m_font, axis.m_units.m_color, ElvaRo.RenderingDefinitions.Alignment.Center,
                      ElvaRo.RenderingDefinitions.Alignment.Center, angle, ref axis.m_units.m_rectText);
                    axis.nauxf = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

                    axis.nauxf.AddRange(axis.m_units.m_shadow.CreateShadowStackItems(axis.nauxd));
                }

                // Clearing natsc, and the title event flag below, lets later calls reuse these
                // buffers until something marks the axis again or a blink forces a rebuild.
                axis.natsc = false;

                // The previous buffers are disposed before the new ones are stored, so each
                // rebuild releases what the last one made.
                global::ElvaRo.RenderingEngine.DrawData.Dispose(axis.nauww);

                global::ElvaRo.RenderingEngine.DrawData.Dispose(axis.nauwu);

                global::ElvaRo.RenderingEngine.DrawData.Dispose(axis.nauwv);

                axis.nauww = lrftAxisDrawing;

                axis.nauwu = lRDclrAxisDrawing;

                axis.nauwv = lRDrtfRectangle;

                if (axis.m_title != null)
                {
                    // Clearing the event flag means a title interaction forces only one rebuild.
                    axis.m_title.m_bFireUserInteractiveEvent = false;
                }
            }


            // The title colour is set on every call, outside the rebuild, so hover highlight
            // follows the pointer without a rebuild. ibivs supplies the colour when the title is
            // highlighted and is the view's highlighted item; otherwise the title's own colour is
            // restored.
            if (axis != null)
            {
                if (axis.m_title != null && axis.nauxc != null)
                {
                    if (axis.m_title.m_mouseHighlight != Highlight.None && m_view3D.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == axis.m_title)
                    {
                        axis.nauxc.m_color = ibivs(axis.m_title);
                    }
                    else
                    {
                        axis.nauxc.m_color = axis.m_title.m_color;
                    }
                }
            }


            // Render state for the axis geometry. SetLightingEnabled(false) here is paired with SetLightingEnabled(true)
            // after the title and units boxes.
            m_rd.EnableAntiAlias(true);
            // These settings blend by source alpha: result = source × alpha + destination × (1 −
            // alpha), for both the colour and the alpha channel.
            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOperation>(ElvaRo.RenderingDefinitions.RenderState.BlendOperationAlpha, ElvaRo.RenderingDefinitions.BlendOperation.Add);
            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOperation>(ElvaRo.RenderingDefinitions.RenderState.BlendOperation, ElvaRo.RenderingDefinitions.BlendOperation.Add);
            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOption>(ElvaRo.RenderingDefinitions.RenderState.DestinationBlendAlpha, ElvaRo.RenderingDefinitions.BlendOption.InverseSourceAlpha);
            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOption>(ElvaRo.RenderingDefinitions.RenderState.DestinationBlend, ElvaRo.RenderingDefinitions.BlendOption.InverseSourceAlpha);
            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOption>(ElvaRo.RenderingDefinitions.RenderState.SourceBlendAlpha, ElvaRo.RenderingDefinitions.BlendOption.SourceAlpha);
            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOption>(ElvaRo.RenderingDefinitions.RenderState.SourceBlend, ElvaRo.RenderingDefinitions.BlendOption.SourceAlpha);
            SetLightingEnabled(false);

            // Draw order is the axis body, then both nibs when mouse scaling is allowed, then
            // minor ticks, then major ticks, all from buffers cached on the axis.
            m_rd.DrawWith3DDrawData(axis.nauww);
            if (axis.m_bAllowMouseScaling)
            {
                m_rd.DrawWith3DDrawData(axis.nauwu);
                m_rd.DrawWith3DDrawData(axis.nauwv);
            }
            if (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible &&
                !axis.m_bCustomTicksEnabled)
            { m_rd.DrawWith3DDrawData(axis.nauwy); }

            // Major ticks, custom or regular, are drawn only when the major tick style exists and
            // is visible.
            if (axis.m_majorTickStyle != null && axis.m_majorTickStyle.m_bVisible)
            { m_rd.DrawWith3DDrawData(axis.nauwx); }

            // Switches colour to source only (source × 1 + destination × 0) before the title and
            // units boxes, while alpha becomes source alpha plus destination × (1 − source alpha).
            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOption>(ElvaRo.RenderingDefinitions.RenderState.DestinationBlendAlpha, ElvaRo.RenderingDefinitions.BlendOption.InverseSourceAlpha);
            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOption>(ElvaRo.RenderingDefinitions.RenderState.DestinationBlend, ElvaRo.RenderingDefinitions.BlendOption.Zero);
            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOption>(ElvaRo.RenderingDefinitions.RenderState.SourceBlendAlpha, ElvaRo.RenderingDefinitions.BlendOption.One);
            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOption>(ElvaRo.RenderingDefinitions.RenderState.SourceBlend, ElvaRo.RenderingDefinitions.BlendOption.One);

            bool lbReturn1 = false;

            // InitializeXYDraw runs once, before the first box; lbReturn1 records that it ran so
            // the 3D state is restored afterwards.
            if (axis.nauxc != null && axis.m_title != null)
            {
                m_rd.InitializeXYDraw();

                lbReturn1 = true;

                // The box has the measured text size, is centred on the item location, and is
                // drawn with pivot (0.5, 0.5), the item angle, and the title's fill and border.
                RectangleRD h = new RectangleRD(axis.nauxc.m_pnLocation.X - axis.m_title.m_rectText.Width / 2f, axis.nauxc.m_pnLocation.Y -
                    axis.m_title.m_rectText.Height / 2f,
                    axis.m_title.m_rectText.Width, axis.m_title.m_rectText.Height);

                DrawRect(h, new RenderingDefinitions.PointFloat(0.5f, 0.5f), axis.m_title.m_fill, false,
                    RectangleRD.Empty, axis.nauxc.m_dAngle, axis.m_title.m_border.m_style,
                    (float)axis.m_title.m_border.m_dWidth, axis.m_title.m_border.m_color1,
                    axis.m_title.m_border.m_color2, false, false);
            }

            if (axis.nauxd != null && axis.m_units != null)
            {
                if (lbReturn1 == false)
                {
                    m_rd.InitializeXYDraw();
                }

                lbReturn1 = true;

                RectangleRD h = new RectangleRD(axis.nauxd.m_pnLocation.X - axis.m_units.m_rectText.Width / 2f, axis.nauxd.m_pnLocation.Y -
                    axis.m_units.m_rectText.Height / 2f, axis.m_units.m_rectText.Width, axis.m_units.m_rectText.Height);

                // Units box: built the same way as the title box, from the units' own size, fill
                // and border.
                DrawRect(h, new RenderingDefinitions.PointFloat(0.5f, 0.5f), axis.m_units.m_fill, false,
                    RectangleRD.Empty, axis.nauxd.m_dAngle, axis.m_units.m_border.m_style,
                    (float)axis.m_units.m_border.m_dWidth, axis.m_units.m_border.m_color1,
                    axis.m_units.m_border.m_color2, false, false);
            }

            // After the 2D drawing, the view and projection are set separately from the camera,
            // and depth testing and depth writing are switched back on.
            if (lbReturn1)
            {
                m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.matView);
                m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.matProjection);
                m_rd.SetRenderState<ElvaRo.RenderingDefinitions.ZBufferType>(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
                m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZWriteEnable, true);
            }

            SetLightingEnabled(true);

            // The outputs are the axis's cached items, so a call that skipped the rebuild returns
            // the same items as the last rebuild, with only the title colour refreshed.
            _rectsAxisLabels = axis.nauwz;
            _axisTitle = axis.nauxc;
            _axisUnits = axis.nauxd;
            _rectsAxisTitleShadows = axis.nauxe;
            _rectsAxisUnitsShadows = axis.nauxf;
        }
        #endregion

        // CalculateLabelEllipseAlignedCenter (CalculateLabelEllipseAlignedCenter), beside its caller, on the engine point: euocf -> MathRoutines.Rotate,
        // npnze -> CalcEllipseClosestPointToLine.
        /// <summary> Zero threshold of CalculateLabelEllipseAlignedCenter's angle test (the chart constant cdDIT; AxisBase.m_cdDIT is the same). </summary>
        private const double cdDIT = 1e-301;

        /// <summary>
        /// Returns the label centre: the center point minus an offset on the ellipse inscribed in
        /// the label box, chosen from the direction toward target and worked out in the label's
        /// rotated frame.
        /// </summary>
        private RenderingDefinitions.PointFloat CalculateLabelEllipseAlignedCenter(RenderingDefinitions.PointFloat center,
            RenderingDefinitions.PointFloat target, RectangleRD rect,
            double angle)
        {
            // Reduces the angle by whole turns before testing it; only an angle within cdDIT of a
            // multiple of 2π skips the rotations. Example: 2π gives 0 and counts as unrotated,
            // while π/2 is rotated.
            bool isRotated = Math.Abs(angle % 6.283185307179586) > cdDIT;

            // Direction from the point beyond the tick toward the other tick end, turned into the
            // label's own frame when the label is rotated.
            RenderingDefinitions.PointFloat direction = target - center;
            if (isRotated)
            {
                direction = MathRoutines.Rotate(direction, (float) angle);
            }

            // The slope −dx/dy is that of a line perpendicular to direction.
            // CalcEllipseClosestPointToLine receives it with the half width and half height, and
            // its result is negated when dy is negative. With dy = 0 the float division yields an
            // infinity, or NaN if dx is also 0, rather than throwing.
            RenderingDefinitions.PointFloat edgeOffset = MathRoutines.CalcEllipseClosestPointToLine(rect.Width / 2f,
                rect.Height / 2f, (-direction.X) / direction.Y) *
                                    (float) (direction.Y < 0f ? -1 : 1);
            if (isRotated)
            {
                // The offset is turned back by −angle into screen orientation before it is
                // subtracted from center.
                edgeOffset = MathRoutines.Rotate(edgeOffset, -(float) angle);
            }

            return center - edgeOffset;
        }
    }
}
