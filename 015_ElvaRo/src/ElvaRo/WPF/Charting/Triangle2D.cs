namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Triangle in 2D space, given by its three corner points.
    /// </summary>
    internal struct Triangle2D
    {
        /// <summary>
        /// X coordinate of the first corner.
        /// </summary>
        internal float X1;
        /// <summary>
        /// Y coordinate of the first corner.
        /// </summary>
        internal float Y1;
        /// <summary>
        /// X coordinate of the second corner.
        /// </summary>
        internal float X2;
        /// <summary>
        /// Y coordinate of the second corner.
        /// </summary>
        internal float Y2;
        /// <summary>
        /// X coordinate of the third corner.
        /// </summary>
        internal float X3;
        /// <summary>
        /// Y coordinate of the third corner.
        /// </summary>
        internal float Y3;

        /// <summary>
        /// Checks whether the point lies strictly inside the triangle.
        /// </summary>
        /// <param name="x">Point X coordinate.</param>
        /// <param name="y">Point Y coordinate.</param>
        /// <returns>True if the point is inside the triangle.</returns>
        internal bool Contains(float x, float y)
        {
            // Each value's sign tells which side of one edge the point is on; corners (0,0),
            // (4,0), (0,4) with point (1,1) give -4, -8, -4.
            float side1 = (x - X1) * (Y2 - Y1) - (y - Y1) * (X2 - X1);
            float side2 = (x - X2) * (Y3 - Y2) - (y - Y2) * (X3 - X2);
            float side3 = (x - X3) * (Y1 - Y3) - (y - Y3) * (X1 - X3);
            // Matching signs accept either corner order, while a point on an edge or any point of
            // a flat triangle gives zero and so false.
            return side1 * side2 > 0f && side1 * side3 > 0f;
        }
    }
}
