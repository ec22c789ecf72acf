// Stand-in for the game host's API (TaleWorlds.CampaignSystem.ComponentInterfaces / GameComponents): written from the mod's callers.
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem.ComponentInterfaces
{
    public abstract partial class CharacterStatsModel : GameModel
    {
        public abstract int MaxCharacterTier { get; }

        public abstract ExplainedNumber MaxHitpoints(CharacterObject character, bool includeDescriptions = false);

        public abstract int WoundedHitPointLimit(Hero hero);

        public abstract int GetTier(CharacterObject character);
    }
}

namespace TaleWorlds.CampaignSystem.GameComponents
{
    using TaleWorlds.CampaignSystem.ComponentInterfaces;

    // Plain default: 100 base hit points plus 1 per character level; one tier per 5 levels.
    public partial class DefaultCharacterStatsModel : CharacterStatsModel
    {
        public const int BaseHitPoints = 100;

        public override int MaxCharacterTier => 6;

        public override ExplainedNumber MaxHitpoints(CharacterObject character, bool includeDescriptions = false)
        {
            var result = new ExplainedNumber(BaseHitPoints, includeDescriptions, new TextObject("Base"));
            // Only the character's level is added to the base here. The game's model also adds
            // perk bonuses to maximum hit points.
            int level = character?.Level ?? 0;
            if (level > 0)
            {
                result.Add(level, new TextObject("Level"));
            }

            return result;
        }

        public override int WoundedHitPointLimit(Hero hero)
        {
            return 20;
        }

        public override int GetTier(CharacterObject character)
        {
            if (character == null)
            {
                return 0;
            }

            return Math.Max(0, Math.Min(MaxCharacterTier, (character.Level - 1) / 5));
        }
    }
}
