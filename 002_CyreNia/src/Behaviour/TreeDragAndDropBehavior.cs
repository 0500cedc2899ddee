/*
 * Blend behaviour that lets the user drag the selected ShowTreeItem within a TreeView and drop it
 * on another show's row. A successful drop asks the IDataService to move the dragged show to that
 * place. A drag starts in MouseMove once the pointer has travelled past the system drag distance
 * from the point recorded on left-button down, and the item is offered under the "Show" data
 * format. The drag handlers reject rows that are not ShowTreeItem or data lacking that format.
 * They mark the row under the pointer with a top border and scroll near the edges, while
 * itemBorder keeps the row's own border for restoring.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using CommonServiceLocator;
using CyreNia.Services;
using CyreNia.ViewModel;
using log4net;

namespace CyreNia.Behaviour
{
    public class TreeDragAndDropBehavior : Behavior<TreeView>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(TreeDragAndDropBehavior));

        /// <summary>
        /// The mouse handlers start drags from this tree and the drag handlers accept drops onto
        /// it, so the same tree is both source and target.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseLeftButtonDown;
            this.AssociatedObject.MouseMove += AssociatedObject_MouseMove;
            this.AssociatedObject.DragEnter += AssociatedObject_DragEnter;
            this.AssociatedObject.DragLeave += AssociatedObject_DragLeave;
            this.AssociatedObject.DragOver += AssociatedObject_DragOver;
            this.AssociatedObject.Drop += AssociatedObject_Drop;
        }

        /// <summary>
        /// Returns true when there is no row under the pointer or the row's DataContext is not a
        /// ShowTreeItem.
        /// </summary>
        private bool NotValid(TreeViewItem item)
        {
            if (item == null)
                return true;

            return item.DataContext as ShowTreeItem == null;
        }

        /// <summary>
        /// Holds the hovered row's original border thickness and brush so DragLeave and Drop can
        /// put them back. A single field means one row's values at a time.
        /// </summary>
        Border itemBorder = new Border();
        Pen linecolour = new Pen(Application.Current.Resources["TextBrush"] as Brush, 1);

        private void AssociatedObject_DragEnter(object sender, DragEventArgs e)
        {
            TreeViewItem item = GetTreeViewItemAt((FrameworkElement)e.OriginalSource, sender as TreeView);

            // Setting Effects to None and Handled marks this spot as not accepting the drop.
            if (NotValid(item) || !e.Data.GetFormats().Contains("Show"))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
            else
            {
                // do any scrolling
                var sv = GetScrollViewer((FrameworkElement)e.OriginalSource, sender as TreeView);
                // Each DragEnter within 30 of the top or bottom edge scrolls by 20. For example,
                // with ActualHeight 400, Y 380 is past 370 and scrolls down, and Y 25 scrolls up.
                if (sv != null)
                {
                    double tolerance = 30;
                    double verticalPos = e.GetPosition(AssociatedObject).Y;
                    if (verticalPos > AssociatedObject.ActualHeight - tolerance)
                    {
                        sv.ScrollToVerticalOffset(sv.VerticalOffset+20);
                    }
                    else if (verticalPos < tolerance)
                    {
                        sv.ScrollToVerticalOffset(sv.VerticalOffset-20);
                    }
                }
                // highlight the line
                itemBorder.BorderThickness = item.BorderThickness;
                // The row's border is saved before being replaced by a 1-thick top line in the
                // row's foreground colour, which marks the target row.
                itemBorder.BorderBrush = item.BorderBrush;
                item.BorderBrush = item.Foreground;
                item.BorderThickness = new Thickness(0,1,0,0);
            }
        }

        private void AssociatedObject_DragLeave(object sender, DragEventArgs e)
        {
            TreeViewItem item = GetTreeViewItemAt((FrameworkElement)e.OriginalSource, sender as TreeView);

            if (NotValid(item) || !e.Data.GetFormats().Contains("Show"))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
            else
            {
                // Puts back the border saved in DragEnter.
                item.BorderThickness = itemBorder.BorderThickness;
                item.BorderBrush = itemBorder.BorderBrush;
            }
        }


        private void AssociatedObject_DragOver(object sender, DragEventArgs e)
        {
            TreeViewItem item = GetTreeViewItemAt((FrameworkElement)e.OriginalSource, sender as TreeView);

            // Valid targets are left alone here, so the effect stays as the drag source allowed
            // it, which is Move.
            if (NotValid(item) || !e.Data.GetFormats().Contains("Show"))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void AssociatedObject_Drop(object sender, DragEventArgs e)
        {
            TreeViewItem item = GetTreeViewItemAt((FrameworkElement)e.OriginalSource, sender as TreeView);

            if (NotValid(item) || !e.Data.GetFormats().Contains("Show"))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
            else
            {
                // reset the borders
                item.BorderThickness = itemBorder.BorderThickness;
                // The highlight is cleared before the move, using the values saved in DragEnter.
                item.BorderBrush = itemBorder.BorderBrush;

                // do the move
                var tt = e.Data.GetData("Show") as ShowTreeItem;
                // The dragged item travels in the data object, while the target comes from the row
                // under the pointer.
                var tp = item.DataContext as ShowTreeItem;

                // not null, not dragged to same item
                if (tt == null || tp == null || object.Equals(tt.Show.Id, tp.Show.Id))
                {
                    // Dropping a show onto itself (equal Show.Id), or a payload that is not a
                    // ShowTreeItem, is rejected.
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                }
                else
                {
                    // put tt where tp is
                    var ds = ServiceLocator.Current.GetInstance<IDataService>();
                    // The data service is resolved from the service locator at drop time. ShowMove
                    // gets the target's show first and the dragged show second.
                    ds.ShowMove(tp.Show, tt.Show);

                    e.Handled = true;
                }
            }
        }

        private TreeViewItem GetTreeViewItemAt(FrameworkElement sender, TreeView treeView)
        {
            // Hit-tests the tree at the top-left corner of the event's original source, translated
            // into tree coordinates, rather than at the mouse position. It then walks up the
            // visual tree to the nearest TreeViewItem, or returns null if there is none.
            var p = sender.TranslatePoint(new Point(0, 0), treeView);

            var element = treeView.InputHitTest(p) as DependencyObject;
            while (element != null && !(element is TreeViewItem))
                element = VisualTreeHelper.GetParent(element);
            return element as TreeViewItem;
        }

        /// <summary>
        /// Same hit-test as GetTreeViewItemAt, but it stops at the first ScrollViewer found going
        /// up from the hit element.
        /// </summary>
        private ScrollViewer GetScrollViewer(FrameworkElement sender, TreeView treeView)
        {
            var p = sender.TranslatePoint(new Point(0, 0), treeView);

            var element = treeView.InputHitTest(p) as DependencyObject;
            while (element != null && !(element is ScrollViewer))
                element = VisualTreeHelper.GetParent(element);
            return element as ScrollViewer;
        }

        /// <summary>
        /// True once the pointer has moved further than the system minimum drag distance on either
        /// axis. Both points come from GetPosition(null), so they share the same reference.
        /// </summary>
        private bool IsDragStart(Point position)
        {
            return
                Math.Abs(position.X - this.startPosition.X) > SystemParameters.MinimumHorizontalDragDistance ||
                       Math.Abs(position.Y - this.startPosition.Y) > SystemParameters.MinimumVerticalDragDistance;
        }


        private Point startPosition;

        /// <summary>
        /// The tunnelling preview event records the start point even if a row handles the click
        /// itself.
        /// </summary>
        private void AssociatedObject_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startPosition = e.GetPosition(null);
        }

        /// <summary>
        /// Stops MouseMove from starting a second drag while DoDragDrop is still running.
        /// </summary>
        bool isDragging = false;

        private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
        {
            if (AssociatedObject == null)
            {
                e.Handled = false;
                return;
            }

            // What gets dragged is the tree's selected item, so a drag needs a ShowTreeItem to be
            // selected. The row under the pointer is only checked to exist.
            if (!(AssociatedObject.SelectedItem is ShowTreeItem))
            {
                e.Handled = false;
                return;
            }

            if (e.LeftButton != MouseButtonState.Pressed || isDragging ||
                !IsDragStart(e.GetPosition(null)))
            {
                e.Handled = false;
                return;
            }

            var treeViewItem = GetTreeViewItemAt((FrameworkElement)e.OriginalSource, sender as TreeView);
            if (treeViewItem == null)
            {
                e.Handled = false;
                return;
            }

            isDragging = true;

            var show = AssociatedObject.SelectedItem as ShowTreeItem;
            
            // DoDragDrop blocks until the drop completes or is cancelled, so isDragging is cleared
            // only after the whole drag ends.
            DragDrop.DoDragDrop(AssociatedObject, new DataObject("Show", show), DragDropEffects.Move);

            isDragging = false;
        }
    }
}
