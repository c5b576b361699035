/*
 * Drives the example end to end as a console program. It initialises the plug-in and builds a
 * takeoff, a leg and a landing on a Strike loadout. It then fires two bombs on the leg, prints the
 * summary, writes the serialized mission to a file and deserializes that file into a second
 * planner. Each change goes through WaitRecalc, so the summary is printed only after a
 * recalculation has finished.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using DCSMP.Applications.MissionPlanner;
using DCSMP.DB;
using DCSMP.DB.Units;
using DCSMP.Model;

namespace MissionExample
{
    /// <summary>
    /// Plays the host program: loads the plug-in, plans a takeoff / leg / landing mission, saves it
    /// and loads it back into a new planner.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The first argument, if given, names the mission file; otherwise mission.json is
            // used, relative to the working directory.
            string file = args.Length > 0 ? args[0] : "mission.json";
            IAircraftPlugin plugin = new ExamplePlugin();
            plugin.Init();
            AircraftDB.Aircraft ac = AircraftDB.GetAircraft(ExamplePlugin.Id);
            MissionPlanner planner = MissionPlanner.GetPlannerInstance(ExamplePlugin.Id);

            ExampleTakeoff takeoff = new ExampleTakeoff();
            takeoff.Loadout = new Loadout(ac);
            // First throws if no default loadout is named Strike.
            takeoff.Loadout.CopyOrdnanceDataFrom(ac.DefaultLoadouts.First(l => l.Name == "Strike"));
            ExampleLeg leg = new ExampleLeg();
            WaitRecalc(planner, () =>
            {
                planner.State.MissionData.Add(takeoff);
                planner.State.MissionData.Add(leg);
                planner.State.MissionData.Add(new ExampleLand());
                leg.DeltaTime = new TimeInterval(30, TimeUnit.min);
                leg.FuelUsed = new Weight(1500, WeightUnit.lb);
                leg.DestAltitude = new Altitude(10000, LengthUnit.ft);
                leg.DestSpeed = new Speed(300, SpeedUnit.kts);
                leg.Heading = 90;
                leg.PowerSetting = PowerSetting.CRUISE;
            });
            // This is a separate wait, so this edit must itself lead to a recalculation, or
            // WaitRecalc times out.
            WaitRecalc(planner, () => leg.OrdnanceFired["MK82"].Fired = 2);
            Console.WriteLine("Planned mission for " + plugin.AircraftName + ":");
            planner.SummaryControl.RebindData();

            File.WriteAllText(file, planner.Serialize());
            Console.WriteLine("Saved to " + file + "; loaded into a new planner:");
            MissionPlanner loaded = MissionPlanner.GetPlannerInstance(ExamplePlugin.Id);
            WaitRecalc(loaded, () => loaded.Deserialize(File.ReadAllText(file)));
            Console.WriteLine("Loaded mission after recalculation:");
            loaded.SummaryControl.RebindData();
        }

        /// <summary>
        /// Runs the edit, then waits for the recalculation that it schedules.
        /// </summary>
        public static void WaitRecalc(MissionPlanner planner, Action edit)
        {
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                // The handler is attached before the edit, so a recalculation that finishes during
                // or right after the edit is still caught.
                MissionPlanner.RecalcFinisedHandler handler = (s, e) => done.Set();
                planner.RecalcFinised += handler;
                edit();
                bool finished = done.Wait(TimeSpan.FromSeconds(10));
                // The handler is detached before the timeout check, so the planner holds no
                // handler that points at the disposed event, whether or not the wait succeeded.
                planner.RecalcFinised -= handler;
                if (!finished)
                {
                    throw new TimeoutException("No recalculation finished");
                }
            }
        }
    }
}
