/*
 * Replaces the campaign's character development rules with values from the mod's settings, and
 * keeps the previous model only to compute learning rates. Two lookup tables drive progress. One
 * holds the cumulative skill total needed for each character level; it is rebuilt on lookup
 * whenever the level-limit or curve settings change. The other holds per-skill-level xp
 * thresholds; it is built once at construction and read through GetXpRequiredForSkillLevel by the
 * skill-level methods. CalculateLearningLimit feeds the automatic focus and attribute choices for
 * heroes.
 */
using BloodLust.choice.process;
using BloodLust.constants;
using BloodLust.mcm;
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// Settings values the level table was last built from; each SkillsRequiredForLevel call
    /// compares them against current settings to detect changes.
    /// </summary>
    private int _cachedLevelLimit;
    private int _cachedLevelXpCurveBase;
    private int _cachedLevelXpCurveDivisor;
    /// <summary>
    /// Engine model this one replaces; only CalculateLearningRate delegates to it.
    /// </summary>
    private readonly CharacterDevelopmentModel _previousModel;
    /// <summary>
    /// Index is character level, value the cumulative skill total needed; length is the level limit
    /// plus one.
    /// </summary>
    private int[] _skillsRequiredForLevel = [];
    /// <summary>
    /// Sized once from the static skill limit; entry i holds the xp threshold returned for skill
    /// level i + 1.
    /// </summary>
    private readonly int[] _xpRequiredForSkillLevel = new int[MaxSkillLevels + 1];
    
    public BloodlustDevelopmentModel(CharacterDevelopmentModel previousModel)
    {
        _previousModel = previousModel;
        InitializeSkillsRequiredForLevel();
        // Reads Campaign.Current.Options, so Campaign.Current is expected to be set when the model
        // is constructed.
        InitializeXpRequiredForSkillLevel();
    }

    public void InitializeSkillsRequiredForLevel()
    {
        // A limit below 1 and a non-positive divisor are both raised to 1, the same normalisation
        // EnsureSkillsRequiredForLevelAreCurrent applies before comparing.
        int levelLimit = Math.Max(1, BloodLustSettings.Instance.LevelLimit);
        int levelXpCurveBase = BloodLustSettings.Instance.LevelXpCurveBase;
        int levelXpCurveDivisor = BloodLustSettings.Instance.LevelXpCurveDivisor;
        if (levelXpCurveDivisor <= 0)
        {
            levelXpCurveDivisor = 1;
        }

        int[] skillsRequiredForLevel = new int[levelLimit + 1];
        // Level 0 needs nothing and level 1 needs 1; each later level adds the current step, and
        // the step then grows by base plus step divided by divisor. With base 10 and divisor 5:
        // level 2 = 11, step 22, level 3 = 33, step 36, level 4 = 69.
        long levelStep = levelXpCurveBase;
        long totalXp = 1L;
        skillsRequiredForLevel[0] = 0;
        if (skillsRequiredForLevel.Length > 1)
        {
            skillsRequiredForLevel[1] = 1;
        }

        for (int level = 2; level < skillsRequiredForLevel.Length; level++)
        {
            // Total and step are kept as long and clamped to int.MaxValue, so long curves saturate
            // instead of wrapping negative.
            totalXp += levelStep;
            skillsRequiredForLevel[level] = totalXp > int.MaxValue ? int.MaxValue : (int)totalXp;
            levelStep += levelXpCurveBase + (levelStep / levelXpCurveDivisor);
            if (levelStep > int.MaxValue)
            {
                levelStep = int.MaxValue;
            }
        }

        // The finished array replaces the old one in one assignment, and the cached divisor stored
        // is the normalised one.
        _skillsRequiredForLevel = skillsRequiredForLevel;
        _cachedLevelLimit = levelLimit;
        _cachedLevelXpCurveBase = levelXpCurveBase;
        _cachedLevelXpCurveDivisor = levelXpCurveDivisor;
    }

    /// <summary>
    /// Rebuilds the level table only when limit, base or divisor differ from what it was built
    /// with, so settings edits take effect on the next lookup.
    /// </summary>
    private void EnsureSkillsRequiredForLevelAreCurrent()
    {
        var settings = BloodLustSettings.Instance;
        int levelLimit = Math.Max(1, settings.LevelLimit);
        int levelXpCurveDivisor = Math.Max(1, settings.LevelXpCurveDivisor);
        if (_cachedLevelLimit != levelLimit ||
            _cachedLevelXpCurveBase != settings.LevelXpCurveBase ||
            _cachedLevelXpCurveDivisor != levelXpCurveDivisor)
        {
            InitializeSkillsRequiredForLevel();
        }
    }

    public void InitializeXpRequiredForSkillLevel()
    {
        // Nothing to fill when the skill limit is not positive.
        if (MaxSkillLevels <= 0) return;

        // Entry 0 is 30; the increment grows by 10 + i and each entry adds it to the previous one:
        // 30, 71, 124, and so on.
        long num = 30L;
        _xpRequiredForSkillLevel[0] = (int)num;
        for (int i = 1; i < MaxSkillLevels; i++)
        {
            num += 10 + i;
            var val = (long)_xpRequiredForSkillLevel[i - 1] + num;
            _xpRequiredForSkillLevel[i] = (int)((val > int.MaxValue) ? int.MaxValue : val);
        }

        // In fast acceleration mode every threshold is cut to 30 percent and truncated: 30 becomes
        // 9, 71 becomes 21.
        if (Campaign.Current.Options.AccelerationMode == GameAccelerationMode.Fast)
        {
            for (int j = 0; j < _xpRequiredForSkillLevel.Length; j++)
            {
                _xpRequiredForSkillLevel[j] = (int)(_xpRequiredForSkillLevel[j] * 0.3f);
            }
        }
    }

    public override int MaxFocusPerSkill => BloodLustSettings.Instance.FocusLimit;

    public override int MaxAttribute => BloodLustSettings.Instance.AttributeLimit;

    /// <summary>
    /// Read once when the type initialises, so later SkillLimit changes don't resize the xp table;
    /// GetEffectiveSkillLimit rereads the setting live.
    /// </summary>
    private static readonly int MaxSkillLevels = BloodLustSettings.Instance.SkillLimit;

    public override int GetMaxSkillPoint() => int.MaxValue;

    public override int AttributePointsAtStart => BloodLustSettings.Instance.AttributePointsAtStart;

    public override int LevelsPerAttributePoint => BloodLustSettings.Instance.LevelsPerAttributePoint;

    public override int FocusPointsPerLevel => BloodLustSettings.Instance.FocusPointsPerLevel;

    public override int FocusPointsAtStart => BloodLustSettings.Instance.FocusPointsAtStart;

    /// <summary>
    /// Fixed epic perk bonus range, not taken from settings.
    /// </summary>
    public override int MaxSkillRequiredForEpicPerkBonus => 250;

    public override int MinSkillRequiredForEpicPerkBonus => 200;

    public override int SkillsRequiredForLevel(int level)
    {
        EnsureSkillsRequiredForLevelAreCurrent();

        if (level < 0)
        {
            return 0;
        }

        // Levels past the cached limit require int.MaxValue skill points, so characters stop
        // levelling at the limit.
        if (level > _cachedLevelLimit)
        {
            return GetMaxSkillPoint();
        }

        return _skillsRequiredForLevel[level];
    }

    public override int GetXpRequiredForSkillLevel(int skillLevel)
    {
        // Levels above the limit are clamped, and level 0 or below costs nothing; level n reads
        // entry n - 1, so level 1 costs 30 with the base table.
        if (skillLevel > MaxSkillLevels) skillLevel = MaxSkillLevels;
        return skillLevel <= 0 ? 0 : _xpRequiredForSkillLevel[skillLevel - 1];
    }

    public override int GetSkillLevelChange(Hero hero, SkillObject skill, float skillXp)
    {
        int num = 0;
        int skillValue = hero.GetSkillValue(skill);
        // Counts consecutive levels from the current value whose threshold skillXp already meets,
        // stopping at the first miss or one below the limit. Skill 0 with 80 xp: 30 met, 71 met,
        // 124 missed, result 2.
        for (int i = 0; i < MaxSkillLevels - skillValue; i++)
        {
            int num2 = skillValue + i;
            if (num2 < MaxSkillLevels - 1)
            {
                if (skillXp >= GetXpRequiredForSkillLevel(num2 + 1))
                    num++;
                else
                    break;
            }
        }

        return num;
    }

    public override int GetXpAmountForSkillLevelChange(Hero hero, SkillObject skill, int skillLevelChange)
    {
        int skillValue = hero.GetSkillValue(skill);
        // Xp between the threshold after the change and the current next threshold; skill 0 with a
        // change of 2 gives 124 - 30 = 94.
        int xpRequiredForSkillLevel = GetXpRequiredForSkillLevel(skillValue + skillLevelChange + 1);
        int xpRequiredForSkillLevel2 = GetXpRequiredForSkillLevel(skillValue + 1);
        return xpRequiredForSkillLevel - xpRequiredForSkillLevel2;
    }

    public override void GetTraitLevelForTraitXp(Hero hero, TraitObject trait, int xpValue, out int traitLevel, out int clampedTraitXp)
    {
        // Xp bounds widen with the trait's range: -6000/6000 for traits reaching 2 in that
        // direction, -2500/2500 for 1, and 0 for none.
        int num = ((trait.MinValue < -1) ? (-6000) : ((trait.MinValue == -1) ? (-2500) : 0));
        int num2 = ((trait.MaxValue > 1) ? 6000 : ((trait.MaxValue == 1) ? 2500 : 0));
        clampedTraitXp = Mathf.Clamp(xpValue, num, num2);
        // Bands: -4000 or less is -2, -1000 or less is -1, below 1000 is 0, below 4000 is 1, else
        // 2; 2500 xp on a 0..1 trait stays 2500 and gives level 1.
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

        // Keeps the level inside the trait's declared range.
        traitLevel = Mathf.Clamp(traitLevel, trait.MinValue, trait.MaxValue);
    }

    public override int GetTraitXpRequiredForTraitLevel(TraitObject trait, int traitLevel)
    {
        // Lower xp edge of each band above: -2 or less maps to -4000, -1 to -1000, 0 to 0, 1 to
        // 1000, and 2 or more to 4000.
        return traitLevel switch
        {
            >= -1 => traitLevel switch
            {
                -1 => -1000,
                0 => 0,
                1 => 1000,
                _ => 4000,
            },
            _ => -4000,
        };
    }

    private static readonly TextObject _attributeEffectText = new("{=jlrvzwFb}Attribute Effect");

    private static readonly TextObject _skillFocusText = new("{=MRktqZwu}Skill Focus");

    private static readonly TextObject _overLimitText = new("{=bcA7ZuyO}Learning Limit Exceeded");

    public override ExplainedNumber CalculateLearningLimit(IReadOnlyPropertyOwner<CharacterAttribute> characterAttributes, int focusValue, SkillObject skill,
        bool includeDescriptions = false)
    {
        // Limit is (average attribute - 1) * 10, floored at 0, plus 30 per focus point; attributes
        // 3 and 5 with 2 focus give 30 + 60 = 90.
        var result = new ExplainedNumber(0f, includeDescriptions);
        float num = 0f;
        foreach (var item in skill.Attributes)
        {
            num += characterAttributes.GetPropertyValue(item);
        }

        float num2 = num / skill.Attributes.Length;
        result.Add(Math.Max(0f, (num2 - 1f) * 10f), _attributeEffectText);
        result.Add(focusValue * 30f, _skillFocusText);
        result.LimitMin(0f);
        return result;
    }

    public override ExplainedNumber CalculateLearningRate(IReadOnlyPropertyOwner<CharacterAttribute> characterAttributes, int focusValue,
        int skillValue, SkillObject skill, bool includeDescriptions = false)
    {
        // At or above the effective skill limit learning stops entirely; below it the previous
        // model's rate is used, floored at 0.
        if (skillValue >= GetEffectiveSkillLimit()) 
            return new ExplainedNumber(0f, includeDescriptions);
        var result = _previousModel.CalculateLearningRate(characterAttributes, focusValue, skillValue, skill, includeDescriptions);
        result.LimitMin(0f);
        return result;
    }

    /// <summary>
    /// Live SkillLimit setting, with non-positive values falling back to the static limit, then
    /// clamped between 1 and that static limit.
    /// </summary>
    private static int GetEffectiveSkillLimit()
    {
        int settingsSkillLimit = BloodLustSettings.Instance.SkillLimit;
        if (settingsSkillLimit <= 0)
        {
            settingsSkillLimit = MaxSkillLevels;
        }

        return Math.Max(1, Math.Min(settingsSkillLimit, MaxSkillLevels));
    }

    /// <summary>
    /// Among skills the hero can still focus, picks the one whose value exceeds its learning limit
    /// by the most; returns null if none qualifies, and the first skill wins ties.
    /// </summary>
    public override SkillObject GetNextSkillToAddFocus(Hero hero)
    {
        SkillObject result = null;
        float num = float.MinValue;
        List<SkillObject> list = Skills.All;
        foreach (var item in list)
        {
            if (!hero.HeroDeveloper.CanAddFocusToSkill(item)) continue;
            int focus = hero.HeroDeveloper.GetFocus(item);
            float resultNumber = CalculateLearningLimit(hero.CharacterAttributes, focus, item).ResultNumber;
            float num2 = hero.GetSkillValue(item) - resultNumber;
            if (!(num2 > num)) continue;
            num = num2;
            result = item;
        }

        return result;
    }

    /// <summary>
    /// Skips attributes already at MaxAttribute and prefers any at 0. Otherwise priority is the
    /// average over its skills of max(0, 75 + skill value - learning limit), times sqrt(highest
    /// other attribute / this attribute), where the highest other starts at 1. Average 40,
    /// attribute 2, highest other 8: 40 * 2 = 80. Returns null when every attribute is capped.
    /// </summary>
    public override CharacterAttribute GetNextAttributeToUpgrade(Hero hero)
    {
        CharacterAttribute result = null;
        float num = float.MinValue;
        List<CharacterAttribute> list = Attributes.All;
        foreach (var characterAttribute in list)
        {
            var attributeValue = hero.GetAttributeValue(characterAttribute);
            if (attributeValue >= MaxAttribute)
                continue;
            float priority;
            if (attributeValue == 0)
            {
                priority = float.MaxValue;
            }
            else
            {
                float num2 = 0f;
                List<SkillObject> list2 = Skills.All.Where((SkillObject s) => s.Attributes.Contains(characterAttribute)).ToList();
                foreach (var item in list2)
                {
                    float resultNumber = CalculateLearningLimit(hero.CharacterAttributes, hero.HeroDeveloper.GetFocus(item), item).ResultNumber;
                    num2 += MathF.Max(0f, 75 + hero.GetSkillValue(item) - resultNumber);
                }

                float num3 = num2 / list2.Count;
                int max = 1;
                foreach (var item2 in Attributes.All)
                {
                    if (item2 == characterAttribute)
                        continue;
                    int attributeValue2 = hero.GetAttributeValue(item2);
                    if (max < attributeValue2)
                        max = attributeValue2;
                }

                float num4 = MathF.Sqrt((float)max / (float)attributeValue);
                priority = num3 * num4;
            }

            if (!(priority > num)) continue;
            num = priority;
            result = characterAttribute;
        }

        return result;
    }

    /// <summary>
    /// Takes the alternative perk half the time when one exists, otherwise the given perk.
    /// </summary>
    public override PerkObject GetNextPerkToChoose(Hero hero, PerkObject perk)
    {
        return perk.AlternativePerk != null && MBRandom.RandomFloat < 0.5f ?
            perk.AlternativePerk : perk;
    }
}
