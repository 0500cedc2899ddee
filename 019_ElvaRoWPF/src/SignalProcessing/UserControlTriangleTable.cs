/*
 * Lists one UserControlTriangleRow per TriangleComponent in a bound ObservableCollection and keeps
 * the list matched to it. Setting Triangles runs TrianglesChanged, which moves the subscription,
 * clears the panel and feeds the current items through as a single Add. CollectionChanged then
 * turns each Add into new rows and each Remove into removal of the row with the same component Id.
 * The add button and a row's remove event only change the collection, and the rows follow from its
 * events.
 */
using ElvaRo.WPF.SignalProcessing;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Specialized;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Interaction logic for UserControlTriangleTable.xaml
    /// </summary>
    internal partial class UserControlTriangleTable : UserControl
    {
        /// <summary>
        /// Triangle components 
        /// </summary>
        public static readonly DependencyProperty TrianglesProperty = DependencyProperty.Register("Triangles",
                                                                                      typeof(ObservableCollection<TriangleComponent>),
                                                                                      typeof(UserControlTriangleTable),
                                                                                      new PropertyMetadata(TrianglesChanged));
        /// <summary>
        /// Triangles
        /// </summary>
        public ObservableCollection<TriangleComponent> Triangles
        {
            get { return GetValue(TrianglesProperty) as ObservableCollection<TriangleComponent>; }
            set { SetValue(TrianglesProperty, value); }
        }

        /// <summary>
        /// WPF raises this only when the value differs from the old one, so setting the same
        /// collection again does nothing.
        /// </summary>
        private static void TrianglesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UserControlTriangleTable unit = d as UserControlTriangleTable;
            ObservableCollection<TriangleComponent> triangles = e.NewValue as ObservableCollection<TriangleComponent>;
            ObservableCollection<TriangleComponent> oldTriangles = e.OldValue as ObservableCollection<TriangleComponent>;

            // Moves the subscription to the new collection so a table never follows two lists.
            // Rows already built from the old list are cleared and rebuilt from the new list.
            if (oldTriangles != null) oldTriangles.CollectionChanged -= unit.CollectionChanged;
            if (triangles != null) triangles.CollectionChanged += unit.CollectionChanged;     
            // The Reset and the Add below are direct calls rather than collection events, so
            // subscribing first does not make them run twice.
            unit.CollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            // The items are copied into a new List, so NewItems is a snapshot taken at bind time;
            // an empty collection skips the call because it would build no rows.
            if (triangles != null && triangles.Count > 0)
                unit.CollectionChanged(triangles, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<TriangleComponent>(triangles)));

        }
        /// <summary>
        /// Default construction
        /// </summary>
        public UserControlTriangleTable()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Keeps one row per component. Rows are created only from Add events; items already in
        /// a collection when it is bound are passed in as one Add event.
        /// </summary>
        void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {

                // Each item gets its own row with onRemoved hooked here; an item that is not a
                // TriangleComponent still gets a row, left with the row's default component.
                foreach (Object newItem in e.NewItems)
                {
                    UserControlTriangleRow row = new UserControlTriangleRow();
                    row.onRemoved += new UserControlTriangleRow.Removed(row_onRemoved);
                    TriangleComponent triangle = newItem as TriangleComponent;
                    if (triangle != null) row.Triangle = triangle;
                    stackPanelRows.Children.Add(row);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
                //Do nothing
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {        
                // Rows are matched on component Id, not on reference, and the search stops at the
                // first match; the handler comes off before the row leaves the panel.
                foreach (Object oldItem in e.OldItems)
                {
                    TriangleComponent oldTriangleComponent = oldItem as TriangleComponent;
                    if (oldTriangleComponent != null)
                    {
                        UserControlTriangleRow rowToRemove = null;
                        foreach (UserControlTriangleRow r in stackPanelRows.Children)
                        {
                            if (r.Triangle.Id == oldTriangleComponent.Id)
                            {
                                rowToRemove = r;
                                break;
                            }
                        }
                        if (rowToRemove != null)
                        {
                            rowToRemove.onRemoved -= new UserControlTriangleRow.Removed(row_onRemoved);
                            stackPanelRows.Children.Remove(rowToRemove);
                        }
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
               
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                UserControlTriangleRow row = null;
                int count = stackPanelRows.Children.Count;
                // The count is fixed before the loop and child 0 is removed each time, so 4 rows
                // means four removals of index 0 and no index ever runs past the shrinking list.
                // Triangles.Clear raises Reset and empties the panel through this branch.
                for (int i = 0; i < count; i++)
                {
                    row = stackPanelRows.Children[0] as UserControlTriangleRow;
                    if (row != null) row.onRemoved -= new UserControlTriangleRow.Removed(row_onRemoved);
                    stackPanelRows.Children.RemoveAt(0);
                }
            }
        }

        private void row_onRemoved(object sender)
        {
            UserControlTriangleRow row = sender as UserControlTriangleRow;
            // The collection's Remove event is what deletes the row; if the component is not in
            // Triangles, Remove returns false and the row stays.
            if (row != null) Triangles.Remove(row.Triangle);
        }


        /// <summary>
        /// Add button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            // The row is not built here; it appears when the resulting Add event reaches
            // CollectionChanged.
            Triangles.Add(new TriangleComponent());
        }
    }
}
