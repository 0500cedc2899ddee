// ChartNode.RegisterDependencyProperty, with InvalidateChart: the nodes call both.
using System;
using System.Collections.Generic;
using System.Windows;

namespace ElvaRo.WinForms.Charting
{
    public partial class ChartNode
    {
        /// <summary>
        /// Coerce callback as the nodes write it (same shape as System.Windows.CoerceValueCallback).
        /// </summary>
        internal delegate object CoerceValueDelegate(DependencyObject d, object e);

        /// <summary>
        /// Registers a dependency property.
        /// </summary>
        /// <param name="name">Dependency property name.</param>
        /// <param name="defaultValue">Dependency property default value.</param>
        /// <param name="propertyChangedCallback">Property changed callback.</param>
        /// <returns>A dependency containing the specified property name, default value and property changed callback.</returns>
        internal static DependencyProperty RegisterDependencyProperty<TYPE, OWNERTYPE>(string name, TYPE defaultValue, PropertyChangedCallback propertyChangedCallback,
            CoerceValueDelegate coerceValueDelegate = null, ValidateValueCallback validateValueCallback = null)
        {
            DependencyProperty dp = null;
            // A validation callback is used only together with a coerce delegate; passed alone it
            // is ignored.
            if (coerceValueDelegate != null && validateValueCallback != null)
                dp = DependencyProperty.Register(name, typeof(TYPE), typeof(OWNERTYPE), new PropertyMetadata(defaultValue, propertyChangedCallback.Invoke, coerceValueDelegate.Invoke), validateValueCallback.Invoke);
            else if (coerceValueDelegate != null)
                dp = DependencyProperty.Register(name, typeof(TYPE), typeof(OWNERTYPE), new PropertyMetadata(defaultValue, propertyChangedCallback.Invoke, coerceValueDelegate.Invoke));
            else
                dp = DependencyProperty.Register(name, typeof(TYPE), typeof(OWNERTYPE), new PropertyMetadata(defaultValue, propertyChangedCallback.Invoke));
            return dp;
        }

        /// <summary>
        /// The nodes' property values. WinForms has no WPF property system (Mono's
        /// WindowsBase stores values but runs no coerce or change callback, and has no
        /// SetCurrentValue), so the nodes keep their values here, and every set runs the
        /// registered coerce, validate and change callbacks, as WPF dependency properties behave.
        /// </summary>
        [NonSerialized]
        private Dictionary<DependencyProperty, object> m_propertyValues;

        internal new object GetValue(DependencyProperty dp)
        {
            object value;
            if (m_propertyValues != null && m_propertyValues.TryGetValue(dp, out value))
                return value;
            return dp.GetMetadata(GetType()).DefaultValue;
        }

        internal new void SetValue(DependencyProperty dp, object value)
        {
            SetCurrentValue(dp, value);
        }

        internal new void SetCurrentValue(DependencyProperty dp, object value)
        {
            PropertyMetadata metadata = dp.GetMetadata(GetType());
            if (metadata.CoerceValueCallback != null)
                value = metadata.CoerceValueCallback(this, value);
            if (dp.ValidateValueCallback != null && !dp.ValidateValueCallback(value))
                throw new ArgumentException(dp.Name);
            object oldValue = GetValue(dp);
            if (m_propertyValues == null)
                m_propertyValues = new Dictionary<DependencyProperty, object>();
            m_propertyValues[dp] = value;
            if (!Equals(oldValue, value) && metadata.PropertyChangedCallback != null)
                metadata.PropertyChangedCallback(this, new DependencyPropertyChangedEventArgs(dp, oldValue, value));
        }

        protected override void CloneCore(Freezable source)
        {
            Dictionary<DependencyProperty, object> values = ((ChartNode)source).m_propertyValues;
            m_propertyValues = values == null ? null : new Dictionary<DependencyProperty, object>(values);
        }

        internal new void CoerceValue(DependencyProperty dp)
        {
            SetCurrentValue(dp, GetValue(dp));
        }

        /// <summary>
        /// Notifies the chart of a change of this node (InvalidateChart; here it
        /// goes through this node's own change relay).
        /// </summary>
        internal void InvalidateChart(uint flags, string param = null)
        {
            ExecPropertyChanged(this, this, flags, param);
        }
    }
}
