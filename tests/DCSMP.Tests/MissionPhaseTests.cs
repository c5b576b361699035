/*
 * Checks how an ExampleLeg keeps its speed fields in step: the CAS or Mach PhaseSpeed string,
 * DestSpeed and DestTAS, at the leg's altitude and weather, with a change notice for each. It also
 * checks that a phase change resets the power setting and that unknown extra properties are
 * rejected.
 */
using System;
using System.Collections.Generic;
using DCSMP.DB.Units;
using DCSMP.Model;
using MissionExample;
using Xunit;

namespace DCSMP.Tests
{
    public class MissionPhaseTests
    {
        /// <summary>
        /// A leg at 10000 ft with a fresh loadout, so speed conversions have an altitude to work
        /// at.
        /// </summary>
        private static ExampleLeg NewLeg()
        {
            ExampleLeg leg = new ExampleLeg();
            leg.Loadout = new Loadout(Sample.Aircraft);
            leg.DestAltitude = new Altitude(10000, LengthUnit.ft);
            return leg;
        }

        [Fact]
        public void CasGivesTasAndPhaseSpeed()
        {
            ExampleLeg leg = NewLeg();
            List<string> changed = new List<string>();
            leg.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            leg.DestSpeed = new Speed(250, SpeedUnit.kts);

            // 250 kt CAS at 10000 ft is about 289 kt true; the range leaves room for the
            // temperature model.
            Assert.InRange(leg.DestTAS.getInUnit(SpeedUnit.kts), 287, 291);
            Assert.Equal("250", leg.PhaseSpeed);
            Assert.Contains("DestSpeed", changed);
            Assert.Contains("DestTAS", changed);
            Assert.Contains("PhaseSpeed", changed);

            leg.DestSpeed = new Speed(450, SpeedUnit.kts);
            // At 450 kt CAS the leg shows its speed as Mach instead of knots.
            Assert.StartsWith("M0.", leg.PhaseSpeed);
        }

        [Fact]
        public void MachPhaseSpeedSetsTas()
        {
            ExampleLeg leg = NewLeg();

            leg.PhaseSpeed = "M0.80";

            // Mach input sets DestTAS through the leg's OAT, and DestSpeed is filled in from it.
            Assert.Equal(0.8, Utils.GetMachFromTAS(leg.DestTAS, leg.OAT), 6);
            Assert.NotNull(leg.DestSpeed);
        }

        [Fact]
        public void AltitudeAndWeatherEditsRecalculateSpeeds()
        {
            ExampleLeg leg = NewLeg();
            leg.DestSpeed = new Speed(450, SpeedUnit.kts);

            leg.DestAltitude = new Altitude(20000, LengthUnit.ft);
            // After a climb the speed is shown as Mach to two places, worked out again from the
            // new TAS and OAT.
            Assert.Equal(string.Format("M{0:0.00}", Utils.GetMachFromTAS(leg.DestTAS, leg.OAT)), leg.PhaseSpeed);

            string mach = leg.PhaseSpeed;
            leg.Meteo.GroundTemp = new Temperature(35, TemperatureUnit.C);
            Speed tas = Utils.GetTASFromMach(double.Parse(mach.Substring(1)), leg.OAT);
            Assert.Equal(tas.getInUnit(SpeedUnit.kts), leg.DestTAS.getInUnit(SpeedUnit.kts), 6);
            // A warmer ground temperature keeps the Mach figure and recomputes the true speed from
            // it.
            Assert.Equal(mach, leg.PhaseSpeed);
        }

        [Fact]
        public void PhaseChangeResetsPowerSetting()
        {
            ExampleLeg leg = NewLeg();
            leg.PowerSetting = PowerSetting.CRUISE;

            leg.Phase = MissionPhase.COMBAT;

            // Entering combat drops the cruise setting for MIL.
            Assert.Equal(PowerSetting.MIL, leg.PowerSetting);
            Assert.Equal(Enum.GetValues(typeof(PowerSetting)), leg.PowerSettingValues);
        }

        [Fact]
        public void UnknownExtraPropertyThrows()
        {
            // Extra properties must be known by name; an unknown one throws instead of being
            // stored.
            Assert.Throws<ArgumentException>(() => NewLeg().SetExtraProperty("nope", 1));
        }
    }
}
