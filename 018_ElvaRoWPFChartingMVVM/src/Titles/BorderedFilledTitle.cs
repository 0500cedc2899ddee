using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM.Titles
{
    //Bordered, filled title. Used for creating titles with borders and fill.
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(GeneralTypeConverter))]
    [System.ComponentModel.Description("Bordered, filled title. Used for creating titles with borders and fill.")]
    public class BorderedFilledTitle : TitleBase
    {
        internal PointDouble m_pointLockedValuePosition = new PointDouble(double.NaN, double.NaN);
        // The drag start offset the titles read under the scrambled names anbyn/anbyo (SeriesTitle, PolygonSeriesTitle,
        // the chart's title placement); EventMarkerCommonBase declares the same pair.
        [NonSerialized] internal int anbyn;
        [NonSerialized] internal int anbyo;
        // Written by SetItemDragStartPosition and the Border/Fill callbacks; nothing reads it.
        [NonSerialized] internal bool m_bColorCached;
        [NonSerialized] internal int m_iMouseStartX, m_iMouseStartY;
        #region DP
        //BorderProperty
        public static readonly DependencyProperty BorderProperty =
            DependencyProperty.Register("Border", typeof(Border), typeof(BorderedFilledTitle),
            new PropertyMetadata(null,
            new PropertyChangedCallback(OnBorderPropertyChanged)));

        //FillProperty
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Fill), typeof(BorderedFilledTitle),
            new PropertyMetadata(null,
            new PropertyChangedCallback(OnFillPropertyChanged)));
        #endregion

        #region Variables
        //Border. Internal version.
        internal Border m_border = null;

        //Fill. Internal version.
        internal Fill m_fill = null;

        //Mouse distance from item center
        [NonSerialized]
        internal int m_iMouseFromItemCenterX;
        [NonSerialized]
        internal int m_iMouseFromItemCenterY;

        //Label that the automatic title placement (AutoLabelLocator) moves for this title
        [NonSerialized]
        internal AutoLabelItem m_autoLabelItem;

        //Drawing start position
        [NonSerialized]
        internal PointDouble2D m_drawStartPositionRD = new PointDouble2D(double.NaN, double.NaN);
        #endregion

        #region Serialization
        //BorderedFilledTitle is serializable
        #region OnDeserialized; SetCulturedUI
        //Called after deserialization
        //To support proper serialization of Color structure
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Field initializers do not run during deserialization and this field is not
            // serialized, so NaN is restored here. Without this line the start position would read
            // as (0, 0).
            m_drawStartPositionRD = new PointDouble2D(double.NaN, double.NaN);
            // After loading, the UI colors are the source and the rendering colors are rebuilt
            // from them. This requires m_border and m_fill to have been deserialized non-null.
            m_border.m_color1 = ChartTools.CalcColor(m_border.m_color1UI);
            m_border.m_color2 = ChartTools.CalcColor(m_border.m_color2UI);
            m_fill.m_color = ChartTools.CalcColor(m_fill.m_colorUI);
            m_fill.m_colorGradient = ChartTools.CalcColor(m_fill.m_colorGradientUI);
        }
        #endregion
        #endregion

        #region Constructors, destructor
        //Constructor. Parameterless version.
        public BorderedFilledTitle()
            : this(null)
        {
        }

        //Constructor
        public BorderedFilledTitle(IChartNode owner)
            : this(owner, FontUsage.Default)
        {
        }

        //Internal constructor
        internal BorderedFilledTitle(IChartNode _owner, FontUsage _type)
            : base(_owner, _type)
        {
            // CreateFill and CreateBorder are virtual, so a subclass override runs here, before
            // that subclass's constructor body.
            ConstructInternal();
        }

        //Destructor
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_fill != null)
                    m_fill.Dispose();

                if (m_border != null)
                    m_border.Dispose();
            }

            // Cleared whether or not disposing is true. The child objects themselves are disposed
            // only on the disposing path.
            m_border = null;
            m_fill = null;

            base.Dispose(disposing);
        }

        //Called from constructor, creates all underlying elements
        private void ConstructInternal()
        {
            // Fill is created before border. Each creator disposes any existing instance, so this
            // call can also rebuild both.
            CreateFill();
            CreateBorder();
        }

        //Create fill if it doesn't exist
        protected virtual void CreateFill()
        {
            //In order for us to recreate
            if (m_fill != null)
                m_fill.Dispose();

            // Defaults are white to gray at alpha 120 of 255 (about 47% opaque), direction 270 and
            // style None.
            m_fill = new Fill(this);
            ChartTools.SetColorAndUpdateColorWPF(ref m_fill.m_color, ColorRD.FromArgb(120, ColorRD.White),
                ref m_fill.m_colorUI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_fill.m_colorGradient, ColorRD.FromArgb(120, ColorRD.Gray),
                ref m_fill.m_colorGradientUI);
            m_fill.m_dGradientDirection = 270;
            m_fill.m_enumStyle = RectFillStyle.None;

            //Do not remove
            m_fill.SetCurrentValue(Fill.ColorProperty, ChartTools.CalcColor(m_fill.m_color));
            // These calls push each field into the matching Fill dependency property, so GetValue
            // and the internal fields agree.
            m_fill.SetCurrentValue(Fill.GradientColorProperty,
                ChartTools.CalcColor(m_fill.m_colorGradient));
            m_fill.SetCurrentValue(Fill.GradientDirectionProperty, m_fill.m_dGradientDirection);
            m_fill.SetCurrentValue(Fill.StyleProperty, m_fill.m_enumStyle);

            // SetCurrentValue keeps any binding or local value source in place.
            // OnFillPropertyChanged then finds m_fill already equal to the value and returns, so
            // the new fill is neither disposed nor reported.
            SetCurrentValue(FillProperty, m_fill);

            //Do not remove
        }

        //Create border
        protected virtual void CreateBorder()
        {
            //In order for us to recreate
            if (m_border != null)
                m_border.Dispose();

            // Defaults are style None, width 3, and silver and black at alpha 180 of 255 (about
            // 71% opaque).
            m_border = new Border(this);
            m_border.m_style = BorderType.None;
            m_border.m_dWidth = 3;
            ChartTools.SetColorAndUpdateColorWPF(ref m_border.m_color1, ColorRD.FromArgb(180, ColorRD.Silver),
                ref m_border.m_color1UI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_border.m_color2, ColorRD.FromArgb(180, ColorRD.Black),
                ref m_border.m_color2UI);

            //Do not remove
            m_border.SetCurrentValue(Border.StyleProperty, m_border.m_style);
            m_border.SetCurrentValue(Border.WidthProperty, m_border.m_dWidth);
            m_border.SetCurrentValue(Border.Color1Property,
                ChartTools.CalcColor(m_border.m_color1));
            m_border.SetCurrentValue(Border.Color2Property,
                ChartTools.CalcColor(m_border.m_color2));

            // OnBorderPropertyChanged returns early here because m_border already equals the
            // value.
            SetCurrentValue(BorderProperty, m_border);
            //Do not remove
        }

        //Internal function
        //Sets border
        private void SetBorderInternal(Border border)
        {
            // The incoming border is never disposed, even when it is the current one. A null value
            // is replaced by a fresh default border, which CreateBorder publishes back to
            // BorderProperty.
            if (m_border != null && m_border != border)
                m_border.Dispose();

            m_border = border;
            if (m_border != null)
                m_border.SetSubNodeOwners(this);
            else
                CreateBorder();
        }

        //Internal function
        //Sets fill
        private void SetFillInternal(Fill fill)
        {
            // Assigning the same fill returns early so it is not disposed. Null is replaced by a
            // fresh default fill.
            if (m_fill == fill)
                return;

            if (m_fill != null)
                m_fill.Dispose();

            m_fill = fill;
            if (m_fill != null)
                m_fill.SetSubNodeOwners(this);
            else
                CreateFill();
        }

        //Free drawing data from memory when drawing is complete
        internal override void FreeDrawData()
        {
            if (m_fill != null)
                m_fill.FreeDrawData();

            base.FreeDrawData();
        }

        //Called when an item is at drag start position in designer
        //Function sets drag start positions
        protected override void SetItemDragStartPosition()
        {
            base.SetItemDragStartPosition();

            m_iMouseStartX = m_iMouseX;
            m_iMouseStartY = m_iMouseY;

            // This is the offset from the pointer to the item center, truncated to int. Example: X
            // = 100, Width = 51 and pointer at 110 give 125 - 110 = 15.
            m_iMouseFromItemCenterX = (int)(m_rectDraw.X + m_rectDraw.Width / 2) - m_iMouseX;
            m_iMouseFromItemCenterY = (int)(m_rectDraw.Y + m_rectDraw.Height / 2) - m_iMouseY;
        }

        //Query changes
        internal override bool SetSubNodeOwners(IChartNodeInt sender)
        {
            bool b = base.SetSubNodeOwners(sender);

            // A null border marks an element whose parts were cleared, as Dispose does. Both parts
            // are rebuilt and a change is reported.
            if (m_border == null)
            {
                ConstructInternal();
                b = true;
            }
            else
            {
                // |= does not short-circuit, so every child is still processed after an earlier
                // one reports a change.
                b |= m_border.SetSubNodeOwners(this);
                if (m_fill != null)
                    b |= m_fill.SetSubNodeOwners(this);
            }
            return b;
        }
        #endregion

        #region Callbacks
        //OnBorderPropertyChanged
        //Invoked when Border DP has changed
        internal static void OnBorderPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            BorderedFilledTitle _this = (BorderedFilledTitle)d;
            Border value = (Border)e.NewValue;

            // Equal values return here. This check stops the SetCurrentValue call in CreateBorder
            // from re-entering SetBorderInternal.
            if (_this.m_border == value) return;

            _this.SetBorderInternal(value);
            _this.m_bColorCached = false;//Redraw
            _this.InvalidateChart(0, null);
        }

        //OnFillPropertyChanged
        //Invoked when Fill DP has changed
        internal static void OnFillPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BorderedFilledTitle _this = (BorderedFilledTitle)d;
            Fill value = (Fill)e.NewValue;

            if (_this.m_fill == value) return;

            _this.SetFillInternal(value);
            _this.m_bColorCached = false;//Redraw
            _this.InvalidateChart(0, null);
        }
        #endregion

        #region Properties
        //Border around the object. This is a dependency property.
        [System.ComponentModel.Description("Gets or sets border around the object. This is a dependency property.")]
        public Border Border
        {
            get { return (Border)GetValue(BorderProperty); }
            set { SetValue(BorderProperty, value); }
        }

        //Fill. This is a dependency property.
        [System.ComponentModel.Description("Gets or sets fill. This is a dependency property.")]
        public Fill Fill
        {
            get { return (Fill)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }
        #endregion

        #region CreateInstanceCore
        //From Freezable.
        protected override Freezable CreateInstanceCore()
        {
            return new BorderedFilledTitle();
        }
        #endregion
    }
}
