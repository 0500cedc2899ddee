/*
 * Builds the grid line geometry for a chart wall in the XZ plane, the floor or ceiling of a View3D
 * box, and exposes the settings that choose its X and Z source axes and strip colours.
 * CalculateWallGrids looks up the primary or secondary axes named by XGridAxis and ZGridAxis, and
 * places the wall at the top or bottom of the box height. It converts every in-range major and
 * minor tick into two endpoints and returns them with the custom-tick indices for each dimension.
 * The setters record the value, mark the wall dirty and raise a named change notification, leaving
 * recomputation to the next grid calculation.
 */
namespace ElvaRo.WPF.Charting.Views.View3D;

using System.ComponentModel;
using System.Resources;
using System.Windows.Media;
using System;
using System.Security.Permissions;
using SharpDX;
using ElvaRo.WPF.Charting.Axes;

/// <summary>
/// Represents a wall with XZ plane.
/// </summary>
[TypeConverter(typeof(WPF.Charting.TypeConverters.GeneralTypeConverter))]
[Description("XZ plane wall.")]
[Serializable]
public class WallXZ : WallBase
{
	#region Members

    #region Internal

    /// <summary>
    /// Chooses the X axis that feeds dimension 1 of this wall. Only Primary and Secondary resolve
    /// to an axis; any other value leaves the X grid empty.
    /// </summary>
    internal GridAxis m_xGridAxis = GridAxis.Primary;
    /// <summary>
    /// Chooses the Z axis that feeds dimension 2. It follows the same Primary and Secondary rule as
    /// the X selector.
    /// </summary>
    internal GridAxis m_zGridAxis = GridAxis.Primary;

    #endregion

    #endregion


    #region Constructors

    /// <summary>
    /// Constructs a WallXZ object.
    /// </summary>
    public WallXZ(IChartNode owner, WallType type) : base(owner, type)
    {
        // Field initializers have already set both selectors to Primary by the time Construct
        // runs.
        Construct();
    }

    /// <summary>
    /// Constructs a WallXZ object.
    /// </summary>
    public WallXZ() : base()
    {
        Construct();
    }

    #endregion

    #region Destructors

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }

    #endregion


    #region Methods

    #region Internal
#pragma warning disable CS0109, CA1416, CA2211, IDE1006, CS0108, MSTEST0012, MSTEST0012

    /// <summary>
    /// Fills the six outputs. Dimension 1 is always X and dimension 2 always Z. Each line array
    /// holds consecutive point pairs, so points 2k and 2k+1 form segment k. Any output stays null
    /// when its axis is unresolved or lacks the needed tick values.
    /// </summary>
    internal override void CalculateWallGrids(out int[] customTickIndices1, out int[] customTickIndices2, out Vector3[] gridLines1, out Vector3[] minorGridLines1, out Vector3[] gridLines2, out Vector3[] minorGridLines2)
    {
        customTickIndices1 = null;
        customTickIndices2 = null;
        AxisX3D xAxis = null;
        AxisZ3D zAxis = null;
        // The axis lookups below need the owner to be a View3D. Otherwise the as cast gives null
        // and the first lookup throws.
        var view = this.m_owner as View3D;

        if (m_xGridAxis == GridAxis.Primary)
        {
            xAxis = view.m_XAxisPrimary3D;
        }
        else if (m_xGridAxis == GridAxis.Secondary)
        {
            xAxis = view.m_XAxisSecondary3D;
        }
        if (m_zGridAxis == GridAxis.Primary)
        {
            zAxis = view.m_ZAxisPrimary3D;
        }
        else if (m_zGridAxis == GridAxis.Secondary)
        {
            zAxis = view.m_ZAxisSecondary3D;
        }

        Vector3[] gridX = null;
        Vector3[] minorGridX = null;
        Vector3[] gridZ = null;
        Vector3[] minorGridZ = null;
        var wallPosition = 0.0f;
        // Top and Bottom place the wall on opposite faces along Y. With height 80, Top is at y =
        // 40 and Bottom at y = -40. Other wall types stay at y = 0.
        if (m_wallType == WallType.Top)
        {
            wallPosition = (float)(view.m_dimensions.m_dHeight / 2);
        }
        else if (m_wallType == WallType.Bottom)
        {
            wallPosition = (float)(-view.m_dimensions.m_dHeight / 2);
        }
        if (xAxis != null && xAxis.m_majorTickValues != null)
        {
            // Enabled custom ticks take their values from the axis's custom items; otherwise the
            // visible ticks are used. Both sets still pass through the range filter below.
            double[] tickValues = (xAxis.m_bCustomTicksEnabled == true) ? GetCustomTickValues(xAxis.m_customTickItems) : GetVisibleTickValues(xAxis);
            var tickCount = tickValues.Length;
            // The label set is sized from the tick count before range filtering. Ticks dropped in
            // the loop still count here.
            m_tickLabelsDim1 = InitializeTicksAndLabels(xAxis, tickCount, WallGridStripBase.Dimension1);
            gridX = new Vector3[tickCount * 2];
            // Sized to the worst case, one index per tick. It is trimmed to customTickCount after
            // the loop.
            customTickIndices1 = new int[tickCount];
            var pointIndex = 0;
            var coord = 0.0f;
            var axisLength = (float)view.m_dimensions.m_dWidth;
            // X lines run front to back. Each one spans the depth from -depth/2 to +depth/2 at the
            // tick's x, on the wall's y; a depth of 40 gives -20 to 20.
            var lineStart = -(float)(view.m_dimensions.m_dDepth / 2);
            var lineEnd = -lineStart;
            var customTickCount = 0;
            for (var i = 0; i < tickCount; i++)
            {
                var tickValue = tickValues[i];
                // Out-of-range ticks produce no line and no custom index. A tick equal to either
                // bound is kept.
                if (xAxis.m_dMinimum <= tickValue && tickValue <= xAxis.m_dMaximum)
                {
                    coord = xAxis.ValueToWorld(tickValue, axisLength);
                    gridX[pointIndex++] = new Vector3(coord, wallPosition, lineStart);
                    gridX[pointIndex++] = new Vector3(coord, wallPosition, lineEnd);
                    if (xAxis.m_bCustomTicksEnabled == true)
                    {
                        // customTickCount is passed by ref and holds the number of indices
                        // recorded. It must only advance for ticks that produced a line, so it is
                        // called inside the range check.
                        UpdateCustomTickIndex(customTickIndices1, ref customTickCount, tickValue, xAxis.m_customTickLookup);
                    }
                }
            }
            // Shrinks the array to the points written. For example, 4 ticks reserve 8 slots; with
            // 1 tick filtered out, pointIndex is 6 and the array becomes 6 long.
            if (gridX.Length > pointIndex)
            {
                Array.Resize(ref gridX, pointIndex);
            }
            if (customTickIndices1.Length != customTickCount)
            {
                Array.Resize(ref customTickIndices1, customTickCount);
            }
            // Minor lines come straight from the axis's minor tick values and ignore custom-tick
            // settings. They are only built inside the major-tick branch.
            if (xAxis.m_minorTickValues != null)
            {
                var minorCount = xAxis.m_minorTickValues.Length;
                // Reserves two points per minor tick. Trimming after the loop removes the slots of
                // skipped values.
                minorGridX = new Vector3[minorCount * 2];
                pointIndex = 0;
                for (var i = 0; i < minorCount; i++)
                {
                    var minorValue = xAxis.m_minorTickValues[i];
                    if (xAxis.m_dMinimum <= minorValue && minorValue <= xAxis.m_dMaximum)
                    {
                        coord = xAxis.ValueToWorld(minorValue, axisLength);
                        minorGridX[pointIndex++] = new Vector3(coord, wallPosition, lineStart);
                        minorGridX[pointIndex++] = new Vector3(coord, wallPosition, lineEnd);
                    }
                }
                if (minorGridX.Length >= pointIndex)
                {
                    Array.Resize(ref minorGridX, pointIndex);
                }
            }
        }
        if (zAxis != null && zAxis.m_majorTickValues != null)
        {
            double[] tickValues = (zAxis.m_bCustomTicksEnabled == true) ? GetCustomTickValues(zAxis.m_customTickItems) : GetVisibleTickValues(zAxis);
            var tickCount = tickValues.Length;
            m_tickLabelsDim2 = InitializeTicksAndLabels(zAxis, tickCount, WallGridStripBase.Dimension2);
            gridZ = new Vector3[tickCount * 2];
            customTickIndices2 = new int[tickCount];
            var pointIndex = 0;
            var coord = 0.0f;
            // Z ticks are mapped over the box depth. Each Z line spans the full width, from
            // -width/2 to +width/2, at the tick's z.
            var axisLength = (float)view.m_dimensions.m_dDepth;
            var lineStart = -(float)(view.m_dimensions.m_dWidth / 2);
            var lineEnd = -lineStart;
            var customTickCount = 0;
            for (var i = 0; i < tickCount; i++)
            {
                var tickValue = tickValues[i];
                // The same inclusive [m_dMinimum, m_dMaximum] filter applies to the Z axis.
                if (zAxis.m_dMinimum <= tickValue && tickValue <= zAxis.m_dMaximum)
                {
                    coord = zAxis.ValueToWorld(tickValue, axisLength);
                    gridZ[pointIndex++] = new Vector3(lineStart, wallPosition, coord);
                    gridZ[pointIndex++] = new Vector3(lineEnd, wallPosition, coord);
                    if (zAxis.m_bCustomTicksEnabled == true)
                    {
                        UpdateCustomTickIndex(customTickIndices2, ref customTickCount, tickValue, zAxis.m_customTickLookup);
                    }
                }
            }
            if (gridZ.Length >= pointIndex)
            {
                Array.Resize(ref gridZ, pointIndex);
            }
            if (customTickIndices2.Length != customTickCount)
            {
                Array.Resize(ref customTickIndices2, customTickCount);
            }
            if (zAxis.m_minorTickValues != null)
            {
                var minorCount = zAxis.m_minorTickValues.Length;
                minorGridZ = new Vector3[minorCount * 2];
                pointIndex = 0;
                for (var i = 0; i < minorCount; i++)
                {
                    var minorValue = zAxis.m_minorTickValues[i];
                    if (zAxis.m_dMinimum <= minorValue && minorValue <= zAxis.m_dMaximum)
                    {
                        coord = zAxis.ValueToWorld(minorValue, axisLength);
                        minorGridZ[pointIndex++] = new Vector3(lineStart, wallPosition, coord);
                        minorGridZ[pointIndex++] = new Vector3(lineEnd, wallPosition, coord);
                    }
                }
                if (minorGridZ.Length >= pointIndex)
                {
                    Array.Resize(ref minorGridZ, pointIndex);
                }
            }
        }
        // A null output means no grid for that dimension.
        gridLines1 = gridX;
        minorGridLines1 = minorGridX;
        gridLines2 = gridZ;
        minorGridLines2 = minorGridZ;
    }


#pragma warning restore CS0109, CA1416, CA2211, IDE1006, CS0108, MSTEST0012, MSTEST0012
    #endregion

    public override string ToString()
    {
        return "";
    }

    #endregion

    #region Properties

    /// <summary>
    /// Source axis for X grid.
    /// </summary>
    [Description("Source axis for X grid.")]
    public GridAxis XGridAxis
    {
        get { return m_xGridAxis; }
        set
        {
            m_xGridAxis = value;
            // Only stores the choice, sets m_bDirty and notifies under the property name. The grid
            // arrays are not touched until the next calculation.
            m_bDirty = true;
            NotifyChanged(this, this, 0u, "XGridAxis");
        }
    }

    /// <summary>
    /// Source axis for Z grid.
    /// </summary>
    [Description("Source axis for Z grid.")]
    public GridAxis ZGridAxis
    {
        get { return m_zGridAxis; }
        set
        {
            m_zGridAxis = value;
            m_bDirty = true;
            NotifyChanged(this, this, 0u, "ZGridAxis");
        }
    }

	/// <summary>
	/// Grid color strips.
	/// </summary>
	[Description("Grid color strips.")]
	public WallGridStripXZ GridStrips
	{
	    // Casts the shared base field back to WallGridStripXZ, the type the setter stores.
	    get { return (WallGridStripXZ)m_wallGridStrips; }
	    set
	    {
	        m_wallGridStrips = value;
	        m_bDirty = true;
	        NotifyChanged(this, this, 0u, "GridStrips");
	    }
	}

	/// <summary>
	/// Grid strip color for X dimension.
	/// </summary>
	[Description("Grid strip color for X dimension.")]
	public System.Windows.Media.Color GridStripColorX
	{
	    get { return m_colorWallGridDim1UI; }
	    set
	    {
	        m_colorWallGridDim1UI = value;
	        // Stores the WPF colour for the getter and a ToColorRD copy together, so the two
	        // representations stay in step.
	        m_colorWallGridDim1 = value.ToColorRD();
	        m_bDirty = true;
	        NotifyChanged(this, this, 0u, "GridStripColorX");
	    }
	}

	/// <summary>
	/// Grid strip color for Z dimension.
	/// </summary>
	[Description("Grid strip color for Z dimension.")]
	public System.Windows.Media.Color GridStripColorZ
	{
	    get { return m_colorWallGridDim2UI; }
	    set
	    {
	        m_colorWallGridDim2UI = value;
	        // The Z strip colour writes the dimension-2 pair, matching where CalculateWallGrids
	        // puts the Z grid.
	        m_colorWallGridDim2 = value.ToColorRD();
	        m_bDirty = true;
	        NotifyChanged(this, this, 0u, "GridStripColorZ");
	    }
	}

	#endregion

	#region Events

	#endregion

}
