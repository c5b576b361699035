/*
 * Models the weather used in performance calculations: wind as altitude-ordered layers, plus QNH
 * and ground temperature. WindLayer parses and prints a single layer as direction/speed@altitude,
 * with speed in knots and altitude in feet, and ParseMultiple turns a separated list into an array
 * sorted by altitude. Meteo keeps the parsed array next to the string it came from, picks the
 * nearest layer for a given altitude and resolves that layer into headwind and crosswind along a
 * heading. WindLayers notifies on every successful set, while QNH and GroundTemp notify only when
 * their value changes.
 */
using System;
using System.ComponentModel;
using DCSMP.DB.Units;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace DCSMP.Model
{
    public class WindLayer
    {
        /// <summary>
        /// A calm layer at ground level with direction 360. ParseMultiple inserts this shared
        /// instance below layers that start above ground, and Meteo's parameterless constructor
        /// uses it as the only layer.
        /// </summary>
        public static readonly WindLayer ZERO = new WindLayer(Altitude.ZERO, 360, Speed.ZERO);

        public Altitude Altitude
        {
            get; set;
        }
        public int Direction
        {
            get; set;
        }
        public Speed Speed
        {
            get; set;
        }

        public WindLayer(Altitude alt, int dir, Speed speed)
        {
            Altitude = alt;
            Direction = dir;
            Speed = speed;
        }

        /// <summary>
        /// Parses text such as "270/15@5000" into Direction 270, Speed 15 kts and Altitude 5000 ft.
        /// A missing or leading '/' throws ArgumentException. A missing '@' makes the Substring
        /// length negative, and non-numeric parts make Int32.Parse throw.
        /// </summary>
        public WindLayer(String layer)
        {
            layer = layer.Trim();
            int p1;
            string value;

            p1 = layer.IndexOf('/');
            if (p1 <= 0)
            {
                throw new ArgumentException("Wrong wind layer format");
            }

            value = layer.Substring(0, p1);
            Direction = Int32.Parse(value);

            int p2 = layer.IndexOf('@');
            p1++;

            value = layer.Substring(p1, p2 - p1);
            Speed = new Speed(Int32.Parse(value), SpeedUnit.kts);

            value = layer.Substring(p2 + 1);
            Altitude = new Altitude(Int32.Parse(value), LengthUnit.ft);
        }

        public override String ToString()
        {
            // Speed is cast to int, so 15.7 kts prints as 15, while the altitude is printed as
            // returned in feet.
            return String.Format("{0}/{1}@{2}", Direction, (int)Speed.getInUnit(SpeedUnit.kts), Altitude.getInUnit(LengthUnit.ft));
        }

        /// <summary>
        /// Splits on spaces, commas and line breaks, skipping the empty tokens that repeated
        /// separators produce. Any parse error is caught, logged to stderr and returned as null,
        /// and a blank string gives an empty array. For example, "270/25@10000, 090/10@2000" sorts
        /// to 090/10@2000 and then 270/25@10000, and ZERO is put in front.
        /// </summary>
        public static WindLayer[] ParseMultiple(String layers)
        {
            char[] sep = { ' ', ',', '\n', '\r' };
            try
            {
                string[] strs = layers.Split(sep);
                List<WindLayer> list = new List<WindLayer>();
                foreach (string ss in strs)
                {
                    string s = ss.Trim();
                    if (s.Length > 0)
                    {
                        WindLayer l = new WindLayer(s);

                        list.Add(l);
                    }
                }
                list.Sort(delegate (WindLayer c1, WindLayer c2) { return c1.Altitude.getInDefaultUnit().CompareTo(c2.Altitude.getInDefaultUnit()); });
                // When the lowest layer given is above ground, a calm surface layer is inserted so
                // lookups below it have a layer to use.
                if (list.Count > 0 && list[0].Altitude > Altitude.ZERO)
                    list.Insert(0, ZERO);
                return list.ToArray();
            }
            catch (Exception)
            {
                Console.Error.WriteLine("\"" + layers + "\" is not a valid wind layer string.");
            }
            return null;
        }

    }

    /// <summary>
    /// Meteo Class containing surface weather conditions
    /// </summary>
    public class Meteo : INotifyPropertyChanged
    {
        [JsonIgnore]
        String _layersString;
        [JsonIgnore]
        WindLayer[] _layers;

        [JsonProperty]
        public string WindLayers
        {
            get { return _layersString; }
            set
            {
                // Parsing happens before any field changes, so an invalid value throws and leaves
                // the previous layers in place. The untrimmed value is what gets stored and
                // returned.
                WindLayer[] layersVal = WindLayer.ParseMultiple(value.Trim());
                if (layersVal == null)
                    throw new Exception("Invalid wind layer");

                _layers = layersVal;
                _layersString = value;

                OnMeteoChanged("WindLayers");
            }
        }

        [JsonProperty]
        private Pressure _QNH = Pressure.STANDARD;

        public Pressure QNH
        {
            get
            {
                return _QNH;
            }
            set
            {
                if (_QNH == value)
                    return;

                _QNH = value;
                OnMeteoChanged("QNH");
            }
        }

        [JsonProperty]
        private Temperature _GroundTemp = Temperature.STANDARD;

        public Temperature GroundTemp
        {
            get { return _GroundTemp; }
            set
            {
                if (_GroundTemp == value)
                    return;

                _GroundTemp = value;
                OnMeteoChanged("GroundTemp");
            }
        }

        /// <summary>
        /// A null met leaves QNH and GroundTemp at their field defaults, with no layers and no
        /// layer string. The array itself is new, but it holds the same WindLayer objects as met.
        /// </summary>
        public Meteo(Meteo met)
        {
            if (met != null)
            {
                _QNH = met.QNH;
                _GroundTemp = met.GroundTemp;
                _layers = new WindLayer[met._layers.Count()];
                Array.Copy(met._layers, _layers, met._layers.Count());
                _layersString = met._layersString;
            }
        }

        public Meteo()
        {
            _QNH = Pressure.STANDARD;
            _GroundTemp = Temperature.STANDARD;
            _layers = new WindLayer[1] { WindLayer.ZERO };
            _layersString = WindLayer.ZERO.ToString();
        }

        /// <summary>
        /// Returns the crosswind given the aircraft direction and the altitude
        /// </summary>
        /// <param name="ACDir">Aircraft Direction</param>
        /// <param name="alt">Altitude</param>
        /// <returns>Crosswind</returns>

        public Speed GetCrossWind(int ACDir, Altitude alt)
        {
            // Scales the layer speed by the sine of the angle between the wind direction and the
            // heading. For example, wind 300 at 20 with heading 270 gives a 30 degree difference
            // and a crosswind of 10; wind 240 gives -10.
            WindLayer wndLayer = GetWindLayer(alt);
            return wndLayer.Speed * Math.Sin((wndLayer.Direction - ACDir) * Math.PI / 180);
        }

        /// <summary>
        /// Returns the headwind given the aircraft direction and the altitude
        /// </summary>
        /// <param name="ACDir">Aircraft Direction</param>
        /// <param name="alt">Altitude</param>
        /// <returns>Headwind</returns>

        public Speed GetHeadWind(int ACDir, Altitude alt)
        {
            // Uses the same angle with the cosine: wind 300 at 20 with heading 270 gives about
            // 17.3. A 90 degree difference gives 0, and beyond 90 degrees the result is negative.
            WindLayer wndLayer = GetWindLayer(alt);
            return wndLayer.Speed * Math.Cos((wndLayer.Direction - ACDir) * Math.PI / 180);
        }

        /// <summary>
        /// Expects _layers sorted by altitude, as ParseMultiple leaves them, and holding at least
        /// one layer, because Last is called when none is at or above alt. It takes the first layer
        /// at or above alt and returns the nearer of that layer and the one below, with ties going
        /// up. With layers at 0, 2000 and 10000 ft, an altitude of 5000 is 5000 from the upper
        /// layer against half a gap of 4000, so the 2000 layer wins; 7000 picks 10000.
        /// </summary>
        private WindLayer GetWindLayer(Altitude alt)
        {
            WindLayer below = null;
            for (int i = 0; i < _layers.Count(); i++)
            {
                WindLayer layer = _layers[i];

                if (layer.Altitude >= alt)
                {
                    if (below == null)
                    {
                        return layer;
                    }

                    Altitude between = (layer.Altitude - below.Altitude) / 2;
                    if (Math.Abs((layer.Altitude - alt).getInDefaultUnit()) <= Math.Abs(between.getInDefaultUnit()))
                    {
                        return layer;
                    }
                    return below;
                }
                below = layer;
            }
            return _layers.Last();
        }

        /// <summary>
        /// Returns the pressure altitude
        /// </summary>
        /// <param name="alt"></param>
        /// <returns></returns>
        public Altitude GetPressAlt(Altitude alt)
        {
            // Adds 1000 ft for each inHg that QNH is below standard pressure.
            return alt + new Altitude((1000 * (Pressure.STANDARD.getInUnit(PressureUnit.inHg) - QNH.getInUnit(PressureUnit.inHg))), LengthUnit.ft);
        }

        protected void OnMeteoChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;

    }
}
