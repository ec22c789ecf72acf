/*
 * Console commands in the "bloodlust" group set hero kill counts through MissionHelper, raise the
 * player's skills and unspent points, and clear CommonBehavior's stored collections. The two
 * kill-count commands share one parsing path. Each checks cheat permission and answers help. It
 * then splits the arguments into an optional hero name and an optional count, range-checks the
 * count and writes the value. BloodLustStruct and PrisonerLaborCohort are saveable records, and
 * BloodlustSaveDefiner registers them with the collection shapes that hold them so campaign saves
 * can store them.
 */
using System;
using System.Collections.Generic;
using BloodLust.behaviors;
using BloodLust.helpers;
using BloodLust.mcm;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Extensions;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Library.CommandLineFunctionality;
using TaleWorlds.SaveSystem;
using Math = System.Math;

namespace BloodLust
{
    /// <summary>
    /// Every command reports its outcome, errors included, as the returned console text.
    /// </summary>
    public static class BloodlustCheats
    {
        [CommandLineArgumentFunction("set_hero_kill", "bloodlust")]
        public static string SetHeroKill(List<string> strings)
        {
            // This runs before help handling, so when cheats are not permitted even a help request
            // returns only the check's error text.
            if (!CampaignCheats.CheckCheatUsage(ref CampaignCheats.ErrorType))
                return CampaignCheats.ErrorType;

            const string helpText = "Format: \"bloodlust.set_hero_kill [HeroName] | [PositiveNumber]\"\nIf no number is specified, it will default to 0.\nIf no hero name is provided, the player's kill count will be modified.";

            if (CampaignCheats.CheckHelp(strings))
                return helpText;

            // With no arguments the main hero is written directly with a count of 0, skipping
            // parsing and the range check.
            if (strings.Count == 0)
            {
                MissionHelper.SetKillCount(Hero.MainHero, 0, 0, 0, 0, 0);
                return "Player kill count set to 0.";
            }

            int killCount = 0;
            Hero targetHero = Hero.MainHero;

            string heroName = null;
            string killCountStr = null;

            var separatedNames = CampaignCheats.GetSeparatedNames(strings, false);
            // A single token that parses as an int is taken as a count for the main hero; anything
            // else is a hero name with count 0. For example, "50" sets the player's count to 50,
            // and "-5" is accepted here but rejected by the range check. A hero whose name is only
            // digits can be reached only with the two-token form.
            if (separatedNames.Count == 1)
            {
                if (!int.TryParse(separatedNames[0], out _))
                {
                    heroName = separatedNames[0];
                }
                else
                {
                    killCountStr = separatedNames[0];
                }
            }
            else if (separatedNames.Count == 2)
            {
                heroName = separatedNames[0];
                killCountStr = separatedNames[1];
            }
            else
            {
                return "Invalid format.\n" + helpText;
            }

            // targetHero starts as the main hero and is replaced only when a name was given.
            if (heroName != null &&
                !CampaignCheats.TryGetObject<Hero>(heroName, out targetHero, out var error, null))
            {
                return error + "\n" + helpText;
            }

            if (killCountStr != null && !int.TryParse(killCountStr, out killCount))
            {
                return "Please enter a valid number for the kill count.\n" + helpText;
            }

            // Both bounds are inclusive; 100000001 and any negative value are refused, and values
            // beyond int's range have already failed parsing.
            if (killCount < 0 || killCount > 100000000)
            {
                return "Hero's kill count must be between 0 and 100,000,000.";
            }

            // The parsed count goes in as the first of the five counts, and the rest are passed as
            // 0.
            MissionHelper.SetKillCount(targetHero, killCount, 0, 0, 0, 0);
            return $"{targetHero.Name}'s kill count has been set to {killCount}.";
        }

        [CommandLineArgumentFunction("set_horse_kill", "bloodlust")]
        public static string SetHorseKill(List<string> strings)
        {
            if (!CampaignCheats.CheckCheatUsage(ref CampaignCheats.ErrorType))
                return CampaignCheats.ErrorType;

            const string helpText = "Format: \"bloodlust.set_horse_kill [HeroName] | [PositiveNumber]\"\nIf no number is specified, it will default to 0.\nIf no hero name is provided, the player's horse kill count will be modified.";

            if (CampaignCheats.CheckHelp(strings))
                return helpText;

            if (strings.Count == 0)
            {
                // Only the horse kill count is brought to zero; the other counts stay.
                MissionHelper.AddKillCount(Hero.MainHero, 0, 0, 0, 0, -MissionHelper.GetMountKillForHero(Hero.MainHero));
                return "Player's horse kill count set to 0.";
            }

            int killCount = 0;
            Hero targetHero = Hero.MainHero;

            string heroName = null;
            string killCountStr = null;

            var separatedNames = CampaignCheats.GetSeparatedNames(strings, false);
            if (separatedNames.Count == 1)
            {
                if (!int.TryParse(separatedNames[0], out _))
                {
                    heroName = separatedNames[0];
                }
                else
                {
                    killCountStr = separatedNames[0];
                }
            }
            else if (separatedNames.Count == 2)
            {
                heroName = separatedNames[0];
                killCountStr = separatedNames[1];
            }
            else
            {
                return "Invalid format.\n" + helpText;
            }

            if (heroName != null &&
                !CampaignCheats.TryGetObject<Hero>(heroName, out targetHero, out var error, null))
            {
                return error + "\n" + helpText;
            }

            if (killCountStr != null && !int.TryParse(killCountStr, out killCount))
            {
                return "Please enter a valid number for the horse kill count.\n" + helpText;
            }

            if (killCount < 0 || killCount > 100000000)
            {
                return "Hero's horse kill count must be between 0 and 100,000,000.";
            }

            // The value is set through an add call whose last argument is the requested value
            // minus what GetMountKillForHero returns. For example, a request of 3 with 7 recorded
            // passes -4, and a request of 10 with 7 recorded passes 3.
            MissionHelper.AddKillCount(targetHero, 0, 0, 0, 0, killCount - MissionHelper.GetMountKillForHero(targetHero));
            return $"{targetHero.Name}'s horse kill count has been set to {killCount}.";
        }

        /// <summary>
        /// Unlike the other commands, this one runs without the cheat-usage check or help handling
        /// and ignores its arguments.
        /// </summary>
        [CommandLineArgumentFunction("clear_all", "bloodlust")]
        public static string ClearAll(List<string> strings)
        {
            CommonBehavior.BloodLustData.Clear();
            CommonBehavior.BloodLustEnemySolider.Clear();
            CommonBehavior.BloodLustMainHeroSolider.Clear();
            return "All bloodlust data cleared successfully!";
        }

        [CommandLineArgumentFunction("max_player_skills", "bloodlust")]
        public static string MaxPlayerSkills(List<string> strings)
        {
            if (!CampaignCheats.CheckCheatUsage(ref CampaignCheats.ErrorType))
                return CampaignCheats.ErrorType;
            const string helpText = "Format: \"bloodlust.max_player_skills\"\nSets every player skill to the Skill Cap configured in Bloodlust MCM.";
            if (CampaignCheats.CheckHelp(strings))
                return helpText;
            if (strings.Count != 0)
                return "This command does not accept parameters.\n" + helpText;
            var hero = Hero.MainHero;
            if (hero?.HeroDeveloper == null)
                return "The player hero is not available.";
            // The configured cap is floored at 1, so a SkillLimit of 0 or below still sets every
            // skill to 1.
            var maxSkillLevel = Math.Max(1, BloodLustSettings.Instance.SkillLimit);
            var changed = 0;
            // changed counts loop iterations, so the message reports the number of entries in
            // Skills.All.
            foreach (var skill in Skills.All)
            {
                hero.HeroDeveloper.SetInitialSkillLevel(skill, maxSkillLevel);
                hero.HeroDeveloper.InitializeSkillXp(skill);
                changed++;
            }
            return $"Set {changed} player skills to the Bloodlust MCM skill cap ({maxSkillLevel}).";
        }

        [CommandLineArgumentFunction("add_player_points", "bloodlust")]
        public static string AddPlayerPoints(List<string> strings)
        {
            if (!CampaignCheats.CheckCheatUsage(ref CampaignCheats.ErrorType))
                return CampaignCheats.ErrorType;
            const string helpText = "Format: \"bloodlust.add_player_points\"\nAdds 100 unspent attribute points and 100 unspent focus points to the player.";
            if (CampaignCheats.CheckHelp(strings))
                return helpText;
            if (strings.Count != 0)
                return "This command does not accept parameters.\n" + helpText;
            var hero = Hero.MainHero;
            if (hero?.HeroDeveloper == null)
                return "The player hero is not available.";
            // Adding in long and clamping before the cast keeps a large balance from wrapping
            // negative: 2,147,483,600 plus 100 becomes int.MaxValue, 2,147,483,647.
            hero.HeroDeveloper.UnspentAttributePoints = (int)Math.Min(int.MaxValue, (long)hero.HeroDeveloper.UnspentAttributePoints + 100L);
            hero.HeroDeveloper.UnspentFocusPoints = (int)Math.Min(int.MaxValue, (long)hero.HeroDeveloper.UnspentFocusPoints + 100L);
            return "Added 100 attribute points and 100 focus points to the player.";
        }
    }

    /// <summary>
    /// A saved record of six counters. The SaveableField numbers identify each field in saved
    /// games, so renumbering or reusing them would stop older saves from mapping back onto these
    /// fields.
    /// </summary>
    public class BloodLustStruct
    {
        [SaveableField(1)]
        public int KillAmount;

        [SaveableField(2)]
        public int ThrowingKillAmount;

        [SaveableField(3)]
        public int ArrowKillAmount;

        [SaveableField(4)]
        public int BoltKillAmount;

        [SaveableField(5)]
        public int MountKillAmount;

        [SaveableField(6)]
        public int KilledAmount;

        /// <summary>
        /// Every counter defaults to 0, so callers can name only the counts they need.
        /// </summary>
        public BloodLustStruct(int killAmount = 0, int throwingKillAmount = 0, int arrowKillAmount = 0, int boltKillAmount = 0, int mountKillAmount = 0, int killedAmount = 0)
        {
            KillAmount = killAmount;
            ThrowingKillAmount = throwingKillAmount;
            ArrowKillAmount = arrowKillAmount;
            BoltKillAmount = boltKillAmount;
            MountKillAmount = mountKillAmount;
            KilledAmount = killedAmount;
        }

        /// <summary>
        /// Builds a record for a single event: the counter matching killType becomes 1 and all
        /// others stay 0. A KillType value not listed in the switch leaves every counter at 0.
        /// </summary>
        public BloodLustStruct(KillType killType)
        {
            KillAmount = ThrowingKillAmount = ArrowKillAmount = BoltKillAmount = MountKillAmount = KilledAmount = 0;
            switch (killType)
            {
                case KillType.Common:
                    KillAmount = 1;
                    break;
                case KillType.Arrow:
                    ArrowKillAmount = 1;
                    break;
                case KillType.Blot:
                    BoltKillAmount = 1;
                    break;
                case KillType.Throwing:
                    ThrowingKillAmount = 1;
                    break;
                case KillType.Mount:
                    MountKillAmount = 1;
                    break;
                case KillType.Killed:
                    KilledAmount = 1;
                    break;
            }
        }

        public override string ToString()
        {
            return $"BloodLustStruct(KillAmount: {KillAmount}, ThrowingKillAmount: {ThrowingKillAmount}, ArrowKillAmount: {ArrowKillAmount}, BoltKillAmount: {BoltKillAmount}, MountKillAmount: {MountKillAmount}, KilledAmount: {KilledAmount})";
        }
    }

    /// <summary>
    /// A saved entry of three ints; the constructor defaults Tier to 1, while Count and
    /// RemainingDays default to 0.
    /// </summary>
    public class PrisonerLaborCohort
    {
        [SaveableField(1)]
        public int Count;

        [SaveableField(2)]
        public int RemainingDays;

        [SaveableField(3)]
        public int Tier;

        public PrisonerLaborCohort(int count = 0, int remainingDays = 0, int tier = 1)
        {
            Count = count;
            RemainingDays = remainingDays;
            Tier = tier;
        }
    }

    public class BloodlustSaveDefiner : SaveableTypeDefiner
    {
        /// <summary>
        /// The number given to the base constructor is combined with the local ids below to form
        /// the saved type ids, so both must stay fixed for existing saves to load.
        /// </summary>
        public BloodlustSaveDefiner() : base(1727949032)
        {
        }

        protected override void DefineClassTypes()
        {
            AddClassDefinition(typeof(BloodLustStruct), 1);
            AddClassDefinition(typeof(PrisonerLaborCohort), 2);
        }

        /// <summary>
        /// Registering these concrete generic shapes lets a string-keyed dictionary of records, a
        /// list of cohorts and a string-keyed dictionary of such lists be saved as whole values.
        /// </summary>
        protected override void DefineContainerDefinitions()
        {
            ConstructContainerDefinition(typeof(Dictionary<string, BloodLustStruct>));
            ConstructContainerDefinition(typeof(List<PrisonerLaborCohort>));
            ConstructContainerDefinition(typeof(Dictionary<string, List<PrisonerLaborCohort>>));
        }
    }
}
