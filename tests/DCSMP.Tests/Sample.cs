using System;
using System.IO;
using System.Linq;
using System.Text;
using DCSMP.Applications.MissionPlanner;
using DCSMP.DB;
using DCSMP.DB.Units;
using DCSMP.Model;
using MissionExample;
using Xunit;

// AircraftDB and the planner registry are process-wide dictionaries.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DCSMP.Tests
{
    /// <summary>
    /// The example plug-in, started once for the whole run: AircraftDB and the planner registry
    /// take an aircraft Id once per process.
    /// </summary>
    public static class Sample
    {
        private static readonly Lazy<AircraftDB.Aircraft> aircraft = new Lazy<AircraftDB.Aircraft>(() =>
        {
            new ExamplePlugin().Init();
            return AircraftDB.GetAircraft(ExamplePlugin.Id);
        });

        public static AircraftDB.Aircraft Aircraft => aircraft.Value;

        public static MissionPlanner NewPlanner()
        {
            return MissionPlanner.GetPlannerInstance(Aircraft.Id);
        }

        /// <summary>
        /// Takeoff with the named profile, a leg, and a landing, recalculated once.
        /// </summary>
        public static (ExampleTakeoff, ExampleLeg, ExampleLand) Plan(MissionPlanner planner, string profile, double fuelUsed)
        {
            ExampleTakeoff takeoff = new ExampleTakeoff();
            takeoff.Loadout = new Loadout(Sample.Aircraft);
            takeoff.Loadout.CopyOrdnanceDataFrom(Sample.Aircraft.DefaultLoadouts.First(l => l.Name == profile));
            ExampleLeg leg = new ExampleLeg();
            ExampleLand land = new ExampleLand();
            Program.WaitRecalc(planner, () =>
            {
                planner.State.MissionData.Add(takeoff);
                planner.State.MissionData.Add(leg);
                planner.State.MissionData.Add(land);
                leg.DeltaTime = new TimeInterval(20, TimeUnit.min);
                leg.FuelUsed = new Weight(fuelUsed, WeightUnit.lb);
            });
            return (takeoff, leg, land);
        }

        /// <summary>
        /// Loads one more aircraft, with the attributes AircraftDB requires, around the given
        /// Store, Station and Loadouts elements.
        /// </summary>
        public static AircraftDB.Aircraft LoadXml(string id, string body)
        {
            string xml = "<Aircrafts><Aircraft Id='" + id + "' Description='t' WeightLbs='1' MTOW='2' MLW='2' " +
                         "AsymLoadLimitTO='1' AsymLoadLimitFTO='1' AsymLoadLimitLD='1'>" + body + "</Aircraft></Aircrafts>";
            AircraftDB.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
            return AircraftDB.GetAircraft(id);
        }
    }
}
