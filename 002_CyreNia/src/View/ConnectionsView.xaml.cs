/*
 * Code-behind for the connections grid that turns row right-clicks and checkbox clicks into
 * actions. A right-click on a data row broadcasts a selection message through the MvvmLight
 * default messenger, and the message type depends on whether the row holds an axis or a
 * connection. A checkbox click finds the axis of its row and asks the ConnectionsViewModel held as
 * the control's DataContext to connect or disconnect that axis.
 */
namespace CyreNia.View {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using GalaSoft.MvvmLight.Messaging;
    using CyreNia.Model;
    using CyreNia.ViewModel;
    using Xceed.Wpf.DataGrid;
    using Axis = CyreNia.Model.Axis;
    using Connection = CyreNia.Model.Connection;

    /// <summary>Interaktionslogik für ConnectionsView.xaml</summary>
    public partial class ConnectionsView : UserControl {
        public ConnectionsView() {
            InitializeComponent();
        }

        /// <summary>
        /// Rows whose DataContext is neither an axis nor a connection are left unhandled, so the
        /// right-click carries on to other handlers.
        /// </summary>
        private void DataRowPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs args) {
            var dataRow = sender as DataRow;
            if (dataRow == null) {
                return;
            }

            if (dataRow.DataContext is Axis) {
                Messenger.Default.Send(new ConnectionsSelectedAxisChangedMessage(dataRow.DataContext as Axis));
                args.Handled = true;
            } else if (dataRow.DataContext is Connection) {
                Messenger.Default.Send(new ConnectionsSelectedConnectionChangedMessage(dataRow.DataContext as Connection));
                args.Handled = true;
            }
        }

        // event handler to identify a checkbox is clicked in the grid
        private void IsConnected_Click(object sender, RoutedEventArgs e) {
            if (!(sender is CheckBox checkBox)) {
                return;
            }
            var context = DataContext as ConnectionsViewModel;
            if (context == null) {
                return;
            }

            var axis = AxisOfRow(checkBox);
            if (axis == null) {
                return;
            }

            // Both an unchecked and an indeterminate (null) state lead to Disconnect.
            if (checkBox.IsChecked == true) {
                context.Connect(axis);
            } else {
                context.Disconnect(axis);
            }
        }

        private static Axis AxisOfRow(DependencyObject cell) {
            DependencyObject parent = cell;
            // Walks up the visual tree from the checkbox until it reaches the enclosing grid row,
            // or passes the root and ends with null.
            while (parent != null && !(parent is Row)) {
                parent = VisualTreeHelper.GetParent(parent);
            }
            var row = parent as Row;
            if (row?.DataContext is Axis axis) {
                return axis;
            }
            // fallback: read DataContext directly off the clicked control
            return (cell as FrameworkElement)?.DataContext as Axis;
        }
    }
}
