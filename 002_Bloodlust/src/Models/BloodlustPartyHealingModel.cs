/*
 * Wraps the healing model and passes every call through, changing two results: an enemy hero's
 * survival chance is cut by an amount that grows with the main hero's kill count, and heroes'
 * daily healing is adjusted by MissionHelper.AddResultHealingStatus on the wrapped result.
 */
using System;
using BloodLust.helpers;
using BloodLust.mcm;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;

namespace Bloodlust.Models;

public class BloodlustPartyHealingModel(PartyHealingModel previousModel) : PartyHealingModel
{
    private readonly PartyHealingModel _previousModel = previousModel;

    public override float GetSurgeryChance(PartyBase party)
    {
        return _previousModel.GetSurgeryChance(party);
    }

    public override float GetSurvivalChance(PartyBase party, CharacterObject character, DamageTypes damageType,
        bool canDamageKillEvenIfBlunt, PartyBase enemyParty = null)
    {
        // The wrapped chance is computed first so it can be returned unchanged when the setting is
        // off, the character is not a hero, or there is no party.
        var result = _previousModel.GetSurvivalChance(party, character, damageType, canDamageKillEvenIfBlunt,
            enemyParty);
        if (!BloodLustSettings.Instance.EnableEnemyHeroDead || !character.IsHero || party == null)
        {
            return result;
        }

        var isEnemy = Helper.IsEnemy(character.HeroObject);
        var matchesFemaleSetting = character.IsFemale == BloodLustSettings.Instance.EnemyHeroDeadApplyFemale;
        var matchesMaleSetting = character.IsFemale == !BloodLustSettings.Instance.EnemyHeroDeadApplyMale;
        // A zero kill requirement disables the cut, which also keeps zero from being used as the
        // divisor below.
        if (isEnemy && BloodLustSettings.Instance.EnemyHeroDeadNeedKill != 0 && (matchesFemaleSetting || matchesMaleSetting))
        {
            var killCountForHero = MissionHelper.GetKillCountForHero(Hero.MainHero);
            // The cut is killRate capped at HeroDeadRateLimit percent: with a limit of 50, a
            // killRate of 0.3 multiplies the chance by 0.7 and any killRate above 0.5 multiplies
            // it by 0.5. The factor is floored at zero.
            var killRate = killCountForHero / BloodLustSettings.Instance.EnemyHeroDeadNeedKill * 0.01f;
            var limitRate = BloodLustSettings.Instance.HeroDeadRateLimit / 100f;
            result = Math.Max(0f, 1f - Math.Min(limitRate, killRate)) * result;
        }

        return result;
    }

    public override int GetSkillXpFromHealingTroop(PartyBase party)
    {
        return _previousModel.GetSkillXpFromHealingTroop(party);
    }

    public override ExplainedNumber GetDailyHealingForRegulars(PartyBase partyBase, bool isPrisoner,
        bool includeDescriptions = false)
    {
        return _previousModel.GetDailyHealingForRegulars(partyBase, isPrisoner, includeDescriptions);
    }

    public override ExplainedNumber GetDailyHealingHpForHeroes(PartyBase partyBase, bool isPrisoners,
        bool includeDescriptions = false)
    {
        var result = _previousModel.GetDailyHealingHpForHeroes(partyBase, isPrisoners, includeDescriptions);
        MissionHelper.AddResultHealingStatus(partyBase, ref result);
        return result;
    }

    public override ExplainedNumber GetBattleEndHealingAmount(PartyBase partyBase, Hero hero)
    {
        return _previousModel.GetBattleEndHealingAmount(partyBase, hero);
    }

    public override float GetSiegeBombardmentHitSurgeryChance(PartyBase party)
    {
        return _previousModel.GetSiegeBombardmentHitSurgeryChance(party);
    }
}
