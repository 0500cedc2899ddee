using System.Drawing;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Charting.CustomControls.LiteZoomBar
{
    /// <summary>
    /// Configuration options for the LiteZoomBarAdapter, including border appearance
    /// and snapshot rendering options.
    /// </summary>
    public sealed class LiteZoomBarOptions
    {
        /// <summary>
        /// Raised once for each property assignment that changes a stored value; assigning the
        /// current value raises nothing.
        /// </summary>
        public event System.EventHandler? Changed;

        /// <summary>
        /// Gets or sets the border color of the zoom bar.
        /// </summary>
        public Color BorderColor
        {
            get => m_borderColor;
            set
            {
                if (m_borderColor != value)
                {
                    m_borderColor = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the border thickness in pixels of the zoom bar.
        /// </summary>
        public double BorderThickness
        {
            get => m_borderThickness;
            set
            {
                // With double.Epsilon as the tolerance this only skips exact equality, so any real
                // difference raises Changed.
                if (System.Math.Abs(m_borderThickness - value) > double.Epsilon)
                {
                    m_borderThickness = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the X axis should be shown in the snapshot.
        /// </summary>
        public bool ShowXAxisInSnapshot
        {
            get => m_showXAxisInSnapshot;
            set
            {
                if (m_showXAxisInSnapshot != value)
                {
                    m_showXAxisInSnapshot = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the Y axis should be shown in the snapshot.
        /// </summary>
        public bool ShowYAxisInSnapshot
        {
            get => m_showYAxisInSnapshot;
            set
            {
                if (m_showYAxisInSnapshot != value)
                {
                    m_showYAxisInSnapshot = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the chart title should be shown in the snapshot.
        /// </summary>
        public bool ShowTitleInSnapshot
        {
            get => m_showTitleInSnapshot;
            set
            {
                if (m_showTitleInSnapshot != value)
                {
                    m_showTitleInSnapshot = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the legend box should be shown in the snapshot.
        /// </summary>
        public bool ShowLegendInSnapshot
        {
            get => m_showLegendInSnapshot;
            set
            {
                if (m_showLegendInSnapshot != value)
                {
                    m_showLegendInSnapshot = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether to keep the snapshot after updating bitmaps for zoom analysis.
        /// </summary>
        public bool UpdateBitmapOnApply
        {
            get => m_updateBitmapOnApply;
            set
            {
                if (m_updateBitmapOnApply != value)
                {
                    m_updateBitmapOnApply = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Enables or disables automatic margin per axis adjustment for non-visible axes inside snapshot
        /// </summary>
        public bool AutoAdjustMarginsInSnapshot
        {
            get => m_autoAdjustMarginsInSnapshot;
            set
            {
                if (m_autoAdjustMarginsInSnapshot != value)
                {
                    m_autoAdjustMarginsInSnapshot = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// View margins applied to the snapshot to ensure tick labels are preserved.
        /// </summary>
        public void SetViewMarginInSnapShot(double left, double top, double right, double bottom)
        {
            // The casts truncate toward zero, so 2.9 becomes 2 and -1.5 becomes -1.
            ViewMarginsInSnapshot = new Padding((int)left, (int)top, (int)right, (int)bottom);
        }

        /// <summary>
        /// Sets the View margin for the snapshot.
        /// </summary>
        public void SetViewMarginInSnapShot(double Margin)
        {
            // Sets all four sides to the same value, truncated to an int.
            ViewMarginsInSnapshot = new Padding((int)Margin);
        }

        /// <summary>
        /// Gets or sets the View margin for the snapshot.
        /// </summary>
        public Padding ViewMarginsInSnapshot
        {
            get => m_viewMarginsInSnapshot;
            set
            {
                // Padding compares all four sides by value, so setting an equal Padding does not
                // raise Changed.
                if (m_viewMarginsInSnapshot != value)
                {
                    m_viewMarginsInSnapshot = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the chart content margin for the snapshot.
        /// </summary>
        public Padding ChartMarginInSnapshot
        {
            get => m_chartMarginInSnapshot;
            set
            {
                if (m_chartMarginInSnapshot != value)
                {
                    m_chartMarginInSnapshot = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Sets the chart content margin for the snapshot.
        /// </summary>
        public void SetChartMarginInSnapShot(double left, double top, double right, double bottom)
        {
            // Truncates each value like SetViewMarginInSnapShot and raises Changed through the
            // property only if the result differs.
            ChartMarginInSnapshot = new Padding((int)left, (int)top, (int)right, (int)bottom);
        }

        /// <summary>
        /// Sets the chart content margin for the snapshot.
        /// </summary>
        public void SetChartMarginInSnapShot(double Margin)
        {
            ChartMarginInSnapshot = new Padding((int)Margin);
        }

        /// <summary>
        /// The handler is copied by the null-conditional call, so a concurrent unsubscribe cannot
        /// cause a null reference.
        /// </summary>
        private void OnChanged()
        {
            Changed?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Defaults match the LiteZoomBar control defaults for border colour and thickness.
        /// </summary>
        private Color m_borderColor = Color.FromArgb(102, 204, 255);
        private double m_borderThickness = 2d;
        private bool m_showXAxisInSnapshot = true;
        private bool m_showYAxisInSnapshot = true;
        private bool m_showTitleInSnapshot = true;
        private bool m_showLegendInSnapshot = false;
        private bool m_updateBitmapOnApply = false;
        private bool m_autoAdjustMarginsInSnapshot = true;
        private Padding m_viewMarginsInSnapshot = new Padding(0);
        private Padding m_chartMarginInSnapshot = new Padding(0);
    }
}
