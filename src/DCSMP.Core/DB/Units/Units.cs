/*
 * Wraps a physical quantity as a double held in one default unit per quantity type, converting on
 * the way in and out. Data holds the raw number and compares it across any subclass, and
 * Data<Unit> adds unit-aware construction, conversion through ConvertFrom and ConvertTo, tolerance
 * matching via Epsilon and typed operators. Pressure keeps inches of mercury and Weight keeps
 * pounds; their arithmetic operators work on stored values and build a fresh object in the default
 * unit. The protected Value field is also the JSON property, read back through each type's private
 * JSON constructor.
 */
using System;
using DCSMP.Model;
using Newtonsoft.Json;

namespace DCSMP.DB.Units
{
    public abstract class Data
    {
        /// <summary>
        /// Always in the concrete type's default unit, whatever unit a constructor was given.
        /// </summary>
        [JsonProperty]
        protected double Value = 0;

        /**
         * Default constructor is needed for use with the JSON
         * deserializer.
         */
        public Data()
        { }

        /**
         * Create a value, specified in the default unit
         */
        public Data(double val)
        {
            // Stores val as is, with no conversion.
            Value = val;
        }
        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            // Compares raw numbers across any Data subclass, so a Weight and a Pressure holding
            // the same number are equal. Any other argument is compared with the double itself, so
            // only a boxed double of the same value matches.
            return obj is Data ? Value.Equals(((Data) obj).Value) : Value.Equals(obj);
        }

        /// <summary>
        /// These base operators also compare raw stored numbers with no regard to quantity type.
        /// </summary>
        public static bool operator >(Data a, Data b)
        {
            return a.Value > b.Value;
        }
        public static bool operator <(Data a, Data b)
        {
            return a.Value < b.Value;
        }
        public static bool operator >=(Data a, Data b)
        {
            return a.Value >= b.Value;
        }
        public static bool operator <=(Data a, Data b)
        {
            return a.Value <= b.Value;
        }
    }
    public abstract class Data<Unit> : Data where Unit : struct, IConvertible
    {
        /**
         * Default amount of variation when only one amount is given
         */
        [JsonIgnore]
        public abstract Data<Unit> Epsilon { get; }

        /**
         * Convert the value into the default unit
         * @param val    the value to convert
         * @param unit   the unit to convert from
         */
        protected abstract double ConvertFrom(double val, Unit srcUnit);

        /**
         * Convert value from the default unit into the specified unit
         * @param val    the value to convert
         * @param unit   the unit to convert to
         */
        protected abstract double ConvertTo(double val, Unit destUnit);

        /**
         * Create a new object using the child type initialized
         * with the specified value in the specified unit
         */
        public abstract Object New(double val, Unit unit);

        // Kind of sucks it needs to be generic, but we do this
        // since we can't have static abstract members...
        /**
         * Get the default unit for this unit type
         */
        public static Unit DefaultUnit
        {
            // The enum's zero value. Pressure and Weight hide this with their own DefaultUnit, but
            // code inside this class, such as ToString, still binds to this one.
            get { return default(Unit); }
        }

        public static Type GetUnit()
        {
            return typeof(Unit);
        }

        /**
         * Protected constructor called by derived classes when
         * creating a new object in a specified unit.
         */
        public Data(double value, Unit srcUnit)
        {
            // ConvertFrom is virtual and runs from this base constructor, before any derived
            // constructor body, so overrides must depend only on their arguments and constants.
            Value = ConvertFrom(value, srcUnit);
        }
        /**
         * Get the value returned in the specified unit
         */
        public double getInUnit(Unit destUnit)
        {
            return ConvertTo(Value, destUnit);
        }

        /**
         * Get the value represented in the default unit
         */
        public double getInDefaultUnit()
        {
            return Value;
        }
        /**
         * Convert a value from one unit to another.
         */
        protected double Convert(double val, Unit srcUnit, Unit destUnit)
        {
            // The same unit returns val untouched. Otherwise it passes through the default unit:
            // 1013.25 hPa to mmHg is about 29.925 inHg, which gives about 760 mmHg.
            if (srcUnit.Equals(destUnit))
            {
                return val;
            }
            else
            {
                return ConvertTo(ConvertFrom(val, srcUnit), destUnit);
            }
        }
        public static string UnitToString(Unit u)
        {
            // Each underscore in the enum member name becomes a slash, so a member named a_b
            // prints as "a/b".
            return Enum.GetName(typeof(Unit), u).Replace('_', '/');
        }
        public override string ToString()
        {
            // Prints the raw stored number followed by the name of this class's DefaultUnit.
            return string.Format("{0} {1}",Value,UnitToString(DefaultUnit));
        }
        public static bool operator >(Data<Unit> a, Data<Unit> b)
        {
            return a.Value > b.Value;
        }
        public static bool operator <(Data<Unit> a, Data<Unit> b)
        {
            return a.Value < b.Value;
        }
        public static bool operator >=(Data<Unit> a, Data<Unit> b)
        {
            return a.Value >= b.Value;
        }
        public static bool operator <=(Data<Unit> a, Data<Unit> b)
        {
            return a.Value <= b.Value;
        }
        /// <summary>
        /// Gives a plain ratio of stored values, so 3000 lb divided by 1500 lb is 2.
        /// </summary>
        public static double operator /(Data<Unit> a,Data<Unit> b)
        {
            return a.Value / b.Value;
        }
        public static bool operator ==(Data<Unit> a, Data<Unit> b)
        {
            return Utils.CheckObjectEquals(a, b);
        }
        public static bool operator !=(Data<Unit> a,Data<Unit> b)
        {
            return !(a == b);
        }
        public bool Matches(Data<Unit> other)
        {
            if (other == null)
            { return false; }
            // A null argument never matches. Otherwise the gap in default units must not exceed
            // Epsilon: for Weight, whose epsilon is about 0.0022 lb, 100 lb matches 100.002 lb but
            // not 100.003 lb.
            return Math.Abs(other.getInDefaultUnit() - this.getInDefaultUnit()) <= Epsilon.getInDefaultUnit();
        }
        /**
         * Do exact comparisons as needed
         */
        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            // Exact comparison of stored numbers; Matches is the tolerant variant.
            return obj is Data<Unit> ? Value.Equals(((Data<Unit>) obj).Value) : Value.Equals(obj);
        }
    }

    public class Pressure : Data<PressureUnit>
    {
        /// <summary>
        /// Shared instances; operators never change them because they always return new objects.
        /// </summary>
        public static readonly Pressure ZERO = new Pressure(0.0, PressureUnit.inHg);
        /// <summary>
        /// The standard sea-level pressure of 29.92 inHg.
        /// </summary>
        public static readonly Pressure STANDARD = new Pressure(29.92, PressureUnit.inHg);

        private const double INHG_TO_HPA = 33.86000061035156;
        private const double INHG_TO_MMHG = 25.39708709716797;
        /// <summary>
        /// Serves both directions: ConvertFrom multiplies by it and ConvertTo divides by it, so hPa
        /// values round-trip.
        /// </summary>
        private const double HPA_TO_INHG = 0.02953337217880272;
        private const double MMHG_TO_INHG = 0.03937459426642318;
        public static new PressureUnit DefaultUnit { get { return PressureUnit.inHg; } }
        /// <summary>
        /// Two pressures within 0.001 inHg count as matching.
        /// </summary>
        public override Data<PressureUnit> Epsilon { get { return _epsilon; } }
        private static readonly Pressure _epsilon = new Pressure(0.001, PressureUnit.inHg);

        /// <summary>
        /// Copies the zero value instead of sharing the ZERO instance.
        /// </summary>
        public Pressure() : this(ZERO)
        { }
        public Pressure(Pressure v) : this(v.getInDefaultUnit(), DefaultUnit)
        { }
        public Pressure(double value, PressureUnit unit) : base(value, unit)
        { }
        /// <summary>
        /// The parameter is named Value so the JSON serializer can bind the serialized field to it;
        /// the number is taken as inHg.
        /// </summary>
        [JsonConstructor]
        private Pressure(double Value) : this(Value, DefaultUnit)
        { }
        /// <summary>
        /// Turns the source unit into inHg: 1013.25 hPa times about 0.029533 is about 29.925 inHg.
        /// An unknown enum value throws NotSupportedException.
        /// </summary>
        protected override double ConvertFrom(double val, PressureUnit srcUnit)
        {
            switch (srcUnit)
            {
                case PressureUnit.inHg: return val;
                case PressureUnit.hPa: return val * HPA_TO_INHG;
                case PressureUnit.mmHg: return val * MMHG_TO_INHG;
                default: throw new NotSupportedException();
            }
        }
        protected override double ConvertTo(double val, PressureUnit destUnit)
        {
            switch (destUnit)
            {
                case PressureUnit.inHg: return val;
                case PressureUnit.hPa: return val / HPA_TO_INHG;
                case PressureUnit.mmHg: return val / MMHG_TO_INHG;
                default: throw new NotSupportedException();
            }
        }
        public override object New(double value, PressureUnit unit)
        {
            return new Pressure(value, unit);
        }
        /// <summary>
        /// Works on stored inHg values and returns a new object, leaving both operands unchanged.
        /// </summary>
        public static Pressure operator +(Pressure a, Pressure b)
        {
            return new Pressure(a.Value + b.Value, DefaultUnit);
        }
        public static Pressure operator -(Pressure a, Pressure b)
        {
            return new Pressure(a.Value - b.Value, DefaultUnit);
        }
        public static Pressure operator *(Pressure a, Double b)
        {
            return new Pressure(a.Value * b, DefaultUnit);
        }
        public static Pressure operator /(Pressure a, Double b)
        {
            return new Pressure(a.Value / b, DefaultUnit);
        }
    }
    public class Weight : Data<WeightUnit>
    {
        /// <summary>
        /// Exact kilograms per pound; KG_TO_LBS below is its reciprocal and is used for the
        /// opposite direction.
        /// </summary>
        public const double LBS_TO_KG = 0.45359237;

        public const double KG_TO_LBS = 2.2046226218487757;
        /// <summary>
        /// A property, not a field, so each read yields a separate zero object.
        /// </summary>
        public static Weight ZERO { get { return new Weight(0.0, WeightUnit.lb); } }

        public static new WeightUnit DefaultUnit { get { return WeightUnit.lb; } }
        public override Data<WeightUnit> Epsilon { get { return _epsilon; } }
        /// <summary>
        /// 0.001 kg, stored as about 0.0022046 lb.
        /// </summary>
        private static readonly Weight _epsilon = new Weight(0.001, WeightUnit.kg);

        public Weight() : this(ZERO)
        { }
        public Weight(Weight v) : this(v.getInDefaultUnit(), DefaultUnit)
        { }
        public Weight(double value, WeightUnit unit) : base(value, unit)
        { }
        [JsonConstructor]
        private Weight(double Value) : this(Value, DefaultUnit)
        { }
        /// <summary>
        /// Turns the source unit into pounds: 100 kg times KG_TO_LBS is about 220.46 lb. An unknown
        /// enum value throws NotSupportedException.
        /// </summary>
        protected override double ConvertFrom(double val, WeightUnit srcUnit)
        {
            switch (srcUnit)
            {
                case WeightUnit.lb: return val;
                case WeightUnit.kg: return val * KG_TO_LBS;
                default: throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Multiplies the stored pounds by LBS_TO_KG, so 220.46 lb comes back as about 100 kg.
        /// </summary>
        protected override double ConvertTo(double val, WeightUnit destUnit)
        {
            switch (destUnit)
            {
                case WeightUnit.lb: return val;
                case WeightUnit.kg: return val * LBS_TO_KG;
                default: throw new NotSupportedException();
            }
        }
        public override object New(double value, WeightUnit unit)
        {
            return new Weight(value, unit);
        }
        /// <summary>
        /// Adds stored pound values and returns a new Weight; the scalar operators below scale the
        /// stored value the same way.
        /// </summary>
        public static Weight operator +(Weight a, Weight b)
        {
            return new Weight(a.Value + b.Value, DefaultUnit);
        }
        public static Weight operator -(Weight a, Weight b)
        {
            return new Weight(a.Value - b.Value, DefaultUnit);
        }
        public static Weight operator *(Weight a, Double b)
        {
            return new Weight(a.Value * b, DefaultUnit);
        }
        public static Weight operator /(Weight a, Double b)
        {
            return new Weight(a.Value / b, DefaultUnit);
        }
    }
}
