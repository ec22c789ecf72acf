// Stand-in for the game host's API (TaleWorlds.CampaignSystem.ComponentInterfaces / GameComponents): written from the mod's callers.
using System;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.Extensions;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract partial class CharacterDevelopmentModel : GameModel
    {
        public abstract int MaxFocusPerSkill { get; }

        public abstract int MaxAttribute { get; }

        public abstract int AttributePointsAtStart { get; }

        public abstract int LevelsPerAttributePoint { get; }

        public abstract int FocusPointsPerLevel { get; }

        public abstract int FocusPointsAtStart { get; }

        public abstract int MaxSkillRequiredForEpicPerkBonus { get; }

        public abstract int MinSkillRequiredForEpicPerkBonus { get; }

        public abstract int GetMaxSkillPoint();

        public abstract int SkillsRequiredForLevel(int level);

        public abstract int GetXpRequiredForSkillLevel(int skillLevel);

        public abstract int GetSkillLevelChange(Hero hero, SkillObject skill, float skillXp);

        public abstract int GetXpAmountForSkillLevelChange(Hero hero, SkillObject skill, int skillLevelChange);

        public abstract void GetTraitLevelForTraitXp(Hero hero, TraitObject trait, int xpValue, out int traitLevel, out int clampedTraitXp);

        public abstract int GetTraitXpRequiredForTraitLevel(TraitObject trait, int traitLevel);

        public abstract ExplainedNumber CalculateLearningLimit(IReadOnlyPropertyOwner<CharacterAttribute> characterAttributes, int focusValue, SkillObject skill, bool includeDescriptions = false);

        public abstract ExplainedNumber CalculateLearningRate(IReadOnlyPropertyOwner<CharacterAttribute> characterAttributes, int focusValue, int skillValue, SkillObject skill, bool includeDescriptions = false);

        public abstract SkillObject GetNextSkillToAddFocus(Hero hero);

        public abstract CharacterAttribute GetNextAttributeToUpgrade(Hero hero);

        public abstract PerkObject GetNextPerkToChoose(Hero hero, PerkObject perk);
    }
}

namespace TaleWorlds.CampaignSystem.GameComponents
{
    using TaleWorlds.CampaignSystem.ComponentInterfaces;

    // Plain default: levels need a quadratic amount of skill points, skill levels a quadratic amount of XP,
    // learning limit and rate grow with the skill's attributes and focus.
    public partial class DefaultCharacterDevelopmentModel : CharacterDevelopmentModel
    {
        public const int MaxLevel = 62;

        public const int MaxSkillLevel = 330;

        public override int MaxFocusPerSkill => 5;

        public override int MaxAttribute => 10;

        public override int AttributePointsAtStart => 15;

        public override int LevelsPerAttributePoint => 4;

        public override int FocusPointsPerLevel => 1;

        public override int FocusPointsAtStart => 5;

        public override int MaxSkillRequiredForEpicPerkBonus => 300;

        public override int MinSkillRequiredForEpicPerkBonus => 250;

        public override int GetMaxSkillPoint()
        {
            return SkillsRequiredForLevel(MaxLevel);
        }

        // Level 1 needs 0 points; each later level needs 25 * (level - 1)^2 in total.
        public override int SkillsRequiredForLevel(int level)
        {
            if (level <= 1)
            {
                return 0;
            }

            long required = 25L * (level - 1) * (level - 1);
            return required > int.MaxValue ? int.MaxValue : (int)required;
        }

        // Total XP needed to reach a skill level: 10 * level^2 (level 0 needs nothing).
        public override int GetXpRequiredForSkillLevel(int skillLevel)
        {
            if (skillLevel <= 0)
            {
                return 0;
            }

            if (skillLevel > MaxSkillLevel)
            {
                skillLevel = MaxSkillLevel;
            }

            return 10 * skillLevel * skillLevel;
        }

        public override int GetSkillLevelChange(Hero hero, SkillObject skill, float skillXp)
        {
            int skillValue = hero.GetSkillValue(skill);
            int change = 0;
            while (skillValue + change < MaxSkillLevel && skillXp >= GetXpRequiredForSkillLevel(skillValue + change + 1))
            {
                change++;
            }

            return change;
        }

        public override int GetXpAmountForSkillLevelChange(Hero hero, SkillObject skill, int skillLevelChange)
        {
            int skillValue = hero.GetSkillValue(skill);
            return GetXpRequiredForSkillLevel(skillValue + skillLevelChange) - GetXpRequiredForSkillLevel(skillValue);
        }

        // Every 1000 XP is one trait level, kept within the trait's range.
        public override void GetTraitLevelForTraitXp(Hero hero, TraitObject trait, int xpValue, out int traitLevel, out int clampedTraitXp)
        {
            int minXp = trait.MinValue * 1000;
            int maxXp = trait.MaxValue * 1000;
            clampedTraitXp = Math.Max(minXp, Math.Min(maxXp, xpValue));
            traitLevel = clampedTraitXp / 1000;
            traitLevel = Math.Max(trait.MinValue, Math.Min(trait.MaxValue, traitLevel));
        }

        public override int GetTraitXpRequiredForTraitLevel(TraitObject trait, int traitLevel)
        {
            return traitLevel * 1000;
        }

        // Limit = 10 per point of the skill's average attribute + 30 per focus point.
        public override ExplainedNumber CalculateLearningLimit(IReadOnlyPropertyOwner<CharacterAttribute> characterAttributes, int focusValue, SkillObject skill, bool includeDescriptions = false)
        {
            var result = new ExplainedNumber(0f, includeDescriptions);
            result.Add(AverageAttribute(characterAttributes, skill) * 10f, new TextObject("Attributes"));
            result.Add(focusValue * 30f, new TextObject("Skill Focus"));
            result.LimitMin(0f);
            return result;
        }

        // Rate = 1 + 0.4 per attribute point + 1 per focus point; a tenth of that past the learning limit.
        public override ExplainedNumber CalculateLearningRate(IReadOnlyPropertyOwner<CharacterAttribute> characterAttributes, int focusValue, int skillValue, SkillObject skill, bool includeDescriptions = false)
        {
            var result = new ExplainedNumber(1f, includeDescriptions);
            result.Add(AverageAttribute(characterAttributes, skill) * 0.4f, new TextObject("Attributes"));
            result.Add(focusValue * 1f, new TextObject("Skill Focus"));
            float limit = CalculateLearningLimit(characterAttributes, focusValue, skill).ResultNumber;
            if (skillValue > limit)
            {
                result.Add(-result.ResultNumber * 0.9f, new TextObject("Learning Limit Exceeded"));
            }

            result.LimitMin(0f);
            return result;
        }

        // The skill that is furthest above its learning limit among those that can take focus.
        public override SkillObject GetNextSkillToAddFocus(Hero hero)
        {
            SkillObject best = null;
            float bestScore = float.MinValue;
            foreach (var skill in Skills.All)
            {
                if (!hero.HeroDeveloper.CanAddFocusToSkill(skill))
                {
                    continue;
                }

                float limit = CalculateLearningLimit(hero.CharacterAttributes, hero.HeroDeveloper.GetFocus(skill), skill).ResultNumber;
                float score = hero.GetSkillValue(skill) - limit;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = skill;
                }
            }

            return best;
        }

        // The lowest attribute still below the maximum.
        public override CharacterAttribute GetNextAttributeToUpgrade(Hero hero)
        {
            CharacterAttribute best = null;
            int bestValue = int.MaxValue;
            foreach (var attribute in Attributes.All)
            {
                int value = hero.GetAttributeValue(attribute);
                if (value < MaxAttribute && value < bestValue)
                {
                    bestValue = value;
                    best = attribute;
                }
            }

            return best;
        }

        /// <summary>
        /// Always hands back the perk it is given, while the game's default model may pick that
        /// perk's alternative instead.
        /// </summary>
        public override PerkObject GetNextPerkToChoose(Hero hero, PerkObject perk)
        {
            return perk;
        }

        private static float AverageAttribute(IReadOnlyPropertyOwner<CharacterAttribute> characterAttributes, SkillObject skill)
        {
            if (characterAttributes == null || skill?.Attributes == null || !skill.Attributes.Any())
            {
                return 0f;
            }

            return (float)skill.Attributes.Average(attribute => (double)characterAttributes.GetPropertyValue(attribute));
        }
    }
}
