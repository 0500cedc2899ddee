using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
	/// <summary>
	/// Class used for displaying error bar series.
	/// <para>Includes four error values, which determine the amount of lines shown on all four directions from the point.</para>
	/// </summary>
	public class SeriesErrorPoint : Freezable, IColorPointInt, IColoredPoint
    {
        /// <summary>
        /// X dependency property.
        /// </summary>
        public static readonly DependencyProperty XProperty = DependencyProperty.Register("X", typeof(double), typeof(SeriesErrorPoint), new PropertyMetadata(default(double)));

        /// <summary>
        /// Y dependency property.
        /// </summary>
        public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y", typeof(double), typeof(SeriesErrorPoint), new PropertyMetadata(default(double)));

        /// <summary>
        /// Tag dependency property.
        /// </summary>
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(SeriesErrorPoint), new PropertyMetadata(default(object)));

        /// <summary>
        /// ErrorXMinus dependency property.
        /// </summary>
        public static readonly DependencyProperty ErrorXMinusProperty = DependencyProperty.Register("ErrorXMinus", typeof(double), typeof(SeriesErrorPoint), new PropertyMetadata(default(double)));

        /// <summary>
        /// ErrorXPlus dependency property.
        /// </summary>
        public static readonly DependencyProperty ErrorXPlusProperty = DependencyProperty.Register("ErrorXPlus", typeof(double), typeof(SeriesErrorPoint), new PropertyMetadata(default(double)));
        
        /// <summary>
        /// ErrorYMinus dependency property.
        /// </summary>
        public static readonly DependencyProperty ErrorYMinusProperty = DependencyProperty.Register("ErrorYMinus", typeof(double), typeof(SeriesErrorPoint), new PropertyMetadata(default(double)));

        /// <summary>
        /// ErrorYPlus dependency property.
        /// </summary>
        public static readonly DependencyProperty ErrorYPlusProperty = DependencyProperty.Register("ErrorYPlus", typeof(double), typeof(SeriesErrorPoint), new PropertyMetadata(default(double)));

        /// <summary>
        /// PointColor dependency property.
        /// </summary>
        public static readonly DependencyProperty PointColorProperty = DependencyProperty.Register("PointColor", typeof(Color), typeof(SeriesErrorPoint), new PropertyMetadata(PointColorChanged));

        /// <summary>
        /// Keeps the cached integer color in step with PointColor, because the
        /// IColorPointInt.ColorInt getter reads only this field and never calls GetValue.
        /// </summary>
        private static void PointColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SeriesErrorPoint).m_iColor = ((Color)e.NewValue).ToArgb();
        }

        /// <summary>
        /// Stays 0 until PointColor is first assigned, since the metadata supplies no default value
        /// and so the change callback never runs for the default.
        /// </summary>
        int m_iColor;
        int IColorPointInt.ColorInt => m_iColor;

        /// <summary>
		/// Initializes a new instance of the <see cref="SeriesErrorPoint"/> class.
		/// </summary>
        public SeriesErrorPoint() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SeriesErrorPoint"/> class using another instance as template.
        /// </summary>
        public SeriesErrorPoint(SeriesErrorPoint source)
        {
            ErrorXMinus = source.ErrorXMinus;
            ErrorXPlus = source.ErrorXPlus;
            ErrorYMinus = source.ErrorYMinus;
            ErrorYPlus = source.ErrorYPlus;
            Tag = source.Tag;
            X = source.X;
            Y = source.Y;
            // Assigning through the property fires PointColorChanged, so the copy gets its integer
            // color cache refreshed as well as the Color value.
            PointColor = source.PointColor;
        }

        /// <summary>
        /// Overridden method. Do not use.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore() => new SeriesErrorPoint();
        /// <summary>
		/// Gets or sets the point's X coordinate.
		/// </summary>
        public double X { get { return (double)GetValue(XProperty); } set { SetValue(XProperty, value); } }

        /// <summary>
        /// Gets or sets the point's Y coordinate.
        /// </summary>
        public double Y { get { return (double)GetValue(YProperty); } set { SetValue(YProperty, value); } }

        /// <summary>
        /// Gets or sets the point's tag. Can be an arbitrary user-defined object.
        /// </summary>
        public object Tag { get { return GetValue(TagProperty); } set { SetValue(TagProperty, value); } }

        /// <summary>
		/// Gets or sets the error value on the X- coordinate.
		/// </summary>
		public double ErrorXMinus { get { return (double)GetValue(ErrorXMinusProperty); } set { SetValue(ErrorXMinusProperty, value); } }
        
        /// <summary>
		/// Gets or sets the error value on the X+ coordinate.
		/// </summary>
		public double ErrorXPlus { get { return (double)GetValue(ErrorXPlusProperty); } set { SetValue(ErrorXPlusProperty, value); } }
        
        /// <summary>
		/// Gets or sets the error value on the Y- coordinate.
		/// </summary>
		public double ErrorYMinus { get { return (double)GetValue(ErrorYMinusProperty); } set { SetValue(ErrorYMinusProperty, value); } }

        /// <summary>
        /// Gets or sets the error value on the Y+ coordinate.
        /// </summary>
        public double ErrorYPlus { get { return (double)GetValue(ErrorYPlusProperty); } set { SetValue(ErrorYPlusProperty, value); } }

        /// <summary>
        /// Gets or sets the color of the point.
        /// </summary>
        public Color PointColor { get { return (Color)GetValue(PointColorProperty); } set { SetValue(PointColorProperty, value); } }
    }

    /// <summary>
    /// Represents a collection of error points.
    /// </summary>
    public class SeriesErrorPointCollection : ChildObjectCollection<SeriesErrorPoint>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SeriesErrorPointCollection"/> class.
        /// </summary>
        public SeriesErrorPointCollection()
        {
            m_uiFlagsForCollectionChange = 0x0020;
        }

        /// <summary>
        /// Before the base handling runs, pushes the current point count to the owning series. This
        /// needs the weak reference to still resolve to a PointLineSeriesBase; otherwise the cast
        /// yields null and the assignment throws.
        /// </summary>
        internal override void Collection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            (m_ownerWeakReference.Target as PointLineSeriesBase).m_iActualPointCount = this.Count;
            // The owner's count is written first, so anything the base handler triggers sees the
            // updated count.
            base.Collection_CollectionChanged(sender, e);
        }

        /// <summary>
        /// Removes points before xValue
        /// </summary>
        public void RemoveAllBefore(double xValue)
        {
            // Starts at -1 so that "no point lies before xValue" can be told apart from any count
            // that reaches RemoveRange.
            int removeCount = -1;
            for(int i = 0; i < this.Count; i++)
            {
                // Stops at the first point whose X is at least xValue. Only the leading run of
                // points is examined, so this relies on the points being stored in ascending X
                // order; a smaller X later in the collection is never reached.
                if (this[i].X >= xValue)
                    break;
                removeCount++;
            }
            // An empty collection, or one whose first point is already at or after xValue, leaves
            // the count at -1 and nothing is removed.
            if (removeCount > -1)
                this.RemoveRange(0, removeCount);
        }
    }
}
