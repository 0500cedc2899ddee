/*
 * Mirrors a bindable ObservableCollection of TriangleComponent as a vertical list of
 * UserControlTriangleRow controls. Assigning Triangles drops every existing row, hooks the new
 * collection's CollectionChanged and adds a row per current item. After that, Add and Remove
 * notifications insert or delete single rows, pairing rows with components by Id, while Move and
 * Replace change nothing on screen. The add button and the rows' Remove events only edit the
 * collection, and its notifications bring the rows up to date.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Interaction logic for UserControlTriangleTable.xaml
    /// </summary>
    internal partial class UserControlTriangleTable : UserControl
    {
        /// <summary>
        /// The registered callback fires for each new collection, whether it is set in code or
        /// through a binding.
        /// </summary>
        public static readonly DependencyProperty TrianglesProperty = DependencyProperty.Register("Triangles", typeof(ObservableCollection<TriangleComponent>), typeof(UserControlTriangleTable), new PropertyMetadata(Triangles_Changed));

        /// <summary>
        /// The old collection is unhooked first so it can no longer add rows here. A synthetic
        /// Reset then clears the panel before the new collection is hooked and its items are shown.
        /// </summary>
        private static void Triangles_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UserControlTriangleTable table = d as UserControlTriangleTable;
            ObservableCollection<TriangleComponent> oldComponents = e.OldValue as ObservableCollection<TriangleComponent>;
            ObservableCollection<TriangleComponent> newComponents = e.NewValue as ObservableCollection<TriangleComponent>;

            if (oldComponents != null)
            {
                oldComponents.CollectionChanged -= table.Squares_CollectionChanged;
            }
            // Also runs when the new value is null, which leaves the table empty.
            table.Squares_CollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            if (newComponents != null)
            {
                // Items already in the new collection get their rows here; later changes arrive
                // through the subscription.
                newComponents.CollectionChanged += table.Squares_CollectionChanged;
                // Skipped for an empty collection. Otherwise the items are copied into a list, so
                // the event carries a snapshot instead of the live collection.
                if (newComponents.Count > 0)
                    table.Squares_CollectionChanged(newComponents, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new List<TriangleComponent>(newComponents)));
            }
        }


        public ObservableCollection<TriangleComponent> Triangles
        {
            get { return GetValue(TrianglesProperty) as ObservableCollection<TriangleComponent>; }
            set { SetValue(TrianglesProperty, value); }
        }


        public UserControlTriangleTable()
        {
            InitializeComponent();
        }

        
        /// <summary>
        /// Acts on the kind of notification; only Add, Remove and Reset touch the rows.
        /// </summary>
        void Squares_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Dynamically create the component row UI.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Each new item gets a row appended at the end, whatever its index in the
                    // collection. A non-TriangleComponent item keeps the row's default component.
                    foreach (object item in e.NewItems)
                    {
                        // - create and add the new triangle row.
                        UserControlTriangleRow newRow = new UserControlTriangleRow();
                        newRow.Remove += Row_Remove;
                        TriangleComponent component = item as TriangleComponent;
                        if (component != null)
                        {
                            newRow.TriangleComponent = component;
                        }
                        stackPanelRows.Children.Add(newRow);
                    }
                    break;

                case NotifyCollectionChangedAction.Move:
                    break;

                // For each removed component, the first row with an equal Id is unhooked and
                // removed. If no row matches, nothing happens.
                case NotifyCollectionChangedAction.Remove:

                    // - remove the table row from the stack panel.
                    foreach (object item in e.OldItems)
                    {
                        TriangleComponent component = item as TriangleComponent;
                        if (component != null)
                        {
                            UserControlTriangleRow findRow = null;
                            // - find the correct table row and remove it.
                            foreach (var visual in stackPanelRows.Children)
                            {
                                UserControlTriangleRow row = visual as UserControlTriangleRow;
                                if (row != null)
                                {
                                    if (row.TriangleComponent.Id == component.Id)
                                    {
                                        findRow = row;
                                        break;
                                    }
                                }
                            }
                            if (findRow != null)
                            {
                                findRow.Remove -= Row_Remove;
                                stackPanelRows.Children.Remove(findRow);
                            }
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Replace:
                    break;

                // ObservableCollection.Clear also raises Reset and gives no old items, so the rows
                // are removed from the panel itself. The count is fixed first and index 0 is
                // removed on each pass because Children shrinks; 4 rows mean four removals of
                // child 0.
                case NotifyCollectionChangedAction.Reset:
                    // - remove the table rows from the stack panel.
                    UserControlTriangleRow r = null;
                    int iCount = stackPanelRows.Children.Count;
                    for (int i = 0; i < iCount; i++ )
                    {
                        r = stackPanelRows.Children[0] as UserControlTriangleRow;
                        if (r != null)
                        {
                            r.Remove -= Row_Remove;
                        }
                        stackPanelRows.Children.RemoveAt(0);
                    }
                    break;

                default:
                    break;
            }
        }


        /// <summary>
        /// Only the collection is changed; the resulting Remove notification takes the row away.
        /// </summary>
        private void Row_Remove(object sender)
        {
            // - remove the triangle.
            UserControlTriangleRow row = sender as UserControlTriangleRow;
            if (row != null)
            {
                Triangles.Remove(row.TriangleComponent);
            }
        }
        
        /// <summary>
        /// Adds a default triangle, and the Add notification builds its row.
        /// </summary>
        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
          Triangles.Add(new TriangleComponent());
        }

    };  // End of class.

}
