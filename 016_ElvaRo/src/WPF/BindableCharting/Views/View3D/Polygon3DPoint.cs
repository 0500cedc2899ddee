using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
	/// <summary>
	/// 3D polygon node in the chart.
	/// </summary>
	public class Polygon3DPoint : Freezable
	{
		#region Constructors
        /// <inheritdoc/>
		public Polygon3DPoint():
			base()
		{
		}
        /// <inheritdoc/>
		public Polygon3DPoint(double x, double z):
			this()
		{
            X = x;
            Z = z;
		}
		/// <summary>
		/// Same as the X, Z constructor, but also stores an arbitrary user object in Tag.
		/// </summary>
		public Polygon3DPoint(double x, double z, object tag):
			this()
		{
            X = x;
            Z = z;
            Tag = tag;
		}
        #endregion

        /// <summary>
        /// Identifies the X dependency property
        /// </summary>
        public static readonly DependencyProperty XProperty = DependencyProperty.Register("X", typeof(double), typeof(Polygon3DPoint), new PropertyMetadata(0.0));

        /// <summary>
        /// Creates and returns a new instance of a freezable object associated with this Freezable derived class.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning and freezing need a blank instance of this exact type; the
            // dependency property values are then copied onto it.
            return new Polygon3DPoint();
        }

        /// <summary>
        /// Horizontal position of the node, stored in XProperty, default 0.
        /// </summary>
        public double X
        {
            get { return (double)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }

        /// <summary>
        /// Identifies the Z dependency property
        /// </summary>
        public static readonly DependencyProperty ZProperty = DependencyProperty.Register("Z", typeof(double), typeof(Polygon3DPoint), new PropertyMetadata(0.0));
        /// <summary>
        /// Depth position of the node, stored in ZProperty, default 0.
        /// </summary>
        public double Z
        {
            get { return (double)GetValue(ZProperty); }
            set { SetValue(ZProperty, value); }
        }
        /// <summary>
        /// Identifies the Tag dependency property
        /// </summary>
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(Polygon3DPoint));
        /// <summary>
        /// User data carried with the node; the point itself never reads it.
        /// </summary>
        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }
    }
}
