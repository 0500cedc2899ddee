// Stand-in for Xceed.Wpf.Toolkit.DateTimePicker (not served): the members that 009 DataViewer calls.
// A text box that shows Value and raises ValueChanged when Value changes.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
  public class DateTimePicker : TextBox
  {
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
      nameof(Value), typeof(DateTime?), typeof(DateTimePicker),
      new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

    public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
      nameof(ValueChanged), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(DateTimePicker));

    public DateTime? Value
    {
      get { return (DateTime?)GetValue(ValueProperty); }
      set { SetValue(ValueProperty, value); }
    }

    public event RoutedPropertyChangedEventHandler<object> ValueChanged
    {
      add { AddHandler(ValueChangedEvent, value); }
      remove { RemoveHandler(ValueChangedEvent, value); }
    }

    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      DateTimePicker picker = (DateTimePicker)d;
      picker.Text = picker.Value.HasValue ? picker.Value.Value.ToString("G", CultureInfo.CurrentCulture) : "";
      picker.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
    }

    protected override void OnLostFocus(RoutedEventArgs e)
    {
      base.OnLostFocus(e);
      if (string.IsNullOrWhiteSpace(Text)) Value = null;
      else if (DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime parsed)) Value = parsed;
    }
  }
}
