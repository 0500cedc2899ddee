// The WinForms property-system types: the nodes register and read dependency properties, while ChartNode is a plain class
// with no WPF base, and under Mono WindowsBase's DependencyObject throws from Equals and gives no metadata for derived
// types. Declared in the chart's namespace, these names bind before System.Windows' for the chart's code. Values live
// in ChartNode's own store (ChartNode.DependencyProperties.cs); nodes compare by reference.
using System;
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);
    public delegate object CoerceValueCallback(DependencyObject d, object baseValue);
    public delegate bool ValidateValueCallback(object value);

    public struct DependencyPropertyChangedEventArgs
    {
        public DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            Property = property; OldValue = oldValue; NewValue = newValue;
        }
        public DependencyProperty Property { get; }
        public object OldValue { get; }
        public object NewValue { get; }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata() { }
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) { PropertyChangedCallback = propertyChangedCallback; }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback) : this(defaultValue) { PropertyChangedCallback = propertyChangedCallback; }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback, CoerceValueCallback coerceValueCallback) : this(defaultValue, propertyChangedCallback) { CoerceValueCallback = coerceValueCallback; }
        public object DefaultValue { get; set; }
        public PropertyChangedCallback PropertyChangedCallback { get; set; }
        public CoerceValueCallback CoerceValueCallback { get; set; }
    }

    public sealed class DependencyProperty
    {
        private readonly Dictionary<Type, PropertyMetadata> m_metadata = new Dictionary<Type, PropertyMetadata>();

        private DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata, ValidateValueCallback validateValueCallback)
        {
            Name = name; PropertyType = propertyType; OwnerType = ownerType; ValidateValueCallback = validateValueCallback;
            DefaultMetadata = metadata ?? new PropertyMetadata();
            m_metadata[ownerType] = DefaultMetadata;
        }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return Register(name, propertyType, ownerType, typeMetadata, null);
        }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata, ValidateValueCallback validateValueCallback)
        {
            return new DependencyProperty(name, propertyType, ownerType, typeMetadata, validateValueCallback);
        }

        public string Name { get; }
        public Type PropertyType { get; }
        public Type OwnerType { get; }
        public PropertyMetadata DefaultMetadata { get; }
        public ValidateValueCallback ValidateValueCallback { get; }

        public void OverrideMetadata(Type forType, PropertyMetadata typeMetadata)
        {
            m_metadata[forType] = typeMetadata;
        }

        /// <summary>The metadata of the nearest type in forType's base chain that has one, else the default.</summary>
        public PropertyMetadata GetMetadata(Type forType)
        {
            PropertyMetadata metadata;
            for (Type t = forType; t != null; t = t.BaseType)
                if (m_metadata.TryGetValue(t, out metadata))
                    return metadata;
            return DefaultMetadata;
        }

        public override string ToString() { return Name; }
    }

    public class DependencyObject
    {
    }

    public abstract class Freezable : DependencyObject
    {
        protected abstract Freezable CreateInstanceCore();

        /// <summary>A new instance of the same kind (CreateInstanceCore) with this one's stored values (CloneCore).</summary>
        public Freezable Clone()
        {
            Freezable clone = CreateInstanceCore();
            clone.CloneCore(this);
            return clone;
        }

        protected virtual void CloneCore(Freezable source) { }
    }
}
