/*
 * Checks user loadout profiles in two ways. One is building a profile from the current loadout.
 * The other is saving user profiles to a per-aircraft file under AircraftDB.AppDataPath, which a
 * later load of the same aircraft Id appends after the built-in ones. Each aircraft is loaded from
 * Body under its own Id, so the tests do not share profile files.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DCSMP.DB;
using DCSMP.Model;
using Xunit;

namespace DCSMP.Tests
{
    public class LoadoutProfileTests
    {
        /// <summary>
        /// The smallest aircraft body the loader takes: one station S defaulting to store E, a
        /// store B of 3 units, and a built-in loadout named Built carrying 2 of B on S.
        /// </summary>
        private const string Body =
            "<Store Id='E' Description='e' Stations='S' />" +
            "<Store Id='B' Description='b' Stations='S' Units='3' />" +
            "<Station Id='S' Description='s' MaxWeightLbs='1' PositionX='0' DefaultStore='E' />" +
            "<Loadouts><Loadout Name='Built'><StationLoadout StationId='S' OrdnanceId='B' UnitsLoaded='2' /></Loadout></Loadouts>";

        [Fact]
        public void NewProfileEqualsCurrentLoadout()
        {
            Loadout current = new Loadout(Sample.Aircraft);
            current.CopyOrdnanceDataFrom(Sample.Aircraft.DefaultLoadouts.First(l => l.Name == "Strike"));

            // A profile built from a live Loadout is editable and takes the station data as it
            // stands, here 2 MK82 on L from the Strike profile.
            AircraftDB.DefaultLoadout profile = new AircraftDB.DefaultLoadout(current, "Mine");

            Assert.False(profile.IsReadOnly);
            Assert.Equal("MK82", profile.Stations["L"].OrdnanceId);
            Assert.Equal(2, profile.Stations["L"].UnitsLoaded);
        }

        [Fact]
        public void SavedProfilesComeBackAfterBuiltInOnes()
        {
            // The file name is the aircraft Id plus ".loadout", so copying PROF-A's file to
            // PROF-B's name lets aircraft PROF-B find it on load.
            string fileA = Path.Combine(AircraftDB.AppDataPath, "PROF-A.loadout");
            string fileB = Path.Combine(AircraftDB.AppDataPath, "PROF-B.loadout");
            try
            {
                AircraftDB.Aircraft a = Sample.LoadXml("PROF-A", Body);
                a.DefaultLoadouts.Add(new AircraftDB.DefaultLoadout(a.DefaultLoadouts[0], "User"));
                a.SaveDefaultLoadouts();

                XDocument saved = XDocument.Load(fileA);
                // The saved file holds the user profile alone; Built stays only in the XML body.
                Assert.Equal(new[] { "User" }, saved.Root.Elements("Loadout").Select(l => (string) l.Attribute("Name")));
                Assert.Equal("2", (string) saved.Root.Element("Loadout").Element("StationLoadout").Attribute("UnitsLoaded"));

                File.Copy(fileA, fileB);
                AircraftDB.Aircraft b = Sample.LoadXml("PROF-B", Body);

                // Profiles read from the file follow the built-in ones, and only those are
                // editable.
                Assert.Equal(new[] { "Built", "User" }, b.DefaultLoadouts.Select(l => l.Name));
                Assert.True(b.DefaultLoadouts[0].IsReadOnly);
                Assert.False(b.DefaultLoadouts[1].IsReadOnly);
                Assert.Equal(2, b.DefaultLoadouts[1].Stations["S"].UnitsLoaded);
            }
            finally
            {
                // Deleted in finally so a failed run leaves no file behind; File.Copy would throw
                // on a leftover PROF-B file.
                File.Delete(fileA);
                File.Delete(fileB);
            }
        }
    }
}
