/*
 * Adds a transparency render mode to highlightable chart items; Rectangle3D reads it while
 * building draw data and records in rjsyp whether it was OrderingTriangles.
 */
namespace ElvaRo.WPF.Charting.Views.View3D
{
    using ElvaRo.WPF.Charting.TypeConverters;
    using System;
    using System.ComponentModel;
    
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Transparency rendering chart item.")]
    public class TransparencyRenderItem : HighlightingItemBase
    {
        internal TransparencyRenderMode m_transparencyRenderMode;
        /// <summary>
        /// Set by the subclass when draw data is built, not by this class.
        /// </summary>
        [NonSerialized]
        internal bool rjsyp;

        public TransparencyRenderItem()
        {
            this.Initialize();
        }
        
        public TransparencyRenderItem(IChartNode owner) : base(owner)
        {
            this.Initialize();
        }

        private void Initialize()
        {
        }

        /// <summary>
        /// Returns true only when the mode actually changes. Switching to OrderingTriangles also
        /// posts an information message of type PerformanceWarning, whose text comes from
        /// xtpes.rjwxm.
        /// </summary>
        internal bool rjsyq(TransparencyRenderMode value)
        {
            if (value != this.m_transparencyRenderMode)
            {
                this.m_transparencyRenderMode = value;


                if (this.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles)
                {
                    this.rjprt(MessageSeverity.Information, MessageType.PerformanceWarning, xtpes.rjwxm(64072), null, false, null, null);
                }


                return true;
            }


            return false;
        }

        public override string ToString()
        {
            return "";
        }

        [Description("Transparency render mode.")]
        [DefaultValue(TransparencyRenderMode.Unordered)]
        public TransparencyRenderMode TransparencyRenderMode
        {
            get
                {
                return this.m_transparencyRenderMode;
            }
            // The notification is sent only when rjsyq reports a change, so assigning the current
            // mode again does nothing.
            set
            {
                if (this.rjsyq(value))
                {
                    this.rjxjx(this, this, System.UInt32.MinValue, "");
                }
            }
        }
    }
}
