using System;
using System.ComponentModel;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.Titles;

/// <summary>
/// Internal class.
/// </summary>
[Description("3D Bar draw item data.")]
internal class BarDrawItemData
{
    /// <summary>
    /// Per-bar drawing state for the 3D bar view; one instance per drawn item of a bar series.
    /// </summary>
    internal string m_label; // bar label.
    internal SeriesTitle3DBar m_title; // bar title.
    internal xtozs m_devicePoint; // Value point translated to device space.
    /// <summary>
    /// Source for the eight corners used in the camera distance; set m_cornersDirty whenever it
    /// changes.
    /// </summary>
    internal BoundingBox m_bounds; //! Bounds for whole bar draw item.
    internal bool m_atBaseValue; //! True if current value of this bar is at BaseValue.
    internal Matrix m_worldMatrix = Matrix.Identity; //! World matrix for this bar.
    internal Matrix m_labelWorldMatrix = Matrix.Identity; //! World matrix for the label.
    internal BarSeries3D m_series; //! Bar series for this bar.
    /// <summary>
    /// Holds a squared distance after CalculateDistanceToCamera, so compare it only with other
    /// squared distances.
    /// </summary>
    internal double m_distanceToCamera = double.MaxValue; //! Distance to camera, for sorting.
    /// <summary>
    /// -1 means no data index was given (first constructor).
    /// </summary>
    internal int m_dataIndex = -1; //! Index to original data array.
    internal BarDrawItemType3D m_drawItemType = BarDrawItemType3D.Bar; //! Draw item type.

    /// <summary>
    /// Constructor.
    /// </summary>
    [Description("Constructor.")]
    internal BarDrawItemData(BarSeries3D series, BarDrawItemType3D drawItemType)
    {
        m_series = series;
        m_drawItemType = drawItemType;
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    [Description("Constructor.")]
    internal BarDrawItemData(BarSeries3D series, BarDrawItemType3D drawItemType, int index)
    {
        m_series = series;
        m_drawItemType = drawItemType;
        m_dataIndex = index;
    }

    /// <summary>
    /// Cached corners of m_bounds, rebuilt only when m_cornersDirty is set.
    /// </summary>
    private Vector3[] m_corners = new Vector3[8];

    internal bool m_cornersDirty = true;

    /// <summary>
    /// Calculate distance to camera.
    /// </summary>
    [Description("Calculate distance to camera.")]
    internal void CalculateDistanceToCamera(Vector3 viewerPos)
    {
        // Reset so the minimum search starts from the largest value.
        m_distanceToCamera = double.MaxValue;
        if (m_cornersDirty)
        {
            // Corners 0-3 lie on the minimum-Z face, 4-7 on the maximum-Z face.
            m_corners[0] = new Vector3(m_bounds.Maximum.X, m_bounds.Maximum.Y, m_bounds.Minimum.Z);
            m_corners[1] = new Vector3(m_bounds.Maximum.X, m_bounds.Minimum.Y, m_bounds.Minimum.Z);
            m_corners[2] = new Vector3(m_bounds.Minimum.X, m_bounds.Minimum.Y, m_bounds.Minimum.Z);
            m_corners[3] = new Vector3(m_bounds.Minimum.X, m_bounds.Maximum.Y, m_bounds.Minimum.Z);
            m_corners[4] = new Vector3(m_bounds.Maximum.X, m_bounds.Maximum.Y, m_bounds.Maximum.Z);
            m_corners[5] = new Vector3(m_bounds.Maximum.X, m_bounds.Minimum.Y, m_bounds.Maximum.Z);
            m_corners[6] = new Vector3(m_bounds.Minimum.X, m_bounds.Minimum.Y, m_bounds.Maximum.Z);
            m_corners[7] = new Vector3(m_bounds.Minimum.X, m_bounds.Maximum.Y, m_bounds.Maximum.Z);
            m_cornersDirty = false;
        }
        // Uses the nearest corner, not the centre. Example: with corners 1 and 4 units away from
        // the viewer the result is 1.
        for (int i = 0; i < 8; i++)
        {
            // Squared length avoids a square root and keeps the same ordering for sorting.
            double d = (m_corners[i] - viewerPos).LengthSquared();
            if (d < m_distanceToCamera)
            {
                m_distanceToCamera = d;
            }
        }
    }

}
