/*
 * Checks that the aircraft database parses the sample aircraft into stations, stores, fuel tanks
 * and default loadouts. It also checks that a launcher Id with no matching store is dropped from
 * the store's launcher list while the load goes on.
 */
using System.Linq;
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
            // The expected pounds are 500 and 300 times 6.8, that is 3400 and 2040.
            Assert.Equal(500 * 6.8, ac.FuelTanks["FWD"].Capacity.getInUnit(WeightUnit.lb), 3);
            Assert.Equal(300 * 6.8, ac.Stores["TANK300"].FuelCapacity.getInUnit(WeightUnit.lb), 3);
            // Take(2) checks only the first two loadouts, in file order; any further loadouts are
            // not checked.
            Assert.Equal(new[] { "Ferry", "Strike" }, ac.DefaultLoadouts.Take(2).Select(l => l.Name));
            Assert.All(ac.DefaultLoadouts.Take(2), l => Assert.True(l.IsReadOnly));
            Assert.Equal(2, ac.DefaultLoadouts[1].Stations["L"].UnitsLoaded);
        }

        [Fact]
        public void UnknownLauncherIsSkipped()
        {
            // Launchers are listed as comma-separated Ids; NOPE names no store, so only PYLON is
            // kept.
            AircraftDB.Aircraft ac = Sample.LoadXml("DB-TEST",
                "<Store Id='E' Description='e' Stations='S' Launchers='PYLON,NOPE' />" +
                "<Store Id='PYLON' Description='p' Stations='S' />" +
                "<Station Id='S' Description='s' MaxWeightLbs='1' PositionX='0' DefaultStore='E' />");

            Assert.Equal(new[] { "PYLON" }, ac.Stores["E"].Launchers.Select(o => o.Id));
        }
    }
}
