/*
 * Shows an observable collection of amplitude sine sweep components as a stack of row controls and
 * keeps the rows in step with the collection. Setting AmplitudeSineSweeps moves the
 * CollectionChanged subscription to the new collection, clears all rows and builds one row per
 * item. After that, Add and Remove notifications add or drop rows. A row's remove button goes back
 * through the collection: the table removes the row's component, and the resulting Remove
 * notification takes the row off the panel. Move and Replace notifications leave the rows
 * unchanged.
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
    /// Interaction logic for UserControlAmplitudeSineSweepTable.xaml
    /// </summary>
    internal partial class UserControlAmplitudeSineSweepTable : UserControl
    {
        /// <summary>
        /// Changes to this property, including the first assignment, run
        /// OnComponentsPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty AmplitudeSineSweepsProperty = DependencyProperty.Register("AmplitudeSineSweeps", typeof(ObservableCollection<AmplitudeSineSweepComponent>), typeof(UserControlAmplitudeSineSweepTable), new PropertyMetadata(OnComponentsPropertyChanged));

        /// <summary>
        /// The event subscription moves here and the rows are rebuilt for the new collection.
        /// Afterwards rows are created and removed solely in response to CollectionChanged
        /// notifications.
        /// </summary>
        private static void OnComponentsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            UserControlAmplitudeSineSweepTable lookupTable = sender as UserControlAmplitudeSineSweepTable;
            ObservableCollection<AmplitudeSineSweepComponent> newData = e.NewValue as ObservableCollection<AmplitudeSineSweepComponent>;
            ObservableCollection<AmplitudeSineSweepComponent> oldData = e.OldValue as ObservableCollection<AmplitudeSineSweepComponent>;
            // Detaching from the old collection stops its later changes from adding or removing
            // rows here.
            if (oldData != null)
            {
                oldData.CollectionChanged -= new NotifyCollectionChangedEventHandler(lookupTable.AmplitudeSineSweeps_CollectionChanged);
            }
            // The Reset runs whether or not there was an old collection, so any rows present are
            // removed before the new ones are built.
            lookupTable.AmplitudeSineSweeps_CollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            if (newData != null)
            {
                newData.CollectionChanged += new NotifyCollectionChangedEventHandler(lookupTable.AmplitudeSineSweeps_CollectionChanged);
                // The whole new collection is passed as the list of added items, so an empty
                // collection leaves the panel empty and three items produce three rows in
                // collection order.
                lookupTable.AmplitudeSineSweeps_CollectionChanged(newData, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newData));
            }
        }

        public UserControlAmplitudeSineSweepTable()
        {
            InitializeComponent();
        }

        public ObservableCollection<AmplitudeSineSweepComponent> AmplitudeSineSweeps
        {
            get { return GetValue(AmplitudeSineSweepsProperty) as ObservableCollection<AmplitudeSineSweepComponent>; }
            set { SetValue(AmplitudeSineSweepsProperty, value); }
        }

        private void AmplitudeSineSweeps_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        // New rows are appended at the end of the panel; the event's starting
                        // index is not used.
                        foreach (object obj in e.NewItems)
                        {
                            UserControlAmplitudeSineSweepRow newRow = new UserControlAmplitudeSineSweepRow();
                            newRow.RemovedRow += new UserControlAmplitudeSineSweepRow.RemovedRowHandler(UserAmplitudeSineSweepRowRemoved);
                            AmplitudeSineSweepComponent component = obj as AmplitudeSineSweepComponent;
                            // An item of another type still gets a row, which keeps its own
                            // default component.
                            if (component != null)
                                newRow.Component = component;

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
                            AmplitudeSineSweepComponent component = obj as AmplitudeSineSweepComponent;
                            if (component != null)
                            {
                                UserControlAmplitudeSineSweepRow removeRow = null;
                                foreach (UserControlAmplitudeSineSweepRow item in stackPanelRows.Children)
                                {
                                    // Rows are matched to removed components by Id, and only the
                                    // first matching row is removed.
                                    if (item.Component.Id == component.Id)
                                    {
                                        removeRow = item;
                                        break;
                                    }
                                }
                                if (removeRow != null)
                                {
                                    // Detaching before removal keeps a removed row from calling
                                    // back into this table.
                                    removeRow.RemovedRow -= new UserControlAmplitudeSineSweepRow.RemovedRowHandler(UserAmplitudeSineSweepRowRemoved);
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
                        UserControlAmplitudeSineSweepRow removeRow = null;
                        // The count is captured before the loop because Children shrinks on every
                        // RemoveAt; with three rows, index 0 is removed three times.
                        int rows = stackPanelRows.Children.Count;
                        for (int i = 0; i < rows; i++)
                        {
                            removeRow = stackPanelRows.Children[0] as UserControlAmplitudeSineSweepRow;
                            if (removeRow != null)
                                removeRow.RemovedRow -= new UserControlAmplitudeSineSweepRow.RemovedRowHandler(UserAmplitudeSineSweepRowRemoved);
                            stackPanelRows.Children.RemoveAt(0);
                        }
                    }
                    break;
            }
        }

        private void UserAmplitudeSineSweepRowRemoved(object sender)
        {
            var row = sender as UserControlAmplitudeSineSweepRow;
            if (row != null)
                AmplitudeSineSweeps.Remove(row.Component);
        }

        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            // The new component reaches the panel through the Add notification this raises.
            AmplitudeSineSweeps.Add(new AmplitudeSineSweepComponent());
        }
    }
}
