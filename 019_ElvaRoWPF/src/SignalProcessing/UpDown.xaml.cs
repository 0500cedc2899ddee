/*
 * Shows a text box from the control template whose text comes either from Content or from Text.
 * Once Text holds a non-empty string, coercion rejects later Content changes, so Text keeps
 * priority. Setting Text to null or empty falls back to showing Content.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Interaction logic for UpDown.xaml
    /// </summary>
    internal partial class UpDown : UserControl
    {
        #region Fields

        string _contentBak;
        TextBox _textBox;

        #endregion

        #region Constructor

        static UpDown()
        {
            // Notification callback routines.
            ContentProperty.OverrideMetadata(typeof(UpDown), new FrameworkPropertyMetadata(
                 new PropertyChangedCallback(OnContentChanged),
                 new CoerceValueCallback(OnRebuildContent)));
        }

        private static object OnRebuildContent(DependencyObject obj, object value)
        {
            UpDown updown = obj as UpDown;

            if (updown._contentBak == null)
            {
                return value;
            }
            else
            {

            if (updown._contentBak.Length > 0)
            {
                // Returning UnsetValue from a coerce callback cancels the change, so Content keeps
                // its previous value and OnContentChanged does not run.
                return DependencyProperty.UnsetValue;
            }
            else
            {
                return value;
            }
            }
        }

        private static void OnContentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            UpDown updown = obj as UpDown;
            TextBox textBox = updown._textBox;

            if (textBox != null)
            {
                // Content set before the template is applied is not copied here; only later
                // changes reach the text box.
                textBox.Text = args.NewValue as string;
            }
        }


        public UpDown()
        {
            _contentBak = "";
            _textBox = null;

            InitializeComponent();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Both accessors need OnApplyTemplate to have run, because _textBox stays null until then.
        /// </summary>
        public string Text
        {
            get
            {
                return _textBox.Text;
            }
            set
            {
                _contentBak = value;
                if (value == null)
                {
                    _textBox.Text = this.Content as string;
                }
                else if (value.Length > 0)
                {
                    _textBox.Text = value;
                }
                else
                {
                    _textBox.Text = this.Content as string;
                }
            }
        }

        #endregion

        #region Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must contain a TextBox named "_textBox"; otherwise the field stays
            // null.
            _textBox = this.GetTemplateChild("_textBox") as TextBox;
        }


        #endregion
    }
}
