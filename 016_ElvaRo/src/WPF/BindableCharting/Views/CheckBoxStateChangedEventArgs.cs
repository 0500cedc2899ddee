using System.Linq;

namespace ElvaRo.WPF.BindableCharting.Views
{
    /// <summary>
    /// Contains event data for UserInteractiveObject.CheckBoxStateChangedEvent that will contain the new state
    /// of the CheckBox.
    /// </summary>
    public class CheckBoxStateChangedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// The new state of the CheckBox.
        /// </summary>
        public bool IsChecked;
 
        /// <summary>
        /// Reference to the UserInteractiveObject that the created event originated from.
        /// </summary>
        public UserInteractiveObject Series;
    }
}
