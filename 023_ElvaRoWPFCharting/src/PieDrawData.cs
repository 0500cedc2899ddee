/// <summary>
/// 3D pie draw data.
/// </summary>
internal class PieDrawData
{
    /// <summary>
    /// Geometry, centre and bounds are not serialized. PieSlice.Build refills them, passing the
    /// centre and bounds as out parameters of the geometry call.
    /// </summary>
    [System.NonSerialized]
    internal GeometryData m_geometry;
    [System.NonSerialized]
    internal SharpDX.Vector3 m_center;
    [System.NonSerialized]
    internal SharpDX.Vector3 m_boundsMin;
    [System.NonSerialized]
    internal SharpDX.Vector3 m_boundsMax;
    internal ElvaRo.WPF.Charting.Views.ViewPie3D.PieSlice m_slice;
    /// <summary>
    /// Starts at the largest double, so a slice that has never been measured counts as the farthest
    /// away.
    /// </summary>
    internal double m_cameraDistance = 1.7976931348623157E+308;


    /// <summary>
    /// Constructor.
    /// </summary>
    internal PieDrawData(ElvaRo.WPF.Charting.Views.ViewPie3D.PieSlice slice)
    {
        this.m_slice = slice;
    }

    internal void ReleaseGeometry()
    {
        // The geometry field is passed by reference, so the release call itself handles the field.
        GeometryData.Release(ref this.m_geometry);
    }

    /// <summary>
    /// Calculate distance to camera.
    /// </summary>
    internal void CalculateCameraDistance(SharpDX.Vector3 cameraPosition)
    {
        // The squared distance is stored rather than the distance itself, which keeps the ordering
        // of distances without taking a square root.
        this.m_cameraDistance = SharpDX.Vector3.DistanceSquared(this.m_center, cameraPosition);
        double d;
        d = SharpDX.Vector3.DistanceSquared(this.m_center, cameraPosition);
        if (d < this.m_cameraDistance)
        {
            this.m_cameraDistance = d;
        }
    }
}
