/*
 * Ties a SignalProcessing.AudioInput component to this control by storing it as the DataContext,
 * so bindings in the markup read from it, and switches input off on a component once the context
 * moves away from it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace ElvaRo.WPF.SignalProcessing.Gui
{
    /// <summary>
    /// Interaction logic for AudioInput.xaml
    /// </summary>
    public partial class AudioInput : UserControl
    {
        public AudioInput()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the SignalProcessing.AudioInput component object that is mapped to this user control UI.
        /// </summary>
        [Browsable(true)]
        public ElvaRo.WPF.SignalProcessing.AudioInput Input
        {
            set
            {
                this.DataContext = value;
            }
            get
            {
                // Yields null when the context holds anything other than an AudioInput component.
                return this.DataContext as ElvaRo.WPF.SignalProcessing.AudioInput;
            }
        }

        /// <summary>
        /// Whether or not the new context is an AudioInput, any previous AudioInput is left with
        /// IsInputEnabled false, so a component no longer shown does not keep its input on.
        /// </summary>
        private void userControlAO_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ElvaRo.WPF.SignalProcessing.AudioInput oldVal = e.OldValue as ElvaRo.WPF.SignalProcessing.AudioInput;

            if (e.NewValue is ElvaRo.WPF.SignalProcessing.AudioInput)
            {
                if (oldVal != null)
                {
                    oldVal.IsInputEnabled = false;
                }
            }
            else
            {
                if (oldVal != null)
                {
                    oldVal.IsInputEnabled = false;
                }
            }
        }
    }
}
