/*
 * Decides whether an attack in a civilian scene or a scripted fight should be ignored. This
 * applies when the victim is a player-clan companion and the attacker is a non-hostile human on a
 * friendly team, or, when either side lacks a team, the player or another clan companion. It
 * returns true to ignore the attack.
 */
using BloodLust.mcm;
using SandBox.Missions.MissionLogics;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;

namespace BloodLust.helpers
{
    internal static class CivilianFriendlyFireProtection
    {
        internal static bool ShouldIgnore(in AttackInformation attack)
        {
            if (!BloodLustSettings.Instance.ProtectClanFromCivilianFriendlyFire)
                return false;

            var mission = Mission.Current;
            // Battles, arenas and tournaments keep normal damage, so protection applies only to
            // other missions.
            if (mission is null
                || mission.IsFieldBattle
                || mission.IsSiegeBattle
                || mission.CombatType == Mission.MissionCombatType.ArenaCombat
                || mission.Mode == MissionMode.Tournament)
                return false;

            // Requires either a civilian visit mission or a mission with a MissionFightHandler
            // behavior.
            if (!MissionHelper.IsCivilianVisitMission(mission)
                && !mission.HasMissionBehavior<MissionFightHandler>())
                return false;

            var attacker = attack.AttackerAgent;
            var victim = attack.VictimAgent;
            if (attacker is null
                || victim is null
                || attacker == victim
                || !attacker.IsHuman
                || !victim.IsHuman
                || !Helper.IsPlayerClanCompanion(victim)
                || attacker.IsEnemyOf(victim))
                return false;

            // Team friendship decides when both sides have teams; otherwise the check falls back
            // to whether the attacker is the player or a clan companion.
            return attacker.Team is not null && victim.Team is not null
                ? attacker.Team.IsFriendOf(victim.Team)
                : attacker.IsPlayerUnit || Helper.IsPlayerClanCompanion(attacker);
        }
    }
}
