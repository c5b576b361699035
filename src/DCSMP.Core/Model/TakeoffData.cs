/*
 * Abstract holder for takeoff parameters of a mission phase: runway elevation and length, flap
 * setting, speeds, distances and related values. Each value sits behind a property that raises
 * PropertyChanged under its name constant, and only when the value changes. The private fields
 * carry JsonProperty while the public properties are JsonIgnore, so serialization reads and writes
 * the fields directly and loading neither passes through the setters nor raises notifications.
 * GetPropertyNames extends the base list with these names, and the constructors hand a Meteo to
 * the base and fix the phase to GROUND_TO.
 */
using System.Collections.Generic;
using DCSMP.DB.Units;
using Newtonsoft.Json;

namespace DCSMP.Model
{
    /// <summary>
    /// Class to store takeoff parameters
    /// </summary>
    public abstract class TakeoffData : MissionPhaseData
    {
        //Properties
        new public class PropertyNames : MissionPhaseData.PropertyNames
        {
            /// <summary>
            /// This nested class hides the base PropertyNames but inherits its constants, so names
            /// such as CrossWind and HeadWind still resolve through it.
            /// </summary>
            public const string RwyElevation = "RwyElevation";
            public const string RwyLen = "RwyLen";
            public const string Flaps = "Flaps";
            public const string RefusalSpeed = "RefusalSpeed";
            public const string RotSpeed = "RotSpeed";
            public const string TOSpeed = "TOSpeed";
            public const string TakeoffIndex = "TakeoffIndex";
            public const string PTFS = "PTFS";
            public const string GroundRoll = "GroundRoll";
            public const string TakeoffRun = "TakeoffRun";
            public const string RCR = "RCR";
            public const string TaxiTime = "TaxiTime";
        }

        /// <summary>
        /// Appends to the list the base returns, so the base names come first and these follow in
        /// this order. CrossWind and HeadWind are base constants, listed here among the takeoff
        /// values.
        /// </summary>
        override public System.Collections.Generic.IList<string> GetPropertyNames()
        {
            var result = base.GetPropertyNames();

            result.Add(PropertyNames.RwyElevation);
            result.Add(PropertyNames.RwyLen);
            result.Add(PropertyNames.Flaps);
            result.Add(PropertyNames.RefusalSpeed);
            result.Add(PropertyNames.RotSpeed);
            result.Add(PropertyNames.TOSpeed);
            result.Add(PropertyNames.CrossWind);
            result.Add(PropertyNames.HeadWind);
            result.Add(PropertyNames.TakeoffIndex);
            result.Add(PropertyNames.PTFS);
            result.Add(PropertyNames.GroundRoll);
            result.Add(PropertyNames.TakeoffRun);
            result.Add(PropertyNames.RCR);
            result.Add(PropertyNames.TaxiTime);

            return result;
        }

        /// <summary>
        /// These initializers are the starting state of every new object, and any field absent from
        /// the JSON keeps its value here: zero speeds and distances, flaps 0, RCR 23 and a 15
        /// minute taxi time.
        /// </summary>
        [JsonProperty]
        Altitude _RwyElevation = Altitude.ZERO;
        [JsonProperty]
        Length _RwyLen = Length.ZERO;
        [JsonProperty]
        int _Flaps = 0;
        [JsonProperty]
        Speed _RefusalSpeed = Speed.ZERO;
        [JsonProperty]
        Speed _RotSpeed = Speed.ZERO;
        [JsonProperty]
        Speed _TOSpeed = Speed.ZERO;
        [JsonProperty]
        double _TakeoffIndex = 0;
        [JsonProperty]
        Distance _GroundRoll = Distance.ZERO;
        [JsonProperty]
        Distance _TakeoffRun = Distance.ZERO;
        [JsonProperty]
        double _PTFS = 0;
        [JsonProperty]
        int _RCR = 23;
        [JsonProperty]
        TimeInterval _TaxiTime = new TimeInterval(15, DB.Units.TimeUnit.min);

        /// <summary>
        /// The altitude of the runway
        /// </summary>
        [JsonIgnore]
        public Altitude RwyElevation
        {
            get { return _RwyElevation; }
            // The equality check skips both the store and the notification, so assigning the same
            // elevation again raises nothing. Every setter below follows this pattern.
            set
            {
                if (_RwyElevation == value)
                    return;

                _RwyElevation = value;
                OnPropertyChanged(PropertyNames.RwyElevation);
            }
        }

        [JsonIgnore]
        public Length RwyLen
        {
            get { return _RwyLen; }
            set
            {
                if (_RwyLen == value)
                    return;

                _RwyLen = value;
                OnPropertyChanged(PropertyNames.RwyLen);
            }
        }

        [JsonIgnore]
        public int Flaps
        {
            get
            {
                return _Flaps;
            }
            set
            {
                if (_Flaps == value)
                    return;

                _Flaps = value;
                OnPropertyChanged(PropertyNames.Flaps);
            }
        }

        [JsonIgnore]
        public Speed RefusalSpeed
        {
            get { return _RefusalSpeed; }
            set
            {
                if (_RefusalSpeed == value)
                    return;

                _RefusalSpeed = value;
                OnPropertyChanged(PropertyNames.RefusalSpeed);
            }
        }

        [JsonIgnore]
        public Speed RotSpeed
        {
            get { return _RotSpeed; }
            set
            {
                if (_RotSpeed == value)
                    return;

                _RotSpeed = value;
                OnPropertyChanged(PropertyNames.RotSpeed);
            }
        }

        [JsonIgnore]
        public Speed TOSpeed
        {
            get { return _TOSpeed; }
            set
            {
                if (_TOSpeed == value)
                    return;

                _TOSpeed = value;
                OnPropertyChanged(PropertyNames.TOSpeed);
            }
        }

        [JsonIgnore]
        public double TakeoffIndex
        {
            get { return _TakeoffIndex; }
            set
            {
                // Uses exact double equality, so even 1.0 against 1.0000001 counts as a change and
                // raises the notice.
                if (_TakeoffIndex == value)
                    return;

                _TakeoffIndex = value;
                OnPropertyChanged(PropertyNames.TakeoffIndex);
            }
        }

        [JsonIgnore]
        public Distance GroundRoll
        {
            get { return _GroundRoll; }
            set
            {
                if (_GroundRoll == value)
                    return;

                _GroundRoll = value;
                OnPropertyChanged(PropertyNames.GroundRoll);
            }
        }

        [JsonIgnore]
        public Distance TakeoffRun
        {
            get { return _TakeoffRun; }
            set
            {
                if (_TakeoffRun == value)
                    return;

                _TakeoffRun = value;
                OnPropertyChanged(PropertyNames.TakeoffRun);
            }
        }

        [JsonIgnore]
        public double PTFS
        {
            get { return _PTFS; }
            set
            {
                if (_PTFS == value)
                    return;

                _PTFS = value;
                OnPropertyChanged(PropertyNames.PTFS);
            }
        }

        [JsonIgnore]
        public int RCR
        {
            get { return _RCR; }
            set
            {
                if (_RCR == value)
                    return;

                _RCR = value;
                OnPropertyChanged(PropertyNames.RCR);
            }
        }

        [JsonIgnore]
        public TimeInterval TaxiTime
        {
            get { return _TaxiTime; }
            set
            {
                if (_TaxiTime == value)
                    return;

                _TaxiTime = value;
                OnPropertyChanged(PropertyNames.TaxiTime);
            }
        }

        /// <summary>
        /// Phase is assigned after the base constructor has run, so every takeoff object starts as
        /// GROUND_TO.
        /// </summary>
        protected TakeoffData(Meteo meteo)
            : base(meteo)
        {
            Phase = MissionPhase.GROUND_TO;
        }

        /// <summary>
        /// Supplies a default Meteo with standard QNH and ground temperature and a single calm wind
        /// layer, as built by Meteo's parameterless constructor.
        /// </summary>
        public TakeoffData()
            : this(new Meteo())
        {

        }

    }
}
