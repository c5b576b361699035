/*
 * Converts air and flight data between related quantities: pressure and density altitude, air
 * density ratio, outside versus ground temperature, calibrated, true and Mach speeds, and turn
 * radius and rate. Public methods take unit-carrying values, convert them to the plain units the
 * private helpers expect (feet, metres, inHg, pascals, Celsius, knots) and wrap the result back in
 * a unit type. The helpers rest on a layered standard-atmosphere table, looked up by height to
 * give temperature and pressure, plus ideal-gas density and speed of sound. Sea-level reference
 * values are computed once from that table when the type loads.
 */
using DCSMP.DB.Units;
using System;
using System.Linq;

namespace DCSMP.Model
{
	/*
	 * Implements relevant stuff from the doc "Calculation_of_Airplane_Telemetries.html"
	 */
	public class Utils
	{
		private const double MS_TO_KNOTS = 1.9438444924406;
		private const double PASCAL_TO_INHG = 1.0 / 3386.389;
		private const double ZERO_K = -273.15;

		/// <summary>
		/// Each row is one atmosphere layer: base height in metres, lapse rate in K/m, base
		/// temperature in K and base pressure in Pa. Rows must stay sorted by base height because
		/// GetTableIndex scans them in order.
		/// </summary>
		private static readonly double[,] AirTable = new double[,]
		{
			//h_b	L_mh	T_mb	p_mb
			{0,		-0.0065,	288.15,	101325},
			{11000,	0,			216.65,	22632.0639734629},
			{20000,	0.001,		216.65,	5474.88866967777},
			{32000,	0.0028,		228.65,	868.018684755228},
			{47000,	0,			270.65,	110.906305554966},
			{51000,	-0.0028,	270.65,	66.9388731186873},
			{71000,	-0.002,		214.65,	3.95642042804073},
			{84852,	0,			186.946,0.373383589976215}

		};

		/// <summary>
		/// Static fields initialise in textual order, so these reference values must stay below
		/// AirTable. The lookup at 0 m picks row 0 and yields 288.15 K, which is 15 °C.
		/// </summary>
		private static readonly double TStandard_0ft_K = AirTemperature(0, -1);
		private static readonly double TStandard_0ft_C = TStandard_0ft_K + ZERO_K;

		/// <summary>
		/// About 340.3 m/s at 288.15 K, roughly 661.5 kts; GetMach divides CAS by it.
		/// </summary>
		private static readonly double CS0_kts = SpeedOfSound(TStandard_0ft_K) * MS_TO_KNOTS;

		/// <summary>
		/// Row 0 base pressure, 101325 Pa, which is about 29.92 inHg.
		/// </summary>
		private static readonly double P0_pascal = Pressure(0, -1);
		private static readonly double P0_inhg = P0_pascal * PASCAL_TO_INHG;

		private const double G = 9.80665;
		private static readonly double G_NM_h2 = G 
			* new Length(1, LengthUnit.NM).getInUnit(LengthUnit.m)
			/ (3600 * 3600);

		public static Temperature GetAirTemperature(Temperature ground, Altitude alt)
		{
			double oat = GetOATTemperature(ground.getInUnit(TemperatureUnit.C),  alt.getInUnit(LengthUnit.m));
			// The helper returns kelvin, so adding ZERO_K (-273.15) here gives Celsius.
			return new Temperature(oat + ZERO_K, TemperatureUnit.C);
		}

		public static double GetDensityRatio(Pressure qnh, Altitude elevation, Temperature temp)
		{
			// hPa times 100 gives the pascals the numeric overload expects.
			return GetDensityRatio(
				qnh.getInUnit(PressureUnit.hPa) * 100,
				elevation.getInUnit(LengthUnit.m),
				temp.getInUnit(TemperatureUnit.C)
				);
		}

		/// <summary>
		/// Inverse of GetAirTemperature: removes the standard temperature change at alt from the
		/// measured OAT to recover the ground temperature it implies.
		/// </summary>
		public static Temperature GetSLTemperature(Temperature oat, Altitude alt)
		{
			double ground = GetGroundTemperature(oat.getInUnit(TemperatureUnit.C), alt.getInUnit(LengthUnit.m));
			return new Temperature(ground, TemperatureUnit.C);
		}

		public static Altitude GetPressureAltitude(Altitude indicated_alt, Pressure qnh)
		{
			double val = GetPAFromIndicated(
						indicated_alt.getInUnit(LengthUnit.ft),
						qnh.getInUnit(PressureUnit.inHg)
						);
			return new Altitude(val, LengthUnit.ft);
		}

		public static Altitude GetDensityAltitude(Altitude pressure_alt, Temperature oat)
		{
			double val = GetDAFromPA(
						pressure_alt.getInUnit(LengthUnit.ft),
						oat.getInUnit(TemperatureUnit.C)
						);
			return new Altitude(val, LengthUnit.ft);
		}

		public static  Altitude GetAltitude(Altitude pressure_alt, Pressure qnh)
		{
			double val = GetIndicatedFromPA(
						pressure_alt.getInUnit(LengthUnit.ft),
						qnh.getInUnit(PressureUnit.inHg)
						);
			return new Altitude(val, LengthUnit.ft);
		}

		/// <summary>
		/// Goes from CAS to Mach, through pressure altitude and impact pressure, then to TAS using
		/// the speed of sound at oat.
		/// </summary>
		public static Speed GetTAS(Speed cas, Altitude ind_alt, Pressure qnh, Temperature oat)
		{
			double tas = GetTasKts(
				cas.getInUnit(SpeedUnit.kts),
				ind_alt.getInUnit(LengthUnit.ft),
				qnh.getInUnit(PressureUnit.inHg),
				oat.getInUnit(TemperatureUnit.C));
			return new Speed(tas, SpeedUnit.kts);
		}

		public static Speed GetCAS(Speed tas, Altitude ind_alt, Pressure qnh, Temperature air_temp)
		{
			// Altitude and QNH go in as metres and pascals here, unlike GetTAS, because the helper
			// works through GetDensityRatio.
			double cas = GetCASKts(
				tas.getInUnit(SpeedUnit.kts),
				ind_alt.getInUnit(LengthUnit.m),
				qnh.getInUnit(PressureUnit.hPa) * 100,
				air_temp.getInUnit(TemperatureUnit.C));
			return new Speed(cas, SpeedUnit.kts);
		}

		// return air density ratio
		public static double GetDensityRatio(double qnh_pa, double ind_alt_m, double temp_C)
		{
			double temp_K = temp_C - ZERO_K;
			// Pressure at altitude is the table value shifted by the same QNH offset as at sea
			// level. Example: standard QNH at 0 m and 30 °C gives 288.15 / 303.15 ≈ 0.95.
			double qnh_offset_pa = qnh_pa - P0_pascal;
			double p_pa = Pressure(ind_alt_m, -1) + qnh_offset_pa; //add the pressure
			double density_0 = Density(TStandard_0ft_K, P0_pascal);
			double density = Density(temp_K, p_pa);
			return density / density_0;
		}

		// pressure_alt = indicated_alt + 145442.2 * (1 - power(qnh/29.92126, 0.190261));
		private static double GetPAFromIndicated(double ind_alt_ft, double qnh_inhg)
		{
			// QNH of 29.92126 inHg gives relative_p 1 and no correction; 30.42 inHg gives about
			// 458 ft less than indicated.
			double relative_p = qnh_inhg / 29.92126;
			double palt = ind_alt_ft + 145442.2 * (1 - Math.Pow(relative_p, 0.190261));
			return palt;
		}

		// indicated_alt = pressure_alt - 145442.2 * (1 - power(qnh/29.92126, 0.190261));
		private static double GetIndicatedFromPA(double palt_ft, double qnh_inhg)
		{
			// Exact inverse of GetPAFromIndicated for the same QNH.
			double relative_p = qnh_inhg / 29.92126;
			double alt = palt_ft - 145442.2 * (1 - Math.Pow(relative_p, 0.190261));
			return alt;
		}

		/*
           density_alt = pressure_alt + 120*(oat_c - oacPressure(0, pressure_alt));

        Where oat_c is the outside air temperature in degrees Celsius 
        and oacPressure(0, pressure_alt) is the outside air temperature for the given pressure altitude and ground  temperature of 0
		*/
		private static double GetDAFromPA(double palt_ft, double oat_C)
		{
			// A ground temperature of 15 °C makes GetOATTemperature return the plain standard
			// temperature at the pressure altitude, converted here to Celsius. Example: 5000 ft
			// (1524 m) gives about 5.1 °C, so OAT 20 °C yields 5000 + 120 × 14.9 ≈ 6789 ft.
			double oac = GetOATTemperature(TStandard_0ft_C, new Length(palt_ft, LengthUnit.ft).getInUnit(LengthUnit.m)) + ZERO_K;
			double da = palt_ft + 120 * (oat_C - oac);
			return da;
		}

		private static double GetCASKts(double tas_kts, double alt_m, double qnh_pa, double oat_c)
		{
			double density_ratio = GetDensityRatio(qnh_pa, alt_m, oat_c);
			double correction = Math.Sqrt(1 / density_ratio); // density correction factor to convert between EAS and TAS at altitude
			// Dividing by the factor means result = tas × √ratio; ratio 0.81 turns 200 kts into
			// 180 kts.
			double eas = tas_kts / correction;
			return eas;
		}

		private static double GetMach(double cas_kts, double alt_ft, double qnh_inhg)
		{
			double palt_ft = GetPAFromIndicated(alt_ft, qnh_inhg);
			// Standard static pressure at the pressure altitude, from a single-layer formula in
			// feet.
			double p_inhg = P0_inhg * Math.Pow((1 - (6.8755856 / 1000000) * palt_ft), 5.2558797);
			double cas_ratio = cas_kts / CS0_kts;
			// Impact pressure from the subsonic relation with gamma 1.4, giving exponent 3.5. At
			// sea level with standard QNH, CAS equal to CS0_kts gives qc ≈ 0.893 × P0 and Mach
			// exactly 1.
			double qc_inhg = P0_inhg * (Math.Pow(1 + 0.2 * cas_ratio * cas_ratio, 1.4 / (1.4 - 1)) - 1);
			double m_next = Math.Sqrt(5 * (Math.Pow(qc_inhg / p_inhg + 1, (1.4 - 1) / 1.4) - 1));
			// Above Mach 1 the subsonic result is only a start value, refined by fixed-point
			// iteration until successive values differ by at most 0.01. epsilon starts at m_next,
			// above 1, so at least one pass runs.
			if (m_next > 1)
			{
				double epsilon = m_next;
				while (Math.Abs(epsilon) > 0.01)
				{
					double m_corr = 0.881285 * Math.Sqrt((qc_inhg / p_inhg + 1) * Math.Pow(1 - 1 / (7 * m_next * m_next), 2.5));
					epsilon = m_corr - m_next;
					m_next = m_corr;
				}
			}
			return m_next;
		}

		private static double GetTasKts(double cas_kts, double alt_ft, double qnh_inhg, double oat_C)
		{
			double mach = GetMach(cas_kts, alt_ft, qnh_inhg);
			// ZERO_K is negative, so subtracting it converts Celsius to kelvin.
			double soundspeed = SpeedOfSound(oat_C - ZERO_K);
			return mach * soundspeed * MS_TO_KNOTS;
		}

        public static double GetMachFromTAS(Speed tas, Temperature AirTemp)
        {
			// Example: 15 °C gives about 340.3 m/s, so 170 m/s TAS is Mach 0.5.
			double soundspeed = SpeedOfSound(AirTemp.getInUnit(TemperatureUnit.C) - ZERO_K);

			return tas.getInUnit(SpeedUnit.m_s) / soundspeed;
		}

		public static Speed GetTASFromMach(double mach, Temperature AirTemp)
		{
			double soundspeed = SpeedOfSound(AirTemp.getInUnit(TemperatureUnit.C) - ZERO_K);

			return new Speed(mach * soundspeed, SpeedUnit.m_s);
		}


		// alt_m: the above sea level (mean) height
		private static double GetOATTemperature(double ground_C, double alt_m)
		{
			// Without an index the layer is looked up, so alt_m must be below 84852 m or
			// GetTableIndex throws.
			double world_at_alt_K = AirTemperature(alt_m);
			// The ground-temperature deviation from standard at 0 m is applied unchanged at every
			// altitude. Example: ground 25 °C at 1000 m gives 281.65 + (25 - 15) = 291.65 K.
			double oat_K = world_at_alt_K + (ground_C - TStandard_0ft_C);
			return oat_K;
		}

		// ground_C: the DCS world ground air temperature
		// oat_C: the air temperature the pilot's thermometer actually shows
		// alt_m: the altitude of the aircraft above SL
		public static double GetGroundTemperature(double oat_C, double alt_m)
		{
			// Example: OAT 5 °C at 1000 m, where standard is 8.5 °C, gives 5 - 8.5 + 15 = 11.5 °C.
			double world_at_alt_c = AirTemperature(alt_m) + ZERO_K;
			// when on the ground, the thermometer returns the actual world gorund temperature (ground_C)
			double ground_C = oat_C - world_at_alt_c + TStandard_0ft_C;
			return ground_C;
		}

		/// <summary>
		/// Returns the row whose base is at or below h_m and whose next base is above it; negative
		/// heights fall into row 0. Example: 15000 m gives row 1, and exactly 11000 m also gives
		/// row 1.
		/// </summary>
		private static int GetTableIndex(double h_m)
		{
			// first Index is always given
			for (int idx=1; idx<8; idx++)
			{
				if (h_m < AirTable[idx, 0])
					return idx - 1;
			}
			throw new ArgumentException($"Height {h_m} is ouside athmosphere");
		}

		private static double GetHFromZ(double z_m)
		{
			// Converts geometric to geopotential height with radius 6356766 m; 10000 m becomes
			// about 9984.3 m.
			return z_m * 6356766.0 / (z_m + 6356766.0);
		}

		private static double AirTemperature(double h_m, int idx = -1)
		{
			if (idx < 0)
				idx = GetTableIndex(h_m);
			// Linear in height within a layer; in a zero-lapse layer such as row 1 this stays at
			// 216.65 K.
			double temp_mb = AirTable[idx, 2] + AirTable[idx, 1] * (h_m - AirTable[idx, 0]);
			return temp_mb;
		}

		private static double Pressure(double h_m, int idx = -1)
		{
			if (idx < 0)
				idx = GetTableIndex(h_m);
			// g*M0/(R*L)
			double exp_mb = -0.0341631947363104;
			double hb_mb = AirTable[idx, 0];
			double lmb_mb = AirTable[idx, 1];
			double tmb_mb = AirTable[idx, 2];
			double pmb_mb = AirTable[idx, 3];
			// Non-zero lapse uses the power law with exponent exp_mb / L; zero lapse uses the
			// exponential form, and the 1e-12 test keeps that division away from zero. At a layer
			// base h - hb is 0, so the result is exactly that row's p_mb.
			double p_mb = pmb_mb * (Math.Abs(lmb_mb) > 1e-12 ? Math.Pow(1 + lmb_mb / tmb_mb * (h_m - hb_mb), exp_mb / lmb_mb) : Math.Exp(exp_mb * (h_m - hb_mb) / tmb_mb));
			return p_mb;
		}

		/// <summary>
		/// Overload resolution matters: calls passing the int literal -1 reach the layered overload
		/// above, while a double second argument selects this one as a temperature in kelvin.
		/// </summary>
		private static double Pressure(double h_m, double t_k)
		{
			// baromberic equation isothermic
			double p_pa = P0_pascal * Math.Exp(- Gravity(h_m) * 0.0289644 * h_m / (8.31432 * t_k));
			return p_pa;
		}

		private static double Density(double T_K, double P_Pa)
		{
			// Ideal-gas density in kg/m³ with molar mass in g/mol, hence the /1000; 101325 Pa at
			// 288.15 K gives about 1.225.
			return (P_Pa * 28.9644 / 8.31432) / T_K / 1000;
		}

		private static double SpeedOfSound(double T_K)
		{
			// sqrt(gamma · R / M · T) with R in J/(kmol·K) and M in kg/kmol.
			return Math.Sqrt(1.4 * 8314.32 / 28.9644 * T_K);
		}

		private static double Gravity(double Z_m)
		{
			double r = 6356766; // earth radius
			// Inverse-square fall-off with height; at 0 m it equals G.
			return G * Math.Pow(1 + Z_m / r, -2);
		}

		public static bool CheckObjectEquals(object a, object b)
		{
			// Both null counts as equal and exactly one null as unequal; otherwise a's own Equals
			// decides.
			bool anull = a == null;
			bool bnull = b == null;
			if( anull != bnull)
			{
				if (anull || bnull)
					return false;
			}
			if (anull && bnull)
				return true;
			return a.Equals(b);
		}



		public static Length RadiusOfTurn(Speed tas, double bank_deg)
		{
			double kts = tas.getInUnit(SpeedUnit.kts);
			// Example: 200 kts at 30° bank gives 40000 / (11.23 × 0.577) ≈ 6169 ft. At 0° bank the
			// tangent is 0, and for non-zero speed the double division gives infinity.
			double r_ft = (kts * kts) / (11.23 * Math.Tan(bank_deg * Math.PI / 180));
			return new Length(r_ft, LengthUnit.ft);
		}
		public static double RateOfTurn_DegS(Speed tas, double bank_deg)
        {
			double kts = tas.getInUnit(SpeedUnit.kts);
			double r_ft = RadiusOfTurn(tas, bank_deg).getInUnit(LengthUnit.ft);
			// The same example gives 96.7 × 200 / 6169 ≈ 3.1 °/s; an infinite radius at 0° bank
			// gives 0.
			return 96.7 * kts / r_ft;
		}
	}
}
