/*
 * Holds a daily combat mission entry: its id, its clear count and its wrapped type.
 */
namespace Zenrilin.Model
{
    public class CombatDailyMission
    {
        public short missionId;
        public short clearCount;
        public StructWrapper<CombatDailyMissionType> combatDailyMissionType;
    }
}
