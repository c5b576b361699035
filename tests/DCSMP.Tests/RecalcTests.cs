/*
 * Runs three-phase plans (takeoff, leg, landing) through the planner's recalculation and checks
 * what each phase passes on: stores, fuel, weights, notes and errors. Two planner subclasses hook
 * AircraftRecalc. One throws, to show how a pass reports an exception. The other stalls a pass, to
 * show that an edit made during a pass does not start a second one beside it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using DCSMP.Applications.MissionPlanner;
using DCSMP.DB.Units;
using DCSMP.Model;
using MissionExample;
using Xunit;

namespace DCSMP.Tests
{
    public class RecalcTests
    {
        /// <summary>
        /// Fails whenever the phase being recalculated is a leg, so the test sees how the pass
        /// reports it.
        /// </summary>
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

        /// <summary>
        /// Once SlowLanding is set, holds the pass in the landing phase until another pass runs
        /// beside it, or for 1.5 s, and counts the passes that run at the same time.
        /// </summary>
        private class SlowPlanner : ExamplePlanner
        {
            /// <summary>
            /// Set by the test and cleared on first use, so only one pass is held.
            /// </summary>
            public bool SlowLanding;
            /// <summary>
            /// Set when the held pass reaches the landing phase, telling the test a pass is under
            /// way.
            /// </summary>
            public ManualResetEventSlim InLanding = new ManualResetEventSlim();
            /// <summary>
            /// Largest count of AircraftRecalc calls seen running at once; 1 means passes never
            /// overlapped.
            /// </summary>
            public int MaxRunning;
            private int running;

            public SlowPlanner(string acid) : base(acid)
            {
            }

            protected override bool AircraftRecalc(int idx)
            {
                MaxRunning = Math.Max(MaxRunning, Interlocked.Increment(ref running));
                if (SlowLanding && idx == 2)
                {
                    SlowLanding = false;
                    InLanding.Set();
                    // Waits until a second pass enters AircraftRecalc, or 1.5 s; if passes run one
                    // at a time, this wait times out.
                    SpinWait.SpinUntil(() => Volatile.Read(ref running) > 1, 1500);
                }
                bool ok = base.AircraftRecalc(idx);
                Interlocked.Decrement(ref running);
                return ok;
            }
        }

        private static double Lb(Weight w) => w.getInUnit(WeightUnit.lb);

        [Fact]
        public void LandingCarriesWhatTheLegLeft()
        {
            MissionPlanner planner = Sample.NewPlanner();
            var (takeoff, leg, land) = Sample.Plan(planner, "Strike", 1500);

            Program.WaitRecalc(planner, () => leg.OrdnanceFired["MK82"].Fired = 2);

            // The leg's loadout is what it started with, 4 MK82; firing 2 shows up only in the
            // landing loadout.
            Assert.Equal(4, leg.Loadout.Stations.Values.Where(s => s.OrdnanceId == "MK82").Sum(s => s.UnitsLoaded));
            Assert.Equal(2, land.Loadout.Stations.Values.Where(s => s.OrdnanceId == "MK82").Sum(s => s.UnitsLoaded));
            // Landing fuel is takeoff fuel less the 1500 lb the leg used, and the landing weights
            // read the same figure.
            Assert.Equal(Lb(takeoff.Loadout.GetTotFuel()) - 1500, Lb(land.Loadout.GetTotFuel()), 2);
            Assert.Equal(Lb(land.Loadout.GetTotFuel()), Lb(land.Weights.Fuel), 2);
            // Landing gross weight is the leg's, less 1500 lb of fuel and 1000 lb for the two
            // bombs fired.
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
                // Fills both external tanks to 2040 lb each, the 4080 lb capacity.
                takeoff.Loadout.Stations["L"].Fuel = new Weight(2040, WeightUnit.lb);
                takeoff.Loadout.Stations["R"].Fuel = new Weight(2040, WeightUnit.lb);
            });
            Assert.Equal(4080, Lb(leg.Loadout.GetTotExtFuel()), 1);

            Program.WaitRecalc(planner, () => leg.OrdnanceFired["TANK300"].Fired = 2);

            Assert.Equal(0, land.Loadout.GetNumExtTanks());
            Assert.Equal(5440, Lb(land.Loadout.GetTotFuel()), 1);
            // Of 4080 lb external fuel the leg burned 1000, so 3080 lb goes with the jettisoned
            // tanks and the landing keeps only the full 5440 lb internal.
            Assert.Equal("3080 lbs in external fuel lost", Assert.Single(leg.Notes));
        }

        [Fact]
        public void ManualLegNeedsDeltaTime()
        {
            MissionPlanner planner = Sample.NewPlanner();
            var (takeoff, leg, land) = Sample.Plan(planner, "Strike", 1000);

            // A leg with no DeltaTime gets one error naming that field.
            Program.WaitRecalc(planner, () => leg.DeltaTime = null);

            Assert.Equal("DeltaTime", Assert.Single(leg.Errors).Field);
        }

        [Fact]
        public void ExceptionInAircraftRecalcStopsThePass()
        {
            MissionPlanner planner = new ThrowingPlanner(Sample.Aircraft.Id);
            var (takeoff, leg, land) = Sample.Plan(planner, "Strike", 1000);

            // The exception becomes a BAD_VALUES error on the leg carrying its message, and the
            // landing is left uncomputed with gross weight 0.
            MissionPhaseData.Error error = Assert.Single(leg.Errors);
            Assert.Equal(MissionPhaseData.Error.ErrorType.BAD_VALUES, error.Type);
            Assert.Contains("no tables", error.Message);
            Assert.Equal(0, Lb(land.Weights.GW));
        }

        [Fact]
        public void EditDuringAPassWaitsForIt()
        {
            SlowPlanner planner = new SlowPlanner(Sample.Aircraft.Id);
            var (takeoff, leg, land) = Sample.Plan(planner, "Strike", 1000);
            int passes = 0;
            planner.RecalcFinised += (s, e) => Interlocked.Increment(ref passes);
            planner.SlowLanding = true;

            // Starts a pass that SlowPlanner holds at the landing phase.
            land.Comments = "late";
            Assert.True(planner.InLanding.Wait(TimeSpan.FromSeconds(10)));
            // Edited while that pass is held; two finished passes with MaxRunning 1 show this edit
            // got its own pass after the first ended.
            leg.Comments = "earlier";

            Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref passes) == 2, 10000));
            Assert.Equal(1, planner.MaxRunning);
        }

        [Fact]
        public void StateFlagsTellBindings()
        {
            // Planner state raises PropertyChanged with the flag's name, which is what data
            // bindings listen for.
            INotifyPropertyChanged state = Assert.IsAssignableFrom<INotifyPropertyChanged>(Sample.NewPlanner().State);
            string changed = null;
            state.PropertyChanged += (s, e) => changed = e.PropertyName;

            ((MPState)state).LandSameMeteo = true;

            Assert.Equal("LandSameMeteo", changed);
        }

        [Fact]
        public void PlannerIdIsRegisteredOnce()
        {
            // Sample already registered EX-1 when it started the plug-in, so a second registration
            // throws.
            Assert.Throws<ArgumentException>(() =>
                MissionPlanner.RegisterPlanner(Sample.Aircraft.Id, typeof(ExamplePlanner), typeof(ExamplePlanner).Assembly));
        }
    }
}
