namespace ElvaRo.WPF.BindableCharting.CoordinateConverters
{
    /// <summary>
    /// Represents a spherical 3D point.
    /// </summary>
    public struct SphericalPoint
    {
        /// <summary>
        /// Gets/Sets the point's distance from the origin.
        /// </summary>
        public double Distance;

        /// <summary>
        /// Gets/Sets the point's elevation angle from the XZ-plane in degrees. Zero starts from the positive X-axis. Positive angle is counter-clockwise rotation when viewed conventionally with X to right and Y upwards.
        /// </summary>
        public double ElevationAngle;

        /// <summary>
        /// Gets/Sets heading angle from origin relative to positive Z axis. Rotation positive clock wise in XZ-plane.
        /// </summary>
        public double HeadingAngle;
    }
}
