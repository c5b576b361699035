/*
 * Checks a Loadout's starting stores and fuel, the external tank capacity a profile adds, and how
 * a station's percent loaded maps to whole units.
 */
using System.Linq;
using DCSMP.DB.Units;
using DCSMP.Model;
using Xunit;

namespace DCSMP.Tests
{
    public class LoadoutTests
    {
        [Fact]
        public void NewLoadoutCarriesDefaultStoresAndFullInternalTanks()
        {
            Loadout l = new Loadout(Sample.Aircraft);

            Assert.All(l.Stations.Values, s => Assert.Equal("EMPTY", s.OrdnanceId));
            // Internal tanks start full: 800 times 6.8 gives 5440 lb, the same figure the Ferry
            // test reads as the internal maximum.
            Assert.Equal(800 * 6.8, l.GetTotIntFuel().getInUnit(WeightUnit.lb), 2);
            Assert.Equal(0, l.GetNumExtTanks());
        }

        [Fact]
        public void TankProfileAddsExternalFuelCapacity()
        {
            Loadout l = new Loadout(Sample.Aircraft);
            l.CopyOrdnanceDataFrom(Sample.Aircraft.DefaultLoadouts.First(d => d.Name == "Ferry"));

            Assert.Equal(5440, l.GetMaxIntFuel().getInUnit(WeightUnit.lb), 2);
            // Ferry's two tanks add 4080 lb of capacity but start empty, so total fuel stays at
            // the internal 5440 until a station's Fuel is set: 1000 lb on L makes 6440.
            Assert.Equal(4080, l.GetMaxExtFuel().getInUnit(WeightUnit.lb), 2);
            Assert.Equal(5440, l.GetTotFuel().getInUnit(WeightUnit.lb), 2);
            Assert.Equal(2, l.GetNumExtTanks());

            l.Stations["L"].Fuel = new Weight(1000, WeightUnit.lb);
            Assert.Equal(6440, l.GetTotFuel().getInUnit(WeightUnit.lb), 2);
        }

        [Fact]
        public void PercentLoadedRoundsOnWrite()
        {
            Loadout l = new Loadout(Sample.Aircraft);
            StationLoadout station = l.Stations["L"];
            station.OrdnanceId = "MK82";
            station.UnitsLoaded = 0;

            // Written percent becomes whole units: 80 percent gives 2 MK82, and reading back from
            // the units gives 100 percent, not the 80 written.
            station.PercentLoaded = 80;

            Assert.Equal(2, station.UnitsLoaded);
            Assert.Equal(100, station.PercentLoaded);
        }
    }
}
