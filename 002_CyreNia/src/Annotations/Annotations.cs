/*
 * Declares three marker attributes that only store a name string: two for properties, fields or
 * parameters that hold HTML element attributes or an attribute value, and one, repeatable on the
 * assembly, that names a namespace to import in Razor.
 */
using System;


// ReSharper disable InconsistentNaming

namespace CyreNia.Annotations {
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class HtmlElementAttributesAttribute : Attribute {
        /// <summary>
        /// The parameterless form leaves Name null, so Name is marked CanBeNull here, unlike in the
        /// other two attributes.
        /// </summary>
        public HtmlElementAttributesAttribute() {}
        public HtmlElementAttributesAttribute([NotNull] string name) { Name = name; }

        [CanBeNull]
        public string Name { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class HtmlAttributeValueAttribute : Attribute {
        public HtmlAttributeValueAttribute([NotNull] string name) { Name = name; }

        [NotNull]
        public string Name { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class RazorImportNamespaceAttribute : Attribute {
        public RazorImportNamespaceAttribute([NotNull] string name) { Name = name; }
        [NotNull]
        public string Name { get; private set; }
    }
}
