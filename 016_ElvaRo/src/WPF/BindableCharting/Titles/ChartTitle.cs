using System;
using System.Linq;
using System.Windows;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.BindableCharting.Titles
{
    //Chart title. Shows title text for the chart.
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(GeneralTypeConverter))]
    [System.ComponentModel.Description("Chart title. Shows title text for the chart.")]
    public class ChartTitle : BorderedFilledTitle
    {
        #region DP
        //AlignProperty
        public static readonly DependencyProperty AlignProperty =
            DependencyProperty.Register("Align", typeof(ChartTitleAlignment), typeof(ChartTitle),
            new PropertyMetadata(ChartTitleAlignment.TopCenter,
            new PropertyChangedCallback(OnAlignPropertyChanged)));

        //OffsetProperty
        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register("Offset", typeof(PointIntXY), typeof(ChartTitle),
            new PropertyMetadata(null,
            new PropertyChangedCallback(OnOffsetPropertyChanged)));
        #endregion

        #region Variables
        //Vertical alignment of chart title. Internal version.
        internal ChartTitleAlignment m_enumAlign = ChartTitleAlignment.TopCenter;

        //Offset from align origin. Acts as shifts for titles. Internal version.
        internal PointIntXY m_offset = null;
        #endregion

        #region Serialization
        //ChartTitle is serializable.
        #endregion

        #region Constructors, destructor
        //Constructor. Parameterless version.
        public ChartTitle()
            : this(null)
        {
        }

        //Constructor
        public ChartTitle(IChartNode owner)
            : base(owner)
        {
            // base(owner) passes FreezableType.BorderedFilledTitle down. This private method is
            // separate from BorderedFilledTitle's, which has already run in the base constructor,
            // so the color and angle set here replace the base values.
            ConstructInternal();
        }

        //Called from constructor. Constructs all underlying elements.
        private void ConstructInternal()
        {
            // The title color defaults to DefaultColors.Title. It is round-tripped so
            // m_color and m_colorUI agree.
            ChartTools.CalcUIColor(ref m_color, ChartTools.CalcColor(DefaultColors.Title), ref m_colorUI);
            m_dAngle = 0;
            CreateOffset();

            //Do not remove
            SetCurrentValue(ColorProperty, ChartTools.CalcColor(m_color));
            // The fields are set first, so the dependency properties report the same values as the
            // fields.
            SetCurrentValue(AngleProperty, m_dAngle);
            //Do not remove
        }

        //Destructor
        protected override void Dispose(bool disposing)
        {
            // The offset is disposed only when disposing, but the reference is dropped either way
            // before the base releases fill and border.
            if (disposing && m_offset != null)
                m_offset.Dispose();

            m_offset = null;
            base.Dispose(disposing);
        }

        //Create offset object if it doesn't exist
        private void CreateOffset()
        {
            //In order for us to recreate
            if (m_offset != null)
                m_offset.Dispose();

            // The default offset (0, 0) leaves the title at its align origin.
            m_offset = new PointIntXY(this, 0, 0);

            //Do not remove
            SetCurrentValue(OffsetProperty, m_offset);
            //Do not remove
        }

        //Create font
        protected override void CreateFont()
        {
            //In order for us to recreate
            if(m_fontRef != null)
                m_fontRef.Dispose();//Free memory

            //Chart title font
            m_font = DefaultFonts.Create(FontUsage.ChartTitle);
            m_fontRef = m_font.ToPlatFont(this);

            //Do not remove
            SetCurrentValue(FontProperty, m_fontRef);
            //Do not remove
        }

        //Create shadow
        protected override void CreateShadow()
        {
            base.CreateShadow();

            // This runs after base.CreateShadow and replaces its settings with a drop shadow at
            // offset (1, 1) in DefaultColors.TitleShadow.
            ChartTools.CalcUIColor(ref m_shadow.m_color, ChartTools.CalcColor(DefaultColors.TitleShadow), ref m_shadow.m_colorUI);
            m_shadow.m_style = TextShadowStyle.DropShadow;
            m_shadow.m_offset.m_iX = 1;
            m_shadow.m_offset.m_iY = 1;

            //Do not remove
            m_shadow.SetCurrentValue(TextShadow.DropColorProperty, ChartTools.CalcColor(m_shadow.m_color));
            m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_shadow.m_style);
            // The nested offset's own dependency properties are updated as well, not only the
            // shadow's.
            m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_shadow.m_offset.m_iX);
            m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_shadow.m_offset.m_iY);
            //Do not remove
        }

        //Internal function
        //Sets offset
        private void SetOffsetInternal(PointIntXY offset)
        {
            // The offset being assigned is never disposed. Null is replaced by a new (0, 0)
            // offset, which CreateOffset publishes back to OffsetProperty.
            if (m_offset != null && m_offset != offset)
                m_offset.Dispose();

            m_offset = offset;
            if (m_offset != null)
                m_offset.SetSubNodeOwners(this);
            else
                CreateOffset();
        }

        //Just for easier debugging
        public override string ToString()
        {
            return "";
        }

        //Query changes
        internal override bool SetSubNodeOwners(IChartNodeInt sender)
        {
            bool b = base.SetSubNodeOwners(sender);
            // Offset changes count toward the result in addition to the fill and border changes
            // from the base.
            if (m_offset != null)
                b |= m_offset.SetSubNodeOwners(this);
            return b;
        }
        #endregion

        #region Callbacks
        //OnAlignPropertyChanged
        //Invoked when Align DP property has changed.
        internal static void OnAlignPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChartTitle _this = (ChartTitle)d;
            ChartTitleAlignment value = (ChartTitleAlignment)e.NewValue;

            if (_this.m_enumAlign == value) return;

            _this.m_enumAlign = value;
            // An alignment change reports OK and leaves m_bColorCached alone, unlike border and
            // fill changes.
            _this.InvalidateChart(0, null);
        }

        //OnOffsetPropertyChanged
        //Invoked when Offset DP property has changed.
        internal static void OnOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChartTitle _this = (ChartTitle)d;
            PointIntXY value = (PointIntXY)e.NewValue;

            // Equal values return here. This check stops CreateOffset's SetCurrentValue from
            // re-entering SetOffsetInternal.
            if (_this.m_offset == value) return;

            _this.SetOffsetInternal(value);
            _this.InvalidateChart(0, null);
        }
        #endregion

        #region Properties

        //Vertical alignment. This is a dependency property.
        [System.ComponentModel.Description("Gets or sets vertical alignment. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(ChartTitleAlignment.TopCenter)]
        public ChartTitleAlignment Align
        {
            get { return (ChartTitleAlignment)GetValue(AlignProperty); }
            set { SetValue(AlignProperty, value); }
        }

        //Title shift from it's align origin. This is a dependency property.
        [System.ComponentModel.Description("Gets or sets title shift from it's align origin. This is a dependency property.")]
        public PointIntXY Offset
        {
            get { return (PointIntXY)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        #endregion

        #region CreateInstanceCore
        //From Freezable.
        protected override Freezable CreateInstanceCore()
        {
            return new ChartTitle();
        }
        #endregion
    }
}
