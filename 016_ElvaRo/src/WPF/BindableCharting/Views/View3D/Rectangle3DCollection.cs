namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
    /// <summary>
    /// Collection of Rectangle3D objects, built on the shared child object collection.
    /// </summary>
    public class Rectangle3DCollection : ChildObjectCollection<Rectangle3D>
    {
        #region Constructors

        /// <summary>
        /// Create a new rectangle collection.
        /// </summary>
        public Rectangle3DCollection()
            : base()
        { 

        }

        #endregion Constructors
    }
}
