/*
 * Checks FiredItems, both as a leg's OrdnanceFired and built directly from a loadout. In the leg,
 * availability follows the units loaded, fired counts are cut down to what is still available, and
 * a store drops out once its station is emptied. Built from a loadout, it raises ValuesChanged
 * when a fired count is set.
 */
using System.Linq;
using DCSMP.Model;
using MissionExample;
using Xunit;

namespace DCSMP.Tests
{
    public class FiredItemsTests
    {
        [Fact]
        public void MergeFollowsTheLoadout()
        {
            ExampleLeg leg = new ExampleLeg();
            leg.Loadout = new Loadout(Sample.Aircraft);
            leg.Loadout.CopyOrdnanceDataFrom(Sample.Aircraft.DefaultLoadouts.First(d => d.Name == "Strike"));

            // Strike loads 2 MK82 on each of L and R and a gun pod on C, giving 4 bombs and 500
            // rounds.
            Assert.Equal(4, leg.OrdnanceFired["MK82"].Available);
            Assert.Equal(500, leg.OrdnanceFired["GUNPOD"].Available);

            leg.OrdnanceFired["MK82"].Fired = 3;
            leg.OrdnanceFired["GUNPOD"].Fired = 100;
            // Entries print as count*description joined by " - ".
            Assert.Equal("3*Mk-82 bomb - 100*Gun pod", leg.OrdnanceFired.ToString());

            // R goes from 2 to 1, leaving 3, so the 3 already fired still fit.
            leg.Loadout.Stations["R"].UnitsLoaded = 1;
            Assert.Equal(3, leg.OrdnanceFired["MK82"].Available);
            Assert.Equal(3, leg.OrdnanceFired["MK82"].Fired);

            // L goes to 0, leaving 1, so Fired is cut from 3 to 1.
            leg.Loadout.Stations["L"].UnitsLoaded = 0;
            Assert.Equal(1, leg.OrdnanceFired["MK82"].Available);
            Assert.Equal(1, leg.OrdnanceFired["MK82"].Fired);

            leg.Loadout.Stations["C"].OrdnanceId = "EMPTY";
            Assert.False(leg.OrdnanceFired.ContainsKey("GUNPOD"));
            Assert.Equal("1*Mk-82 bomb", leg.OrdnanceFired.ToString());
        }

        [Fact]
        public void ItemsBuiltFromALoadoutTellOfFiredChanges()
        {
            Loadout l = new Loadout(Sample.Aircraft);
            l.CopyOrdnanceDataFrom(Sample.Aircraft.DefaultLoadouts.First(d => d.Name == "Strike"));
            FiredItems items = new FiredItems(l);
            int changes = 0;
            items.ValuesChanged += (s, e) => changes++;

            items["MK82"].Fired = 1;

            Assert.Equal(1, changes);
        }
    }
}
