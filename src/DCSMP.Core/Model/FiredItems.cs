/*
 * Tracks, per ordnance id, how many rounds an aircraft carries and how many have been fired, and
 * raises one ValuesChanged event whenever any entry changes. OrdnanceFired holds the two counts
 * and raises PropertyChanged only on real changes. FiredItems hooks each entry as it enters the
 * collection and unhooks it on removal, forwarding those notices. Merge rebuilds the entries from
 * a Loadout in three steps: it sums rounds per ordnance across stations, then updates or adds
 * entries, then removes entries for ordnance no longer loaded. ToString turns the counts into a
 * one-line summary.
 */
using DCSMP.DB;
using static DCSMP.DB.AircraftDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DCSMP;
using DCSMP.DB.Units;
using System.ComponentModel;
using System.Collections.Specialized;

using DCSMP.Utility;
using Newtonsoft.Json;

namespace DCSMP.Model
{
    /// <summary>
    /// One ordnance type on one aircraft, with its available and fired round counts. JSON stores
    /// only the ids and the two counts, and the aircraft and ordnance objects are looked up again
    /// from the ids.
    /// </summary>
    public class OrdnanceFired : INotifyPropertyChanged
    {
        [JsonIgnore]
        public AircraftDB.Aircraft Aircraft { get; private set; }

        [JsonProperty]
        public string AircraftId => Aircraft.Id;

        [JsonIgnore]
        public Ordnance Ordnance => Aircraft.Stores[OrdnanceId];

        [JsonProperty]
        public string OrdnanceId { get; set; }

        #region Notification

        /// <summary>
        /// Serialized under its field name, which the JSON constructor's _Fired parameter matches,
        /// so the count is restored on load.
        /// </summary>
        [JsonProperty]
        int _Fired;

        [JsonProperty]
        int _Available;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnOrdnanceFiredChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        [JsonIgnore]
        public int Fired
        {
            get
            {
                return this._Fired;
            }
            set
            {
                // Equal writes return early, so listeners, and through FiredItems the
                // ValuesChanged event, hear only real changes.
                if (_Fired == value)
                    return;
                _Fired = value;
                OnOrdnanceFiredChanged("Fired");
            }
        }
        [JsonIgnore]
        public int Available
        {
            get
            {                
                return this._Available;
            }
            set
            {
                if (this._Available == value)
                    return;
                this._Available = value;
                OnOrdnanceFiredChanged("Available");
            }
        }

        #region Constructors
        /// <summary>
        /// Writes the backing fields directly, so building an entry raises no PropertyChanged.
        /// </summary>
        public OrdnanceFired(AircraftDB.Aircraft Aircraft, string OrdnanceId, int _Available, int _Fired = 0)
        {
            this.Aircraft = Aircraft;
            this.OrdnanceId = OrdnanceId;

            this._Available = _Available;
            this._Fired = _Fired;
        }

        /// <summary>
        /// Used when loading JSON: resolves the stored aircraft id through AircraftDB.AllAircrafts,
        /// then chains to the main constructor.
        /// </summary>
        [JsonConstructor]
        public OrdnanceFired(string AircraftId, string OrdnanceId, int _Available, int _Fired = 0)
           : this(AircraftDB.AllAircrafts[AircraftId], OrdnanceId, _Available, _Fired)
        {
        }
        #endregion

    }


    /// <summary>
    /// Dictionary of OrdnanceFired keyed by ordnance id; Merge always stores an entry under its own
    /// OrdnanceId.
    /// </summary>
    public class FiredItems : ObservableDictionary<string, OrdnanceFired>
    {

        #region  Listen to OrdnanceFired changes
        /// Changes in OrdnanceFired.Available & Fired events are captured here and forwarded on
        /// to any connected event handlers and notified that they have changed.
        /// This was easier than implementing PropertyChanged to all of the OrdnanceFired collection levels
        #region Events

        public event EventHandler ValuesChanged;
	    #endregion
        public FiredItems() : base()
        {
            this.CollectionChanged += new NotifyCollectionChangedEventHandler(FiredItems_CollectionChanged);
        }

        /// <summary>
        /// Adds the forwarding handler to each entry that arrives and removes it from each entry
        /// that leaves, so a removed entry no longer raises ValuesChanged. The changed items are
        /// read as key/value pairs.
        /// </summary>
        void FiredItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (KeyValuePair<string, OrdnanceFired> i in e.NewItems)
                {
                    i.Value.PropertyChanged += new PropertyChangedEventHandler(f_OrdnanceFiredChanged);
                }
            }
            if (e.OldItems != null)
            {
                foreach (KeyValuePair<string, OrdnanceFired> i in e.OldItems)
                {
                    i.Value.PropertyChanged -= new PropertyChangedEventHandler(f_OrdnanceFiredChanged);
                }
            }

        }

        /// <summary>
        /// Attaches the collection handler before merging, so the first entries get their
        /// PropertyChanged hook and their changes raise ValuesChanged.
        /// </summary>
        public FiredItems(Loadout l)
        {
            this.CollectionChanged += new NotifyCollectionChangedEventHandler(FiredItems_CollectionChanged);
            this.Merge(l);
        }

        /// <summary>
        /// Any property change on any entry leads to one ValuesChanged with empty args; the changed
        /// property's name is not passed on.
        /// </summary>
        void f_OrdnanceFiredChanged(object sender, EventArgs e)
        {
            this.OnValuesChanged();
        }


        protected void OnValuesChanged()
        {
            // Copies the delegate to a local before the null check, so a handler removed between
            // the check and the call cannot leave it null.
            EventHandler copy = ValuesChanged;

            if (copy != null)
                copy(this, new EventArgs());
        }
        #endregion

        public override string ToString()
        {
            return this.ToString(false);
        }
        /// <summary>
        /// With all false, lists only entries with at least one round fired, e.g.
        /// "2*&lt;description&gt; - 1*&lt;description&gt;". With all true, lists every entry and
        /// appends its available count in brackets. An empty collection, or one with nothing fired,
        /// gives an empty string.
        /// </summary>
        public string ToString(bool all)
        {
            StringBuilder s = new StringBuilder();
            bool first = true;
            foreach (OrdnanceFired o in this.Values)
            {
                if (all || o.Fired > 0)
                {
                    if (!first)
                        s.Append(" - ");
                    s.AppendFormat("{0}*{1}", o.Fired, o.Ordnance.Description);
                    if(all) s.AppendFormat("[{0}]", o.Available);
                    first = false;
                }
            }
            return s.ToString();
        }

        internal void Merge(Loadout l)
        {
            // First pass sums rounds per ordnance id over all stations. For example, two stations
            // each loading 2 units of an ordnance with 19 rounds give 2*19 + 2*19 = 76.
            Dictionary<string, int> used = new Dictionary<string, int>();

            foreach (StationLoadout w in l.Stations.Values)
            {
                int a = 0;

                if (used.ContainsKey(w.OrdnanceId))
                {
                    a = used[w.OrdnanceId];
                }
                a += w.UnitsLoaded * w.Ordnance.Rounds;
                used[w.OrdnanceId] = a;
            }

            // Update changed or add new
            foreach (StationLoadout w in l.Stations.Values)
            {
                // Ordnance with zero rounds gets no new entry.
                if (w.Ordnance.Rounds > 0)
                {
                    string oid = w.OrdnanceId;
                    if (this.ContainsKey(oid))
                    {
                        OrdnanceFired f = this[oid];
                        f.Available = used[oid];
                        // Fired is clamped to the new total: with 6 fired and the load cut to 4
                        // available, Fired becomes 4.
                        if (used[oid] - f.Fired < 0)
                        {
                            f.Fired = f.Available;
                        }
                    }
                    else
                    {
                        this[w.OrdnanceId] = new OrdnanceFired(l.Aircraft, w.OrdnanceId, used[w.OrdnanceId], 0);
                    }
                }
            }
            // Keys are gathered first and removed afterward, so removal does not change the
            // collection while its Keys are being enumerated.
            List<string> removekeys = new List<string>();
            // Remove deleted
            foreach (string item in this.Keys)
            {
                if (!used.ContainsKey(item))
                {
                    removekeys.Add(item);
                }
            }
            foreach (string key in removekeys)
            {
                this.Remove(key);
            }
        }



    }
}
