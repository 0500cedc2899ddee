// NotifyPropertyChanges: joined from 016_ElvaRo/src/WPF/BindableCharting/Maps/NotifyPropertyChanges.cs (the 016 flavour's copy; 008 holds none, 011's ShapeFileReader.cs is a rewrite on types no part declares) for MapConverter's shape-file conversion.
// Joined from 023_ElvaRoWPFCharting/src/Maps/NotifyPropertyChanges.cs (this flavour holds no copy), adapted to ElvaRo.WinForms.Charting.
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
