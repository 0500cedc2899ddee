/*
 * Models a fixed-frequency sample with a marker interval, a whole number of sample periods picked
 * from candidates that MarkerIntervals derives from the frequency. The constructors set frequency,
 * the period 1000/frequency in milliseconds and a starting marker interval.
 * FixedIntervalMarkerRange gives the property grid its choices, and changes to frequency or series
 * re-announce MarkerInterval.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

using CommonServiceLocator;

using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

using CyreNia.Localization;
using CyreNia.Properties;
using CyreNia.Services;

namespace CyreNia.Model {

  [DataContract(Namespace = "")]
  public class FrequencySample : Sample {
    #region Fields
    /// <summary>
    /// Serialized with the sample; frequency and interval are assigned here but declared outside
    /// this class.
    /// </summary>
    [DataMember]
    int markerInterval;
    #endregion

    #region Constructors
    public FrequencySample() {
      frequency = Settings.Default.DefaultFrequency;
      // Sample period in milliseconds, so 250 Hz gives 4.0.
      interval = 1000.0 / frequency;
      markerInterval = MarkerIntervals(frequency)[0];
    }

    public FrequencySample(double frequency) {
      if (frequency < Settings.Default.MinFrequency) {
        throw new ArgumentOutOfRangeException(ErrorStrings.FrequencyLessThanMin);
      }
      this.frequency = frequency;
      interval = 1000.0 / frequency;
      // Picks the largest candidate i with 1000 / i >= 100, so i is at most 10. At 50 Hz the
      // candidates are 1..10, giving 10. If no candidate fits, the smallest candidate is taken.
      var intervals = MarkerIntervals(frequency);
      markerInterval = intervals.Where(i => 1000.0 / i >= 100).DefaultIfEmpty(intervals.First()).Last();
    }

    public FrequencySample(FrequencySample fs) : base(fs) {
      // This copy constructor requires only a positive frequency, not the configured minimum that
      // the frequency constructor enforces.
      if (fs.Frequency <= 0.0) {
        throw new ArgumentOutOfRangeException(ErrorStrings.FrequencyLessThanMin);
      }
      frequency = fs.Frequency;
      interval = 1000.0 / frequency;
      markerInterval = fs.markerInterval;
    }
    #endregion

    #region Properties
    public override double Frequency {
      get => base.Frequency;
      set {
        // markerInterval itself is kept; the notification only lets views re-query the candidates,
        // which depend on frequency.
        base.Frequency = value;
        RaisePropertyChanged("MarkerInterval");
      }
    }

    [Browsable(false)]
    public override double Interval => base.Interval;

    [LocalizedDisplay("FrequencySamplePropertyMarkerIntervalDisplay")]
    [LocalizedDescription("FrequencySamplePropertyMarkerIntervalDescription")]
    [ItemsSource(typeof(FixedIntervalMarkerRange))]
    public int MarkerInterval {
      get => markerInterval;
      set {
        if (value <= 0) { throw new ArgumentOutOfRangeException(ErrorStrings.MarkerIntervalLessThanZero); }
        Set(ref markerInterval, value);
      }
    }
    #endregion

    #region Methods
    [Browsable(false)]
    public static List<int> MarkerIntervals(double frequency, int max = 0) {
      if (frequency <= 0.0) { return new List<int>(); }
      int f = (int)Math.Round(frequency);
      return Enumerable.Range(1, max != 0 ? max : 100).Where(i => (i * 1000) % f == 0 && (1000.0 / f) * i >= 20).Take(10).ToList();
    }

    public override void Clear() {
      // Goes through the property so notifications fire, then resets the marker interval to the
      // first candidate for the default frequency.
      Frequency = Settings.Default.DefaultFrequency;
      markerInterval = MarkerIntervals(frequency)[0];
      base.Clear();
    }

    protected override void SeriesChanged() {
      base.SeriesChanged();
      RaisePropertyChanged("MarkerInterval");
    }
    #endregion
  }

  internal class FixedIntervalMarkerRange : IItemsSource {
    #region Methods
    /// <summary>
    /// The choices come from the selected profile's Fis frequency, not from the sample being
    /// edited; with no profile or Fis the collection is empty.
    /// </summary>
    public ItemCollection GetValues() {
      var c = new ItemCollection();
      var ds = ServiceLocator.Current.GetInstance<IDataService>();
      if (ds.SelectedProfile != null && ds.SelectedProfile.Fis != null) {
        FrequencySample.MarkerIntervals(ds.SelectedProfile.Fis.Frequency).ForEach(x => c.Add(x));
      }
      return c;
    }
    #endregion
  }
}
