/*
 * Keeps a stack panel of frequency sine sweep rows matched to an observable collection of
 * components. Assigning FrequencySineSweeps moves the CollectionChanged subscription to the new
 * collection and rebuilds the rows. From then on, Add and Remove notifications create or delete
 * single rows, while Move and Replace are ignored. Removing through a row or adding through the
 * add button changes only the collection, and the panel follows from the notification that change
 * raises.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Media;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Interaction logic for UserControlFrequencySineSweepTable.xaml
    /// </summary>
    internal partial class UserControlFrequencySineSweepTable : UserControl
    {
        /// <summary>
        /// This is registered with OnComponentsPropertyChanged as the change callback, so every new
        /// value of the property resyncs the rows.
        /// </summary>
        public static readonly DependencyProperty FrequencySineSweepsProperty = DependencyProperty.Register("FrequencySineSweeps", typeof(ObservableCollection<FrequencySineSweepComponent>), typeof(UserControlFrequencySineSweepTable), new PropertyMetadata(OnComponentsPropertyChanged));

        /// <summary>
        /// The event subscription moves here, the old collection's rows are cleared and the new
        /// collection's items get rows. Rows are otherwise created and removed in response to
        /// CollectionChanged notifications.
        /// </summary>
        private static void OnComponentsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            UserControlFrequencySineSweepTable lookupTable = sender as UserControlFrequencySineSweepTable;
            ObservableCollection<FrequencySineSweepComponent> newData = e.NewValue as ObservableCollection<FrequencySineSweepComponent>;
            ObservableCollection<FrequencySineSweepComponent> oldData = e.OldValue as ObservableCollection<FrequencySineSweepComponent>;
            if (oldData != null)
            {
                oldData.CollectionChanged -= new NotifyCollectionChangedEventHandler(lookupTable.FrequencySineSweeps_CollectionChanged);
                // Rows are cleared only when there was a previous collection; with no old
                // collection, any rows already in the panel remain.
                lookupTable.FrequencySineSweeps_CollectionChanged(oldData, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
            if (newData != null)
            {
                newData.CollectionChanged += new NotifyCollectionChangedEventHandler(lookupTable.FrequencySineSweeps_CollectionChanged);
                // Passing newData as the added items makes the Add branch create one row per
                // element, in collection order; an empty collection adds none.
                lookupTable.FrequencySineSweeps_CollectionChanged(newData, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newData));
            }
        }

        public UserControlFrequencySineSweepTable()
        {
            InitializeComponent();
        }

        public ObservableCollection<FrequencySineSweepComponent> FrequencySineSweeps
        {
            get { return GetValue(FrequencySineSweepsProperty) as ObservableCollection<FrequencySineSweepComponent>; }
            set { SetValue(FrequencySineSweepsProperty, value); }
        }

        private void FrequencySineSweeps_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        foreach (object obj in e.NewItems)
                        {
                            // Every new row is wired to report its remove button to this table.
                            UserControlFrequencySineSweepRow newRow = new UserControlFrequencySineSweepRow();
                            newRow.RemovedRow += new UserControlFrequencySineSweepRow.RemovedRowHandler(UserFrequencySineSweepRowRemoved);
                            FrequencySineSweepComponent component = obj as FrequencySineSweepComponent;
                            // An item of another type still gets a row, which keeps its own
                            // default component.
                            if (component != null)
                                newRow.Component = component;

                            // The row is appended at the end, regardless of where the item was
                            // inserted in the collection.
                            stackPanelRows.Children.Add(newRow);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        foreach (object obj in e.OldItems)
                        {
                            FrequencySineSweepComponent component = obj as FrequencySineSweepComponent;
                            if (component != null)
                            {
                                UserControlFrequencySineSweepRow removeRow = null;
                                // This is a linear search by Id. The first row whose component has
                                // the removed component's Id is taken, and components without a
                                // matching row are skipped.
                                foreach (UserControlFrequencySineSweepRow item in stackPanelRows.Children)
                                {
                                    if (item.Component.Id == component.Id)
                                    {
                                        removeRow = item;
                                        break;
                                    }
                                }
                                if (removeRow != null)
                                {
                                    // Unsubscribing keeps the discarded row from reaching back
                                    // into this table's collection.
                                    removeRow.RemovedRow -= new UserControlFrequencySineSweepRow.RemovedRowHandler(UserFrequencySineSweepRowRemoved);
                                    stackPanelRows.Children.Remove(removeRow);
                                }
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    break;
                case NotifyCollectionChangedAction.Reset:
                    {
                        UserControlFrequencySineSweepRow removeRow = null;
                        // The count is captured up front because each RemoveAt(0) shortens
                        // Children; two rows mean two passes, each removing whatever is now first.
                        int rows = stackPanelRows.Children.Count;
                        for (int i = 0; i < rows; i++)
                        {
                            // Children that are not frequency rows are removed too, just without
                            // the unsubscribe.
                            removeRow = stackPanelRows.Children[0] as UserControlFrequencySineSweepRow;
                            if (removeRow != null)
                                removeRow.RemovedRow -= new UserControlFrequencySineSweepRow.RemovedRowHandler(UserFrequencySineSweepRowRemoved);
                            stackPanelRows.Children.RemoveAt(0);
                        }
                    }
                    break;
            }
        }

        private void UserFrequencySineSweepRowRemoved(object sender)
        {
            var row = sender as UserControlFrequencySineSweepRow;
            if (row != null)
                FrequencySineSweeps.Remove(row.Component);
        }

        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            // The Add notification raised by this call creates and appends the new row.
            FrequencySineSweeps.Add(new FrequencySineSweepComponent());
        }
    }
}
