/*
 * A point with X and Y coordinates and a selection flag; each property raises change notifications
 * through MvvmLight's ObservableObject, so a bound grid row refreshes when it is edited.
 */
using GalaSoft.MvvmLight;

namespace CyreNia.Model
{
    public class DataGridPoint : ObservableObject
    {
        private bool isSelected;
        private double x;
        private double y;

        /// <summary>
        /// Assigns the fields directly, so construction raises no PropertyChanged events.
        /// </summary>
        public DataGridPoint(double x, double y, bool isSelected = false)
        {
            this.x = x;
            this.y = y;
            this.isSelected = isSelected;
        }

        public double X
        {
            get { return this.x; }
            set { this.Set(ref this.x, value); }
        }

        public double Y
        {
            get { return this.y; }
            set { this.Set(ref this.y, value); }
        }

        public bool IsSelected
        {
            get { return this.isSelected; }
            set { this.Set(ref this.isSelected, value); }
        }
    }
}
