/*
 * Builds the grid line geometry for a chart wall in the YZ plane, the left or right side of a
 * View3D box, and exposes the settings that choose its Y and Z source axes and strip colours.
 * CalculateWallGrids resolves the primary or secondary axes named by YGridAxis and ZGridAxis, and
 * fixes the wall's x from the box width and wall type. It turns every in-range major and minor
 * tick into a two-point segment, returning Y geometry as dimension 1 and Z geometry as dimension 2
 * with their custom-tick indices. Property setters store the value, mark the wall dirty and raise
 * a change notification without rebuilding geometry.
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
/// Represents a wall with YZ plane.
/// </summary>
[TypeConverter(typeof(WPF.Charting.TypeConverters.GeneralTypeConverter))]
[Description("YZ plane wall.")]
[Serializable]
public class WallYZ : WallBase
{
	#region Members

	#region Internal

	/// <summary>
	/// Chooses the Y axis for dimension 1. A value other than Primary or Secondary yields no Y
	/// grid.
	/// </summary>
	internal GridAxis m_yGridAxis = GridAxis.Primary;
	/// <summary>
	/// Chooses the Z axis for dimension 2. It uses the same resolution rule as the Y selector.
	/// </summary>
	internal GridAxis m_zGridAxis = GridAxis.Primary;

	#endregion


	#endregion


	#region Constructors

	/// <summary>
	/// Constructs a WallYZ object.
	/// </summary>
	public WallYZ(IChartNode owner, WallType type) : base(owner, type)
	{
	    // Construct runs after the field initializers, so both selectors are already Primary.
	    Construct();
	}

	/// <summary>
	/// Constructs a WallYZ object.
	/// </summary>
	public WallYZ() : base()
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
	/// Calculate wall grids.
	/// </summary>
	[Description("Calculate wall grids.")]
	internal override void CalculateWallGrids(out int[] customTickIndices1, out int[] customTickIndices2, out Vector3[] gridLines1, out Vector3[] minorGridLines1, out Vector3[] gridLines2, out Vector3[] minorGridLines2)
	{
	    // Custom-tick indices start as null and stay null for any dimension whose axis is not
	    // resolved or has no major ticks.
	    customTickIndices1 = null;
	    customTickIndices2 = null;
	    AxisY3D yAxis = null;
	    AxisZ3D zAxis = null;
	    // The owner must be a View3D. If it is not, the as cast leaves view null and the axis
	    // lookups throw.
	    var view = this.m_owner as View3D;

	    if (m_yGridAxis == GridAxis.Primary)
	    {
	        yAxis = view.m_YAxisPrimary3D;
	    }
	    else if (m_yGridAxis == GridAxis.Secondary)
	    {
	        yAxis = view.m_YAxisSecondary3D;
	    }
	    if (m_zGridAxis == GridAxis.Primary)
	    {
	        zAxis = view.m_ZAxisPrimary3D;
	    }
	    else if (m_zGridAxis == GridAxis.Secondary)
	    {
	        zAxis = view.m_ZAxisSecondary3D;
	    }

	    Vector3[] gridY = null;
	    Vector3[] minorGridY = null;
	    Vector3[] gridZ = null;
	    Vector3[] minorGridZ = null;
	    var wallPosition = 0.0f;
	    // Left and Right sit on opposite faces along X. With width 120, Left is at x = -60 and
	    // Right at x = 60. Other wall types stay at x = 0.
	    if (m_wallType == WallType.Left)
	    {
	        wallPosition = (float)(-view.m_dimensions.m_dWidth / 2);
	    }
	    else if (m_wallType == WallType.Right)
	    {
	        wallPosition = (float)(view.m_dimensions.m_dWidth / 2);
	    }
	    if (yAxis != null && yAxis.m_majorTickValues != null)
	    {
	        // Custom items replace the visible ticks when custom ticks are enabled. The range
	        // filter applies either way.
	        double[] tickValues = (yAxis.m_bCustomTicksEnabled == true) ? GetCustomTickValues(yAxis.m_customTickItems) : GetVisibleTickValues(yAxis);
	        var tickCount = tickValues.Length;
	        // The label count comes from the unfiltered tick list, so it can exceed the number of
	        // drawn lines.
	        m_tickLabelsDim1 = InitializeTicksAndLabels(yAxis, tickCount, WallGridStripBase.Dimension1);
	        gridY = new Vector3[tickCount * 2];
	        customTickIndices1 = new int[tickCount];
	        var pointIndex = 0;
	        var coord = 0.0f;
	        var axisLength = (float)view.m_dimensions.m_dHeight;
	        // Y lines run front to back. Each one spans the depth from -depth/2 to +depth/2 at the
	        // tick's y.
	        var lineStart = -(float)(view.m_dimensions.m_dDepth / 2);
	        var lineEnd= -lineStart;
	        var customTickCount = 0;
	        for (var i = 0; i < tickCount; i++)
	        {
	            var tickValue= tickValues[i];
	            // Inclusive bounds keep ticks that sit exactly on the axis minimum or maximum.
	            if (yAxis.m_dMinimum <= tickValue && tickValue <= yAxis.m_dMaximum)
	            {
	                coord = yAxis.ValueToWorld(tickValue, axisLength);
	                gridY[pointIndex++] = new Vector3(wallPosition, coord, lineStart);
	                gridY[pointIndex++] = new Vector3(wallPosition, coord, lineEnd);
	                if (yAxis.m_bCustomTicksEnabled == true)
	                {
	                    // Called only for ticks that produced a line. The count it leaves in
	                    // customTickCount decides the final length of customTickIndices1.
	                    UpdateCustomTickIndex(customTickIndices1, ref customTickCount, tickValue, yAxis.m_customTickLookup);
	                }
	            }
	        }
	        // Drops unused slots. For example, 6 ticks reserve 12 points; with 2 out of range,
	        // pointIndex is 8 and the array is cut to 8.
	        if (gridY.Length >= pointIndex)
	        {
	            Array.Resize(ref gridY, pointIndex);
	        }
	        if (customTickIndices1.Length != customTickCount)
	        {
	            Array.Resize(ref customTickIndices1, customTickCount);
	        }
	        // Minor lines use the axis's raw minor values, with no custom-tick selection. They
	        // exist only when major ticks exist.
	        if (yAxis.m_minorTickValues != null)
	        {
	            var minorCount = yAxis.m_minorTickValues.Length;
	            minorGridY = new Vector3[minorCount * 2];
	            pointIndex = 0;
	            for (var i = 0; i < minorCount; i++)
	            {
	                var minorValue = yAxis.m_minorTickValues[i];
	                if (yAxis.m_dMinimum <= minorValue && minorValue <= yAxis.m_dMaximum)
	                {
	                    coord = yAxis.ValueToWorld(minorValue, axisLength);
	                    minorGridY[pointIndex++] = new Vector3(wallPosition, coord, lineStart);
	                    minorGridY[pointIndex++] = new Vector3(wallPosition, coord, lineEnd);
	                }
	            }
	            if (minorGridY.Length >= pointIndex)
	            {
	                Array.Resize(ref minorGridY, pointIndex);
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
	        // Z ticks are mapped over the box depth. Each Z line is vertical and spans the height
	        // from +height/2 down to -height/2; a height of 50 gives 25 to -25.
	        var axisLength = (float)view.m_dimensions.m_dDepth;
	        var lineStart = (float)(view.m_dimensions.m_dHeight / 2);
	        var lineEnd= -lineStart;
	        var customTickCount = 0;
	        for (var i = 0; i < tickCount; i++)
	        {
	            var tickValue = tickValues[i];
	            if (zAxis.m_dMinimum <= tickValue && tickValue <= zAxis.m_dMaximum)
	            {
	                coord = zAxis.ValueToWorld(tickValue, axisLength);
	                gridZ[pointIndex++] = new Vector3(wallPosition, lineStart, coord);
	                gridZ[pointIndex++] = new Vector3(wallPosition, lineEnd, coord);
	                if (zAxis.m_bCustomTicksEnabled == true)
	                {
	                    // The Z axis records its custom indices the same way as Y, but into
	                    // customTickIndices2.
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
	                    minorGridZ[pointIndex++] = new Vector3(wallPosition, lineStart, coord);
	                    minorGridZ[pointIndex++] = new Vector3(wallPosition, lineEnd, coord);
	                }
	            }
	            if (minorGridZ.Length >= pointIndex)
	            {
	                Array.Resize(ref minorGridZ, pointIndex);
	            }
	        }
	    }
	    // A null output means no grid for that dimension.
	    gridLines1 = gridY;
	    minorGridLines1 = minorGridY;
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
	/// Source axis for Y grid.
	/// </summary>
	[Description("Source axis for Y grid.")]
	public GridAxis YGridAxis
	{
	    get { return m_yGridAxis; }
	    set
	    {
	        m_yGridAxis = value;
	        // Only stores the axis choice, sets m_bDirty and notifies. The grids are recalculated
	        // later.
	        m_bDirty = true;
	        NotifyChanged(this, this, 0u, "YGridAxis");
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
	public WallGridStripYZ GridStrips
	{
	    // Casts the shared base field back to WallGridStripYZ, the type the setter stores.
	    get { return (WallGridStripYZ)m_wallGridStrips; }
	    set
	    {
	        m_wallGridStrips = value;
	        m_bDirty = true;
	        NotifyChanged(this, this, 0u, "GridStrips");
	    }
	}

	/// <summary>
	/// Grid strip color for Y dimension.
	/// </summary>
	[Description("Grid strip color for Y dimension.")]
	public System.Windows.Media.Color GridStripColorY
	{
	    get { return m_colorWallGridDim1UI; }
	    set
	    {
	        m_colorWallGridDim1UI = value;
	        // Keeps the WPF colour and its ToColorRD copy in step. Y uses the dimension-1 pair
	        // because CalculateWallGrids treats Y as dimension 1.
	        m_colorWallGridDim1 = value.ToColorRD();
	        m_bDirty = true;
	        NotifyChanged(this, this, 0u, "GridStripColorY");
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
	        // Z writes the dimension-2 pair, matching the Z grid's place as dimension 2.
	        m_colorWallGridDim2 = value.ToColorRD();
	        m_bDirty = true;
	        NotifyChanged(this, this, 0u, "GridStripColorZ");
	    }
	}

	#endregion

	#region Events

	#endregion

}
