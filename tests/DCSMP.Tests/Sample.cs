using System;
using System.IO;
using System.Text;
using DCSMP.Applications.MissionPlanner;
using DCSMP.DB;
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
