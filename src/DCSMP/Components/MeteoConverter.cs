using DCSMP.Model;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace DCSMP.Components
{
    /// <summary>
    /// Converter Components String -> Meteo Model
    /// </summary>
    public class MeteoConverter : IValueConverter
    {

        /// <summary>
        /// Convert Meteo Model -> Components String
        /// </summary>
        /// <param name="value">Meteo Model</param>
        /// <param name="targetType"></param>
        /// <param name="parameter">Plane name for unit determination</param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null model yields no text, so an unset binding shows an empty field.
            if (null == value)
            {
                return null;
            }
            Meteo meteo = value as Meteo;
            string planeName = (parameter as string);
            // The plane name passed as converter parameter picks the aircraft whose default units
            // decide how QNH and ground temperature are written and read back.
            DB.AircraftDB.Aircraft aircraft = DB.AircraftDB.AllAircrafts[planeName];
            double qnh = meteo.QNH.getInUnit(aircraft.DefaultPressureUnit);
            // Inches of mercury keep two decimals, e.g. 29.92; other pressure units are cut to
            // whole numbers by the int cast, e.g. 1013.7 shows as 1013. Numbers are written with a
            // dot whatever the UI culture, as ConvertBack reads them.
            if (aircraft.DefaultPressureUnit == DB.Units.PressureUnit.inHg)
            {
                // Ground temperature is truncated toward zero, so -3.7 shows as -3.
                return string.Format(CultureInfo.InvariantCulture, "QNH:{0:0.00} GT:{1} Wind:\"{2}\"", qnh, (int)meteo.GroundTemp.getInUnit(aircraft.DefaultTemperatureUnit), meteo.WindLayers);
            }
            else
            {
                return string.Format(CultureInfo.InvariantCulture, "QNH:{0} GT:{1} Wind:\"{2}\"", (int)qnh, (int)meteo.GroundTemp.getInUnit(aircraft.DefaultTemperatureUnit), meteo.WindLayers);
            }

        }
        /// <summary>
        /// Convert Components String -> Meteo Model
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter">Plane name for unit determination</param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (null == value) { return null; }
            if (value is string)
            {
                string planeName = (parameter as string);                
                DB.AircraftDB.Aircraft aircraft = DB.AircraftDB.AllAircrafts[planeName];
                // Expects text like QNH:29.92 GT:15 Wind:"...", with at least one space before GT
                // and before Wind.
                Regex pattern = new Regex("QNH:(.*) +GT:(.*) +Wind:\\\"(.*)\\\"");
                string str = (value as string).Trim();
                Match match = pattern.Match(str);
                // The match must cover the whole trimmed text, so extra leading or trailing
                // characters reject the input.
                if (match.Success && match.Length == str.Length)
                {
                    // Numbers are parsed with a dot as decimal separator whatever the UI culture;
                    // a non-numeric group throws FormatException.
                    double qnh = double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
                    double gndTemp = double.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
                    string wind = match.Groups[3].Value;
                    return new Meteo()
                    {
                        QNH = new DB.Units.Pressure(qnh,aircraft.DefaultPressureUnit),
                        GroundTemp = new DB.Units.Temperature(gndTemp,aircraft.DefaultTemperatureUnit),
                        WindLayers = wind
                    };
                }
            }
            // Non-string or non-matching input gives null.
            return null;
        }
    }
}
