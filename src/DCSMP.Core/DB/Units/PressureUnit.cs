using System.ComponentModel;

namespace DCSMP.DB.Units
{
    /// <summary>
    /// Pressure unit choices; Pressure converts between them.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum PressureUnit
    {
        [Description("inHg")] inHg,
        [Description("hPa")] hPa,
        [Description("mmHg")] mmHg
    }
}
