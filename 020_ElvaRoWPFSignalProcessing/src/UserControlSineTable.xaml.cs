/*
 * Mirrors a bindable ObservableCollection of sine components as a stack of sine rows. A new Sines
 * value unhooks the previous collection, clears the panel, hooks the new collection and adds a row
 * for each existing item. Afterwards, Add and Remove notifications maintain the rows one at a
 * time. The add and remove buttons only edit the collection, and the panel is updated through the
 * notification handler.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Interaction logic for UserControlSineTable.xaml.
    /// </summary>
    internal partial class UserControlSineTable : UserControl
    {
        /// <summary>
        /// As a dependency property, Sines can be bound in XAML, and OnSinesChanged is called on
        /// every change of its value.
        /// </summary>
        public static readonly DependencyProperty SinesProperty = DependencyProperty.Register("Sines", typeof(ObservableCollection<SineComponent>), typeof(UserControlSineTable), new PropertyMetadata(new PropertyChangedCallback(OnSinesChanged)));

        private static void OnSinesChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var control = obj as UserControlSineTable;
            var newValue = e.NewValue as ObservableCollection<SineComponent>;
            var oldValue = e.OldValue as ObservableCollection<SineComponent>;

            if (oldValue != null)
            {
                oldValue.CollectionChanged -= control!.OnSinesCollectionChanged;
            }
            // The synthetic Reset empties the panel even when no collection was set before.
            control!.OnSinesCollectionChanged(control, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

            if (newValue != null)
            {
                // Items already in the collection get their rows here; later changes arrive
                // through the subscription.
                newValue.CollectionChanged += control!.OnSinesCollectionChanged;
                control.OnSinesCollectionChanged(newValue, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newValue));
            }
        }

        private void OnSinesCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var n in e.NewItems!)
                {
                    var row = new UserControlSineRow();
                    // Each row's remove request is wired to this table and unwired again in the
                    // Remove and Reset branches, so detached rows stop calling back.
                    row.RemoveButtonClick += OnSineRowRemoveButtonClicked;
                    var n2 = n as SineComponent;
                    if (n2 != null)
                    {
                        row.Sine = n2;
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
                    var n2 = n as SineComponent;
                    if (n2 != null)
                    {
                        UserControlSineRow? row = null;
                        // The lookup compares Id values, not references, and stops at the first
                        // match; children are cast to UserControlSineRow as the loop goes, and an
                        // Id with no row removes nothing.
                        foreach (UserControlSineRow r in stackPanelRows.Children)
                        {
                            if (r.Sine.Id == n2.Id)
                            {
                                row = r;
                                break;
                            }
                        }
                        if (row != null)
                        {
                            row.RemoveButtonClick -= OnSineRowRemoveButtonClicked;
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
                UserControlSineRow? row;
                // i holds the count taken before removal starts, because Children.Count drops on
                // each pass; with two rows, the first pass removes the old first row and the
                // second removes the one that moved into its place.
                for (int i = stackPanelRows.Children.Count, j = 0; j < i; j++)
                {
                    row = stackPanelRows.Children[0] as UserControlSineRow;
                    if (row != null)
                    {
                        row.RemoveButtonClick -= OnSineRowRemoveButtonClicked;
                    }
                    stackPanelRows.Children.RemoveAt(0);
                }
            }
        }

        public UserControlSineTable()
        {
            InitializeComponent();
        }

        public ObservableCollection<SineComponent>? Sines
        {
            get
            {
                return this.GetValue(SinesProperty) as ObservableCollection<SineComponent>;
            }
            set
            {
                this.SetValue(SinesProperty, value);
            }
        }


        private void OnSineRowRemoveButtonClicked(object sender)
        {
            var row = sender as UserControlSineRow;
            if (row != null)
            {
                // Removal from Sines triggers the Remove notification that detaches and drops this
                // row; it requires Sines to be set, or the access throws.
                Sines!.Remove(row.Sine);
            }
        }


        private void OnButtonAddClick(object sender, RoutedEventArgs e)
        {
            // The row for the new component is created by the Add branch once the collection
            // reports the item.
            Sines!.Add(new SineComponent());
        }
    }
}
