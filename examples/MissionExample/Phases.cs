/*
 * Defines the example aircraft's power-setting enum and its phase data classes, which the planner
 * picks per phase. Each class reports PowerSetting as its power-setting type, and the generic leg
 * starts as a cruise phase with a new Meteo.
 */
using System;
using DCSMP.Model;

namespace MissionExample
{
    /// <summary>
    /// The example aircraft's power settings.
    /// </summary>
    public enum PowerSetting
    {
        MIL,
        AB,
        CRUISE
    }

    public class ExampleTakeoff : TakeoffData
    {
        public override Type PowerSettingType
        {
            get { return typeof(PowerSetting); }
        }
    }

    public class ExampleLeg : MissionPhaseData
    {
        public ExampleLeg() : base(MissionPhase.CRUISE, new Meteo())
        {
        }

        public override Type PowerSettingType
        {
            get { return typeof(PowerSetting); }
        }
    }

    public class ExampleLand : LandData
    {
        public override Type PowerSettingType
        {
            get { return typeof(PowerSetting); }
        }
    }
}
