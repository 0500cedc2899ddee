using ElvaRo.WinForms.Charting.TypeConverters;
using System.ComponentModel;
using System.Windows.Media.Media3D;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class RangeXYZ : Range<PointDoubleXYZ> {

        public RangeXYZ()
        {

        }


        public RangeXYZ ( IChartNode owner, PointDoubleXYZ min, PointDoubleXYZ max ) : base ( owner, min, max ) { }

        public RangeXYZ ( PointDoubleXYZ min, PointDoubleXYZ max ) : base ( null, min, max ) { }


        [Description ( "Max value" )]
        [DefaultValue ( typeof ( PointDoubleXYZ ), "1, 1, 1" )]
        public PointDoubleXYZ Max {
            get {
                return m_max;
            }
            set {
                SetValue ( MaxProperty, value );
            }
        }
        [Description ( "Min value" )]
        [DefaultValue ( typeof ( PointDoubleXYZ ), "0, 0, 0" )]
        public PointDoubleXYZ Min {
            get {
                return m_min;
            }
            set {
                SetValue ( MinProperty, value );
            }
        }


        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register ( "Max", typeof ( PointDoubleXYZ ), typeof ( RangeXYZ ), new PropertyMetadata ( new PointDoubleXYZ(1,1,1), OnMaxPropertyChanged ) );
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register ( "Min", typeof ( PointDoubleXYZ ), typeof ( RangeXYZ ), new PropertyMetadata( new PointDoubleXYZ( 0, 0, 0 ), OnMinPropertyChanged ) );
    }
}
