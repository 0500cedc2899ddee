using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.Common;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM
{
      /// <summary>
      /// Bindable <see cref="ChartNode"/> wrapper for <see cref="UserInteractiveObject"/>.
      /// </summary>
      [Serializable]
      [TypeConverter(typeof(GeneralTypeConverter))]
	  public class UserInteractiveObjectInt : ChartNode
    {
        #region Public

        #region Tag - public Object
        /// <summary>
        /// Tag. Freely assignable object.
        /// </summary>
        [Description("Tag. Freely assignable object.")]
        public Object
            Tag
            ;

        #endregion Tag - public Object

        #endregion Public

        #region Internals

        #region Item - internal AUserInteractiveObject
        /// <summary>
        /// The object currently under the pointer; it may or may not implement
        /// IHighlightingItemInt.
        /// </summary>
        private object m_oItem;

        /// <summary>
        /// Item. Internal so that different user interactive objects can be compared easily.
        /// </summary>
        internal object
            Item
        {
            get
            {
                return m_oItem;
            }
            set
            {
                // Same reference again is a no-op, so hover is not toggled off and on for the item
                // already hovered.
                if (value == m_oItem)
                    return;
                
                // The previous item is unhighlighted before the field changes, so at most one item
                // is ever in hover state through this wrapper.
                if (m_oItem is IHighlightingItemInt)
                    (Item as IHighlightingItemInt).SetLegendBoxHighlight(false);

                m_oItem = value;

                // Only items implementing IHighlightingItemInt are highlighted; other objects are
                // stored silently.
                if (m_oItem is IHighlightingItemInt)
                    (Item as IHighlightingItemInt).SetLegendBoxHighlight(true);
            }
        }

        /// <summary>
        /// Forwards to the hovered item when it is itself a wrapper, recursing down the chain;
        /// returns false when nothing handles it.
        /// </summary>
        internal virtual bool RaiseUserInteractiveDeviceEvent()
        {
            if (Item is UserInteractiveObjectInt)
                return (Item as UserInteractiveObjectInt).RaiseUserInteractiveDeviceEvent();

            return false;
        }

        #endregion Item - internal AUserInteractiveObject

        /// <summary>
        /// Mouse event handled. When set to false, mouse device's processing will normally continue without bubbling
        /// even if event is somehow handled by stuck object.
        /// </summary>
        internal bool
            m_bMouseEventHandled = true
            ;

        #endregion Internals


        #region Constructor & Dispose

        /// <summary>
        /// Constructor.
        /// </summary>
        public UserInteractiveObjectInt()
            : base()
        { }

        internal UserInteractiveObjectInt(IChartNode owner)
            : base(owner)
        { }

        /// <summary>
        /// Override disposing.
        /// </summary>
        /// <param name="disposing">If true, component is being disposed of, otherwise finalized.</param>
        protected override void Dispose(bool disposing)
        {
            // Assigning through the property, not the field, clears the hover flag on the current
            // item before it is released.
            if (disposing)
            {
                // Make all communicative references zero!
                Item = null;
            }

            // Runs on both paths, so a finalizer also drops the references, but without touching
            // the item's hover state.
            m_oItem = null;
            Tag = null;
            base.Dispose(disposing);
        }

        #endregion Constructor & Dispose


        #region CreateInstanceCore, ClonePrivates
        /// <summary>
        /// Create a new instance of UserInteractiveObjectInt. Used in cloning special Freezable issues.
        /// </summary>
        /// <returns>New instance.</returns>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // Passes a null owner; the clone gets its owner later through normal ownership
            // assignment.
            return new UserInteractiveObjectInt(null);
        }

        /// <summary>
        /// Copy values of source Freezable's properties to this Freezable's private vars, without property changed notifications.
        /// This method does not take care of source Freezable localValues, and should only be used in CreateInstanceCore.
        /// </summary>
        /// <param name="sourceFreezable">Freezable to copy data from.</param>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            UserInteractiveObjectInt source = sourceFreezable as UserInteractiveObjectInt;
            // Goes through the setter, so the source's item gets SetHover(true) again for the
            // clone; source must be this type or a null reference is thrown.
            Item = source.Item;
            Tag = source.Tag;
        }
        #endregion CreateInstanceCore, ClonePrivates
      }
}
