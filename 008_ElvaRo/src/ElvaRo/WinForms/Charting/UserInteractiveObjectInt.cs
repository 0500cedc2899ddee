/*
 * Base chart node for objects the user can interact with; it tracks one highlighted item and
 * carries a free Tag.
 */
namespace ElvaRo.WinForms.Charting
{
    using System;
    using System.ComponentModel;

    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class UserInteractiveObjectInt : ChartNode
    {
        private object m_oItem;

        [Description("Tag. Freely assignable object.")]
        public object Tag;

        /// <summary>
        /// Assigning a different item calls iuxwk(false) on the old item and iuxwk(true) on the new
        /// one, wherever they implement IHighlightingItemInt. Assigning the current item does
        /// nothing.
        /// </summary>
        internal object HighlightedItem
        {
            get =>  m_oItem;

            set 
            {
                if (value == m_oItem) return;

                if (m_oItem is IHighlightingItemInt)
                {
                    (HighlightedItem as IHighlightingItemInt).iuxwk(false);
                }
                m_oItem = value;
                if (m_oItem is IHighlightingItemInt)
                {
                    (HighlightedItem as IHighlightingItemInt).iuxwk(true);
                }
            }
        }

        public UserInteractiveObjectInt() { }

        internal UserInteractiveObjectInt(IChartNode owner) : base(owner) { }

        /// <summary>
        /// Clearing through the property lets the old item receive iuxwk(false) before the
        /// references are dropped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                HighlightedItem = null;
            }

            m_oItem = null;
            Tag = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Follows a chain of highlighted UserInteractiveObjectInt items. Any other item, or null,
        /// ends the chain with false.
        /// </summary>
        internal virtual bool IsItemActive() =>
             HighlightedItem is UserInteractiveObjectInt && (HighlightedItem as UserInteractiveObjectInt).IsItemActive();
    }
}
