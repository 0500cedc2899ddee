/*
 * Attached behaviour that pushes the Text binding of a TextBox or ComboBox to its source when
 * Return is pressed, and for a ComboBox also after its selection changes. Setting IsEnabled makes
 * OnIsEnabledChanged hook or unhook the handlers. The key handler and the deferred selection
 * handler both end in UpdateSource, which looks up the control's Text binding expression and
 * commits it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyreNia.Behaviour
{
    /// <summary>
    /// Behaviour which causes the Enter key to commit changes to the 
    /// binding sources of text boxes and comboboxes
    /// </summary>
    public static class EnterKeyUpdatesSource
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled",
                                                typeof(bool),
                                                typeof(EnterKeyUpdatesSource),
                                                new PropertyMetadata(false, OnIsEnabledChanged));

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Elements other than a TextBox or ComboBox are ignored, so setting IsEnabled on them
            // has no effect.
            if (!(d is Control control) || !((d is TextBox) || (d is ComboBox))) return;

            // Unsubscribing before subscribing leaves at most one handler attached if the value is
            // set more than once. Setting false just leaves the handler removed.
            control.KeyDown -= Control_KeyDown;

            if ((bool)e.NewValue)
            {
                control.KeyDown += Control_KeyDown;
            }

            if (!(d is ComboBox comboBox)) return;

            comboBox.SelectionChanged -= ComboBox_SelectionChanged;

            if ((bool)e.NewValue)
            {
                comboBox.SelectionChanged += ComboBox_SelectionChanged;
            }
        }

        private static void Control_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return) return;

            UpdateSource((Control)sender);
        }

        private static void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = (ComboBox)sender;
            // The update is queued on the dispatcher at Input priority, so it runs after the
            // SelectionChanged notification returns rather than inside it.
            comboBox.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new System.Action(() => UpdateSource(comboBox)));
        }

        private static void UpdateSource(Control control)
        {
            // The ComboBox and TextBox Text properties are separate dependency properties, so the
            // binding lookup must use the one that matches the control's type.
            var property = control is ComboBox ? ComboBox.TextProperty : TextBox.TextProperty;
            var binding = control.GetBindingExpression(property);

            // If Text is not data-bound, there is no expression and nothing happens.
            binding?.UpdateSource();
        }
    }
}
