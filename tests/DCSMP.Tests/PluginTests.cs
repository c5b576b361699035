/*
 * Checks that starting the example plug-in registers aircraft EX-1 in AircraftDB and ties it to
 * ExamplePlanner, its assembly and a summary control.
 */
using DCSMP.Applications.MissionPlanner;
using DCSMP.DB;
using MissionExample;
using Xunit;

namespace DCSMP.Tests
{
    public class PluginTests
    {
        [Fact]
        public void InitLoadsTheAircraftAndRegistersItsPlanner()
        {
            Assert.Equal("EX-1", Sample.Aircraft.Id);

            Assert.True(AircraftDB.AllAircrafts.ContainsKey("EX-1"));
            Assert.IsType<ExamplePlanner>(MissionPlanner.GetPlannerInstance("EX-1"));
            Assert.Same(typeof(ExamplePlanner).Assembly, MissionPlanner.GetAssembly("EX-1"));
            Assert.NotNull(MissionPlanner.GetPlannerInstance("EX-1").SummaryControl);
        }
    }
}
