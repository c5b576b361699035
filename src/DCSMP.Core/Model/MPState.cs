/*
 * Holds the top-level state of a mission plan: the aircraft, its MissionData, and three flags that
 * raise change notices when set. Takeoff and landing data are read from the first and last entries
 * of MissionData. JSON stores the aircraft only by id, and the id is looked up again through
 * AircraftDB.GetAircraft.
 */
using System.Linq;
using DCSMP.DB;
using AircraftDB = DCSMP.DB.AircraftDB;
using System.ComponentModel;
using Newtonsoft.Json;

namespace DCSMP.Model
{
    public class MPState : INotifyPropertyChanged
    {
        #region Data
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// GlobalMeteo and LandSameRunway start true; LandSameMeteo starts false.
        /// </summary>
        [JsonProperty]
        bool _GlobalMeteo = true;

        [JsonProperty]
        bool _LandSameRunway = true;

        [JsonProperty]
        bool _LandSameMeteo = false;
        #endregion
        #region Properties
        [JsonIgnore]
        public TakeoffData TakeoffData { get { return MissionData.Count > 0 ? (TakeoffData)MissionData.First() : null; } }

        [JsonIgnore]
        public LandData LandData { get { return MissionData.Count > 0 ? (LandData)MissionData.Last() : null; } }

        [JsonProperty]
        public MissionData MissionData { get; private set; }

        [JsonIgnore]
        public AircraftDB.Aircraft ThisAircraft { get; private set; }

        /// <summary>
        /// Serialized in place of the aircraft object; the internal setter replaces ThisAircraft
        /// with the lookup result.
        /// </summary>
        [JsonProperty]
        public string AircraftId
        {
            get
            {
                return this.ThisAircraft.Id;
            }
            internal set
            {
                this.ThisAircraft = AircraftDB.GetAircraft(value);
            }
        }

        [JsonIgnore]
        public bool GlobalMeteo
        {   get
            {
                return this._GlobalMeteo;
            }
            // Unlike the setters in the other models, these three raise a change notice even when
            // the value is unchanged.
            set
            {
                _GlobalMeteo = value;
                this.OnPropertyChanged("GlobalMeteo");
            }
        }

        [JsonIgnore]
        public bool LandSameMeteo
        {
            get
            {
                return this._LandSameMeteo;
            }
            set
            {
                this._LandSameMeteo = value;
                this.OnPropertyChanged("LandSameMeteo");
            }
        }

        [JsonIgnore]
        public bool LandSameRunway
        {
            get
            {
                return this._LandSameRunway;
            }
            set
            {
                this._LandSameRunway = value;
                this.OnPropertyChanged("LandSameRunway");
            }
        }

        #endregion
        #region Constructors

        public MPState(AircraftDB.Aircraft ac, MissionData mission) 
        {
            this.ThisAircraft = ac;

            this.MissionData = mission;
        }


        /// <summary>
        /// JSON constructor; its parameter names match the serialized AircraftId and MissionData
        /// properties.
        /// </summary>
        [JsonConstructor]
        public MPState(string AircraftId, MissionData MissionData) :this(AircraftDB.GetAircraft(AircraftId), MissionData)
        {
        }

        #endregion
        #region Notify Property Changing
        protected void OnPropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
