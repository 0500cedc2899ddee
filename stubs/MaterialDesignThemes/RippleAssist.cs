// Stand-in for MaterialDesignThemes' RippleAssist: the IsDisabled attached property only (no ripple is drawn).
using System.Windows;

namespace MaterialDesignThemes.Wpf
{
    public static class RippleAssist
    {
        public static readonly DependencyProperty IsDisabledProperty = DependencyProperty.RegisterAttached(
            "IsDisabled", typeof(bool), typeof(RippleAssist),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static void SetIsDisabled(DependencyObject element, bool value)
        {
            element.SetValue(IsDisabledProperty, value);
        }

        public static bool GetIsDisabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsDisabledProperty);
        }
    }
}
