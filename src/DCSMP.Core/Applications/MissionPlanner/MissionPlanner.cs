/*
 * Keeps a registry of planner types and assemblies keyed by aircraft id, and for each planner
 * instance keeps a mission state made of an ordered list of phases. Each phase change asks for a
 * recalculation from that phase's index. Requests made within 100 ms are merged into one pass from
 * the lowest index. The pass runs on a timer thread, carries loadout, fuel, meteo and runway
 * forward from each phase to the next, calls the aircraft-specific AircraftRecalc hook and then
 * raises RecalcFinised. Subclasses supply the phase types, the split of internal fuel and the
 * per-phase calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using DCSMP.DB;
using static DCSMP.DB.AircraftDB;
using DCSMP.DB.Units;
using DCSMP.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DCSMP.Applications.MissionPlanner
{
	public abstract class MissionPlanner
	{
		protected string AircraftId;
		/// <summary>
		/// Both dictionaries share their keys and are guarded by locking Planners; registering the
		/// same id twice throws at the first Add.
		/// </summary>
		static Dictionary<string, Assembly> Assemblies = new Dictionary<string, Assembly>();
		static Dictionary<string, Type> Planners = new Dictionary<string, Type>();
		public static Altitude AltitudeEpsilon = new Altitude(10, LengthUnit.ft);
		public static Distance DistanceEpsilon = new Distance(0.1, LengthUnit.NM);
		/// <summary>
		/// Fuel left over below this amount is ignored when filling external tanks, and internal
		/// fuel must exceed the internal maximum by more than this before external tanks are used.
		/// </summary>
		public static Weight FuelEpsilon = new Weight(2, WeightUnit.lb);
		public static Speed SpeedEpsilon = new Speed(1, SpeedUnit.kts);
		/// <summary>
		/// MixRecalcLock guards the timer and the pending request; RecalcPassLock keeps two passes
		/// from running at once.
		/// </summary>
		Object MixRecalcLock = new Object();
		Object RecalcPassLock = new Object();
		/// <summary>
		/// Holds the lowest phase index requested since the last pass; int.MaxValue means nothing
		/// is pending.
		/// </summary>
		int MixRecalcId = int.MaxValue;
		string MixRecalcReason = "";
		/// <summary>
		/// Set to the start index of the running pass, and -1 when no pass is running.
		/// </summary>
		int processingPhase = -1;

		Timer MixRecalcTimer = null;

		public delegate void RecalcFinisedHandler(object source, EventArgs ea);

		private MissionPlanner()
		{
			this.Panels = new List<KeyValuePair<string, MissionPlannerPanel>>();
		}

		public MissionPlanner(string acid) : this()
		{
			AircraftId = acid;

			State = new MPState(acid, new MissionData());
			State.MissionData.MissionDataChanged += MissionData_MissionDataChanged;
			State.MissionData.ListChanged += MissionData_ListChanged;
		}

		public event RecalcFinisedHandler RecalcFinised;

		public static IMPDebug Debug { get; set; }

		protected Aircraft Aircraft
		{
			get { return AllAircrafts[AircraftId]; }
		}

		public MPState State { get; private set; }

		protected bool UpdateEnabled { get; set; }

		public List<KeyValuePair<string, MissionPlannerPanel>> Panels { get; set; }

		public MissionPlannerPanel SummaryControl { get; protected set; }

		public virtual string StopRecalcAfter
		{
			get { return "LandRoll"; }
		}

		public static void RegisterPlanner(string aircraft, Type planner, Assembly assembly)
		{
			lock (Planners)
			{
				Planners.Add(aircraft, planner);
				Assemblies.Add(aircraft, assembly);
			}
		}

		/// <summary>
		/// An unknown id throws KeyNotFoundException outside the try; a failed construction is
		/// printed and returns null. The planner type needs a constructor that takes the aircraft
		/// id string.
		/// </summary>
		public static MissionPlanner GetPlannerInstance(string aircraft)
		{
			lock (Planners)
			{
				Type t = Planners[aircraft];
				try
				{
					return (MissionPlanner)Activator.CreateInstance(t, aircraft);
				}
				catch (Exception e)
				{
					Console.WriteLine(e);
					return null;
				}
			}
		}

		public static Assembly GetAssembly(string aircraft)
		{
			lock (Planners)
			{
				return Assemblies[aircraft];
			}
		}

		public static Assembly[] GetAssemblies()
		{
			lock (Planners)
			{
				return Assemblies.Values.ToArray();
			}
		}

		public string Serialize()
		{
			return JsonConvert.SerializeObject(State);
		}

		/// <summary>
		/// Expects JSON with a MissionData array whose entries carry a numeric _Phase, which
		/// GetPhaseType maps to the concrete class to deserialize.
		/// </summary>
		public void Deserialize(string data)
		{
			// Detached so the rebuild does not send one request per property; a single pass from
			// index 0 is scheduled afterwards.
			State.MissionData.MissionDataChanged -= MissionData_MissionDataChanged;
			State.MissionData.Clear();
			foreach (var md in JObject.Parse(data)["MissionData"].ToList())
			{
				var phase = (MissionPhase)md.Value<long>("_Phase");
				var t = this.GetPhaseType(phase);
				var mpd = (MissionPhaseData)md.ToObject(t);
				var l = mpd.Loadout;
				// Runs the deserialized loadout through the Loadout setter again, so whatever the
				// setter does on assignment also happens here.
				mpd.Loadout = null;
				mpd.Loadout = l;
				State.MissionData.Add(mpd);
			}
			State.MissionData.MissionDataChanged += MissionData_MissionDataChanged;

			ScheduleMixRecalc("Load");
			foreach (var kvp in Panels)
			{
				kvp.Value.RebindData();
			}
			// SummaryControl must already be set by the subclass, or this dereference fails.
			SummaryControl.RebindData();
		}

		protected abstract Type GetPhaseType(MissionPhase phase);

		private void MissionData_MissionDataChanged(object sender, MissionDataChangedArgs e)
		{
			var id = State.MissionData.IndexOf(e.Phase);
			if (id < 0) // some error happened
			{
				return;
			}
			// A change to the property named by StopRecalcAfter schedules nothing. Any other
			// change asks for a pass from that phase, so earlier phases keep their values.
			if (!e.Property.PropertyName.Equals(this.StopRecalcAfter))
			{
				ScheduleMixRecalc("Property " + e.Property.PropertyName + " changed", id);
			}
			else
			{
				Console.WriteLine("Recalc STOP");
			}
		}

		private void MissionData_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
		{
			// Adding or removing a phase shifts indexes, so the pass restarts from 0.
			if (e.ListChangedType == System.ComponentModel.ListChangedType.ItemAdded || e.ListChangedType == System.ComponentModel.ListChangedType.ItemDeleted)
			{
				ScheduleMixRecalc("List changed");
			}
		}

		/// <summary>
		/// Negative indexes are ignored. While a pass runs from index p, requests for p or later
		/// are dropped, so the edits the pass makes to those phases do not schedule it again. The
		/// lowest index wins: with 5 pending, a request for 2 sets 2, and a later request for 7
		/// keeps 2. Each call restarts the 100 ms timer, so a burst of edits gives one pass.
		/// </summary>
		public void ScheduleMixRecalc(string reason, int idx = 0)
		{
			if (idx < 0)
			{
				return;
			}

			lock (MixRecalcLock)
			{
				if (processingPhase >= 0 && idx >= processingPhase)
				{ // no recalc possible
					return;
				}

				Console.WriteLine(String.Format("Recalc req {0} during {1}", idx, processingPhase));

				if(MixRecalcId > idx)
				{
					MixRecalcId = idx;
					MixRecalcReason = reason;
				}
				if (MixRecalcTimer != null)
				{
					MixRecalcTimer.Dispose();
				}
				StartTimer();
			}
		}

		protected void StartTimer()
		{
			lock (MixRecalcLock)
			{
				if (MixRecalcTimer != null)
				{
					MixRecalcTimer.Dispose();
				}
				// A period of 0 makes the timer fire once, after 100 ms.
				MixRecalcTimer = new Timer(MixRecalcTimer_Tick, null, 100, 0);
			}
		}

		private void MixRecalcTimer_Tick(object state)
		{
			int id;
			lock (MixRecalcLock)
			{
				// The pending index is taken and reset under the lock, so requests that arrive
				// during the pass start a new pending index.
				MixRecalcTimer = null;
				id = MixRecalcId;
				MixRecalcId = int.MaxValue;
			}
			Console.WriteLine(String.Format("Recalc {0} due to \"{1}\"", id, MixRecalcReason));
			// A pass asked for while another runs waits for it, so two passes never work on the
			// mission at once.
			lock (RecalcPassLock)
			{
				if (id >= 0 && id != Int32.MaxValue)
					RecalcMixData(id);
				processingPhase = -1;
			}
			// Raised on the timer thread even when no index was pending.
			OnRecalcFinished();
		}

		/// <summary>
		/// Returning false stops the pass at this phase, and later phases keep their earlier
		/// results.
		/// </summary>
		protected virtual bool AircraftRecalc(int idx)
		{
			return true;
		}


		/// <summary>
		/// Each phase starts from the end state of the phase before it, so recalculating from the
		/// changed index to the end is enough. Phase 0 has no previous phase and is not merged.
		/// </summary>
		private bool RecalcMixData(int idx)
		{
			this.processingPhase = idx;
			for (int i=idx; i< this.State.MissionData.Count; i++)
			{
				var mpd = this.State.MissionData[i];
				mpd.Errors.Clear();

				// merge loadout
				if (i > 0)
				{
					var lastmpd = this.State.MissionData[i - 1];
					MergeLoadout(mpd, lastmpd);

					// Global meteo overrides any one found
					if (State.GlobalMeteo || (State.LandSameMeteo && mpd is LandData))
					{
						MergeMeteo(mpd.Meteo, State.TakeoffData.Meteo);
					}
					if (State.LandSameRunway && mpd is LandData)
					{
						MergeRunway((LandData)mpd, State.TakeoffData);
					}

				}

				// CG, drag index and weights are computed after the merge, so they reflect this
				// phase's loadout.
				mpd.CG = GetCG(i);

				mpd.DI = GetDI(i);

				mpd.Weights = GetWeights(i);

				// reset fuel for AAR
				if (mpd.Phase != MissionPhase.AAR)
				{ 
					mpd.AARFuel = Weight.ZERO;
				}

				// reset mpd
				mpd.Notes.Clear();
				mpd.Errors.Clear();

				// run recalc
				try
				{
					if (!AircraftRecalc(i))
						return false;

				}
				catch (Exception e)
				{
					// The full exception text is recorded on the failing phase, and the pass ends
					// there.
					mpd.Errors.Add(new MissionPhaseData.Error(MissionPhaseData.Error.ErrorSeverity.ERROR, MissionPhaseData.Error.ErrorType.BAD_VALUES, "", e.ToString()));
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Empties every fuel-carrying station, then splits qty evenly among the stations that can
		/// still take fuel, repeating until the remainder is at most FuelEpsilon; anything that
		/// fits nowhere is dropped. For example, 4000 lb into tanks of 1000, 2000 and 2000 lb:
		/// round one fills the first tank and gives 1333.3 lb to each of the others, leaving 333.3
		/// lb; round two adds 166.7 lb to each, ending at 1000, 1500 and 1500 lb.
		/// </summary>
		void SetExtFuel(Loadout l, Weight qty)
		{
			int fillable = 0;
			foreach (var o in l.Stations.Values)
			{
				if (o.Ordnance.FuelCapacity > Weight.ZERO)
				{
					o.Fuel = Weight.ZERO;
					fillable++;
				}
			}

			while (qty > FuelEpsilon)
			{
				if (fillable == 0)
				{
					break;
				}
				Weight w = qty / fillable;
				fillable = 0;
				foreach (var o in l.Stations.Values)
				{
					Weight space = o.Ordnance.FuelCapacity - o.Fuel;
					if (space > Weight.ZERO)
					{
						if (w > space)
						{
							o.Fuel = o.Ordnance.FuelCapacity;
							qty -= space;
						}
						else
						{
							o.Fuel += w;
							qty -= w;
							fillable++;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the first station in dictionary order that holds this ordnance with units left,
		/// or null when there is none; subclasses can override this to change the drop order.
		/// </summary>
		protected virtual Station GetDropStation(MissionPhaseData mpd, Ordnance o)
		{
			foreach(var sl in mpd.Loadout.Stations.Values)
			{
				if (sl.Ordnance.Equals(o) && sl.UnitsLoaded > 0)
				{
					return sl.Station;
				}
			}
			return null;
		}

		void MergeMeteo(Meteo meteo, Meteo tometeo)
		{
			meteo.QNH = tometeo.QNH;
			meteo.GroundTemp = tometeo.GroundTemp;
			meteo.WindLayers = tometeo.WindLayers;
		}

		void MergeRunway(LandData land, TakeoffData to)
		{
			land.Heading = to.Heading;
			land.RwyElevation = to.RwyElevation;
			land.RwyLen = to.RwyLen;
			land.RCR = to.RCR;
		}

		/// <summary>
		/// Merge loadout from previous phase to current one, resulting END loadout in current phase
		/// </summary>
		/// <param name="cur">destination phase (i.e. phase which uses this loadout)</param>
		/// <param name="prev">pahse from which the loadout have to be taken</param>
		protected void MergeLoadout(MissionPhaseData cur, MissionPhaseData prev)
		{
			// create new ordnance quantity structure, to see what was todrop in the last phase
			var sum = new Dictionary<Ordnance, int>();
			// Converts fired rounds to whole units by integer division: 7 rounds of an ordnance
			// with 2 rounds per unit removes 3 units, and the partial unit stays loaded.
			foreach (var ob in prev.OrdnanceFired.Values)
			{
				if (ob.Fired > 0)
				{
					if (sum.ContainsKey(ob.Ordnance))
					{
						sum[ob.Ordnance] += ob.Fired / ob.Ordnance.Rounds;
					}
					else
					{
						sum.Add(ob.Ordnance, ob.Fired / ob.Ordnance.Rounds);
					}
				}
			}

			// load to the start situation
			foreach (var sl in prev.Loadout.Stations)
			{
				// Every station key in the previous loadout must also exist in the current one.
				var newsl = cur.Loadout.Stations[sl.Key];
				var osl = sl.Value;
				newsl.OrdnanceId = osl.OrdnanceId;
				newsl.Fuel = osl.Fuel;
				newsl.UnitsLoaded = osl.UnitsLoaded;
			}

			// Now drop the ordnance
			foreach (var k in sum)
			{
				var qty = k.Value;
				while (qty > 0)
				{
					var station = GetDropStation(cur, k.Key);
					if (station != null)
					{
						var sl = cur.Loadout.Stations[station.Id];
						if (sl.UnitsLoaded > 0)
						{
							--sl.UnitsLoaded;
							--qty;
						}
						else
						{
							Console.WriteLine("Station " + Aircraft.Stations[station.Id].Description + " has no more unit to be unloaded");
							break;
						}
					}
					else
					{
						Console.WriteLine("No station found for removing " + k.Key.Description);
						break;
					}
				}
			}

			// calc fuels

			// set total required
			cur.TotalFuelRequired = prev.TotalFuelRequired + prev.FuelUsed;

			// internal = Total of previous - used + AAR - external
			Weight ti = prev.Loadout.GetTotFuel();
			ti -= prev.FuelUsed;
			ti += prev.AARFuel;
			if (ti < Weight.ZERO)
				ti = Weight.ZERO;
			Weight maxint = cur.Loadout.GetMaxIntFuel();

			if (ti - maxint > FuelEpsilon)
			{ // need external tanks
				// how many remain?
				Weight qtyleft = ti - maxint;
				if (cur.Loadout.GetMaxExtFuel() < qtyleft)
				{
					var d = (qtyleft - cur.Loadout.GetMaxExtFuel()).getInUnit(WeightUnit.lb);
					// prev is not cleared by a pass that starts at cur, so the same note is added once.
					string lost = String.Format("{0} lbs in external fuel lost", (int)d);
					if (!prev.Notes.Contains(lost))
						prev.Notes.Add(lost);
					qtyleft = cur.Loadout.GetMaxExtFuel();
				}
				SetExtFuel(cur.Loadout, qtyleft);
				ti = maxint;
			}
			else
			{
				// All fuel fits internally, so external tanks are emptied.
				SetExtFuel(cur.Loadout, Weight.ZERO);
			}

			// now set internal fuel for unsymmetrical tanks
			this.SetIntFuel(cur.Loadout, ti);
		}

		public abstract void SetIntFuel(Loadout l, Weight fuel);

		public List<KeyValuePair<string, MissionPlannerPanel>> GetPanels()
		{
			return Panels;
		}


		/// <summary>
		/// Adds the ordnance drag, the drag of each launcher, and the per-round drag times the
		/// munitions loaded.
		/// </summary>
		public virtual double GetDI(int mpidx, string sid)
		{
			double di;
			var s = State.MissionData[mpidx].Loadout.Stations[sid];
			di = s.Ordnance.Drag;
			if (s.Ordnance.Launchers.Count() > 0)
			{
				foreach (var o in s.Ordnance.Launchers)
				{
					di += o.Drag;
				}
			}
			di += s.Ordnance.AmmoDrag * s.MunitionsLoaded;

			return di;
		}

		public virtual double GetDI(int mpidx)
		{
			double di = 0;
			foreach (var s in State.ThisAircraft.Stations.Values)
			{
				di += GetDI(mpidx, s.Id);
			}
			return di;
		}

		public static Weight CalcWeight(StationLoadout sl)
		{
			Weight w = sl.Ordnance.Weight;
			if (sl.Ordnance.Launchers.Count() > 0)
			{
				foreach (var o in sl.Ordnance.Launchers)
				{
					w += o.Weight;
				}
			}
			w += sl.Ordnance.AmmoWeight * sl.MunitionsLoaded;
			return w;
		}

		public virtual Weight CalcWeight(int mpidx, string sid)
		{
			return CalcWeight(State.MissionData[mpidx].Loadout.Stations[sid]);
		}

		/// <summary>
		/// Asymmetric sums weight in lb times PositionX in ft for stations and fuel tanks, so 500
		/// lb at +10 ft and 500 lb at -10 ft give 0. Fuel counts station fuel plus internal tanks,
		/// ZFW is the aircraft's base weight plus stores, and GW is ZFW plus fuel.
		/// </summary>
		public virtual Weights GetWeights(int mpidx)
		{
			Weights w = new Weights();
			Weight fuel = Weight.ZERO;
			Weight ordn = Weight.ZERO;

			// ZFW and asymmetric quantity
			double asymmetric = 0;
			MissionPhaseData mpd = this.State.MissionData[mpidx];
			foreach (var s in this.State.ThisAircraft.Stations.Values)
			{
				Weight wo = this.CalcWeight(mpidx, s.Id);
				Weight wf = mpd.Loadout.Stations[s.Id].Fuel;
				ordn += wo;
				fuel += wf;
				asymmetric += (wo + wf).getInUnit(WeightUnit.lb) * s.PositionX.getInUnit(LengthUnit.ft);
			}

			// sum fuel tank weights
			foreach (var f in mpd.Loadout.FuelTanks.Values)
			{
				fuel += f.FuelQty;
				asymmetric += f.FuelQty.getInUnit(WeightUnit.lb) * f.FuelTank.PositionX.getInUnit(LengthUnit.ft);
			}

			w.Stores = ordn;
			w.Asymmetric = asymmetric;
			w.Fuel = fuel;
			w.ZFW = this.State.ThisAircraft.Weight + ordn;
			w.GW = w.ZFW + fuel;
			return w;
		}

		public virtual double GetCG(int mpidx)
		{
			return 25;
		}

		/// <summary>
		/// It makes the event fire
		/// </summary>
		protected void OnRecalcFinished()
		{
			this.RecalcFinised?.Invoke(this, new EventArgs());
		}

		public static bool IsNullOrZero(Data v)
		{
			return v == null || v.Equals(0.0);
		}


		public Meteo GetMeteo(int idx)
		{
			// return meteo of phase 0
			return ((TakeoffData)State.MissionData[0]).Meteo;
		}
		/// <summary>
		/// Clears the phase's errors, reports a missing DeltaTime or FuelUsed, and returns true
		/// only when neither is missing.
		/// </summary>
		public bool CalcManual(int idx)
		{
			var mpd = State.MissionData[idx];
			mpd.Errors.Clear();
			if (mpd.DeltaTime == null)
			{
				mpd.Errors.Add(MissionPhaseData.Error.MissingError("DeltaTime", ""));
			}
			if (mpd.FuelUsed == null)
			{
				mpd.Errors.Add(MissionPhaseData.Error.MissingError("FuelUsed", ""));
			}
			return mpd.Errors.Count == 0;
		}

	}
}
