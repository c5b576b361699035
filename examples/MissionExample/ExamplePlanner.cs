/*
 * Plugs the example aircraft into the mission planner: the planner maps each mission phase to a
 * phase data class, shares internal fuel over the tanks, and hands every phase except takeoff and
 * landing to CalcManual. Takeoff and landing are accepted without any computation. The planner
 * builds its summary panel in the constructor and passes itself in. The panel therefore reads the
 * planner's State each time it prints and keeps no data of its own.
 */
using System;
using DCSMP.Applications.MissionPlanner;
using DCSMP.DB.Units;
using DCSMP.Model;

namespace MissionExample
{
    /// <summary>
    /// The plug-in's planner. It has no performance tables, so each leg is checked with
    /// CalcManual; takeoff and landing pass.
    /// </summary>
    public class ExamplePlanner : MissionPlanner
    {
        public ExamplePlanner(string acid) : base(acid)
        {
            SummaryControl = new SummaryPanel(this);
        }

        protected override Type GetPhaseType(MissionPhase phase)
        {
            switch (phase)
            {
                case MissionPhase.GROUND_TO:
                    return typeof(ExampleTakeoff);
                case MissionPhase.LAND:
                    return typeof(ExampleLand);
                // Any phase other than ground takeoff and landing, cruise or not, gets the generic
                // leg type.
                default:
                    return typeof(ExampleLeg);
            }
        }

        /// <summary>
        /// Shares the fuel over the internal tanks in proportion to their capacity.
        /// </summary>
        public override void SetIntFuel(Loadout l, Weight fuel)
        {
            Weight max = l.GetMaxIntFuel();
            // Each tank gets the fuel times its share of the total internal capacity. For example,
            // 3000 lb over a 2000 lb tank and a 1000 lb tank gives 2000 lb and 1000 lb.
            foreach (FuelLoadout tank in l.FuelTanks.Values)
            {
                tank.FuelQty = fuel * (tank.FuelTank.Capacity / max);
            }
        }

        protected override bool AircraftRecalc(int idx)
        {
            MissionPhaseData mpd = State.MissionData[idx];
            // ExampleTakeoff and ExampleLand derive from these types, so this check catches them,
            // and they report success without calculation.
            if (mpd is TakeoffData || mpd is LandData)
            {
                return true;
            }
            return CalcManual(idx);
        }
    }

    /// <summary>
    /// The host's summary panel: prints one line a phase.
    /// </summary>
    public class SummaryPanel : MissionPlannerPanel
    {
        private readonly MissionPlanner planner;

        public SummaryPanel(MissionPlanner planner)
        {
            this.planner = planner;
        }

        public void RebindData()
        {
            // The header uses the same column widths as the data rows below, so the two line up.
            Console.WriteLine("{0,-16} {1,8} {2,8} {3,8} {4,6} {5,6} {6,6}  {7}", "Phase", "GW lb", "Fuel lb",
                "Stores", "DI", "TAS", "Speed", "Notes | errors");
            foreach (MissionPhaseData mpd in planner.State.MissionData)
            {
                // A missing destination TAS prints as 0. Notes and errors are each joined with
                // semicolons and printed on either side of the bar.
                Console.WriteLine("{0,-16} {1,8:0} {2,8:0} {3,8:0} {4,6:0.0} {5,6:0} {6,6}  {7} | {8}",
                    new EnumTypeConverter(typeof(MissionPhase)).ConvertToString(mpd.Phase),
                    mpd.Weights.GW.getInUnit(WeightUnit.lb), mpd.Weights.Fuel.getInUnit(WeightUnit.lb),
                    mpd.Weights.Stores.getInUnit(WeightUnit.lb), mpd.DI,
                    mpd.DestTAS == null ? 0 : mpd.DestTAS.getInUnit(SpeedUnit.kts), mpd.PhaseSpeed,
                    string.Join("; ", mpd.Notes),
                    string.Join("; ", mpd.Errors));
            }
        }
    }
}
