// Stand-in for the game host's API (TaleWorlds.CampaignSystem.ComponentInterfaces / GameComponents): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.Core;
using SiegeEvent = TaleWorlds.CampaignSystem.Siege.SiegeEvent;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract partial class SiegeEventModel : GameModel
    {
        public abstract int GetSiegeEngineDestructionCasualties(SiegeEvent siegeEvent, BattleSideEnum side, SiegeEngineType destroyedSiegeEngine);

        public abstract float GetCasualtyChance(MobileParty siegeParty, SiegeEvent siegeEvent, BattleSideEnum side);

        public abstract int GetColleteralDamageCasualties(SiegeEngineType attackerSiegeEngine, MobileParty party);

        public abstract float GetSiegeEngineHitChance(SiegeEngineType siegeEngineType, BattleSideEnum battleSide, SiegeBombardTargets target, Town town);

        public abstract string GetSiegeEngineMapPrefabName(SiegeEngineType siegeEngineType, int wallLevel, BattleSideEnum side);

        public abstract string GetSiegeEngineMapProjectilePrefabName(SiegeEngineType siegeEngineType);

        public abstract string GetSiegeEngineMapReloadAnimationName(SiegeEngineType siegeEngineType, BattleSideEnum side);

        public abstract string GetSiegeEngineMapFireAnimationName(SiegeEngineType siegeEngineType, BattleSideEnum side);

        public abstract sbyte GetSiegeEngineMapProjectileBoneIndex(SiegeEngineType siegeEngineType, BattleSideEnum side);

        public abstract float GetSiegeStrategyScore(SiegeEvent siege, BattleSideEnum side, SiegeStrategy strategy);

        public abstract float GetConstructionProgressPerHour(SiegeEngineType type, SiegeEvent siegeEvent, ISiegeEventSide side);

        public abstract MobileParty GetEffectiveSiegePartyForSide(SiegeEvent siegeEvent, BattleSideEnum side);

        public abstract float GetAvailableManDayPower(ISiegeEventSide side);

        public abstract IEnumerable<SiegeEngineType> GetAvailableAttackerRangedSiegeEngines(PartyBase party);

        public abstract IEnumerable<SiegeEngineType> GetAvailableDefenderSiegeEngines(PartyBase party);

        public abstract IEnumerable<SiegeEngineType> GetAvailableAttackerRamSiegeEngines(PartyBase party);

        public abstract IEnumerable<SiegeEngineType> GetAvailableAttackerTowerSiegeEngines(PartyBase party);

        public abstract IEnumerable<SiegeEngineType> GetPrebuiltSiegeEnginesOfSettlement(Settlement settlement);

        public abstract IEnumerable<SiegeEngineType> GetPrebuiltSiegeEnginesOfSiegeCamp(BesiegerCamp camp);

        public abstract float GetSiegeEngineHitPoints(SiegeEvent siegeEvent, SiegeEngineType siegeEngine, BattleSideEnum battleSide);

        public abstract int GetRangedSiegeEngineReloadTime(SiegeEvent siegeEvent, BattleSideEnum side, SiegeEngineType siegeEngine);

        public abstract float GetSiegeEngineDamage(SiegeEvent siegeEvent, BattleSideEnum battleSide, SiegeEngineType siegeEngine, SiegeBombardTargets target);

        public abstract FlattenedTroopRoster GetPriorityTroopsForSallyOutAmbush();
    }
}

namespace TaleWorlds.CampaignSystem.GameComponents
{
    using TaleWorlds.CampaignSystem.ComponentInterfaces;

    // Plain default: construction progress grows with the man-days the side can put in; engines have fixed stats.
    public partial class DefaultSiegeEventModel : SiegeEventModel
    {
        public const float ManDaysPerFullConstruction = 1000f;

        public override int GetSiegeEngineDestructionCasualties(SiegeEvent siegeEvent, BattleSideEnum side, SiegeEngineType destroyedSiegeEngine)
        {
            return 2;
        }

        public override float GetCasualtyChance(MobileParty siegeParty, SiegeEvent siegeEvent, BattleSideEnum side)
        {
            return 0.1f;
        }

        public override int GetColleteralDamageCasualties(SiegeEngineType attackerSiegeEngine, MobileParty party)
        {
            return 1;
        }

        public override float GetSiegeEngineHitChance(SiegeEngineType siegeEngineType, BattleSideEnum battleSide, SiegeBombardTargets target, Town town)
        {
            return 0.5f;
        }

        public override string GetSiegeEngineMapPrefabName(SiegeEngineType siegeEngineType, int wallLevel, BattleSideEnum side)
        {
            return "siege_engine_" + side.ToString().ToLowerInvariant() + "_l" + wallLevel;
        }

        public override string GetSiegeEngineMapProjectilePrefabName(SiegeEngineType siegeEngineType)
        {
            return "siege_engine_projectile";
        }

        public override string GetSiegeEngineMapReloadAnimationName(SiegeEngineType siegeEngineType, BattleSideEnum side)
        {
            return "siege_engine_reload_" + side.ToString().ToLowerInvariant();
        }

        public override string GetSiegeEngineMapFireAnimationName(SiegeEngineType siegeEngineType, BattleSideEnum side)
        {
            return "siege_engine_fire_" + side.ToString().ToLowerInvariant();
        }

        public override sbyte GetSiegeEngineMapProjectileBoneIndex(SiegeEngineType siegeEngineType, BattleSideEnum side)
        {
            return 0;
        }

        public override float GetSiegeStrategyScore(SiegeEvent siege, BattleSideEnum side, SiegeStrategy strategy)
        {
            return 1f;
        }

        // Share of one engine built per hour: the side's man-days over the man-days a full build takes, per hour.
        public override float GetConstructionProgressPerHour(SiegeEngineType type, SiegeEvent siegeEvent, ISiegeEventSide side)
        {
            return GetAvailableManDayPower(side) / ManDaysPerFullConstruction / 24f;
        }

        public override MobileParty GetEffectiveSiegePartyForSide(SiegeEvent siegeEvent, BattleSideEnum side)
        {
            // Always null in this stub, while the game returns the party that leads that side of
            // the siege.
            return null;
        }

        // Healthy and wounded men of every party on the side.
        public override float GetAvailableManDayPower(ISiegeEventSide side)
        {
            var parties = side?.GetInvolvedPartiesForEventType(MapEvent.BattleTypes.Siege);
            if (parties == null)
            {
                return 0f;
            }

            int men = 0;
            foreach (var party in parties)
            {
                if (party?.MemberRoster == null)
                {
                    continue;
                }

                foreach (var element in party.MemberRoster.GetTroopRoster())
                {
                    men += Math.Max(0, element.Number);
                }
            }

            return men;
        }

        public override IEnumerable<SiegeEngineType> GetAvailableAttackerRangedSiegeEngines(PartyBase party)
        {
            // Every engine list is empty in this stub, so no side is offered engines to build or
            // has prebuilt ones; the game's model offers engines to each side.
            return Enumerable.Empty<SiegeEngineType>();
        }

        public override IEnumerable<SiegeEngineType> GetAvailableDefenderSiegeEngines(PartyBase party)
        {
            return Enumerable.Empty<SiegeEngineType>();
        }

        public override IEnumerable<SiegeEngineType> GetAvailableAttackerRamSiegeEngines(PartyBase party)
        {
            return Enumerable.Empty<SiegeEngineType>();
        }

        public override IEnumerable<SiegeEngineType> GetAvailableAttackerTowerSiegeEngines(PartyBase party)
        {
            return Enumerable.Empty<SiegeEngineType>();
        }

        public override IEnumerable<SiegeEngineType> GetPrebuiltSiegeEnginesOfSettlement(Settlement settlement)
        {
            return Enumerable.Empty<SiegeEngineType>();
        }

        public override IEnumerable<SiegeEngineType> GetPrebuiltSiegeEnginesOfSiegeCamp(BesiegerCamp camp)
        {
            return Enumerable.Empty<SiegeEngineType>();
        }

        public override float GetSiegeEngineHitPoints(SiegeEvent siegeEvent, SiegeEngineType siegeEngine, BattleSideEnum battleSide)
        {
            // Every engine gets the same hit points here, whereas the game's engines differ by
            // type.
            return 100f;
        }

        public override int GetRangedSiegeEngineReloadTime(SiegeEvent siegeEvent, BattleSideEnum side, SiegeEngineType siegeEngine)
        {
            return 10;
        }

        public override float GetSiegeEngineDamage(SiegeEvent siegeEvent, BattleSideEnum battleSide, SiegeEngineType siegeEngine, SiegeBombardTargets target)
        {
            return 10f;
        }

        public override FlattenedTroopRoster GetPriorityTroopsForSallyOutAmbush()
        {
            return new FlattenedTroopRoster();
        }
    }
}
