using System;
using System.Linq;
using System.Windows;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Titles
{
    //Mini scale title. Shows text near mini scale axes.
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(GeneralTypeConverter))]
    [System.ComponentModel.Description("Mini scale title. Shows text near mini scale axes.")]
    public class MiniScaleTitle : BorderedFilledTitle
    {
        #region DP AlignProperty
        public static readonly DependencyProperty AlignProperty =
            DependencyProperty.Register("Align", typeof(Alignment), typeof(MiniScaleTitle),
            new PropertyMetadata(Alignment.Far,
            new PropertyChangedCallback(OnAlignPropertyChanged)));

        /// <summary>
        /// Starts at Far, like the registered default. ConstructInternal then moves both the field
        /// and the property to Center.
        /// </summary>
        internal Alignment m_enumAlign = Alignment.Far;
        #endregion

        #region DP DistanceProperty
        public static readonly DependencyProperty DistanceProperty =
            DependencyProperty.Register("Distance", typeof(int), typeof(MiniScaleTitle),
            new PropertyMetadata(10,
            new PropertyChangedCallback(OnDistancePropertyChanged)));

        internal int m_iDistance = 10;
        #endregion

       #region Serialization
        //MiniScaleTitle is serializable.
        #endregion

        #region Constructors, destructor
        //Constructor. Parameterless version.
        public MiniScaleTitle()
            : this(null)
        {
        }

        //Constructor
        public MiniScaleTitle(IChartNode owner)
            : base(owner, FontUsage.Default)
        {
            // Both public constructors pass FontUsage.Default. The parameterless
            // constructor reaches this one with a null owner.
            ConstructInternal();
        }

        //Internal constructor.
        internal MiniScaleTitle(IChartNode _owner, FontUsage _type)
            : base(_owner, _type)
        {
            ConstructInternal();
        }

        //Called from constructors.
        private void ConstructInternal()
        {
            // Instances start at Center even though the registration and DefaultValue give Far.
            // The field is set first, so the callback fired by SetCurrentValue sees no change and
            // reports nothing.
            m_enumAlign = Alignment.Center;

            //Do not remove
            SetCurrentValue(AlignProperty, m_enumAlign);
            //Do not remove
        }

        //Create shadow
        protected override void CreateShadow()
        {
            base.CreateShadow();
            // Mini scale titles start with no text shadow.
            m_shadow.m_style = TextShadowStyle.Off;
            m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_shadow.m_style);
        }
        #endregion

        #region Callbacks

        //OnAlignPropertyChanged
        //Invoked when Align DP has changed
        internal static void OnAlignPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MiniScaleTitle _this = (MiniScaleTitle)d;
            Alignment value = (Alignment)e.NewValue;

            if (_this.m_enumAlign == value) return;

            _this.m_enumAlign = value;
            _this.SetProperty(0u, null);
        }

        //OnDistancePropertyChanged
        //Invoked when Distance DP has changed
        internal static void OnDistancePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MiniScaleTitle _this = (MiniScaleTitle)d;
            int value = (int)e.NewValue;

            // Equal values return without a report. Any int is stored as given.
            if (_this.m_iDistance == value) return;

            _this.m_iDistance = value;
            _this.SetProperty(0u, null);
        }
        #endregion

        #region Properties

        //Vertical alignment. This is a dependency property.
        [System.ComponentModel.Description("Gets or sets vertical alignment. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(Alignment.Far)]
        public Alignment Align
        {
            get { return (Alignment)GetValue(AlignProperty); }
            set { SetValue(AlignProperty, value); }
        }

        //Distance. This is a dependency property.
        [System.ComponentModel.Description("Gets or sets label distance from dimension line. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(10)]
        public int Distance
        {
            get { return (int)GetValue(DistanceProperty); }
            set { SetValue(DistanceProperty, value); }
        }
        #endregion

        #region CreateInstanceCore
        //From Freezable.
        protected override Freezable CreateInstanceCore()
        {
            return new MiniScaleTitle();
        }
        #endregion
    }
}
