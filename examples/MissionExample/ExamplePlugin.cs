/*
 * Registers the example aircraft with the host. Init first loads the aircraft database from
 * aircraft.xml beside the running program, then registers the planner type under the Id that the
 * host later passes to GetPlannerInstance.
 */
using System;
using System.IO;
using DCSMP.Applications.MissionPlanner;
using DCSMP.DB;

namespace MissionExample
{
    /// <summary>
    /// The aircraft plug-in: loads the sample aircraft and registers its planner.
    /// </summary>
    public class ExamplePlugin : IAircraftPlugin
    {
        public const string Id = "EX-1";

        public string AircraftName
        {
            get { return "Example fighter"; }
        }

        public void Init()
        {
            using (Stream stream = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "aircraft.xml")))
            {
                AircraftDB.LoadFromStream(stream);
            }
            MissionPlanner.RegisterPlanner(Id, typeof(ExamplePlanner), typeof(ExamplePlanner).Assembly);
        }
    }
}
