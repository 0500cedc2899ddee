using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;


namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
    /// <summary>
    /// Strongly-typed collection of #BitmapFrame
    /// </summary>
    /// <remarks>WPF controls support element (XAML) declaration of content. Adding to this collection inside declaration is desired and expected.</remarks>
    public class BitmapFrameCollection : ChildObjectCollection<BitmapFrame>
    {
        #region Constructor
        /// <summary>
        /// XAML needs a parameterless constructor to create the collection and add the frames
        /// declared inside it.
        /// </summary>
        public BitmapFrameCollection()
        {
        }
        #endregion
    }
}
