/*
 * Checks the air-data helpers in Utils against standard-atmosphere figures: temperature lapse,
 * CAS, TAS and Mach conversions, pressure and density altitude, turn radius and rate, and the
 * error for a height above the model's range. Most tests pair a conversion with its inverse or
 * with a known figure, and assert either to a set number of decimals or within a range.
 */
using System;
using DCSMP.DB.Units;
using DCSMP.Model;
using Xunit;

namespace DCSMP.Tests
{
    public class AirDataTests
    {
        private static readonly Altitude TenThousand = new Altitude(10000, LengthUnit.ft);

        [Fact]
        public void StandardDayAtTenThousandFeet()
        {
            Temperature oat = Utils.GetAirTemperature(Temperature.STANDARD, TenThousand);
            Speed tas = Utils.GetTAS(new Speed(250, SpeedUnit.kts), TenThousand, Pressure.STANDARD, oat);

            // 15 °C less about 1.98 °C per 1000 ft over 10000 ft is -4.8 °C, asserted to one
            // decimal.
            Assert.Equal(-4.8, oat.getInUnit(TemperatureUnit.C), 1);
            // 250 kt CAS at 10000 ft is about 289 kt TAS on a standard day; converting back must
            // land within 2 kt of 250.
            Assert.InRange(tas.getInUnit(SpeedUnit.kts), 287, 291);
            Assert.InRange(Utils.GetCAS(tas, TenThousand, Pressure.STANDARD, oat).getInUnit(SpeedUnit.kts), 248, 252);
            Assert.Equal(1, Utils.GetDensityRatio(Pressure.STANDARD, Altitude.ZERO, Temperature.STANDARD), 3);
        }

        [Fact]
        public void MachAndTasAreInverse()
        {
            Temperature oat = new Temperature(-20, TemperatureUnit.C);
            Speed tas = Utils.GetTASFromMach(0.8, oat);

            Assert.Equal(0.8, Utils.GetMachFromTAS(tas, oat), 6);
            // 661.47 kt is the speed of sound at 15 °C, so Mach 0.8 is about 529 kt, compared
            // after rounding to whole knots.
            Assert.Equal(0.8 * 661.47, Utils.GetTASFromMach(0.8, Temperature.STANDARD).getInUnit(SpeedUnit.kts), 0);
        }

        [Fact]
        public void SupersonicCasGivesMachFromThePitotFormula()
        {
            Altitude alt = new Altitude(30000, LengthUnit.ft);
            Temperature oat = Utils.GetAirTemperature(Temperature.STANDARD, alt);
            // At 30000 ft, 500 kt CAS gives a TAS above the local speed of sound, so the Mach
            // number comes out above 1.
            Speed tas = Utils.GetTAS(new Speed(500, SpeedUnit.kts), alt, Pressure.STANDARD, oat);

            Assert.InRange(Utils.GetMachFromTAS(tas, oat), 1.23, 1.26);
        }

        [Fact]
        public void GroundAndSeaLevelTemperature()
        {
            Assert.Equal(15, Utils.GetGroundTemperature(15, 0), 6);
            // -4.81 °C at 10000 ft corrects back to about 15 °C at sea level, the inverse of the
            // lapse in the first test.
            Assert.Equal(15, Utils.GetSLTemperature(new Temperature(-4.81, TemperatureUnit.C), TenThousand).getInUnit(TemperatureUnit.C), 1);
        }

        [Fact]
        public void PressureAndDensityAltitude()
        {
            Pressure qnh = new Pressure(30.42, PressureUnit.inHg);
            Altitude pa = Utils.GetPressureAltitude(TenThousand, qnh);

            // QNH is 0.5 inHg above 29.92, so the pressure altitude is roughly 450 to 500 ft below
            // the true 10000 ft.
            Assert.InRange(pa.getInUnit(LengthUnit.ft), 9500, 9550);
            Assert.Equal(10000, Utils.GetAltitude(pa, qnh).getInUnit(LengthUnit.ft), 6);
            Assert.Equal(0, Utils.GetDensityAltitude(Altitude.ZERO, Temperature.STANDARD).getInUnit(LengthUnit.ft), 6);
            // 25 °C is 10 °C above standard, and 1200 ft matches 120 ft per degree of deviation.
            Assert.Equal(1200, Utils.GetDensityAltitude(Altitude.ZERO, new Temperature(25, TemperatureUnit.C)).getInUnit(LengthUnit.ft), 6);
        }

        [Fact]
        public void TurnRadiusAndRate()
        {
            Speed tas = new Speed(300, SpeedUnit.kts);

            // r = V²/(g·tan bank); 300 kt is about 506 ft/s, which gives about 13,800 ft at 30° of
            // bank.
            Assert.InRange(Utils.RadiusOfTurn(tas, 30).getInUnit(LengthUnit.ft), 13800, 13950);
            Assert.Equal(2.09, Utils.RateOfTurn_DegS(tas, 30), 2);
        }

        [Fact]
        public void HeightAboveTheAtmosphereThrows()
        {
            Assert.Throws<ArgumentException>(() =>
                Utils.GetAirTemperature(Temperature.STANDARD, new Altitude(85000, LengthUnit.m)));
        }
    }
}
