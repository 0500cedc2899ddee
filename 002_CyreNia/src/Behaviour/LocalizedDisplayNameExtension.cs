using System;
using System.Windows.Markup;
using System.Reflection;

namespace CyreNia.Behaviour
{
    /// <summary>
    /// Localizes display names using the LocalizedDisplayAttribute
    /// </summary>
    public class LocalizedDisplayNameExtension : MarkupExtension
    {
        public LocalizedDisplayNameExtension()
        {

        }

        public LocalizedDisplayNameExtension(string propertyName)
        {
            PropertyName = propertyName;
        }

        /// <summary>
        /// The type that has the property defined
        /// </summary>
        public Type Type { get; set; }

        /// <summary>
        /// the property name to look up the display name
        /// </summary>
        public string PropertyName { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            string result = string.Empty;

            // Both Type and PropertyName must be set in XAML. This exception is outside the try
            // block, so it reaches the caller.
            if (PropertyName == null || Type == null) 
            {
                throw new InvalidOperationException("Inputs cannot be blank");
            }

            // A property that does not exist, an ambiguous match or any other failure inside
            // yields an empty string instead of throwing.
            try
            {
                //Get a reference to the PropertyInfo
                PropertyInfo pInfo = Type.GetProperty(PropertyName);

                //Check if we found the property or not
                if(pInfo == null)
                {
                    throw new ArgumentException("Property does not exist");
                }

                //Get the localized display attribute
                var displayAttribute = pInfo.GetCustomAttributes(typeof(LocalizedDisplayAttribute), false);

                //check if invalid
                if (displayAttribute.Length == 0)
                {
                    // A property with no LocalizedDisplayAttribute shows as an empty string.
                    return result;
                }

                //return the localized display name
                return (displayAttribute[0] as LocalizedDisplayAttribute).DisplayName;

            }
            catch
            {


                return result;
            }
          
        }
    }
}
