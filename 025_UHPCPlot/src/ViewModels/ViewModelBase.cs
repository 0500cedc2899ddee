using System;
using System.ComponentModel;

namespace UHPC_Plot.ViewModels
{
    /// <summary>
    /// The change notification that the program's view models raise for their bindings, and
    /// their disposal: Dispose runs OnDisposing once.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        private bool disposed;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            OnDisposing();
        }

        /// <summary>
        /// Releases what the view model holds.
        /// </summary>
        protected virtual void OnDisposing()
        {
        }
    }
}
