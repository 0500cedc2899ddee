/*
 * Keeps a stack of noise rows in step with a bindable ObservableCollection of noise components.
 * When Noises changes, the table unhooks the old collection, clears every row, hooks the new one
 * and builds rows for its existing items. Later Add and Remove notifications then create or drop
 * single rows. Both buttons change only the collection, and the resulting notification updates the
 * panel.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Interaction logic for UserControlRandomNoiseTable.xaml.
    /// </summary>
    internal partial class UserControlRandomNoiseTable : UserControl
    {
        /// <summary>
        /// Registering a dependency property lets Noises be set through WPF binding, and
        /// OnNoisesChanged runs whenever its value changes, including the first change from null.
        /// </summary>
        public static readonly DependencyProperty NoisesProperty = DependencyProperty.Register("Noises", typeof(ObservableCollection<RandomNoiseComponent>), typeof(UserControlRandomNoiseTable), new PropertyMetadata(new PropertyChangedCallback(OnNoisesChanged)));

        private static void OnNoisesChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var control = obj as UserControlRandomNoiseTable;
            var newValue = e.NewValue as ObservableCollection<RandomNoiseComponent>;
            var oldValue = e.OldValue as ObservableCollection<RandomNoiseComponent>;

            if (oldValue != null)
            {
                oldValue.CollectionChanged -= control!.OnNoisesCollectionChanged;
            }
            // The synthetic Reset empties the panel even when no old collection existed, so no row
            // from a previous collection survives the switch.
            control!.OnNoisesCollectionChanged(control, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

            if (newValue != null)
            {
                // Items already in the collection get their rows here; later changes arrive
                // through the subscription.
                newValue.CollectionChanged += control!.OnNoisesCollectionChanged;
                control.OnNoisesCollectionChanged(newValue, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newValue));
            }
        }

        public UserControlRandomNoiseTable()
        {
            InitializeComponent();
        }

        public ObservableCollection<RandomNoiseComponent>? Noises
        {
            get
            {
                return this.GetValue(NoisesProperty) as ObservableCollection<RandomNoiseComponent>;
            }
            set
            {
                this.SetValue(NoisesProperty, value);
            }
        }

        private void OnNoisesCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var n in e.NewItems!)
                {
                    var row = new UserControlRandomNoiseRow();
                    // The table listens to each row's remove request and drops that subscription
                    // whenever the row leaves the panel. An item that is not a
                    // RandomNoiseComponent still gets a row, backed by the row's own default
                    // component.
                    row.RemoveButtonClick += OnNoiseRowRemoveButtonClicked;
                    var n2 = n as RandomNoiseComponent;
                    if (n2 != null)
                    {
                        row.Noise = n2;
                    }
                    stackPanelRows.Children.Add(row);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {

            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var n in e.OldItems!)
                {
                    var n2 = n as RandomNoiseComponent;
                    if (n2 != null)
                    {
                        UserControlRandomNoiseRow? row = null;
                        // Rows are matched by component Id rather than by reference, and children
                        // are cast to UserControlRandomNoiseRow as the loop walks them; if no Id
                        // matches, the panel is left unchanged.
                        foreach (UserControlRandomNoiseRow r in stackPanelRows.Children)
                        {
                            if (r.Noise.Id == n2.Id)
                            {
                                row = r;
                                break;
                            }
                        }
                        if (row != null)
                        {
                            row.RemoveButtonClick -= OnNoiseRowRemoveButtonClicked;
                            stackPanelRows.Children.Remove(row);
                        }
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {

            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                UserControlRandomNoiseRow? row;
                // The starting count is kept in i because Children.Count shrinks on each pass;
                // with three rows, each of three passes removes whichever row is currently at
                // index 0.
                for (int i = stackPanelRows.Children.Count, j = 0; j < i; j++)
                {
                    row = stackPanelRows.Children[0] as UserControlRandomNoiseRow;
                    if (row != null)
                    {
                        row.RemoveButtonClick -= OnNoiseRowRemoveButtonClicked;
                    }
                    stackPanelRows.Children.RemoveAt(0);
                }
            }
        }

        private void OnNoiseRowRemoveButtonClicked(object sender)
        {
            var row = sender as UserControlRandomNoiseRow;
            if (row != null)
            {
                // Removing from the collection raises the Remove notification, and that handler,
                // not this one, takes the row off the panel; Noises must be set, or this access
                // throws.
                Noises!.Remove(row.Noise);
            }
        }

        private void OnButtonAddClick(object sender, RoutedEventArgs e)
        {
            // The row for the new component appears through the Add notification rather than being
            // built here.
            Noises!.Add(new RandomNoiseComponent());
        }
    }
}
