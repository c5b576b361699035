/*
 * Holds the planning values of one mission phase, such as weather, speeds, altitude, fuel, loadout
 * and ordnance, and raises PropertyChanged on each change so bound views and the owning
 * MissionData can react. Speed is kept three ways: the calibrated DestSpeed, the true DestTAS and
 * the PhaseSpeed text, and setting one works the others out through the weather and destination
 * altitude when those are known. The recalculations write backing fields directly so they do not
 * call each other in a loop. The two speeds are not serialized; on load the PhaseSpeed setter
 * rebuilds them, and EnumJsonTypeConverter stores the power setting together with its concrete
 * enum type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using DCSMP.DB;
using static DCSMP.DB.AircraftDB;
using DCSMP.DB.Units;
using Newtonsoft.Json;

namespace DCSMP.Model
{
    /// <summary>
    /// Writes an enum as a JSON string that itself holds a serialized EnumTV, the enum's full type
    /// name with its numeric value, and reads it back into that exact enum type.
    /// </summary>
    public class EnumJsonTypeConverter : JsonConverter
    {
        /// <summary>
        /// The pair stored for each enum value; the number is the member's underlying value, not
        /// its name.
        /// </summary>
        public struct EnumTV
        {
            public string tp;
            public int value;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType != null && typeof(Enum).IsAssignableFrom(objectType);
        }

        /// <summary>
        /// A JSON null comes back as null. The type name is tried first with Type.GetType, which
        /// resolves a bare full name only in the calling assembly or the core library, then in each
        /// assembly MissionPlanner.GetAssemblies returns, stopping at the first hit; if none knows
        /// it, FileNotFoundException is thrown.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.Value != null)
            {
                string s = (string)reader.Value;
                EnumTV v = (EnumTV)serializer.Deserialize(new StringReader(s), typeof(EnumTV));
                Type tp = Type.GetType(v.tp);
                if (tp == null)
                {
                    foreach( Assembly a in DCSMP.Applications.MissionPlanner.MissionPlanner.GetAssemblies())
                    {
                        tp = a.GetType(v.tp);
                        if( tp != null)
                        {
                            break;
                        }
                    }
                }
                if (tp == null)
                {
                    throw new FileNotFoundException("Unable to find Enum Assembly for " + v.tp);
                }
                return Enum.ToObject(tp, v.value);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The inner object is serialized to its own text and written as a single string value,
        /// e.g. an enum member with value 2 becomes a string holding the type's full name and 2.
        /// Convert.ToInt32 throws for underlying values outside the int range.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value != null)
            {
                Enum ev = (Enum)value;
                EnumTV v = new EnumTV();
                v.tp = value.GetType().FullName;
                v.value = Convert.ToInt32(ev);
                StringWriter sw = new StringWriter();
                serializer.Serialize(sw, v, typeof(EnumTV));
                writer.WriteValue(sw.ToString());
            }
            else
            {
                writer.WriteNull();
            }
        }

    }

    public abstract class MissionPhaseData : INotifyPropertyChanged 
    {
        /// <summary>
        /// The strings passed to OnPropertyChanged; listeners compare against these same names.
        /// </summary>
        public class PropertyNames
        {
            public const string Phase = "Phase";
            public const string Meteo = "Meteo";
            public const string PowerSetting = "PowerSetting";
            public const string Heading = "Heading";
            public const string TravelDistance = "TravelDistance";
            public const string DeltaTime = "DeltaTime";
            public const string DestSpeed = "DestSpeed";
            public const string DestTAS = "DestTAS";
            public const string PhaseSpeed = "PhaseSpeed";
            public const string DestAltitude = "DestAltitude";
            public const string FuelUsed = "FuelUsed";
            public const string TotalFuelRequired = "TotalFuelRequired";
            public const string AARFuel = "AARFuel";
            public const string Loadout = "Loadout";
            public const string OrdnanceFired = "OrdnanceFired";
            public const string CG = "CG";
            public const string DI = "DI";
            public const string Weights = "Weights";
            public const string Errors = "Errors";
            public const string Notes = "Notes";
            public const string PowerSettingValues = "PowerSettingValues";
            public const string PowerSettingType = "PowerSettingType";
            public const string HeadWind = "HeadWind";
            public const string CrossWind = "CrossWind";
            public const string Comments = "Comments";
        }
        /// <summary>
        /// Names and default values of extra properties, shared by all instances; each constructor
        /// copies the current entries into its own ExtraPropertiesVal, so names added later are
        /// absent from phases built before.
        /// </summary>
        [JsonIgnore]
        private static Dictionary<string, Object> ExtraPropertiesDef = new Dictionary<string, Object>();

        [JsonIgnore]
        private string _Comments;
        /// <summary>
        /// Returns a new list on each call, so callers may change it; subclasses can override it to
        /// add their own names. Notes and PhaseSpeed are not among them.
        /// </summary>
        public virtual IList<String> GetPropertyNames()
        {
            return new List<String>()
            {
                PropertyNames.Phase, PropertyNames.Meteo, PropertyNames.PowerSetting, PropertyNames.Heading,
                PropertyNames.TravelDistance, PropertyNames.DeltaTime, PropertyNames.DestSpeed, PropertyNames.DestTAS,
                PropertyNames.DestAltitude, PropertyNames.FuelUsed, PropertyNames.TotalFuelRequired, PropertyNames.AARFuel,
                PropertyNames.Loadout, PropertyNames.OrdnanceFired, PropertyNames.CG, PropertyNames.DI, PropertyNames.Weights, 
                PropertyNames.Errors, PropertyNames.PowerSettingValues, PropertyNames.PowerSettingType, PropertyNames.HeadWind,
                PropertyNames.CrossWind, PropertyNames.Comments
            };
        }

        public IList<String> GetExtraPropertyNames()
        {
            return ExtraPropertiesDef.Keys.ToList();
        }
        [JsonIgnore]
        public ObservableCollection<Error> Errors { get => _Errors; }
        [JsonIgnore]
        public ObservableCollection<string> Notes { get => _Notes; }
        [JsonProperty]
        private MissionPhase _Phase = MissionPhase.CRUISE;
        /// <summary>
        /// Setting a different phase resets PowerSetting to the default of PowerSettingType, so a
        /// chosen setting does not carry over to the new phase.
        /// </summary>
        [JsonIgnore]
        public MissionPhase Phase
        {

            get
            {
                return _Phase;
            }
            set
            {
                if (!(Utils.CheckObjectEquals(_Phase, value)))
                {
                    _Phase = value;
                    OnPropertyChanged(PropertyNames.Phase);
                    PowerSetting = (Enum)GetDefaultPowerSetting();
                }

            }
        }
        /// <summary>
        /// The type and value list are announced together with the setting so anything showing them
        /// reads them again.
        /// </summary>
        [JsonIgnore]
        public Enum PowerSetting {
            get
            {
                return _PowerSetting;
            }
            set
            {
                if (!Utils.CheckObjectEquals(_PowerSetting, value))
                {
                    _PowerSetting = value;
                    OnPropertyChanged(PropertyNames.PowerSetting);
                    OnPropertyChanged(PropertyNames.PowerSettingType);
                    OnPropertyChanged(PropertyNames.PowerSettingValues);
                }
            }
        }
        /// <summary>
        /// All values of PowerSettingType; null when PowerSettingType is null.
        /// </summary>
        [JsonIgnore]
        public Array PowerSettingValues
        {
            get
            {
                Array retVal = null;
                if ( PowerSettingType != null)
                {
                    retVal = Enum.GetValues(PowerSettingType);
                }
                return retVal;
            }
        }
        [JsonIgnore]
        public abstract Type PowerSettingType { get; }
        /// <summary>
        /// Declared as the base Enum, so the converter stores the concrete enum type with the
        /// number; without the type name the value could not be restored on load.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(EnumJsonTypeConverter))]
        private Enum _PowerSetting;
        /// <summary>
        /// Handlers move from the old weather object to the new one so only the current Meteo
        /// drives recalculation. Loading also passes through this setter, which attaches the
        /// handler.
        /// </summary>
        [JsonProperty]
        public Meteo Meteo
        {
            get
            {
                return _Meteo;
            }
            set
            {
                if (value != _Meteo)
                {
                    if( _Meteo != null)
                    {
                        _Meteo.PropertyChanged -= Meteo_PropertyChanged;
                    }
                    _Meteo = value;
                    _Meteo.PropertyChanged += Meteo_PropertyChanged;
                    OnPropertyChanged(PropertyNames.Meteo);
                }
            }
        }
        /// <summary>
        /// Assigning this field directly skips the subscription and notification the Meteo setter
        /// makes.
        /// </summary>
        [JsonIgnore]
        public Meteo _Meteo;
        [JsonProperty]
        private int? _Heading;
        /// <summary>
        /// Null means no heading, in which case HeadWind and CrossWind are reported as zero.
        /// </summary>
        [JsonIgnore]
        public int? Heading
        {
            get
            {
                return _Heading;
            }
            set
            {
                if (value != _Heading)
                {
                    _Heading = value;
                    OnPropertyChanged(PropertyNames.Heading);
                }
            }
        }
        [JsonProperty]
        private Distance _Distance;
        [JsonIgnore]
        public Distance TravelDistance
        {
            get
            {
                return _Distance;
            }
            // A null value is always stored and announced; otherwise nothing happens when Matches
            // reports the value equal to the current one. The other unit-valued setters use the
            // same rule.
            set
            {
                if (value == null || !value.Matches(_Distance))
                {
                    _Distance = value;
                    OnPropertyChanged(PropertyNames.TravelDistance);
                }
            }
        }
        [JsonProperty]
        private TimeInterval _DeltaTime;
        [JsonIgnore]
        public TimeInterval DeltaTime
        {
            get
            {
                return _DeltaTime;
            }
            set
            {
                if (value == null || !value.Matches(_DeltaTime))
                {
                    _DeltaTime = value;
                    OnPropertyChanged(PropertyNames.DeltaTime);
                }
            }
        }
        [JsonProperty]
        private Altitude _DestAltitude;
        [JsonIgnore]
        public Altitude DestAltitude
        {
            get
            {
                return _DestAltitude;
            }
            set
            {
                if (value == null || !value.Matches(_DestAltitude))
                {
                    _DestAltitude = value;
                    OnPropertyChanged(PropertyNames.DestAltitude);
                    OnPropertyChanged(PropertyNames.HeadWind);
                    OnPropertyChanged(PropertyNames.CrossWind);
                    // Changing the altitude changes the air temperature and the wind, so TAS and
                    // the phase speed are derived again from the CAS and HeadWind and CrossWind are
                    // announced again.
                    CalcTASFromCAS();
                    CalcPhaseSpeed();
                }
            }
        }
        [JsonIgnore]
        private Speed _DestSpeed;
        [JsonIgnore]
        public Speed DestSpeed
        {
            get
            {
                return _DestSpeed;
            }
            // DestSpeed is the calibrated airspeed; changing it works TAS out from it and then the
            // phase speed text.
            set
            {
                if( value == null || !value.Matches(_DestSpeed))
                {
                    _DestSpeed = value;
                    OnPropertyChanged(PropertyNames.DestSpeed);
                    CalcTASFromCAS();
                    CalcPhaseSpeed();
                }
            }
        }
        [JsonIgnore]
        private Speed _TAS;
        // None of the computed speeds are saved
        [JsonIgnore]
        public Speed DestTAS
        {
            get
            {
                return _TAS;
            }
            // Setting TAS works the calibrated speed out from it instead, then the phase speed
            // text.
            set
            {
                if (value == null || !value.Matches(_TAS))
                {
                    _TAS = value;
                    OnPropertyChanged(PropertyNames.DestTAS);
                    CalcCASFromTAS();
                    CalcPhaseSpeed();
                }
            }
        }

        /// <summary>
        /// Returns without change until CAS, altitude, QNH and ground temperature are all known. It
        /// writes _TAS rather than DestTAS, since that setter would compute CAS from TAS again and
        /// feed back into DestSpeed; the notification is skipped when the result matches the
        /// current TAS.
        /// </summary>
        private void CalcTASFromCAS()
        {
            if( _DestSpeed == null ||
                DestAltitude == null || 
                Meteo == null ||
                Meteo.QNH == null || 
                Meteo.GroundTemp == null)
            {
                return;
            }

            Speed nTAS = Utils.GetTAS(_DestSpeed, DestAltitude, Meteo.QNH, OAT);
            if (nTAS != null && nTAS.Matches(_TAS))
            {
                return;
            }
            _TAS = nTAS;
            OnPropertyChanged(PropertyNames.DestTAS);
        }
        /// <summary>
        /// The mirror of CalcTASFromCAS: writes _DestSpeed directly so the DestSpeed setter does
        /// not start a TAS round trip.
        /// </summary>
        private void CalcCASFromTAS()
        {
            if (_TAS == null ||
                DestAltitude == null ||
                Meteo == null ||
                Meteo.QNH == null ||
                Meteo.GroundTemp == null)
            {
                return;
            }

            Speed nCAS = Utils.GetCAS(_TAS, DestAltitude, Meteo.QNH, OAT);
            if (nCAS != null && nCAS.Matches(_DestSpeed))
            {
                return;
            }
            _DestSpeed = nCAS;
            OnPropertyChanged(PropertyNames.DestSpeed);
        }
        /// <summary>
        /// Above Mach 0.6 the text is the Mach number with two decimals, e.g. 0.8234 gives "M0.82";
        /// at 0.6 or below, or when the Mach inputs are missing, it is the calibrated speed in the
        /// aircraft's default unit with no decimals, e.g. 350.4 gives "350", which reads
        /// Loadout.Aircraft. When neither applies the previous text stays. The field is written
        /// directly so CalcFromPhaseSpeed is not run on the text just produced.
        /// </summary>
        private void CalcPhaseSpeed()
        {

            if (DestTAS != null && 
                Meteo != null && 
                Meteo.GroundTemp != null && 
                DestAltitude != null)
            {
                double Mach = Utils.GetMachFromTAS(DestTAS, OAT);
                if( Mach > 0.6)
                {

                    _PhaseSpeed = String.Format("M{0:0.00}", Mach);
                    OnPropertyChanged(PropertyNames.PhaseSpeed);
                    return;
                }
            }
            if (DestSpeed != null && Loadout != null)
            {
                _PhaseSpeed = DestSpeed.getInUnit(Loadout.Aircraft.DefaultSpeedUnit).ToString("0");
                OnPropertyChanged(PropertyNames.PhaseSpeed);
            }
            
        }
        /// <summary>
        /// Parses the text back: a leading M means Mach, turned into TAS through OAT and then into
        /// CAS; otherwise the number is a calibrated speed in the aircraft's default unit, turned
        /// into TAS. For example "M0.85" gives a Mach of 0.85. The Mach branch needs the weather
        /// and altitude for OAT, the other a Loadout with an aircraft. Double.Parse uses the
        /// current culture and throws FormatException on non-numeric text. Neither branch rewrites
        /// PhaseSpeed, so the entered form is kept.
        /// </summary>
        public void CalcFromPhaseSpeed()
        {
            if (PhaseSpeed != null)
            {
                if (PhaseSpeed.StartsWith("M"))
                {
                    string s = PhaseSpeed.Substring(1);
                    double m = Double.Parse(s);
                    _TAS = Utils.GetTASFromMach(m,OAT);
                    OnPropertyChanged(PropertyNames.DestTAS);
                    CalcCASFromTAS();
                }
                else
                {
                    double s = Double.Parse(PhaseSpeed);
                    _DestSpeed = new Speed(s, Loadout.Aircraft.DefaultSpeedUnit);
                    OnPropertyChanged(PropertyNames.DestSpeed);
                    CalcTASFromCAS();
                }
            }
        }
        [JsonIgnore]
        private string _PhaseSpeed;
        /// <summary>
        /// The stored speed form: on load this setter runs and rebuilds DestSpeed and DestTAS. Null
        /// or empty clears both speeds and the text.
        /// </summary>
        [JsonProperty]
        public string PhaseSpeed
        {
            get
            {
                return _PhaseSpeed;
            }
            set
            {
                if (value == null || value.Length == 0)
                {
                    _TAS = null;
                    _DestSpeed = null;
                    _PhaseSpeed = null;
                    OnPropertyChanged(PropertyNames.DestTAS);
                    OnPropertyChanged(PropertyNames.DestSpeed);
                }
                else
                {
                    _PhaseSpeed = value;
                    CalcFromPhaseSpeed();
                    OnPropertyChanged(PropertyNames.PhaseSpeed);
                }
            }
        }
        /// <summary>
        /// Starts at zero rather than null, like TotalFuelRequired and AARFuel.
        /// </summary>
        [JsonProperty]
        private Weight _FuelUsed = Weight.ZERO;

        [JsonIgnore]
        public Weight FuelUsed
        {
            get
            {
                return _FuelUsed;
            }
            set
            {
                if (value == null || !value.Matches(_FuelUsed))
                {
                    _FuelUsed = value;
                    OnPropertyChanged(PropertyNames.FuelUsed);
                }
            }
        }
        [JsonIgnore]
        private FiredItems _OrdnanceFired = new FiredItems();
        /// <summary>
        /// Moves both handlers to the new collection. The initial collection is hooked in the
        /// constructor, since a field initializer does not pass through this setter.
        /// </summary>
        [JsonProperty]
        public FiredItems OrdnanceFired
        {
            get
            {
                return _OrdnanceFired;
            }
            set
            {
                if (_OrdnanceFired != value)
                {
                    if (_OrdnanceFired != null)
                    {
                        _OrdnanceFired.CollectionChanged -= _OrdnanceFired_CollectionChanged;
                        _OrdnanceFired.ValuesChanged -= _OrdnanceFired_ValuesChanged;
                    }
                    _OrdnanceFired = value;
                    _OrdnanceFired.CollectionChanged += _OrdnanceFired_CollectionChanged;
                    _OrdnanceFired.ValuesChanged += _OrdnanceFired_ValuesChanged;
                    OnPropertyChanged(PropertyNames.OrdnanceFired);
                }
            }
        }
        [JsonProperty]
        private Weight _TotalFuelRequired = Weight.ZERO;
        [JsonIgnore]
        public Weight TotalFuelRequired
        {
            get
            {
                return _TotalFuelRequired;
            }
            set
            {
                if (value == null || !value.Matches(_TotalFuelRequired))
                {
                    _TotalFuelRequired = value;
                    OnPropertyChanged(PropertyNames.TotalFuelRequired);
                }
            }
        }
        [JsonProperty]
        private Weight _AARFuel = Weight.ZERO;
        [JsonIgnore]
        public Weight AARFuel
        {
            get
            {
                return _AARFuel;
            }
            set
            {
                if (value == null || !value.Matches(_AARFuel))
                {
                    _AARFuel = value;
                    OnPropertyChanged(PropertyNames.AARFuel);
                }
            }
        }
        [JsonProperty]
        private Loadout _Loadout;
        /// <summary>
        /// Null is allowed. Only replacing the loadout raises Loadout here; changes inside it are
        /// merged into OrdnanceFired, and MissionData reports them through its own LoadoutChanged
        /// subscription.
        /// </summary>
        [JsonIgnore]
        public Loadout Loadout
        {
            get
            {
                return _Loadout;
            }
            set
            {
                if (_Loadout != value)
                {
                    if (_Loadout != null)
                    {
                        _Loadout.LoadoutChanged -= _Loadout_LoadoutChanged;
                    }
                    _Loadout = value;
                    if (_Loadout != null)
                    {
                        _Loadout.LoadoutChanged += _Loadout_LoadoutChanged;
                    }
                    OnPropertyChanged(PropertyNames.Loadout);
                }
            } 
        }
        /// <summary>
        /// Outside air temperature at the destination altitude, derived from the ground
        /// temperature; it dereferences Meteo, so it needs the weather set.
        /// </summary>
        [JsonIgnore]
        public Temperature OAT
        {
            get
            {
                return Utils.GetAirTemperature(Meteo.GroundTemp, DestAltitude);
            }
        }

        /// <summary>
        /// This phase's values for the names in ExtraPropertiesDef, saved with the phase.
        /// </summary>
        [JsonProperty]
        private Dictionary<string,object> ExtraPropertiesVal = new Dictionary<string, Object>();
        [JsonIgnore]
        private ObservableCollection<Error> _Errors = new ObservableCollection<Error>();
        [JsonIgnore]
        private ObservableCollection<string> _Notes = new ObservableCollection<string>();
        [JsonProperty]
        private double _CG;
        /// <summary>
        /// CG, DI and Weights have internal setters, so only code in this assembly assigns them.
        /// </summary>
        [JsonIgnore]
        public double CG
        {
            get
            {
                return _CG;
            }
            internal set
            {
                if (_CG != value)
                {
                    _CG = value;
                    OnPropertyChanged(PropertyNames.CG);
                }
            }
        }
        [JsonProperty]
        private double _DI;
        [JsonIgnore]
        public double DI
        {
            get
            {
                return _DI;
            }
            internal set
            {
                if (_DI != value)
                {
                    _DI = value;
                    OnPropertyChanged(PropertyNames.DI);
                }
            }
        }
        [JsonProperty]
        private Weights _Weights = new Weights();
        [JsonIgnore]
        public Weights Weights
        {
            get
            {
                return _Weights;
            }
            internal set
            {
                if (_Weights != value)
                {
                    _Weights = value;
                    OnPropertyChanged(PropertyNames.Weights);
                }
            }
        }
        /// <summary>
        /// Zero until both heading and destination altitude are known; otherwise taken from Meteo
        /// for that heading and altitude.
        /// </summary>
        [JsonIgnore]
        public Speed CrossWind
        {
            get
            {
                if (_Heading == null || DestAltitude == null)
                {
                    return Speed.ZERO;
                }
                return Meteo.GetCrossWind(_Heading.Value, DestAltitude);
            }
        }
        [JsonIgnore]
        public Speed HeadWind
        {
            get
            {
                if (_Heading == null || DestAltitude == null)
                {
                    return Speed.ZERO;
                }
                return Meteo.GetHeadWind(_Heading.Value, DestAltitude);
            }
        }
        [JsonProperty]
        public string Comments
        {
            get
            {
                return _Comments;
            }
            set
            {
                if( value == _Comments)
                {
                    return;
                }
                _Comments = value;
                OnPropertyChanged(PropertyNames.Comments);
            }
        }
        /// <summary>
        /// Builds its own Meteo from the given one through the property, so the weather handler is
        /// attached. The extra property defaults are copied from the shared table, and the
        /// collection handlers are attached here because field initializers do not pass through the
        /// setters. PowerSetting stays null until assigned.
        /// </summary>
        public MissionPhaseData(Meteo meteo)
        {
            Meteo = new Meteo(meteo);
            foreach (KeyValuePair<string, Object> kvp in ExtraPropertiesDef)
            {
                ExtraPropertiesVal[kvp.Key] = kvp.Value;
            }
            _OrdnanceFired.CollectionChanged += _OrdnanceFired_CollectionChanged;
            _OrdnanceFired.ValuesChanged += _OrdnanceFired_ValuesChanged;
            Errors.CollectionChanged += Errors_CollectionChanged;
            Notes.CollectionChanged += Notes_CollectionChanged;
        }

        /// <summary>
        /// Writes _Phase directly, so no notification is raised and PowerSetting is not reset to a
        /// default.
        /// </summary>
        protected MissionPhaseData(MissionPhase ph, Meteo meteo) : this(meteo)
        {
            _Phase = ph;
        }

        private void Errors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(PropertyNames.Errors);
        }
        private void Notes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(PropertyNames.Notes);
        }
        /// <summary>
        /// Runs for each change inside the current loadout and merges that loadout into the fired
        /// ordnance record.
        /// </summary>
        private void _Loadout_LoadoutChanged(object sender, EventArgs e)
        {
            _OrdnanceFired.Merge(_Loadout);
        }
        private void _OrdnanceFired_ValuesChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(PropertyNames.OrdnanceFired);
        }

        private void _OrdnanceFired_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(PropertyNames.OrdnanceFired);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(String name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Adds a name with its default to the shared table; a duplicate name throws
        /// ArgumentException. Only phases built afterwards receive it.
        /// </summary>
        private static void RegisterExtraProperty(string name, Object defaultval)
        {
            if (ExtraPropertiesDef.ContainsKey(name))
            {
                throw new ArgumentException("Property " + name + " already registered");
            }
            ExtraPropertiesDef[name] = defaultval;
        }

        /// <summary>
        /// Empties the shared table; phases already built keep their copied values.
        /// </summary>
        private static void ClearExtraProperties(string name, Object defaultval)
        {   
            ExtraPropertiesDef.Clear();
        }
        /// <summary>
        /// Throws KeyNotFoundException for a name this phase did not copy at construction.
        /// </summary>
        public Object GetExtraProperty(string name)
        {
            return ExtraPropertiesVal[name];
        }

        /// <summary>
        /// Names must be registered in the shared table and present in this phase. The comparison
        /// is by reference on object, so a boxed value equal to the stored one is still stored and
        /// announced. The notification carries the extra property's own name.
        /// </summary>
        public void SetExtraProperty(string name, Object val)
        {
            if (!ExtraPropertiesDef.ContainsKey(name))
            {
                throw new ArgumentException("Unknown propery " + name);
            } 
            if( ExtraPropertiesVal[name] == val)
            {
                return;
            }
            ExtraPropertiesVal[name] = val;
            OnPropertyChanged(name);

        }

        private void Meteo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(PropertyNames.Meteo);
            // A weather change alters the temperature and wind, so the derived speed and wind
            // displays are told to refresh. Wind does not enter TAS, and WindLayers is announced
            // on every assignment, so only a QNH or ground temperature change works the speeds out
            // again from PhaseSpeed, as a load does, keeping an entered Mach; the Mach path reads
            // OAT, so this waits until the altitude and the ground temperature are known.
            if (e.PropertyName != "WindLayers" && DestAltitude != null && Meteo.GroundTemp != null)
            {
                CalcFromPhaseSpeed();
            }
            OnPropertyChanged(PropertyNames.PhaseSpeed);
            OnPropertyChanged(PropertyNames.HeadWind);
            OnPropertyChanged(PropertyNames.CrossWind);
        }

        /// <summary>
        /// For an enum type, Activator.CreateInstance gives the enum value 0, whether or not a
        /// member is named for it.
        /// </summary>
        public object GetDefaultPowerSetting()
        {
            if (PowerSettingType != null)
            {
                return Activator.CreateInstance(PowerSettingType);
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// One validation finding for a field, held in Errors; the Description attributes give
        /// display text for the enums.
        /// </summary>
        public class Error
        {
            public enum ErrorSeverity
            {
                [System.ComponentModel.Description("Error")]
                ERROR,
                [System.ComponentModel.Description("Warning")]
                WARNING
            }
            public enum ErrorType
            {
                [System.ComponentModel.Description("Missing")]
                MISSING,
                [System.ComponentModel.Description("Bad Value")]
                BAD_VALUES,
                [System.ComponentModel.Description("Out of bounds")]
                OUT_OF_BOUNDS
                
            }


            public ErrorSeverity Severity { get; internal set; }
            public ErrorType Type { get; internal set; }
            public String Message { get; internal set; }
            public String Field { get; internal set; }
            
            public Error(ErrorSeverity sev, ErrorType t, String field, String msg)
            {
                Severity = sev;
                Type = t;
                Field = field;
                Message = msg;
            }
            /// <summary>
            /// Shorthand constructors: missing values and bad values are errors, and a missing
            /// value can also be only a warning.
            /// </summary>
            public static Error MissingError(String field, String msg)
            {
                return new Error(ErrorSeverity.ERROR, ErrorType.MISSING, field, msg);
            }
            public static Error BadValues(String field, String msg)
            {
                return new Error(ErrorSeverity.ERROR, ErrorType.BAD_VALUES, field, msg);
            }
            public static Error MissingWarning(String field, String msg)
            {
                return new Error(ErrorSeverity.WARNING, ErrorType.MISSING, field, msg);
            }
            /// <summary>
            /// Uses the enum names, e.g. ERROR MISSING followed by the field and the message,
            /// separated by spaces.
            /// </summary>
            public override String ToString()
            {
                return String.Format("{0} {1} {2} {3}", Severity, Type, Field, Message);
            }

        }

    }
}
