/*
 * Lays out an ObservableCollection of FrequencySineSweepComponent items as
 * UserControlFrequencySineSweepRow controls stacked in stackPanelRows and keeps the rows in step
 * with the collection. Assigning FrequencySineSweeps detaches from and clears out the previous
 * collection, subscribes to the new one and adds a row for each item it already holds. After that,
 * CollectionChanged adds and removes rows, and rows are matched to items by Id. The add button and
 * each row's remove request change only the collection, so the panel is edited solely inside the
 * CollectionChanged handler.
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
    /// Interaction logic for UserControlFrequencySineSweepTable.xaml
    /// </summary>
    internal partial class UserControlFrequencySineSweepTable : UserControl
    {
        /// <summary>
        /// Registered without a default value, so the getter returns null until a collection is
        /// set.
        /// </summary>
        public static readonly DependencyProperty FrequencySineSweepsProperty =
            DependencyProperty.Register("FrequencySineSweeps", typeof(ObservableCollection<FrequencySineSweepComponent>), typeof(UserControlFrequencySineSweepTable),
            new PropertyMetadata(
                new PropertyChangedCallback(FrequencySineSweepsPropertyChanged)));
        /// <summary>
        /// Rows follow the collection's change notifications; items already in the collection when
        /// it is assigned get their rows in FrequencySineSweepsPropertyChanged.
        /// </summary>
        public UserControlFrequencySineSweepTable()
        {
            this.InitializeComponent();
        }
        public ObservableCollection<FrequencySineSweepComponent> FrequencySineSweeps
        {
            get
            {
                // The as cast yields null when nothing is assigned.
                return this.GetValue(FrequencySineSweepsProperty) as ObservableCollection<FrequencySineSweepComponent>;
            }
            set
            {
                this.SetValue(UserControlFrequencySineSweepTable.FrequencySineSweepsProperty, value);
            }
        }
        private static void FrequencySineSweepsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UserControlFrequencySineSweepTable userControlFrequencySineSweepTable = d as UserControlFrequencySineSweepTable;
            ObservableCollection<FrequencySineSweepComponent> newValue = e.NewValue as ObservableCollection<FrequencySineSweepComponent>;
            ObservableCollection<FrequencySineSweepComponent> oldValue = e.OldValue as ObservableCollection<FrequencySineSweepComponent>;
            // Rows are cleared here only when a previous collection existed; assigning the first
            // collection skips the Reset.
            if (oldValue != null)
            {
                // Detached before clearing so the old collection no longer drives this table's
                // rows.
                oldValue.CollectionChanged -= new NotifyCollectionChangedEventHandler(userControlFrequencySineSweepTable.FrequencySineSweeps_CollectionChanged);
                userControlFrequencySineSweepTable.FrequencySineSweeps_CollectionChanged(oldValue, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
            if (newValue != null)
            {
                newValue.CollectionChanged += new NotifyCollectionChangedEventHandler(userControlFrequencySineSweepTable.FrequencySineSweeps_CollectionChanged);
                // Treats every existing item as newly added, so a collection of two items produces
                // two rows in collection order.
                userControlFrequencySineSweepTable.FrequencySineSweeps_CollectionChanged(newValue, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newValue));
            }
        }
        /// <summary>
        /// Called by the subscribed collection and directly from the property callback; the sender
        /// argument is not used.
        /// </summary>
        private void FrequencySineSweeps_CollectionChanged(object sender, NotifyCollectionChangedEventArgs d)
        {
            if (d.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (object itemAdded in d.NewItems)
                {
                    // The remove subscription is attached before the row is shown. If the item is
                    // not a FrequencySineSweepComponent, the row keeps its own default component.
                    UserControlFrequencySineSweepRow row = new UserControlFrequencySineSweepRow();
                    row.UserControlFrequencySineSweepRowRemoved += new UserControlFrequencySineSweepRow.UserControlFrequencySineSweepRowRemovedEventHandler(this.Row_UserControlFrequencySineSweepRowRemoved);
                    FrequencySineSweepComponent fsswTable = itemAdded as FrequencySineSweepComponent;
                    if (fsswTable != null)
                    {
                        row.FrequencySineSweep = fsswTable;
                    }
                    this.stackPanelRows.Children.Add(row);
                }
            }
            else if (d.Action == NotifyCollectionChangedAction.Move)
            {
            }
            else if (d.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (object itemRemoved in d.OldItems)
                {
                    FrequencySineSweepComponent fsswTable = itemRemoved as FrequencySineSweepComponent;
                    if (fsswTable != null)
                    {
                        UserControlFrequencySineSweepRow foundRow = null;
                        // Matches by Id, not by reference, and takes the first match in panel
                        // order when Ids repeat. Every child is cast to a row, so the panel is
                        // expected to hold only rows.
                        foreach (UserControlFrequencySineSweepRow row in this.stackPanelRows.Children)
                        {
                            if (row.FrequencySineSweep.Id == fsswTable.Id)
                            {
                                foundRow = row;
                                break;
                            }
                        }
                        if (foundRow != null)
                        {
                            // Detaching releases the removed row's reference to this table's
                            // handler.
                            foundRow.UserControlFrequencySineSweepRowRemoved -= new UserControlFrequencySineSweepRow.UserControlFrequencySineSweepRowRemovedEventHandler(this.Row_UserControlFrequencySineSweepRowRemoved);
                            this.stackPanelRows.Children.Remove(foundRow);
                        }
                    }
                }
            }
            else if (d.Action == NotifyCollectionChangedAction.Replace)
            {
            }
            else if (d.Action == NotifyCollectionChangedAction.Reset)
            {
                UserControlFrequencySineSweepRow row = null;
                int nCount = this.stackPanelRows.Children.Count;
                // The count is captured first and index 0 is removed on each pass, because
                // Children cannot change while being enumerated. For 4 rows, index 0 is removed
                // four times.
                for (int i = 0; i < nCount; ++i)
                {
                    row = this.stackPanelRows.Children[0] as UserControlFrequencySineSweepRow;
                    if (row != null)
                    {
                        row.UserControlFrequencySineSweepRowRemoved -= new UserControlFrequencySineSweepRow.UserControlFrequencySineSweepRowRemovedEventHandler(this.Row_UserControlFrequencySineSweepRowRemoved);
                    }
                    this.stackPanelRows.Children.RemoveAt(0);
                }
            }
        }
        /// <summary>
        /// The row's remove button leads here. Removing the first equal component raises
        /// CollectionChanged Remove, and the Remove branch above then takes the row out of the
        /// panel.
        /// </summary>
        private void Row_UserControlFrequencySineSweepRowRemoved(object sender)
        {
            UserControlFrequencySineSweepRow userControlFrequencySineSweepRow = sender as UserControlFrequencySineSweepRow;
            if (userControlFrequencySineSweepRow != null)
            {
                this.FrequencySineSweeps.Remove(userControlFrequencySineSweepRow.FrequencySineSweep);
            }
        }
        /// <summary>
        /// Needs FrequencySineSweeps to be assigned. The new default component gets its row from
        /// the Add branch.
        /// </summary>
        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            this.FrequencySineSweeps.Add(new FrequencySineSweepComponent());
        }
    }
}
