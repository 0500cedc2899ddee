using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.ComponentModel;

namespace ElvaRo.WPF.SignalProcessing.Gui
{
    /// <summary>
    /// Interaction logic for SignalGenerator.xaml
    /// </summary>
    public partial class SignalGenerator : UserControl
    {
        #region Constructor

        /// <summary>
        /// The XAML creates a default SignalGenerator as the DataContext, so Generator returns a
        /// component even when never assigned.
        /// </summary>
        public SignalGenerator()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the SignalProcessing.SignalGenerator component object that is mapped to this user control UI.
        /// </summary>
        [Browsable(true)]
        public ElvaRo.WPF.SignalProcessing.SignalGenerator Generator
        {
            set
            {
                this.DataContext = value;
            }
            get
            {
                return this.DataContext as ElvaRo.WPF.SignalProcessing.SignalGenerator;
            }
        }

        /// <summary>
        /// Gets or sets selected page in UI.
        /// </summary>
        [Description("Gets or sets selected page in UI.")]
        public SelectedPage SelectedPage
        {
            get
            {
                // The numeric values of SelectedPage must match the tab order in the XAML: Sine,
                // Square, Triangle, RandomNoise, FrequencySweep, AmplitudeSweep, All. With no tab
                // selected the index is -1.
                return (SelectedPage)this.tabControlWaveform.SelectedIndex;
            }
            set
            {
                this.tabControlWaveform.SelectedIndex = (int)value;
            }
        }

        /// <summary>
        /// Gets or sets selected page index in UI.
        /// </summary>
        [Description("Gets or sets selected page index in UI.")]
        public int SelectedPageIndex
        {
            get
            {
                return this.tabControlWaveform.SelectedIndex;
            }
            set
            {
                this.tabControlWaveform.SelectedIndex = value;
            }
        }
        #endregion
    }
}
