using System.ComponentModel;

namespace DCSMP.DB.Units
{
    /// <summary>
    /// Weight unit choices; Weight converts between them.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum WeightUnit
    {
        [Description("lb")] lb,
        [Description("kg")] kg
    }
}
