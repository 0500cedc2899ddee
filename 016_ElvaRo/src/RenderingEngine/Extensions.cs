/*
 * Converts a PointFloat into a SharpDX Size2F, with X becoming the width and Y the height, so
 * points from the rendering definitions can be passed wherever SharpDX expects a size.
 */
using SharpDX;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// <para>
    /// This class contains extension methods that convert rendering definition types
    /// to their SharpDX counterparts.</para></summary>
    static class Extensions
    {
        #region Public Methods

        /// <summary>Converts the <see cref="PointFloat"/> type to a SharpDX <see cref="Size2F"/> type.</summary>
        public static Size2F ToSize2F(this PointFloat source)
        {
            return new Size2F(source.X, source.Y);
        }
        #endregion
    }
}
