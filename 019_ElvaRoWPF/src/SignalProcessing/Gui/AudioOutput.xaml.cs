using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace ElvaRo.WPF.SignalProcessing.Gui
{
    /// <summary>
    /// Interaction logic for AudioOutput.xaml
    /// </summary>
    public partial class AudioOutput : UserControl
    {
        #region Constructor

        public AudioOutput()
        {
            InitializeComponent();
            sliderBalance.ValueChanged += new RoutedPropertyChangedEventHandler<double>(sliderBalance_ValueChanged);

            // Arrow keys move the balance by 1 and page keys by 10.
            sliderBalance.SmallChange = 1;
            sliderBalance.LargeChange = 10;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the SignalProcessing.AudioOutput component object that is mapped to this user control UI.
        /// </summary>
        [Browsable(true)]
        public ElvaRo.WPF.SignalProcessing.AudioOutput Output
        {
            set
            {
                // Bound on the inner grid rather than the control itself.
                gridBase.DataContext = value;
            }
            get
            {
                return gridBase.DataContext as ElvaRo.WPF.SignalProcessing.AudioOutput;
            }
        }
        #endregion

        #region EventHandlers

        void sliderBalance_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Balance snaps to centre within ±10 unless left Shift is held. Shift allows fine
            // values near zero. Writing 0 raises ValueChanged again, but 0 is already in range, so
            // it settles.
            if (Keyboard.IsKeyDown(Key.LeftShift) == false)
            {
                if ((sliderBalance.Value >= (-10)) && (sliderBalance.Value <= 10))
                {
                    sliderBalance.Value = 0;
                }
            }
        }

        private void viewUserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The control's context is the data source; it is handed on to the output component
            // that the grid shows, once Output has been set.
            if (this.Output != null)
                this.Output.DataContext = e.NewValue;
        }

        #endregion
    }
}
