/*
 * Rebuilds one 3D axis's meshes, tick lines and text items when the axis is dirty, then draws the
 * cached meshes and hands the text items back to the caller. A rebuild runs in this order: pick
 * highlight colors, pick the two box corners the axis spans, derive quads and tick templates
 * through CalculateAxisGeometry, compute tick values, fill the tick meshes and label list, then
 * lay out the title and units. Results are cached on the axis fields, so later calls with
 * m_needRedraw false skip the rebuild and only set render states and draw. The caller must read
 * the out texts after the call, because they point at those cached axis fields.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Rendering : Axes
        /// <summary>
        /// Internal routine; generates the 3D axis geometries, tick lines and texts when needed and renders them.
        /// </summary>
        /// <param name="axis">Axis.</param>
        /// <param name="tickLabels">Tick label texts.</param>
        /// <param name="unitsText">Units text.</param>
        /// <param name="unitsShadows">Units shadow texts.</param>
        /// <param name="titleText">Title text.</param>
        /// <param name="titleShadows">Title shadow texts.</param>
        private void GenerateAxisMesh3D(ElvaRo.WPF.Charting.Axes.Axis3DBase axis,
           out List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> tickLabels, out global::ElvaRo.RenderingDefinitions.BatchTextDrawItem unitsText,
           out List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> unitsShadows, out global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleText, out List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> titleShadows)
        {
            // Every out value is cleared first, so each early return leaves the caller with null
            // texts and no labels from this call.
            tickLabels = null;
            unitsText = null;
            unitsShadows = null;
            titleText = null;
            titleShadows = null;

            // Without a view there is no viewport, camera or dimensions to work with. A debug
            // message is raised and the method returns with all outputs still null.
            if (m_view3D == null)
            {
                OnChartMessage(MessageSeverity.Debug, MessageType.NullReference, m_view3D, "View3D was null when GenerateAxisMesh3D was called", null, false, null);
                return;
            }

            // The bounding box is refreshed against the current view before either branch below.
            // It is updated every call, even when cached geometry is reused and nothing is
            // rebuilt.
            if (axis != null) axis.UpdateBoundingBox(m_view3D);

            // With no scene there are no box corners or projection to build from. Nothing is
            // rebuilt or drawn, and the texts cached on the axis by an earlier build are returned.
            // Tick labels stay null on this path.
            if (m_scene3D == null)
            {
                tickLabels = null;
                unitsText = axis.m_valueType3D;
                unitsShadows = axis.m_valueTypeShadowGeometry;
                titleText = axis.m_title3D;
                titleShadows = axis.m_title3DShadowGeometry;
                return;
            }
            else
            {
                // A rebuild is forced in three cases: no axis mesh exists yet, the title asked for
                // a forced redraw, or the axis is blinking during user interaction. A blinking
                // axis has to be rebuilt on every call so its color can change between calls.
                bool forceGeometriesRedraw = false;

                if (axis.m_axisMesh == null || (axis.m_title != null && axis.m_title.m_bForceRedraw) || (axis.m_mouseHighlight == Highlight.Blink && axis.m_bUserInteraction))
                    forceGeometriesRedraw = true;

                // All geometry work below runs only for a dirty or forced axis. Otherwise control
                // skips to the drawing section and the meshes and texts from the last rebuild are
                // reused.
                if (axis.m_needRedraw || forceGeometriesRedraw)
                {
                    // The eight corners of the scene box. The axis endpoints below are picked from
                    // these corners by dimension and location.
                    BoxCorners boxCorners = m_scene3D.GetBoxCorners();

                    // The outputs and the cached title and units items are cleared here. A title
                    // or units that is now hidden therefore yields null, not a stale item from the
                    // previous build.
                    unitsText = null;
                    titleText = null;
                    unitsShadows = null;
                    titleShadows = null;

                    axis.m_title3D = null;
                    axis.m_title3DShadowGeometry = null;
                    axis.m_valueType3D = null;
                    axis.m_valueTypeShadowGeometry = null;

                    // The new meshes are built into locals and swapped into the axis fields only
                    // at the end, after the old meshes have been disposed.
                    MeshBuffer axisMesh = null;
                    MeshBuffer scaleMesh1 = null;
                    MeshBuffer scaleMesh2 = null;

                    // The label list on the axis is reused, so it is emptied here. Without this,
                    // labels from earlier rebuilds would pile up.
                    axis.m_tickLabels.Clear();

                    // Three colors go to CreateAxisMeshes. fillColor starts from the axis color.
                    // The two nib colors both start from the drag nib color and are changed
                    // separately below, one for the start nib and one for the end nib.
                    int fillColor = axis.m_axisColor.ToColorInt();
                    int axisColor = axis.m_axisDragNib.m_color.ToColorInt();
                    int axisColor2 = axis.m_axisDragNib.m_color.ToColorInt();
                    int lineThickness = 6;

                    // Only the part under the mouse or being dragged is recolored. Dragging the
                    // axis body blocks nib highlighting, and dragging either nib blocks body
                    // highlighting. Because of the else-if, when both nib flags are set only the
                    // start nib changes color.
                    if (axis.m_mouseHighlight != Highlight.None)
                    {
                        bool isAxisXzXyFill = axis.m_mouseOverPart == Axes.Axis3DBase.AxisPart.StartNib || axis.m_dragPart == Axes.Axis3DBase.AxisDragPart.StartNib;
                        bool isAxisXzXyGridLines = axis.m_mouseOverPart == Axes.Axis3DBase.AxisPart.EndNib || axis.m_dragPart == Axes.Axis3DBase.AxisDragPart.EndNib;
                        bool isAxisYzXzFill = axis.m_mouseOverPart == Axes.Axis3DBase.AxisPart.Axis || axis.m_dragPart == Axes.Axis3DBase.AxisDragPart.Axis;

                        // Blink mode uses the chart's blink color and increments the shared
                        // m_nBlink counter once per rebuild of a highlighted axis.
                        if (axis.m_mouseHighlight == Highlight.Blink)
                        {
                            m_nBlink++;
                            if (isAxisXzXyFill && axis.m_dragPart != Axes.Axis3DBase.AxisDragPart.Axis)
                                axisColor = m_hlBlink.ToColorInt();
                            else if (isAxisXzXyGridLines && axis.m_dragPart != Axes.Axis3DBase.AxisDragPart.Axis)
                                axisColor2 = m_hlBlink.ToColorInt();
                            if (isAxisYzXzFill && axis.m_dragPart != Axes.Axis3DBase.AxisDragPart.EndNib && axis.m_dragPart != Axes.Axis3DBase.AxisDragPart.StartNib)
                                fillColor = m_hlBlink.ToColorInt();
                        }
                        else
                        {
                            // In any other highlight mode the fixed mouse-over color from
                            // DefaultColors is used, with the same part rules as blink mode.
                            if (isAxisXzXyFill && axis.m_dragPart != Axes.Axis3DBase.AxisDragPart.Axis)
                                axisColor = DefaultColors.AxisMouseOverColor.ToColorInt();
                            else if (isAxisXzXyGridLines && axis.m_dragPart != Axes.Axis3DBase.AxisDragPart.Axis)
                                axisColor2 = DefaultColors.AxisMouseOverColor.ToColorInt();
                            if (isAxisYzXzFill && axis.m_dragPart != Axes.Axis3DBase.AxisDragPart.EndNib && axis.m_dragPart != Axes.Axis3DBase.AxisDragPart.StartNib)
                                fillColor = DefaultColors.AxisMouseOverColor.ToColorInt();
                        }
                    }

                    // axisLength is set below to the scene width for X, the height for Y and the
                    // depth for Z. ValueToCoordinate later uses it to turn tick values into
                    // positions along the axis.
                    double axisLength = 0.0;
                    // This creates the axis body mesh and two scaling meshes in the chosen colors,
                    // with the reversed flag passed along. The fixed line thickness of 6 is used
                    // for all three.
                    m_rd.CreateAxisMeshes(fillColor, axisColor, axisColor2, lineThickness, axis.m_bReversed, out axisMesh, out scaleMesh1, out scaleMesh2);

                    // LayerIndex is passed by ref to the Add*Quad calls and is reset to 0 before
                    // each scaling quad is added.
                    int LayerIndex = 0;
                    // pyX and pyY are the start and end corners of the axis. pyXExtrusion is the
                    // offset used for the title and pyYExtrusion the offset used for the units,
                    // despite their names.
                    SharpDX.Vector3 pyX = new SharpDX.Vector3(), pyY = new SharpDX.Vector3();
                    SharpDX.Vector3 pyXExtrusion = new SharpDX.Vector3(), pyYExtrusion = new SharpDX.Vector3();
                    // backPlane is true for every quad added in this method.
                    bool backPlane = true;
                    // The offset, tick distances and tick lengths all start at zero. They stay
                    // zero when the branch that would set them does not apply, for example when a
                    // tick style is null.
                    float axisOffset = 0.0f, majorTicksDist = 0.0f, majorTickLength = 0.0f, minorTickLength = 0.0f, minorTicksDist = 0.0f;
                    // Two of tiX, tiY and tiZ are fixed from the chosen corner. The one that
                    // matches the axis dimension is overwritten for each tick with that tick's
                    // coordinate, which moves the tick templates along the axis.
                    float tiX = 0.0f, tiY = 0.0f, tiZ = 0.0f;
                    float axisThickness = (float)(axis.m_dAxisThickness);
                    bool hasTitle = false;
                    bool hasUnits = false;
                    float titleDist = 0.0f;
                    float unitsDist = 0.0f;

                    // hasTitle and hasUnits are true only for the Outside* alignments, and they
                    // flip the sign of the extrusion vectors below. Units are read only inside
                    // this block, so with no title object hasUnits stays false and unitsDist stays
                    // zero.
                    if (axis.m_title != null)
                    {
                        if (axis.m_title != null)
                        {
                            hasTitle = (axis.m_title.Alignment == AxisTitleAlignment3D.OutsideBeginning || axis.m_title.Alignment == AxisTitleAlignment3D.OutsideCenter ||
                                axis.m_title.Alignment == AxisTitleAlignment3D.OutsideEnd);

                            titleDist = (float)axis.m_title.m_dDistanceToAxis;
                        }
                        if (axis.m_units != null)
                        {
                            hasUnits = (axis.m_units.Alignment == AxisTitleAlignment3D.OutsideBeginning || axis.m_units.Alignment == AxisTitleAlignment3D.OutsideCenter ||
                            axis.m_units.Alignment == AxisTitleAlignment3D.OutsideEnd);

                            unitsDist = (float)axis.m_units.m_dDistanceToAxis;
                        }

                    }

                    // Tick lengths come from the tick styles and stay zero when a style is null.
                    // The custom-tick code later compares its lengths against majorTickLength.
                    if (axis.m_majorTickStyle != null)
                    {
                        majorTickLength = axis.m_majorTickStyle.m_iLineLength;
                    }
                    if (axis.m_minorTickStyle != null)
                    {
                        minorTickLength = axis.m_minorTickStyle.m_iLineLength;
                    }

                    // The label plane starts at XY, and every location branch below sets it again
                    // from the orientation plane.
                    Plane3D labelPlane = Plane3D.XY;

                    // X axes run along the box width between a left and a right corner. Y and Z
                    // stay fixed at the chosen corner's values.
                    if (axis.m_dimension == AxisDimension3D.X)
                    {
                        Axes.AxisX3D currAxis = (Axes.AxisX3D)(axis);

                        axisLength = m_scene3D.m_dimensions.m_dWidth;

                        // Top-front X axis. In the XY orientation the Inside alignment moves the
                        // axis by its full thickness and AtCorner moves it by half. For example, a
                        // thickness of 4 gives an offset of -4 or -2, and the other alignment
                        // leaves 0.
                        if (currAxis.m_location == AxisXLocation3D.TopFront)
                        {
                            pyX = boxCorners.TopLeftFront;
                            pyY = boxCorners.TopRightFront;

                            tiY = boxCorners.TopLeftFront.Y;
                            tiZ = boxCorners.TopLeftFront.Z;

                            if (currAxis.m_orientationPlane == AxisOrientationPlane.XY)
                            {
                                labelPlane = Plane3D.XY;

                                if (axis.m_alignment == AxisAlignment3D.Inside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                // The side decides whether ticks use the inside or the outside
                                // distance calculation, and the matching alignment constant is
                                // passed with it.
                                CalculateTickDistancesInside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Inside);

                                //Title
                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(0, titleDist, 0.0f);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(0, -titleDist, 0.0f);

                                // Unit
                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(0, unitsDist, 0.0f);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(0, -unitsDist, 0.0f);
                            }
                            else
                            {
                                // In the XZ orientation the labels lie on the XZ plane. Here the
                                // Outside alignment gets the full offset, ticks use the outside
                                // distances, and Outside titles extend toward -Z.
                                labelPlane = Plane3D.XZ;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesOutside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Outside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(0, 0, -titleDist);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(0, 0, titleDist);

                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(0, 0, -unitsDist);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(0, 0, unitsDist);
                            }
                        }
                        else if (currAxis.m_location == AxisXLocation3D.TopBack)
                        {
                            pyX = boxCorners.TopLeftBack;
                            pyY = boxCorners.TopRightBack;

                            tiY = boxCorners.TopLeftBack.Y;
                            tiZ = boxCorners.TopLeftBack.Z;

                            if (currAxis.m_orientationPlane == AxisOrientationPlane.XY)
                            {
                                labelPlane = Plane3D.XY;

                                if (axis.m_alignment == AxisAlignment3D.Inside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesInside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Inside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(0, titleDist, 0.0f);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(0, -titleDist, 0.0f);

                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(0, unitsDist, 0.0f);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(0, -unitsDist, 0.0f);
                            }
                            else
                            {
                                labelPlane = Plane3D.XZ;

                                if (axis.m_alignment == AxisAlignment3D.Inside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesInside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Inside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(0, 0, titleDist);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(0, 0, -titleDist);

                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(0, 0, unitsDist);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(0, 0, -unitsDist);
                            }
                        }
                        else if (currAxis.m_location == AxisXLocation3D.BottomFront)
                        {
                            pyX = boxCorners.BottomLeftFront;
                            pyY = boxCorners.BottomRightFront;

                            tiY = boxCorners.BottomLeftFront.Y;
                            tiZ = boxCorners.BottomLeftFront.Z;

                            if (currAxis.m_orientationPlane == AxisOrientationPlane.XY)
                            {
                                labelPlane = Plane3D.XY;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesOutside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Outside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(0, -titleDist, 0.0f);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(0, titleDist, 0.0f);

                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(0, -unitsDist, 0.0f);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(0, unitsDist, 0.0f);
                            }
                            else
                            {
                                labelPlane = Plane3D.XZ;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesOutside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Outside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(0, 0, -titleDist);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(0, 0, titleDist);

                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(0, 0, -unitsDist);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(0, 0, unitsDist);
                            }
                        }
                        else if (currAxis.m_location == AxisXLocation3D.BottomBack)
                        {
                            pyX = boxCorners.BottomLeftBack;
                            pyY = boxCorners.BottomRightBack;

                            tiY = boxCorners.BottomLeftBack.Y;
                            tiZ = boxCorners.BottomLeftBack.Z;

                            if (currAxis.m_orientationPlane == AxisOrientationPlane.XY)
                            {
                                labelPlane = Plane3D.XY;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesOutside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Outside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(0, -titleDist, 0.0f);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(0, titleDist, 0.0f);

                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(0, -unitsDist, 0.0f);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(0, unitsDist, 0.0f);
                            }
                            else
                            {
                                labelPlane = Plane3D.XZ;

                                if (axis.m_alignment == AxisAlignment3D.Inside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesInside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Inside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(0, 0, titleDist);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(0, 0, -titleDist);

                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(0, 0, unitsDist);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(0, 0, -unitsDist);
                            }
                        }
                    }
                    else if (axis.m_dimension == AxisDimension3D.Y)
                    {
                        Axes.AxisY3D currAxis = (Axes.AxisY3D)(axis);

                        axisLength = m_scene3D.m_dimensions.m_dHeight;

                        // Front-left Y axis. Both orientations use Outside alignment and the
                        // outside distances. Outside titles extend toward -X in XY and toward -Z
                        // in YZ.
                        if (currAxis.m_location == AxisYLocation3D.FrontLeft)
                        {
                            pyX = boxCorners.BottomLeftFront;
                            pyY = boxCorners.TopLeftFront;

                            tiX = boxCorners.TopLeftFront.X;
                            tiZ = boxCorners.TopLeftFront.Z;

                            if (currAxis.m_orientationPlane == AxisOrientationPlane.XY)
                            {
                                labelPlane = Plane3D.XY;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesOutside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Outside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(-titleDist, 0.0f, 0.0f);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(+titleDist, 0.0f, 0.0f);

                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(-unitsDist, 0.0f, 0.0f);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(+unitsDist, 0.0f, 0.0f);
                            }
                            else
                            {
                                labelPlane = Plane3D.YZ;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesOutside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Outside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(0, 0, -titleDist);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(0, 0, titleDist);

                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(0, 0, -unitsDist);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(0, 0, +unitsDist);
                            }
                        }
                        else if (currAxis.m_location == AxisYLocation3D.FrontRight)
                        {
                            pyX = boxCorners.BottomRightFront;
                            pyY = boxCorners.TopRightFront;

                            tiX = boxCorners.TopRightFront.X;
                            tiZ = boxCorners.TopRightFront.Z;

                            if (currAxis.m_orientationPlane == AxisOrientationPlane.XY)
                            {
                                labelPlane = Plane3D.XY;

                                if (axis.m_alignment == AxisAlignment3D.Inside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesInside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Inside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(titleDist, 0.0f, 0.0f);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(-titleDist, 0.0f, 0.0f);

                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(+unitsDist, 0.0f, 0.0f);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(-unitsDist, 0.0f, 0.0f);
                            }
                            else
                            {
                                labelPlane = Plane3D.YZ;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesOutside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Outside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(0, 0, -titleDist);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(0, 0, titleDist);

                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(0, 0, -unitsDist);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(0, 0, +unitsDist);
                            }
                        }
                        else if (currAxis.m_location == AxisYLocation3D.BackLeft)
                        {
                            pyX = boxCorners.BottomLeftBack;
                            pyY = boxCorners.TopLeftBack;

                            tiX = boxCorners.TopLeftBack.X;
                            tiZ = boxCorners.TopLeftBack.Z;

                            if (currAxis.m_orientationPlane == AxisOrientationPlane.XY)
                            {
                                labelPlane = Plane3D.XY;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesOutside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Outside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(-titleDist, 0.0f, 0.0f);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(titleDist, 0.0f, 0.0f);

                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(-unitsDist, 0.0f, 0.0f);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(unitsDist, 0.0f, 0.0f);
                            }
                            else
                            {
                                labelPlane = Plane3D.YZ;

                                if (axis.m_alignment == AxisAlignment3D.Inside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesInside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Inside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(0, 0, titleDist);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(0, 0, -titleDist);

                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(0, 0, unitsDist);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(0, 0, -unitsDist);

                            }
                        }
                        else if (currAxis.m_location == AxisYLocation3D.BackRight)
                        {
                            pyX = boxCorners.BottomRightBack;
                            pyY = boxCorners.TopRightBack;

                            tiX = boxCorners.TopRightBack.X;
                            tiZ = boxCorners.TopRightBack.Z;

                            if (currAxis.m_orientationPlane == AxisOrientationPlane.XY)
                            {
                                labelPlane = Plane3D.XY;

                                if (axis.m_alignment == AxisAlignment3D.Inside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesInside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Inside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(titleDist, 0.0f, 0.0f);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(-titleDist, 0.0f, 0.0f);
                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(unitsDist, 0.0f, 0.0f);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(-unitsDist, 0.0f, 0.0f);
                            }
                            else
                            {
                                labelPlane = Plane3D.YZ;

                                if (axis.m_alignment == AxisAlignment3D.Inside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesInside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Inside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(0, 0, titleDist);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(0, 0, -titleDist);
                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(0, 0, unitsDist);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(0, 0, -unitsDist);
                            }
                        }
                    }
                    else if (axis.m_dimension == AxisDimension3D.Z)
                    {
                        Axes.AxisZ3D currAxis = (Axes.AxisZ3D)(axis);

                        axisLength = m_scene3D.m_dimensions.m_dDepth;

                        // Top-left Z axis. In XZ, Outside alignment, the outside distances and -X
                        // extrusion are used. In YZ, Inside alignment, the inside distances and +Y
                        // extrusion are used.
                        if (currAxis.m_location == AxisZLocation3D.TopLeft)
                        {
                            pyX = boxCorners.TopLeftFront;
                            pyY = boxCorners.TopLeftBack;

                            tiX = boxCorners.TopLeftFront.X;
                            tiY = boxCorners.TopLeftFront.Y;

                            if (currAxis.m_orientationPlane == AxisOrientationPlane.XZ)
                            {
                                labelPlane = Plane3D.XZ;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesOutside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Outside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(-titleDist, 0.0f, 0.0f);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(titleDist, 0.0f, 0.0f);

                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(-unitsDist, 0.0f, 0.0f);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(unitsDist, 0.0f, 0.0f);
                            }
                            else
                            {
                                labelPlane = Plane3D.YZ;

                                if (axis.m_alignment == AxisAlignment3D.Inside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesInside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Inside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(0, titleDist, 0.0f);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(0, -titleDist, 0.0f);

                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(0, unitsDist, 0.0f);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(0, -unitsDist, 0.0f);
                            }
                        }


                        // Each Z location is tested with its own if, not else-if. Location values
                        // are distinct, so at most one of these blocks sets the corners. If none
                        // matches, the corners stay zero vectors.
                        if (currAxis.m_location == AxisZLocation3D.TopRight)
                        {
                            pyX = boxCorners.TopRightFront;
                            pyY = boxCorners.TopRightBack;

                            tiX = boxCorners.TopRightFront.X;
                            tiY = boxCorners.TopRightFront.Y;

                            if (currAxis.m_orientationPlane == AxisOrientationPlane.XZ)
                            {
                                labelPlane = Plane3D.XZ;

                                if (axis.m_alignment == AxisAlignment3D.Inside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesInside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Inside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(titleDist, 0.0f, 0.0f);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(-titleDist, 0.0f, 0.0f);

                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(unitsDist, 0.0f, 0.0f);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(-unitsDist, 0.0f, 0.0f);
                            }
                            else
                            {
                                labelPlane = Plane3D.YZ;

                                if (axis.m_alignment == AxisAlignment3D.Inside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesInside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Inside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(0, titleDist, 0.0f);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(0, -titleDist, 0.0f);

                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(0, unitsDist, 0.0f);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(0, -unitsDist, 0.0f);
                            }
                        }
                        // Bottom-left Z axis. Both orientations use Outside alignment and the
                        // outside distances. Outside titles extend toward -X in XZ and toward -Y
                        // in YZ.
                        if (currAxis.m_location == AxisZLocation3D.BottomLeft)
                        {
                            pyX = boxCorners.BottomLeftFront;
                            pyY = boxCorners.BottomLeftBack;

                            tiX = boxCorners.BottomLeftFront.X;
                            tiY = boxCorners.BottomLeftFront.Y;

                            if (currAxis.m_orientationPlane == AxisOrientationPlane.XZ)
                            {
                                labelPlane = Plane3D.XZ;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesOutside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Outside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(-titleDist, 0.0f, 0.0f);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(titleDist, 0.0f, 0.0f);

                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(-unitsDist, 0.0f, 0.0f);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(unitsDist, 0.0f, 0.0f);
                            }
                            else
                            {
                                labelPlane = Plane3D.YZ;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesOutside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Outside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(0, -titleDist, 0.0f);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(0, titleDist, 0.0f);

                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(0, -unitsDist, 0.0f);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(0, unitsDist, 0.0f);
                            }
                        }
                        // Bottom-right Z axis. XZ uses Inside alignment, the inside distances and
                        // +X extrusion. YZ uses Outside alignment, the outside distances and -Y
                        // extrusion.
                        if (currAxis.m_location == AxisZLocation3D.BottomRight)
                        {
                            pyX = boxCorners.BottomRightFront;
                            pyY = boxCorners.BottomRightBack;

                            tiX = boxCorners.BottomRightFront.X;
                            tiY = boxCorners.BottomRightFront.Y;

                            if (currAxis.m_orientationPlane == AxisOrientationPlane.XZ)
                            {
                                labelPlane = Plane3D.XZ;

                                if (axis.m_alignment == AxisAlignment3D.Inside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesInside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Inside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(titleDist, 0.0f, 0.0f);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(-titleDist, 0.0f, 0.0f);

                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(unitsDist, 0.0f, 0.0f);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(-unitsDist, 0.0f, 0.0f);
                            }
                            else
                            {
                                labelPlane = Plane3D.YZ;

                                if (axis.m_alignment == AxisAlignment3D.Outside)
                                    axisOffset = -axisThickness;
                                else if (axis.m_alignment == AxisAlignment3D.AtCorner)
                                    axisOffset = -axisThickness / 2f;

                                CalculateTickDistancesOutside(axis, out majorTicksDist, out minorTicksDist, AxisAlignment3D.Outside);

                                if (hasTitle)
                                    pyXExtrusion = new SharpDX.Vector3(0, -titleDist, 0.0f);
                                else
                                    pyXExtrusion = new SharpDX.Vector3(0, titleDist, 0.0f);

                                if (hasUnits)
                                    pyYExtrusion = new SharpDX.Vector3(0, -unitsDist, 0.0f);
                                else
                                    pyYExtrusion = new SharpDX.Vector3(0, unitsDist, 0.0f);
                            }
                        }


                    }
                    // Both endpoints get a depth offset of 0.25 through the scene. The tick lines
                    // below use 0.5, so ticks and axis quad have different depth offsets.
                    pyX = m_scene3D.ApplyDepthOffset(pyX, 0.25f);
                    pyY = m_scene3D.ApplyDepthOffset(pyY, 0.25f);

                    SharpDX.Vector3 axisCorner0, axisCorner1, axisCorner2, axisCorner3;
                    SharpDX.Vector3 scaleAreaA0, scaleAreaA1, scaleAreaA2, scaleAreaA3;
                    SharpDX.Vector3 scaleAreaB0, scaleAreaB1, scaleAreaB2, scaleAreaB3;
                    SharpDX.Vector3 majorTickStart, majorTickEnd, minorTickStart, minorTickEnd;
                    SharpDX.Vector3 extrusionMin, extrusionMax;

                    // From the two endpoints, the label plane, the thickness, the offset and the
                    // tick lengths and distances, this computes the four axis quad corners, two
                    // four-corner scaling areas A and B, the start and end templates for major and
                    // minor ticks, and the extrusion bounds.
                    CalculateAxisGeometry(axis, pyX, pyY, labelPlane, axisThickness, axisOffset, majorTickLength, majorTicksDist, minorTickLength, minorTicksDist,
                        out axisCorner0, out axisCorner1, out axisCorner2, out axisCorner3,
                        out scaleAreaA0, out scaleAreaA1, out scaleAreaA2, out scaleAreaA3,
                        out scaleAreaB0, out scaleAreaB1, out scaleAreaB2, out scaleAreaB3,
                        out majorTickStart, out majorTickEnd, out minorTickStart, out minorTickEnd,
                        out extrusionMin, out extrusionMax);

                    // Adds the axis quad to the new axis mesh, using the scene camera's
                    // world-view-projection matrix.
                    m_rd.AddAxisQuad(ref axisMesh, ref LayerIndex, ref axisCorner0, ref axisCorner1, ref axisCorner2, ref axisCorner3,
                        ref m_scene3D.m_camera.m_worldViewProjection, backPlane);


                    // Axis bounds are built from opposite corners 0 and 3, and extrusion bounds
                    // from their own min and max. Both are stored on the axis.
                    axis.m_bounding = new SharpDX.BoundingBox(axisCorner0, axisCorner3);
                    axis.m_extrusionBounding = new SharpDX.BoundingBox(extrusionMin, extrusionMax);

                    // Scaling quads are built only when mouse scaling is allowed. Otherwise
                    // scaleMesh1 and scaleMesh2 stay null, and the drawing section tests the same
                    // flag before drawing them.
                    if (axis.m_bAllowMouseScaling)
                    {
                        LayerIndex = 0;
                        m_rd.AddScalingQuad(ref scaleMesh1, ref LayerIndex, ref scaleAreaA0, ref scaleAreaA1, ref scaleAreaA2, ref scaleAreaA3,
                            ref m_scene3D.m_camera.m_worldViewProjection, backPlane);

                        // A reversed axis swaps which scaling area is stored as LeftUp and which
                        // as RightDown. A non-reversed axis stores area A as LeftUp.
                        if (axis.m_bReversed)
                        {
                            axis.m_extrusionBoundingLeftUp = new SharpDX.BoundingBox(scaleAreaB0, scaleAreaB2);
                            axis.m_extrusionBoundingRightDown = new SharpDX.BoundingBox(scaleAreaA0, scaleAreaA2);
                        }
                        else
                        {
                            axis.m_extrusionBoundingLeftUp = new SharpDX.BoundingBox(scaleAreaA0, scaleAreaA2);
                            axis.m_extrusionBoundingRightDown = new SharpDX.BoundingBox(scaleAreaB0, scaleAreaB2);
                        }


                        LayerIndex = 0;
                        m_rd.AddScalingQuad(ref scaleMesh2, ref LayerIndex, ref scaleAreaB0, ref scaleAreaB1, ref scaleAreaB2, ref scaleAreaB3,
                            ref m_scene3D.m_camera.m_worldViewProjection, backPlane);
                    }


                    SharpDX.Vector3 axisScaling;
                    SharpDX.Vector3 labelConstantPoint;

                    // axisScaling is the normal of the label scaler plane, taken from the
                    // orientation: XY gives +Z and XZ gives +Y. The location switch picks the
                    // signs of the box face the plane passes through. Any other location gives the
                    // zero vector.
                    if (axis is Axes.AxisX3D)
                    {
                        Axes.AxisX3D tempAxis = axis as Axes.AxisX3D;
                        axisScaling = (((axis as Axes.AxisX3D).m_orientationPlane == AxisOrientationPlane.XY) ? new SharpDX.Vector3(0f, 0f, 1f) : new SharpDX.Vector3(0f, 1f, 0f));

                        switch (tempAxis.m_location)
                        {
                            case AxisXLocation3D.BottomBack:
                                labelConstantPoint = new SharpDX.Vector3(0f, -1f, 1f);
                                break;

                            case AxisXLocation3D.BottomFront:
                                labelConstantPoint = new SharpDX.Vector3(0f, -1f, -1f);
                                break;

                            case AxisXLocation3D.TopBack:
                                labelConstantPoint = new SharpDX.Vector3(0f, 1f, 1f);
                                break;

                            case AxisXLocation3D.TopFront:
                                labelConstantPoint = new SharpDX.Vector3(0f, 1f, -1f);
                                break;

                            default:
                                labelConstantPoint = new SharpDX.Vector3(0f, 0f, 0f);
                                break;
                        }
                    }
                    else if (axis is Axes.AxisY3D)
                    {
                        Axes.AxisY3D tempAxis = axis as Axes.AxisY3D;
                        axisScaling = (((axis as Axes.AxisY3D).m_orientationPlane == AxisOrientationPlane.XY) ? new SharpDX.Vector3(0f, 0f, 1f) : new SharpDX.Vector3(1f, 0f, 0f));

                        switch (tempAxis.m_location)
                        {
                            case AxisYLocation3D.FrontLeft:
                                labelConstantPoint = new SharpDX.Vector3(-1f, 0f, -1f);
                                break;

                            case AxisYLocation3D.BackLeft:
                                labelConstantPoint = new SharpDX.Vector3(-1f, 0f, 1f);
                                break;

                            case AxisYLocation3D.FrontRight:
                                labelConstantPoint = new SharpDX.Vector3(1f, 0f, -1f);
                                break;

                            case AxisYLocation3D.BackRight:
                                labelConstantPoint = new SharpDX.Vector3(1f, 0f, 1f);
                                break;

                            default:
                                labelConstantPoint = new SharpDX.Vector3(0f, 0f, 0f);
                                break;
                        }
                    }
                    else if (axis is Axes.AxisZ3D)
                    {
                        Axes.AxisZ3D tempAxis = axis as Axes.AxisZ3D;
                        axisScaling = (((axis as Axes.AxisZ3D).m_orientationPlane == AxisOrientationPlane.XZ) ? new SharpDX.Vector3(0f, 1f, 0f) : new SharpDX.Vector3(1f, 0f, 0f));

                        switch (tempAxis.m_location)
                        {
                            case AxisZLocation3D.BottomRight:
                                labelConstantPoint = new SharpDX.Vector3(1f, -1f, 0f);
                                break;

                            case AxisZLocation3D.BottomLeft:
                                labelConstantPoint = new SharpDX.Vector3(-1f, -1f, 0f);
                                break;

                            case AxisZLocation3D.TopLeft:
                                labelConstantPoint = new SharpDX.Vector3(-1f, 1f, 0f);
                                break;

                            case AxisZLocation3D.TopRight:
                                labelConstantPoint = new SharpDX.Vector3(1f, 1f, 0f);
                                break;

                            default:
                                labelConstantPoint = new SharpDX.Vector3(0f, 0f, 0f);
                                break;
                        }
                    }
                    else
                    {
                        axisScaling = new SharpDX.Vector3(0f, 0f, 0f);
                        labelConstantPoint = new SharpDX.Vector3(0f, 0f, 0f);
                    }

                    // The half dimensions of the view are multiplied component-wise by the sign
                    // vector to get a point on the plane. For example, a 200x100x50 view and a
                    // top-front X axis give (0,1,-1)*(100,50,25) = (0,50,-25), and the plane
                    // through that point gets the chosen normal.
                    var centerDepth = new SharpDX.Vector3((float)(m_view3D.m_dimensions.m_dWidth / 2), (float)(m_view3D.m_dimensions.m_dHeight / 2), (float)(m_view3D.m_dimensions.m_dDepth / 2));
                    axis.m_labelScalerPlane = new SharpDX.Plane(labelConstantPoint * centerDepth, axisScaling);

                    // sTest holds the format string produced by the automatic format routines
                    // below. It is used only when automatic label formatting is on.
                    string sTest = "BG";
                    String labelsNumberFormat = axis.m_strLabelsNumberFormat;
                    // The screen positions of axis corners 0 and 1. Their difference is the
                    // on-screen extent of the axis, used for label count and tick density.
                    SharpDX.Vector2 value1 = m_scene3D.ProjectTo2D(axisCorner0, false);
                    SharpDX.Vector2 value2 = m_scene3D.ProjectTo2D(axisCorner1, false);
                    string labelsTimeFormat = axis.m_strLabelsTimeFormat;
                    bool logScale = axis.m_scaleType == ScaleType.Logarithmic;
                    TextOnRenderTargetSettings labelTextSettings = axis.m_labelsFont;

                    double[] wantedTickPointsD = null;
                    int[] colors = null;
                    double[] customTickLengths = null;
                    bool customTicks = false;
                    SharpDX.Vector3[] lineForwards = null;
                    int wantedDivisions = 0;
                    int tickCount = 0;

                    // Auto spacing runs only for a linear axis with no custom ticks. It returns
                    // the major tick values and, through its out parameter, a format string. With
                    // automatic formatting on, that string becomes the time format for Time axes
                    // and the number format otherwise.
                    if (axis.m_bAutoDivSpacing && !logScale && !axis.m_bCustomTicksEnabled)
                    {
                        axis.m_majorTickValues = axis.GenerateAutoSpacedAxisTicks(value1, value2, out sTest);

                        if (axis.m_bAutoFormatLabels)
                        {
                            if (axis.m_valueType == AxisValueType.Time)
                                labelsTimeFormat = sTest;
                            else
                                labelsNumberFormat = sTest;
                        }
                    }
                    else
                    {
                        // Otherwise a test string for the value limits is measured and projected
                        // onto the axis screen vector to get the number of labels that fit per
                        // side. Adding 0.5 and truncating rounds to the nearest, so 3.6 becomes 4.
                        string sValueLimitTest = axis.GetValueLimitTestString();

                        RectangleRD r = m_measureText(sValueLimitTest, labelTextSettings);
                        var labelVector = value1 - value2;
                        axis.m_labelCountPerSide = (int)(RDMath.ProjectLabels(r, axis.m_dLabelsAngle, labelVector) + 0.5);

                        // With custom ticks, the sorted list is refreshed if a sort is pending.
                        // Then visible ticks within minimum and maximum are packed to the front,
                        // together with their lengths and colors. lineForwards is sized for two
                        // endpoints per listed tick.
                        if (axis.m_bCustomTicksEnabled)
                        {
                            if (axis.m_bCustomTicksSortPending)
                                axis.UpdateSortedCustomAxisTickList();

                            var tempList = axis.m_listSortedCustomTicks;

                            IList<CustomAxisTick> customAxisTicks0 = tempList;
                            int customAxisTicksCount = customAxisTicks0.Count;
                            tickCount = customAxisTicksCount;
                            wantedTickPointsD = new double[customAxisTicksCount];
                            double customTickValue;
                            int c = 0;

                            customTickLengths = new double[customAxisTicksCount];
                            colors = new int[customAxisTicksCount];
                            lineForwards = new SharpDX.Vector3[customAxisTicksCount * 2];

                            for (int l = 0; l < customAxisTicksCount; l++)
                            {
                                if (customAxisTicks0[l].m_bVisible)
                                {
                                    // The length slot at c is written for every visible tick, but
                                    // c advances only for in-range ticks. A skipped tick's length
                                    // is therefore overwritten by the next kept tick. For example,
                                    // on a 0..10 axis, values 5, 50 and 8 keep [5, 8] and c ends
                                    // at 2.
                                    customTickLengths[c] = customAxisTicks0[l].m_iLength;
                                    customTickValue = customAxisTicks0[l].m_dValue;
                                    if ((axis.m_dMinimum <= customTickValue) && (customTickValue <= axis.m_dMaximum))
                                    {
                                        colors[c] = customAxisTicks0[l].m_color.ToColorInt();
                                        wantedTickPointsD[c++] = customTickValue;
                                    }
                                }
                            }

                            // When some ticks were dropped, the value, length and color arrays are
                            // trimmed to c entries. lineForwards keeps its full size.
                            if (c != customAxisTicksCount)
                            {
                                Array.Resize(ref wantedTickPointsD, c);
                                Array.Resize(ref customTickLengths, c);
                                Array.Resize(ref colors, c);
                            }

                            // The kept values become the major ticks. customTicks records that
                            // this path ran, which the checks further down rely on.
                            axis.m_majorTickValues = wantedTickPointsD;
                            wantedTickPointsD = null;
                            customTicks = true;
                        }
                        else if (logScale)
                            axis.m_majorTickValues = axis.CalculateMajorTicksLog();
                        else
                        {
                            // Linear ticks are computed from minimum, maximum and the on-screen
                            // axis length in pixels, truncated to an int.
                            axis.m_majorTickValues = axis.CalculateMajorTicks(axis.m_dMinimum, axis.m_dMaximum, (int)labelVector.Length());
                            wantedDivisions = axis.m_majorTickValues.Length;

                            // Automatic formatting derives the step from the tick count, with at
                            // least 2 divisions so the divisor is never zero. For example, 0..100
                            // with 6 ticks gives a step of 20. Both Time and DateTime axes take
                            // the result as the time format.
                            if (axis.m_bAutoFormatLabels == true)
                            {
                                int Divisions = 2;
                                if (axis.m_majorTickValues != null)
                                    Divisions = axis.m_majorTickValues.Length;
                                if (Divisions < 2)
                                    Divisions = 2;
                                double zstart = 0.0;
                                axis.CalculateAutolabelsFormat((axis.m_dMaximum - axis.m_dMinimum) / (Divisions - 1), ref sTest, ref zstart, double.NaN);

                                if (axis.m_valueType == AxisValueType.Time || axis.m_valueType == AxisValueType.DateTime)
                                    labelsTimeFormat = sTest;
                                else
                                    labelsNumberFormat = sTest;
                            }
                        }
                    }

                    // The tick count is refreshed from the final major tick array, whichever path
                    // produced it. The tick mesh is then sized for two vertices per tick.
                    if (axis.m_majorTickValues != null)
                        wantedDivisions = axis.m_majorTickValues.Length;

                    int vertexCount = wantedDivisions * 2;
                    // The axis's major tick mesh is passed by ref so CreateLineMesh can rebuild it
                    // for the new vertex count.
                    m_rd.CreateLineMesh(vertexCount, ChartTextures.CircleTexture, ref axis.m_majorTickMesh);

                    int lineIndex = 0;
                    RectangleRD r2 = RectangleRD.Empty;
                    int color = 0;

                    // Without custom ticks, every major tick uses the major style color. With
                    // custom ticks this stays 0, and each tick takes its own color below.
                    if (!axis.m_bCustomTicksEnabled && axis.m_majorTickStyle != null)
                        color = axis.m_majorTickStyle.m_color.ToColorInt();

                    SharpDX.Vector3 labelPointFinal = new SharpDX.Vector3();
                    float zDivisionValue = 0.0f;
                    SharpDX.Vector3 lineStart = new SharpDX.Vector3(), lineEnd = new SharpDX.Vector3();
                    // The label direction is decided once, on the first labeled tick, and reused
                    // for all ticks because every tick comes from the same templates.
                    bool reverseLineDirection = true;
                    bool serieFirstLoopDone = false;
                    SharpDX.Vector3 labelExtrusion = new SharpDX.Vector3();
                    int activeCustomTickIndex = 0;

                    if (!customTicks && axis.m_bCustomTicksEnabled)
                    {
                        IList<CustomAxisTick> customAxisTicksTemp = axis.m_hashedCustomAxisTicks;

                        // Count selected Custom Ticks
                        wantedTickPointsD = new double[customAxisTicksTemp.Count];
                        for (int i = 0; i < customAxisTicksTemp.Count; i++)
                        {
                            if (customAxisTicksTemp[i].m_bVisible)
                            {
                                if (customAxisTicksTemp[i].m_style == CustomTickStyle.UserDefined || customAxisTicksTemp[i].m_style == CustomTickStyle.Tick)
                                {
                                    double currentTickPointD = customAxisTicksTemp[i].m_dValue;

                                    if ((axis.m_dMinimum <= currentTickPointD) && (currentTickPointD <= axis.m_dMaximum))
                                    {
                                        wantedTickPointsD[activeCustomTickIndex++] = currentTickPointD;
                                    }
                                }
                            }
                        }
                        if (activeCustomTickIndex != tickCount)
                            Array.Resize(ref wantedTickPointsD, activeCustomTickIndex);
                        axis.m_majorTickValues = wantedTickPointsD;
                        activeCustomTickIndex = 0;
                    }

                    /////////////////
                    // axis grid lines
                    /////////////////

                    tickCount = axis.m_majorTickValues.Length;
                    // Label angle in radians, for AdjustLabelPosition. For example, 45 degrees
                    // gives about 0.785. The text items themselves keep the angle in degrees.
                    float angle = (float)((axis.m_dLabelsAngle / 180) * Math.PI);

                    // Viewport, camera and view-projection transform are applied before the tick
                    // vertices are written, but only when there are ticks. The same three calls
                    // are repeated after the loop.
                    if (tickCount > 0)
                    {
                        m_rd.SetViewPort(m_view3D.m_viewport);
                        m_view3D.ApplyCamera();
                        m_rd.SetTransform(m_view3D.m_camera.m_viewProjection);
                    }
                    // Values outside minimum and maximum are skipped again here. ValueToCoordinate
                    // maps each kept value to a position along axisLength, and that position moves
                    // the tick templates along the axis dimension.
                    for (int i = 0; i < tickCount; i++)
                    {
                        double currentTickPointD = axis.m_majorTickValues[i];

                        if ((axis.m_dMinimum <= currentTickPointD) && (currentTickPointD <= axis.m_dMaximum))
                        {
                            zDivisionValue = axis.ValueToCoordinate(currentTickPointD, axisLength);
                            if (axis.m_dimension == AxisDimension3D.X)
                                tiX = zDivisionValue;
                            else if (axis.m_dimension == AxisDimension3D.Y)
                                tiY = zDivisionValue;
                            else if (axis.m_dimension == AxisDimension3D.Z)
                                tiZ = zDivisionValue;

                            // For custom ticks, the sorted list is re-read and, if it is empty and
                            // a sort is pending, re-sorted before matching begins.
                            if (axis.m_bCustomTicksEnabled)
                            {
                                IList<CustomAxisTick> customAxisTicks0 = axis.m_listSortedCustomTicks;
                                int customAxisTicksCount = customAxisTicks0.Count;
                                if (customAxisTicks0 == null || customAxisTicksCount < 1)
                                {
                                    if (axis.m_bCustomTicksSortPending)
                                        axis.UpdateSortedCustomAxisTickList();
                                    customAxisTicks0 = axis.m_listSortedCustomTicks;
                                    customAxisTicksCount = customAxisTicks0.Count;
                                }

                                CustomAxisTick customAxisTick = null;
                                // Custom ticks are matched to tick values in order, skipping hidden
                                // or out-of-range ones. Running past the list leaves the tick
                                // without custom styling.
                                while (activeCustomTickIndex < customAxisTicksCount && (!customAxisTicks0[activeCustomTickIndex].m_bVisible
                                    || customAxisTicks0[activeCustomTickIndex].m_dValue < axis.m_dMinimum || customAxisTicks0[activeCustomTickIndex].m_dValue > axis.m_dMaximum))
                                    activeCustomTickIndex++;
                                if (activeCustomTickIndex < customAxisTicksCount)
                                    customAxisTick = customAxisTicks0[activeCustomTickIndex++];

                                // For UserDefined, Tick and Grid styles, the tick is cut to the
                                // custom length. X and Y move the start point and Z moves the end
                                // point. For example, an X tick with major length 8 and custom
                                // length 5 has its start moved 3 along Y.
                                if (customAxisTick != null && (customAxisTick.m_style == CustomTickStyle.UserDefined || customAxisTick.m_style == CustomTickStyle.Tick || customAxisTick.m_style == CustomTickStyle.Grid))
                                {
                                    if (axis.m_dimension == AxisDimension3D.X)
                                    {
                                        lineStart = m_scene3D.ApplyDepthOffset(new SharpDX.Vector3(majorTickStart.X + tiX, majorTickStart.Y + tiY + majorTickLength - customAxisTick.m_iLength, majorTickStart.Z + tiZ), 0.5f);
                                        lineEnd = m_scene3D.ApplyDepthOffset(new SharpDX.Vector3(majorTickEnd.X + tiX, majorTickEnd.Y + tiY, majorTickEnd.Z + tiZ), 0.5f);
                                    }
                                    else if (axis.m_dimension == Axes.AxisDimension3D.Y)
                                    {
                                        lineStart = m_scene3D.ApplyDepthOffset(new SharpDX.Vector3(majorTickStart.X + tiX + majorTickLength - customAxisTick.m_iLength, majorTickStart.Y + tiY, majorTickStart.Z + tiZ), 0.5f);
                                        lineEnd = m_scene3D.ApplyDepthOffset(new SharpDX.Vector3(majorTickEnd.X + tiX, majorTickEnd.Y + tiY, majorTickEnd.Z + tiZ), 0.5f);
                                    }
                                    else
                                    {
                                        lineStart = m_scene3D.ApplyDepthOffset(new SharpDX.Vector3(majorTickStart.X + tiX, majorTickStart.Y + tiY, majorTickStart.Z + tiZ), 0.5f);
                                        lineEnd = m_scene3D.ApplyDepthOffset(new SharpDX.Vector3(majorTickEnd.X + tiX - majorTickLength + customAxisTick.m_iLength, majorTickEnd.Y + tiY, majorTickEnd.Z + tiZ), 0.5f);
                                    }

                                    // Each styled tick writes its two endpoints into lineForwards
                                    // and into the tick mesh in the tick's own color.
                                    // Update3DDrawDataPoint advances lineIndex, so the two arrays
                                    // stay in step.
                                    lineForwards[lineIndex] = lineStart;
                                    m_rd.Update3DDrawDataPoint(ref axis.m_majorTickMesh, ref lineIndex, ref lineStart, customAxisTick.m_color.ToColorInt());

                                    lineForwards[lineIndex] = lineEnd;
                                    m_rd.Update3DDrawDataPoint(ref axis.m_majorTickMesh, ref lineIndex, ref lineEnd, customAxisTick.m_color.ToColorInt());
                                }
                                else
                                {
                                    // For other styles, or when no custom tick matched, the
                                    // endpoints are computed without adding any vertices. They are
                                    // still used below to place the label.
                                    if (axis.m_dimension == AxisDimension3D.X)
                                    {
                                        lineStart = m_scene3D.ApplyDepthOffset(new SharpDX.Vector3(majorTickStart.X + tiX, majorTickStart.Y + tiY, majorTickStart.Z + tiZ), 0.5f);
                                        lineEnd = m_scene3D.ApplyDepthOffset(new SharpDX.Vector3(majorTickEnd.X + tiX, majorTickEnd.Y + tiY, majorTickEnd.Z + tiZ), 0.5f);
                                    }
                                    else if (axis.m_dimension == AxisDimension3D.Y)
                                    {
                                        lineStart = m_scene3D.ApplyDepthOffset(new SharpDX.Vector3(majorTickStart.X + tiX, majorTickStart.Y + tiY, majorTickStart.Z + tiZ), 0.5f);
                                        lineEnd = m_scene3D.ApplyDepthOffset(new SharpDX.Vector3(majorTickEnd.X + tiX, majorTickEnd.Y + tiY, majorTickEnd.Z + tiZ), 0.5f);
                                    }
                                    else
                                    {
                                        lineStart = m_scene3D.ApplyDepthOffset(new SharpDX.Vector3(majorTickStart.X + tiX, majorTickStart.Y + tiY, majorTickStart.Z + tiZ), 0.5f);
                                        lineEnd = m_scene3D.ApplyDepthOffset(new SharpDX.Vector3(majorTickEnd.X + tiX, majorTickEnd.Y + tiY, majorTickEnd.Z + tiZ), 0.5f);
                                    }
                                }
                            }
                            else
                            {
                                // original tick lines

                                lineStart = m_scene3D.ApplyDepthOffset(new SharpDX.Vector3(majorTickStart.X + tiX, majorTickStart.Y + tiY, majorTickStart.Z + tiZ), 0.5f);
                                // Plain major ticks add both endpoints in the style color.
                                // lineIndex advances by two for each drawn tick.
                                lineEnd = m_scene3D.ApplyDepthOffset(new SharpDX.Vector3(majorTickEnd.X + tiX, majorTickEnd.Y + tiY, majorTickEnd.Z + tiZ), 0.5f);
                                m_rd.Update3DDrawDataPoint(ref axis.m_majorTickMesh, ref lineIndex, ref lineStart, color);
                                m_rd.Update3DDrawDataPoint(ref axis.m_majorTickMesh, ref lineIndex, ref lineEnd, color);
                            }

                            /////////////
                            // tick labels
                            /////////////

                            if (axis.m_bLabelsVisible)
                            {
                                // GENERATE LABEL LOCATION & LABEL TEXT
                                if (!serieFirstLoopDone)
                                {
                                    // The endpoint farther from the axis start corner is treated
                                    // as the label side. The label is moved past it by the tick
                                    // gap along the tick's own direction. For example, a gap of 4
                                    // gives the unit direction times 4.
                                    reverseLineDirection = SharpDX.Vector3.DistanceSquared(pyX, lineStart) > SharpDX.Vector3.DistanceSquared(pyX, lineEnd);
                                    serieFirstLoopDone = true;
                                    SharpDX.Vector3 normalizedVector = (reverseLineDirection) ? lineStart - lineEnd : lineEnd - lineStart;
                                    normalizedVector.Normalize();
                                    labelExtrusion = (float)(axis.m_dLabelTickGap) * normalizedVector;
                                }

                                PointFloat linePointFloat1;
                                if (reverseLineDirection)
                                {
                                    labelPointFinal = lineStart + labelExtrusion;
                                    // The opposite endpoint is projected to the screen and passed
                                    // to AdjustLabelPosition as the reference for the tick's
                                    // direction.
                                    linePointFloat1 = RenderingHelper.ToPointFloat(m_scene3D.ProjectTo2D(lineEnd, false));
                                }
                                else
                                {
                                    labelPointFinal = lineEnd + labelExtrusion;
                                    linePointFloat1 = RenderingHelper.ToPointFloat(m_scene3D.ProjectTo2D(lineStart, false));
                                }

                                // value1 is reused here for the label's screen point. Its earlier
                                // value, the projected axis corner, is no longer needed at this
                                // point.
                                value1 = m_scene3D.ProjectTo2D(labelPointFinal, false);
                                bool f1;
                                // The label text uses the time and number formats chosen above.
                                // The flag returned through f1 is not used here.
                                string text = axis.DoFormatLabelValue(currentTickPointD, labelsTimeFormat, labelsNumberFormat, out f1);

                                PointFloat labelPointRD = new PointFloat(value1.X, value1.Y);
                                // The label is measured in its font and shifted by
                                // AdjustLabelPosition according to its size, the tick's screen
                                // direction and the angle in radians.
                                RectangleRD labelRectangle = m_measureText(text, labelTextSettings);
                                PointFloat modifiedPointRD = AdjustLabelPosition(labelPointRD, linePointFloat1, labelRectangle, angle);

                                // The text item stores the angle in degrees and an empty rectangle
                                // by ref, and is added to the axis label list that is returned at
                                // the end.
                                axis.m_tickLabels.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(axis, null, text, modifiedPointRD.ToRenderingType(), labelTextSettings, axis.m_labelsFontColor,
                                    RenderType.Normal, RenderType.Normal, axis.m_dLabelsAngle, ref r2));
                            }
                        }
                    } // for i

                    // Viewport, camera and transform are applied again after the loop when ticks
                    // exist, so later drawing starts from the same view state.
                    if (tickCount > 0)
                    {
                        m_rd.SetViewPort(m_view3D.m_viewport);
                        m_view3D.ApplyCamera();
                        m_rd.SetTransform(m_view3D.m_camera.m_viewProjection);
                    }

                    // With custom ticks and this rendering feature, the tick mesh is replaced by a
                    // lit colored line list built from lineForwards. The old mesh is disposed
                    // before the field is reassigned.
                    if (axis.m_bCustomTicksEnabled && m_rd.GetRenderingFeature() == FeatureNumberViewPie3D)
                    {
                        // One color per tick is copied to both of its vertices, so [a, b] becomes
                        // [a, a, b, b]. The color array is sized to lineForwards, and slots past
                        // the kept ticks keep their default value.
                        ColorRD[] finalColors = new ColorRD[lineForwards.Length];
                        for (int i = 0; i < colors.Length; i++)
                        {
                            finalColors[i * 2] = (ColorRD)colors[i];
                            finalColors[i * 2 + 1] = (ColorRD)colors[i];
                        }

                        MeshBuffer Transformed = m_rd.CreateColoredLineMesh(lineForwards, true, 1.0f, FeatureCommon.SharpDXVolumeLit, SubFeatureLightCommon.SharpDXNormals,
                            1, VertexLitElements.SharpDXVertexPositionNormalColored, finalColors, TopologyCommon.SharpDXLineList);

                        RenderingHelper.DisposeObject(axis.m_majorTickMesh);

                        axis.m_majorTickMesh = Transformed;
                    }

                    //////////////
                    // minor ticks
                    //////////////
                    if (axis.m_minorTickStyle != null)
                    {
                        // Minor ticks are built only when their style is visible and custom ticks
                        // are off. The values come from the major tick values and go into a
                        // separate mesh in the minor style color.
                        if (axis.m_minorTickStyle.m_bVisible)
                        {
                            if (!axis.m_bCustomTicksEnabled)
                            {
                                axis.m_minorTickValues = CalculateMinorTicks(axis.m_majorTickValues, axis);
                                wantedDivisions = axis.m_minorTickValues.Length;

                                m_rd.CreateLineMesh(wantedDivisions * 2, ChartTextures.CircleTexture, ref axis.m_minorTickMesh);

                                double currentTickPointD;
                                int minorLineIndex = 0;
                                int minorColor = axis.m_minorTickStyle.m_color.ToColorInt();
                                for (int i = 0; i < wantedDivisions; i++)
                                {
                                    currentTickPointD = axis.m_minorTickValues[i];

                                    // Minor ticks use the same range check and coordinate mapping
                                    // as major ticks. They are placed from the minor start and end
                                    // templates at the same 0.5 depth offset.
                                    if ((axis.m_dMinimum <= currentTickPointD) && (currentTickPointD <= axis.m_dMaximum))
                                    {
                                        zDivisionValue = axis.ValueToCoordinate(currentTickPointD, axisLength);
                                        if (axis.m_dimension == AxisDimension3D.X)
                                            tiX = zDivisionValue;
                                        else if (axis.m_dimension == AxisDimension3D.Y)
                                            tiY = zDivisionValue;
                                        else if (axis.m_dimension == AxisDimension3D.Z)
                                            tiZ = zDivisionValue;

                                        lineStart = m_scene3D.ApplyDepthOffset(new SharpDX.Vector3(minorTickStart.X + tiX, minorTickStart.Y + tiY, minorTickStart.Z + tiZ), 0.5f);
                                        lineEnd = m_scene3D.ApplyDepthOffset(new SharpDX.Vector3(minorTickEnd.X + tiX, minorTickEnd.Y + tiY, minorTickEnd.Z + tiZ), 0.5f);

                                        m_rd.Update3DDrawDataPoint(ref axis.m_minorTickMesh, ref minorLineIndex, ref lineStart, minorColor);
                                        m_rd.Update3DDrawDataPoint(ref axis.m_minorTickMesh, ref minorLineIndex, ref lineEnd, minorColor);
                                    }
                                }
                            }
                        }
                    }

                    /////////////
                    // axis title
                    /////////////
                    if (axis.m_title != null)
                    {
                        // The title line is the axis moved by the title extrusion. Its two ends
                        // are projected to the screen, and the screen angle between them sets the
                        // text rotation.
                        if (axis.m_title.m_bVisible)
                        {
                            SharpDX.Vector3 title;
                            SharpDX.Vector3 title2;
                            title = pyX + pyXExtrusion;
                            title2 = pyY + pyXExtrusion;

                            SharpDX.Vector2 titleAfterTransform = m_scene3D.ProjectTo2D(title, false);
                            SharpDX.Vector2 titleBeforeTransform = m_scene3D.ProjectTo2D(title2, false);

                            // CalculateAngle returns radians. Multiplying by -180 and dividing by
                            // pi converts to degrees with the sign flipped to match screen
                            // rotation, and the title's own angle is then added.
                            var angle2 = (-180 * MathRoutines.CalculateAngle(new PointFloat(titleAfterTransform.X, titleAfterTransform.Y), new PointFloat(titleBeforeTransform.X, titleBeforeTransform.Y))
                                / Math.PI) + axis.m_title.m_dAngle;

                            // Unless upside-down text is allowed, the angle is brought into 0..360
                            // and anything between 90 and 270 is turned by 180. For example, -120
                            // becomes 240 and then 60.
                            if (!axis.m_title.m_bAllowUpsideDown)
                            {
                                if (angle2 < 0)
                                    angle2 += 360;
                                if (angle2 > 90 && angle2 < 270)
                                    angle2 -= 180;
                            }

                            SharpDX.Vector3 title3D;
                            title3D = new SharpDX.Vector3();
                            // Beginning alignments anchor the title at the start corner, End
                            // alignments at the end corner, and all others at the midpoint of the
                            // two.
                            if (axis.m_title.m_alignment == AxisTitleAlignment3D.InsideBeginning || axis.m_title.m_alignment == AxisTitleAlignment3D.OutsideBeginning)
                                title3D = title;
                            else if (axis.m_title.m_alignment == AxisTitleAlignment3D.InsideEnd || axis.m_title.m_alignment == AxisTitleAlignment3D.OutsideEnd)
                                title3D = title2;
                            else
                                title3D = (title + title2) / 2;

                            // Title size is measured only while it is still empty, so after the
                            // first rebuild the cached size is reused.
                            if (axis.m_title.m_sizes == RectangleRD.Empty)
                                axis.m_title.m_sizes = m_measureText(axis.m_title.m_strTitleText, axis.m_title.m_2DTextSettings);
                            SharpDX.Vector2 titlePoint2D = m_scene3D.ProjectTo2D(title3D, false);
                            PointFloat pointRD = new PointFloat(titlePoint2D.X, titlePoint2D.Y);
                            axis.m_title3D = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(axis.m_title, axis.m_title, axis.m_title.m_strTitleText, pointRD.ToRenderingType(),
    axis.m_title.m_2DTextSettings, axis.m_title.m_color, RenderType.Normal, RenderType.Normal, angle2, ref axis.m_title.m_sizes);
                            axis.m_title.m_dDisplayedAngle = angle2;
                            // The title rectangle is centered on the projected anchor point and
                            // uses the measured size. The displayed angle is kept on the title.
                            axis.m_title.m_rect.X = (int)(pointRD.X - axis.m_title.m_sizes.Width / 2);
                            axis.m_title.m_rect.Y = (int)(pointRD.Y - axis.m_title.m_sizes.Height / 2);
                            axis.m_title.m_rect.Width = (int)(axis.m_title.m_sizes.Width);
                            axis.m_title.m_rect.Height = (int)(axis.m_title.m_sizes.Height);
                            // A new shadow list is built from the title item on every rebuild.
                            axis.m_title3DShadowGeometry = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                            axis.m_title3DShadowGeometry.AddRange(axis.m_title.m_shadow.CreateShadowTexts(axis.m_title3D));
                        }
                    }

                    //////////////
                    // axis units
                    //////////////
                    if (axis.m_units != null)
                    {
                        // Units are laid out like the title, using the units extrusion. There is
                        // no upside-down option for units, so their angle is always folded into
                        // readable range.
                        if (axis.m_units.m_bVisible)
                        {
                            SharpDX.Vector3 unitsFrom, unitsTo;
                            unitsFrom = pyX + pyYExtrusion;
                            unitsTo = pyY + pyYExtrusion;

                            SharpDX.Vector2 unitsAfterTransform = m_scene3D.ProjectTo2D(unitsFrom, false);
                            SharpDX.Vector2 unitsBeforeTransform = m_scene3D.ProjectTo2D(unitsTo, false);

                            var angle3 = (-180 * MathRoutines.CalculateAngle(new PointFloat(unitsAfterTransform.X, unitsAfterTransform.Y), new PointFloat(unitsBeforeTransform.X, unitsBeforeTransform.Y))
                                / Math.PI) + axis.m_units.m_dAngle;

                            // For example, an angle of 200 lies between 90 and 270 and becomes 20.
                            if (angle3 < 0)
                                angle3 += 360;
                            if (angle3 > 90 && angle3 < 270)
                                angle3 -= 180;

                            SharpDX.Vector3 units3D;
                            units3D = new SharpDX.Vector3();
                            if (axis.m_units.m_alignment == AxisTitleAlignment3D.InsideBeginning || axis.m_units.m_alignment == AxisTitleAlignment3D.OutsideBeginning)
                                units3D = unitsFrom;
                            else if (axis.m_units.m_alignment == AxisTitleAlignment3D.InsideEnd || axis.m_units.m_alignment == AxisTitleAlignment3D.OutsideEnd)
                                units3D = unitsTo;
                            else
                                units3D = (unitsFrom + unitsTo) / 2;

                            // Units size is also measured once and then cached on the units
                            // object.
                            if (axis.m_units.m_sizes == RectangleRD.Empty)
                                axis.m_units.m_sizes = m_measureText(axis.m_units.m_strTitleText, axis.m_units.m_2DTextSettings);
                            SharpDX.Vector2 unitsPoint2D = m_scene3D.ProjectTo2D(units3D, false);
                            PointFloat pointRD = new PointFloat(unitsPoint2D.X, unitsPoint2D.Y);
                            axis.m_valueType3D = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(axis.m_units, axis.m_units, axis.m_units.m_strTitleText, pointRD.ToRenderingType(),
                                              axis.m_units.m_2DTextSettings, axis.m_units.m_color, RenderType.Normal, RenderType.Normal, angle3, ref axis.m_units.m_sizes);
                            axis.m_valueTypeShadowGeometry = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                            axis.m_valueTypeShadowGeometry.AddRange(axis.m_units.m_shadow.CreateShadowTexts(axis.m_valueType3D));
                        }
                    }

                    // The dirty flag is cleared, the previous axis and scaling meshes are
                    // disposed, and the new locals take their place. Ticks and labels were already
                    // written to the axis fields above.
                    axis.m_needRedraw = false;
                    MeshBuffer.DisposeMesh(axis.m_axisMesh);
                    MeshBuffer.DisposeMesh(axis.m_scaleMesh1);
                    MeshBuffer.DisposeMesh(axis.m_scaleMesh2);
                    axis.m_axisMesh = axisMesh;
                    axis.m_scaleMesh1 = scaleMesh1;
                    axis.m_scaleMesh2 = scaleMesh2;


                    // The title's forced-redraw request has been served by this rebuild, so its
                    // flag is reset.
                    if (axis.m_title != null)
                        axis.m_title.m_bForceRedraw = false;
                }
            }

            // Title highlight is applied on every call, not only during rebuilds. The highlight
            // color is used while the view's interactive hit object is this title, and the title
            // color is restored otherwise.
            if (axis != null && axis.m_title != null && axis.m_title3D != null)
            {
                if (axis.m_title.m_mouseHighlight != Highlight.None && m_view3D.m_mouseState.m_hitObjectInteractive == axis.m_title)
                    axis.m_title3D.m_color = GetHighlightColor(axis.m_title);
                else
                    axis.m_title3D.m_color = axis.m_title.m_color;
            }

            // Render states for drawing the axis meshes: states reset, sRGB to linear for color
            // and alpha blending, wrapped textures and anisotropic filtering.
            m_rd.ResetRenderStates(true);
            m_rd.SetRenderState<RenderingState>(GraphicsDevice2DState.ColorMapMode, RenderingState.SrgbToLinear);
            m_rd.SetRenderState<RenderingState>(GraphicsDevice2DState.AlphaBlendMode, RenderingState.SrgbToLinear);
            m_rd.SetRenderState<SamplerStateValue>(GraphicsDevice2DState.TextureWrap0, SamplerStateValue.Wrap);
            m_rd.SetRenderState<SamplerStateValue>(GraphicsDevice2DState.TextureWrap1, SamplerStateValue.Wrap);
            m_rd.SetRenderState<SamplerStateValue>(GraphicsDevice2DState.MagnificationFilter, SamplerStateValue.Anisotropic);
            m_rd.SetRenderState<SamplerStateValue>(GraphicsDevice2DState.MinificationFilter, SamplerStateValue.Anisotropic);

            // Depth writes are off while the axis meshes and overlay backgrounds are drawn, and
            // are turned back on before returning.
            SetDepthWriteEnabled(false);

            // draw axis gridlines

            m_rd.DrawMesh(axis.m_axisMesh);
            // Scaling meshes are drawn only under the same flag that controls whether they are
            // built.
            if (axis.m_bAllowMouseScaling)
            {
                m_rd.DrawMesh(axis.m_scaleMesh1);
                m_rd.DrawMesh(axis.m_scaleMesh2);
            }

            // Minor ticks are drawn under the same conditions used to build them. Major ticks are
            // drawn whenever their style is visible.
            if (axis.m_minorTickStyle != null)
            {
                if (axis.m_minorTickStyle.m_bVisible && !axis.m_bCustomTicksEnabled)
                    m_rd.DrawMesh(axis.m_minorTickMesh);
            }
            if (axis.m_majorTickStyle != null)
            {
                if (axis.m_majorTickStyle.m_bVisible)
                    m_rd.DrawMesh(axis.m_majorTickMesh);
            }

            // Before the overlay, the second texture stage is switched to clamp and both filters
            // to linear.
            m_rd.SetRenderState<SamplerStateValue>(GraphicsDevice2DState.TextureWrap0, SamplerStateValue.Wrap);
            m_rd.SetRenderState<SamplerStateValue>(GraphicsDevice2DState.TextureWrap1, SamplerStateValue.Clamp);
            m_rd.SetRenderState<SamplerStateValue>(GraphicsDevice2DState.MagnificationFilter, SamplerStateValue.Linear);
            m_rd.SetRenderState<SamplerStateValue>(GraphicsDevice2DState.MinificationFilter, SamplerStateValue.Linear);

            // LIGHTS records that the overlay has been started, so BeginOverlay runs at most once
            // even when both title and units have backgrounds.
            bool LIGHTS = false;

            if (axis.m_title3D != null && axis.m_title != null)
            {
                m_rd.BeginOverlay();
                LIGHTS = true;

                // The title background is centered on the text position and rotated by the text
                // angle around its center point (0.5, 0.5), using the title's fill and border.
                var r = new RectangleRD(axis.m_title3D.m_position.X - axis.m_title.m_sizes.Width / 2, axis.m_title3D.m_position.Y - axis.m_title.m_sizes.Height / 2,
                   axis.m_title.m_sizes.Width, axis.m_title.m_sizes.Height);

                DrawRotatedRectangle(r, new PointFloat(0.5f, 0.5f), axis.m_title.m_fill, false, RectangleRD.Empty, axis.m_title3D.m_dAngle, axis.m_title.m_border.m_style, (float)axis.m_title.m_border.m_dWidth,
                    axis.m_title.m_border.m_color1, axis.m_title.m_border.m_color2, false);
            }
            if (axis.m_valueType3D != null && axis.m_units != null)
            {
                if (LIGHTS == false)
                    m_rd.BeginOverlay();
                LIGHTS = true;

                // The units background is built the same way from the units text item, its size,
                // fill and border.
                var r = new RectangleRD(axis.m_valueType3D.m_position.X - axis.m_units.m_sizes.Width / 2, axis.m_valueType3D.m_position.Y - axis.m_units.m_sizes.Height / 2,
                    axis.m_units.m_sizes.Width, axis.m_units.m_sizes.Height);

                DrawRotatedRectangle(r, new PointFloat(0.5f, 0.5f), axis.m_units.m_fill, false, RectangleRD.Empty, axis.m_valueType3D.m_dAngle,
                    axis.m_units.m_border.m_style, (float)axis.m_units.m_border.m_dWidth, axis.m_units.m_border.m_color1, axis.m_units.m_border.m_color2, false);
            }
            if (LIGHTS)
            {
                // After an overlay, vertex transforms, clockwise culling and lighting are set
                // again for the 3D drawing that follows.
                m_rd.SetVertexTransform(VertexFormats.PositionNormalTexture, m_view3D.m_camera.m_worldMatrix);
                m_rd.SetVertexTransform(VertexFormats.PositionNormal, m_view3D.m_camera.m_normalMatrix);
                m_rd.SetRenderState<CullMode>(GraphicsDevice2DState.CullMode, CullMode.Clockwise);
                m_rd.SetRenderState(GraphicsDevice2DState.Lighting, true);
            }

            SetDepthWriteEnabled(true);

            // The outputs refer to the cached axis fields. tickLabels is the axis's own list, so a
            // later rebuild that clears it also clears what the caller holds.
            tickLabels = axis.m_tickLabels;
            titleText = axis.m_title3D;
            unitsText = axis.m_valueType3D;
            titleShadows = axis.m_title3DShadowGeometry;
            unitsShadows = axis.m_valueTypeShadowGeometry;
        }
        #endregion
    }
}
