namespace ElvaRo.WPF.BindableCharting.CoordinateConverters
{
    /// <summary>
    /// Represents a cylindrical 3D point.
    /// </summary>
    public struct CylindricalPoint
    {
        /// <summary>
        /// Gets/Sets the point's distance from the point (0, Y)
        /// </summary>
        public double Distance;

        /// <summary>
        /// Gets/Sets the point's Y-coordinate.
        /// </summary>
        public double Y;

        /// <summary>
        /// Gets/Sets the cylindrical point's angle in degrees. Zero starts from the positive X-axis. Positive angle is counter-clockwise rotation when viewed conventionally with X to right and Y upwards.
        /// </summary>
        public double Angle;
    }
}
