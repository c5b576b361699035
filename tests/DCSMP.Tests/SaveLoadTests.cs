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
            ExampleTakeoff takeoff = new ExampleTakeoff();
            takeoff.Loadout = new Loadout(Sample.Aircraft);
            takeoff.Loadout.CopyOrdnanceDataFrom(Sample.Aircraft.DefaultLoadouts.First(l => l.Name == "Strike"));
            takeoff.Meteo.WindLayers = "270/15@2000";
            ExampleLeg leg = new ExampleLeg();
            Program.WaitRecalc(planner, () =>
            {
                planner.State.MissionData.Add(takeoff);
                planner.State.MissionData.Add(leg);
                planner.State.MissionData.Add(new ExampleLand());
                leg.DeltaTime = new TimeInterval(20, TimeUnit.min);
                leg.PowerSetting = PowerSetting.AB;
            });
            Program.WaitRecalc(planner, () => leg.OrdnanceFired["MK82"].Fired = 2);

            MissionPlanner loaded = Sample.NewPlanner();
            Program.WaitRecalc(loaded, () => loaded.Deserialize(planner.Serialize()));

            MissionData md = loaded.State.MissionData;
            Assert.Equal(new[] { typeof(ExampleTakeoff), typeof(ExampleLeg), typeof(ExampleLand) }, md.Select(p => p.GetType()));
            Assert.Equal(PowerSetting.AB, md[1].PowerSetting);
            Assert.Equal(2, md[1].OrdnanceFired["MK82"].Fired);
            Assert.Equal(2, md[2].Loadout.Stations.Values.Where(s => s.OrdnanceId == "MK82").Sum(s => s.UnitsLoaded));
            Assert.Equal("270/15@2000", md[2].Meteo.WindLayers);
            Assert.Equal(20, md[1].DeltaTime.getInUnit(TimeUnit.min), 6);
        }
    }
}
