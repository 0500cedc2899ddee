using System.Linq;
using System.Windows;
using System.Windows.Media;


namespace ElvaRo.WPF.BindableCharting.Series3D
{
    /// <summary>
    /// Surface point class.
    /// </summary>
    public class SurfacePoint : Freezable
    {

        /// <summary>
        /// Constructor
        /// </summary>
        public SurfacePoint()
            : base()
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="x">X value of point.</param>
        /// <param name="y">Y value of point.</param>
        /// <param name="z">Z value of point.</param>
        /// <param name="color">Point color into 3D.</param>
        public SurfacePoint(double x, double y, double z, Color color)
        {
            // Each assignment is a dependency property write, so it throws once the point is
            // frozen.
            Color = color;
            X = x;
            Y = y;
            Z = z;
            // Set explicitly, but it matches the registered default of 0.0. Without a value,
            // contour and fill modes based on Value treat this point as 0.
            Value = 0;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="x">X value of point.</param>
        /// <param name="y">Y value of point.</param>
        /// <param name="z">Z value of point.</param>
        /// <param name="value">Point value.</param>
        /// <param name="color">Point color into 3D.</param>
        public SurfacePoint(double x, double y, double z, double value, Color color)
        {
            // The value keeps all five fields. This is the form to use when contours or palettes
            // follow Value rather than Y.
            Color = color;
            X = x;
            Y = y;
            Z = z;
            Value = value;
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="x">X value of point.</param>
        /// <param name="y">Y value of point.</param>
        /// <param name="z">Z value of point.</param>
        /// <param name="color">Point color into 3D.</param>
        /// <param name="tag">Point user data.</param>
        public SurfacePoint(double x, double y, double z, Color color, object tag)
        {
            Color = color;
            // Tag is stored as given, for caller use. Nothing in this type reads it.
            Tag = tag;
            X = x;
            Y = y;
            Z = z;
            Value = 0;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="x">X value of point.</param>
        /// <param name="y">Y value of point.</param>
        /// <param name="z">Z value of point.</param>
        /// <param name="value">Point value.</param>
        /// <param name="color">Point color into 3D.</param>
        /// <param name="tag">Point user data.</param>
        public SurfacePoint(double x, double y, double z, double value, Color color, object tag)
        {
            Color = color;
            Tag = tag;
            X = x;
            Y = y;
            Z = z;
            Value = value;
        }

        /// <summary>
        /// Implement abstract method from Freezable.
        /// </summary>
        /// <returns></returns>
        protected override Freezable CreateInstanceCore() 
        {
            // Freezable needs this to create clones. A clone starts with the default Color of
            // Colors.Blue and zero coordinates until its values are copied in.
            return new SurfacePoint();
        }


        /// <summary>
        /// Color property.
        /// </summary>
        public Color Color
        {
            // Points made with the parameterless constructor get Colors.Blue from the registered
            // default.
            get { return (Color)GetValue(SurfacePoint.ColorProperty); }
            set { SetValue(SurfacePoint.ColorProperty, value); }
        }

        /// <summary>
        /// X property.
        /// </summary>
        public double X
        {
            get { return (double)GetValue(SurfacePoint.XProperty); }
            set { SetValue(SurfacePoint.XProperty, value); }
        }
        /// <summary>
        /// Y property.
        /// </summary>
        public double Y
        {
            get { return (double)GetValue(SurfacePoint.YProperty); }
            set { SetValue(SurfacePoint.YProperty, value); }
        }
        /// <summary>
        /// Z property.
        /// </summary>
        public double Z
        {
            get { return (double)GetValue(SurfacePoint.ZProperty); }
            set { SetValue(SurfacePoint.ZProperty, value); }
        }
        /// <summary>
        /// Value property.
        /// </summary>
        public double Value
        {
            // Separate from Y, so a surface can be coloured or contoured by a quantity other than
            // height.
            get { return (double)GetValue(SurfacePoint.ValueProperty); }
            set { SetValue(SurfacePoint.ValueProperty, value); }
        }
        /// <summary>
        /// Tag property.
        /// </summary>
        public object Tag
        {
            // Has no change callback, so changing the tag never redraws the chart.
            get { return GetValue(SurfacePoint.TagProperty); }
            set { SetValue(SurfacePoint.TagProperty, value); }
        }

        #region Dependency properties

        /// <summary>
        /// X dependency property.
        /// </summary>
        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register("X", typeof(double), typeof(SurfacePoint), new PropertyMetadata(0.0));
        /// <summary>
        /// Y dependency property.
        /// </summary>
        public static readonly DependencyProperty YProperty =
            DependencyProperty.Register("Y", typeof(double), typeof(SurfacePoint), new PropertyMetadata(0.0));
        /// <summary>
        /// Z dependency property.
        /// </summary>
        public static readonly DependencyProperty ZProperty =
            DependencyProperty.Register("Z", typeof(double), typeof(SurfacePoint), new PropertyMetadata(0.0));
        /// <summary>
        /// Value dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(SurfacePoint), new PropertyMetadata(0.0));
        /// <summary>
        /// Color dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color), typeof(SurfacePoint), new PropertyMetadata(Colors.Blue));
        /// <summary>
        /// Tag dependency property.
        /// </summary>
        public static readonly DependencyProperty TagProperty =
            DependencyProperty.Register("Tag", typeof(object), typeof(SurfacePoint), new PropertyMetadata(null));


        #endregion
    }

    /// <summary>
    /// SurfacePointMatrix
    /// </summary>
    public class SurfacePointMatrix : ChildObjectCollection<SurfacePointCollection>
    {

        /// <summary>
        /// Class constructor
        /// </summary>
        public SurfacePointMatrix()
        {
            // Any change to the rows collection uses the same draw flags as the surface series'
            // own property changes.
            m_uiFlagsForCollectionChange = Chart3DDrawFlagsConstants.DEFAULT_FOR_SURFACE_SERIES;
        }

    }



}
