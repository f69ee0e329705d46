/*
 * Gives display text for enum values, read from a DescriptionAttribute on the value's field.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace SysaniaCommon
{
    public static class EnumToString
    {
        /// <summary>
        /// The [Description] text of an enum value, else its name.
        /// </summary>
        public static string GetName(this Enum value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            string name = value.ToString();
            // A combined flags value or an undefined number has no field with that name, so field
            // is null and the plain ToString text is returned.
            FieldInfo field = value.GetType().GetField(name);
            DescriptionAttribute desc = field?.GetCustomAttribute<DescriptionAttribute>();
            return desc != null ? desc.Description : name;
        }
    }
}
