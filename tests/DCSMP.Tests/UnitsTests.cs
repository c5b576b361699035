/*
 * Checks unit conversions, arithmetic across mixed units, matching within a tolerance, a JSON
 * round trip, and display names taken from enum descriptions.
 */
using System.ComponentModel;
using DCSMP.DB.Units;
using DCSMP.Model;
using Newtonsoft.Json;
using Xunit;

namespace DCSMP.Tests
{
    public class UnitsTests
    {
        [Fact]
        public void ConvertsEachWay()
        {
            // Standard sea-level pressure, 1013.25 hPa, is 29.92 inHg, in either direction.
            Assert.Equal(29.92, new Pressure(1013.25, PressureUnit.hPa).getInUnit(PressureUnit.inHg), 2);
            Assert.Equal(1013, new Pressure(29.92, PressureUnit.inHg).getInUnit(PressureUnit.hPa), 0);
            Assert.Equal(212, new Temperature(100, TemperatureUnit.C).getInUnit(TemperatureUnit.F), 6);
            Assert.Equal(100, new Temperature(212, TemperatureUnit.F).getInUnit(TemperatureUnit.C), 6);
            Assert.Equal(90, new TimeInterval(1.5, TimeUnit.h).getInUnit(TimeUnit.min), 6);
            Assert.Equal(1.5, new TimeInterval(90, TimeUnit.min).getInUnit(TimeUnit.h), 6);
            Assert.Equal(6076.12, new Distance(1, LengthUnit.NM).getInUnit(LengthUnit.ft), 2);
            Assert.Equal(1, new Altitude(1000, LengthUnit.m).getInUnit(LengthUnit.km), 6);
            Assert.Equal(185.2, new Speed(100, SpeedUnit.kts).getInUnit(SpeedUnit.km_h), 6);
            // 10 m/s is 36 km/h, which at 1.852 km/h per knot is 19.438 kt.
            Assert.Equal(19.438, new Speed(10, SpeedUnit.m_s).getInUnit(SpeedUnit.kts), 6);
            Assert.Equal(2204.62, new Weight(1000, WeightUnit.kg).getInUnit(WeightUnit.lb), 2);
            Assert.Equal(1000, new Weight(2204.6226, WeightUnit.lb).getInUnit(WeightUnit.kg), 3);
        }

        [Fact]
        public void ArithmeticKeepsTheStoredUnit()
        {
            // Mixed units add up: 1 kg is 2.2046 lb, plus 1 lb gives 3.2046 lb.
            Weight sum = new Weight(1, WeightUnit.kg) + new Weight(1, WeightUnit.lb);
            // Adding a Distance to an Altitude gives an Altitude: 1000 ft plus 1 NM (6076.12 ft)
            // is 7076.12 in its default unit, feet.
            Altitude alt = new Altitude(1000, LengthUnit.ft) + new Distance(1, LengthUnit.NM);

            Assert.Equal(3.2046, sum.getInUnit(WeightUnit.lb), 4);
            Assert.IsType<Altitude>(alt);
            Assert.Equal(7076.12, alt.getInDefaultUnit(), 2);
            // 10 kt is 18.52 km/h, so it compares below 20 km/h.
            Assert.True(new Speed(10, SpeedUnit.kts) < new Speed(20, SpeedUnit.km_h));
        }

        [Fact]
        public void MatchesWithinEpsilonOnly()
        {
            Weight w = new Weight(1, WeightUnit.lb);

            // The weight tolerance lies between 0.002 and 0.003 lb and the distance tolerance
            // between 0.009 and 0.011 NM; null does not match.
            Assert.True(w.Matches(new Weight(1.002, WeightUnit.lb)));
            Assert.False(w.Matches(new Weight(1.003, WeightUnit.lb)));
            Assert.True(new Distance(1, LengthUnit.NM).Matches(new Distance(1.009, LengthUnit.NM)));
            Assert.False(new Distance(1, LengthUnit.NM).Matches(new Distance(1.011, LengthUnit.NM)));
            Assert.False(w.Matches(null));
        }

        [Fact]
        public void WeightGoesThroughJson()
        {
            string json = JsonConvert.SerializeObject(new Weight(2, WeightUnit.kg));

            // A Weight passes through Newtonsoft serialization and still matches its original
            // value and unit.
            Assert.True(new Weight(2, WeightUnit.kg).Matches(JsonConvert.DeserializeObject<Weight>(json)));
        }

        [Fact]
        public void UnitNamesComeFromDescriptions()
        {
            TypeConverter speed = TypeDescriptor.GetConverter(typeof(SpeedUnit));

            // The converter uses the enum's description text both ways, so "km/h" maps to km_h and
            // GROUND_TO shows as Ground/Takeoff.
            Assert.Equal("km/h", speed.ConvertToString(SpeedUnit.km_h));
            Assert.Equal(SpeedUnit.km_h, speed.ConvertFromString("km/h"));
            Assert.Equal("Ground/Takeoff", TypeDescriptor.GetConverter(typeof(MissionPhase)).ConvertToString(MissionPhase.GROUND_TO));
        }
    }
}
