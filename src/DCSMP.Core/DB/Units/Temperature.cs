/*
 * Defines Temperature on Data<TemperatureUnit>, with Celsius as the default unit, plus the
 * TemperatureUnit enum. Unlike the other quantities, the Fahrenheit conversion carries an offset
 * as well as a scale. The operators combine Value fields and label results in Celsius. STANDARD,
 * ZERO and ZERO_K provide fixed reference values.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace DCSMP.DB.Units
{
    public class Temperature : Data<TemperatureUnit>
    {
        public static readonly Temperature STANDARD = new Temperature(15.0, TemperatureUnit.C);
        public static readonly Temperature ZERO = new Temperature(0.0, TemperatureUnit.C);
        /// <summary>
        /// Absolute zero written in Celsius.
        /// </summary>
        public static readonly Temperature ZERO_K = new Temperature(-273.15, TemperatureUnit.C);
        /// <summary>
        /// Temperature tolerance of 0.01 °C.
        /// </summary>
        private static readonly Temperature _epsilon = new Temperature(0.01, TemperatureUnit.C);

        public override Data<TemperatureUnit> Epsilon
        {
            get { return _epsilon; }
        }

        public static TemperatureUnit DefaultUnit
        {
            get { return TemperatureUnit.C; }
        }

        public Temperature()
            : this(ZERO) {}

        public Temperature(Temperature v)
            : this(v.getInDefaultUnit(), DefaultUnit) {}

        public Temperature(double value, TemperatureUnit unit)
            : base(value, unit) {}

        /// <summary>
        /// Newtonsoft.Json deserialises through this constructor, reading "Value" as Celsius.
        /// </summary>
        [JsonConstructor]
        private Temperature(double Value)
            : this(Value, DefaultUnit)
        {}

        /// <summary>
        /// Into Celsius: removes the 32-degree offset before scaling, so 212 F gives (212 − 32) × 5
        /// / 9 = 100 C. Unknown units throw NotSupportedException.
        /// </summary>
        protected override double ConvertFrom(double val, TemperatureUnit srcUnit)
        {
            switch (srcUnit)
            {
                case TemperatureUnit.C:
                    return val;
                case TemperatureUnit.F:
                    return (val - 32.0) * 5.0 / 9.0;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Out of Celsius: scales first and then adds the offset, so 100 C gives 100 × 9 / 5 + 32 =
        /// 212 F.
        /// </summary>
        protected override double ConvertTo(double val, TemperatureUnit destUnit)
        {
            switch (destUnit)
            {
                case TemperatureUnit.C:
                    return val;
                case TemperatureUnit.F:
                    return val * 9.0 / 5.0 + 32.0;
                default:
                    throw new NotSupportedException();
            }
        }

        public override object New(double value, TemperatureUnit unit)
        {
            return new Temperature(value, unit);
        }

        /// <summary>
        /// Adds the Value fields as plain numbers, so 20 C + 15 C gives 35 C.
        /// </summary>
        public static Temperature operator+(Temperature a, Temperature b)
        {
            return new Temperature(a.Value + b.Value, DefaultUnit);
        }

        public static Temperature operator-(Temperature a, Temperature b)
        {
            return new Temperature(a.Value - b.Value, DefaultUnit);
        }

        public static Temperature operator*(Temperature a, double b)
        {
            return new Temperature(a.Value * b, DefaultUnit);
        }

        public static Temperature operator/(Temperature a, double b)
        {
            return new Temperature(a.Value / b, DefaultUnit);
        }
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum TemperatureUnit
    {
        [Description("C")] C,
        [Description("F")] F
    }
}
