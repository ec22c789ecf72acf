/*
 * Wraps the siege event model that was active before it and forwards every query to it unchanged,
 * except construction progress per hour. For that query, when Helper.IsPlayerSide accepts the side
 * and the EnableSettlement setting is on, the wrapped model's rate is multiplied by
 * SiegeBuildingSpeedMultiplier. Any other side, or the setting turned off, gets the original rate.
 * Failures while reading the settings are logged and fall back to the unmodified rate, so the
 * siege keeps the game's own value.
 */
using System;
using System.Collections.Generic;
using BloodLust.helpers;
using BloodLust.mcm;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.Core;
using SiegeEvent = TaleWorlds.CampaignSystem.Siege.SiegeEvent;


namespace BloodLust.views;

public class BloodlustSiegeEventModel : SiegeEventModel
{
    /// <summary>
    /// Every override dereferences this field, so the constructor must receive a non-null model.
    /// </summary>
    private readonly SiegeEventModel _previousModel;

    public BloodlustSiegeEventModel(SiegeEventModel previousModel)
    {
        _previousModel = previousModel;
    }

    /// <summary>
    /// Pure pass-through, like every other override apart from GetConstructionProgressPerHour: the
    /// wrapped model's result is returned as is.
    /// </summary>
    public override int GetSiegeEngineDestructionCasualties(SiegeEvent siegeEvent, BattleSideEnum side, SiegeEngineType destroyedSiegeEngine)
    {
        return _previousModel.GetSiegeEngineDestructionCasualties(siegeEvent, side, destroyedSiegeEngine);
    }

    public override float GetCasualtyChance(MobileParty siegeParty, SiegeEvent siegeEvent, BattleSideEnum side)
    {
        return _previousModel.GetCasualtyChance(siegeParty, siegeEvent, side);
    }

    public override int GetColleteralDamageCasualties(SiegeEngineType attackerSiegeEngine, MobileParty party)
    {
        return _previousModel.GetColleteralDamageCasualties(attackerSiegeEngine, party);
    }

    public override float GetSiegeEngineHitChance(SiegeEngineType siegeEngineType, BattleSideEnum battleSide, SiegeBombardTargets target, Town town)
    {
        return _previousModel.GetSiegeEngineHitChance(siegeEngineType, battleSide, target, town);
    }

    public override string GetSiegeEngineMapPrefabName(SiegeEngineType siegeEngineType, int wallLevel, BattleSideEnum side)
    {
        return _previousModel.GetSiegeEngineMapPrefabName(siegeEngineType, wallLevel, side);
    }

    public override string GetSiegeEngineMapProjectilePrefabName(SiegeEngineType siegeEngineType)
    {
        return _previousModel.GetSiegeEngineMapProjectilePrefabName(siegeEngineType);
    }

    public override string GetSiegeEngineMapReloadAnimationName(SiegeEngineType siegeEngineType, BattleSideEnum side)
    {
        return _previousModel.GetSiegeEngineMapReloadAnimationName(siegeEngineType, side);
    }

    public override string GetSiegeEngineMapFireAnimationName(SiegeEngineType siegeEngineType, BattleSideEnum side)
    {
        return _previousModel.GetSiegeEngineMapFireAnimationName(siegeEngineType, side);
    }

    public override sbyte GetSiegeEngineMapProjectileBoneIndex(SiegeEngineType siegeEngineType, BattleSideEnum side)
    {
        return _previousModel.GetSiegeEngineMapProjectileBoneIndex(siegeEngineType, side);
    }

    public override float GetSiegeStrategyScore(SiegeEvent siege, BattleSideEnum side, SiegeStrategy strategy)
    {
        return _previousModel.GetSiegeStrategyScore(siege, side, strategy);
    }

    /// <summary>
    /// Example: if the wrapped model gives 2.0 progress per hour and the multiplier is 1.5, an
    /// accepted side builds at 3.0 per hour; a multiplier of 1 changes nothing.
    /// </summary>
    public override float GetConstructionProgressPerHour(SiegeEngineType type, SiegeEvent siegeEvent, ISiegeEventSide side)
    {
        // Computed outside the try so the catch always has the original value to return.
        var previousValue = _previousModel.GetConstructionProgressPerHour(type, siegeEvent, side);

        try
        {
            // Short-circuits: when Helper.IsPlayerSide returns false, BloodLustSettings is not
            // read at all.
            if (!Helper.IsPlayerSide(side) || !BloodLustSettings.Instance.EnableSettlement)
            {
                return previousValue;
            }

            previousValue *= BloodLustSettings.Instance.SiegeBuildingSpeedMultiplier;
        }
        catch (Exception ex)
        {
            // Only the message is logged. Because the multiplication is the last step in the try,
            // any throw leaves previousValue unmultiplied.
            Log.ErrorMessage(ex.Message);
            return previousValue;
        }

        return previousValue;
    }

    public override MobileParty GetEffectiveSiegePartyForSide(SiegeEvent siegeEvent, BattleSideEnum side)
    {
        return _previousModel.GetEffectiveSiegePartyForSide(siegeEvent, side);
    }

    /// <summary>
    /// Available manpower is untouched; the speed change happens only in the per-hour progress
    /// above.
    /// </summary>
    public override float GetAvailableManDayPower(ISiegeEventSide side)
    {
        return _previousModel.GetAvailableManDayPower(side);
    }

    /// <summary>
    /// Engine lists are the wrapped model's sequences, returned without filtering, so the
    /// multiplier never adds or removes engine types.
    /// </summary>
    public override IEnumerable<SiegeEngineType> GetAvailableAttackerRangedSiegeEngines(PartyBase party)
    {
        return _previousModel.GetAvailableAttackerRangedSiegeEngines(party);
    }

    public override IEnumerable<SiegeEngineType> GetAvailableDefenderSiegeEngines(PartyBase party)
    {
        return _previousModel.GetAvailableDefenderSiegeEngines(party);
    }

    public override IEnumerable<SiegeEngineType> GetAvailableAttackerRamSiegeEngines(PartyBase party)
    {
        return _previousModel.GetAvailableAttackerRamSiegeEngines(party);
    }

    public override IEnumerable<SiegeEngineType> GetAvailableAttackerTowerSiegeEngines(PartyBase party)
    {
        return _previousModel.GetAvailableAttackerTowerSiegeEngines(party);
    }

    public override IEnumerable<SiegeEngineType> GetPrebuiltSiegeEnginesOfSettlement(Settlement settlement)
    {
        return _previousModel.GetPrebuiltSiegeEnginesOfSettlement(settlement);
    }

    public override IEnumerable<SiegeEngineType> GetPrebuiltSiegeEnginesOfSiegeCamp(BesiegerCamp camp)
    {
        return _previousModel.GetPrebuiltSiegeEnginesOfSiegeCamp(camp);
    }

    public override float GetSiegeEngineHitPoints(SiegeEvent siegeEvent, SiegeEngineType siegeEngine, BattleSideEnum battleSide)
    {
        return _previousModel.GetSiegeEngineHitPoints(siegeEvent, siegeEngine, battleSide);
    }

    public override int GetRangedSiegeEngineReloadTime(SiegeEvent siegeEvent, BattleSideEnum side,
        SiegeEngineType siegeEngine)
    {
        return _previousModel.GetRangedSiegeEngineReloadTime(siegeEvent, side, siegeEngine);
    }

    public override float GetSiegeEngineDamage(SiegeEvent siegeEvent, BattleSideEnum battleSide,
        SiegeEngineType siegeEngine,
        SiegeBombardTargets target)
    {
        return _previousModel.GetSiegeEngineDamage(siegeEvent, battleSide, siegeEngine, target);
    }

    /// <summary>
    /// Forwarded like the rest; this model adds nothing to sally-out troop choice.
    /// </summary>
    public override FlattenedTroopRoster GetPriorityTroopsForSallyOutAmbush()
    {
        return _previousModel.GetPriorityTroopsForSallyOutAmbush();
    }
}
