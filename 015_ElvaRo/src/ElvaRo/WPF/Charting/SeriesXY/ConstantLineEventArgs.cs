/*
 * Event-argument classes carry the new begin and end values of a band, the new value of a constant
 * line, or the point where old data was dropped. Each value field starts as NaN until it is set.
 */
using System.Windows;
using System.Windows.Media.TextFormatting;

namespace ElvaRo.WPF.Charting.SeriesXY
{
    public class BandResizedByUserEventArgs : ChartEventArgs
    {
        public bool CancelRendering;

        public Band Band;

        /// <summary>
        /// NaN marks a value that has not been assigned. Test it with double.IsNaN, because NaN
        /// never equals itself.
        /// </summary>
        public double ValueBegin = double.NaN;

        public double ValueEnd = double.NaN;
    }

    public class ValuesChangedEventArgs : ChartEventArgs
    {
        public bool CancelRendering;

        public Band Band;

        public double NewBeginValue = double.NaN;

        public double NewEndValue = double.NaN;
    }

    public class ValueChangedEventArgs : ChartEventArgs
    {
        public bool CancelRendering;

        public ConstantLine ConstantLine;

        public double NewValue = double.NaN;
    }

    public abstract class OldDataDroppedEventArgs : ChartEventArgs
    {
        public double DroppedBeforeX = double.NaN;
        public double ExistingDataPointMinX = double.NaN;
    }
}
