using System;
using System.Windows.Markup;

namespace DCSMP.Components
{
    /// <summary>
    /// Markup Extension in order to Provide Enums in XAML Files
    /// </summary>
    public class EnumBindingSourceExtension : MarkupExtension
    {
        private Type _enumType;
        /// <summary>
        /// Type of the Enum to Access
        /// </summary>
        public Type EnumType
        {
            get { return this._enumType; }

            set
            {
                // Assigning the same type again skips validation.
                if (value != this._enumType)
                {
                    if (null != value)
                    {
                        // A Nullable<TEnum> is accepted; only its underlying type has to be an
                        // enum.
                        Type enumType = Nullable.GetUnderlyingType(value) ?? value;
                        if (!enumType.IsEnum)
                        {
                            throw new ArgumentException("Type must be for an Enum.");
                        }
                    }
                    this._enumType = value;
                }

            }
        }
        /// <summary>
        /// Standard Constructor
        /// </summary>
        public EnumBindingSourceExtension()
        {
        }
        /// <summary>
        /// Constructor with an Enum Type
        /// </summary>
        /// <param name="enumType">Type of the Enum to Access</param>
        public EnumBindingSourceExtension(Type enumType)
        {
            this.EnumType = enumType;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (null == this._enumType)
            {
                throw new InvalidOperationException("The EnumType must be specified.");
            }

            Type actualEnumType = Nullable.GetUnderlyingType(this._enumType) ?? this._enumType;
            Array enumValues = Enum.GetValues(actualEnumType);

            // A plain enum type returns its values as they are.
            if (actualEnumType == this._enumType)
            {
                return enumValues;
            }

            // For a nullable enum the array gets one extra slot at index 0, which keeps the enum's
            // default value; e.g. three values give four elements.
            Array tempArray = Array.CreateInstance(actualEnumType, enumValues.Length + 1);
            enumValues.CopyTo(tempArray, 1);
            return tempArray;
        }
    }
}
