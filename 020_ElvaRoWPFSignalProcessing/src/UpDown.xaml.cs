/*
 * A user control whose Content is mirrored into a template text box named OutputText. A non-empty
 * ContentValue takes priority over Content. The static constructor overrides Content metadata:
 * coercion rejects Content changes while such a value is set, and a change callback copies new
 * content into the text box. Both ContentValue accessors dereference m_textBox, which stays null
 * until OnApplyTemplate runs.
 */
namespace ElvaRo.WPF.SignalProcessing
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Up-Down user control.
    /// </summary>
    internal partial class UpDown : UserControl
    {
        #region Constructors

        /// <summary>
        /// Constructs UpDown.
        /// </summary>
        public UpDown()
        {
            // Starts empty, so coercion accepts any Content set during initialization. While
            // m_textBox is still null, the change callback does not mirror that content.
            this.m_originalContent = "";
            this.m_textBox = null;
            InitializeComponent();
        }

        #endregion

        #region Methods

        static UpDown()
        {
            ContentProperty.OverrideMetadata(typeof(UpDown), new FrameworkPropertyMetadata(OnContentPropertyChanged, CoerceContentValue));
        }

        /// <summary>
        /// Returning UnsetValue makes WPF keep the current Content. This happens only while
        /// m_originalContent is non-empty; a null or empty value lets the new Content through.
        /// </summary>
        private static object CoerceContentValue(DependencyObject obj, object newValue)
        {
            UpDown parent = obj as UpDown;
            if (parent.m_originalContent == null)
            {
                return newValue;
            }
            else
            {
                if (parent.m_originalContent.Length > 0)
                {
                    return DependencyProperty.UnsetValue;
                }
            }
            return newValue;
        }

        private static void OnContentPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Content that is not a string becomes null text through the as cast.
            TextBox textBox = (obj as UpDown).m_textBox;
            if (textBox != null)
            {
                textBox.Text = args.NewValue as string;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets value of content property.
        /// </summary>
        public string ContentValue
        {
            get
            {
                return this.m_textBox.Text;
            }
            // Setting "5" shows "5" and makes coercion reject later Content changes. Setting null
            // or "" shows the current Content as text and lets Content changes through again.
            set
            {
                this.m_originalContent = value;
                if (value == null)
                {
                    this.m_textBox.Text = this.Content as string;
                }
                else
                {
                    if (value.Length > 0)
                    {
                        this.m_textBox.Text = value;
                    }
                    else
                    {
                        this.m_textBox.Text = this.Content as string;
                    }
                }
            }
        }

        #endregion

        #region Fields

        string m_originalContent;
        TextBox m_textBox;

        #endregion

        #region Overrides

        /// <summary>
        /// Applies template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The field is null if the template has no TextBox named OutputText.
            this.m_textBox = this.GetTemplateChild("OutputText") as TextBox;
        }

        #endregion
    }
}
