using System.ComponentModel;

namespace DCSMP.DB.Units
{
    /// <summary>
    /// Weight unit choices; no value type here converts between them.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum WeightUnit
    {
        [Description("lb")] lb,
        [Description("kg")] kg
    }
}
