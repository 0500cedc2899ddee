// NotifyPropertyChanges, for MapConverter's shape-file conversion.
using System;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting.Maps
{
    public class NotifyPropertyChanges : INotifyPropertyChanged
    {
        /// <summary>
        /// The empty delegate means the event is never null, so the check below always passes. A
        /// handler is invoked even when no subscriber has been added.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        public void NotifyPropertyChanged( String propertyName = "" )
        {
            if( this.PropertyChanged != null )
            {
                this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
            }
        }
    }
}
