/*
 * Holds the settings for a sampling rate manager as one node in a chart property tree: an on/off
 * flag, a fixed manual rate, a target frame rate, an Inerthness value and a RangeInt of minimum
 * and maximum rates. Both constructors call init, so a node made with or without an owner starts
 * with the same defaults. Every property setter stores its value and then calls FireUpdateEvent
 * with this node as both source and sender, even when the value has not changed. The range is a
 * child node: it is handed this node when assigned and when this node's own property is set, and
 * it is disposed with this node.
 */
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.Views._3D;
using System;
using System.ComponentModel;
using System.Windows;


namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Advanced Settings for Volume Visualisation
    /// <br>
    /// NOTE: By default, advanced settings are initialized to static (unchanging) values.
    /// </br>
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Sampling Rate Manager Options.")]
    public class SamplingRateOptions : ChartNode
    {
        #region ================== Variables ===================

        /// <summary>
        /// These backing fields are internal, so code in the same assembly can change them directly
        /// without raising an update event.
        /// </summary>
        internal bool m_enabled;
        internal int m_manualSamplingRate;
        internal int m_inerthness;
        internal int m_targetFPS;
        [NonSerialized]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal RangeInt    m_samplingRateRange;
        #endregion

        #region ================== Constructor ==================
        public SamplingRateOptions(IChartNode owner) : base(owner)
        {
            init();
        }

        public SamplingRateOptions() : base(null)
        {
            init();
        }

        /// <summary>
        /// These defaults are shared by both constructors, and the manual rate of 256 lies inside
        /// the default range of 128 to 512.
        /// </summary>
        private void init()
        {
            m_enabled = true;
            m_manualSamplingRate = 256;
            m_targetFPS = 25;
            m_samplingRateRange = new RangeInt(128, 512);
            m_inerthness = 200; // by default the inertness is 200
        }

        /// <summary>
        /// Invokes disposation of resources associated with the instance.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The range is disposed only on an explicit dispose, but the reference is cleared on
            // both paths, so later calls see null.
            if (disposing && m_samplingRateRange != null)
            {
                m_samplingRateRange.Dispose();
            }
            m_samplingRateRange = null;
            base.Dispose(disposing);
        }

        #endregion

        internal override bool OnAfterYourPropertyIsSet(IChartNodeInt sender)
        {
            // The two results are OR-ed, so the method returns true when either the base call or
            // the range's call returns true.
            bool newSender = base.OnAfterYourPropertyIsSet(sender);
            if (m_samplingRateRange != null)
            {
                newSender |= m_samplingRateRange.OnAfterYourPropertyIsSet(this);
            }
            return newSender;
        }
        #region ================== Public  =====================
        /// <summary>
        /// Returning an empty string will hide the Property value field in the properties grid in the Visual Studio
        /// property grid.
        /// </summary>
        public override string ToString()
        {
            return ""; // Nothing to print, remove combobox
        }

        #endregion

        #region ================== Properties ====================

        #region Enabled
        [Description("Enable sampling rate")]
        public bool Enabled
        {
            get
            {
                return m_enabled;
            }
            set
            {
                m_enabled = value;
                FireUpdateEvent(this, this, 0, "");
            }
        }

        #endregion
        #region Manual Sampling Rate
        [Description("Enable sampling rate")]
        public int ManualSamplingRate
        {
            get
            {
                return m_manualSamplingRate;
            }
            set
            {
                // No bounds check is made here, so a value outside SamplingRateRange is stored as
                // given.
                m_manualSamplingRate = value;
                FireUpdateEvent(this, this, 0, "");
            }
        }

        #endregion
        #region Target FPS
        [Description("Target FPS the of Volume rendering visualisation.")]
        public int TargetFPS
        {
            get
            {
                return m_targetFPS;
            }
            set
            {
                m_targetFPS = value;
                FireUpdateEvent(this, this, 0, "");
            }
        }

        #endregion
        #region Sampling Rate Range
        [Description("Settings for minimal and maximal sampling rate of the volume model")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RangeInt SamplingRateRange
        {
            get
            {
                return m_samplingRateRange;
            }
            set
            {
                m_samplingRateRange = value;
                if (m_samplingRateRange != null)
                {
                    // The new range is passed this node before the update event fires, and a null
                    // range skips that step but still fires the event.
                    m_samplingRateRange.OnAfterYourPropertyIsSet(this);
                }
                FireUpdateEvent(this, this, 0, "");
            }
        }

        #endregion
        #region Inerthness

        [Description("Inertness rate for the sampling rate.")]
        public int Inerthness
        {
            get
            {
                return m_inerthness;
            }
            set
            {
                m_inerthness = value;
                FireUpdateEvent(this, this, 0, "");
            }
        }

        #endregion
        #endregion
    }
}
