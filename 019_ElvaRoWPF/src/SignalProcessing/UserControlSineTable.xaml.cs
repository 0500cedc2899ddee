/*
 * Shows one UserControlSineRow per SineComponent in the Sines collection and keeps the rows in
 * step with it. Assigning Sines clears all rows and moves the CollectionChanged subscription from
 * the old collection to the new one. It then replays the new collection's items as an Add, so
 * items already present get rows. Later Add and Remove notifications create or drop rows, while
 * Move and Replace change nothing. A row's remove button and the add button only change the
 * collection, and the notification that follows updates the rows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Interaction logic for UserControlSineTable.xaml
    /// </summary>
    internal partial class UserControlSineTable : UserControl
    {
        /// <summary>
        /// Rows are created from CollectionChanged notifications. Items already in a collection
        /// when it is assigned get their rows in DataSource_ValueChanged.
        /// </summary>
        public static readonly DependencyProperty SinesProperty =
            DependencyProperty.Register("Sines", typeof(ObservableCollection<SineComponent>), typeof(UserControlSineTable), new PropertyMetadata(DataSource_ValueChanged));

        private static void DataSource_ValueChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            UserControlSineTable obj = source as UserControlSineTable;
            ObservableCollection<SineComponent> oNewValue = e.NewValue as ObservableCollection<SineComponent>;
            ObservableCollection<SineComponent> oOldValue = e.OldValue as ObservableCollection<SineComponent>;
            // Unhooking the old collection stops its later changes from adding or removing rows
            // here.
            if (oOldValue != null)
            {
                oOldValue.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(obj.NotifyCollectionChangedEventHandler);
            }
            // Clearing first removes the old collection's rows even when the new value is null.
            obj.NotifyCollectionChangedEventHandler(null, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
            if (oNewValue != null)
            {
                oNewValue.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(obj.NotifyCollectionChangedEventHandler);
                // A synthetic Add carrying the whole collection builds rows for the items already
                // present; an empty collection adds none.
                obj.NotifyCollectionChangedEventHandler(oNewValue, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, oNewValue));
            }
        }

        void NotifyCollectionChangedEventHandler(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    foreach (object oItemToAdd in e.NewItems)
                    {
                        // Each row is subscribed to Removed so its remove button reaches
                        // UserControlTSeriesRow_Removed. Items that are not SineComponent still
                        // get a row, which edits its own default component.
                        UserControlSineRow oRow = new UserControlSineRow();
                        oRow.Removed += new UserControlSineRow.DelegateRemoved(UserControlTSeriesRow_Removed);
                        SineComponent ts = oItemToAdd as SineComponent;
                        if (ts!= null)
                        {
                            oRow.Sine = ts;
                        }
                        // Rows are always appended at the end of the panel, whatever index the
                        // notification carries.
                        stackPanelRows.Children.Add(oRow);
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (object oItemToRemove in e.OldItems)
                    {
                        SineComponent dataSourceToRemove = oItemToRemove as SineComponent;
                        if (dataSourceToRemove!= null)
                        {
                            //find corresponding visual controls
                            UserControlSineRow oRowFound = null;
                            // Rows are matched by Id, and only the first row with that Id is
                            // removed.
                            foreach (UserControlSineRow row in stackPanelRows.Children)
                            {
                                if (row.Sine.Id == dataSourceToRemove.Id)
                                {
                                    oRowFound = row;
                                    break;
                                }
                            }
                            //Remove the corresponding row from gui
                            if (oRowFound != null)
                            {
                                // Detaching Removed before removing the row leaves the table with
                                // no subscription on the discarded row.
                                oRowFound.Removed -= new UserControlSineRow.DelegateRemoved(UserControlTSeriesRow_Removed);
                                stackPanelRows.Children.Remove(oRowFound);
                            }
                        }
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    UserControlSineRow oRowToRemove = null;
                    // The count is read once and index 0 is removed on each pass, so every child
                    // goes. For example, with 3 rows the loop runs 3 times on the shrinking
                    // collection.
                    for (int i = stackPanelRows.Children.Count, ii = 0; ii < i; ii++)
                    {
                        oRowToRemove = stackPanelRows.Children[0] as UserControlSineRow;
                        if (oRowToRemove != null)
                        {
                            oRowToRemove.Removed -= new UserControlSineRow.DelegateRemoved(UserControlTSeriesRow_Removed);
                        }
                        stackPanelRows.Children.RemoveAt(0);
                    }
                    break;
            }
        }


        public UserControlSineTable()
        {
            InitializeComponent();
        }

        public ObservableCollection<SineComponent> Sines
        {
            get { return GetValue(SinesProperty) as ObservableCollection<SineComponent>; }
            set { SetValue(SinesProperty, value); }
        }


        private void UserControlTSeriesRow_Removed(object sender)
        {
            UserControlSineRow uc = sender as UserControlSineRow;
            if (uc != null)
            {
                // Removing the component from Sines raises a Remove notification, and that
                // notification is what takes the row off the panel.
                Sines.Remove(uc.Sine);
            }
        }
        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            // Sines must be set here; the new component gets its row from the Add notification
            // that follows.
            Sines.Add(new SineComponent());
        }
    }
}
