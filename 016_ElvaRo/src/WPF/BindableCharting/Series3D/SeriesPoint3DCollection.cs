/*
 * Holds 3D point data for bindable charts. SeriesPointCompactColored3D is a freezable point whose
 * coordinates and integer color are dependency properties. Three collections hold the point types.
 * On every collection change, each collection writes its current element count into the owning
 * PointLineSeries3D's m_iActualPointCount and then hands the change to the base handler.
 */
namespace ElvaRo.WPF.BindableCharting.Series3D
{
    using System.Collections.Specialized;
    using System.Windows;

    /// <summary>
    /// Storing the values as dependency properties lets Freezable's cloning and freezing copy them
    /// along with the object.
    /// </summary>
    public class SeriesPointCompactColored3D : Freezable
    {
        public SeriesPointCompactColored3D()
        {

        }
        /// <summary>
        /// Each value goes through SetValue, exactly as if the properties were set one by one after
        /// the parameterless constructor.
        /// </summary>
        public SeriesPointCompactColored3D(double x, double y, double z, int color)
        {
            X = x;
            Y = y;
            Z = z;
            Color = color;
        }
        /// <summary>
        /// Freezable cloning calls this to get a blank instance of the same type and then copies
        /// the property values into it, so it must return this exact type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new SeriesPointCompactColored3D();
        }
        /// <summary>
        /// All three coordinates default to 0, so a point made with the parameterless constructor
        /// sits at the origin.
        /// </summary>
        public static readonly DependencyProperty XProperty = DependencyProperty.Register("X", typeof(double), typeof(SeriesPointCompactColored3D), new PropertyMetadata((double)0));
        public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y", typeof(double), typeof(SeriesPointCompactColored3D), new PropertyMetadata((double)0));
        public static readonly DependencyProperty ZProperty = DependencyProperty.Register("Z", typeof(double), typeof(SeriesPointCompactColored3D), new PropertyMetadata((double)0));
        /// <summary>
        /// Color is kept as a plain int, and nothing in this class converts or checks it.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(int), typeof(SeriesPointCompactColored3D), new PropertyMetadata(0));

        public double X
        {
            get { return (double)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }
        public double Y
        {
            get { return (double)GetValue(YProperty); }
            set { SetValue(YProperty, value); }
        }
        public double Z
        {
            get { return (double)GetValue(ZProperty); }
            set { SetValue(ZProperty, value); }
        }
        public int Color
        {
            get { return (int)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }
    public class SeriesPoint3DCollection : ChildObjectCollection<SeriesPoint3D>
    {
        public SeriesPoint3DCollection()
        {
            // This flag value is passed on to the base collection, and the other two collections
            // set the same value.
            m_uiFlagsForCollectionChange = 32;
        }

        /// <summary>
        ///     Collection_CollectionChanged - collection change of SeriesPointCollection.
        /// </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data. </param>
        internal override void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The owner is reached through a weak reference and cast to PointLineSeries3D.
            var owner = m_ownerWeakReference.Target as PointLineSeries3D;
            // The count is set first, so it is already current when the base handler runs. For
            // example, adding three points to an empty collection leaves 3, and the same holds for
            // removals and resets.
            owner.m_iActualPointCount = Count;
            base.Collection_CollectionChanged(sender, e);
        }
    }
    public class SeriesPointCompact3DCollection : ChildObjectCollection<SeriesPointCompact3D>
    {
        public SeriesPointCompact3DCollection()
        {
            m_uiFlagsForCollectionChange = 32;
        }

        /// <summary>
        ///     Collection_CollectionChanged - collection change of SeriesPointCollection.
        /// </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data. </param>
        internal override void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Same count update as the full-point collection, here for compact points.
            var owner = m_ownerWeakReference.Target as PointLineSeries3D;
            owner.m_iActualPointCount = Count;
            base.Collection_CollectionChanged(sender, e);
        }
    }
    public class SeriesPointCompactColored3DCollection : ChildObjectCollection<SeriesPointCompactColored3D>
    {
        public SeriesPointCompactColored3DCollection()
        {
            // Same flag as the other point collections.
            m_uiFlagsForCollectionChange = 32;
        }

        /// <summary>
        ///     Collection_CollectionChanged - collection change of SeriesPointCollection.
        /// </summary>
        /// <param name="sender"> The source of the event. </param>
        /// <param name="e"> The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data. </param>
        internal override void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The owner count is refreshed before the base handler processes the change.
            var owner = m_ownerWeakReference.Target as PointLineSeries3D;
            owner.m_iActualPointCount = Count;
            base.Collection_CollectionChanged(sender, e);
        }
    }
}
