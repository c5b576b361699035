/*
 * Holds the landing-phase values of a mission: runway elevation and length, flap and speed-brake
 * settings, AppSpeed, AppSESpeed and LandSpeed, a landing index, the landing roll and RCR. Each
 * value lives in a JSON-serialized private field behind a JSON-ignored public property. Each
 * setter returns early on an equal value and otherwise raises OnPropertyChanged with the matching
 * name from PropertyNames. GetPropertyNames extends the parent's list with these names. The
 * constructors mark the phase as LAND, and the class is abstract, so only derived types are built.
 */
using System.Collections.Generic;
using DCSMP.DB;
using DCSMP.DB.Units;
using Newtonsoft.Json;
using DCSMP.Utility;

namespace DCSMP.Model
{
    public abstract class LandData : MissionPhaseData
    {
        /// <summary>
        /// Name constants used both for change notices and by GetPropertyNames. Deriving from the
        /// parent's PropertyNames keeps the inherited names reachable through this class.
        /// </summary>
        public class PropertyNames : MissionPhaseData.PropertyNames
        {
            public const string RwyElevation = "RwyElevation";
            public const string RwyLen = "RwyLen";
            public const string Flaps = "Flaps";
            public const string SpeedBrakes = "SpeedBrakes";
            public const string AppSpeed = "AppSpeed";
            public const string AppSESpeed = "AppSESpeed";
            public const string LandSpeed = "LandSpeed";
            public const string LandIndex = "LandIndex";
            public const string LandRoll = "LandRoll";
            public const string RCR = "RCR";

        }
        /// <summary>
        /// Appends to the list returned by the base class rather than building a new one. The
        /// result is the parent's names followed by these twelve, in this order. CrossWind and
        /// HeadWind come from the parent's names class but are listed here among the landing
        /// values.
        /// </summary>
        public override IList<string> GetPropertyNames()
        {
            IList<string> allParentPropertyNames = base.GetPropertyNames();

            allParentPropertyNames.Add(PropertyNames.RwyElevation);
            allParentPropertyNames.Add(PropertyNames.RwyLen);
            allParentPropertyNames.Add(PropertyNames.Flaps);
            allParentPropertyNames.Add(PropertyNames.SpeedBrakes);
            allParentPropertyNames.Add(PropertyNames.AppSpeed);
            allParentPropertyNames.Add(PropertyNames.AppSESpeed);
            allParentPropertyNames.Add(PropertyNames.LandSpeed);
            allParentPropertyNames.Add(PropertyNames.CrossWind);
            allParentPropertyNames.Add(PropertyNames.HeadWind);
            allParentPropertyNames.Add(PropertyNames.LandIndex);
            allParentPropertyNames.Add(PropertyNames.LandRoll);
            allParentPropertyNames.Add(PropertyNames.RCR);

            return allParentPropertyNames;
        }

        #region Properties
        /// <summary>
        /// Fields are serialized under their own names and start at the unit types' ZERO values.
        /// The public properties are JSON-ignored, so each value is written once.
        /// </summary>
        [JsonProperty]
        private Altitude _RwyElevation = Altitude.ZERO;

        [JsonIgnore]
        public Altitude RwyElevation
        {
            get
            {
                return this._RwyElevation;
            }
            set
            {
                // Uses the == operator of the unit types, which compares the stored values, so an
                // equal new value raises no notice.
                if (this._RwyElevation == value)
                    return;

                this._RwyElevation = value;
                this.OnPropertyChanged(PropertyNames.RwyElevation);
            }
        }

        [JsonProperty]
        private Length _RwyLen = Length.ZERO;

        [JsonIgnore]
        public Length RwyLen
        {
            get
            {
                return this._RwyLen;
            }
            set
            {
                if (this._RwyLen == value)
                    return;

                this._RwyLen = value;
                this.OnPropertyChanged(PropertyNames.RwyLen);
            }
        }
        /// <summary>
        /// Flaps and SpeedBrakes are plain integers stored as given; no range is checked here.
        /// </summary>
        [JsonProperty]
        private int _Flaps = 0;

        [JsonIgnore]
        public int Flaps
        {
            get
            {
                return this._Flaps;
            }
            set
            {
                if (this._Flaps == value)
                    return;

                this._Flaps = value;
                this.OnPropertyChanged(PropertyNames.Flaps);
            }
        }
        [JsonProperty]
        private int _SpeedBrakes = 0;

        [JsonIgnore]
        public int SpeedBrakes
        {
            get
            {
                return this._SpeedBrakes;
            }
            set
            {
                if (this._SpeedBrakes == value)
                    return;

                this._SpeedBrakes = value;
                this.OnPropertyChanged(PropertyNames.SpeedBrakes);
            }
        }
        [JsonProperty]
        private Speed _LandSpeed = Speed.ZERO;

        [JsonIgnore]
        public Speed LandSpeed
        {
            get
            {
                return this._LandSpeed;
            }
            set
            {
                if (this._LandSpeed == value)
                    return;

                this._LandSpeed = value;
                this.OnPropertyChanged(PropertyNames.LandSpeed);
            }
        }

        /// <summary>
        /// AppSpeed, AppSESpeed and LandSpeed each notify under their own name; setting one does
        /// not touch the others.
        /// </summary>
        [JsonProperty]
        private Speed _AppSpeed = Speed.ZERO;

        [JsonIgnore]
        public Speed AppSpeed
        {
            get
            {
                return this._AppSpeed;
            }
            set
            {
                if (this._AppSpeed == value)
                    return;

                this._AppSpeed = value;
                this.OnPropertyChanged(PropertyNames.AppSpeed);
            }
        }

        [JsonProperty]
        private Speed _AppSESpeed = Speed.ZERO;

        [JsonIgnore]
        public Speed AppSESpeed
        {
            get
            {
                return this._AppSESpeed;
            }
            set
            {
                if (this._AppSESpeed == value)
                    return;

                this._AppSESpeed = value;
                this.OnPropertyChanged(PropertyNames.AppSESpeed);
            }
        }
        [JsonProperty]
        private double _LandIndex = 0;

        [JsonIgnore]
        public double LandIndex
        {
            get
            {
                return this._LandIndex;
            }
            set
            {
                // The check compares doubles with ==, so only an exactly equal value is skipped.
                if (this._LandIndex == value)
                    return;

                this._LandIndex = value;
                this.OnPropertyChanged(PropertyNames.LandIndex);
            }
        }

        [JsonProperty]
        private Distance _LandRoll = Distance.ZERO;

        [JsonIgnore]
        public Distance LandRoll
        {
            get
            {
                return this._LandRoll;
            }
            set
            {
                if (this._LandRoll == value)
                    return;

                this._LandRoll = value;
                this.OnPropertyChanged(PropertyNames.LandRoll);
            }
        }
        /// <summary>
        /// RCR starts at 23 rather than 0, so a new landing record has that value until it is set.
        /// </summary>
        [JsonProperty]
        private int _RCR = 23;

        [JsonIgnore]
        public int RCR
        {
            get
            {
                return this._RCR;
            }
            set
            {
                if (this._RCR == value)
                    return;

                this._RCR = value;
                this.OnPropertyChanged(PropertyNames.RCR);
            }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Passes the meteo data to the base and sets Phase to LAND, so every landing record
        /// reports that phase whichever constructor built it.
        /// </summary>
        protected LandData(Meteo meteo) : base(meteo)
        {
            this.Phase = MissionPhase.LAND;
        }

        /// <summary>
        /// The parameterless constructor builds a fresh Meteo for the base.
        /// </summary>
        public LandData() : this(new Meteo())
        {
        }
        #endregion
    }
}
