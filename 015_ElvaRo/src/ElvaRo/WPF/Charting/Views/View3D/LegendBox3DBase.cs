using System;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WPF.Charting.Views.View3D
{
    /// <summary>
    /// LegendBox shows the series names and draw styles in a box.
    /// </summary>
    [Serializable()]
    [Description("LegendBox shows the series names and draw styles in a box.")]
    public class LegendBox3DBase : LegendBoxBase
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal bool m_setPosIgnoreCache;

        #region Construction & Destruction

        /// <summary>
        /// Constructor.
        /// </summary>
        public LegendBox3DBase()
        {
            _initialize();

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public LegendBox3DBase(IChartNode owner)
                : base(owner)
        {   
            _initialize();
        }

        private void _initialize()
        {            
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Releases resources.
        /// </summary>
        /// <param name="disposing">True when called from Dispose.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Sets the position and updates the Position dependency property without using the cache.
        /// </summary>
        internal override void SetPositionValue(LegendBoxPosition value)
        {
            // The flag is set only around SetCurrentValue, so the shared position callback can
            // tell this update apart from a user set.
            base.SetPositionValue(value);

            m_setPosIgnoreCache = true;
            this.SetCurrentValue(LegendBox3DBase.PositionProperty, value);
            m_setPosIgnoreCache = false;
        }

        /// <summary>
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets position. This is a dependency property.")]
        public new LegendBoxPosition Position
        {
            // Hides the base Position with a property registered on LegendBox3DBase. It still uses
            // the base class change callback.
            get { return (LegendBoxPosition)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        #region property position

        /// <summary>
        /// This is a dependency property.
        /// </summary>
        public new static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(LegendBoxPosition), typeof(LegendBox3DBase), new PropertyMetadata(LegendBoxPosition.BottomRight, LegendBoxBase.PositionPropertyChangedCallback));

        #endregion
    }
}
