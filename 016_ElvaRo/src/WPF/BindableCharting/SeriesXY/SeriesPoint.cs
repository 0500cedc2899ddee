using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
	/// <summary>
	/// Represents a point in point line series.
	/// </summary>
	public class SeriesPoint : Freezable, IColorPointInt, IColoredPoint
	{
		/// <summary>
		/// XProperty dependency property.
		/// </summary>
		public static readonly DependencyProperty XProperty = DependencyProperty.Register("X", typeof(double), typeof(SeriesPoint), new PropertyMetadata(default(double)));

        /// <summary>
        /// YProperty dependency property.
        /// </summary>
		public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y", typeof(double), typeof(SeriesPoint), new PropertyMetadata(default(double)));

        /// <summary>
        /// TagProperty dependency property.
        /// </summary>
		public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(SeriesPoint), new PropertyMetadata(null));

        /// <summary>
        /// PointColor dependency property.
        /// </summary>
        public static readonly DependencyProperty PointColorProperty = DependencyProperty.Register("PointColor", typeof(Color), typeof(SeriesPoint), new PropertyMetadata(PointColorChanged));

		private int m_iColor;

        /// <summary>
        /// Keeps the cached integer color in step with PointColor, because IColorPointInt.ColorInt
        /// returns only this field and never reads the dependency property.
        /// </summary>
        private static void PointColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as SeriesPoint).m_iColor = ((Color)e.NewValue).ToArgb();
        }

        /// <summary>
        /// Reads 0 until PointColor has been set at least once, because the registered metadata
        /// gives no default value and so the callback has not run.
        /// </summary>
        int IColorPointInt.ColorInt => m_iColor;

		/// <summary>
		/// Initializes a new instance of the <see cref="SeriesPoint"/> class.
		/// </summary>
		public SeriesPoint() { }


        /// <summary>
        /// Initializes a new instance of the <see cref="SeriesPoint"/> class using another instance as template.
        /// </summary>
        public SeriesPoint(SeriesPoint source)
        {
            Tag = source.Tag;
            X = source.X;
            Y = source.Y;
            // Setting PointColor through the property runs the change callback, so the copy's
            // cached integer color is filled as well.
            PointColor = source.PointColor;
        }

        /// <summary>
        /// Overridden method. Do not use!
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore() => new SeriesPoint();
        /// <summary>
		/// Gets or sets the point's X coordinate.
		/// </summary>
		public double X { get { return (double)GetValue(XProperty); } set { SetValue(XProperty, value); } }

        /// <summary>
        /// Gets or sets the point's Y coordinate.
        /// </summary>
        public double Y { get { return (double)GetValue(YProperty); } set { SetValue(YProperty, value); } }
		
        /// <summary>
        /// Gets or sets the point's tag. A user-defined object.
        /// </summary>
        public object Tag { get { return GetValue(TagProperty); } set { SetValue(TagProperty, value); } }

        /// <summary>
        /// Gets or sets the color of the point.
        /// </summary>
        public Color PointColor { get { return (Color)GetValue(PointColorProperty); } set { SetValue(PointColorProperty, value); } }
    }
    /// <summary>
    /// Represets a collection of <see cref="SeriesPoint"/> object's.
    /// </summary>
    public class SeriesPointCollection : ChildObjectCollection<SeriesPoint>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SeriesPointCollection"/> class.
        /// </summary>
        public SeriesPointCollection()
        {
            m_uiFlagsForCollectionChange = 0x0020;
        }

        /// <summary>
        /// Writes the new count to the owning series before the base handling. The weak reference
        /// must still point at a live PointLineSeriesBase, or the cast gives null and the write
        /// throws.
        /// </summary>
        internal override void Collection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
           (m_ownerWeakReference.Target as PointLineSeriesBase).m_iActualPointCount = this.Count;
            base.Collection_CollectionChanged(sender, e);
        }

        /// <summary>
        /// Removes points before xValue
        /// </summary>
        public void RemoveAllBefore(double xValue)
        {
            // The -1 start means nothing is removed when no leading point lies before xValue.
            int removeCount = -1;
            for (int i = 0; i < this.Count; i++)
            {
                // Exits at the first point with X at least xValue. The scan covers only the
                // leading points, so it depends on the points being in ascending X order.
                if (this[i].X >= xValue)
                    break;
                removeCount++;
            }
            if (removeCount > -1)
                this.RemoveRange(0, removeCount);
        }
    }
}
