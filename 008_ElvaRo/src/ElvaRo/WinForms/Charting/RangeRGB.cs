using ElvaRo.WinForms.Charting.TypeConverters;
using System.ComponentModel;
using System.Windows.Media.Media3D;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class RangeRGB : Range<PointRGB> {

        public RangeRGB()
        {

        }

        public RangeRGB ( IChartNode owner, PointRGB min, PointRGB max ) : base ( owner, min, max ) { }

        public RangeRGB ( PointRGB min, PointRGB max ) : base ( null, min, max ) { }
        
        [Description ( "Max value" )]
        [DefaultValue ( typeof ( PointRGB ), "1, 1, 1" )]
        public PointRGB Max {
            get {
                return m_max;
            }
            set {
                SetValue ( MaxProperty, value );
            }
        }
        [Description ( "Min value" )]
        [DefaultValue ( typeof ( PointRGB ), "0, 0, 0" )]
        public PointRGB Min {
            get {
                return m_min;
            }
            set {
                SetValue ( MinProperty, value );
            }
        }


        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register ( "Max", typeof ( PointRGB ), typeof ( RangeRGB ), new PropertyMetadata ( new PointRGB(1,1,1), OnMaxPropertyChanged ) );
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register ( "Min", typeof ( PointRGB ), typeof ( RangeRGB ), new PropertyMetadata( new PointRGB ( 0,0,0 ), OnMinPropertyChanged ) );
    }
}
