/*
 * Keeps a stack of UserControlSquareRow controls in step with a bindable ObservableCollection of
 * SquareComponent. Setting Squares clears every row, subscribes to the new collection and builds a
 * row for each item already in it. After that, Add and Remove notifications create or drop single
 * rows, matching rows to components by Id. Move and Replace leave the rows untouched. The add
 * button and each row's Remove event change only the collection, and the rows follow through the
 * notifications it raises.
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
    /// Interaction logic for UserControlSquareTable.xaml
    /// </summary>
    internal partial class UserControlSquareTable : UserControl
    {
        /// <summary>
        /// The change callback runs whenever a new collection is assigned, by code or by binding,
        /// and rebuilds the rows.
        /// </summary>
        public static readonly DependencyProperty SquaresProperty = DependencyProperty.Register("Squares", typeof(ObservableCollection<SquareComponent>), typeof(UserControlSquareTable), new PropertyMetadata(Squares_Changed));

        /// <summary>
        /// The order matters. First unsubscribe from the old collection so its later changes stop
        /// adding rows here. Then clear the panel with a synthetic Reset. Finally subscribe to the
        /// new collection and add its current items.
        /// </summary>
        private static void Squares_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UserControlSquareTable table = d as UserControlSquareTable;
            ObservableCollection<SquareComponent> oldComponents = e.OldValue as ObservableCollection<SquareComponent>;
            ObservableCollection<SquareComponent> newComponents = e.NewValue as ObservableCollection<SquareComponent>;

            if (oldComponents != null)
            {
                oldComponents.CollectionChanged -= table.Squares_CollectionChanged;
            }
            // Runs even when the new value is null, which leaves an empty table.
            table.Squares_CollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            if (newComponents != null)
            {
                // Items already in the new collection get their rows here; later changes arrive
                // through the subscription.
                newComponents.CollectionChanged += table.Squares_CollectionChanged;
                // The collection itself serves as the list of new items, so an empty collection
                // adds no rows.
                table.Squares_CollectionChanged(newComponents, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newComponents));
            }
        }


        public ObservableCollection<SquareComponent> Squares
        {
            get { return GetValue(SquaresProperty) as ObservableCollection<SquareComponent>; }
            set { SetValue(SquaresProperty, value); }
        }


        public UserControlSquareTable()
        {
            InitializeComponent();
        }

        
        void Squares_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Dynamically create the component row UI.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // One row is made per new item and always appended at the end of the panel, so
                    // an insert at an index still shows its row last. A non-SquareComponent item
                    // gets a row bound to that row's own default component.
                    foreach (object item in e.NewItems)
                    {
                        // - create and add the new component table row.
                        UserControlSquareRow newRow = new UserControlSquareRow();
                        newRow.Remove += Row_Remove;
                        SquareComponent component = item as SquareComponent;
                        if (component != null)
                        {
                            newRow.SquareComponent = component;
                        }
                        stackPanelRows.Children.Add(newRow);
                    }
                    break;

                case NotifyCollectionChangedAction.Move:
                    break;

                case NotifyCollectionChangedAction.Remove:

                    // For each removed component, the first row whose component has the same Id is
                    // dropped and unsubscribed. A component with no matching row is skipped.
                    foreach (object item in e.OldItems)
                    {
                        SquareComponent component = item as SquareComponent;
                        if (component != null)
                        { 
                            UserControlSquareRow findRow = null;
                            // - find the correct table row and remove it.
                            foreach (var visual in stackPanelRows.Children)
                            {
                                UserControlSquareRow row = visual as UserControlSquareRow;
                                if (row != null)
                                {
                                    if (row.SquareComponent.Id == component.Id)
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

                // A Reset carries no old items, and ObservableCollection.Clear raises one too, so
                // the rows are cleared directly. The count is taken first and index 0 is removed
                // each time because Children shrinks. With 3 rows, child 0 is removed three times.
                case NotifyCollectionChangedAction.Reset:
                    // - remove the table rows from the stack panel.
                    UserControlSquareRow r = null;
                    int iCount = stackPanelRows.Children.Count;
                    for (int i = 0; i < iCount; i++)
                    {
                        r = stackPanelRows.Children[0] as UserControlSquareRow;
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
        /// Only the collection changes here; the Add notification then creates the row.
        /// </summary>
        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            // - create square without any parameter. 
            Squares.Add(new SquareComponent());
        }

        
        /// <summary>
        /// Removing from the collection raises a Remove notification, whose handler takes the row
        /// off the panel.
        /// </summary>
        private void Row_Remove(object sender)
        {
            // - remove the square.
            UserControlSquareRow row = sender as UserControlSquareRow;
            if (row != null)
            {
                Squares.Remove(row.SquareComponent);
            }
        }
    }
}
