/*
 * Three wall classes, one for each plane of a 3D chart box (XY, XZ, YZ), share WallBase and differ
 * only in which two axes feed their grids. Each GenerateGridLines reads the chosen axes and the
 * box dimensions from the owning View3D. It turns every tick value inside an axis's range into a
 * pair of vertices that spans the wall. It returns these pairs for both in-plane axes, along with
 * pairs for graduated ticks and lists of custom-tick indices. The wall's fixed coordinate comes
 * from its WallType and half of the matching box dimension. The public properties choose primary
 * or secondary axes and strip colors, and each setter sets m_wallGridStripsChanged and then calls
 * NotifyRepaintNeeded.
 */
namespace ElvaRo.WPF.Charting.Views.View3D
{
    using System;
    using System.ComponentModel;
    using SharpDX;
    using Axes;
    using Views;

    // WallXY
    [Serializable]
    [Description("XY plane wall.")]
    public class WallXY : WallBase
    {
        /// <summary>
        /// Chooses which X axis of the view feeds this wall's X grid. GenerateGridLines reads it on
        /// every call, and a value other than Primary or Secondary leaves the X outputs null.
        /// </summary>
        internal GridAxis m_xGridAxis = GridAxis.Primary; // options: Primary, Secondary.
        /// <summary>
        /// The same choice for the Y grid, read by the Y half of GenerateGridLines.
        /// </summary>
        internal GridAxis m_yGridAxis = GridAxis.Primary; // options: Primary, Secondary.

        /// <summary>
        /// Both constructors end in Construct, so an instance gets the same setup whichever one
        /// creates it. This one also hands the owner and the wall type to WallBase.
        /// </summary>
        public WallXY(IChartNode owner, WallType type)
            : base(owner, type)
        {
            Construct();
        }

        public WallXY()
        {
            Construct();
        }

        /// <summary>
        /// Adds nothing to the base disposal and forwards the flag unchanged.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }


        /// <summary>
        /// Builds the line vertices for this wall. X grid lines stand vertically at each X tick, Y
        /// grid lines lie horizontally at each Y tick, and all of them sit at one Z. An output
        /// stays null when its axis is missing or has no label strings, so callers must handle null
        /// for each axis separately. The index outputs start as null for the same reason.
        /// </summary>
        internal override void GenerateGridLines(out int[] vertexMainIndices, out int[] vertexIndicesCustomTicksX, out Vector3[] mainLinesX, out Vector3[] mainLinesXSecondary, out Vector3[] mainLinesY, out Vector3[] mainLinesYSecondary)
        {
            vertexMainIndices = null;
            vertexIndicesCustomTicksX = null;

            ElvaRo.WPF.Charting.Axes.AxisX3D xAxis = null;
            ElvaRo.WPF.Charting.Axes.AxisY3D yAxis = null;

            // The axes and box dimensions used below are all read from this view.
            var view = this.m_3DChart as View3D;

            if (this.m_xGridAxis == GridAxis.Primary)
            {
                xAxis = view.m_XAxisPrimary3D;
            }
            else if (this.m_xGridAxis == GridAxis.Secondary)
            {
                xAxis = view.m_XAxisSecondary3D;
            }

            if (this.m_yGridAxis == GridAxis.Primary)
            {
                yAxis = view.m_YAxisPrimary3D;
            }
            else if (this.m_yGridAxis == GridAxis.Secondary)
            {
                yAxis = view.m_YAxisSecondary3D;
            }

            Vector3[] lineMajorVerticesX = null, lineMajorVerticesXSecondary = null, lineMajorVerticesY = null, lineMajorVerticesYSecondary = null;

            // The Front wall sits at -depth/2 and the Back wall at +depth/2. For example, depth
            // 100 puts Front at z = -50 and Back at z = 50. Any other WallType keeps z at 0.
            float z = 0;

            if (this.m_wallType == WallType.Front)
            {
                z = (float)(-view.m_dimensions.m_dDepth / 2);
            }
            else if (this.m_wallType == WallType.Back)
            {
                z = +(float)(view.m_dimensions.m_dDepth / 2);
            }

            // Main lines and markers on X axis
            if (xAxis?.m_aLabelStrings != null)
            {
                double[] dLineMajorPositions = new double[]{};

                // When custom ticks are enabled, they replace the axis's own ticks as the source
                // of line positions. GetTickValues receives either the custom tick collection or
                // the axis itself.
                if (xAxis.m_bCustomTicksEnabled)
                {
                    dLineMajorPositions = GetTickValues(xAxis.m_customTicks);
                }
                else
                {
                    dLineMajorPositions = GetTickValues(xAxis);
                }

                // nLines counts every returned tick before the range test below. It sets the array
                // sizes and is the count passed to CalculatePixelLength.
                int nLines = dLineMajorPositions.Length;

                // Stores the pixel length per line for the horizontal strip direction in the
                // shared m_lineMajorPixelLengthX field. The value is computed from the axis and
                // the full tick count.
                this.m_lineMajorPixelLengthX = this.CalculatePixelLength(xAxis, nLines, WallGridStripBase.Horizontal);

                // Sized for the worst case of two vertices per tick and trimmed after the loop.
                // For example, 5 ticks allocate 10 slots.
                lineMajorVerticesX = new Vector3[nLines * 2];
                // Receives one entry per custom tick that UpdateCustomTickIndex records.
                // majorLinesCustomTicksTotal counts how many entries are filled.
                vertexMainIndices = new int[nLines];

                int iArray = 0;
                float dPos = 0;

                // Each X line runs from y1 = +height/2 down to y2 = -height/2, covering the full
                // wall height. For example, height 80 gives y from 40 to -40.
                float dWidth = (float)view.m_dimensions.m_dWidth;
                float y1 = (float)(view.m_dimensions.m_dHeight / 2);
                float y2 = -y1;
                int majorLinesCustomTicksTotal = 0;

                for (int i = 0; i < nLines; i++)
                {
                    double dPosition = dLineMajorPositions[i];

                    // The range test is inclusive, so a tick equal to m_dMinimum or m_dMaximum
                    // still gets a line. Ticks outside the range are dropped without leaving gaps,
                    // because iArray advances only inside this branch.
                    if (xAxis.m_dMinimum <= (dPosition) && (dPosition) <= xAxis.m_dMaximum)
                    {
                        // ValueToCoordinate receives the tick value and the wall width. Its result
                        // becomes the X of both ends of the line.
                        dPos = (float)xAxis.ValueToCoordinate(dPosition, dWidth);

                        // The top end is written first, then the bottom end, so vertices 2k and
                        // 2k+1 form the k-th drawn line.
                        lineMajorVerticesX[iArray++] = new Vector3(dPos, y1, z);
                        lineMajorVerticesX[iArray++] = new Vector3(dPos, y2, z);

                        if (xAxis.m_bCustomTicksEnabled)
                        {
                            // Called only for ticks that passed the range test.
                            // majorLinesCustomTicksTotal is passed by reference so the call can
                            // advance the fill count of vertexMainIndices.
                            UpdateCustomTickIndex(vertexMainIndices, ref majorLinesCustomTicksTotal, dPosition, xAxis.m_customTicksIndices);
                        }
                    }
                }

                // Adjust the array length after the loop.
                if (lineMajorVerticesX.Length >= iArray)
                {
                    // Trims the array to the vertices actually written. For example, 5 ticks with
                    // 3 in range leave iArray at 6, so the 10 slots shrink to 6 vertices, which is
                    // three lines.
                    Array.Resize(ref lineMajorVerticesX, iArray);
                }

                if (vertexMainIndices.Length != majorLinesCustomTicksTotal)
                {
                    // Trims to the entries written. When custom ticks are off, the total stays 0
                    // and the output becomes an empty array rather than null.
                    Array.Resize(ref vertexMainIndices, majorLinesCustomTicksTotal);
                }

                // Graduated ticks give a second set of X lines, with the same geometry and range
                // filter, returned separately in mainLinesXSecondary. They add no custom-tick
                // indices, and when the array is null that output stays null.
                if (xAxis.m_aGraduatedTicks != null)
                {
                    int nLinesTwoColors = xAxis.m_aGraduatedTicks.Length;

                    lineMajorVerticesXSecondary = new Vector3[nLinesTwoColors * 2];

                    // iArray is reused here, so it must be reset to 0 before the second array is
                    // filled.
                    iArray = 0;
                    for (int i = 0; i < nLinesTwoColors; i++)
                    {
                        double dPosition = xAxis.m_aGraduatedTicks[i];

                        if (xAxis.m_dMinimum <= (dPosition) && (dPosition) <= xAxis.m_dMaximum)
                        {
                            dPos = (float)xAxis.ValueToCoordinate(dPosition, dWidth);

                            lineMajorVerticesXSecondary[iArray++] = new Vector3(dPos, y1, z);
                            lineMajorVerticesXSecondary[iArray++] = new Vector3(dPos, y2, z);
                        }
                    }

                    // Adjust the array length after the loop.
                    if (lineMajorVerticesXSecondary.Length >= iArray)
                    {
                        // Trimmed like the main list, so only pairs for in-range graduated ticks
                        // remain.
                        Array.Resize(ref lineMajorVerticesXSecondary, iArray);
                    }
                }
            }

            // Main lines and markers on Y axis
            if (yAxis?.m_aLabelStrings != null)
            {
                double[] dLineMajorPositions = new double[]{};

                // The Y grid takes its positions from the same two sources: custom ticks when
                // enabled, otherwise the axis's own ticks.
                if (yAxis.m_bCustomTicksEnabled)
                {
                    dLineMajorPositions = GetTickValues(yAxis.m_customTicks);
                }
                else
                {
                    dLineMajorPositions = GetTickValues(yAxis);
                }

                int nLines = dLineMajorPositions.Length;

                // Y lines use the vertical strip direction and store their length in
                // m_lineMajorPixelLengthY.
                this.m_lineMajorPixelLengthY = this.CalculatePixelLength(yAxis, nLines, WallGridStripBase.Vertical);

                lineMajorVerticesY = new Vector3[nLines * 2];
                // In this class the Y axis's custom-tick entries go to the
                // vertexIndicesCustomTicksX output.
                vertexIndicesCustomTicksX = new int[nLines];

                int iArray = 0;
                float dPos = 0;

                // Each Y line runs from x1 = -width/2 to x2 = +width/2, and its Y comes from
                // ValueToCoordinate with the wall height. For example, width 120 gives segments
                // from x = -60 to x = 60.
                float dHeight = (float)view.m_dimensions.m_dHeight;
                float x1 = -(float)(view.m_dimensions.m_dWidth / 2);
                float x2 = -x1;
                int majorLinesCustomTicksTotal = 0;

                for (int i = 0; i < nLines; i++)
                {
                    double dPosition = dLineMajorPositions[i];

                    // The same inclusive filter applies, so positions outside the Y axis range
                    // produce no vertices.
                    if (yAxis.m_dMinimum <= dPosition && dPosition <= yAxis.m_dMaximum)
                    {
                        dPos = (float)yAxis.ValueToCoordinate(dPosition, dHeight);
                        lineMajorVerticesY[iArray++] = new Vector3(x1, dPos, z);
                        lineMajorVerticesY[iArray++] = new Vector3(x2, dPos, z);

                        if (yAxis.m_bCustomTicksEnabled)
                        {
                            // Records the custom-tick entry for this in-range position in the Y
                            // index list and advances its own counter.
                            UpdateCustomTickIndex(vertexIndicesCustomTicksX, ref majorLinesCustomTicksTotal, dPosition, yAxis.m_customTicksIndices);
                        }
                    }
                }

                // Adjust the array length after the loop.
                if (lineMajorVerticesY.Length >= iArray)
                {
                    Array.Resize(ref lineMajorVerticesY, iArray);
                }

                if (vertexIndicesCustomTicksX.Length != majorLinesCustomTicksTotal)
                {
                    // Trimmed to the filled count, so it is empty when custom ticks are off.
                    Array.Resize(ref vertexIndicesCustomTicksX, majorLinesCustomTicksTotal);
                }

                // Graduated Y ticks give a separate horizontal line list with the same endpoints
                // x1 and x2.
                if (yAxis.m_aGraduatedTicks != null)
                {
                    int nLinesTwoColors = yAxis.m_aGraduatedTicks.Length;

                    lineMajorVerticesYSecondary = new Vector3[nLinesTwoColors * 2];

                    iArray = 0;
                    for (int i = 0; i < nLinesTwoColors; i++)
                    {
                        double dPosition = yAxis.m_aGraduatedTicks[i];

                        if (yAxis.m_dMinimum <= (dPosition) && (dPosition) <= yAxis.m_dMaximum)
                        {
                            dPos = (float)yAxis.ValueToCoordinate(dPosition, dHeight);

                            lineMajorVerticesYSecondary[iArray++] = new Vector3(x1, dPos, z);
                            lineMajorVerticesYSecondary[iArray++] = new Vector3(x2, dPos, z);
                        }
                    }

                    // Adjust the array length after the loop.
                    if (lineMajorVerticesYSecondary.Length >= iArray)
                    {
                        Array.Resize(ref lineMajorVerticesYSecondary, iArray);
                    }
                }
            }

            // Outputs are assigned last, so each one holds either its trimmed array or the null it
            // started with.
            mainLinesX = lineMajorVerticesX;
            mainLinesXSecondary = lineMajorVerticesXSecondary;
            mainLinesY = lineMajorVerticesY;
            mainLinesYSecondary = lineMajorVerticesYSecondary;
        }

        public override string ToString()
        {
            return "";
        }

        [Description("Source axis for X grid.")]
        public GridAxis XGridAxis
        {
            get
            {
                return m_xGridAxis;
            }
            set
            {
                m_xGridAxis = value;

                // The flag is set before NotifyRepaintNeeded, so it is already set for anything
                // that runs during the notification. The new value is not compared with the old
                // one, so assigning the same axis still triggers a repaint.
                this.m_wallGridStripsChanged = true;

                this.NotifyRepaintNeeded(this, this, 0, "");
            }
        }

        [Description("Source axis for Y grid.")]
        public GridAxis YGridAxis
        {
            get
            {
                return m_yGridAxis;
            }
            set
            {
                m_yGridAxis = value;

                // Same pattern as XGridAxis: the flag is set and the repaint requested on every
                // assignment.
                this.m_wallGridStripsChanged = true;

                this.NotifyRepaintNeeded(this, this, 0, "");
            }
        }

        [Description("Grid color strips.")]
        public WallGridStripXY GridStrips
        {
            // Casts the base field. This throws InvalidCastException if the base holds a strip
            // object of another type, and the setter here accepts only WallGridStripXY.
            get { return (WallGridStripXY)m_wallGridStrips; }
            set
            {
                m_wallGridStrips = value;

                this.m_wallGridStripsChanged = true;

                this.NotifyRepaintNeeded(this, this, 0, "");
            }
        }

        [Description("Grid strip color for X dimension.")]
        public System.Windows.Media.Color GridStripColorX
        {
            get
            {
                return m_colorWallGridDim1UI;
            }
            set
            {
                // The WPF color and its ToColorRD conversion are stored together, so the two
                // fields always match after a set. The getter returns the WPF copy.
                m_colorWallGridDim1UI = value;
                this.m_colorWallGridDim1 = value.ToColorRD();
                this.m_wallGridStripsChanged = true;

                this.NotifyRepaintNeeded(this, this, 0, "");
            }
        }

        [Description("Grid strip color for Y dimension.")]
        public System.Windows.Media.Color GridStripColorY
        {
            get
            {
                return m_colorWallGridDim2UI;
            }
            set
            {
                m_colorWallGridDim2UI = value;
                // On this wall the second grid dimension is Y, so this setter writes the Dim2 pair
                // of fields.
                this.m_colorWallGridDim2 = value.ToColorRD();
                this.m_wallGridStripsChanged = true;

                this.NotifyRepaintNeeded(this, this, 0, "");
            }
        }
    }

    // WallXZ
    [Serializable]
    [Description("XZ plane wall.")]
    public class WallXZ : WallBase
    {
        /// <summary>
        /// Chooses the view's primary or secondary X axis for this wall's X grid. Any other value
        /// leaves the X outputs null.
        /// </summary>
        internal GridAxis m_xGridAxis = GridAxis.Primary; // options: Primary, Secondary.
        /// <summary>
        /// The same choice for the Z grid, read by the Z half of GenerateGridLines.
        /// </summary>
        internal GridAxis m_zGridAxis = GridAxis.Primary; // options: Primary, Secondary.

        /// <summary>
        /// As in the other walls, both constructors run Construct, and this one passes the owner
        /// and wall type to WallBase.
        /// </summary>
        public WallXZ(IChartNode owner, WallType type)
            : base(owner, type)
        {
            Construct();
        }

        public WallXZ()
        {
            Construct();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }


        /// <summary>
        /// Lines lie in a horizontal plane at one Y. X grid lines run along the depth at each X
        /// tick, and Z grid lines run along the width at each Z tick. The outputs named Z carry the
        /// Z grid, and vertexIndicesCustomTicksX receives the Z axis's custom-tick entries.
        /// </summary>
        internal override void GenerateGridLines(out int[] vertexMainIndices, out int[] vertexIndicesCustomTicksX, out Vector3[] mainLinesX, out Vector3[] mainLinesXSecondary, out Vector3[] mainLinesZ, out Vector3[] mainLinesZSecondary)
        {
            vertexMainIndices = null;
            vertexIndicesCustomTicksX = null;

            ElvaRo.WPF.Charting.Axes.AxisX3D xAxis = null;
            ElvaRo.WPF.Charting.Axes.AxisZ3D zAxis = null;

            var view = this.m_3DChart as View3D;

            if (this.m_xGridAxis == GridAxis.Primary)
            {
                xAxis = view.m_XAxisPrimary3D;
            }
            else if (this.m_xGridAxis == GridAxis.Secondary)
            {
                xAxis = view.m_XAxisSecondary3D;
            }

            if (this.m_zGridAxis == GridAxis.Primary)
            {
                zAxis = view.m_ZAxisPrimary3D;
            }
            else if (this.m_zGridAxis == GridAxis.Secondary)
            {
                zAxis = view.m_ZAxisSecondary3D;
            }

            Vector3[] lineMajorVerticesX = null, lineMajorVerticesXSecondary = null, lineMajorVerticesZ = null, lineMajorVerticesZSecondary = null;

            float y = 0;

            // The Top wall sits at +height/2 and the Bottom wall at -height/2. For example, height
            // 80 gives y = 40 or y = -40. Other WallType values leave y at 0.
            if (this.m_wallType == WallType.Top)
            {
                y = (float)(view.m_dimensions.m_dHeight / 2);
            }
            else if (this.m_wallType == WallType.Bottom)
            {
                y = -(float)(view.m_dimensions.m_dHeight / 2);
            }

            // Main lines and markers on X axis
            if (xAxis?.m_aLabelStrings != null)
            {
                // The conditional picks custom ticks when they are enabled, otherwise the axis's
                // own ticks, as in the XY wall.
                double[] dLineMajorPositions = xAxis.m_bCustomTicksEnabled ? GetTickValues(xAxis.m_customTicks) : GetTickValues(xAxis);

                int nLines = dLineMajorPositions.Length;

                // X lines use the horizontal direction and write m_lineMajorPixelLengthX. The
                // count includes out-of-range ticks.
                this.m_lineMajorPixelLengthX = this.CalculatePixelLength(xAxis, nLines, WallGridStripBase.Horizontal);

                lineMajorVerticesX = new Vector3[nLines * 2];
                vertexMainIndices = new int[nLines];

                int iArray = 0;
                float dPos = 0;

                float dWidth = (float)view.m_dimensions.m_dWidth;
                // Each X line runs across the full depth, from z1 = -depth/2 to z2 = +depth/2. For
                // example, depth 100 gives z from -50 to 50.
                float z1 = -(float)(view.m_dimensions.m_dDepth / 2);
                float z2 = -z1;
                int majorLinesCustomTicksTotal = 0;

                for (int i = 0; i < nLines; i++)
                {
                    double dPosition = dLineMajorPositions[i];

                    if (xAxis.m_dMinimum <= (dPosition) && (dPosition) <= xAxis.m_dMaximum)
                    {
                        // Only ticks inside the inclusive axis range reach here. Their X is
                        // computed from the wall width.
                        dPos = (float)xAxis.ValueToCoordinate(dPosition, dWidth);
                        lineMajorVerticesX[iArray++] = new Vector3(dPos, y, z1);
                        lineMajorVerticesX[iArray++] = new Vector3(dPos, y, z2);

                        if (xAxis.m_bCustomTicksEnabled)
                        {
                            UpdateCustomTickIndex(vertexMainIndices, ref majorLinesCustomTicksTotal, dPosition, xAxis.m_customTicksIndices);
                        }
                    }
                }

                // Adjust the array length after the loop.
                if (lineMajorVerticesX.Length > iArray)
                {
                    // Resizes only when the array is longer than the count used. When every tick
                    // is in range, the array is kept as allocated.
                    Array.Resize(ref lineMajorVerticesX, iArray);
                }

                if (vertexMainIndices.Length != majorLinesCustomTicksTotal)
                {
                    // When custom ticks are off, the total stays 0 and this yields an empty index
                    // array.
                    Array.Resize(ref vertexMainIndices, majorLinesCustomTicksTotal);
                }

                // Graduated X ticks give a separate line set, on the same z1 to z2 span, returned
                // in mainLinesXSecondary.
                if (xAxis.m_aGraduatedTicks != null)
                {
                    int nLinesTwoColors = xAxis.m_aGraduatedTicks.Length;

                    lineMajorVerticesXSecondary = new Vector3[nLinesTwoColors * 2];

                    iArray = 0;
                    for (int i = 0; i < nLinesTwoColors; i++)
                    {
                        double dPosition = xAxis.m_aGraduatedTicks[i];

                        if (xAxis.m_dMinimum <= (dPosition) && (dPosition) <= xAxis.m_dMaximum)
                        {
                            dPos = (float)xAxis.ValueToCoordinate(dPosition, dWidth);

                            lineMajorVerticesXSecondary[iArray++] = new Vector3(dPos, y, z1);
                            lineMajorVerticesXSecondary[iArray++] = new Vector3(dPos, y, z2);
                        }
                    }

                    // Adjust the array length after the loop.
                    if (lineMajorVerticesXSecondary.Length >= iArray)
                    {
                        Array.Resize(ref lineMajorVerticesXSecondary, iArray);
                    }
                }
            }

            
            // Main lines and markers on Z axis
            if (zAxis?.m_aLabelStrings != null)
            {
                // The Z grid chooses between custom ticks and the axis's own ticks in the same
                // way.
                double[] dLineMajorPositions = zAxis.m_bCustomTicksEnabled ? GetTickValues(zAxis.m_customTicks) : GetTickValues(zAxis);

                int nLines = dLineMajorPositions.Length;

                // Z lines use the vertical direction and write m_lineMajorPixelLengthY, so on this
                // wall that field describes the Z grid.
                this.m_lineMajorPixelLengthY = this.CalculatePixelLength(zAxis, nLines, WallGridStripBase.Vertical);

                lineMajorVerticesZ = new Vector3[nLines * 2];
                // The Z axis's custom-tick entries go to the vertexIndicesCustomTicksX output.
                vertexIndicesCustomTicksX = new int[nLines];

                int iArray = 0;
                float dPos = 0;

                float dDepth = (float)view.m_dimensions.m_dDepth;
                // Each Z line runs across the full width, from x1 = -width/2 to x2 = +width/2, at
                // the wall's y. Its Z comes from ValueToCoordinate with the depth.
                float x1 = -(float)(view.m_dimensions.m_dWidth / 2);
                float x2 = -x1;
                int majorLinesCustomTicksTotal = 0;

                for (int i = 0; i < nLines; i++)
                {
                    double dPosition = dLineMajorPositions[i];

                    if (zAxis.m_dMinimum <= (dPosition) && (dPosition) <= zAxis.m_dMaximum)
                    {
                        dPos = (float)zAxis.ValueToCoordinate(dPosition, dDepth);
                        // Stored as a consecutive pair, so vertices 2k and 2k+1 form one line.
                        lineMajorVerticesZ[iArray++] = new Vector3(x1, y, dPos);
                        lineMajorVerticesZ[iArray++] = new Vector3(x2, y, dPos);

                        if (zAxis.m_bCustomTicksEnabled)
                        {
                            UpdateCustomTickIndex(vertexIndicesCustomTicksX, ref majorLinesCustomTicksTotal, dPosition, zAxis.m_customTicksIndices);
                        }
                    }
                }

                // Adjust the array length after the loop.
                if (lineMajorVerticesZ.Length >= iArray)
                {
                    Array.Resize(ref lineMajorVerticesZ, iArray);
                }

                if (vertexIndicesCustomTicksX.Length != majorLinesCustomTicksTotal)
                {
                    Array.Resize(ref vertexIndicesCustomTicksX, majorLinesCustomTicksTotal);
                }


                // Graduated Z ticks produce their own list, filtered by the Z axis range.
                if (zAxis.m_aGraduatedTicks != null)
                {
                    int nLinesTwoColors = zAxis.m_aGraduatedTicks.Length;

                    lineMajorVerticesZSecondary = new Vector3[nLinesTwoColors * 2];

                    iArray = 0;
                    for (int i = 0; i < nLinesTwoColors; i++)
                    {
                        double dPosition = zAxis.m_aGraduatedTicks[i];

                        if (zAxis.m_dMinimum <= (dPosition) && (dPosition) <= zAxis.m_dMaximum)
                        {
                            dPos = (float)zAxis.ValueToCoordinate(dPosition, dDepth);

                            lineMajorVerticesZSecondary[iArray++] = new Vector3(x1, y, dPos);
                            lineMajorVerticesZSecondary[iArray++] = new Vector3(x2, y, dPos);
                        }
                    }

                    // Adjust the array length after the loop.
                    if (lineMajorVerticesZSecondary.Length >= iArray)
                    {
                        Array.Resize(ref lineMajorVerticesZSecondary, iArray);
                    }
                }
            }

            // Each output keeps its trimmed array, or null when its axis was skipped.
            mainLinesX = lineMajorVerticesX;
            mainLinesXSecondary = lineMajorVerticesXSecondary;
            mainLinesZ = lineMajorVerticesZ;
            mainLinesZSecondary = lineMajorVerticesZSecondary;
        }

        public override string ToString()
        {
            return "";
        }

        [Description("Source axis for X grid.")]
        public GridAxis XGridAxis
        {
            get
            {
                return m_xGridAxis;
            }
            set
            {
                m_xGridAxis = value;

                // Sets the flag first, then requests a repaint, on every assignment.
                this.m_wallGridStripsChanged = true;

                this.NotifyRepaintNeeded(this, this, 0, "");
            }
        }

        [Description("Source axis for Z grid.")]
        public GridAxis ZGridAxis
        {
            get
            {
                return m_zGridAxis;
            }
            set
            {
                m_zGridAxis = value;

                this.m_wallGridStripsChanged = true;

                this.NotifyRepaintNeeded(this, this, 0, "");
            }
        }

        [Description("Grid color strips.")]
        public WallGridStripXZ GridStrips
        {
            // Throws InvalidCastException if the base field holds a strip object other than
            // WallGridStripXZ.
            get { return (WallGridStripXZ)m_wallGridStrips; }
            set
            {
                m_wallGridStrips = value;

                this.m_wallGridStripsChanged = true;

                this.NotifyRepaintNeeded(this, this, 0, "");
            }
        }

        [Description("Grid strip color for X dimension.")]
        public System.Windows.Media.Color GridStripColorX
        {
            get
            {
                return m_colorWallGridDim1UI;
            }
            set
            {
                // Keeps the WPF color and its converted value in step. On this wall Dim1 is the X
                // dimension.
                m_colorWallGridDim1UI = value;
                this.m_colorWallGridDim1 = value.ToColorRD();
                this.m_wallGridStripsChanged = true;

                this.NotifyRepaintNeeded(this, this, 0, "");
            }
        }

        [Description("Grid strip color for Z dimension.")]
        public System.Windows.Media.Color GridStripColorZ
        {
            get
            {
                return m_colorWallGridDim2UI;
            }
            set
            {
                m_colorWallGridDim2UI = value;
                // On this wall Dim2 is the Z dimension, unlike the XY wall where it is Y.
                this.m_colorWallGridDim2 = value.ToColorRD();
                this.m_wallGridStripsChanged = true;

                this.NotifyRepaintNeeded(this, this, 0, "");
            }
        }
    }

    // WallYZ
    [Serializable]
    [Description("YZ plane wall.")]
    public class WallYZ : WallBase
    {
        /// <summary>
        /// Chooses the view's primary or secondary Y axis for this wall's Y grid. Any other value
        /// leaves the Y outputs null.
        /// </summary>
        internal GridAxis m_yGridAxis = GridAxis.Primary; // options: Primary, Secondary.
        /// <summary>
        /// The same choice for the Z grid.
        /// </summary>
        internal GridAxis m_zGridAxis = GridAxis.Primary; // options: Primary, Secondary.

        /// <summary>
        /// Runs Construct after the base constructor, as the parameterless constructor also does.
        /// </summary>
        public WallYZ(IChartNode owner, WallType type) : base(owner, type)
        {
            Construct();
        }

        public WallYZ()
        {
            Construct();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lines lie in a vertical plane at one X. Y grid lines run along the depth at each Y tick,
        /// and Z grid lines run along the height at each Z tick. vertexMainIndices receives the Y
        /// axis's custom-tick entries, and vertexIndicesCustomTicksY receives the Z axis's entries.
        /// </summary>
        [Description("Calculate wall grids.")]
        internal override void GenerateGridLines(out int[] vertexMainIndices, out int[] vertexIndicesCustomTicksY, out Vector3[] mainLinesY, out Vector3[] mainLinesYSecondary, out Vector3[] mainLinesZ, out Vector3[] mainLinesZSecondary)
        {
            vertexMainIndices = null;
            vertexIndicesCustomTicksY = null;

            ElvaRo.WPF.Charting.Axes.AxisY3D yAxis = null;
            ElvaRo.WPF.Charting.Axes.AxisZ3D zAxis = null;

            var view = this.m_3DChart as View3D;

            if (this.m_yGridAxis == GridAxis.Primary)
            {
                yAxis = view.m_YAxisPrimary3D;
            }
            else if (this.m_yGridAxis == GridAxis.Secondary)
            {
                yAxis = view.m_YAxisSecondary3D;
            }

            if (this.m_zGridAxis == GridAxis.Primary)
            {
                zAxis = view.m_ZAxisPrimary3D;
            }
            else if (this.m_zGridAxis == GridAxis.Secondary)
            {
                zAxis = view.m_ZAxisSecondary3D;
            }

            Vector3[] lineMajorVerticesY = null, lineMajorVerticesYSecondary = null, lineMajorVerticesZ = null, lineMajorVerticesZSecondary = null;

            float x = 0;

            // The Left wall sits at -width/2 and the Right wall at +width/2. For example, width
            // 120 gives x = -60 or x = 60. Other WallType values leave x at 0.
            if (this.m_wallType == WallType.Left)
            {
                x = -(float)(view.m_dimensions.m_dWidth / 2);
            }
            else if (this.m_wallType == WallType.Right)
            {
                x = (float)(view.m_dimensions.m_dWidth / 2);
            }

            // Main lines and markers on Y axis
            if (yAxis?.m_aLabelStrings != null)
            {
                double[] dLineMajorPositions = yAxis.m_bCustomTicksEnabled ? GetTickValues(yAxis.m_customTicks) : GetTickValues(yAxis);

                int nLines = dLineMajorPositions.Length;

                // Here Y lines use the horizontal direction and write m_lineMajorPixelLengthX,
                // unlike the XY wall, where Y lines use the vertical direction and the Y field.
                this.m_lineMajorPixelLengthX = this.CalculatePixelLength(yAxis, nLines, WallGridStripBase.Horizontal);

                lineMajorVerticesY = new Vector3[nLines * 2];
                vertexMainIndices = new int[nLines];

                int iArray = 0;
                float dPos = 0;

                float dHeight = (float)view.m_dimensions.m_dHeight;
                // Each Y line spans the full depth, from z1 = -depth/2 to z2 = +depth/2, at the
                // wall's x.
                float z1 = -(float)(view.m_dimensions.m_dDepth / 2);
                float z2 = -z1;
                int majorLinesCustomTicksTotal = 0;

                for (int i = 0; i < nLines; i++)
                {
                    double dPosition = dLineMajorPositions[i];

                    // The inclusive range test keeps ticks at the exact minimum and maximum. Their
                    // Y comes from the wall height.
                    if (yAxis.m_dMinimum <= (dPosition) && (dPosition) <= yAxis.m_dMaximum)
                    {
                        dPos = (float)yAxis.ValueToCoordinate(dPosition, dHeight);
                        lineMajorVerticesY[iArray++] = new Vector3(x, dPos, z1);
                        lineMajorVerticesY[iArray++] = new Vector3(x, dPos, z2);

                        if (yAxis.m_bCustomTicksEnabled)
                        {
                            // Records the entry for this in-range tick in vertexMainIndices, with
                            // the counter passed by reference.
                            UpdateCustomTickIndex(vertexMainIndices, ref majorLinesCustomTicksTotal, dPosition, yAxis.m_customTicksIndices);
                        }
                    }
                }

                // Adjust the array length after the loop.
                if (lineMajorVerticesY.Length >= iArray)
                {
                    Array.Resize(ref lineMajorVerticesY, iArray);
                }

                if (vertexMainIndices.Length != majorLinesCustomTicksTotal)
                {
                    Array.Resize(ref vertexMainIndices, majorLinesCustomTicksTotal);
                }

                // Graduated Y ticks give a separate line set, returned in mainLinesYSecondary.
                if (yAxis.m_aGraduatedTicks != null)
                {
                    int nLinesTwoColors = yAxis.m_aGraduatedTicks.Length;

                    lineMajorVerticesYSecondary = new Vector3[nLinesTwoColors * 2];

                    iArray = 0;
                    for (int i = 0; i < nLinesTwoColors; i++)
                    {
                        double dPosition = yAxis.m_aGraduatedTicks[i];

                        if (yAxis.m_dMinimum <= (dPosition) && (dPosition) <= yAxis.m_dMaximum)
                        {
                            dPos = (float)yAxis.ValueToCoordinate(dPosition, dHeight);

                            lineMajorVerticesYSecondary[iArray++] = new Vector3(x, dPos, z1);
                            lineMajorVerticesYSecondary[iArray++] = new Vector3(x, dPos, z2);
                        }
                    }

                    // Adjust the array length after the loop.
                    if (lineMajorVerticesYSecondary.Length >= iArray)
                    {
                        Array.Resize(ref lineMajorVerticesYSecondary, iArray);
                    }
                }
            }

            // Main lines and markers on Z axis
            if (zAxis?.m_aLabelStrings != null)
            {
                double[] dLineMajorPositions = zAxis.m_bCustomTicksEnabled ? GetTickValues(zAxis.m_customTicks) : GetTickValues(zAxis);

                int nLines = dLineMajorPositions.Length;

                // Z lines use the vertical direction and write m_lineMajorPixelLengthY.
                this.m_lineMajorPixelLengthY = this.CalculatePixelLength(zAxis, nLines, WallGridStripBase.Vertical);

                lineMajorVerticesZ = new Vector3[nLines * 2];
                // The Z axis's custom-tick entries fill vertexIndicesCustomTicksY, which is
                // trimmed after the loop.
                vertexIndicesCustomTicksY = new int[nLines];

                int iArray = 0;
                float dPos = 0;

                float dDepth = (float)view.m_dimensions.m_dDepth;
                // Each Z line runs from y1 = +height/2 down to y2 = -height/2. For example, height
                // 80 gives y from 40 to -40.
                float y1 = (float)(view.m_dimensions.m_dHeight / 2);
                float y2 = -y1;
                int majorLinesCustomTicksTotal = 0;

                for (int i = 0; i < nLines; i++)
                {
                    double dPosition = dLineMajorPositions[i];

                    if (zAxis.m_dMinimum <= (dPosition) && (dPosition) <= zAxis.m_dMaximum)
                    {
                        // Z comes from ValueToCoordinate with the box depth, so both ends of the
                        // line share it.
                        dPos = (float)zAxis.ValueToCoordinate(dPosition, dDepth);

                        lineMajorVerticesZ[iArray++] = new Vector3(x, y1, dPos);
                        lineMajorVerticesZ[iArray++] = new Vector3(x, y2, dPos);

                        if (zAxis.m_bCustomTicksEnabled)
                        {
                            UpdateCustomTickIndex(vertexIndicesCustomTicksY, ref majorLinesCustomTicksTotal, dPosition, zAxis.m_customTicksIndices);
                        }
                    }
                }

                // Adjust the array length after the loop.
                if (lineMajorVerticesZ.Length >= iArray)
                {
                    Array.Resize(ref lineMajorVerticesZ, iArray);
                }

                if (vertexIndicesCustomTicksY.Length != majorLinesCustomTicksTotal)
                {
                    Array.Resize(ref vertexIndicesCustomTicksY, majorLinesCustomTicksTotal);
                }


                // Graduated Z ticks produce their own list on the same y1 to y2 span.
                if (zAxis.m_aGraduatedTicks != null)
                {
                    int nLinesTwoColors = zAxis.m_aGraduatedTicks.Length;

                    lineMajorVerticesZSecondary = new Vector3[nLinesTwoColors * 2];

                    iArray = 0;
                    for (int i = 0; i < nLinesTwoColors; i++)
                    {
                        double dPosition = zAxis.m_aGraduatedTicks[i];

                        if (zAxis.m_dMinimum <= (dPosition) && (dPosition) <= zAxis.m_dMaximum)
                        {
                            dPos = (float)zAxis.ValueToCoordinate(dPosition, dDepth);

                            lineMajorVerticesZSecondary[iArray++] = new Vector3(x, y1, dPos);
                            lineMajorVerticesZSecondary[iArray++] = new Vector3(x, y2, dPos);
                        }
                    }

                    // Adjust the array length after the loop.
                    if (lineMajorVerticesZSecondary.Length >= iArray)
                    {
                        Array.Resize(ref lineMajorVerticesZSecondary, iArray);
                    }
                }
            }

            // The outputs receive the trimmed arrays, or null for an axis that was skipped.
            mainLinesY = lineMajorVerticesY;
            mainLinesYSecondary = lineMajorVerticesYSecondary;
            mainLinesZ = lineMajorVerticesZ;
            mainLinesZSecondary = lineMajorVerticesZSecondary;
        }

        public override string ToString()
        {
            return "";
        }

        [Description("Source axis for Y grid.")]
        public GridAxis YGridAxis
        {
            get
            {
                return m_yGridAxis;
            }
            set
            {
                m_yGridAxis = value;

                // As with the other walls, this flags the strips as changed and then requests a
                // repaint, even when the value is unchanged.
                this.m_wallGridStripsChanged = true;

                this.NotifyRepaintNeeded(this, this, 0, "");
            }
        }

        [Description("Source axis for Z grid.")]
        public GridAxis ZGridAxis
        {
            get
            {
                return m_zGridAxis;
            }
            set
            {
                m_zGridAxis = value;

                this.m_wallGridStripsChanged = true;

                this.NotifyRepaintNeeded(this, this, 0, "");
            }
        }

        [Description("Grid color strips.")]
        public WallGridStripYZ GridStrips
        {
            // Throws InvalidCastException if the base field holds a strip object other than
            // WallGridStripYZ.
            get { return (WallGridStripYZ)m_wallGridStrips; }
            set
            {
                m_wallGridStrips = value;

                this.m_wallGridStripsChanged = true;

                this.NotifyRepaintNeeded(this, this, 0, "");
            }
        }

        [Description("Grid strip color for Y dimension.")]
        public System.Windows.Media.Color GridStripColorY
        {
            get
            {
                return m_colorWallGridDim1UI;
            }
            set
            {
                // On this wall Dim1 is the Y dimension. Both the WPF color and its converted form
                // are updated.
                m_colorWallGridDim1UI = value;
                this.m_colorWallGridDim1 = value.ToColorRD();
                this.m_wallGridStripsChanged = true;

                this.NotifyRepaintNeeded(this, this, 0, "");
            }
        }

        [Description("Grid strip color for Z dimension.")]
        public System.Windows.Media.Color GridStripColorZ
        {
            get
            {
                return m_colorWallGridDim2UI;
            }
            set
            {
                m_colorWallGridDim2UI = value;
                // On this wall Dim2 is the Z dimension, stored in both forms before the repaint
                // request.
                this.m_colorWallGridDim2 = value.ToColorRD();
                this.m_wallGridStripsChanged = true;

                this.NotifyRepaintNeeded(this, this, 0, "");
            }
        }
    }
}
