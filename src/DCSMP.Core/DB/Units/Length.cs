/*
 * Defines Length on Data<LengthUnit>, its subtypes Altitude and Distance, and the LengthUnit enum.
 * Each type turns values into feet with ConvertFrom and out of feet with ConvertTo. Every
 * arithmetic operator works on the operands' Value fields and labels the result in feet. Altitude
 * and Distance keep their own ZERO and tolerance. Their mixed-type operators cast to Length, run
 * the Length operator, and rewrap the result through the subtype's Length constructor. Copy
 * constructors rebuild a value in feet from getInDefaultUnit, so a copy is in feet whatever unit
 * the source was built in.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace DCSMP.DB.Units
{
    public class Length : Data<LengthUnit>
    {
        /// <summary>
        /// Feet per meter, per kilometer and per nautical mile. ConvertFrom multiplies by these and
        /// ConvertTo divides, so 100 m becomes 328.08399 ft and converts back to 100 m.
        /// </summary>
        public const double M_TO_FT = 3.2808399;
        public const double KM_TO_FT = 3280.8399;
        public const double NM_TO_FT = 6076.11549;

        public static readonly Length ZERO = new Length(0.0, LengthUnit.ft);
        /// <summary>
        /// Length tolerance of 0.001 m, about 0.00328 ft once converted; Epsilon hands out this one
        /// shared instance.
        /// </summary>
        private static readonly Length _epsilon = new Length(0.001, LengthUnit.m);

        public override Data<LengthUnit> Epsilon
        {
            get { return _epsilon; }
        }

        public static LengthUnit DefaultUnit
        {
            get { return LengthUnit.ft; }
        }

        /// <summary>
        /// Copies ZERO, so a new Length starts at 0 ft.
        /// </summary>
        public Length()
            : this(ZERO) {}

        /// <summary>
        /// Reads v in its default unit and keeps that number in feet, so copying a Length made as 1
        /// km gives 3280.8399 ft.
        /// </summary>
        public Length(Length v)
            : this(v.getInDefaultUnit(), DefaultUnit) {}

        public Length(double value, LengthUnit unit)
            : base(value, unit) {}

        /// <summary>
        /// Newtonsoft.Json uses this private constructor when deserialising. The JSON "Value"
        /// number binds to the parameter by name and is taken as feet.
        /// </summary>
        [JsonConstructor]
        private Length(double Value)
            : this(Value, DefaultUnit)
        {}

        /// <summary>
        /// Turns val given in srcUnit into feet. A LengthUnit value outside the four named members,
        /// such as an out-of-range cast integer, throws NotSupportedException.
        /// </summary>
        protected override double ConvertFrom(double val, LengthUnit srcUnit)
        {
            switch (srcUnit)
            {
                case LengthUnit.ft:
                    return val;
                case LengthUnit.m:
                    return val * M_TO_FT;
                case LengthUnit.km:
                    return val * KM_TO_FT;
                case LengthUnit.NM:
                    return val * NM_TO_FT;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Inverse of ConvertFrom: divides feet by the same factors, so 6076.11549 ft gives 1 NM.
        /// </summary>
        protected override double ConvertTo(double val, LengthUnit destUnit)
        {
            switch (destUnit)
            {
                case LengthUnit.ft:
                    return val;
                case LengthUnit.m:
                    return val / M_TO_FT;
                case LengthUnit.km:
                    return val / KM_TO_FT;
                case LengthUnit.NM:
                    return val / NM_TO_FT;
                default:
                    throw new NotSupportedException();
            }
        }

        public override object New(double value, LengthUnit unit)
        {
            return new Distance(value, unit);
        }

        /// <summary>
        /// The Length operators combine Value fields directly and return a plain Length in feet,
        /// even when Altitude or Distance objects are passed in. Dividing by zero follows double
        /// rules and yields infinity or NaN rather than an exception.
        /// </summary>
        public static Length operator+(Length a, Length b)
        {
            return new Length(a.Value + b.Value, DefaultUnit);
        }

        public static Length operator-(Length a, Length b)
        {
            return new Length(a.Value - b.Value, DefaultUnit);
        }

        public static Length operator*(Length a, double b)
        {
            return new Length(a.Value * b, DefaultUnit);
        }

        public static Length operator*(double a, Length b)
        {
            return new Length(a * b.Value, DefaultUnit);
        }

        public static Length operator/(Length a, double b)
        {
            return new Length(a.Value / b, DefaultUnit);
        }

        /// <summary>
        /// Scalar divided by a length, e.g. 1 / 4 ft gives 0.25, still labelled ft.
        /// </summary>
        public static Length operator/(double a, Length b)
        {
            return new Length(a / b.Value, DefaultUnit);
        }
    }

    public class Altitude : Length
    {
        /// <summary>
        /// Zero altitude, built by copying Distance.ZERO through the Length copy constructor, so it
        /// is expressed in feet.
        /// </summary>
        public static readonly Altitude ZERO = new Altitude(Distance.ZERO);
        /// <summary>
        /// Altitude tolerance of 0.1 ft.
        /// </summary>
        private static readonly Altitude _epsilon = new Altitude(0.1, LengthUnit.ft);

        public override Data<LengthUnit> Epsilon
        {
            get { return _epsilon; }
        }

        public Altitude()
            : this(ZERO) {}

        public Altitude(Length v)
            : this(v.getInDefaultUnit(), Length.DefaultUnit) {}

        public Altitude(double value, LengthUnit unit)
            : base(value, unit) {}

        [JsonConstructor]
        private Altitude(double Value)
            : this(Value, Length.DefaultUnit)
        {}

        public override object New(double value, LengthUnit unit)
        {
            return new Altitude(value, unit);
        }

        public static Altitude operator+(Altitude a, Altitude b)
        {
            return new Altitude(a.Value + b.Value, Length.DefaultUnit);
        }

        /// <summary>
        /// Casting both sides to Length makes C# choose Length's operator+ instead of this overload
        /// again; the Length result is wrapped back into an Altitude.
        /// </summary>
        public static Altitude operator+(Altitude a, Distance b)
        {
            return new Altitude((Length)a + b);
        }

        public static Altitude operator+(Distance a, Altitude b)
        {
            return new Altitude(a + (Length)b);
        }

        public static Altitude operator-(Altitude a, Altitude b)
        {
            return new Altitude(a.Value - b.Value, Length.DefaultUnit);
        }

        public static Altitude operator-(Altitude a, Distance b)
        {
            return new Altitude((Length)a - b);
        }

        /// <summary>
        /// A plain Length minus an Altitude also yields an Altitude, through the same
        /// cast-and-rewrap pattern.
        /// </summary>
        public static Altitude operator-(Length a, Altitude b)
        {
            return new Altitude(a - (Length)b);
        }

        public static Altitude operator*(Altitude a, double b)
        {
            return new Altitude((Length)a * b);
        }

        public static Altitude operator*(double a, Altitude b)
        {
            return new Altitude(a * (Length)b);
        }

        public static Altitude operator/(Altitude a, double b)
        {
            return new Altitude(a.Value / b, Length.DefaultUnit);
        }

        public static Altitude operator/(double a, Altitude b)
        {
            return new Altitude(a / b.Value, Length.DefaultUnit);
        }
    }

    public class Distance : Length
    {
        /// <summary>
        /// Zero distance is given in NM, and the tolerance is 0.01 NM, about 60.76 ft.
        /// </summary>
        public static readonly Distance ZERO = new Distance(0.0, LengthUnit.NM);
        private static readonly Distance _epsilon = new Distance(0.01, LengthUnit.NM);

        public override Data<LengthUnit> Epsilon
        {
            get { return _epsilon; }
        }

        public Distance()
            : this(ZERO) {}

        public Distance(Length v)
            : this(v.getInDefaultUnit(), Length.DefaultUnit) {}

        public Distance(double value, LengthUnit unit)
            : base(value, unit) {}

        [JsonConstructor]
        private Distance(double Value)
            : this(Value, Length.DefaultUnit)
        {}

        public override object New(double value, LengthUnit unit)
        {
            return new Distance(value, unit);
        }

        public static Distance operator+(Distance a, Distance b)
        {
            return new Distance(a.Value + b.Value, Length.DefaultUnit);
        }

        /// <summary>
        /// Distance combined with any Length stays a Distance. The cast to Length picks the base
        /// operator, and Distance(Length) converts the result to feet.
        /// </summary>
        public static Distance operator+(Distance a, Length b)
        {
            return new Distance((Length)a + b);
        }

        public static Distance operator+(Length a, Distance b)
        {
            return new Distance(a + (Length)b);
        }

        public static Distance operator-(Distance a, Distance b)
        {
            return new Distance(a.Value - b.Value, Length.DefaultUnit);
        }

        public static Distance operator-(Distance a, Length b)
        {
            return new Distance((Length)a - b);
        }

        public static Distance operator-(Length a, Distance b)
        {
            return new Distance(a - (Length)b);
        }

        public static Distance operator*(Distance a, double b)
        {
            return new Distance((Length)a * b);
        }

        public static Distance operator*(double a, Distance b)
        {
            return new Distance(a * (Length)b);
        }

        public static Distance operator/(Distance a, double b)
        {
            return new Distance(a.Value / b, Length.DefaultUnit);
        }

        public static Distance operator/(double a, Distance b)
        {
            return new Distance(a / b.Value, Length.DefaultUnit);
        }
    }

    /// <summary>
    /// The Description text on each member is its display label.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum LengthUnit
    {
        [Description("ft")] ft,
        [Description("m")] m,
        [Description("km")] km,
        [Description("NM")] NM
    }
}
