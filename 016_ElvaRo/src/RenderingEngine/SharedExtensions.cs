using System.ComponentModel;
using System.Reflection;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Text of the engine's enum values for messages.
    /// </summary>
    internal static class SharedExtensions
    {
        /// <summary>
        /// The value's Description attribute, or its name when it has none.
        /// </summary>
        public static string ToString<T>(this T messageType) where T : struct, System.Enum
        {
            FieldInfo field = typeof(T).GetField(messageType.ToString());
            DescriptionAttribute description = field == null ? null : field.GetCustomAttribute<DescriptionAttribute>();
            return description != null ? description.Description : messageType.ToString();
        }
    }
}
