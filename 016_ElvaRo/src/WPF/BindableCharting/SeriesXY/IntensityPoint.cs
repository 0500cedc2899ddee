/*
 * Holds one grid sample for the intensity series: data X and Y, a numeric value, a colour and an
 * optional tag. Each is stored as a WPF dependency property on a Freezable, so it can take part in
 * data binding and Freezable copying.
 */
using System.Windows;
using System.Windows.Media;


namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    public class IntensityPoint : Freezable
    {

        /// <summary>
        /// Unset points are black; X, Y and Value default to 0.0, and Tag to null.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register
            (
            "Color",                   // Property name
            typeof(Color),             // Property type
            typeof(IntensityPoint),    // Property owner
            new PropertyMetadata(Colors.Black)
            );
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register
            (
            "Tag",
            typeof(object),
            typeof(IntensityPoint),
            new PropertyMetadata()
            );
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register
            (
            "Value",
            typeof(double),
            typeof(IntensityPoint),
            new PropertyMetadata(0.0)
            );
        public static readonly DependencyProperty XProperty = DependencyProperty.Register
            (
            "X",
            typeof(double),
            typeof(IntensityPoint),
            new PropertyMetadata(0.0)
            );
        public static readonly DependencyProperty YProperty = DependencyProperty.Register
            (
            "Y",
            typeof(double),
            typeof(IntensityPoint),
            new PropertyMetadata(0.0)
            );

        public double X
        {
            get { return (double)GetValue(XProperty); }
            set { this.SetValue(XProperty, value); }
        }

        public double Y
        {
            get { return (double)GetValue(YProperty); }
            set { this.SetValue(YProperty, value); }
        }

        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public IntensityPoint()
            : base()
        {
        }
        /// <summary>
        /// Tag is set to null explicitly, which is the same as its default.
        /// </summary>
        public IntensityPoint(double x, double y, double value, Color color)
            : base()
        {
            X = x;
            Y = y;
            Value = value;
            Color = color;
            Tag = null;
        }
        public IntensityPoint(double x, double y, double value, Color color, object tag)
            : base()
        {
            X = x;
            Y = y;
            Value = value;
            Color = color;
            Tag = tag;
        }
        /// <summary>
        /// Copies all five values; the Tag assignment copies a reference, so both points share the
        /// same tag object.
        /// </summary>
        public IntensityPoint(IntensityPoint source)
            : base()
        {
            X = source.X;
            Y = source.Y;
            Value = source.Value;
            Color = source.Color;
            Tag = source.Tag;
        }

        /// <summary>
        /// Freezable's Clone and related copy methods call this to create the empty instance they
        /// copy property values into, so it must return this type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new IntensityPoint();
        }
    }
}
