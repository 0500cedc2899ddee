/*
 * Exposes the name of the data service's currently selected axis for binding, reading it afresh
 * from the service on every get.
 */
using System;
using GalaSoft.MvvmLight;
using CyreNia.Services;

namespace CyreNia.ViewModel
{
    public class SelectedAxisViewModel : ObservableObject
    {
        private IDataService dataService;

        public SelectedAxisViewModel(IDataService dataService)
        {
            this.dataService = dataService;
        }

        public String Name
        {
            get
            {
                // With no axis selected, the name is null rather than an exception.
                if (dataService.SelectedAxis == null)
                {
                    return null;
                }
                return dataService.SelectedAxis.Name;
            }
        }
    }
}
