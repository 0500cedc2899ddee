using ElvaRo.WinForms.Charting.TypeConverters;
using System.ComponentModel;
using System.Windows.Media.Media3D;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class RangeInt : Range<int> {

        public RangeInt ( ) { }
        public RangeInt ( IChartNode owner, int min, int max ) : base ( owner, min, max ) { }
        public RangeInt ( int min, int max ) : base ( null, min, max ) { }
        /// <summary>
        /// The getters return the cached field, not GetValue; the field only changes through the
        /// property-changed callback.
        /// </summary>
        [Description ( "Max value" )]
        [DefaultValue ( typeof ( int ), "1, 1, 1" )]
        public int Max {
            get {
                return m_max;
            }
            set {
                SetValue ( MaxProperty, value );
            }
        }
        [Description ( "Min value" )]
        [DefaultValue ( typeof ( int ), "0, 0, 0" )]
        public int Min {
            get {
                return m_min;
            }
            set {
                SetValue ( MinProperty, value );
            }
        }

        /// <summary>
        /// Defaults: Max 1 and Min 0 until set.
        /// </summary>
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register ( "Max", typeof ( int ), typeof ( RangeInt ), new PropertyMetadata ( 1, OnMaxPropertyChanged ) );
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register ( "Min", typeof ( int ), typeof ( RangeInt ), new PropertyMetadata ( 0, OnMinPropertyChanged ) );
    }
}
