/*
 * Wraps the previous party healing model and passes every call through, changing two results.
 * Survival chance for enemy heroes shrinks as the main hero's kill count grows, subject to
 * settings switches and a cap. Daily hero healing is adjusted by MissionHelper after the previous
 * model computes it.
 */
using BloodLust.helpers;
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using BloodLustConfig = BloodLust.mcm.BloodLustSettings;

namespace Bloodlust.Models;

public class BloodlustPartyHealingModel : PartyHealingModel
{
    private readonly PartyHealingModel _previousModel;

    public BloodlustPartyHealingModel(PartyHealingModel previousModel)
    {
        _previousModel = previousModel;
    }

    public override float GetSurgeryChance(PartyBase party)
    {
        return _previousModel.GetSurgeryChance(party);
    }

    public override float GetSurvivalChance(PartyBase party, CharacterObject character, DamageTypes damageType, bool canDamageKillEvenIfBlunt,
        PartyBase enemyParty = null)
    {
        float res = _previousModel.GetSurvivalChance(party, character, damageType, canDamageKillEvenIfBlunt, enemyParty);
        
        // Only heroes in a known party are affected, and only while the enemy-hero death option is
        // on.
        if(!BloodLustConfig.Instance.EnableEnemyHeroDead || !character.IsHero || party == null)
            return res;

        bool isEnemy = Helper.IsEnemy(character.HeroObject);
        // A hero qualifies when IsFemale equals the female setting or differs from the male
        // setting.
        bool isChangeThisGender = (character.IsFemale == BloodLustConfig.Instance.EnemyHeroDeadApplyFemale) ||
                                  (character.IsFemale == !BloodLustConfig.Instance.EnemyHeroDeadApplyMale);
        // A zero kill requirement skips the reduction, which also keeps the division below from
        // running on zero.
        if (isEnemy && BloodLustConfig.Instance.EnemyHeroDeadNeedKill != 0 && isChangeThisGender)
        {
            int killCount = MissionHelper.GetKillCountForHero(Hero.MainHero);
            float killRate = killCount / BloodLustConfig.Instance.EnemyHeroDeadNeedKill * 0.01f;
            float limitRate = (BloodLustConfig.Instance.HeroDeadRateLimit / 100f);
            // The reduction is capped at HeroDeadRateLimit percent and floored so survival never
            // turns negative; with a kill rate of 0.5 and a limit of 30, survival is multiplied by
            // 0.7.
            res = Math.Max(0, 1 - Math.Min(limitRate, killRate)) * res;
        }
        
        return res;
    }

    public override int GetSkillXpFromHealingTroop(PartyBase party)
    {
        return _previousModel.GetSkillXpFromHealingTroop(party);
    }

    public override ExplainedNumber GetDailyHealingForRegulars(PartyBase partyBase, bool isPrisoner, bool includeDescriptions = false)
    {
        return _previousModel.GetDailyHealingForRegulars(partyBase, isPrisoner, includeDescriptions);
    }

    public override ExplainedNumber GetDailyHealingHpForHeroes(PartyBase partyBase, bool isPrisoners, bool includeDescriptions = false)
    {
        var res = _previousModel.GetDailyHealingHpForHeroes(partyBase, isPrisoners, includeDescriptions);
        
        // The adjustment is applied in place through ref, after the previous model's value is
        // computed.
        MissionHelper.AddResultHealingStatus(partyBase, ref res);
        
        return res;
    }

    public override ExplainedNumber GetBattleEndHealingAmount(PartyBase partyBase, Hero hero)
    {
        return _previousModel.GetBattleEndHealingAmount(partyBase, hero);
    }

    public override int GetHeroesEffectedHealingAmount(Hero hero, float healingRate)
    {
        return _previousModel.GetHeroesEffectedHealingAmount(hero, healingRate);
    }

    public override float GetSiegeBombardmentHitSurgeryChance(PartyBase party)
    {
        return _previousModel.GetSiegeBombardmentHitSurgeryChance(party);
    }
}
