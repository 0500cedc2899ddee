using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace UHPC_Plot.Model
{
    /// <summary>
    /// The part of a loaded file that the file list binds to and that a saved file list or
    /// configuration keeps: its names, check state, colour and group.
    /// </summary>
    public class UHPCFileModel : INotifyPropertyChanged
    {
        private bool isChecked = true;
        private string fileName = string.Empty;
        private string fullFileName = string.Empty;
        private Color color = Colors.Black;
        private int groupID = 1;
        private string groupName = string.Empty;
        private Color groupColor = Colors.Black;
        private int sortOrder;

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Only checked files are drawn.
        /// </summary>
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                if (value == isChecked)
                    return;
                isChecked = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The label shown for the file; the file name without path or extension when loaded.
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set
            {
                if (value == fileName)
                    return;
                fileName = value;
                NotifyPropertyChanged();
            }
        }

        public string FullFileName
        {
            get { return fullFileName; }
            set
            {
                if (value == fullFileName)
                    return;
                fullFileName = value;
                NotifyPropertyChanged();
            }
        }

        public Color Color
        {
            get { return color; }
            set
            {
                if (value == color)
                    return;
                color = value;
                NotifyPropertyChanged();
            }
        }

        public int GroupID
        {
            get { return groupID; }
            set
            {
                if (value == groupID)
                    return;
                groupID = value;
                NotifyPropertyChanged();
            }
        }

        public string GroupName
        {
            get { return groupName; }
            set
            {
                if (value == groupName)
                    return;
                groupName = value;
                NotifyPropertyChanged();
            }
        }

        public Color GroupColor
        {
            get { return groupColor; }
            set
            {
                if (value == groupColor)
                    return;
                groupColor = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The position of the file inside its group.
        /// </summary>
        public int SortOrder
        {
            get { return sortOrder; }
            set
            {
                if (value == sortOrder)
                    return;
                sortOrder = value;
                NotifyPropertyChanged();
            }
        }
    }
}
