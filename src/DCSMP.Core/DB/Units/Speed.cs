/*
 * Defines Speed on Data<SpeedUnit>, with knots as the default unit, plus the SpeedUnit enum.
 * ConvertFrom brings km/h or m/s into knots and ConvertTo reverses it. The arithmetic operators
 * combine Value fields and label results in knots. Unlike Length, there is no scalar-over-speed
 * operator.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace DCSMP.DB.Units
{
    public class Speed : Data<SpeedUnit>
    {
        /// <summary>
        /// Kilometers per hour in one knot, and knots in one meter per second.
        /// </summary>
        public const double KTS_TO_KMH = 1.852;
        public const double MS_TO_KTS = 1.9438;

        public static readonly Speed ZERO = new Speed(0.0, SpeedUnit.kts);
        public static readonly Speed SOUND_SL_STANDARD = new Speed(661.47, SpeedUnit.kts);
        /// <summary>
        /// Speed tolerance of 0.1 kts; SOUND_SL_STANDARD above is a ready-made 661.47 kts value.
        /// </summary>
        private static readonly Speed _epsilon = new Speed(0.1, SpeedUnit.kts);

        public override Data<SpeedUnit> Epsilon
        {
            get { return _epsilon; }
        }

        public static SpeedUnit DefaultUnit
        {
            get { return SpeedUnit.kts; }
        }

        public Speed()
            : this(ZERO) {}

        public Speed(Speed v)
            : this(v.getInDefaultUnit(), DefaultUnit) {}

        public Speed(double value, SpeedUnit unit)
            : base(value, unit) {}

        /// <summary>
        /// Newtonsoft.Json deserialises through this constructor, reading "Value" as knots.
        /// </summary>
        [JsonConstructor]
        private Speed(double Value)
            : this(Value, DefaultUnit)
        {}

        /// <summary>
        /// Into knots: 10 km/h gives 10 / 1.852 ≈ 5.40 kts, and 10 m/s gives 19.438 kts. Unknown
        /// units throw NotSupportedException.
        /// </summary>
        protected override double ConvertFrom(double val, SpeedUnit srcUnit)
        {
            switch (srcUnit)
            {
                case SpeedUnit.kts:
                    return val;
                case SpeedUnit.km_h:
                    return val / KTS_TO_KMH;
                case SpeedUnit.m_s:
                    return val * MS_TO_KTS;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Out of knots: 19.438 kts gives 10 m/s and 5.40 kts gives about 10 km/h.
        /// </summary>
        protected override double ConvertTo(double val, SpeedUnit destUnit)
        {
            switch (destUnit)
            {
                case SpeedUnit.kts:
                    return val;
                case SpeedUnit.km_h:
                    return val * KTS_TO_KMH;
                case SpeedUnit.m_s:
                    return val / MS_TO_KTS;
                default:
                    throw new NotSupportedException();
            }
        }

        public override object New(double value, SpeedUnit unit)
        {
            return new Speed(value, unit);
        }

        /// <summary>
        /// Sums the Value fields and labels the result kts; scaling by a double uses the same rule.
        /// </summary>
        public static Speed operator+(Speed a, Speed b)
        {
            return new Speed(a.Value + b.Value, DefaultUnit);
        }

        public static Speed operator-(Speed a, Speed b)
        {
            return new Speed(a.Value - b.Value, DefaultUnit);
        }

        public static Speed operator*(Speed a, double b)
        {
            return new Speed(a.Value * b, DefaultUnit);
        }

        public static Speed operator/(Speed a, double b)
        {
            return new Speed(a.Value / b, DefaultUnit);
        }
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum SpeedUnit
    {
        [Description("kts")] kts,
        [Description("km/h")] km_h,
        [Description("m/s")] m_s
    }
}
