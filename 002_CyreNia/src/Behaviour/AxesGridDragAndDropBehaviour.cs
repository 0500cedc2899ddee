/*
 * Links axis rows of an Xceed grid to connections by drag and drop. A left press records a start
 * point, and once the pointer passes the system drag distance, MouseMove starts a Link drag that
 * carries the selected Axis under the format "Axis". As a drop target, the grid accepts only
 * "Connection" data over a row whose Axis has no connection info yet. It highlights that row while
 * it is hovered, and on drop it passes the axis and the connection's serial number to
 * IConnectionService.AddConnectionInfo. ConnectionsGridDragAndDropBehavior does the same with the
 * formats swapped.
 */
using log4net;
using CommonServiceLocator;
using CyreNia.Model;
using CyreNia.Services;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Xceed.Wpf.DataGrid;

namespace CyreNia.Behaviour
{
    public class AxesGridDragAndDropBehaviour : System.Windows.Interactivity.Behavior<DataGridControl>
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set only while the blocking DoDragDrop call in MouseMove runs, so mouse moves raised
        /// during the drag cannot start a second one.
        /// </summary>
        private bool isDragging;
        private Point startPosition;

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseMove += AssociatedObject_MouseMove;
            AssociatedObject.DragEnter += AssociatedObject_DragEnter;
            AssociatedObject.DragLeave += AssociatedObject_DragLeave;
            AssociatedObject.DragOver += AssociatedObject_DragOver;
            AssociatedObject.Drop += AssociatedObject_Drop;
            AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseLeftButtonDown;
        }

        private void AssociatedObject_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Taken relative to the window root, the same reference MouseMove passes to
            // IsDragStart, so the two points compare directly.
            startPosition = e.GetPosition(null);
        }

        private void AssociatedObject_DragEnter(object sender, DragEventArgs e)
        {
            DataRow row = GetGridRowAt(e.OriginalSource as FrameworkElement, sender as DataGridControl);
            // Shows the no-drop effect and stops further handling when the payload is not a
            // connection, or when the hovered row is missing, holds no Axis or already has
            // connection info; such a row stays unhighlighted.
            if (!e.Data.GetFormats().Contains("Connection") || NotValid(row))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            // highlight grid row
            foreach (Cell cell in row.Cells)
            {
                Control ctrl = cell;
                ctrl.Background = row.SelectionBackground;
                ctrl.Foreground = row.SelectionForeground;
            }
        }

        private void AssociatedObject_DragOver(object sender, DragEventArgs e)
        {
            DataRow row = GetGridRowAt(e.OriginalSource as FrameworkElement, sender as DataGridControl);
            if (!e.Data.GetFormats().Contains("Connection") || NotValid(row))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void AssociatedObject_DragLeave(object sender, DragEventArgs e)
        {
            DataRow row = GetGridRowAt(e.OriginalSource as FrameworkElement, sender as DataGridControl);
            if (!e.Data.GetFormats().Contains("Connection") || NotValid(row))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            // Unhighlight grid row
            foreach (Cell cell in row.Cells)
            {
                Control ctrl = cell;
                ctrl.Background = row.Background;
                ctrl.Foreground = row.Foreground;
            }
        }

        private void AssociatedObject_Drop(object sender, DragEventArgs e)
        {
            DataRow row = GetGridRowAt(e.OriginalSource as FrameworkElement, sender as DataGridControl);
            if (!e.Data.GetFormats().Contains("Connection") || NotValid(row))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            Axis axis = row.DataContext as Axis;
            Connection con = e.Data.GetData("Connection") as Connection;
            // NotValid already guarantees an Axis on the row, so this mainly catches a
            // "Connection" entry that is not a Connection object.
            if (axis == null || con == null)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            IConnectionService connectionService = ServiceLocator.Current.GetInstance<IConnectionService>();
            // Records the link between the target axis and the dragged connection, identified by
            // its serial number.
            connectionService.AddConnectionInfo(axis, con.SerialNo);

            // Unhighlight grid row
            foreach (Cell cell in row.Cells)
            {
                Control ctrl = cell;
                ctrl.Background = row.Background;
                ctrl.Foreground = row.Foreground;
            }
            e.Handled = true;
        }

        private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
        {
            if (AssociatedObject == null || AssociatedObject.SelectedItem == null)
            {
                e.Handled = false;
                return;
            }

            DataRow row = GetGridRowAt(e.OriginalSource as FrameworkElement, sender as DataGridControl);
            // A drag starts only while the pointer is over an axis row without connection info,
            // but the item carried is the grid's SelectedItem.
            if (NotValid(row))
                return;

            // Initiate dragging given conditions are met
            if (e.LeftButton != MouseButtonState.Pressed || isDragging ||
                !IsDragStart(e.GetPosition(null)))
            {
                return;
            }


            isDragging = true;

            // Naive, but important resource management.
            AssociatedObject.AllowDrop = false;


            // DoDragDrop blocks until the drop completes or is cancelled, so the AllowDrop and
            // isDragging changes around it last for the whole drag and the grid is no target for
            // its own drag.
            DragDrop.DoDragDrop(AssociatedObject, new DataObject("Axis", AssociatedObject.SelectedItem as Axis), DragDropEffects.Link);

            // Naive, but important resource management.
            AssociatedObject.AllowDrop = true;

            isDragging = false;
        }

        /// <summary>
        /// True for a null row, a row whose DataContext is not an Axis, or an axis that already has
        /// connection info; the same test guards both dragging from a row and dropping onto it.
        /// </summary>
        private bool NotValid(DataRow item)
        {
            if (item == null)
                return true;

            Axis axis = item.DataContext as Axis;

            return axis == null || axis.HasConnectionInfo;
        }

        /// <summary>
        /// Maps the top-left corner of the event's source element into grid coordinates, hit-tests
        /// the grid at that point and walks up the visual tree to the enclosing DataRow, returning
        /// null when no row contains the point.
        /// </summary>
        private DataRow GetGridRowAt(FrameworkElement sender, DataGridControl grid)
        {
            Point point = sender.TranslatePoint(new Point(0, 0), grid);
            DependencyObject obj = grid.InputHitTest(point) as DependencyObject;
            while (obj != null && !(obj is DataRow))
                obj = VisualTreeHelper.GetParent(obj);

            return obj as DataRow;
        }


        /// <summary>
        /// True once the pointer moves further than the system minimum on either axis; with a
        /// minimum of 4, moving from (100, 100) to (103, 102) is no drag start, while (105, 100)
        /// is.
        /// </summary>
        private bool IsDragStart(Point position)
        {
            return Math.Abs(position.X - startPosition.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(position.Y - startPosition.Y) > SystemParameters.MinimumVerticalDragDistance;
        }
    }
}
