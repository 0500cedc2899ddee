namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// Inner interface for direct rendering engine's drawing routines.
    /// </summary>
    internal interface IDebugRE
    {
        /// <summary>
        /// Sets, whether the chart uses Direct3D image or not.
        /// </summary>
        bool UseD3DImage { get; set; }
        
        /// <summary>
        /// Draws the debug point.
        /// </summary>
        /// <param name="point">Point to draw.</param>
        /// <param name="color">Value as 24bit color.</param>
        void DrawDebugMark(PointFloat point, int color);

        /// <summary>
        /// Draws debug line.
        /// </summary>
        /// <param name="from">Start point.</param>
        /// <param name="to">End point.</param>
        /// <param name="color">Value as 24bit color.</param>
        void DrawDebugLine(PointFloat from, PointFloat to, int color);

        /// <summary>
        /// Draws debug rectangle.
        /// </summary>
        /// <param name="LTC">Left-top corner.</param>
        /// <param name="RBC">RIght-bottom corner.</param>
        /// <param name="color">Value as 24bit color.</param>
        void DrawDebugRectangle(PointFloat LTC, PointFloat RBC, int color);

        /// <summary>
        /// color is a 24-bit color value, like the other debug drawing methods; angle sets the
        /// rotation of the ellipse.
        /// </summary>
        void DrawDebugEllipse(PointFloat center, float width, float height, float angle, int color);
    }

    /// <summary>
    /// Internal interface for providing data in bitmap format.
    /// </summary>
    internal interface IBitmapData
    {
        /// <summary>
        /// Returns byte array of image data.
        /// </summary>
        /// <param name="preMultiplied">Indicates whether the values are premultiplied with the alpha channel.</param>
        byte[] GetData(bool preMultiplied = false);

        /// <summary>
        /// Returns image color palette.
        /// </summary>
        ColorRD[] GetPalette();

        /// <summary>
        /// Returns size data in (X width, Y height).
        /// </summary>
        /// <returns>SizeFloat structure.</returns>
        SizeFloat GetSize();

        /// <summary>
        /// Returns bitmap order BGRA or RGBA.
        /// </summary>
        /// <returns>BitmapColorOrder enum.</returns>
        BitmapColorOrder GetBitmapOrder();

        /// <summary>
        /// Returns bitmap stride value.
        /// </summary>
        /// <returns></returns>
        int GetStride();

        /// <summary>
        /// Saves bitmap image to stream with format setting of jpg, png or similar.
        /// </summary>
        /// <param name="stream">File stream reference.</param>
        /// <param name="format">Save format as BitmapSaveFormat enum.</param>
        /// <returns>True/False - true is succeeded.</returns>
        bool Save(System.IO.Stream stream, BitmapSaveFormat format);

        /// <summary>
        /// Saves bitmap image to file.
        /// Format is determined by the file path file extension.
        /// Default extension or invalid extension causes jpg format.
        /// </summary>
        /// <param name="fileName">File name with .jpg/.jpeg, .png, .bmp, .tiff or .gif extensions.</param>
        /// <returns>True/False - true is succeeded.</returns>
        bool Save(string fileName);
    }
}
