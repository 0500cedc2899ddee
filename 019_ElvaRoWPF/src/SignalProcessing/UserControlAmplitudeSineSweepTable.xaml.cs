/*
 * Shows an ObservableCollection of AmplitudeSineSweepComponent items as a vertical stack of
 * UserControlAmplitudeSineSweepRow controls and keeps the two in step. Assigning the
 * AmplitudeSineSweeps dependency property clears the rows, moves the CollectionChanged
 * subscription from the old collection to the new one and builds one row per existing item. Later
 * adds and removals on the collection create or drop rows. The add button and each row's remove
 * button only edit the collection, so every row change passes through the CollectionChanged
 * handler. Rows are matched to items by their Id.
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
    /// Interaction logic for UserControlAmplitudeSineSweepTable.xaml
    /// </summary>
    internal partial class UserControlAmplitudeSineSweepTable : UserControl
    {
        /// <summary>
        /// Registered with a change callback and no default value, so the property stays null until
        /// a collection is assigned.
        /// </summary>
        public static readonly DependencyProperty AmplitudeSineSweepsProperty =
            DependencyProperty.Register("AmplitudeSineSweeps", typeof(ObservableCollection<AmplitudeSineSweepComponent>), typeof(UserControlAmplitudeSineSweepTable),
            new PropertyMetadata(
                new PropertyChangedCallback(AmplitudeSineSweepsPropertyChanged)));
        /// <summary>
        /// Rows follow the collection's change notifications; items already in the collection when
        /// it is assigned get their rows in AmplitudeSineSweepsPropertyChanged.
        /// </summary>
        public UserControlAmplitudeSineSweepTable()
        {
            this.InitializeComponent();
        }
        public ObservableCollection<AmplitudeSineSweepComponent> AmplitudeSineSweeps
        {
            get
            {
                // The as cast yields null when nothing is assigned.
                return this.GetValue(AmplitudeSineSweepsProperty) as ObservableCollection<AmplitudeSineSweepComponent>;
            }
            set
            {
                this.SetValue(UserControlAmplitudeSineSweepTable.AmplitudeSineSweepsProperty, value);
            }
        }
        private static void AmplitudeSineSweepsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UserControlAmplitudeSineSweepTable userControlAmplitudeSineSweepTable = d as UserControlAmplitudeSineSweepTable;
            ObservableCollection<AmplitudeSineSweepComponent> newValue = e.NewValue as ObservableCollection<AmplitudeSineSweepComponent>;
            ObservableCollection<AmplitudeSineSweepComponent> oldValue = e.OldValue as ObservableCollection<AmplitudeSineSweepComponent>;
            if (oldValue != null)
            {
                // Unhooking first means the replaced collection can no longer add or remove rows
                // in this table.
                oldValue.CollectionChanged -= new NotifyCollectionChangedEventHandler(userControlAmplitudeSineSweepTable.AmplitudeSineSweeps_CollectionChanged);
            }
            // Clears every row before the new collection is shown, whether or not there was an old
            // collection.
            userControlAmplitudeSineSweepTable.AmplitudeSineSweeps_CollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            if (newValue != null)
            {
                newValue.CollectionChanged += new NotifyCollectionChangedEventHandler(userControlAmplitudeSineSweepTable.AmplitudeSineSweeps_CollectionChanged);
                // Replays the whole new collection as one Add event, so a collection of three
                // items yields three rows in collection order; later changes arrive through the
                // subscription above.
                userControlAmplitudeSineSweepTable.AmplitudeSineSweeps_CollectionChanged(newValue, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newValue));
            }
        }
        private void AmplitudeSineSweeps_CollectionChanged(object sender, NotifyCollectionChangedEventArgs d)
        {
            if (d.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (object itemAdded in d.NewItems)
                {
                    // Each new row is subscribed to its remove request before it is shown. An item
                    // that is not an AmplitudeSineSweepComponent still gets a row, and that row
                    // edits its own default component.
                    UserControlAmplitudeSineSweepRow row = new UserControlAmplitudeSineSweepRow();
                    row.UserControlAmplitudeSineSweepRowRemoved += new UserControlAmplitudeSineSweepRow.UserControlAmplitudeSineSweepRowRemovedEventHandler(this.Row_UserControlAmplitudeSineSweepRowRemoved);
                    AmplitudeSineSweepComponent fssw = itemAdded as AmplitudeSineSweepComponent;
                    if (fssw != null)
                    {
                        row.AmplitudeSineSweep = fssw;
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
                    AmplitudeSineSweepComponent fssw = itemRemoved as AmplitudeSineSweepComponent;
                    if (fssw != null)
                    {
                        UserControlAmplitudeSineSweepRow foundRow = null;
                        // The row is found by Id rather than by reference, and with duplicate Ids
                        // the first matching row in panel order is taken. The loop casts every
                        // child, so stackPanelRows is expected to hold only rows.
                        foreach (UserControlAmplitudeSineSweepRow row in this.stackPanelRows.Children)
                        {
                            if (row.AmplitudeSineSweep.Id == fssw.Id)
                            {
                                foundRow = row;
                                break;
                            }
                        }
                        if (foundRow != null)
                        {
                            // Detaching before removal drops the discarded row's reference to this
                            // table's handler.
                            foundRow.UserControlAmplitudeSineSweepRowRemoved -= new UserControlAmplitudeSineSweepRow.UserControlAmplitudeSineSweepRowRemovedEventHandler(this.Row_UserControlAmplitudeSineSweepRowRemoved);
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
                UserControlAmplitudeSineSweepRow row = null;
                int nCount = this.stackPanelRows.Children.Count;
                // The count is taken once and index 0 is removed each pass, because Children
                // cannot be changed while it is being enumerated. With 3 rows, index 0 is removed
                // three times.
                for (int i = 0; i < nCount; ++i)
                {
                    row = this.stackPanelRows.Children[0] as UserControlAmplitudeSineSweepRow;
                    if (row != null)
                    {
                        row.UserControlAmplitudeSineSweepRowRemoved -= new UserControlAmplitudeSineSweepRow.UserControlAmplitudeSineSweepRowRemovedEventHandler(this.Row_UserControlAmplitudeSineSweepRowRemoved);
                    }
                    this.stackPanelRows.Children.RemoveAt(0);
                }
            }
        }
        /// <summary>
        /// Reached when a row's remove button is clicked. Removing the first equal item raises a
        /// CollectionChanged Remove, and that handler drops the row, so the panel is not touched
        /// here.
        /// </summary>
        private void Row_UserControlAmplitudeSineSweepRowRemoved(object sender)
        {
            UserControlAmplitudeSineSweepRow userControlAmplitudeSineSweepRow = sender as UserControlAmplitudeSineSweepRow;
            if (userControlAmplitudeSineSweepRow != null)
            {
                this.AmplitudeSineSweeps.Remove(userControlAmplitudeSineSweepRow.AmplitudeSineSweep);
            }
        }
        /// <summary>
        /// Requires AmplitudeSineSweeps to be assigned. The new default component gets its row
        /// through the Add branch of the CollectionChanged handler.
        /// </summary>
        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            this.AmplitudeSineSweeps.Add(new AmplitudeSineSweepComponent());
        }
    }
}
