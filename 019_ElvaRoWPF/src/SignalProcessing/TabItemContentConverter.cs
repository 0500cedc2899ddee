/*
 * Moves content between tabs. Converting the tab at index 6 takes the first child out of every
 * other tab's Grid and returns a new StackPanel holding them. Converting any other tab returns
 * null, after handing the last tab's StackPanel children back to the Grids of tabs 0, 1, 2 in
 * order.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
namespace ElvaRo.WPF.SignalProcessing
{
	internal class TabItemContentConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			TabItem tabItem = values[0] as TabItem;
			if (tabItem != null)
			{
				TabControl tabControl = LogicalTreeHelper.GetParent(tabItem) as TabControl;
				if (tabControl != null)
				{
					// The TabControl needs at least seven items, or this index throws.
					if (tabItem == tabControl.Items[6])
					{
						StackPanel stackPanel = new StackPanel();
						foreach (TabItem item in tabControl.Items)
						{
							if (item != tabItem)
							{
								Grid grid = item.Content as Grid;
								if (grid != null)
								{
									UIElement uIElement = grid.Children[0];
									grid.Children.Remove(uIElement);
									stackPanel.Children.Add(uIElement);
								}
							}
						}
						return stackPanel;
					}
					StackPanel stackPanel2 = (tabControl.Items[tabControl.Items.Count - 1] as TabItem).Content as StackPanel;
					if (stackPanel2 != null)
					{
						int count = stackPanel2.Children.Count;
						if (count > 0)
						{
							// Index 0 is read each time because each RemoveAt shifts the rest
							// down, so child i ends up in tab i.
							for (int i = 0; i < count; i++)
							{
								UIElement uIElement2 = stackPanel2.Children[0];
								stackPanel2.Children.RemoveAt(0);
								((tabControl.Items[i] as TabItem).Content as Grid).Children.Add(uIElement2);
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
