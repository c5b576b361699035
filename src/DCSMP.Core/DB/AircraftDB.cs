/*
 * Keeps a static registry of aircraft definitions read from XML and builds each aircraft's stores,
 * fuel tanks, stations and loadouts. LoadFromStream enumerates every Aircraft element, and each
 * Aircraft constructor adds itself to the shared dictionary before parsing the rest of its
 * element. Inside that constructor the order matters: stores come first, then launcher links
 * between stores, then fuel tanks, then stations, which look up their default store. Built-in
 * loadouts from the XML are read-only. User loadouts come from a per-aircraft file under
 * AppDataPath, and SaveDefaultLoadouts writes only those back to the same file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DCSMP.DB.Units;
using DCSMP.Model;

namespace DCSMP.DB
{
    public static class AircraftDB
    {
        /// <summary>
        /// Property name sent in the PropertyChanged event after each LoadFromStream call.
        /// </summary>
        public const String PROP_ALL_AIRCRAFT = @"AllAircraft";
        /// <summary>
        /// Keyed by aircraft Id and filled only by the Aircraft constructor; Dictionary.Add throws
        /// on a repeated Id, so loading the same definitions twice fails.
        /// </summary>
        private static readonly Dictionary<String, Aircraft> Aircrafts = new Dictionary<string, Aircraft>();

        /// <summary>
        /// Folder for user loadout files, set and created once by the static constructor.
        /// </summary>
        public static readonly String AppDataPath;

        /// <summary>
        /// Returns the live registry itself rather than a copy, so callers see aircraft added by
        /// later loads.
        /// </summary>
        public static Dictionary<String, Aircraft> AllAircrafts
        {
            get { return Aircrafts; }
        }

        /// <summary>
        /// Static event, so handlers receive a null sender and only the property name.
        /// </summary>
        public static event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Runs before the first use of any AircraftDB static member, so AppDataPath exists before
        /// any aircraft tries to read or save its loadout file.
        /// </summary>
        static AircraftDB()
        {
            AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                          Path.DirectorySeparatorChar +
                          "DCSMP";
            if (!Directory.Exists(AppDataPath))
            {
                Directory.CreateDirectory(AppDataPath);
            }
        }

        private static void OnPropertyChanged(String name)
        {
            PropertyChanged?.Invoke(null, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Throws KeyNotFoundException when no aircraft with that Id has been loaded.
        /// </summary>
        public static Aircraft GetAircraft(string id)
        {
            return Aircrafts[id];
        }

        public static List<string> LoadFromStream(Stream stream)
        {
            // Select is lazy: each Aircraft is built, and so registered, only when the loop below
            // enumerates it. Descendants finds Aircraft elements at any depth.
            IEnumerable<Aircraft> db = XDocument.Load(stream).Descendants("Aircraft").Select(ac => new Aircraft(ac));
            List<string> loadedIds = new List<string>();
            foreach (Aircraft a in db)
            {
                loadedIds.Add(a.Id);
            }
            // Raised once per call after all aircraft are built, even when the stream held no
            // Aircraft element.
            OnPropertyChanged(PROP_ALL_AIRCRAFT);
            // Ids come back in document order.
            return loadedIds;
        }

        private static Dictionary<string, double> ComputeDrag(string str)
        {
            Dictionary<string, double> drags = new Dictionary<string, double>();
            try
            {
                if (str == null)
                {
                    drags.Add("*", 0);
                    return drags;
                }
                foreach (string entry in str.Split(','))
                {
                    int separator = entry.IndexOf('=');
                    if (separator > 0)
                    {
                        string key = entry.Substring(0, separator);
                        string value = entry.Substring(separator + 1);
                        drags.Add(key, double.Parse(value, CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        drags.Add("*", double.Parse(entry, CultureInfo.InvariantCulture));
                    }
                }
                return drags;
            }
            catch (Exception e)
            {
                Console.Write(e);
            }
            return drags;
        }

        /// <summary>
        /// Immutable-from-outside description of one aircraft, built only from an XML element;
        /// equality and hashing use Id alone.
        /// </summary>
        public class Aircraft
        {
            public string Id { get; private set; }
            public string Description { get; private set; }

            /// <summary>
            /// Display-unit defaults are fixed in the constructor, not read from the XML.
            /// </summary>
            public PressureUnit DefaultPressureUnit { get; private set; }
            public WeightUnit DefaultWeightUnit { get; private set; }
            public SpeedUnit DefaultSpeedUnit { get; private set; }
            public LengthUnit DefaultDistanceUnit { get; private set; }
            public LengthUnit DefaultLengthUnit { get; private set; }
            public LengthUnit DefaultAltitudeUnit { get; private set; }
            public TimeUnit DefaultTimeUnit { get; private set; }
            public TemperatureUnit DefaultTemperatureUnit { get; private set; }

            /// <summary>
            /// Each dictionary is keyed by the child element's Id; ToDictionary throws if two
            /// children share an Id.
            /// </summary>
            public IDictionary<String, Station> Stations { get; private set; }
            public IDictionary<String, Ordnance> Stores { get; private set; }
            public IDictionary<String, FuelTank> FuelTanks { get; private set; }
            public Weight Weight { get; private set; }
            public Weight MTOW { get; private set; }
            public Weight MLW { get; private set; }

            /// <summary>
            /// Kept as plain numbers straight from the attributes, with no unit conversion.
            /// </summary>
            public Double AsymLoadLimitTO { get; private set; }
            public Double AsymLoadLimitFTO { get; private set; }
            public Double AsymLoadLimitLD { get; private set; }

            public ObservableCollection<DefaultLoadout> DefaultLoadouts { get; internal set; }


            public override string ToString()
            {
                return Description;
            }

            internal Aircraft(XElement ac)
            {
                // The string cast yields null for a missing Id attribute, and the Add below then
                // throws. Registration comes before the other reads, so the entry stays in the
                // registry even if a later attribute is missing.
                Id = (String) ac.Attribute("Id");

                Aircrafts.Add(Id, this);

                Description = (String) ac.Attribute("Description");

                DefaultPressureUnit = PressureUnit.inHg;
                DefaultWeightUnit = WeightUnit.lb;
                DefaultSpeedUnit = SpeedUnit.kts;
                DefaultDistanceUnit = LengthUnit.NM;
                DefaultLengthUnit = LengthUnit.ft;
                DefaultAltitudeUnit = LengthUnit.ft;
                DefaultTimeUnit = TimeUnit.min;
                DefaultTemperatureUnit = TemperatureUnit.C;

                // A double cast on a missing attribute throws; present values parse in the XML
                // number format, independent of the current culture.
                Weight = new Weight((double) ac.Attribute("WeightLbs"), WeightUnit.lb);

                // Stores are built before anything else because launchers and stations refer to
                // them by Id.
                Stores = ac.Elements("Store")
                    .Select(s => new Ordnance(s, this))
                    .ToDictionary(store => store.Id, store => store);

                // Launcher Ids can point at any store of this aircraft, so they are resolved only
                // after the whole Stores dictionary exists.
                foreach (var store in Stores.Values)
                {
                    store.MergeLaunchers();
                }
                FuelTanks = ac.Elements("FuelTank")
                    .Select(ft => new FuelTank(ft, this))
                    .ToDictionary(tank => tank.Id, tank => tank);

                // Must follow Stores: each Station constructor looks up its DefaultStore in
                // ac.Stores.
                Stations = ac.Elements("Station")
                    .Select(p => new Station(p, this))
                    .ToDictionary(station => station.Id, station => station);

                MTOW = new Weight((double) ac.Attribute("MTOW"), WeightUnit.lb);
                MLW = new Weight((double) ac.Attribute("MLW"), WeightUnit.lb);

                AsymLoadLimitTO = (double) ac.Attribute("AsymLoadLimitTO");
                AsymLoadLimitFTO = (double) ac.Attribute("AsymLoadLimitFTO");
                AsymLoadLimitLD = (double) ac.Attribute("AsymLoadLimitLD");
                // Created before the two loads, which only append; built-in read-only loadouts
                // therefore come first in the collection, followed by the user's own.
                DefaultLoadouts = new ObservableCollection<DefaultLoadout>();
                LoadDefaultLoadouts(ac.Element("Loadouts"), true);
                LoadCustomLoadouts();
            }

            public override bool Equals(Object obj)
            {
                return obj is Aircraft && Id.Equals(((Aircraft) obj).Id);
            }

            public override int GetHashCode()
            {
                return Id.GetHashCode();
            }

            /// <summary>
            /// The file name is the Id plus ".loadout" with both slash kinds replaced, so an Id
            /// such as "A/B" maps to "A_B.loadout" inside AppDataPath. A missing file simply means
            /// no user loadouts.
            /// </summary>
            private void LoadCustomLoadouts()
            {
                String lofile = (Id + @".loadout").Replace('\\', '_').Replace('/', '_');
                String fileName = AppDataPath + Path.DirectorySeparatorChar + lofile;
                if (File.Exists(fileName))
                {
                    XDocument myDoc = XDocument.Load(fileName);
                    LoadDefaultLoadouts(myDoc.Root,false);
                }
            }
            /// <summary>
            /// A null node, such as an aircraft element without a Loadouts child, adds nothing.
            /// Every Loadout element at any depth is read, and ro becomes each loadout's
            /// IsReadOnly.
            /// </summary>
            private void LoadDefaultLoadouts(XElement node, bool ro)
            {
                if (node == null)
                {
                    return;
                }

                IEnumerable<DefaultLoadout> loadouts =
                    node.Descendants("Loadout").Select(ld => new DefaultLoadout(ld, this, ro));
                foreach (DefaultLoadout l in loadouts)
                {
                    DefaultLoadouts.Add(l);
                }
            }

            /// <summary>
            /// Rewrites the whole file holding only the editable loadouts; read-only ones are
            /// skipped because they are reloaded from the aircraft XML. An existing file is
            /// overwritten.
            /// </summary>
            public void SaveDefaultLoadouts()
            {
                XDocument document = new XDocument();
                XElement loadouts = new XElement("Loadouts");
                document.Add(loadouts);
                foreach (var defaultLoadout in DefaultLoadouts)
                {
                    if (!defaultLoadout.IsReadOnly)
                    {
                        defaultLoadout.AddToXml(loadouts);
                    }
                }
                // Must build the same name as LoadCustomLoadouts, or saved loadouts would not be
                // found on the next load.
                String lofile = (Id + @".loadout").Replace('\\', '_').Replace('/', '_');
                String fileName = AppDataPath + Path.DirectorySeparatorChar + lofile;
                document.Save(fileName);
            }
        }

        /// <summary>
        /// A weapon station on an aircraft; equality and hashing use Id alone.
        /// </summary>
        public class Station
        {
            public String Id { get; set; }
            public String Description { get; internal set; }
            public Weight MaxWeight { get; internal set; }
            public Distance PositionX { get; internal set; }
            public Aircraft Aircraft { get; internal set; }
            public Ordnance DefaultStore { get; internal set; }

            internal Station(XElement p, Aircraft ac)
            {
                this.Aircraft = ac;
                Id = (String) p.Attribute("Id");
                Description = (String) p.Attribute("Description");
                // MaxWeightLbs is read in pounds and PositionX in metres.
                MaxWeight = new Weight((double) p.Attribute("MaxWeightLbs"), WeightUnit.lb);
                PositionX = new Distance((double) p.Attribute("PositionX"), LengthUnit.m);
                // Throws KeyNotFoundException when DefaultStore names no store of this aircraft,
                // and ArgumentNullException when the attribute is absent.
                DefaultStore = ac.Stores[(String) p.Attribute(@"DefaultStore")];
            }

            public override string ToString()
            {
                return Description;
            }

            public override bool Equals(Object obj)
            {
                return obj is Station && Id.Equals(((Station) obj).Id);
            }

            public override int GetHashCode()
            {
                return Id.GetHashCode();
            }
        }

        /// <summary>
        /// A store that can be carried, including launchers and suspension gear referenced by other
        /// stores; equality and hashing use Id alone.
        /// </summary>
        public class Ordnance
        {
            public String Id { get; private set; }
            public String Description { get; private set; }
            public String ImageFile { get; private set; }
            public Weight Weight { get; private set; }
            public Double Drag { get; private set; }
            public Double AmmoDrag { get; private set; }
            public Weight AmmoWeight { get; private set; }
            public int Units { get; private set; }
            public int Rounds { get; private set; }
            public Weight FuelCapacity { get; private set; }
            public IEnumerable<String> Stations { get; private set; }

            public Boolean Visible { get; private set; }
            public string Generic { get; private set; }
            /// <summary>
            /// Raw launcher Ids kept only until MergeLaunchers turns them into Ordnance references.
            /// </summary>
            IEnumerable<String> launchersId;
            public IList<Ordnance> Launchers { get; private set; }
            public Aircraft Aircraft { get; private set; }

            internal Ordnance(XElement s, Aircraft ac)
            {
                this.Aircraft = ac;
                Id = (String) s.Attribute(@"Id");
                Generic = (String) s.Attribute("Generic");
                Description = (String) s.Attribute(@"Description");
                ImageFile = (String) s.Attribute(@"ImageFile");
                // Optional attributes fall back to neutral values: zero weight, drag and ammo, one
                // unit and one round.
                Weight = s.Attribute("WeightLbs") == null
                    ? Weight.ZERO
                    : new Weight((double) s.Attribute("WeightLbs"), WeightUnit.lb);
                Drag = s.Attribute("Drag") == null ? 0 : (double) s.Attribute("Drag");
                AmmoDrag = s.Attribute("AmmoDrag") == null
                    ? 0
                    : (double) s.Attribute("AmmoDrag");
                AmmoWeight = s.Attribute("AmmoWeightLbs") == null
                    ? Weight.ZERO
                    : new Weight((double) s.Attribute("AmmoWeightLbs"), WeightUnit.lb);
                Units = s.Attribute("Units") == null ? 1 : (int) s.Attribute("Units");
                Rounds = s.Attribute("Rounds") == null ? 1 : (int) s.Attribute("Rounds");
                // Gallons become pounds at 6.8 lb per gallon, so 300 gal gives about 2040 lb.
                // JP5_GAL_TO_LB is slightly above 6.8, so results carry a tiny excess.
                FuelCapacity = s.Attribute("FuelGal") == null
                    ? Weight.ZERO
                    : new Weight((double) s.Attribute("FuelGal") * Loadout.JP5_GAL_TO_LB, WeightUnit.lb);
                // Stations is required: without it the cast gives null and Split throws. Ids are
                // split on commas with no trimming, so "1, 2" yields "1" and " 2".
                Stations = ((String) s.Attribute(@"Stations")).Split(',');

                launchersId = s.Attribute("Launchers") == null
                    ? null
                    : ((String) s.Attribute(@"Launchers")).Split(',');
                // Visible defaults to true; any value other than "true" in any letter case makes
                // the store hidden.
                Visible = s.Attribute("Visible") == null || ((string) s.Attribute("Visible")).ToUpper().Equals("TRUE");

                // Starts empty and is filled only by MergeLaunchers.
                Launchers = new List<Ordnance>();
            }

            /// <summary>
            /// Runs once per store from the Aircraft constructor after all stores exist. Each call
            /// appends, and an Id with no matching store is logged and skipped instead of throwing.
            /// </summary>
            internal void MergeLaunchers()
            {
                if (launchersId != null)
                {
                    foreach (var launcherID in launchersId)
                    {
                        
                        if (Aircraft.Stores.ContainsKey(launcherID))
                        {
                            Ordnance launcher = Aircraft.Stores[launcherID];
                            Launchers.Add(launcher);
                        }
                        else
                        {
                            Console.WriteLine("Launcher / Suspension " + launcherID + " not found");
                        }
                    }
                }
            }

            public override string ToString()
            {
                return Description;
            }

            public override bool Equals(Object obj)
            {
                return obj is Ordnance && Id.Equals(((Ordnance) obj).Id);
            }

            public override int GetHashCode()
            {
                return Id.GetHashCode();
            }
        }

        /// <summary>
        /// A fuel tank whose Capacity attribute is read in gallons and stored in pounds, with its
        /// position in metres; equality and hashing use Id alone.
        /// </summary>
        public class FuelTank
        {
            public String Id { get; private set; }
            public String Description { get; private set; }
            public Weight Capacity { get; private set; }
            public Distance PositionX { get; private set; }
            public Aircraft Aircraft { get; private set; }

            internal FuelTank(XElement t, Aircraft ac)
            {
                this.Aircraft = ac;
                Id = (String) t.Attribute(@"Id");
                Description = (String) t.Attribute(@"Description");
                Capacity = new Weight((double) t.Attribute(@"Capacity") * Loadout.JP5_GAL_TO_LB, WeightUnit.lb);
                PositionX = new Distance((double) t.Attribute(@"PositionX"), LengthUnit.m);
            }

            public override string ToString()
            {
                return Description;
            }

            public override bool Equals(Object obj)
            {
                return obj is FuelTank && Id.Equals(((FuelTank) obj).Id);
            }

            public override int GetHashCode()
            {
                return Id.GetHashCode();
            }
        }

        /// <summary>
        /// Plain mutable holder for weight totals; every Weight field starts as its own zero
        /// instance because Weight.ZERO builds a new one on each read.
        /// </summary>
        public class Weights
        {
            public DCSMP.DB.Units.Weight Stores;
            public DCSMP.DB.Units.Weight Fuel;
            public DCSMP.DB.Units.Weight ZFW;
            public DCSMP.DB.Units.Weight GW;
            public Double Asymmetric;

            public Weights()
            {
                Stores = Weight.ZERO;
                Fuel = Weight.ZERO;
                ZFW = Weight.ZERO;
                GW = Weight.ZERO;
                Asymmetric = 0;
            }
        }

        /// <summary>
        /// A named loadout with a flag telling whether it came from the aircraft XML (read-only) or
        /// from the user's file.
        /// </summary>
        public class DefaultLoadout : Loadout
        {
            public String Name { get; private set; }

            public bool IsReadOnly { get; private set; }

            /// <summary>
            /// Only direct StationLoadout children are applied, each setting the ordnance and, when
            /// present, the loaded unit count on a station from the inherited Stations dictionary.
            /// Any failure, such as a missing attribute, an unknown station Id or a non-numeric
            /// count, is logged. Stations applied before the failure keep their values, later ones
            /// are skipped, and the loadout is still created.
            /// </summary>
            internal DefaultLoadout(XElement p, Aircraft ac, bool ro) : base(ac)
            {
                Name = (string) p.Attribute("Name");
                IsReadOnly = ro;
                try
                {
                    foreach (var child in p.Elements())
                    {
                        if (child.Name.LocalName.Equals("StationLoadout"))
                        {
                            string stationId = child.Attribute("StationId").Value;
                            string ordnanceId = child.Attribute("OrdnanceId").Value;
                            StationLoadout statLoad = Stations[stationId];
                            statLoad.OrdnanceId = ordnanceId;
                            if (child.Attribute("UnitsLoaded") != null)
                            {
                                string unitsLoaded = child.Attribute("UnitsLoaded").Value;
                                int units = int.Parse(unitsLoaded);
                                statLoad.UnitsLoaded = units;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("=================  Unable to parse user loadouts {0}",e);
                }
            }

            /// <summary>
            /// Copies an existing loadout, units loaded included, under a new name. IsReadOnly
            /// stays false, so SaveDefaultLoadouts will write the copy.
            /// </summary>
            public DefaultLoadout(Loadout l, string name) : base(l)
            {
                this.Name = name;
                CopyOrdnanceDataFrom(l);
            }


            /// <summary>
            /// Writes one Loadout element holding one StationLoadout per station, in the layout the
            /// XML constructor reads back. UnitsLoaded is always written, so a reload restores the
            /// count too.
            /// </summary>
            public void AddToXml(XElement node)
            {
                XElement loadout = new XElement("Loadout");
                loadout.Add(new XAttribute("Name",Name));
                node.Add(loadout);
                foreach (var station in Stations.Values)
                {
                    XElement stationLoadout = new XElement("StationLoadout");
                    stationLoadout.Add(new XAttribute("StationId",station.StationId));
                    stationLoadout.Add(new XAttribute("OrdnanceId",station.OrdnanceId));
                    stationLoadout.Add(new XAttribute("UnitsLoaded", station.UnitsLoaded));
                    loadout.Add(stationLoadout);
                }
            }
        }
    }
}
