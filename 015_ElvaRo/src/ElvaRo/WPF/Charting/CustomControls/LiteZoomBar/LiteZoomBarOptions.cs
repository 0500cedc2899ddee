/*
 * Holds the lite zoom bar's border look and snapshot settings, and tells subscribers of Changed
 * whenever one of them really changes. Every setter compares the incoming value with the stored
 * one, and only on a difference stores it and calls OptionsChanged, so assigning the same value
 * again raises no event. The margin helper methods never write the fields directly; they build a
 * Thickness and go through the matching property, so they follow the same compare-and-notify path.
 * The axis, title and margin-adjust flags start true, the legend, blurring and bitmap-update flags
 * start false, and both margins start at zero.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using ElvaRo.WPF.Charting.CustomControls;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;

namespace ElvaRo.WPF.Charting.CustomControls.LiteZoomBar
{
    public sealed class LiteZoomBarOptions
    {
        private System.Windows.Media.Color _BorderColor = System.Windows.Media.Color.FromArgb(0xff, 102, 204, 255);
        /// <summary>
        /// Raised with this instance as sender and empty arguments after any property takes a new
        /// value; handlers learn only that something changed, not which setting, so they must
        /// re-read what they need.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Shared notifier called by every setter; when no handler is attached the event field is
        /// null and nothing is invoked.
        /// </summary>
        private void OptionsChanged()
        {
            if (Changed != null)
            {
                Changed.Invoke(this, EventArgs.Empty);
            }
        }
        public System.Windows.Media.Color BorderColor
        {
            get
            {
                return _BorderColor;
            }
            set
            {

                // Color is a struct compared by value, so assigning an equal color that was built
                // anew does not raise Changed.
                if (_BorderColor != value)
                {
                    _BorderColor = value;
                    OptionsChanged();
                }
            }
        }

        private double _BorderThickness = 2;
        public double BorderThickness
        {
            get
            {
                return _BorderThickness;
            }
            set
            {
                // Compares against Double.Epsilon, the smallest positive double, so any nonzero
                // difference counts as a change. A NaN value makes the comparison false, so it is
                // neither stored nor announced.
                if(Math.Abs(_BorderThickness - value) > Double.Epsilon)
                {
                    _BorderThickness = value;
                    OptionsChanged();
                }
            }
        }

        private bool _ShowXAxisInSnapshot = true;
        public bool ShowXAxisInSnapshot 
        { 
            get
            {
                return _ShowXAxisInSnapshot;
            }
            set
            {
                if(_ShowXAxisInSnapshot != value)
                {
                    _ShowXAxisInSnapshot = value;
                    OptionsChanged();
                }
            }
        }

        private bool _ShowYAxisInSnapshot = true;
        public bool ShowYAxisInSnapshot 
        { 
            get
            {
                return _ShowYAxisInSnapshot;
            }
            set
            {
                if(_ShowYAxisInSnapshot != value)
                {
                    _ShowYAxisInSnapshot = value;
                    OptionsChanged();
                }
            }
        }

        private bool _ShowTitleInSnapshot = true;
        public bool ShowTitleInSnapshot 
        { 
            get
            {
                return _ShowTitleInSnapshot;
            }
            set
            {
                if(_ShowTitleInSnapshot != value)
                {
                    _ShowTitleInSnapshot = value;
                    OptionsChanged();
                }
            }
        }

        private bool _ShowLegendInSnapshot;
        public bool ShowLegendInSnapshot 
        { 
            get
            {
                return _ShowLegendInSnapshot;
            }
            set
            {
                if(_ShowLegendInSnapshot != value)
                {
                    _ShowLegendInSnapshot = value;
                    OptionsChanged();
                }
            }
        }

        private bool _UpdateBitmapOnApply;
        public bool UpdateBitmapOnApply
        {
            get
            {
                return _UpdateBitmapOnApply;
            }
            set
            {
                if(_UpdateBitmapOnApply != value)
                {
                    _UpdateBitmapOnApply = value;
                    OptionsChanged();
                }
            }
        }

        private bool _AutoAdjustMarginsInSnapshot = true;
        public bool AutoAdjustMarginsInSnapshot
        {
            get
            {
                return _AutoAdjustMarginsInSnapshot;
            }
            set
            {
                if(_AutoAdjustMarginsInSnapshot != value)
                {
                    _AutoAdjustMarginsInSnapshot = value;
                    OptionsChanged();
                }
            }
        }

        /// <summary>
        /// Each side is cast to int before the Thickness is built, which truncates toward zero: a
        /// left of 2.7 and a top of -1.5 become 2 and -1. Changed fires only if the truncated
        /// margins differ from the stored ones.
        /// </summary>
        public void SetViewMarginInSnapShot(double left, double top, double right, double bottom)
        {
            this.ViewMarginsInSnapshot = new Thickness((int)left, (int)top, (int)right, (int)bottom);
        }

        /// <summary>
        /// Applies one truncated value to all four sides; for example, 3.9 gives a uniform margin
        /// of 3.
        /// </summary>
        public void SetViewMarginInSnapShot(double Margin)
        {
            this.ViewMarginsInSnapshot = new Thickness((int)Margin);
        }

        /// <summary>
        /// Kept apart from the chart margin, so setting one margin never changes or announces the
        /// other.
        /// </summary>
        private Thickness _ViewMarginsInSnapshot = new Thickness(0);
        public Thickness ViewMarginsInSnapshot 
        { 
            get
            {
                return _ViewMarginsInSnapshot;
            }
            set
            {
                // Thickness equality compares all four sides, so a change in any one side counts
                // as a change.
                if(_ViewMarginsInSnapshot != value)
                {
                    _ViewMarginsInSnapshot = value;
                    OptionsChanged();
                }
            }
        }
        
        private Thickness _ChartMarginInSnapshot = new Thickness(0);
        public Thickness ChartMarginInSnapshot 
        { 
            get
            {
                return _ChartMarginInSnapshot;
            }
            set
            {
                if(_ChartMarginInSnapshot != value)
                {
                    _ChartMarginInSnapshot = value;
                    OptionsChanged();
                }
            }
        }

        /// <summary>
        /// Uses the same truncation as the view margin helpers, but the result is routed through
        /// ChartMarginInSnapshot and its own comparison.
        /// </summary>
        public void SetChartMarginInSnapShot(double left, double top, double right, double bottom)
        {
            this.ChartMarginInSnapshot = new Thickness((int)left, (int)top, (int)right, (int)bottom);
        }

        public void SetChartMarginInSnapShot(double Margin)
        {
            this.ChartMarginInSnapshot = new Thickness((int)Margin);
        }

        private bool _EnableBlurring;
        public bool EnableBlurring 
        { 
            get
            {
                return _EnableBlurring;
            }
            set
            {
                if(_EnableBlurring != value)
                {
                    _EnableBlurring = value;
                    OptionsChanged();
                }
            }
        }
    }
}
