/*
 * Lists the flight phases a mission can use, each with a display label in its Description. The
 * TypeConverter attribute hands string conversion to EnumTypeConverter.
 */
using System.ComponentModel;

using DCSMP.DB.Units;

namespace DCSMP.Model
{
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum MissionPhase
    {
        [Description("Ground/Takeoff")]     GROUND_TO,
        [Description("Climb (Nav)")]        CLIMB,
        [Description("Cruise")]             CRUISE,
        [Description("Loiter")]             LOITER,
        [Description("Combat")]             COMBAT,
        [Description("Drop/Launch/Jett.")]  DROP,
        [Description("Descend (Nav)")]      DESCEND,
        [Description("AAR")]                AAR,
        [Description("Land/Ground")]        LAND,
        [Description("Manual")]             MANUAL
    }
}
