/*
 * Declares the aircraft plugin contract: a read-only AircraftName and an Init call.
 */
namespace DCSMP.DB
{
    public interface IAircraftPlugin
    {
        string AircraftName { get; }
        void Init();
    }
}
