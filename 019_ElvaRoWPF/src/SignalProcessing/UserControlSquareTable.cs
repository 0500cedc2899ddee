/*
 * Shows one UserControlSquareRow per SquareComponent in a bound ObservableCollection and keeps the
 * rows in step with it. Assigning Squares runs SquaresChanged, which drops the old rows and
 * subscription and replays the new collection's items as one Add. After that, CollectionChanged
 * adds a row per added item and removes the row whose component Id matches a removed one. The add
 * button and the rows' remove events also work only through the collection, and the rows follow
 * from its events.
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
    /// Interaction logic for UserControlSquareTable.xaml
    /// </summary>
    internal partial class UserControlSquareTable : UserControl
    {
        /// <summary>
        /// Square components 
        /// </summary>
        public static readonly DependencyProperty SquaresProperty = DependencyProperty.Register("Squares",
                                                                                      typeof(ObservableCollection<SquareComponent>),
                                                                                      typeof(UserControlSquareTable),
                                                                                      new PropertyMetadata(SquaresChanged));

        /// <summary>
        /// Squares
        /// </summary>
        public ObservableCollection<SquareComponent> Squares
        {
            get { return GetValue(SquaresProperty) as ObservableCollection<SquareComponent>; }
            set { SetValue(SquaresProperty, value); }
        }

        /// <summary>
        /// WPF calls this only when the value really changes, so assigning the same collection
        /// again neither clears nor rebuilds the rows.
        /// </summary>
        private static void SquaresChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UserControlSquareTable unit = d as UserControlSquareTable;
            ObservableCollection<SquareComponent> squares = e.NewValue as ObservableCollection<SquareComponent>;
            ObservableCollection<SquareComponent> oldSquares = e.OldValue as ObservableCollection<SquareComponent>;

            // The table listens only to the current collection. Rows built from the previous one
            // are removed and the new collection's items get theirs.
            if (oldSquares != null) oldSquares.CollectionChanged -= unit.CollectionChanged;
            // The Reset is passed straight to CollectionChanged, where it only empties the panel,
            // so it also works when there was no previous collection.
            unit.CollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            if (squares != null) squares.CollectionChanged += unit.CollectionChanged;     
            // The live collection is handed over as NewItems, so the Add branch builds one row per
            // item in collection order; an empty collection adds no rows.
            if (squares != null) unit.CollectionChanged(squares, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, squares));

        }
        /// <summary>
        /// Default construction
        /// </summary>
        public UserControlSquareTable()
        {
            InitializeComponent();
  
        }


        /// <summary>
        /// Mirrors collection changes as rows. Only Add creates rows; items present before
        /// binding are passed in as one Add by SquaresChanged.
        /// </summary>
        void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
          
                // Every item gets a fresh row with onRemoved wired here; an item that is not a
                // SquareComponent still gets a row, which keeps the row's own default component.
                foreach (Object newItem in e.NewItems)
                {
                    UserControlSquareRow row=new UserControlSquareRow();
                    row.onRemoved += new UserControlSquareRow.Removed(row_onRemoved);
                    SquareComponent square = newItem as SquareComponent;
                    if (square != null) row.Square = square;
                    stackPanelRows.Children.Add(row);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
                //Do nothing
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // A row is matched by comparing its component's Id with the removed item's Id
                // rather than by reference, and only the first match is taken; its handler is
                // detached before it leaves the panel.
                foreach (Object oldItem in e.OldItems)
                {
                    SquareComponent oldSquareComponent = oldItem as SquareComponent;
                    if (oldSquareComponent != null)
                    {                     
                        UserControlSquareRow rowToRemove = null;
                        foreach (UserControlSquareRow r in stackPanelRows.Children)
                        {
                            if (r.Square.Id == oldSquareComponent.Id)
                            {
                                rowToRemove = r;
                                break;
                            }
                        }
                        if (rowToRemove != null)
                        {
                            rowToRemove.onRemoved -= new UserControlSquareRow.Removed(row_onRemoved);
                            stackPanelRows.Children.Remove(rowToRemove);
                        }
                    }
                }               
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                //Do nothing
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                UserControlSquareRow row = null;
                // The count is read once and child 0 is removed that many times, so the loop never
                // indexes into a shrinking list: with 3 rows it removes index 0 three times. Clear
                // on an ObservableCollection raises Reset, so clearing Squares empties the panel
                // this way.
                int count = stackPanelRows.Children.Count;
                for (int i=0;i<count;i++) { 
                    row = stackPanelRows.Children[0] as UserControlSquareRow;
                    if (row != null) row.onRemoved -= new UserControlSquareRow.Removed(row_onRemoved);
                    stackPanelRows.Children.RemoveAt(0);    
                }
            }
        }
        

        /// <summary>
        /// Add button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {         
            // Only the collection changes here; the new row appears when the Add event reaches
            // CollectionChanged.
            Squares.Add(new SquareComponent());
        }


        private void row_onRemoved(object sender)
        {
            UserControlSquareRow row=sender as UserControlSquareRow;
            // The removal raises a Remove event whose handling deletes this row and unhooks this
            // method; if the component is not in Squares, Remove returns false and the row stays.
            if (row != null) Squares.Remove(row.Square);           
        }
    }
}
