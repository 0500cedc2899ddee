using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Trader.Routines;
using System;
using System.ComponentModel;
using System.Collections.Generic;

// project namespace.
namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Base class for all technical indicators.
    /// </summary>
    [Serializable]
    public class Indicator : VisualObject
    {
        #region Variables

        internal string _id = "";

        internal TradingChart _owner;
        internal ViewXY _view;

        private const string DefaultIndicatorTitle = "Indicator";
        internal string _title = DefaultIndicatorTitle;

        internal bool _objectsConstructed = false;
        internal ValueLabelType _valueLabelStyle;

        #region Source

        internal Indicator _sourceIndicator = null;
        internal OhlcField? _sourceField = null;
        internal int _sourceIndex;

        #endregion

        internal int _offset;

        #endregion
        public Indicator(TradingChart ownerChart, ViewXY ownerView)
        {
            _owner = ownerChart;
            _view = ownerView;
        }

        internal virtual void AttachToChart(TradingChart owner)
        {
            _owner = owner;
            _view = owner._viewXY;
        }
        /// <summary>
        /// Brackets the action in BeginUpdate/EndUpdate when an owner exists, so several chart
        /// changes redraw once; before the objects are built the action is skipped but the wrapper
        /// still runs.
        /// </summary>
        internal void ApplyIfConstructed(Action action)
        {
            bool newUpdate = _owner != null;
            if (newUpdate)
                _owner.BeginUpdate();

            if (_objectsConstructed)
                action();

            if (newUpdate)
                _owner.EndUpdate();
        }
        /// <summary>
        ///  Update the indicator based on the flags given.
        /// </summary>
        /// <param name="flags">Defines the parts of the indicator to be updated.</param>
        protected void Update(IndicatorUpdateFlags flags)
        {
            // Does nothing before the indicator is attached, since there is no chart to update
            // yet.
            if (_owner != null)
                _owner.UpdateIndicators(new List<Indicator> { this }, flags);
        }
        internal virtual void RemoveIndicator()
        {
            // Any indicator that reads its input from this one is detached before this one is
            // disposed, so no indicator is left pointing at a removed source.
            foreach (Indicator i in _owner.Indicators)
                if (i.GetSourceIndicator() == this)
                {
                    // While this flag is set, OnSourceUpdated queues dependants instead of
                    // recalculating them; it is cleared only after RemoveAndDisposeIndicator
                    // returns.
                    _owner._isRemovingIndicator = true;

                    // Segment indicators are not reset here but queued with a true flag, so their
                    // source reset happens later through the owner's pending lists.
                    if (i is SegmentIndicator)
                    {
                        _owner._indicatorList.Add(i);
                        _owner._indicatorVisibility.Add(true);
                    }
                    else
                        i.SetSource(null);
                }

            _owner.RemoveAndDisposeIndicator(this);
            _owner._isRemovingIndicator = false;
        }
        internal virtual int GetYAxisIndex()
        {
            return 0;
        }
        internal virtual int GetBufferSize(ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY series = null)
        {
            return 0;
        }
        internal virtual string GetCursorTitle(ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY series)
        {
            return "";
        }
        #region Properties

        /// <summary>
        /// ID string for the indicator
        /// </summary>
        [Description("ID string for the indicator")]
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// Gets the source indicator
        /// </summary>
        public Indicator GetSourceIndicator()
        {
            return _sourceIndicator;
        }
        /// <summary>
        /// Gets the source OHLC field
        /// </summary>
        public OhlcField? GetSourceField()
        {
            return _sourceField;
        }

        /// <summary>
        /// Indicator title shown in the data cursor box and in the indicator's segment in case the indicator is drawn below the main chart.
        /// </summary>
        [Description("Indicator title shown in the data cursor box and in the indicator's segment in case the indicator is drawn below the main chart.")]
        [DefaultValue(DefaultIndicatorTitle)]
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;

                // Avoid update before the indicator has been added to chart
                if (_owner != null)
                    Update(IndicatorUpdateFlags.Appearance);
            }
        }

        /// <summary>
        /// Configures the label marking the latest indicator value.
        /// </summary>
        [Description("Configures the label marking the latest indicator value.")]
        [DefaultValue(ValueLabelType.LabelAndLine)]
        public ValueLabelType ValueLabelStyle
        {
            get { return _valueLabelStyle; }
            set
            {
                _valueLabelStyle = value;

                // apply only after indicator exists on chart
                if (_owner != null)
                    ApplyValueLabelStyle(value);
            }
        }

        #endregion

        #region Source

        /// <summary>
        /// Sets the source indicator.
        /// </summary>
        /// <param name="indicator">Another indicator.</param>
        /// <param name="seriesIndex">Series index.</param>
        public void SetSource(Indicator indicator, int seriesIndex = 0)
        {
            // check for circular dependency
            var conflict = false;
            if (indicator != null)
            {
                // Walks the chain of sources starting at the proposed one; if any link already
                // takes its input from this indicator, accepting it would close a loop. The walk
                // ends at the first indicator with no source.
                for (Indicator i = indicator; i._sourceIndicator != null; i = i._sourceIndicator)
                {
                    if (i._sourceIndicator == this)
                    {
                        conflict = true;
                        break;
                    }
                }
            }

            // Custom overlays, custom studies and open interest never take an indicator source, so
            // any argument is dropped and the source cleared.
            if (this is CustomOverlay || this is CustomStudy)
            {
                _sourceIndicator = null;
            }
            else if (this is OpenInterest)
            {
                _sourceIndicator = null;
            }
            else if (indicator == this)
            {
                _sourceIndicator = null;
            }
            else if (conflict)
            {
                _sourceIndicator = null;
                _owner.ShowLicenseError("This would result in a circular dependency.");
            }
            else
                _sourceIndicator = indicator;

            // Field and indicator sources are exclusive: setting one clears the other. The series
            // index is stored even when the source ends up null.
            _sourceField = null;
            _sourceIndex = seriesIndex;

            Update(IndicatorUpdateFlags.Data);
        }
        /// <summary>
        /// Sets the source OHLC field.
        /// </summary>
        /// <param name="ohlcField">Source OHLC field.</param>
        public void SetSource(OhlcField ohlcField)
        {
            // These indicator types fix their source at construction, so the call is refused
            // before any state changes and no recalculation is requested.
            if (this is CustomOverlay || this is CustomStudy)
            {
                System.Console.WriteLine("Specify the source in the indicator constructor.");
                return;
            }

            _sourceIndicator = null;
            _sourceField = ohlcField;
            // A field source has only one series, so the index is reset to 0.
            _sourceIndex = 0; // ignored

            Update(IndicatorUpdateFlags.Data);
        }
        /// <summary>
        /// Gets the indicator values.
        /// </summary>
        public virtual double[][] GetIndicatorValues()
        {
            return null;
        }
        /// <summary>
        /// Updates data of the indicator of the source indicator is updated.
        /// </summary>
        /// <param name="indicator">Source indicator.</param>
        internal void OnSourceUpdated(Indicator indicator)
        {
            // Only dependants of the updated indicator react. During a removal they are queued
            // with a false flag rather than recalculated against a source that is being disposed.
            if (_sourceIndicator == indicator)
            {
                if (_owner._isRemovingIndicator)
                {
                    _owner._indicatorList.Add(this);
                    _owner._indicatorVisibility.Add(false);
                }
                else
                    _owner.UpdateIndicators(new List<Indicator> { this }, IndicatorUpdateFlags.Data);
            }
        }
        #endregion
        internal virtual void ApplyValueLabelStyle(ValueLabelType labelStyle)
        {
        }
    }
}
