/*
 * Links connection rows of an Xceed grid to axes by drag and drop, mirroring
 * AxesGridDragAndDropBehaviour. A left press stores the start point, and moving past the system
 * drag distance starts a Link drag that carries the selected Connection under the format
 * "Connection". Dropped data is accepted only as "Axis" over a row whose Connection has no axis
 * yet. The target row is highlighted while hovered, and on drop the axis and that row's serial
 * number go to IConnectionService.AddConnectionInfo, the same call the axes grid makes.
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
    public class ConnectionsGridDragAndDropBehavior : System.Windows.Interactivity.Behavior<DataGridControl>
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Guards the blocking DoDragDrop call so no nested drag can start from moves raised while
        /// it runs.
        /// </summary>
        private bool isDragging;
        private Point startPosition;

        private Brush brush = Brushes.White;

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
            // Window-relative, matching the reference used by IsDragStart in MouseMove.
            startPosition = e.GetPosition(null);
        }

        private void AssociatedObject_DragEnter(object sender, DragEventArgs e)
        {
            DataRow row = GetGridRowAt(e.OriginalSource as FrameworkElement, sender as DataGridControl);
            // Wrong format or an unusable row shows the no-drop cursor and leaves the row
            // unhighlighted.
            if (!e.Data.GetFormats().Contains("Axis") || NotValid(row))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            // highlight grid row
            foreach (Cell cell in row.Cells)
            {
                Control ctrl = cell;
                // The row's selection brushes go onto every cell, so the target looks selected
                // while the grid's selection stays unchanged.
                ctrl.Background = row.SelectionBackground;
                ctrl.Foreground = row.SelectionForeground;
            }
        }

        private void AssociatedObject_DragOver(object sender, DragEventArgs e)
        {
            DataRow row = GetGridRowAt(e.OriginalSource as FrameworkElement, sender as DataGridControl);
            if (!e.Data.GetFormats().Contains("Axis") || NotValid(row))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }
        }

        private void AssociatedObject_DragLeave(object sender, DragEventArgs e)
        {
            DataRow row = GetGridRowAt(e.OriginalSource as FrameworkElement, sender as DataGridControl);
            if (!e.Data.GetFormats().Contains("Axis") || NotValid(row))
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
            if (!e.Data.GetFormats().Contains("Axis") || NotValid(row))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            Connection con = row.DataContext as Connection;
            Axis axis = e.Data.GetData("Axis") as Axis;
            // The row already passed NotValid, so here it is mainly the dropped entry that may
            // fail to cast to Axis.
            if (con == null || axis == null)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            IConnectionService connectionService = ServiceLocator.Current.GetInstance<IConnectionService>();
            // The serial number comes from the target row here, while the axis is the one being
            // dragged.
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
            // With nothing selected there is no Connection to carry, so no drag is started.
            if (AssociatedObject == null || AssociatedObject.SelectedItem == null)
                return;

            DataRow row = GetGridRowAt(e.OriginalSource as FrameworkElement, sender as DataGridControl);
            // Only a connection row without an axis can start a drag.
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


            // The call returns only once the drag ends, so AllowDrop stays off and isDragging
            // stays on for its whole length.
            DragDrop.DoDragDrop(AssociatedObject, new DataObject("Connection", AssociatedObject.SelectedItem as Connection), DragDropEffects.Link);

            // Naive, but important resource management.
            AssociatedObject.AllowDrop = true;

            isDragging = false;
        }

        /// <summary>
        /// True for a null row, a row without a Connection, or a connection that already has an
        /// axis; both the drag source and the drop target must pass it.
        /// </summary>
        private bool NotValid(DataRow item)
        {
            if (item == null)
                return true;

            Connection con = item.DataContext as Connection;

            return con == null || con.HasAxis;
        }

        /// <summary>
        /// Hit-tests the grid at the source element's top-left corner and climbs the visual tree to
        /// the nearest DataRow, or returns null when there is none.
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
        /// A move larger than the system minimum on either axis counts; with a minimum of 4, a
        /// shift of 5 pixels in X alone is enough.
        /// </summary>
        private bool IsDragStart(Point position)
        {
            return Math.Abs(position.X - startPosition.X) > SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(position.Y - startPosition.Y) > SystemParameters.MinimumVerticalDragDistance;
        }
    }
}
