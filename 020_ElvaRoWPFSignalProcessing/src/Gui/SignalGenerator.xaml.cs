namespace ElvaRo.WPF.SignalProcessing.Gui
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Signal generator UI control.
    /// </summary>
    public partial class SignalGenerator : UserControl
    {

        /// <summary>
        /// Constructs SignalGenerator.
        /// </summary>
        public SignalGenerator()
        {
            InitializeComponent();
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the generator.
        /// </summary>
        [Browsable(true)]
        public ElvaRo.WPF.SignalProcessing.SignalGenerator Generator
        {
            get
            {
                // The XAML assigns a SignalGenerator as DataContext, so this is not null until the
                // setter or a parent replaces it.
                return this.DataContext as ElvaRo.WPF.SignalProcessing.SignalGenerator;
            }
            set
            {
                this.DataContext = value;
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
                // The cast maps by tab position: 0 is tabItemSine through 6 for tabItemAll. With
                // no tab selected it gets -1.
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
                // -1 means no tab is selected.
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
