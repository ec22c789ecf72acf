/*
 * Registers console commands in the "bloodlust" group that edit campaign state: a hero's kill
 * counts, the mod's stored bloodlust collections, and the player's skills and unspent points.
 * Every command except clear_all first passes the cheat-usage check, then answers a help request,
 * then validates its arguments, reporting every outcome as a returned string. The two kill-count
 * commands share one parsing path: a lone argument that parses as an int is the count for the
 * player, otherwise it is a hero name; two pieces are name then count. A missing count means 0 and
 * a missing name means the player; counts are written through MissionHelper.
 */
using BloodLust.behaviors;
using BloodLust.helpers;
using BloodLust.mcm;
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Extensions;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Library.CommandLineFunctionality;

namespace BloodLust
{
    public static class BloodlustCheats
    {
        [CommandLineArgumentFunction("set_hero_kill", "bloodlust")]
        public static string SetHeroKill(List<string> strings)
        {
            // When the check fails, the reason is read back from CampaignCheats.ErrorType, which
            // was passed by ref, and returned as the command's reply.
            if (!CampaignCheats.CheckCheatUsage(ref CampaignCheats.ErrorType))
            {
                return CampaignCheats.ErrorType;
            }

            string format = "Format: \"bloodlust.set_hero_kill [HeroName] | [PositiveNumber]\"\n" +
                            "If no number is specified, it will default to 0.\n" +
                            "If no hero name is provided, the player's kill count will be modified.";

            if (CampaignCheats.CheckHelp(strings))
            {
                return format;
            }

            // With no arguments at all, parsing is skipped and the player's count is set to 0,
            // with 0 for the four other values as well.
            if (strings.Count == 0)
            {
                MissionHelper.SetKillCount(Hero.MainHero, 0, 0, 0, 0, 0);
                return "Player kill count set to 0.";
            }

            int killCount = 0;
            Hero targetHero = Hero.MainHero;
            string heroName = null;
            string killCountStr = null;

            // The usage text puts "|" between name and number, and this call turns the raw tokens
            // into those pieces, so "Name | 50" should yield two entries.
            List<string> separatedNames = CampaignCheats.GetSeparatedNames(strings, false);

            // A lone "250" parses, so it becomes the player's count. As a result, a hero name made
            // only of digits can't be given on its own.
            if (separatedNames.Count == 1)
            {
                // 区分单参数是名字还是数字
                if (!int.TryParse(separatedNames[0], out _))
                {
                    // 解析失败说明是名字
                    heroName = separatedNames[0];
                }
                else
                {
                    // 解析成功说明是数字
                    killCountStr = separatedNames[0];
                }
            }
            else if (separatedNames.Count == 2)
            {
                // 两个参数，第一个默认为名字，第二个为数字
                heroName = separatedNames[0];
                // The first piece is not checked for being numeric here, so "5 | 10" looks up a
                // hero called "5".
                killCountStr = separatedNames[1];
            }
            else
            {
                // Input that yields no pieces, or three or more, ends up here.
                return "Invalid format.\n" + format;
            }

            // 检查并获取英雄对象
            if (heroName != null)
            {
                // On failure, the lookup's error text is returned together with the usage text,
                // and nothing is changed.
                if (!CampaignCheats.TryGetObject(heroName, out targetHero, out string error))
                {
                    return error + "\n" + format;
                }
            }

            // 检查并获取击杀数
            if (killCountStr != null)
            {
                // The value is parsed again because the one-argument check discarded it. In the
                // two-piece form, a non-numeric second piece is rejected here.
                if (!int.TryParse(killCountStr, out killCount))
                {
                    return "Please enter a valid number for the kill count.\n" + format;
                }
            }

            // This check runs after the hero lookup, so an unknown name is reported before an
            // out-of-range count. For example, -5 and 100000001 are both refused.
            if (killCount < 0 || killCount > 100000000) return $"Hero's kill count must be between 0 and 100,000,000.";

            // 强行写入并重置Struct字段。
            MissionHelper.SetKillCount(targetHero, killCount, 0, 0, 0, 0);

            return $"{targetHero.Name}'s kill count has been set to {killCount}.";
        }

        [CommandLineArgumentFunction("set_horse_kill", "bloodlust")]
        public static string SetHorseKill(List<string> strings)
        {
            if (!CampaignCheats.CheckCheatUsage(ref CampaignCheats.ErrorType))
            {
                return CampaignCheats.ErrorType;
            }

            string format = "Format: \"bloodlust.set_horse_kill [HeroName] | [PositiveNumber]\"\n" +
                            "If no number is specified, it will default to 0.\n" +
                            "If no hero name is provided, the player's horse kill count will be modified.";

            if (CampaignCheats.CheckHelp(strings))
            {
                return format;
            }

            if (strings.Count == 0)
            {
                // Passes the negated current mount kill count as the only nonzero value, with the
                // same delta approach used for explicit counts below.
                MissionHelper.AddKillCount(Hero.MainHero, 0, 0, 0, 0, -MissionHelper.GetMountKillForHero(Hero.MainHero));
                return "Player's horse kill count set to 0.";
            }

            int killCount = 0;
            Hero targetHero = Hero.MainHero;
            string heroName = null;
            string killCountStr = null;

            List<string> separatedNames = CampaignCheats.GetSeparatedNames(strings, false);

            // Parsing and validation match set_hero_kill step for step; only the messages and the
            // final write differ.
            if (separatedNames.Count == 1)
            {
                // 区分单参数是名字还是数字
                if (!int.TryParse(separatedNames[0], out _))
                {
                    // 解析失败说明是名字
                    heroName = separatedNames[0];
                }
                else
                {
                    // 解析成功说明是数字
                    killCountStr = separatedNames[0];
                }
            }
            else if (separatedNames.Count == 2)
            {
                // 两个参数，第一个默认为名字，第二个为数字
                heroName = separatedNames[0];
                killCountStr = separatedNames[1];
            }
            else
            {
                return "Invalid format.\n" + format;
            }

            // 检查并获取英雄对象
            if (heroName != null)
            {
                if (!CampaignCheats.TryGetObject(heroName, out targetHero, out string error))
                {
                    return error + "\n" + format;
                }
            }

            // 检查并获取击杀数
            if (killCountStr != null)
            {
                if (!int.TryParse(killCountStr, out killCount))
                {
                    return "Please enter a valid number for the horse kill count.\n" + format;
                }
            }

            // A count in range is reached as a delta from the current mount kills. For example, a
            // target of 100 with 40 already recorded passes 60, and a target of 10 passes -30.
            if (killCount < 0 || killCount > 100000000) return $"Hero's horse kill count must be between 0 and 100,000,000.";

            // Only the horse kill count changes; the other counts stay.
            MissionHelper.AddKillCount(targetHero, 0, 0, 0, 0, killCount - MissionHelper.GetMountKillForHero(targetHero));

            return $"{targetHero.Name}'s horse kill count has been set to {killCount}.";
        }

        [CommandLineArgumentFunction("clear_all", "bloodlust")]
        public static string ClearAll(List<string> strings)
        {
            // Unlike the other commands, this one skips the cheat-usage and help checks and
            // ignores any arguments, emptying all three static collections on CommonBehavior in
            // one call.
            CommonBehavior.BloodLustData.Clear();
            CommonBehavior.BloodLustEnemySolider.Clear();
            CommonBehavior.BloodLustMainHeroSolider.Clear();
            return "All bloodlust data cleared successfully!";
        }

        [CommandLineArgumentFunction("max_player_skills", "bloodlust")]
        public static string MaxPlayerSkills(List<string> strings)
        {
            if (!CampaignCheats.CheckCheatUsage(ref CampaignCheats.ErrorType))
            {
                return CampaignCheats.ErrorType;
            }

            if (CampaignCheats.CheckHelp(strings))
            {
                return "Format: \"bloodlust.max_player_skills\"\n" +
                       "Sets every player skill to the Skill Cap configured in Bloodlust MCM.";
            }

            // Any argument that isn't a help request is rejected, so nothing is changed.
            if (strings.Count != 0)
            {
                return "This command does not accept parameters.\n" +
                       "Format: \"bloodlust.max_player_skills\"\n" +
                       "Sets every player skill to the Skill Cap configured in Bloodlust MCM.";
            }

            Hero player = Hero.MainHero;
            // The null-conditional covers both a missing main hero and a hero without a developer,
            // so neither case throws.
            if (player?.HeroDeveloper == null)
            {
                return "The player hero is not available.";
            }

            // Math.Max keeps the cap at least 1, so a configured SkillLimit of 0 or below still
            // sets every skill to 1.
            int cap = Math.Max(1, BloodLustSettings.Instance.SkillLimit);
            int changed = 0;

            // Each skill in Skills.All gets its level set first and its xp initialized second, so
            // the reported count equals the size of that collection.
            foreach (SkillObject skill in Skills.All)
            {
                player.HeroDeveloper.SetInitialSkillLevel(skill, cap);
                player.HeroDeveloper.InitializeSkillXp(skill);
                changed++;
            }

            return $"Set {changed} player skills to the Bloodlust MCM skill cap ({cap}).";
        }

        [CommandLineArgumentFunction("add_player_points", "bloodlust")]
        public static string AddPlayerPoints(List<string> strings)
        {
            if (!CampaignCheats.CheckCheatUsage(ref CampaignCheats.ErrorType))
            {
                return CampaignCheats.ErrorType;
            }

            if (CampaignCheats.CheckHelp(strings))
            {
                return "Format: \"bloodlust.add_player_points\"\n" +
                       "Adds 100 unspent attribute points and 100 unspent focus points to the player.";
            }

            if (strings.Count != 0)
            {
                return "This command does not accept parameters.\n" +
                       "Format: \"bloodlust.add_player_points\"\n" +
                       "Adds 100 unspent attribute points and 100 unspent focus points to the player.";
            }

            Hero player = Hero.MainHero;
            if (player?.HeroDeveloper == null)
            {
                return "The player hero is not available.";
            }

            // Widening to long before adding 100 keeps the sum from overflowing, and Math.Min
            // clamps it at int.MaxValue. For example, int.MaxValue - 50 becomes int.MaxValue
            // instead of wrapping negative.
            player.HeroDeveloper.UnspentAttributePoints =
                (int)Math.Min(int.MaxValue, (long)player.HeroDeveloper.UnspentAttributePoints + 100);
            // Focus points use the same widen-and-clamp step, independently of the attribute
            // points.
            player.HeroDeveloper.UnspentFocusPoints =
                (int)Math.Min(int.MaxValue, (long)player.HeroDeveloper.UnspentFocusPoints + 100);

            return "Added 100 attribute points and 100 focus points to the player.";
        }
    }
}
