/*
 * A view model for one entry in a recent-projects list. It holds a file name and a command that
 * asks the data service to load that project.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using CyreNia.Messages;

namespace CyreNia.ViewModel
{
    public class RecentProjectViewModel : MyViewModelBase
    {
        private string fileName;

        public RecentProjectViewModel(string fileName, CyreNia.Services.IDataService dataService, CyreNia.Services.IDialogService dialogService) 
            : base(dataService, dialogService)
        {
            this.fileName = fileName;
            
            // The lambda captures the constructor's fileName argument, so the command loads the
            // name given at construction.
            this.RecentProjectOpenCommand = new GalaSoft.MvvmLight.CommandWpf.RelayCommand(() =>
            {
                dataService.ProjectLoad(fileName);
            });
        }

        public GalaSoft.MvvmLight.CommandWpf.RelayCommand RecentProjectOpenCommand { get; private set; }
    }
}
