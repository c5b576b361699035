/*
 * Round-trips a recalculated mission through Serialize and Deserialize into a fresh planner, then
 * checks phase types and order, the inputs, and the recomputed loadouts.
 */
using System.Linq;
using DCSMP.Applications.MissionPlanner;
using DCSMP.DB.Units;
using DCSMP.Model;
using MissionExample;
using Xunit;

namespace DCSMP.Tests
{
    public class SaveLoadTests
    {
        [Fact]
        public void MissionComesBackFromJson()
        {
            MissionPlanner planner = Sample.NewPlanner();
            var (takeoff, leg, land) = Sample.Plan(planner, "Strike", 1000);
            Program.WaitRecalc(planner, () =>
            {
                takeoff.Meteo.WindLayers = "270/15@2000";
                leg.PowerSetting = PowerSetting.AB;
                leg.OrdnanceFired["MK82"].Fired = 2;
            });

            MissionPlanner loaded = Sample.NewPlanner();
            Program.WaitRecalc(loaded, () => loaded.Deserialize(planner.Serialize()));

            MissionData md = loaded.State.MissionData;
            Assert.Equal(new[] { typeof(ExampleTakeoff), typeof(ExampleLeg), typeof(ExampleLand) }, md.Select(p => p.GetType()));
            Assert.Equal(PowerSetting.AB, md[1].PowerSetting);
            Assert.Equal(2, md[1].OrdnanceFired["MK82"].Fired);
            // The landing's 2 MK82 are the 4 loaded less the 2 fired.
            Assert.Equal(2, md[2].Loadout.Stations.Values.Where(s => s.OrdnanceId == "MK82").Sum(s => s.UnitsLoaded));
            // The landing reads the wind layers that were set on the takeoff meteo.
            Assert.Equal("270/15@2000", md[2].Meteo.WindLayers);
            Assert.Equal(20, md[1].DeltaTime.getInUnit(TimeUnit.min), 6);
        }
    }
}
