/*
 * Handles drag-and-drop regrouping and reordering of UHPCFile entries in a grouped WPF ListView,
 * along with each group's name, color, collapsed flag and inline renaming. A left-button press
 * records the start point and which files would travel. A move past the system drag threshold
 * packs them into a DataObject (a List<UHPCFile> for several files, a single UHPCFile otherwise)
 * and starts DoDragDrop. Drop handlers on items, group headers and a new-group target rewrite each
 * file's FileModel.GroupID, GroupName and SortOrder. RefreshFileListGrouping then reapplies live
 * sorting on the "GroupedFileList" CollectionViewSource and restores collapsed expanders. Names,
 * colors and collapsed flags live in three dictionaries keyed by group ID, and a refresh purges
 * names whose ID no file uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using UHPC_Plot.Services;
using UHPC_Plot.UHPC_File;

namespace UHPC_Plot.Utils
{
    /// <summary>
    /// The mouse handlers share drag state through _dragStartPoint and _draggedFiles, and the
    /// DragOver, DragLeave and Drop handlers share _lastTarget, so one instance must serve all the
    /// items of one list.
    /// </summary>
    public class GroupingUtils
    {
        /// <summary>
        /// The list whose SelectedItems decide what a drag carries and whose visual tree is
        /// searched for Expanders when collapsed states are restored.
        /// </summary>
        private readonly ListView _fileListView;
        /// <summary>
        /// The item currently showing the drop indicator. DragLeave and Drop clear it, and DragOver
        /// switches off the previous item when the pointer reaches a different one.
        /// </summary>
        private UHPCFile _lastTarget;
        /// <summary>
        /// Window-independent position (GetPosition(null)) of the last left-button press, compared
        /// with later positions to tell a click from a drag.
        /// </summary>
        private Point _dragStartPoint;
        /// <summary>
        /// Files captured at mouse-down for a possible drag. Null after a press inside a CheckBox
        /// or color picker, or on an item without a file, and reset after a drag or a button
        /// release.
        /// </summary>
        private List<UHPCFile> _draggedFiles;
        /// <summary>
        /// Maps a group ID to its display name. Entries are added as "Group N" on drops, read from
        /// file models by InitializeDefaultGroupColors, and removed by CleanupEmptyGroups once no
        /// file uses the ID.
        /// </summary>
        private Dictionary<int, string> _groupNames = new Dictionary<int, string>();
        /// <summary>
        /// Maps a group ID to true when the user collapsed that group's Expander; read after each
        /// refresh so that regenerated expanders are marked again.
        /// </summary>
        private Dictionary<int, bool> _groupCollapsedState = new Dictionary<int, bool>();
        /// <summary>
        /// Maps a group ID to its header color. A missing entry makes GetGroupColor return gray,
        /// and the first drop into a group without a color seeds it from the first dragged file.
        /// </summary>
        private Dictionary<int, Color> _groupColors = new Dictionary<int, Color>();

        public GroupingUtils(ListView fileListView)
        {
            _fileListView = fileListView;
        }

        /// <summary>
        /// These properties return the live dictionaries, not copies, so a caller that edits them
        /// skips the file-model updates done by SetGroupName and SetGroupColor.
        /// </summary>
        public Dictionary<int, string> GroupNames => _groupNames;
        public Dictionary<int, bool> GroupCollapsedState => _groupCollapsedState;
        public Dictionary<int, Color> GroupColors => _groupColors;

        /// <summary>
        /// Decides at press time what a drag would carry. A press inside a CheckBox, or inside an
        /// element whose runtime type is named CustomColorPicker, cancels the capture so those
        /// controls keep their own click behaviour. Pressing an already selected item captures the
        /// whole selection. Pressing an unselected item captures only that item.
        /// </summary>
        public void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Stored before any early return, so even a press on a CheckBox moves the
                // reference point used by MouseMove.
                _dragStartPoint = e.GetPosition(null);

                DependencyObject originalSource = e.OriginalSource as DependencyObject;
                // The walk climbs from the clicked element up to the ListViewItem that raised the
                // event, so only elements inside this item are tested.
                while (originalSource != null && originalSource != sender)
                {
                    if (originalSource is System.Windows.Controls.CheckBox)
                    {
                        _draggedFiles = null;
                        return;
                    }

                    // Only the simple type name is compared, so only an element whose class is
                    // named exactly CustomColorPicker is excluded.
                    if (originalSource.GetType().Name == "CustomColorPicker")
                    {
                        _draggedFiles = null;
                        return;
                    }

                    originalSource = System.Windows.Media.VisualTreeHelper.GetParent(originalSource);
                }

                UHPCFile draggedFile = null;
                ListViewItem listViewItem = sender as ListViewItem;
                if (listViewItem != null)
                {
                    UHPCFile file = listViewItem.DataContext as UHPCFile;
                    if (file != null)
                    {
                        draggedFile = file;
                    }
                }

                // Example: three files are selected and the press lands on one of them with no
                // modifier key. All three are captured and the event is marked handled.
                if (draggedFile != null && _fileListView.SelectedItems.Contains(draggedFile) && _fileListView.SelectedItems.Count > 0)
                {
                    _draggedFiles = _fileListView.SelectedItems.Cast<UHPCFile>().ToList();

                    bool isCtrl = System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl);
                    bool isShift = System.Windows.Input.Keyboard.IsKeyDown(Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightShift);

                    // Marking the preview handled keeps the ListView from reducing the selection
                    // to the pressed item before a drag can begin. If no drag follows, the
                    // mouse-up handler applies that reduction itself. With Ctrl or Shift, normal
                    // multi-select handling runs.
                    if (!isCtrl && !isShift)
                    {
                        e.Handled = true;
                    }
                }
                else if (draggedFile != null)
                {
                    // An unselected item drags alone. The event is not handled here, so the
                    // ListView selects it as usual.
                    _draggedFiles = new List<UHPCFile> { draggedFile };
                }
                else
                {
                    _draggedFiles = null;
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(ListViewItem_PreviewMouseLeftButtonDown), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Completes a press that never became a drag. If the pointer stayed within both
        /// thresholds, and several files had been captured with no modifier key held, the selection
        /// shrinks to the released item, which is the change held back at mouse-down. The captured
        /// files are cleared on every path that does not throw.
        /// </summary>
        public void ListViewItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ListViewItem listViewItem = sender as ListViewItem;
                if (listViewItem != null)
                {
                    UHPCFile file = listViewItem.DataContext as UHPCFile;
                    if (file != null)
                    {
                        Point dragEndPoint = e.GetPosition(null);
                        // Example: a press at (100,50) and a release at (102,51) give a distance
                        // of (-2,-1). With thresholds of 4 pixels, both absolute values fall below
                        // them and the release counts as a click.
                        Vector dragDistance = _dragStartPoint - dragEndPoint;

                        if (Math.Abs(dragDistance.X) < SystemParameters.MinimumHorizontalDragDistance &&
                            Math.Abs(dragDistance.Y) < SystemParameters.MinimumVerticalDragDistance)
                        {
                            if (_draggedFiles != null && _draggedFiles.Count > 1)
                            {
                                bool isCtrl = System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl);
                                bool isShift = System.Windows.Input.Keyboard.IsKeyDown(Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightShift);

                                if (!isCtrl && !isShift)
                                {
                                    // Clear then Add leaves exactly the released file selected.
                                    _fileListView.SelectedItems.Clear();
                                    _fileListView.SelectedItems.Add(file);
                                }
                            }
                        }
                    }
                }

                _draggedFiles = null;
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(ListViewItem_PreviewMouseLeftButtonUp), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Starts the drag once the left button is held and the pointer has moved far enough from
        /// the press point on either axis. DoDragDrop blocks until the drop ends, and the captured
        /// files are cleared afterwards so a later move cannot reuse them.
        /// </summary>
        public void ListViewItem_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (e.LeftButton != MouseButtonState.Pressed)
                    return;

                Point currentPoint = e.GetPosition(null);
                Vector dragDistance = _dragStartPoint - currentPoint;

                // A move is ignored only while both axes stay under their thresholds; going far
                // enough on one axis alone starts the drag.
                if (Math.Abs(dragDistance.X) < SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(dragDistance.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    return;
                }

                ListViewItem listViewItem = sender as ListViewItem;
                if (listViewItem != null)
                {
                    UHPCFile file = listViewItem.DataContext as UHPCFile;
                    if (file != null)
                    {
                        DataObject dataObject = new DataObject();

                        // The drop handlers tell the two cases apart by data format: a list for
                        // multi-file drags and a single UHPCFile otherwise. Each drag carries only
                        // one of the two formats.
                        if (_draggedFiles != null && _draggedFiles.Count > 1)
                        {
                            dataObject.SetData(typeof(List<UHPCFile>), _draggedFiles);
                        }
                        else if (_draggedFiles != null && _draggedFiles.Count == 1)
                        {
                            dataObject.SetData(typeof(UHPCFile), _draggedFiles[0]);
                        }
                        else
                        {
                            // Fallback when mouse-down captured nothing: the item raising the move
                            // is dragged alone.
                            dataObject.SetData(typeof(UHPCFile), file);
                        }

                        // Only Move is offered, which matches the Move effect that every DragOver
                        // handler here reports.
                        DragDrop.DoDragDrop(listViewItem, dataObject, System.Windows.DragDropEffects.Move);

                        _draggedFiles = null;
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(ListViewItem_MouseMove), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// A drop on a file item places the dragged files next to that item within the item's
        /// group. A drop on the upper half inserts before it and a drop on the lower half inserts
        /// after it, the same midpoint the indicator uses in DragOver. A single file dropped on
        /// itself is ignored.
        /// </summary>
        public void ListViewItem_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // The indicator is cleared first, so it disappears even when the drop is then
                // ignored.
                if (_lastTarget != null)
                {
                    _lastTarget.IsBeingDraggedOver = false;
                    _lastTarget.IsDropTargetAbove = false;
                    _lastTarget = null;
                }

                ListViewItem listViewItem = sender as ListViewItem;
                if (listViewItem == null)
                    return;

                UHPCFile target = listViewItem.DataContext as UHPCFile;
                if (target == null)
                    return;

                Point position = e.GetPosition(listViewItem);
                // The >= sends a pointer exactly at the midpoint to the "after" side; DragOver's <
                // puts the same point below, so the two agree.
                bool insertAfter = position.Y >= listViewItem.ActualHeight / 2;

                if (e.Data.GetData(typeof(List<UHPCFile>)) is List<UHPCFile> draggedFiles && draggedFiles.Count > 0)
                {
                    // The distinct source group IDs are passed on so that every group the files
                    // left can be renumbered.
                    List<int> oldGroupIDs = draggedFiles.Select(f => f.FileModel.GroupID).Distinct().ToList();
                    InsertFilesAtPosition(draggedFiles, target, insertAfter, oldGroupIDs);
                    RefreshFileListGrouping();
                }
                else if (e.Data.GetData(typeof(UHPCFile)) is UHPCFile draggedFile && draggedFile != target)
                {
                    int oldGroupID = draggedFile.FileModel.GroupID;
                    List<int> oldGroupIDs = new List<int> { oldGroupID };
                    InsertFilesAtPosition(new List<UHPCFile> { draggedFile }, target, insertAfter, oldGroupIDs);
                    RefreshFileListGrouping();
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(ListViewItem_Drop), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Rebuilds the target group's order with the dragged files spliced in at the target's
        /// position, then numbers SortOrder 0..n-1 across the whole group. Removing the dragged
        /// files first stops same-group files from appearing twice and makes target's index reflect
        /// their absence. Example: the order is A,B,C,D and D is dropped on B's lower half.
        /// Removing D gives A,B,C, B sits at index 1, insertAfter makes it 2, and the result is
        /// A,B,D,C with orders 0..3.
        /// </summary>
        private void InsertFilesAtPosition(List<UHPCFile> filesToInsert, UHPCFile target, bool insertAfter, List<int> oldGroupIDs)
        {
            int targetGroupID = target.FileModel.GroupID;

            // Ordered by the stored SortOrder rather than by view position, so the splice keeps
            // the group's saved sequence.
            var targetGroupFiles = MainWindow.UHPCFileList
                .Where(f => f.FileModel.GroupID == targetGroupID)
                .OrderBy(f => f.FileModel.SortOrder)
                .ToList();

            foreach (var file in filesToInsert)
            {
                targetGroupFiles.Remove(file);
            }

            int insertIndex = targetGroupFiles.IndexOf(target);
            // The index is -1 only when target was itself among the moved files. The block then
            // goes to the group's start, or after the first remaining file when insertAfter is
            // set.
            if (insertIndex < 0) insertIndex = 0;
            if (insertAfter) insertIndex++;

            targetGroupFiles.InsertRange(insertIndex, filesToInsert);

            for (int i = 0; i < targetGroupFiles.Count; i++)
            {
                // Assigning GroupID to every entry is what moves files from other groups into the
                // target group; it also writes the current name to each file.
                targetGroupFiles[i].FileModel.GroupID = targetGroupID;
                targetGroupFiles[i].FileModel.GroupName = GetGroupName(targetGroupID);
                targetGroupFiles[i].FileModel.SortOrder = i;
            }

            // Each source group other than the target has lost members, so its remaining files are
            // renumbered to close the gaps.
            foreach (int oldGroupID in oldGroupIDs)
            {
                if (oldGroupID != targetGroupID)
                {
                    UpdateSortOrder(oldGroupID);
                }
            }
        }

        /// <summary>
        /// Accepts only the two formats produced by the item drag and draws the insertion indicator
        /// on the hovered item: IsDropTargetAbove is true in the item's upper half. The event is
        /// marked handled before the item checks, so the effect also applies when the sender holds
        /// no file.
        /// </summary>
        public void ListViewItem_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Data.GetDataPresent(typeof(UHPCFile)) || e.Data.GetDataPresent(typeof(List<UHPCFile>)))
                {
                    e.Effects = System.Windows.DragDropEffects.Move;
                }
                else
                {
                    e.Effects = System.Windows.DragDropEffects.None;
                }
                e.Handled = true;

                ListViewItem listViewItem = sender as ListViewItem;
                if (listViewItem == null)
                    return;

                UHPCFile target = listViewItem.DataContext as UHPCFile;
                if (target == null)
                    return;

                // Moving onto another item turns off the previous item's indicator before the new
                // one is lit.
                if (_lastTarget != null && _lastTarget != target)
                {
                    _lastTarget.IsBeingDraggedOver = false;
                    _lastTarget.IsDropTargetAbove = false;
                }

                Point position = e.GetPosition(listViewItem);
                // Example: an item 24 pixels tall has its midpoint at 12. A pointer at Y=11 shows
                // the indicator above, and Y=12 or more shows it below, which matches where Drop
                // inserts.
                bool showAbove = position.Y < listViewItem.ActualHeight / 2;

                target.IsDropTargetAbove = showAbove;
                target.IsBeingDraggedOver = true;
                _lastTarget = target;
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(ListViewItem_DragOver), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Leaving an item clears the indicator; the next DragOver on another item lights it again.
        /// </summary>
        public void ListViewItem_DragLeave(object sender, DragEventArgs e)
        {
            try
            {
                if (_lastTarget != null)
                {
                    _lastTarget.IsBeingDraggedOver = false;
                    _lastTarget.IsDropTargetAbove = false;
                    _lastTarget = null;
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(ListViewItem_DragLeave), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// A drop on a group header moves the dragged files into that group without picking a
        /// position. Their place comes from UpdateSortOrder, which numbers each affected group in
        /// the view's current order. The group ID is parsed from the CollectionViewGroup's name,
        /// and a name that is not numeric ends the drop.
        /// </summary>
        public void GroupHeader_Drop(object sender, DragEventArgs e)
        {
            try
            {
                Border border = sender as Border;
                if (border == null)
                    return;

                CollectionViewGroup group = border.DataContext as CollectionViewGroup;
                if (group == null)
                    return;

                if (!int.TryParse(group.Name.ToString(), out int targetGroupID))
                    return;

                // A default name is registered so that CleanupEmptyGroups and GetGroupName both
                // see this group.
                if (!_groupNames.ContainsKey(targetGroupID))
                {
                    _groupNames[targetGroupID] = $"Group {targetGroupID}";
                }

                if (e.Data.GetData(typeof(List<UHPCFile>)) is List<UHPCFile> draggedFiles && draggedFiles.Count > 0)
                {
                    List<int> oldGroupIDs = new List<int>();

                    if (draggedFiles.Count > 0)
                    {
                        var firstFile = draggedFiles[0];
                        // A group keeps its existing color; only a group without a color takes the
                        // first dragged file's color.
                        EnsureGroupHasDefaultColor(targetGroupID, firstFile.getColor());
                    }

                    oldGroupIDs = draggedFiles.Select(f => f.FileModel.GroupID).Distinct().ToList();
                    // The target group is added because it gained members and needs renumbering
                    // too. If the target also appears among the source groups, it is simply
                    // renumbered twice with the same result.
                    oldGroupIDs.Add(targetGroupID);

                    foreach (var file in draggedFiles)
                    {
                        file.FileModel.GroupID = targetGroupID;
                        file.FileModel.GroupName = GetGroupName(targetGroupID);
                    }

                    UpdateSortOrder(oldGroupIDs.ToArray());
                    RefreshFileListGrouping();
                }
                else if (e.Data.GetData(typeof(UHPCFile)) is UHPCFile draggedFile)
                {
                    EnsureGroupHasDefaultColor(targetGroupID, draggedFile.getColor());

                    int oldGroupID = draggedFile.FileModel.GroupID;
                    draggedFile.FileModel.GroupID = targetGroupID;
                    draggedFile.FileModel.GroupName = GetGroupName(targetGroupID);

                    // A drop on the file's own group header only renumbers that group.
                    if (oldGroupID == targetGroupID)
                    {
                        UpdateSortOrder(targetGroupID);
                    }
                    else
                    {
                        UpdateSortOrder(oldGroupID, targetGroupID);
                    }

                    RefreshFileListGrouping();
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(GroupHeader_Drop), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Header targets accept the same two formats as item targets and refuse everything else.
        /// </summary>
        public void GroupHeader_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Data.GetDataPresent(typeof(UHPCFile)) || e.Data.GetDataPresent(typeof(List<UHPCFile>)))
                {
                    e.Effects = System.Windows.DragDropEffects.Move;
                }
                else
                {
                    e.Effects = System.Windows.DragDropEffects.None;
                }
                e.Handled = true;
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(GroupHeader_DragOver), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Creates a group whose ID is one more than the highest GroupID of any loaded file, then
        /// moves the dragged files into it. Example: files in groups 1, 2 and 5 give a new ID of 6
        /// named "Group 6". When every ID is 0 or below, the new ID is 1.
        /// </summary>
        public void CreateNewGroup_Drop(object sender, DragEventArgs e)
        {
            try
            {
                int maxGroupID = 0;
                foreach (var file in MainWindow.UHPCFileList)
                {
                    if (file.FileModel.GroupID > maxGroupID)
                        maxGroupID = file.FileModel.GroupID;
                }

                int newGroupID = maxGroupID + 1;
                string newGroupName = $"Group {newGroupID}";

                // If a name is already stored for this ID it is kept; otherwise the default name
                // is stored.
                if (!_groupNames.ContainsKey(newGroupID))
                {
                    _groupNames[newGroupID] = newGroupName;
                }

                if (e.Data.GetData(typeof(List<UHPCFile>)) is List<UHPCFile> draggedFiles && draggedFiles.Count > 0)
                {
                    List<int> oldGroupIDs = new List<int>();

                    if (draggedFiles.Count > 0)
                    {
                        var firstFile = draggedFiles[0];
                        EnsureGroupHasDefaultColor(newGroupID, firstFile.getColor());
                    }

                    oldGroupIDs = draggedFiles.Select(f => f.FileModel.GroupID).Distinct().ToList();
                    oldGroupIDs.Add(newGroupID);

                    foreach (var file in draggedFiles)
                    {
                        file.FileModel.GroupID = newGroupID;
                        file.FileModel.GroupName = GetGroupName(newGroupID);
                    }

                    // Numbers every source group and the new group in the view's current order.
                    UpdateSortOrder(oldGroupIDs.ToArray());
                    RefreshFileListGrouping();
                    // Returning here skips the ResetZoomForGroupStatistics call below. That call
                    // runs after a single-file drop and after a drop carrying neither format.
                    return;
                }
                else if (e.Data.GetData(typeof(UHPCFile)) is UHPCFile draggedFile)
                {
                    EnsureGroupHasDefaultColor(newGroupID, draggedFile.getColor());

                    int oldGroupID = draggedFile.FileModel.GroupID;
                    draggedFile.FileModel.GroupID = newGroupID;
                    draggedFile.FileModel.GroupName = GetGroupName(newGroupID);

                    UpdateSortOrder(oldGroupID, newGroupID);
                    RefreshFileListGrouping();
                }

                MainWindow.INSTANCE?.ResetZoomForGroupStatistics();
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(CreateNewGroup_Drop), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Uses the same format check as the other drop targets, so the new-group area reports Move
        /// only for file drags.
        /// </summary>
        public void CreateNewGroup_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Data.GetDataPresent(typeof(UHPCFile)) || e.Data.GetDataPresent(typeof(List<UHPCFile>)))
                {
                    e.Effects = System.Windows.DragDropEffects.Move;
                }
                else
                {
                    e.Effects = System.Windows.DragDropEffects.None;
                }
                e.Handled = true;
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(CreateNewGroup_DragOver), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Numbers SortOrder 0..n-1 for each listed group in the order its files currently appear
        /// in the "GroupedFileList" view, so the result follows the view's sorting rather than the
        /// earlier values. A group with no files in the view changes nothing. If the resource is
        /// missing, FindResource throws and the exception is logged below.
        /// </summary>
        private void UpdateSortOrder(params int[] groupIDs)
        {
            try
            {
                var collectionViewSource = (System.Windows.Data.CollectionViewSource)MainWindow.INSTANCE.FindResource("GroupedFileList");

                if (collectionViewSource?.View == null)
                    return;

                foreach (int groupID in groupIDs)
                {
                    var groupFiles = new List<UHPCFile>();

                    // The view is enumerated once per group ID, which costs one full pass over the
                    // view for every ID passed in.
                    foreach (var item in collectionViewSource.View)
                    {
                        if (item is UHPCFile file && file.FileModel.GroupID == groupID)
                        {
                            groupFiles.Add(file);
                        }
                    }

                    for (int i = 0; i < groupFiles.Count; i++)
                    {
                        groupFiles[i].FileModel.SortOrder = i;
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(UpdateSortOrder), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Repairs only the groups whose SortOrder values collide. Such a group is renumbered
        /// 0..n-1 in UHPCFileList order, discarding its earlier sequence. Groups with distinct
        /// values are left alone even if there are gaps. Example: orders 0,0,1 become 0,1,2 in list
        /// order, while 0,5,9 stay as they are.
        /// </summary>
        private void InitializeSortOrders()
        {
            try
            {
                var filesByGroup = MainWindow.UHPCFileList.GroupBy(f => f.FileModel.GroupID);

                foreach (var group in filesByGroup)
                {
                    var filesInGroup = group.ToList();
                    bool hasDuplicateSortOrders = filesInGroup.Select(f => f.FileModel.SortOrder).Distinct().Count() != filesInGroup.Count;

                    if (hasDuplicateSortOrders)
                    {
                        for (int i = 0; i < filesInGroup.Count; i++)
                        {
                            filesInGroup[i].FileModel.SortOrder = i;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(InitializeSortOrders), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// The central refresh after any regrouping. It repairs duplicate sort orders, purges the
        /// dictionary entries of vanished groups, switches on live sorting by GroupID then
        /// SortOrder, refreshes the view and queues the collapsed-state restore.
        /// ResetSeriesDataForGroupChange still runs when the view is null.
        /// </summary>
        public void RefreshFileListGrouping()
        {
            try
            {
                InitializeSortOrders();

                CleanupEmptyGroups();

                System.Windows.Data.CollectionViewSource collectionViewSource = (System.Windows.Data.CollectionViewSource)MainWindow.INSTANCE.FindResource("GroupedFileList");

                if (collectionViewSource?.View != null)
                {
                    System.ComponentModel.ICollectionViewLiveShaping liveShaping = collectionViewSource.View as System.ComponentModel.ICollectionViewLiveShaping;

                    // Live sorting is configured only while IsLiveSorting is off or unknown, so
                    // later calls leave it alone. Once it is on, the view re-evaluates its sort
                    // when either listed property changes on a file.
                    if (liveShaping != null && liveShaping.CanChangeLiveSorting)
                    {
                        if (!liveShaping.IsLiveSorting.HasValue || !liveShaping.IsLiveSorting.Value)
                        {
                            liveShaping.LiveSortingProperties.Clear();
                            liveShaping.LiveSortingProperties.Add("FileModel.GroupID");
                            liveShaping.LiveSortingProperties.Add("FileModel.SortOrder");
                            liveShaping.IsLiveSorting = true;
                        }
                    }

                    using (collectionViewSource.DeferRefresh())
                    {
                        collectionViewSource.View.Refresh();
                    }

                    // Posted at Loaded priority so the restore runs after the refreshed view has
                    // generated its group Expanders; run immediately, it could find the old ones
                    // or none at all.
                    Application.Current.Dispatcher.BeginInvoke(
                        System.Windows.Threading.DispatcherPriority.Loaded,
                        new Action(() => RestoreAllCollapsedStates()));
                }

                MainWindow.INSTANCE.ResetSeriesDataForGroupChange();
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(RefreshFileListGrouping), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Removes the name, collapsed and color entries of every ID in _groupNames that no loaded
        /// file uses. Only IDs present in _groupNames are examined. Any removal resets the
        /// group-statistics zoom.
        /// </summary>
        private void CleanupEmptyGroups()
        {
            try
            {
                // A HashSet makes each membership test constant-time. The ToList on the next line
                // builds the removal list before the dictionaries change, because removing keys
                // while enumerating them would throw.
                var allGroupIDs = new HashSet<int>(MainWindow.UHPCFileList.Select(f => f.FileModel.GroupID));
                var emptyGroupIDs = _groupNames.Keys.Where(groupID => !allGroupIDs.Contains(groupID)).ToList();

                bool anyGroupsRemoved = emptyGroupIDs.Count > 0;

                foreach (var groupID in emptyGroupIDs)
                {
                    _groupNames.Remove(groupID);
                    _groupCollapsedState.Remove(groupID);
                    _groupColors.Remove(groupID);
                }

                if (anyGroupsRemoved)
                {
                    MainWindow.INSTANCE?.ResetZoomForGroupStatistics();
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(CleanupEmptyGroups), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Runs from the dispatcher after a refresh. Exceptions from the tree walk are logged here,
        /// since RestoreExpanderStates has no handler of its own.
        /// </summary>
        private void RestoreAllCollapsedStates()
        {
            try
            {
                RestoreExpanderStates(_fileListView);
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(RestoreAllCollapsedStates), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Depth-first walk of the visual tree below parent. An Expander whose header is a Border
        /// with a numeric Tag, and whose group is flagged collapsed, gets its Tag set to false;
        /// IsExpanded is not changed by this code. Expanders of groups without a true flag are left
        /// untouched.
        /// </summary>
        private void RestoreExpanderStates(DependencyObject parent)
        {
            if (parent == null)
                return;

            int childrenCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);

                if (child is Expander expander)
                {
                    if (expander.Header is Border border && border.Tag != null)
                    {
                        if (int.TryParse(border.Tag.ToString(), out int groupID))
                        {
                            if (_groupCollapsedState.ContainsKey(groupID) && _groupCollapsedState[groupID])
                            {
                                expander.Tag = false;
                            }
                        }
                    }
                }

                // The recursion also continues into Expanders, so nested elements inside a group
                // are searched as well.
                RestoreExpanderStates(child);
            }
        }

        /// <summary>
        /// Falls back to "Group N" when no name is stored or the stored name is blank. Example: ID
        /// 3 with no entry, or with the entry "  ", returns "Group 3".
        /// </summary>
        public string GetGroupName(int groupID)
        {
            if (_groupNames.ContainsKey(groupID) && !string.IsNullOrWhiteSpace(_groupNames[groupID]))
            {
                return _groupNames[groupID];
            }
            return $"Group {groupID}";
        }

        /// <summary>
        /// Returns exactly what GetGroupName returns.
        /// </summary>
        public string GetGroupDisplayName(int groupID)
        {
            return GetGroupName(groupID);
        }

        /// <summary>
        /// Stores the name without checking it and copies it into the GroupName of every loaded
        /// file in the group; checking happens in SaveGroupNameEdit.
        /// </summary>
        public void SetGroupName(int groupID, string name)
        {
            _groupNames[groupID] = name;

            // Only files that are already in the group are updated. Files moved in later get the
            // name from the drop or merge code that reassigns them.
            var filesInGroup = MainWindow.UHPCFileList.Where(f => f.FileModel.GroupID == groupID);
            foreach (var file in filesInGroup)
            {
                file.FileModel.GroupName = name;
            }
        }

        /// <summary>
        /// Returns gray for any ID without a stored color.
        /// </summary>
        public Color GetGroupColor(int groupID)
        {
            if (_groupColors.ContainsKey(groupID))
            {
                return _groupColors[groupID];
            }
            return Colors.Gray;
        }

        /// <summary>
        /// Stores the color and writes it to every loaded file currently in the group. Files that
        /// join afterwards are not updated by this call.
        /// </summary>
        public void SetGroupColor(int groupID, Color color)
        {
            _groupColors[groupID] = color;

            var filesInGroup = MainWindow.UHPCFileList.Where(f => f.FileModel.GroupID == groupID);
            foreach (var file in filesInGroup)
            {
                file.FileModel.GroupColor = color;
            }
        }

        /// <summary>
        /// Fills in only a missing color, so an existing group color is kept. The drop handlers
        /// call this before they reassign the dragged files' GroupID.
        /// </summary>
        private void EnsureGroupHasDefaultColor(int groupID, Color fileColor)
        {
            if (!_groupColors.ContainsKey(groupID))
            {
                SetGroupColor(groupID, fileColor);
            }
        }

        /// <summary>
        /// Rewrites every loaded file's GroupName from the dictionary, or from the "Group N"
        /// default, and sets its GroupColor wherever a color is stored. Entries that are null or
        /// have no FileModel are skipped.
        /// </summary>
        public void SyncGroupNamesToFileModels()
        {
            try
            {
                foreach (var file in MainWindow.UHPCFileList)
                {
                    if (file?.FileModel != null)
                    {
                        int groupID = file.FileModel.GroupID;
                        string groupName = GetGroupName(groupID);
                        file.FileModel.GroupName = groupName;

                        if (_groupColors.ContainsKey(groupID))
                        {
                            file.FileModel.GroupColor = _groupColors[groupID];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(SyncGroupNamesToFileModels), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Seeds the dictionaries from the loaded files. For each GroupID, a missing name comes
        /// from the first file's stored GroupName or defaults to "Group N". A missing color comes
        /// from the first file's getColor() and is written to every file in that group. Existing
        /// entries are kept, so repeated calls change nothing already set.
        /// </summary>
        public void InitializeDefaultGroupColors()
        {
            try
            {
                var filesByGroup = MainWindow.UHPCFileList.GroupBy(f => f.FileModel.GroupID);
                foreach (var group in filesByGroup)
                {
                    int groupID = group.Key;
                    var firstFile = group.FirstOrDefault();
                    if (firstFile != null)
                    {
                        if (!_groupNames.ContainsKey(groupID))
                        {
                            if (!string.IsNullOrWhiteSpace(firstFile.FileModel.GroupName))
                            {
                                _groupNames[groupID] = firstFile.FileModel.GroupName;
                            }
                            else
                            {
                                _groupNames[groupID] = $"Group {groupID}";
                            }
                        }

                        if (!_groupColors.ContainsKey(groupID))
                        {
                            SetGroupColor(groupID, firstFile.getColor());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(InitializeDefaultGroupColors), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Starts inline renaming from the header's context menu. The header Border is found
        /// through the menu's PlacementTarget, then the Grid in column 1 of the Border's child
        /// Grid; that Grid must hold both a TextBlock and a TextBox. Any missing piece ends the
        /// method silently, and the group ID is read from the Border's Tag.
        /// </summary>
        public void RenameGroup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem menuItem = sender as MenuItem;
                if (menuItem == null)
                    return;

                ContextMenu contextMenu = menuItem.Parent as ContextMenu;
                if (contextMenu == null)
                    return;

                Border headerBorder = contextMenu.PlacementTarget as Border;
                if (headerBorder == null)
                    return;

                Grid headerGrid = headerBorder.Child as Grid;
                if (headerGrid == null)
                    return;

                Grid labelGrid = null;
                foreach (var child in headerGrid.Children)
                {
                    if (child is Grid grid && Grid.GetColumn(grid) == 1)
                    {
                        labelGrid = grid;
                        break;
                    }
                }

                if (labelGrid == null)
                    return;

                TextBlock textBlock = labelGrid.Children.OfType<TextBlock>().FirstOrDefault();
                TextBox textBox = labelGrid.Children.OfType<TextBox>().FirstOrDefault();

                if (textBlock == null || textBox == null)
                    return;

                if (int.TryParse(headerBorder.Tag?.ToString(), out int groupID))
                {
                    // The edit box is filled with the resolved name, and its Tag carries the group
                    // ID that SaveGroupNameEdit parses back.
                    textBox.Text = GetGroupName(groupID);
                    textBox.Tag = groupID.ToString();
                    textBlock.Visibility = System.Windows.Visibility.Collapsed;
                    textBox.Visibility = System.Windows.Visibility.Visible;
                    textBox.Focus();
                    textBox.SelectAll();
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(RenameGroup_Click), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Performs the same switch into edit mode as RenameGroup_Click, triggered by clicking the
        /// name itself. Here the group ID comes from the TextBlock's own Tag, and the TextBox is a
        /// sibling in the same Grid.
        /// </summary>
        public void GroupName_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                TextBlock textBlock = sender as TextBlock;
                if (textBlock == null)
                    return;

                Grid labelGrid = textBlock.Parent as Grid;
                if (labelGrid == null)
                    return;

                TextBox textBox = labelGrid.Children.OfType<TextBox>().FirstOrDefault();
                if (textBox == null)
                    return;

                if (int.TryParse(textBlock.Tag?.ToString(), out int groupID))
                {
                    textBox.Text = GetGroupName(groupID);
                    textBox.Tag = groupID.ToString();
                    textBlock.Visibility = System.Windows.Visibility.Collapsed;
                    textBox.Visibility = System.Windows.Visibility.Visible;
                    textBox.Focus();
                    textBox.SelectAll();
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(GroupName_MouseLeftButtonDown), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Losing focus commits the edit. The visibility check ignores a box that Enter or Escape
        /// has already hidden, so an edit is not committed a second time.
        /// </summary>
        public void GroupNameEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox textBox = sender as TextBox;
                if (textBox == null || textBox.Visibility != System.Windows.Visibility.Visible)
                    return;

                SaveGroupNameEdit(textBox);
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(GroupNameEdit_LostFocus), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Enter commits and Escape cancels; both mark the key as handled so it goes no further.
        /// Every other key passes through to the TextBox.
        /// </summary>
        public void GroupNameEdit_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                TextBox textBox = sender as TextBox;
                if (textBox == null)
                    return;

                if (e.Key == Key.Enter)
                {
                    SaveGroupNameEdit(textBox);
                    e.Handled = true;
                }
                else if (e.Key == Key.Escape)
                {
                    CancelGroupNameEdit(textBox);
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(GroupNameEdit_KeyDown), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Commits an inline rename. A blank name cancels the edit. A name with characters other
        /// than letters, digits, whitespace, underscores and hyphens shows an error and keeps the
        /// box open. A name that matches another group's name, ignoring case, offers to merge into
        /// that group. Any other name is stored, written to the files and shown in the TextBlock.
        /// </summary>
        private void SaveGroupNameEdit(TextBox textBox)
        {
            if (textBox == null)
                return;

            Grid labelGrid = textBox.Parent as Grid;
            if (labelGrid == null)
                return;

            TextBlock textBlock = labelGrid.Children.OfType<TextBlock>().FirstOrDefault();
            if (textBlock == null)
                return;

            // The group ID travels in the TextBox's Tag, set when editing began; without it
            // nothing is saved and the box stays as it is.
            if (!int.TryParse(textBox.Tag?.ToString(), out int groupID))
                return;

            // The name is trimmed first, so "  Alpha  " is stored as "Alpha" and the duplicate
            // check compares the trimmed text.
            string newName = textBox.Text?.Trim();
            if (string.IsNullOrWhiteSpace(newName))
            {
                CancelGroupNameEdit(textBox);
                return;
            }

            // Example: "Run_1 A-2" passes, while "Run.1" fails because of the period.
            if (!System.Text.RegularExpressions.Regex.IsMatch(newName, @"^[a-zA-Z0-9\s_\-]+$"))
            {
                FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage(
                    "Group name can only contain letters, numbers, spaces, underscores, and hyphens.",
                    "Invalid Name",
                    MessageBoxButton.OK);
                textBox.SelectAll();
                return;
            }

            // When no other group has the name, FirstOrDefault returns the default pair, whose Key
            // is 0, and the next line treats that as no match.
            var existingGroup = _groupNames.FirstOrDefault(kvp =>
                kvp.Value.Equals(newName, StringComparison.OrdinalIgnoreCase) && kvp.Key != groupID);

            if (existingGroup.Key != 0)
            {
                var result = FirstFloor.ModernUI.Windows.Controls.ModernDialog.ShowMessage(
                    $"The group name '{newName}' already exists. Would you like to merge these groups?",
                    "Duplicate Group Name",
                    MessageBoxButton.YesNo);

                if (result == System.Windows.MessageBoxResult.Yes)
                {
                    // The edit box is emptied, untagged and hidden before the merge. The typed
                    // name is never stored for the source group, because its files take the
                    // existing group's name.
                    textBox.Text = string.Empty;
                    textBox.Tag = null;
                    textBox.Visibility = System.Windows.Visibility.Collapsed;
                    textBlock.Visibility = System.Windows.Visibility.Visible;

                    MergeGroups(groupID, existingGroup.Key);
                }
                else
                {
                    // Declining keeps the box open with its text selected for another attempt.
                    textBox.SelectAll();
                }
            }
            else
            {
                SetGroupName(groupID, newName);
                textBox.Visibility = System.Windows.Visibility.Collapsed;
                textBlock.Visibility = System.Windows.Visibility.Visible;
                textBlock.Text = newName;

                // A plain rename does not refresh the grouping; only the series data is reset.
                MainWindow.INSTANCE.ResetSeriesDataForGroupChange();
            }
        }

        /// <summary>
        /// Returns to the label without touching the stored name, so the TextBlock keeps the text
        /// it had before editing.
        /// </summary>
        private void CancelGroupNameEdit(TextBox textBox)
        {
            if (textBox == null)
                return;

            Grid labelGrid = textBox.Parent as Grid;
            if (labelGrid == null)
                return;

            TextBlock textBlock = labelGrid.Children.OfType<TextBlock>().FirstOrDefault();
            if (textBlock == null)
                return;

            textBox.Visibility = System.Windows.Visibility.Collapsed;
            textBlock.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Moves every file of the source group into the target group under the target's name,
        /// removes the source's name entry, then refreshes the grouping and resets the
        /// group-statistics zoom. Merged files keep their SortOrder values. Where these collide
        /// with the target's files, InitializeSortOrders renumbers the whole group in list order
        /// during the refresh.
        /// </summary>
        private void MergeGroups(int sourceGroupID, int targetGroupID)
        {
            try
            {
                // The ToList takes the matching files before their GroupID changes, so the loop
                // edits a fixed set.
                var filesInSourceGroup = MainWindow.UHPCFileList.Where(f => f.FileModel.GroupID == sourceGroupID).ToList();

                foreach (var file in filesInSourceGroup)
                {
                    file.FileModel.GroupID = targetGroupID;
                    file.FileModel.GroupName = GetGroupName(targetGroupID);
                }

                if (_groupNames.ContainsKey(sourceGroupID))
                {
                    _groupNames.Remove(sourceGroupID);
                }

                RefreshFileListGrouping();
                MainWindow.INSTANCE?.ResetZoomForGroupStatistics();
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(MergeGroups), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Records the group as expanded, keyed by its numeric name, so RestoreExpanderStates
        /// leaves that group's Expander alone after later refreshes.
        /// </summary>
        public void GroupExpander_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                CollectionViewGroup group = (sender as Expander)?.DataContext as CollectionViewGroup;
                if (group != null)
                {
                    if (int.TryParse(group.Name?.ToString(), out int groupID))
                    {
                        _groupCollapsedState[groupID] = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(GroupExpander_Expanded), ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Flags the group as collapsed. After each refresh, RestoreExpanderStates finds this flag
        /// and sets the matching Expander's Tag to false. The flag lasts until the group is
        /// expanded again or CleanupEmptyGroups removes its entry.
        /// </summary>
        public void GroupExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            try
            {
                CollectionViewGroup group = (sender as Expander)?.DataContext as CollectionViewGroup;
                if (group != null)
                {
                    if (int.TryParse(group.Name?.ToString(), out int groupID))
                    {
                        _groupCollapsedState[groupID] = true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(GetType().ToString(), nameof(GroupExpander_Collapsed), ex.Message, ex.StackTrace);
            }
        }
    }
}
