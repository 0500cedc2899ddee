using ElvaRo.WPF.BindableCharting.SeriesPolar;

namespace ElvaRo.WPF.BindableCharting.Views.ViewPolar
{
    /// <summary>
    ///  Represents a collection of sectors owned by a view.
    /// </summary>
    public class SectorCollection : ChildObjectCollection<Sector>
    {
        /// <summary>
        /// Parameterless constructor for sectors held by the view.
        /// </summary>
        public SectorCollection()
        {

        }
    }
}
