/*
 * Declares two interfaces: one takes MissionPhaseData updates, the other asks a panel to rebind
 * its data.
 */
namespace DCSMP.Applications.MissionPlanner
{
    public interface IMPDebug
    {
        void UpdateMissionPhase(DCSMP.Model.MissionPhaseData mpd);
    }

    public interface MissionPlannerPanel
    {
        void RebindData();
    }
}
