/*
 * Holds an aircraft's loadout: one StationLoadout per hardpoint and one FuelLoadout per internal
 * tank, each in an observable dictionary keyed by the aircraft's station or tank id.
 * Collection-change handlers attach and detach a PropertyChanged handler on every entry, and those
 * handlers re-raise any entry change as one LoadoutChanged event tagged Station or Fuel. The
 * constructors fill both dictionaries either from the aircraft's default stores or from another
 * loadout. The Get methods sum tank capacities and loaded quantities over the entries, and Dispose
 * clears both dictionaries so the entries drop their handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using static DCSMP.DB.AircraftDB;
using DCSMP.DB.Units;
using Newtonsoft.Json;
using System.ComponentModel;
using DCSMP.Utility;

namespace DCSMP.Model
{
    /// <summary>
    /// Contains the loadout of an aircraft, that is the ordnances on the hardpoints
    /// and the loaded fuel in each tank
    /// </summary>
    public class Loadout : IDisposable
    {
        /// <summary>
        /// Keys must match the ids in Aircraft.Stations, because ToString and CopyOrdnanceDataFrom
        /// index the aircraft's stations with them. The private setter swaps in a whole dictionary
        /// and subscribes directly to the stations already inside it, since those entries never
        /// raise an Add notice.
        /// </summary>
        [JsonProperty]
        public ObservableDictionary<string, StationLoadout> Stations
        {
            get { return _Stations; }
            private set
            {
                // The old dictionary is cleared before it is unhooked, so its Remove notices still
                // reach Stations_CollectionChanged and detach the handlers of the stations it held.
                if (_Stations != null)
                {
                    _Stations.Clear();
                    _Stations.CollectionChanged -= Stations_CollectionChanged;
                }
                _Stations = value;
                foreach (var station in _Stations.Values)
                {
                    station.PropertyChanged += station_StationChanged;
                }
                _Stations.CollectionChanged += Stations_CollectionChanged;
            }
        }

        /// <summary>
        /// Follows the same replacement pattern as Stations, keyed by fuel tank id; tanks already
        /// in the new dictionary are hooked directly because no Add notice is raised for them.
        /// </summary>
        [JsonProperty]
        public ObservableDictionary<string, FuelLoadout> FuelTanks
        {
            get { return _FuelTanks; }
            private set
            {
                if (_FuelTanks != null)
                {
                    _FuelTanks.Clear();
                    _FuelTanks.CollectionChanged -= FuelTanks_CollectionChanged;
                }
                _FuelTanks = value;
                foreach (var tank in _FuelTanks.Values)
                {
                    tank.PropertyChanged += tank_FuelChanged;
                }
                _FuelTanks.CollectionChanged += FuelTanks_CollectionChanged;
            }
        }

        [JsonIgnore]
        public Aircraft Aircraft
        {
            get;
            private set;
        }
        /// <summary>
        /// The getter reads through Aircraft, so Aircraft must already be set. The internal setter
        /// looks the id up in AllAircrafts and replaces Aircraft only; Stations and FuelTanks keep
        /// the entries they already hold.
        /// </summary>
        [JsonProperty]
        public string AircraftId
        {
            get { return Aircraft.Id; }
            internal set { Aircraft = DB.AircraftDB.AllAircrafts[value]; }

        }

        // JP4 to lb conversion factor
        public const double JP4_GAL_TO_LB = 6.505000114440918;
        // JP5 to lb conversion factor
        public const double JP5_GAL_TO_LB = 6.800000190734863;
        // JP8 to lb conversion factor
        public const double JP8_GAL_TO_LB = 6.670000076293945;

        public event EventHandler LoadoutChanged;

        /// <summary>
        /// The backing dictionaries are created here so that the private constructor can hook their
        /// CollectionChanged before any entry is added.
        /// </summary>
        [JsonIgnore]
        public ObservableDictionary<string, StationLoadout> _Stations = new ObservableDictionary<string, StationLoadout>();
        [JsonIgnore]
        public ObservableDictionary<string, FuelLoadout> _FuelTanks = new ObservableDictionary<string, FuelLoadout>();

        /// <summary>
        /// Construct an empty loadout
        /// </summary>
        private Loadout()
        {

            // Hooking happens before the public constructors add entries, so each Add below
            // reaches the handler and the new entry gets its PropertyChanged subscription.
            Stations.CollectionChanged += Stations_CollectionChanged;

            FuelTanks.CollectionChanged += FuelTanks_CollectionChanged;



        }

        /// <summary>
        /// Resolves the id through AllAircrafts and builds the default loadout for that aircraft.
        /// </summary>
        [JsonConstructor]
        public Loadout(string AircraftId)
            : this(DB.AircraftDB.AllAircrafts[AircraftId]) { }
        public Loadout(Aircraft Aircraft)
            : this()
        {
            this.Aircraft = Aircraft;

            // Each station starts with its default store: that store's ordnance id, its unit count
            // and a per-unit fuel load equal to the store's FuelCapacity.
            var stations = Aircraft.Stations.Values.Select(p => new StationLoadout(Aircraft)
            {
                AircraftId = Aircraft.Id,
                StationId = p.Id,
                OrdnanceId = p.DefaultStore.Id,
                UnitsLoaded = p.DefaultStore.Units,
                Fuel = p.DefaultStore.FuelCapacity,
            });
            foreach (var station in stations)
            {
                Stations.Add(station.StationId, station);
            }

            var tanks = Aircraft.FuelTanks.Values.Select(t => new FuelLoadout(Aircraft, t.Id, null));
            foreach (var tank in tanks)
            {
                FuelTanks.Add(tank.FuelTankId, tank);
            }
        }

        public Loadout(Loadout l)
            : this()
        {
            Aircraft = l.Aircraft;

            // Only StationId and OrdnanceId are taken from l, so UnitsLoaded and Fuel are not
            // copied. The tanks, by contrast, go through FuelLoadout's own copy constructor.
            var plist = l.Stations.Values.Select(s => new StationLoadout(l.Aircraft)
            {
                StationId = s.StationId,
                OrdnanceId = s.OrdnanceId
            });
            foreach (var ps in plist)
            {
                Stations.Add(ps.StationId, ps);
            }
            var flist = l.FuelTanks.Values.Select(t => new FuelLoadout(t)
            );
            foreach (var ft in flist)
            {
                FuelTanks.Add(ft.FuelTankId, ft);
            }
        }


        /// <summary>
        /// Copies the ordnance id and unit count station by station and leaves fuel untouched. Both
        /// dictionaries are indexed directly, so ld must hold an entry for every station id of this
        /// aircraft.
        /// </summary>
        public void CopyOrdnanceDataFrom(Loadout ld)
        {
            foreach (Station s in Aircraft.Stations.Values)
            {
                StationLoadout sl = Stations[s.Id];
                StationLoadout s2 = ld.Stations[s.Id];
                sl.OrdnanceId = s2.OrdnanceId;
                sl.UnitsLoaded = s2.UnitsLoaded;

            }
        }
        /**
         * Attach (and detach) Station Loadout events
         */
        private void Stations_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changed items arrive as key/value pairs, so the StationLoadout is taken from Value
            // before it is subscribed or unsubscribed.
            if (e.NewItems != null)
                foreach (KeyValuePair<string, StationLoadout> val in e.NewItems)
                {
                    val.Value.PropertyChanged += station_StationChanged;
                }

            if (e.OldItems != null)
                foreach (KeyValuePair<string, StationLoadout> val in e.OldItems)
                {
                    val.Value.PropertyChanged -= station_StationChanged;
                }

            // On Reset the handler is detached from whatever Stations still holds at that point.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var station in Stations.Values)
                {
                    station.PropertyChanged -= station_StationChanged;
                }
            }
        }

        /// <summary>
        /// Mirrors Stations_CollectionChanged for tanks, handling only the items listed in NewItems
        /// and OldItems.
        /// </summary>
        private void FuelTanks_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (KeyValuePair<string, FuelLoadout> val in e.NewItems)
                {
                    val.Value.PropertyChanged += tank_FuelChanged;
                }

            if (e.OldItems != null)
                foreach (KeyValuePair<string, FuelLoadout> val in e.OldItems)
                {
                    val.Value.PropertyChanged -= tank_FuelChanged;
                }
        }

        /// <summary>
        /// The sender is the StationLoadout that changed, and its Station becomes the event's
        /// Object, so subscribers receive the station rather than the loadout entry.
        /// </summary>
        private void station_StationChanged(object sender, EventArgs e)
        {
            if (LoadoutChanged != null)
                LoadoutChanged(this, new LoadoutChangedEventArgs(LoadoutChangedEventArgs.LoadoutType.Station, ((StationLoadout)sender).Station));
        }

        /// <summary>
        /// The sender is the FuelLoadout that changed, and its FuelTank becomes the event's Object.
        /// </summary>
        private void tank_FuelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (LoadoutChanged != null)
                LoadoutChanged(this, new LoadoutChangedEventArgs(LoadoutChangedEventArgs.LoadoutType.Fuel, ((FuelLoadout)sender).FuelTank));
        }

        /// <summary>
        /// Returns the maximum internal fuel that can be loaded
        /// </summary>
        /// <returns></returns>
        public Weight GetMaxIntFuel()
        {
            Weight result = Weight.ZERO;
            foreach (FuelLoadout fl in FuelTanks.Values)
            {
                result += fl.FuelTank.Capacity;
            }
            return result;
        }

        /// <summary>
        /// Returns the maximum external fuel that can be loaded
        /// </summary>
        /// <returns></returns>
        public Weight GetMaxExtFuel()
        {
            // Multiplies each store's FuelCapacity by the units loaded, so stores with zero
            // capacity add nothing. For example, two stations each carrying one store of capacity
            // 2000 give 4000, and a station with 0 units adds 0.
            Weight result = Weight.ZERO;
            foreach (StationLoadout sl in Stations.Values)
            {
                result += sl.Ordnance.FuelCapacity * sl.MunitionsLoaded;
            }
            return result;
        }

        /// <summary>
        /// Returns the maximum fuel that can be loaded
        /// </summary>
        /// <returns></returns>
        public Weight GetMaxFuel()
        {
            return GetMaxIntFuel() + GetMaxExtFuel();
        }

        /// <summary>
        /// Returns the total internal fuel
        /// </summary>
        /// <returns></returns>
        public Weight GetTotIntFuel()
        {
            Weight result = Weight.ZERO;
            foreach (FuelLoadout fl in FuelTanks.Values)
            {
                result += fl.FuelQty;
            }
            return result;
        }

        /// <summary>
        /// Returns the total external fuel
        /// </summary>
        /// <returns></returns>
        public Weight GetTotExtFuel()
        {
            // Fuel is held per unit, so it is multiplied by the units loaded: a station carrying 2
            // stores of 1500 each adds 3000.
            Weight result = Weight.ZERO;
            foreach (StationLoadout sl in Stations.Values)
            {
                result += sl.Fuel * sl.MunitionsLoaded;
            }
            return result;
        }

        /// <summary>
        /// Returns the total fuel loaded
        /// </summary>
        /// <returns></returns>
        public Weight GetTotFuel()
        {
            return GetTotIntFuel() + GetTotExtFuel();
        }

        /// <summary>
        /// Counts stations, not units, so a station carrying two fuel-capable stores adds 1.
        /// </summary>
        public int GetNumExtTanks()
        {
            int result = 0;
            foreach (StationLoadout sl in Stations.Values)
            {
                if (sl.Ordnance.FuelCapacity > Weight.ZERO && sl.MunitionsLoaded != 0)
                {
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// Writes one line per station as description:units*ordnance[F:fuel], then one line per
        /// tank as description:quantity. Each key is looked up in Aircraft's dictionaries, so it
        /// must exist there.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, StationLoadout> entry in Stations)
            {
                Station s = Aircraft.Stations[entry.Key];

                sb.Append(String.Format("{0}:{1}*{2}[F:{3}]\n", s.Description,
                    entry.Value.MunitionsLoaded,
                    entry.Value.Ordnance.Description,
                    entry.Value.Fuel));
            }
            foreach (KeyValuePair<string, FuelLoadout> entry in FuelTanks)
            {
                FuelTank t = Aircraft.FuelTanks[entry.Key];

                sb.Append(String.Format("{0}:{1}\n", t.Description, entry.Value.FuelQty));
            }
            return sb.ToString();
        }

        public void Dispose()
        {
            // Clearing raises a Remove for each entry, which detaches the per-item handlers;
            // LoadoutChanged subscribers are left attached.
            _Stations.Clear();
            _FuelTanks.Clear();
        }

        /// <summary>
        /// Object holds the Station or FuelTank named by Type; this class only ever raises Station
        /// and Fuel.
        /// </summary>
        public class LoadoutChangedEventArgs : EventArgs
        {
            public enum LoadoutType { Station, Fuel, Gun }
            public LoadoutType Type { get; internal set; }
            public Object Object { get; internal set; }
            public LoadoutChangedEventArgs(LoadoutType type, Object obj)
            {
                Type = type;
                Object = obj;
            }
        }
    }
}
