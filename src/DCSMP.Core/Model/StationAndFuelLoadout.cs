/*
 * Describes what an aircraft carries. StationLoadout ties a station to an ordnance, a unit count
 * and fuel, and FuelLoadout holds the quantity in one fuel tank. Both store only ids in JSON. On
 * every read they resolve the aircraft, station, ordnance or tank through the aircraft database
 * and the aircraft's own tables, so the ids must name entries in those tables before the object
 * properties can be read. Both raise PropertyChanged when their values change.
 */
using System;
using DCSMP.DB;
using DCSMP.DB.Units;
using static DCSMP.DB.AircraftDB;
using System.ComponentModel;
using Newtonsoft.Json;

namespace DCSMP.Model
{
    public class StationLoadout : INotifyPropertyChanged
    {
        #region JSON Serialization properties
        /// <summary>
        /// _sid and _oid back StationId and OrdnanceId; _UnitsLoaded starts at one unit.
        /// </summary>
        [JsonProperty]
        string _sid;

        [JsonProperty]
        string _oid;

        [JsonProperty]
        int _UnitsLoaded = 1;

        [JsonProperty]
        Weight _Fuel = Weight.ZERO;
        #endregion
        #region Properties

        [JsonIgnore]
        public AircraftDB.Aircraft Aircraft { get; private set; }

        [JsonProperty]
        public string AircraftId
        {
            get => Aircraft.Id;
            set
            {
                Aircraft = AircraftDB.AllAircrafts[value];
            }
        }
        #region StationId
        [JsonIgnore]
        public Station Station => Aircraft.Stations[StationId];

        public string StationId
        {
            get
            {
                return _sid;
            }
            set
            {
                _sid = value;
                // Notifies under "Station", the derived property, so listeners watching Station
                // refresh; no notice carries the name StationId. The OrdnanceId setter does the
                // same with "Ordnance".
                OnStationChanged("Station");
            }
        }
        #endregion
        #region OrdnanceId
        [JsonIgnore]
        public Ordnance Ordnance 
        {
            get => Aircraft.Stores[OrdnanceId];

            // Setting the Ordnance object stores only its id, which raises the "Ordnance" notice.
            set => OrdnanceId = value.Id;
        }

        public string OrdnanceId
        {   get
            {
                return _oid;
            }
            set
            {
                _oid = value;
                OnStationChanged("Ordnance");
            }
        }
        #endregion
        [JsonIgnore]
        public int MunitionsLoaded => Ordnance.Rounds * UnitsLoaded;

        [JsonIgnore]
        public int UnitsLoaded
        {
            get => _UnitsLoaded;
            set
            {
                if (_UnitsLoaded == value)
                    return;

                // MunitionsLoaded and PercentLoaded are derived from UnitsLoaded, so their notices
                // are raised here too.
                _UnitsLoaded = value;
                OnStationChanged("UnitsLoaded");
                OnStationChanged("MunitionsLoaded");
                OnStationChanged("PercentLoaded");
            }
        }

        [JsonIgnore]
        public int PercentLoaded
        {
            get
            {
                // Guards the division, so an ordnance with zero units reads 0%. Otherwise the
                // result is rounded: 3 of 4 units reads 75.
                if (Ordnance.Units == 0)
                    return 0;
                else
                    return (int)Math.Round(UnitsLoaded * 100.0 / Ordnance.Units);
            }
            set
            {
                // Skips the write when the rounded percent already gives the current units, so a
                // rounded read fed back does not change it. The write rounds the same way: 99% of
                // 4 units gives 4.
                if ((int)Math.Round((double)value * Ordnance.Units / 100.0) != UnitsLoaded)
                {
                    UnitsLoaded = (int)Math.Round((double)value * Ordnance.Units / 100.0);
                }
            }
        }


        [JsonIgnore]
        public Weight Fuel
        {
            get
            {
                return _Fuel;
            }
            set
            {
                if (_Fuel == value)
                    return;

                _Fuel = value;
                OnStationChanged("Fuel");
            }
        }


        #endregion
        #region Notify Property Changing
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnStationChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
        #region Constructors
        public StationLoadout(AircraftDB.Aircraft Aircraft)
        {
            this.Aircraft = Aircraft;
        }

        [JsonConstructor]
        public StationLoadout(string AircraftId)
        {
            this.Aircraft = AircraftDB.AllAircrafts[AircraftId];
        }

        /// <summary>
        /// Builds a loadout for the same aircraft with the same values. The id setters raise
        /// notices, but the new object has no listeners yet. Fuel and units are set through their
        /// fields, so they raise no notices.
        /// </summary>
        public StationLoadout(StationLoadout l) : this(l.Aircraft)
        {
            this.StationId = l.StationId;
            this.OrdnanceId = l.OrdnanceId;
            this._Fuel = l._Fuel;
            this._UnitsLoaded = l._UnitsLoaded;
        }
        #endregion
    }

    public class FuelLoadout : INotifyPropertyChanged
    {
        #region Properties

        [JsonIgnore]
        public AircraftDB.Aircraft Aircraft { get; private set; }

        [JsonProperty]
        public string AircraftId
        {
            get => Aircraft.Id;
            set
            {
                Aircraft = AircraftDB.AllAircrafts[value];
            }
        }

        [JsonIgnore]
        public AircraftDB.FuelTank FuelTank => Aircraft.FuelTanks[FuelTankId];

        [JsonProperty]
        public string FuelTankId { get; private set; }

        /// <summary>
        /// Serialized under its field name, which the JSON constructor's _FuelQty parameter
        /// matches.
        /// </summary>
        [JsonProperty]
        private Weight _FuelQty;

        [JsonIgnore]
        public Weight FuelQty
        {
            get
            {
                return _FuelQty;
            }
            set
            {
                if (this._FuelQty == value)
                    return;

                _FuelQty = value;
                this.OnFuelChanged("FuelQty");
            }
        }
        #endregion
        #region  Notify Property Changing
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion
        #region Constructors
        /// <summary>
        /// A null quantity means a full tank: it is replaced by the tank's capacity. That lookup
        /// needs Aircraft and FuelTankId set first, which is why they are assigned before it.
        /// </summary>
        public FuelLoadout(AircraftDB.Aircraft Aircraft, string FuelTankId, Weight _FuelQty = null)
        {
            this.Aircraft = Aircraft;
            this.FuelTankId = FuelTankId;
            if (_FuelQty == null)
            {
                _FuelQty = this.FuelTank.Capacity;
            }
            this._FuelQty = _FuelQty;
        }

        [JsonConstructor]
        public FuelLoadout(string AircraftId , string FuelTankId, Weight _FuelQty = null) : this(AircraftDB.AllAircrafts[AircraftId], FuelTankId , _FuelQty)
        {

        }

        /// <summary>
        /// Passes the source's FuelQty, so the copy keeps that quantity and only falls back to the
        /// tank's capacity if it is null.
        /// </summary>
        public FuelLoadout(FuelLoadout l) : this(l.Aircraft, l.FuelTankId, l.FuelQty)
        {
        

        }
        #endregion
        #region Update Events
        protected void OnFuelChanged(string name)
        {
            this.PropertyChanged?.Invoke(this,new PropertyChangedEventArgs(name));
        }
        #endregion


    }
}
