/*
 * Stores intensity grid data as a collection of point collections, each inner collection being a
 * list of IntensityPoint. A dependency property tells the owning series whether the outer level
 * holds columns or rows. The order can only change while the matrix is empty, and a change is
 * pushed straight into the owning series' m_fastDataOrder through a weak reference. AddRange
 * either appends through the base collection or, when discarding old data, shifts in the new
 * collections while keeping the count fixed, and reports the whole change as one Replace
 * notification.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Collections;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    public class IntensityPointMatrix : ChildObjectCollection<IntensityPointCollection>
    {
        #region Public types
        public enum ColsRowsOrder
        {
            ColumnsRows,
            RowsColumns
        }
        #endregion

        #region Public constructors.

        public IntensityPointMatrix()
        {
            // IntensityPointCollection sets the same m_uiFlagsForCollectionChange value.
            m_uiFlagsForCollectionChange = 0x20;

        }

        #endregion

        #region Public properties

        /// <summary>
        /// Order of the data in the matrix.
        /// </summary>
        public ColsRowsOrder ColumnsRowsOrder
        {
            get { return (ColsRowsOrder)GetValue(ColumnsRowsOrderProperty); }
            set { SetValue(ColumnsRowsOrderProperty, value); }
        }
        public static readonly DependencyProperty ColumnsRowsOrderProperty = DependencyProperty.Register(
            "ColumnsRowsOrder",
            typeof(ColsRowsOrder),
            typeof(IntensityPointMatrix),
            new PropertyMetadata(ColsRowsOrder.ColumnsRows, ColumnsRowsOrderChanged, ColumnsRowsOrderCoerce)
            );
        /// <summary>
        /// The callback acts only while the weak reference's target is still alive. A value outside
        /// the two enum members throws NotImplementedException.
        /// </summary>
        private static void ColumnsRowsOrderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WeakReference wrOwner = (d as IntensityPointMatrix).m_ownerWeakReference;
            if (wrOwner.IsAlive)
            {
                switch ((ColsRowsOrder)e.NewValue)
                {
                    case ColsRowsOrder.ColumnsRows:
                        (wrOwner.Target as IntensitySeriesBase).m_fastDataOrder = IntensityGridValuesDataOrder.ColumnsRows;
                        break;
                    case ColsRowsOrder.RowsColumns:
                        (wrOwner.Target as IntensitySeriesBase).m_fastDataOrder = IntensityGridValuesDataOrder.RowsColumns;
                        break;
                    default:
                        throw new NotImplementedException();
                }
            }


        }
        /// <summary>
        /// Once the matrix holds any items, coercion returns the current value, so a change is
        /// ignored and the changed callback does not run. For example, with five columns loaded,
        /// setting RowsColumns leaves ColumnsRows in place. An empty matrix accepts the new value.
        /// </summary>
        private static object ColumnsRowsOrderCoerce(DependencyObject d, object baseValue)
        {
            IntensityPointMatrix matrix = d as IntensityPointMatrix;
            if (matrix != null)
            {
                if (matrix.Count > 0)
                {
                    return matrix.ColumnsRowsOrder;
                }
                else
                {
                    return baseValue;
                }
            }
            else
            {
                return ColsRowsOrder.ColumnsRows;
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Without discardOld, the collections are appended by the base AddRange. With discardOld,
        /// the count never changes: the newest collections push out the oldest, and when the matrix
        /// is empty nothing is added.
        /// </summary>
        public void AddRange(IList<IntensityPointCollection> collections, bool discardOld)
        {
            if (discardOld)
            {
                // The collection's own handler is detached during the slot assignments and
                // reattached before the single Replace event, so it sees that one event rather
                // than any raised per slot.
                m_thisAsINotifyCollectionChanged.CollectionChanged -=
                   new NotifyCollectionChangedEventHandler(ChildObjectCollection_CollectionChanged);

                IntensityPointCollection[] cOld = null;
                IntensityPointCollection[] cNew = null;

                if (collections.Count < this.Count)
                {
                    m_bIgnoreChangedCallback = true;
                    cOld = new IntensityPointCollection[this.Count];
                    cNew = new IntensityPointCollection[this.Count];
                    CopyTo(cOld, 0);

                    // iExc works out to collections.Count, the number of old entries to drop. With
                    // [A,B,C,D,E] and new [F,G], the surviving C, D and E move to the front and F
                    // and G fill the tail, giving [C,D,E,F,G]. cOld holds the original five and
                    // cNew the result.
                    int iExc = this.Count + collections.Count - this.Count;
                    int i = 0;
                    for (int iO = iExc; iO < this.Count; iO++)
                    {
                        cNew[i++] = this[iO];
                        this[iO - iExc] = this[iO];
                    }
                    for (int iN = 0; iN < iExc; iN++)
                    {
                        cNew[i++] = collections[iN];
                        this[this.Count - iExc + iN] = collections[iN];
                    }
                    m_bIgnoreChangedCallback = false;
                }
                else
                {
                    // With at least as many new collections as slots, only the last this.Count of
                    // them are kept. For example, three slots and new [P,Q,R,S,T] give iExc 2, and
                    // the slots become [R,S,T].
                    int iExc = collections.Count - this.Count;
                    if (iExc > 0)
                    {
                        IntensityPointCollection[] cCopy = new IntensityPointCollection[this.Count];
                        for (int i = 0; i < this.Count; i++)
                        {
                            cCopy[i] = collections[iExc + i];

                        }
                        collections = cCopy;
                    }

                    cOld = new IntensityPointCollection[this.Count];
                    cNew = new IntensityPointCollection[this.Count];


                    m_bIgnoreChangedCallback = true;
                    for (int i = 0; i < this.Count; i++)
                    {
                        cOld[i] = this[i];
                        this[i] = collections[i];
                        cNew[i] = this[i];
                    }
                    m_bIgnoreChangedCallback = false;




                }

                m_thisAsINotifyCollectionChanged.CollectionChanged +=
                    new NotifyCollectionChangedEventHandler(ChildObjectCollection_CollectionChanged);

                // The event is raised after the handler is reattached, reporting the old and new
                // contents as one Replace that covers every slot.
                InvokeCollectionChanged(this,
                    new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Replace,
                    cNew,
                    cOld));

            }
            else
            {
                this.AddRange(collections);
            }

        }
        #endregion
    }

    /// <summary>
    /// Holds the IntensityPoint list for one column or row of the matrix, with the same
    /// collection-change flag value as IntensityPointMatrix.
    /// </summary>
    public class IntensityPointCollection : ChildObjectCollection<IntensityPoint>
    {
        public IntensityPointCollection()
        {
            m_uiFlagsForCollectionChange = 0x20;
        }
    }
}
