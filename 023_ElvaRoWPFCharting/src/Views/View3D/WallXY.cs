/*
 * Builds the line geometry for a chart wall in the XY plane of a View3D, and exposes the settings
 * that choose its source axes and strip colours. CalculateWallGrids reads the owning view's box
 * dimensions and the X and Y axes picked by XGridAxis and YGridAxis. It turns every in-range major
 * and minor tick into a pair of endpoints lying at the wall's Z position. It returns four point
 * arrays and two custom-tick index arrays. The property setters only store the value, set m_bDirty
 * and raise a change notification, so the geometry is rebuilt by a later CalculateWallGrids call.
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
/// Represents a wall with XY plane.
/// </summary>
[TypeConverter(typeof(WPF.Charting.TypeConverters.GeneralTypeConverter))]
[Description("XY plane wall.")]
[Serializable]
public class WallXY : WallBase
{
	#region Members

	#region Internal

	/// <summary>
	/// Chooses which X axis of the owning view supplies the grid ticks. Any value other than
	/// Primary or Secondary leaves the axis unset in CalculateWallGrids, so no X grid is produced.
	/// </summary>
	internal GridAxis m_xGridAxis = GridAxis.Primary;
	internal GridAxis m_yGridAxis = GridAxis.Primary;

	#endregion


	#endregion


	#region Constructors

	/// <summary>
	/// Constructs a WallXY object.
	/// </summary>
	public WallXY(IChartNode owner, WallType type) : base(owner, type)
	{
	    // Field initializers run before the base constructor, so Construct already sees both grid
	    // axes set to Primary.
	    Construct();
	}

	/// <summary>
	/// Constructs a WallXY object.
	/// </summary>
	public WallXY() : base()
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
	/// Segment k of each returned line array is formed by points 2k and 2k+1. Dimension 1 takes its
	/// arrays from the X axis and dimension 2 from the Y axis. An output stays null when its axis
	/// is not selected or has no major ticks. Minor outputs are also null when the axis has no
	/// minor ticks.
	/// </summary>
	internal override void CalculateWallGrids(out int[] customTickIndices1, out int[] customTickIndices2, out Vector3[] gridLines1, out Vector3[] minorGridLines1, out Vector3[] gridLines2, out Vector3[] minorGridLines2)
	{
	    customTickIndices1 = null;
	    customTickIndices2 = null;
	    AxisX3D xAxis = null;
	    AxisY3D yAxis = null;
	    // The owner must be a View3D. For any other owner the as cast yields null, and the axis
	    // lookups below throw.
	    var view = this.m_owner as View3D;

	    if (m_xGridAxis == GridAxis.Primary)
	    {
	        xAxis = view.m_XAxisPrimary3D;
	    }
	    else if (m_xGridAxis == GridAxis.Secondary)
	    {
	        xAxis = view.m_XAxisSecondary3D;
	    }
	    if (m_yGridAxis == GridAxis.Primary)
	    {
	        yAxis = view.m_YAxisPrimary3D;
	    }
	    else if (m_yGridAxis == GridAxis.Secondary)
	    {
	        yAxis = view.m_YAxisSecondary3D;
	    }

	    Vector3[] gridX = null;
	    Vector3[] minorGridX = null;
	    Vector3[] gridY = null;
	    Vector3[] minorGridY = null;
	    var wallPosition = 0.0f;
	    // Front and Back walls sit on opposite faces of the box along Z. With depth 100, Front is
	    // at z = -50 and Back at z = 50. Any other wall type stays at z = 0.
	    if (m_wallType == WallType.Front)
	    {
	        wallPosition = (float)(-view.m_dimensions.m_dDepth / 2);
	    }
	    else if (m_wallType == WallType.Back)
	    {
	        wallPosition = (float)(view.m_dimensions.m_dDepth / 2);
	    }
	    if (xAxis != null && xAxis.m_majorTickValues != null)
	    {
	        double[] tickValues = new double[] { };
	        // Custom items replace the axis's visible ticks when custom ticks are enabled. Either
	        // set is still filtered against the axis range in the loop.
	        if (xAxis.m_bCustomTicksEnabled == true)
	        {
	            tickValues = GetCustomTickValues(xAxis.m_customTickItems);
	        }
	        else
	        {
	            tickValues = GetVisibleTickValues(xAxis);
	        }
	        var tickCount = tickValues.Length;
	        // The labels are sized from the unfiltered tick count, so they may outnumber the lines
	        // that pass the range check.
	        m_tickLabelsDim1 = InitializeTicksAndLabels(xAxis, tickCount, WallGridStripBase.Dimension1);
	        // Two endpoints per tick is the upper bound. The array is trimmed after the loop, once
	        // the real count is known.
	        gridX = new Vector3[tickCount * 2];
	        customTickIndices1 = new int[tickCount];
	        var pointIndex = 0;
	        var coord = 0.0f;
	        var axisLength = (float)view.m_dimensions.m_dWidth;
	        // X lines are vertical. Each one spans the full box height at the tick's x, from
	        // +height/2 to -height/2; a height of 60 gives 30 down to -30.
	        var lineStart = (float)(view.m_dimensions.m_dHeight / 2);
	        var lineEnd= -lineStart;
	        var customTickCount = 0;
	        for (var i = 0;i < tickCount;i++)
	        {
	            var tickValue= tickValues[i];
	            // Both bounds are inclusive, so a tick exactly at the minimum or maximum still
	            // gets a line.
	            if (xAxis.m_dMinimum <= tickValue && tickValue <= xAxis.m_dMaximum)
	            {
	                coord = xAxis.ValueToWorld(tickValue, axisLength);
	                gridX[pointIndex++] = new Vector3(coord, lineStart, wallPosition);
	                gridX[pointIndex++] = new Vector3(coord, lineEnd, wallPosition);
	                if (xAxis.m_bCustomTicksEnabled == true)
	                {
	                    // Only ticks that produced a line reach this call, and customTickCount is
	                    // passed by ref. The count it leaves behind is the length
	                    // customTickIndices1 is trimmed to.
	                    UpdateCustomTickIndex(customTickIndices1, ref customTickCount, tickValue, xAxis.m_customTickLookup);
	                }
	            }
	        }
	        // Trims to the points actually written. For example, 5 ticks allocate 10 slots; if 2
	        // fall outside the range, pointIndex ends at 6 and the array shrinks to 6.
	        if (gridX.Length >= pointIndex)
	        {
	            Array.Resize(ref gridX, pointIndex);
	        }
	        if (customTickIndices1.Length != customTickCount)
	        {
	            Array.Resize(ref customTickIndices1, customTickCount);
	        }
	        // Minor lines use the raw minor tick values, with no custom or visible-tick selection.
	        // They are built only when the axis also has major ticks.
	        if (xAxis.m_minorTickValues != null)
	        {
	            var minorCount = xAxis.m_minorTickValues.Length;
	            minorGridX = new Vector3[minorCount * 2];
	            pointIndex = 0;
	            for (var i = 0;i < minorCount;i++)
	            {
	                var minorValue = xAxis.m_minorTickValues[i];
	                if (xAxis.m_dMinimum <= minorValue && minorValue <= xAxis.m_dMaximum)
	                {
	                    coord = xAxis.ValueToWorld(minorValue, axisLength);
	                    minorGridX[pointIndex++] = new Vector3(coord, lineStart, wallPosition);
	                    minorGridX[pointIndex++] = new Vector3(coord, lineEnd, wallPosition);
	                }
	            }
	            if (minorGridX.Length >= pointIndex)
	            {
	                Array.Resize(ref minorGridX, pointIndex);
	            }
	        }
	    }
	    if (yAxis != null && yAxis.m_majorTickValues != null)
	    {
	        double[] tickValues = new double[] { };
	        if (yAxis.m_bCustomTicksEnabled == true)
	        {
	            tickValues = GetCustomTickValues(yAxis.m_customTickItems);
	        }
	        else
	        {
	            tickValues = GetVisibleTickValues(yAxis);
	        }
	        var tickCount = tickValues.Length;
	        m_tickLabelsDim2 = InitializeTicksAndLabels(yAxis, tickCount, WallGridStripBase.Dimension2);
	        gridY = new Vector3[tickCount * 2];
	        customTickIndices2 = new int[tickCount];
	        var pointIndex = 0;
	        var coord = 0.0f;
	        // Y ticks are mapped over the box height. Each Y line is horizontal and spans the full
	        // width, from -width/2 to +width/2.
	        var axisLength = (float)view.m_dimensions.m_dHeight;
	        var lineStart = (float)-(view.m_dimensions.m_dWidth / 2);
	        var lineEnd = -lineStart;
	        var customTickCount = 0;
	        for (var i = 0;i < tickCount;i++)
	        {
	            var tickValue = tickValues[i];
	            if (yAxis.m_dMinimum <= tickValue && tickValue <= yAxis.m_dMaximum)
	            {
	                coord = yAxis.ValueToWorld(tickValue, axisLength);
	                gridY[pointIndex++] = new Vector3(lineStart, coord, wallPosition);
	                gridY[pointIndex++] = new Vector3(lineEnd, coord, wallPosition);
	                if (yAxis.m_bCustomTicksEnabled == true)
	                {
	                    UpdateCustomTickIndex(customTickIndices2, ref customTickCount, tickValue, yAxis.m_customTickLookup);
	                }
	            }
	        }
	        if (gridY.Length >= pointIndex)
	        {
	            Array.Resize(ref gridY, pointIndex);
	        }
	        if (customTickIndices2.Length != customTickCount)
	        {
	            Array.Resize(ref customTickIndices2, customTickCount);
	        }
	        if (yAxis.m_minorTickValues != null)
	        {
	            var minorCount = yAxis.m_minorTickValues.Length;
	            minorGridY = new Vector3[minorCount * 2];
	            pointIndex = 0;
	            for (var i = 0;i < minorCount;i++)
	            {
	                var minorValue = yAxis.m_minorTickValues[i];
	                if (yAxis.m_dMinimum <= minorValue && minorValue <= yAxis.m_dMaximum)
	                {
	                    coord = yAxis.ValueToWorld(minorValue, axisLength);
	                    minorGridY[pointIndex++] = new Vector3(lineStart, coord, wallPosition);
	                    minorGridY[pointIndex++] = new Vector3(lineEnd, coord, wallPosition);
	                }
	            }
	            if (minorGridY.Length >= pointIndex)
	            {
	                Array.Resize(ref minorGridY, pointIndex);
	            }
	        }
	    }
	    // A null output means that dimension has no grid.
	    gridLines1 = gridX;
	    minorGridLines1 = minorGridX;
	    gridLines2 = gridY;
	    minorGridLines2 = minorGridY;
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
	        // The setter does not rebuild anything. Marking the wall dirty and notifying by
	        // property name is all it does.
	        m_bDirty = true;
	        NotifyChanged(this, this, 0u, "XGridAxis");
	    }
	}

	/// <summary>
	/// Source axis for Y grid.
	/// </summary>
	[Description("Source axis for Y grid.")]
	public GridAxis YGridAxis
	{
	    get { return m_yGridAxis; }
	    set
	    {
	        m_yGridAxis = value;
	        m_bDirty = true;
	        NotifyChanged(this, this, 0u, "YGridAxis");
	    }
	}

	/// <summary>
	/// Grid color strips.
	/// </summary>
	[Description("Grid color strips.")]
	public WallGridStripXY GridStrips
	{
	    // Casts the shared base field back to WallGridStripXY, the type the setter stores.
	    get { return (WallGridStripXY)m_wallGridStrips; }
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
	        // Keeps the WPF colour for the getter and a ToColorRD copy side by side. Both are set
	        // together so they never disagree.
	        m_colorWallGridDim1UI = value;
	        m_colorWallGridDim1 = value.ToColorRD();
	        m_bDirty = true;
	        NotifyChanged(this, this, 0u, "GridStripColorX");
	    }
	}

	/// <summary>
	/// Grid strip color for Y dimension.
	/// </summary>
	[Description("Grid strip color for Y dimension.")]
	public System.Windows.Media.Color GridStripColorY
	{
	    get { return m_colorWallGridDim2UI; }
	    set
	    {
	        m_colorWallGridDim2UI = value;
	        // The Y strip colour follows the same pattern as X, but uses the dimension-2 fields.
	        m_colorWallGridDim2 = value.ToColorRD();
	        m_bDirty = true;
	        NotifyChanged(this, this, 0u, "GridStripColorY");
	    }
	}

	#endregion

	#region Events

	#endregion

}
