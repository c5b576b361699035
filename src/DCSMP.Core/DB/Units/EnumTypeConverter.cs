/*
 * Turns enum values into display text and back: ConvertTo finds the value's field by its name and
 * returns that field's Description, ConvertFrom searches the enum's public static fields for the
 * same text, and anything neither handles goes to EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace DCSMP.DB.Units
{
    /// <summary>
    /// Shows an enum member as the text of its Description attribute ("km/h" for km_h), and reads
    /// that text back; a member without a Description uses its name.
    /// </summary>
    public class EnumTypeConverter : EnumConverter
    {
        public EnumTypeConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
            {
                // A combined or undefined value, such as "5", names no field, so fi is null and
                // its plain text is returned.
                FieldInfo fi = value.GetType().GetField(value.ToString());
                DescriptionAttribute attr = fi?.GetCustomAttribute<DescriptionAttribute>();
                return attr != null ? attr.Description : value.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                // Exact, case-sensitive match; when two members share a Description, the first
                // field wins.
                FieldInfo fi = EnumType.GetFields(BindingFlags.Public | BindingFlags.Static)
                    .FirstOrDefault(f => text.Equals(f.GetCustomAttribute<DescriptionAttribute>()?.Description));
                if (fi != null)
                {
                    return fi.GetValue(null);
                }
            }
            // Text matching no Description, such as a member name, is parsed by EnumConverter.
            return base.ConvertFrom(context, culture, value);
        }
    }
}
