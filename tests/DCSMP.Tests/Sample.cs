using System;
using System.Threading;
using DCSMP.Applications.MissionPlanner;
using DCSMP.DB;
using MissionExample;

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

        /// <summary>
        /// Runs the edit and waits for the recalculation it schedules.
        /// </summary>
        public static void WaitRecalc(MissionPlanner planner, Action edit)
        {
            using (var done = new ManualResetEventSlim())
            {
                MissionPlanner.RecalcFinisedHandler handler = (s, e) => done.Set();
                planner.RecalcFinised += handler;
                edit();
                if (!done.Wait(TimeSpan.FromSeconds(10)))
                {
                    throw new TimeoutException("no recalculation");
                }
                planner.RecalcFinised -= handler;
            }
        }
    }
}
