/*
 * Horizontal scrollbar whose constructors each pass the owner to the base and then apply
 * SetDefaults. That gives a 100 by 20 size and sets the button symbol angle to 30. Alignment
 * defaults to below the graph, and setting it invalidates the object.
 */
using System;
using ElvaRo.WinForms.Charting.TypeConverters;
using System.ComponentModel;
using ElvaRo.Rendering.Shapes.Symbols;

namespace ElvaRo.WinForms.Charting
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Horizontal scrollbar. Values use unsigned 64-bit integer value range.")]
    public class HorizontalScrollBar : ScrollBarBase
    {
        internal HorizontalScrollBarAlignment m_alignment = HorizontalScrollBarAlignment.BelowGraph;
        
        public HorizontalScrollBar(LanneRen owner)
            : base(owner)
        {
            SetDefaults();
        }

        public HorizontalScrollBar()
            : base()
        {
            SetDefaults();
        }

        internal HorizontalScrollBar(IChartNode owner) : base(owner) { SetDefaults(); }


        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region other

        /// <summary>
        /// m_size may already hold an object when this runs, so it is disposed before the new 100 x
        /// 20 size replaces it.
        /// </summary>
        private void SetDefaults()
        {
            
            if (m_size != null)
            {
                m_size.Dispose();
            }
            m_size = new SizeDoubleXY(100, 20);
            m_buttonOptions.m_symbol.m_dAngle = 30;
        }

        #region public properties

        [Description("Alignment.")]
        [DefaultValue(HorizontalScrollBarAlignment.BelowGraph)]
        public HorizontalScrollBarAlignment Alignment { get { return m_alignment; } set { m_alignment = value; InvalidateObject(this, this, 512u, ""); } }




        #endregion

        #endregion


    }



}
