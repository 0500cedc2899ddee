using System.Linq;

namespace ElvaRo.WPF.BindableCharting.Views
{
    /// <summary>
    /// Contains event data for UserInteractiveObject.SeriesTitleUserActionEvent that supplies detailed information about a user action of
    /// the series title.
    /// </summary>
    public class SeriesTitleUserActionEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Reference to the UserInteractiveObject that the created event originated from.
        /// </summary>
        public UserInteractiveObject Series;

        /// <summary>
        /// Reference to an UserInteractiveDeviceEventArgs, containing the device digital userInput. Can be null, if an
        /// non user device generated the event.
        /// </summary>
        public UserInteractiveDeviceEventArgs UserEventArguments;
    }
}
