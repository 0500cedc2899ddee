/*
 * XY variant of a sample-attached chart element that redeclares PointStyle as a dependency
 * property of the XY point-style enumeration, hiding the base member. Changes made through the
 * property reach the base class by two steps in the change callback: the new value is copied into
 * the PointStyle1 field, then ChildPropertyChanged(1) is raised. The default style is Lollisop.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{

    [System.Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Element attached onto some sample")]
    public partial class ElementAttachedToSampleXY : ElementAttachedToSample
    {
        // ********** Constructors **********

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public ElementAttachedToSampleXY()
        {
        }


        /// <summary>
        /// Forwards the owning chart node to the base constructor; this class sets up nothing else.
        /// </summary>
        public ElementAttachedToSampleXY(IChartNode Owner)
            : base(Owner)
        {
        }

        // **** PointStyle ****

        /// <summary>
        /// Gets or sets  PointStyle Values ViewXY. This is a dependency property.
        /// </summary>
        [Category("Chart")]
        [Description("Gets or sets  PointStyle Values ViewXY. This is a dependency property.")]
        public new Enums.ElementAttachedPointStyleXY PointStyle
        {
            get { return (Enums.ElementAttachedPointStyleXY)GetValue(PointStyleProperty); }
            set { SetValue(PointStyleProperty, value); }
        }
        // Using a DependencyProperty as the backing store for PointStyle.  This enables animation, styling, binding, etc...
        public static new readonly DependencyProperty PointStyleProperty =
            DependencyProperty.Register("PointStyle", typeof(Enums.ElementAttachedPointStyleXY), typeof(ElementAttachedToSampleXY), new PropertyMetadata(Enums.ElementAttachedPointStyleXY.Lollisop, new PropertyChangedCallback(PointStyleChangedCallback)));
        /// <summary>
        /// Runs on each effective value change. Comparing with PointStyle1 first skips the
        /// notification when the field already holds the incoming value.
        /// </summary>
        internal static new void PointStyleChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The casts cannot fail because the registration fixes the value type and the owner
            // type.
            Enums.ElementAttachedPointStyleXY newval = (Enums.ElementAttachedPointStyleXY)e.NewValue;
            ElementAttachedToSampleXY obj = (ElementAttachedToSampleXY)d;
            if (obj.PointStyle1 != newval)
            {
                obj.PointStyle1 = newval;
                obj.ChildPropertyChanged(1);
            }
        }
    }
}
