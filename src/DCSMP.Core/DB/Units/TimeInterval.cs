/*
 * Defines TimeInterval on Data<TimeUnit>, with minutes as the default unit, plus the TimeUnit
 * enum. ConvertFrom turns hours into minutes and ConvertTo does the reverse. The operators combine
 * Value fields and label results in minutes.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace DCSMP.DB.Units
{
    public class TimeInterval : Data<TimeUnit>
    {
        public static readonly TimeInterval ZERO = new TimeInterval(0.0, TimeUnit.min);
        /// <summary>
        /// Tolerance of 0.1 / 60 min, which is one tenth of a second expressed in minutes.
        /// </summary>
        private static readonly TimeInterval _epsilon = new TimeInterval(0.0016666666666666668, TimeUnit.min);

        public static TimeUnit DefaultUnit
        {
            get { return TimeUnit.min; }
        }

        public override Data<TimeUnit> Epsilon
        {
            get { return _epsilon; }
        }

        public TimeInterval() : this(ZERO) {}

        public TimeInterval(TimeInterval v) : this(v.getInDefaultUnit(), DefaultUnit) {}

        public TimeInterval(double value, TimeUnit unit) : base(value, unit) {}

        [JsonConstructor]
        private TimeInterval(double Value) : this(Value, DefaultUnit) {}

        /// <summary>
        /// Into minutes: 1.5 h gives 90 min. Unknown units throw NotSupportedException.
        /// </summary>
        protected override double ConvertFrom(double val, TimeUnit srcUnit)
        {
            switch (srcUnit)
            {
                case TimeUnit.min:
                    return val;
                case TimeUnit.h:
                    return val * 60.0;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Out of minutes: 90 min gives 1.5 h.
        /// </summary>
        protected override double ConvertTo(double val, TimeUnit destUnit)
        {
            switch (destUnit)
            {
                case TimeUnit.min:
                    return val;
                case TimeUnit.h:
                    return val / 60.0;
                default:
                    throw new NotSupportedException();
            }
        }

        public override object New(double value, TimeUnit unit)
        {
            return new TimeInterval(value, unit);
        }

        /// <summary>
        /// Sums the Value fields and labels the result in minutes.
        /// </summary>
        public static TimeInterval operator+(TimeInterval a, TimeInterval b)
        {
            return new TimeInterval(a.Value + b.Value, DefaultUnit);
        }

        public static TimeInterval operator-(TimeInterval a, TimeInterval b)
        {
            return new TimeInterval(a.Value - b.Value, DefaultUnit);
        }

        public static TimeInterval operator*(TimeInterval a, double b)
        {
            return new TimeInterval(a.Value * b, DefaultUnit);
        }

        public static TimeInterval operator/(TimeInterval a, double b)
        {
            return new TimeInterval(a.Value / b, DefaultUnit);
        }
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum TimeUnit
    {
        [Description("min")] min,
        [Description("h")] h
    }
}
