using System;
using System.Linq;
using DCSMP.Applications.MissionPlanner;
using DCSMP.DB.Units;
using DCSMP.Model;
using MissionExample;
using Xunit;

namespace DCSMP.Tests
{
    public class RecalcTests
    {
        private class ThrowingPlanner : ExamplePlanner
        {
            public ThrowingPlanner(string acid) : base(acid)
            {
            }

            protected override bool AircraftRecalc(int idx)
            {
                if (State.MissionData[idx] is ExampleLeg)
                {
                    throw new InvalidOperationException("no tables");
                }
                return base.AircraftRecalc(idx);
            }
        }

        private static double Lb(Weight w) => w.getInUnit(WeightUnit.lb);

        [Fact]
        public void LandingCarriesWhatTheLegLeft()
        {
            MissionPlanner planner = Sample.NewPlanner();
            var (takeoff, leg, land) = Sample.Plan(planner, "Strike", 1500);

            Program.WaitRecalc(planner, () => leg.OrdnanceFired["MK82"].Fired = 2);

            Assert.Equal(4, leg.Loadout.Stations.Values.Where(s => s.OrdnanceId == "MK82").Sum(s => s.UnitsLoaded));
            Assert.Equal(2, land.Loadout.Stations.Values.Where(s => s.OrdnanceId == "MK82").Sum(s => s.UnitsLoaded));
            Assert.Equal(Lb(takeoff.Loadout.GetTotFuel()) - 1500, Lb(land.Loadout.GetTotFuel()), 2);
            Assert.Equal(Lb(land.Loadout.GetTotFuel()), Lb(land.Weights.Fuel), 2);
            Assert.Equal(Lb(leg.Weights.GW) - 1500 - 1000, Lb(land.Weights.GW), 2);
            Assert.Equal(1500, Lb(land.TotalFuelRequired), 2);
            Assert.Equal(41, land.DI, 6);
            Assert.Empty(leg.Errors);
        }

        [Fact]
        public void JettisonedFullTanksLoseTheirFuel()
        {
            MissionPlanner planner = Sample.NewPlanner();
            var (takeoff, leg, land) = Sample.Plan(planner, "Ferry", 1000);
            Program.WaitRecalc(planner, () =>
            {
                takeoff.Loadout.Stations["L"].Fuel = new Weight(2040, WeightUnit.lb);
                takeoff.Loadout.Stations["R"].Fuel = new Weight(2040, WeightUnit.lb);
            });
            Assert.Equal(4080, Lb(leg.Loadout.GetTotExtFuel()), 1);

            Program.WaitRecalc(planner, () => leg.OrdnanceFired["TANK300"].Fired = 2);

            Assert.Equal(0, land.Loadout.GetNumExtTanks());
            Assert.Equal(5440, Lb(land.Loadout.GetTotFuel()), 1);
            Assert.Equal("3080 lbs in external fuel lost", Assert.Single(leg.Notes));
        }

        [Fact]
        public void ManualLegNeedsDeltaTime()
        {
            MissionPlanner planner = Sample.NewPlanner();
            var (takeoff, leg, land) = Sample.Plan(planner, "Strike", 1000);

            Program.WaitRecalc(planner, () => leg.DeltaTime = null);

            Assert.Equal("DeltaTime", Assert.Single(leg.Errors).Field);
        }

        [Fact]
        public void ExceptionInAircraftRecalcStopsThePass()
        {
            MissionPlanner planner = new ThrowingPlanner(Sample.Aircraft.Id);
            var (takeoff, leg, land) = Sample.Plan(planner, "Strike", 1000);

            MissionPhaseData.Error error = Assert.Single(leg.Errors);
            Assert.Equal(MissionPhaseData.Error.ErrorType.BAD_VALUES, error.Type);
            Assert.Contains("no tables", error.Message);
            Assert.Equal(0, Lb(land.Weights.GW));
        }

        [Fact]
        public void PlannerIdIsRegisteredOnce()
        {
            Assert.Throws<ArgumentException>(() =>
                MissionPlanner.RegisterPlanner(Sample.Aircraft.Id, typeof(ExamplePlanner), typeof(ExamplePlanner).Assembly));
        }
    }
}
