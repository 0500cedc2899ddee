/*
 * Wraps D3DImage to let code in this assembly reach its protected back-buffer copy and its base
 * ToString. DataBreakingOptions stores whether data gaps are enabled and which value marks a gap.
 * Its setters raise a General property-change event only when the stored value differs. It also
 * caches whether that value is NaN and rebuilds the cache after deserialization.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
    #region D3DImageCopy

    [Serializable()]
    public class D3DImageCopy : D3DImage  
    {
        public D3DImageCopy()
        {

        }

        /// <summary>
        /// CopyBackBuffer is protected on D3DImage, so this method exposes it to this assembly.
        /// </summary>
        internal BitmapSource	CopyBuffer()
        {
            return base.CopyBackBuffer();
        }
        internal string BaseToString()
        {
            return base.ToString();
        }
    }


    #endregion

    #region DataBreakingOptions

    [Serializable()]
    [Description("Data gap settings.")]
    public class DataBreakingOptions : ElvaRo.WPF.Charting.ChartNode
    {
        #region Declarations

        internal bool m_bEnabled = false;
        /// <summary>
        /// The defaults agree with each other: the value starts as NaN and the cached flag starts
        /// as true.
        /// </summary>
        internal double m_dValue = double.NaN;

        [NonSerialized()]
        internal bool m_bValueIsNaN = true;

        /// <summary>
        /// The cached flag is not serialized and is not re-initialised by deserialization. Without
        /// this step it would be false even when the stored value is NaN.
        /// </summary>
        [OnDeserialized()]
        private void RestoreValueIsNaN(StreamingContext context)
        {
            m_bValueIsNaN = double.IsNaN(m_dValue);
        }
        #endregion

        #region Constructor
        public DataBreakingOptions()
            : base()
        { }
        public DataBreakingOptions(ElvaRo.WPF.Charting.ChartNode owner)
            : base(owner)
        { }

        #endregion

        #region Properties

        [Description("Data gap enabled state.")]
        public bool Enabled
        {
            set
            { bool ch = m_bEnabled != value; m_bEnabled = value; if (ch) OnPropertyChanged(this, this, ElvaRo.WPF.Charting.SeriesXY.ChartNodePropertyEvent.General, ""); }
            get { return m_bEnabled; }
        }

        [Description("Data gap defining value.")]
        public double Value
        {
            // The cached flag is updated before the event fires, so handlers see it consistent.
            // Because NaN is never equal to NaN, setting NaN over NaN still counts as a change and
            // raises the event.
            set
            { bool ch = m_dValue != value; m_dValue = value; m_bValueIsNaN = double.IsNaN(m_dValue); if (ch) OnPropertyChanged(this, this, ElvaRo.WPF.Charting.SeriesXY.ChartNodePropertyEvent.General, ""); }
            get { return m_dValue; }
        }

        #endregion

        #region Additional functions

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        #endregion
    }


    #endregion
}
