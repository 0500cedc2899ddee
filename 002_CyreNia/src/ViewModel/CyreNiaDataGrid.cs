/*
 * Keeps the grid's selection and each row item's IsSelected flag in step in both directions. The
 * grid registers itself with the data service's RecordedPoints when constructed, and pushes
 * selection changes onto items by setting their IsSelected property through reflection. Each row
 * container, supplied by GetContainerForItemOverride, copies its item's flag into the context's
 * SelectedItems when prepared. It then weakly listens for IsSelected changes, so a flag changed
 * elsewhere, such as by a chart marker, adds the item to or removes it from the grid selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using Xceed.Wpf.DataGrid;
using System.Reflection;
using System.ComponentModel;
using CyreNia.Model;
using CyreNia.Services;
using CommonServiceLocator;

namespace CyreNia.ViewModel
{
    public class CyreNiaDataGrid : DataGridControl
    {
        public CyreNiaDataGrid()
            : base()
        {
            // Handles bindings between items in the grid and external subscribers (LightningChart data series)
            
            this.SelectionChanged += OnSelectionChanged;

            // Set grid reference in data service
            IDataService dataService = ServiceLocator.Current.GetInstance<IDataService>();
            // The service is resolved through the service locator, so IDataService must be
            // registered before any grid is constructed; the last grid built is the one
            // RecordedPoints holds.
            CyreNiaDataGrid sender = this;
            dataService.RecordedPoints.DataGrid = sender;
        }

        /// <summary>
        /// Reflection lets any item type with a public writable IsSelected take part; items without
        /// one are skipped, and other data is left untouched.
        /// </summary>
        void OnSelectionChanged(Object sender, DataGridSelectionChangedEventArgs e)
        {
            foreach (SelectionInfo selInfo in e.SelectionInfos)
            {
                for (int i = 0; i < selInfo.AddedItems.Count; i++)
                {
                    PropertyInfo isSelectedProperty = selInfo.AddedItems[i].GetType().GetProperty("IsSelected", BindingFlags.Public | BindingFlags.Instance);
                    if ((isSelectedProperty != null) && (isSelectedProperty.CanWrite))
                    {
                        isSelectedProperty.SetValue(selInfo.AddedItems[i], true);
                    }
                }
                for (int i = 0; i < selInfo.RemovedItems.Count; i++)
                {
                    PropertyInfo isSelectedProperty = selInfo.RemovedItems[i].GetType().GetProperty("IsSelected", BindingFlags.Public | BindingFlags.Instance);
                    if ((isSelectedProperty != null) && (isSelectedProperty.CanWrite))
                    {
                        isSelectedProperty.SetValue(selInfo.RemovedItems[i], false);
                    }
                }
            }
        }

        /// <summary>
        /// Every row the grid creates is a CyreNiaDataRow, which is what wires item flags back into
        /// the grid selection.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CyreNiaDataRow();
        }
    }

    public class CyreNiaDataRow : DataRow, IWeakEventListener
    {

        #region Protected Methods

        /// <summary>
        /// Items are expected to be DataGridPoint; the cast below throws for any other type. After
        /// syncing, the row subscribes through PropertyChangedEventManager, whose weak reference
        /// lets the item be collected without the row being kept alive by it.
        /// </summary>
        protected override void PrepareContainer(DataGridContext dataGridContext, object item)
        {
            base.PrepareContainer(dataGridContext, item);

            // Sync grid point with recorded marker login (look at recordedMarker_PositionChanged for logic)
            if (((DataGridPoint) item).IsSelected)
            {
                dataGridContext.SelectedItems.Add(item);
            }
            else
            {
                dataGridContext.SelectedItems.Remove(item);
            }

            // listen to PropertyChanged
            PropertyChangedEventManager.AddListener(item as INotifyPropertyChanged, this, "IsSelected");
        }

        /// <summary>
        /// The item is read from DataContext and unsubscribed before base.ClearContainer runs,
        /// which is called last.
        /// </summary>
        protected override void ClearContainer()
        {
            var item = base.DataContext;
            // stop listening to PropertyChanged

            PropertyChangedEventManager.RemoveListener(item as INotifyPropertyChanged, this, "IsSelected");
            
            DataGridPoint dgp = item as DataGridPoint;
            if (dgp != null)
            {
                // Only unselected items are removed, so an item whose IsSelected is true stays in
                // SelectedItems after its row container is cleared.
                if (dgp.IsSelected == false)
                {
                    var context = DataGridControl.GetDataGridContext(this);
                    context.SelectedItems.Remove(item);
                }
            }

            base.ClearContainer();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Mirrors one item's flag into SelectedItems: true adds the item, false removes it only if
        /// present. Any exception, such as from a non-bool IsSelected, is swallowed and leaves the
        /// selection unchanged.
        /// </summary>
        private void UpdateSelectedItems(object item)
        {
            var selectedItems = Xceed.Wpf.DataGrid.DataGridControl.GetDataGridContext(this).SelectedItems;

            try
            {
                PropertyInfo isSelectedProperty = item.GetType().GetProperty("IsSelected", BindingFlags.Public | BindingFlags.Instance);
                if ((isSelectedProperty != null) && (isSelectedProperty.CanWrite))
                {
                    if ((bool) isSelectedProperty.GetValue(item))
                    {
                        selectedItems.Add(item);
                    }
                    else if (selectedItems.Contains(item))
                    {
                        selectedItems.Remove(item);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        #endregion

        #region IWeakEventListener

        /// <summary>
        /// Returns true for every event; only events from PropertyChangedEventManager trigger a
        /// sync.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(PropertyChangedEventManager))
            {
                UpdateSelectedItems(sender);
            }

            return true;
        }

        #endregion   
    }
}
