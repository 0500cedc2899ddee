using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using CyreNia.Model;

namespace CyreNia.ViewModel
{
    /// <summary>
    /// The points of a recording being edited, Interval milliseconds apart (X is the time in ms).
    /// Edits work on the selected points, or on all points when none is selected. Gain, scale and
    /// time adjustments are previews over the baseline values until applied; a shift (Add,
    /// Subtract) and the point edits change the baseline at once. A change of one point's Y is
    /// announced as a Replace at its index; anything else as a Reset.
    /// </summary>
    public class RecordedSelectedObservableCollection : ObservableCollection<DataGridPoint>
    {
        /// <summary>Points on each side that the filter averages over.</summary>
        private const int FilterPoints = 2;

        private List<double> baseline = new List<double>();
        private List<double> clipboard = new List<double>();
        private List<int> lockedRange;
        private int interval = 100;
        private int timeAdjust;
        private double positionScale = 100;
        private double filterGain;
        private bool rebuilding;

        // Held as object so the collection loads where WPF is absent (its edits are tested under Mono).
        private object dataGrid;

        /// <summary>The grid that shows these points.</summary>
        public CyreNiaDataGrid DataGrid
        {
            get { return (CyreNiaDataGrid)dataGrid; }
            set { dataGrid = value; }
        }

        /// <summary>Milliseconds between points; a change respaces the points.</summary>
        public int Interval
        {
            get { return interval; }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(Interval));
                }
                if (value == interval)
                {
                    return;
                }
                interval = value;
                Preview(nameof(Interval));
            }
        }

        /// <summary>Milliseconds by which every point is moved in time, pending until applied.</summary>
        public int TimeAdjust
        {
            get { return timeAdjust; }
            set { timeAdjust = value; Preview(nameof(TimeAdjust)); }
        }

        /// <summary>Scale in percent of the target points, 100 for none, pending until applied.</summary>
        public double PositionScale
        {
            get { return positionScale; }
            set { positionScale = value; Preview(nameof(PositionScale)); }
        }

        /// <summary>Weight of the neighbours averaged into each target point, 0 for none, pending until applied.</summary>
        public double FilterGain
        {
            get { return filterGain; }
            set { filterGain = value; Preview(nameof(FilterGain)); }
        }

        public bool HasSelection => Items.Any(p => p.IsSelected);

        /// <summary>
        /// Loads the values of a sample as the points to edit, with no pending adjustment.
        /// </summary>
        public void AddSample(Sample sample)
        {
            timeAdjust = 0;
            positionScale = 100;
            filterGain = 0;
            lockedRange = null;
            interval = Math.Max(1, (int)Math.Round(sample.Interval));
            baseline = new List<double>(sample.YValues);
            Rebuild(baseline, keepSelection: false);
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Interval)));
        }

        /// <summary>Makes the previewed values the baseline.</summary>
        public void ApplyGain() => Commit();

        public void PositionScaleApply() => Commit();

        public void TimeAdjustApply() => Commit();

        /// <summary>Drops every pending adjustment and the locked range, showing the baseline again.</summary>
        public void Reset()
        {
            timeAdjust = 0;
            positionScale = 100;
            filterGain = 0;
            lockedRange = null;
            Rebuild(baseline);
        }

        /// <summary>
        /// Fixes the points that Add and Subtract move, so they stay the same while the grid selection
        /// changes.
        /// </summary>
        public void LockSelectionRange()
        {
            lockedRange = Targets();
        }

        public void UnlockSelectionRange()
        {
            lockedRange = null;
        }

        /// <summary>Adds delta to the target points.</summary>
        public void Add(double delta)
        {
            foreach (int i in Targets())
            {
                baseline[i] += delta;
            }
            Preview(null);
        }

        /// <summary>Subtracts value from the target points.</summary>
        public void Subtract(double value)
        {
            Add(-value);
        }

        /// <summary>Removes the selected points.</summary>
        public void Delete()
        {
            var selected = new HashSet<int>(SelectedIndexes());
            if (selected.Count == 0)
            {
                return;
            }
            baseline = baseline.Where((y, i) => !selected.Contains(i)).ToList();
            lockedRange = null;
            Rebuild(baseline, keepSelection: false);
        }

        /// <summary>
        /// Inserts a point after the last selected point (after the last point when none is
        /// selected), halfway between it and the next one.
        /// </summary>
        public void Insert()
        {
            int at = InsertIndex();
            double value = baseline.Count == 0 ? 0 :
                at >= baseline.Count ? baseline[baseline.Count - 1] :
                at == 0 ? baseline[0] : (baseline[at - 1] + baseline[at]) / 2;
            baseline.Insert(at, value);
            Rebuild(baseline, keepSelection: false);
        }

        /// <summary>Keeps the values of the selected points for Paste.</summary>
        public void Copy()
        {
            clipboard = SelectedIndexes().Select(i => baseline[i]).ToList();
        }

        /// <summary>Inserts the copied values after the last selected point, or at the end.</summary>
        public void Paste()
        {
            if (clipboard.Count == 0)
            {
                return;
            }
            baseline.InsertRange(InsertIndex(), clipboard);
            Rebuild(baseline, keepSelection: false);
        }

        /// <summary>
        /// The times in ms of the selected points, as "first-last", or of the last point when none is
        /// selected; empty without points.
        /// </summary>
        public string GetRange()
        {
            List<int> selected = SelectedIndexes();
            if (Count == 0)
            {
                return string.Empty;
            }
            if (selected.Count == 0)
            {
                return Items[Count - 1].X.ToString(CultureInfo.CurrentCulture);
            }
            double first = Items[selected[0]].X;
            double last = Items[selected[selected.Count - 1]].X;
            return first.Equals(last)
                ? first.ToString(CultureInfo.CurrentCulture)
                : string.Format(CultureInfo.CurrentCulture, "{0}-{1}", first, last);
        }

        protected override void ClearItems()
        {
            foreach (DataGridPoint point in Items)
            {
                point.PropertyChanged -= Point_PropertyChanged;
            }
            baseline.Clear();
            lockedRange = null;
            base.ClearItems();
        }

        private List<int> SelectedIndexes()
        {
            return Enumerable.Range(0, Count).Where(i => Items[i].IsSelected).ToList();
        }

        /// <summary>The locked points, else the selected ones, else all.</summary>
        private List<int> Targets()
        {
            if (lockedRange != null)
            {
                return lockedRange.Where(i => i < baseline.Count).ToList();
            }
            List<int> selected = SelectedIndexes();
            return selected.Count > 0 ? selected : Enumerable.Range(0, baseline.Count).ToList();
        }

        private int InsertIndex()
        {
            List<int> selected = SelectedIndexes();
            return selected.Count > 0 ? selected[selected.Count - 1] + 1 : baseline.Count;
        }

        private void Commit()
        {
            baseline = Items.Select(p => p.Y).ToList();
        }

        /// <summary>
        /// Shows the baseline with the pending filter, scale and time adjustment applied, in that
        /// order.
        /// </summary>
        private void Preview(string propertyName)
        {
            double[] values = baseline.ToArray();
            List<int> targets = Targets();
            if (filterGain > 0 && values.Length > 0)
            {
                double[] filtered = Utilities.MovingAverageFilter(baseline.ToArray(), FilterPoints, filterGain);
                targets.ForEach(i => values[i] = filtered[i]);
            }
            if (!Utilities.AboutEqual(positionScale, 100))
            {
                targets.ForEach(i => values[i] = values[i] * positionScale / 100);
            }

            List<double> shown = values.ToList();
            int steps = timeAdjust / interval;
            if (steps > 0 && shown.Count > 0)
            {
                shown.InsertRange(0, Enumerable.Repeat(shown[0], steps));
            }
            else if (steps < 0)
            {
                shown.RemoveRange(0, Math.Min(-steps, shown.Count));
            }

            if (propertyName != null)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }
            Rebuild(shown);
        }

        /// <summary>
        /// Replaces the points with the values, Interval apart, and announces one Reset. The selection
        /// is kept by index unless told otherwise.
        /// </summary>
        private void Rebuild(IList<double> values, bool keepSelection = true)
        {
            var selected = keepSelection ? new HashSet<int>(SelectedIndexes()) : new HashSet<int>();
            rebuilding = true;
            foreach (DataGridPoint point in Items)
            {
                point.PropertyChanged -= Point_PropertyChanged;
            }
            Items.Clear();
            for (int i = 0; i < values.Count; i++)
            {
                var point = new DataGridPoint((double)i * interval, values[i], selected.Contains(i));
                point.PropertyChanged += Point_PropertyChanged;
                Items.Add(point);
            }
            rebuilding = false;
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// A point moved in the grid or on the chart becomes the baseline value at its index.
        /// </summary>
        private void Point_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (rebuilding || e.PropertyName != nameof(DataGridPoint.Y))
            {
                return;
            }
            var point = (DataGridPoint)sender;
            int index = Items.IndexOf(point);
            if (index < 0)
            {
                return;
            }
            if (index < baseline.Count)
            {
                baseline[index] = point.Y;
            }
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, point, point, index));
        }
    }
}
