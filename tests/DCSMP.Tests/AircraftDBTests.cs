using System.IO;
using System.Linq;
using System.Text;
using DCSMP.DB;
using DCSMP.DB.Units;
using Xunit;

namespace DCSMP.Tests
{
    public class AircraftDBTests
    {
        [Fact]
        public void LoadsStationsStoresTanksAndLoadouts()
        {
            AircraftDB.Aircraft ac = Sample.Aircraft;

            Assert.Same(ac, AircraftDB.AllAircrafts["EX-1"]);
            Assert.Equal(new[] { "L", "C", "R" }, ac.Stations.Keys);
            Assert.Equal("EMPTY", ac.Stations["C"].DefaultStore.Id);
            AircraftDB.Ordnance bomb = ac.Stores["MK82"];
            Assert.Equal(2, bomb.Units);
            Assert.Same(ac.Stores["PYLON"], Assert.Single(bomb.Launchers));
            Assert.False(ac.Stores["PYLON"].Visible);
            Assert.Equal(500 * 6.8, ac.FuelTanks["FWD"].Capacity.getInUnit(WeightUnit.lb), 3);
            Assert.Equal(300 * 6.8, ac.Stores["TANK300"].FuelCapacity.getInUnit(WeightUnit.lb), 3);
            Assert.Equal(new[] { "Ferry", "Strike" }, ac.DefaultLoadouts.Take(2).Select(l => l.Name));
            Assert.All(ac.DefaultLoadouts.Take(2), l => Assert.True(l.IsReadOnly));
            Assert.Equal(2, ac.DefaultLoadouts[1].Stations["L"].UnitsLoaded);
        }

        [Fact]
        public void UnknownLauncherIsSkipped()
        {
            string xml = "<Aircrafts><Aircraft Id='DB-TEST' Description='t' WeightLbs='1' MTOW='2' MLW='2' " +
                         "AsymLoadLimitTO='1' AsymLoadLimitFTO='1' AsymLoadLimitLD='1'>" +
                         "<Store Id='E' Description='e' Stations='S' Launchers='NOPE' />" +
                         "<Station Id='S' Description='s' MaxWeightLbs='1' PositionX='0' DefaultStore='E' />" +
                         "</Aircraft></Aircrafts>";

            var ids = AircraftDB.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(xml)));

            Assert.Equal(new[] { "DB-TEST" }, ids);
            Assert.Empty(AircraftDB.GetAircraft("DB-TEST").Stores["E"].Launchers);
        }
    }
}
