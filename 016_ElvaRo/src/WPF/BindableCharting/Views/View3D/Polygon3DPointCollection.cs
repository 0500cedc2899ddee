using System.Collections.Specialized;

namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
    public class Polygon3DPointCollection : ChildObjectCollection<Polygon3DPoint>
    {
        public Polygon3DPointCollection()
        : base()
        {
            m_uiFlagsForCollectionChange = 32;
        }

        /// <summary>
        /// Handles the collection changed events; inserts or removes listeners to the elements changed events
        /// according to action. If action is <see cref="NotifyCollectionChangedAction.Reset"/> then all listeners are removed
        /// and new listeners are inserted.
        /// </summary>
        /// <param name="sender">The event sender</param>
        /// <param name="e">The event arguments.</param>
        internal override void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            (m_ownerWeakReference.Target as Polygon3D).m_iActualPointCount = Count;
            // The owning Polygon3D's m_iActualPointCount is set to Count before the base handling
            // runs, so the owner must be a live Polygon3D.
            base.Collection_CollectionChanged(sender, e);
        }
    }
}
