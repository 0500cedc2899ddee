using SharpDX;

namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
    /// <summary>
    /// Collection of Polygon3D objects, built on the shared child object collection.
    /// </summary>
    public class Polygon3DCollection : ChildObjectCollection<Polygon3D>
    {
        /// <summary>
        /// Create a new polygon collection.
        /// </summary>
	    public Polygon3DCollection()
        : base()
        {
        }
    }
}
