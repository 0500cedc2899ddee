/*
 * Holds SurfacePoint items as a collection. Its constructor sets the flags used on collection
 * change to the default surface-series draw flags.
 */
using System.Windows;


namespace ElvaRo.WPF.BindableCharting.Series3D
{
    /// <summary>
    /// SurfacePointCollection
    /// </summary>
    public class SurfacePointCollection : ChildObjectCollection<SurfacePoint>
    {

        /// <summary>
        /// Class constructor
        /// </summary>
        public SurfacePointCollection()
        {
            m_uiFlagsForCollectionChange = Chart3DDrawFlagsConstants.DEFAULT_FOR_SURFACE_SERIES;
        }

    }
}
