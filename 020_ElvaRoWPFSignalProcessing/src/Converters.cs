namespace ElvaRo.WPF.SignalProcessing
{
  using System;
  using System.Windows.Data;
  using System.Globalization;
  using System.Windows.Controls;
  using System.Windows;

  /// <summary>
  /// Converter that inverses the boolean value.
  /// </summary>
  [ValueConversion(typeof(bool), typeof(bool))]
  public class InverseBooleanConverter : IValueConverter
  {
    /// <summary>Inverses a boolean value.</summary>        
    /// <param name="value">The boolean value to be inversed.</param>
    /// <param name="targetType">Target type.</param>
    /// <param name="parameter">Optional parameter (not used).</param>
    /// <param name="culture">Culture.</param>
    /// <returns>The inversed boolean value.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Values that are not bool, including null, pass through unchanged.
      if (value is bool)
      {
        return !(bool)value;
      }

      return value;
    }

    /// <summary>Does nothing.</summary>        
    /// <param name="value">Does nothing.</param>
    /// <param name="targetType">Does nothing.</param>
    /// <param name="parameter">Does nothing.</param>
    /// <param name="culture">Does nothing.</param>
    /// <exception cref="NotSupportedException">Does nothing.</exception>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }


  /// <summary>
  /// Multi convertor with which we can present only selected item in some StackPanel.
  /// </summary>
  internal class TabItemContentConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // Any value that is not a TabItem, or a tab with no TabControl parent, yields null.
      TabItem item = values[0] as TabItem;

      if (item != null)
      {
        TabControl tc = LogicalTreeHelper.GetParent(item) as TabControl;

        if (tc != null)
        { // Handle Chart examples
          // A UIElement can have only one parent. The first child of each other tab's Grid is
          // therefore moved, not copied, into the new panel. Each such Grid must have at least one
          // child.
          if (item == tc.Items[6])
          {
            // Create a stackpanel that holds the content from all items.
            // This ensures all examples are rendered and running at all times
            // but only one gets visualized at a time.
            StackPanel panel = new StackPanel();

            foreach (TabItem ti in tc.Items)
            {
              if (ti != item)
              {
                Grid g = ti.Content as Grid;

                if (g != null)
                {
                  UIElement child = g.Children[0];
                  g.Children.Remove(child);
                  panel.Children.Add(child);
                }
              }
            }
            return panel;
          }
          else
          {// Handle Data Access Examples
            // Moves the children back from the last tab's StackPanel. Index 0 is always taken, so
            // the i-th child goes to tab i. Tab i's content must be a Grid.
            StackPanel itemPanel = (tc.Items[tc.Items.Count - 1] as TabItem).Content as StackPanel;
            if (itemPanel != null)
            {
              int count = itemPanel.Children.Count;
              if (count > 0)
              {
                // Regresh current UI element
                for (int i = 0; i < count; i++)
                {
                  UIElement child = itemPanel.Children[0];
                  itemPanel.Children.RemoveAt(0);
                  ((tc.Items[i] as TabItem).Content as Grid).Children.Add(child);
                }
              }
            }
          }
        }
      }
      return null;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
