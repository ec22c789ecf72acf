/*
 * Replaces the campaign's character development rules with curves and caps read from
 * BloodLustSettings. Only the learning rate below the skill cap is handed to the model it wraps.
 * The constructor builds two lookup tables. The first holds the cumulative skill totals needed for
 * each character level and is rebuilt lazily whenever the level settings change. The second holds
 * the XP threshold for each skill level and is built once. Level-up and skill-gain queries read
 * those tables, while the learning limit, trait thresholds and the focus and attribute picks for
 * automatic allocation are computed directly from the hero's current values.
 */
using System;
using System.Linq;
using BloodLust.helpers;
using BloodLust.mcm;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Extensions;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.TwoDimension;

namespace Bloodlust.Models;

public class BloodlustDevelopmentModel : CharacterDevelopmentModel
{
    /// <summary>
    /// Read once when the type is first used, so it fixes the size of the skill XP table and the
    /// cap used by the skill methods; a later change to SkillLimit only reaches
    /// GetEffectiveSkillLimit, which clamps to this value.
    /// </summary>
    private static readonly int MaxSkillLevels = BloodLustSettings.Instance.SkillLimit;
    private readonly CharacterDevelopmentModel _previousModel;
    /// <summary>
    /// Settings the level table was last built from; each SkillsRequiredForLevel call compares
    /// against these to decide whether to rebuild.
    /// </summary>
    private int _cachedLevelLimit;
    private int _cachedLevelXpCurveBase;
    private int _cachedLevelXpCurveDivisor;

    private static readonly TextObject _attributeEffectText =
        new("{=jlrvzwFb}Attribute Effect");

    private static readonly TextObject _skillFocusText = new("{=MRktqZwu}Skill Focus");

    private static readonly TextObject _overLimitText =
        new("{=bcA7ZuyO}Learning Limit Exceeded");

    public BloodlustDevelopmentModel(CharacterDevelopmentModel previousModel)
    {
        _previousModel = previousModel;
        InitializeSkillsRequiredForLevel();
        InitializeXpRequiredForSkillLevel();
    }

    private int[] _skillsRequiredForLevel = Array.Empty<int>();

    /// <summary>
    /// Entry n-1 holds the XP needed to reach skill level n; the size is fixed from MaxSkillLevels
    /// when the instance is created.
    /// </summary>
    private readonly int[] _xpRequiredForSkillLevel = new int[MaxSkillLevels + 1];

    /// <summary>
    /// Builds levelLimit+1 cumulative totals where each step grows by the base plus a fraction of
    /// the previous step, so the curve steepens faster as the divisor shrinks. With base 100 and
    /// divisor 10: level 0 is 0, level 1 is 1, level 2 is 101; the step becomes 100+100+10=210 so
    /// level 3 is 311, then 331 so level 4 is 642.
    /// </summary>
    public void InitializeSkillsRequiredForLevel()
    {
        // LevelLimit below 1 is raised to 1 so levels 0 and 1 always exist, and a divisor of zero
        // or less becomes 1 so the step update never divides by zero.
        var levelLimit = Math.Max(1, BloodLustSettings.Instance.LevelLimit);
        var levelXpCurveBase = BloodLustSettings.Instance.LevelXpCurveBase;
        var levelXpCurveDivisor = BloodLustSettings.Instance.LevelXpCurveDivisor;
        if (levelXpCurveDivisor <= 0)
        {
            levelXpCurveDivisor = 1;
        }

        var skillsRequiredForLevel = new int[levelLimit + 1];
        // Sums run in long and are clamped to int.MaxValue, so a steep curve saturates instead of
        // wrapping negative.
        var xpStep = (long)levelXpCurveBase;
        var requiredXp = 1L;

        skillsRequiredForLevel[0] = 0;
        if (skillsRequiredForLevel.Length > 1)
        {
            skillsRequiredForLevel[1] = 1;
        }

        for (var level = 2; level < skillsRequiredForLevel.Length; level++)
        {
            requiredXp += xpStep;
            skillsRequiredForLevel[level] = requiredXp > int.MaxValue ? int.MaxValue : (int)requiredXp;

            xpStep += levelXpCurveBase + xpStep / levelXpCurveDivisor;
            if (xpStep > int.MaxValue)
            {
                xpStep = int.MaxValue;
            }
        }

        // The divisor is cached after clamping, matching the clamp in
        // EnsureSkillsRequiredForLevelAreCurrent so unchanged settings compare equal and do not
        // trigger a rebuild.
        _skillsRequiredForLevel = skillsRequiredForLevel;
        _cachedLevelLimit = levelLimit;
        _cachedLevelXpCurveBase = levelXpCurveBase;
        _cachedLevelXpCurveDivisor = levelXpCurveDivisor;
    }

    /// <summary>
    /// Re-reads the settings with the same clamps as the builder and rebuilds only when one of the
    /// three values differs, so settings changes take effect on the next level query.
    /// </summary>
    private void EnsureSkillsRequiredForLevelAreCurrent()
    {
        var settings = BloodLustSettings.Instance;
        var levelLimit = Math.Max(1, settings.LevelLimit);
        var levelXpCurveDivisor = Math.Max(1, settings.LevelXpCurveDivisor);

        if (_cachedLevelLimit != levelLimit ||
            _cachedLevelXpCurveBase != settings.LevelXpCurveBase ||
            _cachedLevelXpCurveDivisor != levelXpCurveDivisor)
        {
            InitializeSkillsRequiredForLevel();
        }
    }

    /// <summary>
    /// Step starts at 30 and grows by 10 plus the index, giving thresholds 30, then 30+41=71, then
    /// 71+53=124. In fast acceleration mode every entry is scaled to 30 percent and truncated, so
    /// 71 becomes 21.
    /// </summary>
    public void InitializeXpRequiredForSkillLevel()
    {
        // With a cap of zero or less there are no thresholds to fill.
        if (MaxSkillLevels <= 0)
        {
            return;
        }

        long xpStep = 30;
        _xpRequiredForSkillLevel[0] = (int)xpStep;
        for (var i = 1; i < MaxSkillLevels; i++)
        {
            xpStep += 10 + i;
            var nextXp = _xpRequiredForSkillLevel[i - 1] + xpStep;
            _xpRequiredForSkillLevel[i] = nextXp > int.MaxValue ? int.MaxValue : (int)nextXp;
        }

        // Reads Campaign.Current, so the model has to be constructed while a campaign is loaded.
        if (Campaign.Current.Options.AccelerationMode == GameAccelerationMode.Fast)
        {
            for (var j = 0; j < _xpRequiredForSkillLevel.Length; j++)
            {
                _xpRequiredForSkillLevel[j] = (int)(_xpRequiredForSkillLevel[j] * 0.3f);
            }
        }
    }

    public override int MaxFocusPerSkill => BloodLustSettings.Instance.FocusLimit;

    public override int MaxAttribute => BloodLustSettings.Instance.AttributeLimit;

    public override int GetMaxSkillPoint()
    {
        return int.MaxValue;
    }

    public override int AttributePointsAtStart => BloodLustSettings.Instance.AttributePointsAtStart;

    public override int LevelsPerAttributePoint => BloodLustSettings.Instance.LevelsPerAttributePoint;

    public override int FocusPointsPerLevel => BloodLustSettings.Instance.FocusPointsPerLevel;

    public override int FocusPointsAtStart => BloodLustSettings.Instance.FocusPointsAtStart;

    public override int MaxSkillRequiredForEpicPerkBonus => 250;

    public override int MinSkillRequiredForEpicPerkBonus => 200;

    /// <summary>
    /// Levels above the cached limit return int.MaxValue, which no skill total reaches, so heroes
    /// stop levelling at LevelLimit; negative levels need nothing.
    /// </summary>
    public override int SkillsRequiredForLevel(int level)
    {
        EnsureSkillsRequiredForLevelAreCurrent();

        if (level < 0)
        {
            return 0;
        }

        if (level > _cachedLevelLimit)
        {
            return GetMaxSkillPoint();
        }

        return _skillsRequiredForLevel[level];
    }

    /// <summary>
    /// Skill levels above the cap reuse the cap's threshold and level 0 or below needs no XP; level
    /// 1 reads entry 0, which is 30 before any scaling.
    /// </summary>
    public override int GetXpRequiredForSkillLevel(int skillLevel)
    {
        if (skillLevel > MaxSkillLevels)
        {
            skillLevel = MaxSkillLevels;
        }

        if (skillLevel > 0)
        {
            return _xpRequiredForSkillLevel[skillLevel - 1];
        }

        return 0;
    }

    /// <summary>
    /// Counts how many consecutive levels above the hero's current value the accumulated XP already
    /// covers, stopping at the first unmet threshold or one below the cap. From skill 0 with 80 XP:
    /// 80 meets 30 and 71 but not 124, so the change is 2.
    /// </summary>
    public override int GetSkillLevelChange(Hero hero, SkillObject skill, float skillXp)
    {
        var result = 0;
        var skillValue = hero.GetSkillValue(skill);
        for (var i = 0; i < MaxSkillLevels - skillValue; i++)
        {
            var level = skillValue + i;
            if (level < MaxSkillLevels - 1 && skillXp >= GetXpRequiredForSkillLevel(level + 1))
            {
                result++;
            }
            else
            {
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// XP between the threshold just above the current level and the one skillLevelChange levels
    /// higher; a change of 0 gives 0.
    /// </summary>
    public override int GetXpAmountForSkillLevelChange(Hero hero, SkillObject skill, int skillLevelChange)
    {
        var level = hero.GetSkillValue(skill);
        return GetXpRequiredForSkillLevel(level + skillLevelChange + 1) - GetXpRequiredForSkillLevel(level + 1);
    }

    /// <summary>
    /// XP is first clamped to a band set by the trait's range: 6000 on a side the trait reaches 2,
    /// 2500 where it reaches 1, and 0 on a side it cannot go. Levels then step at 1000 and 4000
    /// either way and are clamped back into the trait's range. A trait from -1 to 1 given 5000 XP
    /// clamps to 2500 and reads as level 1.
    /// </summary>
    public override void GetTraitLevelForTraitXp(Hero hero, TraitObject trait, int xpValue, out int traitLevel,
        out int clampedTraitXp)
    {
        var minXp = trait.MinValue < -1 ? -6000 : trait.MinValue == -1 ? -2500 : 0;
        var maxXp = trait.MaxValue > 1 ? 6000 : trait.MaxValue == 1 ? 2500 : 0;
        clampedTraitXp = Mathf.Clamp(xpValue, minXp, maxXp);
        if (clampedTraitXp <= -4000)
        {
            traitLevel = -2;
        }
        else if (clampedTraitXp <= -1000)
        {
            traitLevel = -1;
        }
        else if (clampedTraitXp < 1000)
        {
            traitLevel = 0;
        }
        else if (clampedTraitXp < 4000)
        {
            traitLevel = 1;
        }
        else
        {
            traitLevel = 2;
        }

        traitLevel = Mathf.Clamp(traitLevel, trait.MinValue, trait.MaxValue);
    }

    /// <summary>
    /// Mirrors the thresholds of GetTraitLevelForTraitXp; the trait argument is not consulted and
    /// every level above 1 maps to 4000.
    /// </summary>
    public override int GetTraitXpRequiredForTraitLevel(TraitObject trait, int traitLevel)
    {
        switch (traitLevel)
        {
            case <= -2: return -4000;
            case -1: return -1000;
            case 0: return 0;
            case 1: return 1000;
            default: return 4000;
        }
    }

    /// <summary>
    /// The limit is 10 per average attribute point above 1 plus 30 per focus point, never negative.
    /// With attributes 5 and 3 and focus 2, the average 4 gives 30, focus gives 60, so the limit is
    /// 90.
    /// </summary>
    public override ExplainedNumber CalculateLearningLimit(
        IReadOnlyPropertyOwner<CharacterAttribute> characterAttributes,
        int focusValue, SkillObject skill, bool includeDescriptions = false)
    {
        var result = new ExplainedNumber(0f, includeDescriptions);
        var attributeSum = skill.Attributes.Aggregate(0f,
            (current, characterAttribute) =>
                current + characterAttributes.GetPropertyValue(characterAttribute));
        var averageAttribute = attributeSum / skill.Attributes.Length;
        result.Add(Math.Max(0f, (averageAttribute - 1f) * 10f), _attributeEffectText);
        result.Add(focusValue * 30f, _skillFocusText);
        result.LimitMin(0f);
        return result;
    }

    public override ExplainedNumber CalculateLearningRate(
        IReadOnlyPropertyOwner<CharacterAttribute> characterAttributes, int focusValue, int skillValue,
        SkillObject skill, bool includeDescriptions = false)
    {
        // At or above the effective skill cap learning stops entirely; below it the wrapped
        // model's rate is used, floored at zero.
        if (skillValue >= GetEffectiveSkillLimit())
        {
            return new ExplainedNumber(0f, includeDescriptions);
        }

        var result = _previousModel.CalculateLearningRate(characterAttributes, focusValue, skillValue, skill,
            includeDescriptions);
        result.LimitMin(0f);
        return result;
    }

    /// <summary>
    /// Uses the current SkillLimit setting, falling back to MaxSkillLevels when it is zero or less,
    /// then clamps it between 1 and MaxSkillLevels.
    /// </summary>
    private static int GetEffectiveSkillLimit()
    {
        var configuredLimit = BloodLustSettings.Instance.SkillLimit;
        if (configuredLimit <= 0)
        {
            configuredLimit = MaxSkillLevels;
        }

        return Math.Max(1, Math.Min(configuredLimit, MaxSkillLevels));
    }

    /// <summary>
    /// Among skills that can still take focus, picks the one whose value exceeds its learning limit
    /// by the most, or falls short by the least; ties keep the first in Skills.All. Returns null
    /// when allocation is held back or no skill qualifies.
    /// </summary>
    public override SkillObject GetNextSkillToAddFocus(Hero hero)
    {
        if (KeepPlayerClanPointsUnspent(hero, BloodLustSettings.Instance.AutoAllocateFocus))
        {
            return null;
        }

        SkillObject result = null;
        var bestScore = float.MinValue;
        foreach (var skill in Skills.All)
        {
            if (!hero.HeroDeveloper.CanAddFocusToSkill(skill))
            {
                continue;
            }

            var focus = hero.HeroDeveloper.GetFocus(skill);
            var learningLimit = CalculateLearningLimit(hero.CharacterAttributes, focus, skill).ResultNumber;
            var score = hero.GetSkillValue(skill) - learningLimit;
            if (!(score > bestScore))
            {
                continue;
            }

            bestScore = score;
            result = skill;
        }

        return result;
    }

    /// <summary>
    /// Returns null when allocation is held back or every attribute is at MaxAttribute. An
    /// attribute at 0 scores float.MaxValue and so is picked before any other.
    /// </summary>
    public override CharacterAttribute GetNextAttributeToUpgrade(Hero hero)
    {
        if (KeepPlayerClanPointsUnspent(hero, BloodLustSettings.Instance.AutoAllocateAttribute))
        {
            return null;
        }

        CharacterAttribute result = null;
        var bestScore = float.MinValue;
        foreach (var attribute in Attributes.All)
        {
            var attributeValue = hero.GetAttributeValue(attribute);
            if (attributeValue >= MaxAttribute)
            {
                continue;
            }

            float score;
            if (attributeValue == 0)
            {
                score = float.MaxValue;
            }
            else
            {
                // Each skill tied to the attribute contributes 75 plus its value minus its
                // learning limit, floored at zero, so skills near or past their limit favour
                // raising the attribute.
                var skillScoreSum = 0f;
                var attributeSkills = Skills.All.Where(s => s.Attributes.Contains(attribute)).ToList();
                foreach (var skill in attributeSkills)
                {
                    var learningLimit = CalculateLearningLimit(hero.CharacterAttributes,
                        hero.HeroDeveloper.GetFocus(skill), skill).ResultNumber;
                    skillScoreSum += MathF.Max(0f, 75 + hero.GetSkillValue(skill) - learningLimit);
                }

                var averageSkillScore = skillScoreSum / attributeSkills.Count;
                var highestOtherAttribute = 1;
                foreach (var otherAttribute in Attributes.All)
                {
                    if (otherAttribute != attribute)
                    {
                        var otherAttributeValue = hero.GetAttributeValue(otherAttribute);
                        if (highestOtherAttribute < otherAttributeValue)
                        {
                            highestOtherAttribute = otherAttributeValue;
                        }
                    }
                }

                // Attributes lagging the strongest other one are favoured: an attribute at 4 with
                // another at 9 scales its average by sqrt(9/4)=1.5. The other-attribute maximum
                // starts at 1.
                var scale = MathF.Sqrt(highestOtherAttribute / (float)attributeValue);
                score = averageSkillScore * scale;
            }

            if (!(score > bestScore))
            {
                continue;
            }

            bestScore = score;
            result = attribute;
        }

        return result;
    }

    /// <summary>
    /// True, holding points back, only for heroes Helper.IsPlayerClanCompanion accepts, and then
    /// when the master auto-allocate switch or the given per-kind switch is off, or the hero is the
    /// main hero and AutoAllocatePlayer is off. Every other hero allocates.
    /// </summary>
    private static bool KeepPlayerClanPointsUnspent(Hero hero, bool allocationEnabled)
    {
        if (!Helper.IsPlayerClanCompanion(hero))
        {
            return false;
        }

        var settings = BloodLustSettings.Instance;
        return !settings.EnableAutoAllocate || !allocationEnabled ||
               (hero == Hero.MainHero && !settings.AutoAllocatePlayer);
    }

    /// <summary>
    /// When an alternative perk exists, each of the two is taken with an even chance; otherwise the
    /// offered perk is returned.
    /// </summary>
    public override PerkObject GetNextPerkToChoose(Hero hero, PerkObject perk)
    {
        if (perk.AlternativePerk != null && MBRandom.RandomFloat < 0.5f)
        {
            return perk.AlternativePerk;
        }
        return perk;
    }
}
