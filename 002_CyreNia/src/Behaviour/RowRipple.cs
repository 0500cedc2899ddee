/*
 * Attached property that switches the MaterialDesign ripple per press. Setting SuppressOnControls
 * to true hooks PreviewMouseLeftButtonDown on the element. Each press walks from the element hit
 * up towards that element, and the result is stored in RippleAssist.IsDisabled, so the setting
 * follows the latest press.
 */
using MaterialDesignThemes.Wpf;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace CyreNia.Behaviour
{
    /// <summary>
    /// Disables the ripple on an element while a left press starts on a button, a
    /// <see cref="PopupBox"/> or a text box inside it, and enables it again otherwise.
    /// </summary>
    public static class RowRipple
    {
        public static readonly DependencyProperty SuppressOnControlsProperty =
            DependencyProperty.RegisterAttached(
                "SuppressOnControls",
                typeof(bool),
                typeof(RowRipple),
                new PropertyMetadata(false, OnSuppressOnControlsChanged));

        public static void SetSuppressOnControls(DependencyObject element, bool value)
        {
            element.SetValue(SuppressOnControlsProperty, value);
        }

        public static bool GetSuppressOnControls(DependencyObject element)
        {
            return (bool)element.GetValue(SuppressOnControlsProperty);
        }

        private static void OnSuppressOnControlsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is UIElement element))
                return;

            // Removing first means repeated true values attach the handler at most once, and a
            // false value just detaches it.
            element.PreviewMouseLeftButtonDown -= Element_PreviewMouseLeftButtonDown;
            if (true.Equals(e.NewValue))
                element.PreviewMouseLeftButtonDown += Element_PreviewMouseLeftButtonDown;
        }

        private static void Element_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is DependencyObject element))
                return;

            RippleAssist.SetIsDisabled(element, StartsOnAControl(e.OriginalSource as DependencyObject, element));
        }

        /// <summary>
        /// Stops at the row itself; a TreeViewItem met first ends the search with false, so
        /// controls inside a nested tree item do not count for the outer row.
        /// </summary>
        internal static bool StartsOnAControl(DependencyObject source, DependencyObject row)
        {
            while (source != null && source != row)
            {
                if (source is ButtonBase || source is PopupBox || source is TextBoxBase)
                    return true;

                if (source is TreeViewItem)
                    return false;

                // Falls back to the logical parent where an element has no visual parent.
                source = VisualTreeHelper.GetParent(source) ?? LogicalTreeHelper.GetParent(source);
            }

            return false;
        }
    }
}
