/*
 * Gathers static helpers for a Bannerlord mod: settings dropdown sources, hero and agent
 * classification, kill tallies, ammo counts from perks, random picks, ownership checks and tooltip
 * text. Classification runs through the ApplicableHeroes dropdown. Agent checks turn the agent
 * into a Hero with GetHero, then IsApplicableHero(Hero) branches on the selected index. Town,
 * settlement and village checks reach the same branch through their owner chains. Shared state is
 * the static lists and dropdowns, built when the class is first used, plus one Random used by
 * IsRandom; kill tallies live in dictionaries owned by the caller.
 */
using MCM.Common;
using Bloodlust.Utils;
using BloodLust.constants;
using BloodLust.mcm;
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.Encounters;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
namespace BloodLust.helpers
{
    public static class Helper
    {
        /// <summary>
        /// Starts at index 1 because GetApplicableHeroes defaults to 1. Its SelectedIndex drives
        /// IsApplicableHero(Hero), so the entry order in GetApplicableHeroes must stay in step with
        /// cases 0 to 3 there.
        /// </summary>
        public static MCM.Common.Dropdown<string> ApplicableHeroes = GetApplicableHeroes();

        /// <summary>
        /// Passes index 0 explicitly, so the first entry, SoliderApplyDead, is selected rather than
        /// the method's default of 1.
        /// </summary>
        public static MCM.Common.Dropdown<string> ApplicableSoliderMethod = GetApplicableSoliderKill(0);

        /// <summary>
        /// Each entry is turned into a plain string once, when the static fields initialize. The
        /// list keeps the text the localization gave at that moment and does not follow later
        /// language changes.
        /// </summary>
        public static readonly List<string> ArrowPatternList = new List<string>
        {
            new TextObject("{=jh_square}Square").ToString(),
            new TextObject("{=jh_circle}Circle").ToString(),
            new TextObject("{=jh_horizontalLine}Horizontal Line").ToString(),
            new TextObject("{=jh_FiveStart}Pentagram").ToString(),
            new TextObject("{=jh_Spiral}Spiral").ToString(),
            new TextObject("{=jh_RandomScatter}Random Scatter").ToString()
        };

        public static List<string> ArrowEffectList = new List<string>
        {
            new TextObject("{=jh_none}无").ToString(),
            new TextObject("{=jh_fire}火箭").ToString()
        };

        public static List<string> CloneMethods = new List<string>
        {
            new TextObject("{=jh_cloneHero}英雄").ToString(),
            new TextObject("{=jh_cloneTroop}士兵").ToString(),
            new TextObject("{=bl_cloneRandomHero}随机英雄").ToString()
        };

        /// <summary>
        /// The three dropdowns below wrap the lists above and start on their first entry.
        /// </summary>
        public static MCM.Common.Dropdown<string> CloneMethodsDropdown = new MCM.Common.Dropdown<string>(CloneMethods, 0);

        public static MCM.Common.Dropdown<string> ArrowEffect = new MCM.Common.Dropdown<string>(ArrowEffectList, 0);

        public static MCM.Common.Dropdown<string> ArrowPattern = new MCM.Common.Dropdown<string>(ArrowPatternList, 0);

        public static List<string> PromotionHeroOccupation = new List<string>
        {
            new TextObject("{=jh_lord}Lord").ToString(),
            new TextObject("{=jh_wanderer}Wanderer").ToString()
        };

        public static MCM.Common.Dropdown<string> PromotionHeroOccupations =
            new MCM.Common.Dropdown<string>(PromotionHeroOccupation, 0);

        public static string ApplicableHeroText => ApplicableHeroes.SelectedValue;

        /// <summary>
        /// Only IsRandom uses this shared instance; RandomItem and GetRandomClan each create their
        /// own Random.
        /// </summary>
        private static readonly Random Random = new Random();

        public static bool IsApplicableHero(Agent agent)
        {
            // Null and non-hero agents return false before any hero lookup, so GetHero is only
            // reached for hero agents.
            return agent != null && agent.IsHero && IsApplicableHero(GetHero(agent));
        }

        public static bool IsApplicableHeroForBuff(Agent agent)
        {
            // Both gates must pass: the dropdown's hero filter first, then the optional
            // player-team restriction.
            if (!IsApplicableHero(agent)) return false;
            
            // If HeroBuffOnlyPlayerTeam is enabled, only apply buffs to player team heroes
            if (BloodLustSettings.Instance.HeroBuffOnlyPlayerTeam)
            {
                return IsOnPlayerTeam(agent);
            }
            
            return true;
        }

        /// <summary>
        /// Applies only the team gate, without the dropdown filter, so any non-null agent passes
        /// while HeroBuffOnlyPlayerTeam is off.
        /// </summary>
        public static bool IsHeroBuffAllowedForCurrentTeam(Agent agent)
        {
            if (agent == null) return false;
            
            // If HeroBuffOnlyPlayerTeam is enabled, only allow buffs for player team heroes
            if (BloodLustSettings.Instance.HeroBuffOnlyPlayerTeam)
            {
                return IsOnPlayerTeam(agent);
            }
            
            return true;
        }

        public static bool IsOnPlayerTeam(Agent agent)
        {
            var mission = Mission.Current;
            // Outside a mission Mission.Current is null, so this returns false, as it does for
            // agents with no team.
            return agent?.Team != null && mission?.PlayerTeam != null && agent.Team == mission.PlayerTeam;
        }

        public static bool IsApplicableHero(Hero hero)
        {
            // Index 0 is the player only, 1 the player's clan, 2 heroes at war with the player, 3
            // every hero. Any other index falls back to the clan check, the same as case 1.
            switch (ApplicableHeroes.SelectedIndex)
            {
                case 0:
                    return IsPlayer(hero);
                case 1:
                    return IsPlayerClanCompanion(hero);
                case 2:
                    return IsEnemyHero(hero);
                case 3:
                    return IsHero(hero);
                default:
                    return IsPlayerClanCompanion(hero);
            }
        }

        public static bool IsPlayer(Hero hero)
        {
            return hero == Hero.MainHero;
        }

        public static bool IsPlayer(Agent agent)
        {
            return agent?.IsPlayerUnit ?? false;
        }

        public static bool IsPlayerClanCompanion(Hero hero)
        {
            // Accepts the player, the player's companions and any hero sharing the main hero's
            // clan.
            return hero != null && (IsPlayer(hero) || hero.IsPlayerCompanion || hero.Clan == Hero.MainHero?.Clan);
        }

        /// <summary>
        /// Writes the value into the character's non-public DefaultCharacterSkills member, looked
        /// up by name through ReflectUtil. If that member is missing or of another type, the
        /// as-cast yields null and the Skills access throws.
        /// </summary>
        public static void SetCharacterSkillValue(this CharacterObject characterObject, SkillObject skillObject, int skillValue)
        {
            (ReflectUtil.GetNotPublicVar(characterObject, "DefaultCharacterSkills") as MBCharacterSkills).Skills.SetPropertyValue(skillObject, skillValue);
        }

        public static bool IsNotPlayerButClanCompanion(Hero hero)
        {
            // Unlike IsPlayerClanCompanion, this excludes the player and compares against
            // Clan.PlayerClan rather than the main hero's clan.
            return hero != null && !IsPlayer(hero) && (hero.IsPlayerCompanion || hero.Clan == Clan.PlayerClan);
        }

        public static bool IsPlayerClanCompanion(Agent agent)
        {
            return agent != null && agent.Character != null && agent.IsHero && IsPlayerClanCompanion(GetHero(agent));
        }

        private static bool IsEnemyHero(Hero hero)
        {
            // True when the main hero's faction is at war with the hero's faction; IsEnemy(Hero)
            // below makes the same test with the factions swapped.
            return Hero.MainHero.MapFaction.IsAtWarWith(hero.MapFaction);
        }

        public static bool IsHero(Agent agent)
        {
            return agent != null && agent.IsHero;
        }

        public static bool IsHero(Hero hero)
        {
            // The "all heroes" option therefore accepts any non-null hero.
            return hero != null;
        }

        public static bool isSolider(Agent agent)
        {
            // The IsHuman test keeps mounts out, and the IsHero test keeps heroes out, leaving
            // ordinary human troops.
            return agent != null && agent.IsHuman && !agent.IsHero;
        }

        public static bool IsEnemy(Agent agent1, Agent agent2)
        {
            // Mounts and null agents are never enemies here; only two human agents reach
            // IsEnemyOf.
            if (agent1 == null || agent2 == null || !agent1.IsHuman || !agent2.IsHuman) return false;

            return agent1.IsEnemyOf(agent2);
        }

        public static Hero GetHero(Agent agent)
        {
            // Returns null for a null agent, a missing character, a non-hero agent, or a character
            // that is not a CharacterObject.
            if (agent == null || agent.Character == null || !agent.IsHero)
                return null;

            return agent.Character is CharacterObject characterObject ? characterObject.HeroObject : null;
        }

        public static Hero GetHero(BasicCharacterObject characterObject)
        {
            return characterObject is CharacterObject character ? character.HeroObject : null;
        }

        public static bool IsEnemy(Hero hero)
        {
            return hero.MapFaction.IsAtWarWith(Hero.MainHero.MapFaction);
        }

        /// <summary>
        /// A null key returns default instead of throwing. A missing key also returns default,
        /// because TryGetValue sets the out value to default on a miss.
        /// </summary>
        public static T GetValue<T>(this Dictionary<string, T> dictionary, string key)
        {
            if (key == null)
                return default;

            dictionary.TryGetValue(key, out var value);
            return value;
        }

        /// <summary>
        /// Bool dictionaries bind to this more specific overload. It behaves the same way: false
        /// for a null or missing key.
        /// </summary>
        public static bool GetValue(this Dictionary<string, bool> dictionary, string key)
        {
            var value = false;
            if (key == null)
                return value;

            dictionary.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// For an existing key, step is added to the counter that matches type, and unlisted
        /// KillType values change nothing. The in-place += through the indexer compiles only
        /// because BloodLustStruct is a reference type, so the stored object itself is updated.
        /// </summary>
        public static void UpdateKillCount(this Dictionary<string, BloodLustStruct> dictionary, string key, KillType type, int step = 1)
        {
            if (dictionary.ContainsKey(key))
            {
                switch (type)
                {
                    case KillType.Common:
                        dictionary[key].KillAmount += step;
                        break;
                    case KillType.Arrow:
                        dictionary[key].ArrowKillAmount += step;
                        break;
                    case KillType.Blot:
                        dictionary[key].BoltKillAmount += step;
                        break;
                    case KillType.Throwing:
                        dictionary[key].ThrowingKillAmount += step;
                        break;
                    case KillType.Mount:
                        dictionary[key].MountKillAmount += step;
                        break;
                    case KillType.Killed:
                        dictionary[key].KilledAmount += step;
                        break;

                }
            }
            else
            {
                // A new key is seeded by the BloodLustStruct(type) constructor, and step is not
                // used for this first record.
                dictionary.Add(key, new BloodLustStruct(type));
            }
        }

        public static BloodLustStruct GetValue(this Dictionary<string, BloodLustStruct> dictionary, string key)
        {
            if (dictionary.ContainsKey(key)) return dictionary[key];
            // The zeroed fallback is not added to the dictionary, so changes made to it by the
            // caller are not kept.
            return new BloodLustStruct(0, 0, 0, 0, 0, 0);
        }

        public static bool HasPerk(this Hero hero, PerkObject perkObject)
        {
            return hero.GetPerkValue(perkObject);

        }

        /// <summary>
        /// Applies throwing perks: +1 for WellPrepared, +2 for Saddlebags only when mounted, +2 for
        /// Resourceful. Example: base 2, a mounted hero with all three perks and extractNum 1 gives
        /// 2+1+2+2+1 = 8. The sum is computed as int and cast back to short.
        /// </summary>
        public static short GetArrow(this Agent agent, short baseNum, short extractNum = 0)
        {
            short num = baseNum;
            var hero = GetHero(agent);
            if (HasPerk(hero, DefaultPerks.Throwing.WellPrepared))
            {
                ++num;
            }

            if (HasPerk(hero, DefaultPerks.Throwing.Saddlebags) && agent.HasMount)
            {
                num += 2;
            }

            if (HasPerk(hero, DefaultPerks.Throwing.Resourceful))
            {
                num += 2;
            }

            return (short)(num + extractNum);
        }

        /// <summary>
        /// Compares the blow's raw weapon class code against four fixed values. KillByArrow and
        /// KillByCrossbow below each test two fixed codes in the same way.
        /// </summary>
        public static bool KillByThrowing(KillingBlow killingBlow)
        {
            return killingBlow.WeaponClass == 22
            || killingBlow.WeaponClass == 21
            || killingBlow.WeaponClass == 23
            || killingBlow.WeaponClass == 19;
        }

        public static bool KillByArrow(KillingBlow killingBlow)
        {
            return killingBlow.WeaponClass == 16 || killingBlow.WeaponClass == 12;
        }

        public static bool KillByCrossbow(KillingBlow killingBlow)
        {
            return killingBlow.WeaponClass == 17 || killingBlow.WeaponClass == 13;
        }

        public static bool KillByMount(Agent agent, KillingBlow killingBlow)
        {
            // Counts as a mount kill only when the agent is riding and the blow's weapon class
            // code is 0.
            return agent != null && agent.MountAgent != null && killingBlow.WeaponClass == 0;
        }

        /// <summary>
        /// Covers the ammunition classes only (throwing weapons, arrows and bolts); launcher
        /// classes such as bows are not tested.
        /// </summary>
        public static bool IsRangedWeapon(this WeaponComponentData weaponComponentData) => IsThrowWeapon(weaponComponentData) || IsArrow(weaponComponentData) || IsBolt(weaponComponentData);

        public static bool IsThrowWeapon(this WeaponComponentData weapon)
        {
            return weapon.WeaponClass == WeaponClass.ThrowingAxe
               || weapon.WeaponClass == WeaponClass.ThrowingKnife
               || weapon.WeaponClass == WeaponClass.Javelin
               || weapon.WeaponClass == WeaponClass.Stone;
        }

        public static bool IsArrow(this WeaponComponentData weapon)
        {
            return weapon.WeaponClass == WeaponClass.Arrow;
        }

        public static bool IsBolt(this WeaponComponentData weapon)
        {
            return weapon.WeaponClass == WeaponClass.Bolt;
        }

        public static bool IsMountPlayClan(Agent agent)
        {
            // The agent must be non-null. The decision is made on the mount's rider through the
            // agent overload of IsPlayerClanCompanion.
            return agent.IsMount && agent.RiderAgent != null && IsPlayerClanCompanion(agent.RiderAgent);
        }

        /// <summary>
        /// With isAdded set, baseNum is returned untouched, with no perk bonus and no extractNum.
        /// Otherwise the perk sums match GetArrow.
        /// </summary>
        public static short GetThrowingCount(this Agent agent, short baseNum, short extractNum = 0, bool isAdded = false)
        {
            if (isAdded) return baseNum;
            short num = baseNum;
            var hero = GetHero(agent);
            if (HasPerk(hero, DefaultPerks.Throwing.WellPrepared))
            {
                ++num;
            }

            if (HasPerk(hero, DefaultPerks.Throwing.Saddlebags) && agent.HasMount)
            {
                num += 2;
            }

            if (HasPerk(hero, DefaultPerks.Throwing.Resourceful))
            {
                num += 2;
            }

            return (short)(num + extractNum);
        }

        /// <summary>
        /// DeepQuivers adds 3. Unlike GetThrowingCount, isAdded keeps the perk bonus and drops only
        /// extractNum. Example: base 10 with the perk and extractNum 5 gives 18, or 13 with
        /// isAdded.
        /// </summary>
        public static short GetArrowCount(this Agent agent, short baseNum, short extractNum = 0, bool isAdded = false)
        {
            short num = baseNum;
            var hero = GetHero(agent);
            if (HasPerk(hero, DefaultPerks.Bow.DeepQuivers))
            {
                num += 3;
            }

            return isAdded ? num : (short)(num + extractNum);
        }

        /// <summary>
        /// Fletcher adds 4. isAdded drops only extractNum, as in GetArrowCount.
        /// </summary>
        public static short GetBoltCount(this Agent agent, short baseNum, short extractNum = 0, bool isAdded = false)
        {
            short num = baseNum;
            var hero = GetHero(agent);
            if (HasPerk(hero, DefaultPerks.Crossbow.Fletcher))
            {
                num += 4;
            }

            return isAdded ? num : (short)(num + extractNum);
        }

        /// <summary>
        /// Starts from all noble, non-bandit clans other than the player's. If any of them is at
        /// war with the player clan, only those at war remain; otherwise the choice is from all of
        /// them. Callers need at least one such clan, because indexing an empty list throws.
        /// </summary>
        public static Clan GetRandomClan()
        {
            // 使用TaleWorlds API获取随机贵族家族
            var nobleClans = Campaign.Current.Clans.ToList().FindAll(c => c.IsNoble && !c.IsBanditFaction);
            nobleClans.Remove(Clan.PlayerClan);

            if (nobleClans.Exists(c => c.IsAtWarWith(Clan.PlayerClan)))
            {
                nobleClans.RemoveAll(c => !c.IsAtWarWith(Clan.PlayerClan));
            }

            var random = new Random();
            var randomIndex = random.Next(nobleClans.Count);
            return nobleClans[randomIndex];

        }

        /// <summary>
        /// Picks a random template whose occupation matches the argument and whose gender matches
        /// the given soldier.
        /// </summary>
        public static CharacterObject GetTemplate(this MBReadOnlyList<CharacterObject> templates, CharacterObject soldier,
            Occupation occupation)
        {
            return templates.GetRandomElementWithPredicate(x => x.Occupation == occupation && x.IsFemale == soldier.IsFemale) ?? templates.GetRandomElementWithPredicate(x => x.Occupation == occupation && x.IsFemale == soldier.IsFemale);
        }

        public static string DefaultString(this string str, string defaultString)
        {
            // Only null or zero-length strings are replaced; whitespace-only text is returned as
            // is.
            return str == null || str.Length <= 0 ? defaultString : str;
        }

        /// <summary>
        /// Null or empty lists give default(T); otherwise the index is uniform over 0 to Count - 1.
        /// </summary>
        public static T RandomItem<T>(this List<T> items)
        {
            var random = new Random();
            return items != null && items.Count > 0 ? items[random.Next(0, items.Count)] : default(T);
        }

        public static bool IsRandom(int rate)
        {
            // Next(0, 100) yields 0 to 99 and the comparison is strict. A rate of 30 passes for
            // n from 0 to 29, which is 30 in 100. A rate of 0 never passes, and a rate of 100 or
            // more always passes.
            var n = Random.Next(0, 100);
            return rate > n;
        }

        /// <summary>
        /// The entry order must match the case numbers in IsApplicableHero(Hero).
        /// </summary>
        public static MCM.Common.Dropdown<string> GetApplicableHeroes(int index = 1)
        {
            return new MCM.Common.Dropdown<string>(new string[]
            {
                ConfigTextConstants.ApplicableOnlyPlayer,
                ConfigTextConstants.ApplicablePlayerClan,
                ConfigTextConstants.ApplicableEnemy,
                ConfigTextConstants.ApplicableAllHero
            }, index);
        }

        /// <summary>
        /// Two options, index 0 for death and 1 for kill; the default argument selects the second.
        /// </summary>
        public static MCM.Common.Dropdown<string> GetApplicableSoliderKill(int index = 1)
        {
            return new MCM.Common.Dropdown<string>(new string[]
            {
                SoliderConfigConstants.SoliderApplyDead,
                SoliderConfigConstants.SoliderApplyKill
            }, index);
        }

        public static bool GetValueOrDefault(this bool? value)
        {
            // This call binds to Nullable<bool>'s own instance method, not to this extension, so
            // there is no recursion. Null gives false.
            return value.GetValueOrDefault();
        }

        public static bool IsApplicableTown(this Town town)
        {
            // Walks two Owner links to reach a Hero; a null at any link gives false.
            var hero = town?.Owner?.Owner;
            return hero != null && IsApplicableHero(hero);
        }

        public static bool IsApplicableSettlement(this Settlement settlement)
        {
            // A settlement's Owner is already a Hero, so one link is enough here.
            var hero = settlement?.Owner;
            return hero != null && IsApplicableHero(hero);
        }

        public static bool IsApplicableVillage(this Village village)
        {
            var hero = village?.Owner?.Owner;
            return hero != null && IsApplicableHero(hero);
        }

        public static bool IsPlayerParty(this PartyBase party)
        {
            Hero owner;
            // Reading Owner is wrapped because it can throw NullReferenceException. The message is
            // logged and the party is treated as not the player's.
            try
            {
                owner = party?.Owner;
            }
            catch (NullReferenceException ex)
            {
                Log.ErrorMessage(ex.Message);
                return false;
            }

            // Caravans are excluded even when the player owns them.
            if (party != null && party.MobileParty?.IsCaravan == true)
                return false;

            // The pattern needs a non-null owner flagged as the human player character.
            return owner is { IsHumanPlayerCharacter: true };
        }

        public static bool IsPlayerSide(this ISiegeEventSide side)
        {
            // True when any party on this side's siege list is the player's. A null side or a null
            // party list gives false.
            return side?.GetInvolvedPartiesForEventType(MapEvent.BattleTypes.Siege)?.Any(x => x.IsPlayerParty()) ?? false;
        }
        /// <summary>
        /// Builds one line each for level, current/maximum health and eight skill values, every
        /// line ending in a newline.
        /// </summary>
        public static string GetHint(Agent agent)
        {
            try
            {
                // The cast throws for characters that are not CharacterObject; that and any other
                // exception make the method return "error".
                var character = (CharacterObject)agent.Character;
                var toolTipContent = new TextObject("{=jh_character_level}Level: ")?.ToString()
                                     + character.Level +
                                     "\n" + new TextObject("{=jh_character_health}Health: ")?.ToString()
                                     + agent.Health + "/" + agent.HealthLimit
                                     + "\n" + new TextObject("{=jh_skill_one_handed}One-Handed: ")?.ToString() + character.GetSkillValue(DefaultSkills.OneHanded)
                                     + "\n" + new TextObject("{=jh_skill_two_handed}Two-Handed: ")?.ToString() + character.GetSkillValue(DefaultSkills.TwoHanded)
                                     + "\n" + new TextObject("{=jh_skill_polearm}Polearm: ")?.ToString() + character.GetSkillValue(DefaultSkills.Polearm)
                                     + "\n" + new TextObject("{=jh_skill_bow}Bow: ")?.ToString() + character.GetSkillValue(DefaultSkills.Bow)
                                     + "\n" + new TextObject("{=jh_skill_crossbow}Crossbow: ")?.ToString() + character.GetSkillValue(DefaultSkills.Crossbow)
                                     + "\n" + new TextObject("{=jh_skill_throwing}Throwing: ")?.ToString() + character.GetSkillValue(DefaultSkills.Throwing)
                                     + "\n" + new TextObject("{=jh_skill_riding}Riding: ")?.ToString() + character.GetSkillValue(DefaultSkills.Riding)
                                     + "\n" + new TextObject("{=jh_skill_athletics}Athletics: ")?.ToString() + character.GetSkillValue(DefaultSkills.Athletics)
                                     + "\n";
                return toolTipContent;
            }
            catch (Exception)
            {
                return "error";
            }
        }

        /// <summary>
        /// Joins GetHint's text, the kills per tier, the defeated lords and the score block, in
        /// that order. Agents missing from either dictionary count as having none there, and any
        /// exception returns "error".
        /// </summary>
        public static string GetPromotionHint(Agent agent, Dictionary<Agent, List<Hero>> lordDefeatingAgents, Dictionary<Agent, List<Agent>> agentKillTiers)
        {
            try
            {
                var basicInfo = GetHint(agent);
                var scoreInfo = "";
                
                // Calculate lord count and lord names
                var lordCount = lordDefeatingAgents.ContainsKey(agent) ? lordDefeatingAgents[agent].Count : 0;
                var lordNamesText = "";
                if (lordCount > 0)
                {
                    var lordNames = lordDefeatingAgents[agent].Select(hero => hero.Name?.ToString() ?? "Unknown").ToList();
                    // Shows at most five names and appends an ellipsis when there are more.
                    lordNamesText = string.Join(", ", lordNames.Take(5));
                    if (lordNames.Count > 5) lordNamesText += ", ...";
                    lordNamesText = new TextObject("{=promotion_lord_names}Defeated Lords: {LORDS}")
                        .SetTextVariable("LORDS", lordNamesText) + "\n";
                }
                else
                {
                    lordNamesText = new TextObject("{=promotion_no_lords}No Lords Defeated") + "\n";
                }

                // Calculate soldier kills by tier and names
                var soldierKillsText = "";
                if (agentKillTiers.ContainsKey(agent) && agentKillTiers[agent].Count > 0)
                {
                    // Groups the killed agents by tier in ascending order; characters that are not
                    // CharacterObject count as tier 0.
                    var tierGroups = agentKillTiers[agent].GroupBy(a => (a.Character as CharacterObject)?.Tier ?? 0).OrderBy(g => g.Key);
                    foreach (var tierGroup in tierGroups)
                    {
                        var tier = tierGroup.Key;
                        var count = tierGroup.Count();
                        var names = tierGroup.Select(a => a.Name?.ToString() ?? "Unknown").ToList();
                        var namesText = string.Join(", ", names.Take(5));
                        if (names.Count > 5) namesText += ", ...";
                        
                        soldierKillsText += new TextObject("{=promotion_tier_kills}Kill {TIER} Tier: {COUNT} ({NAMES})")
                            .SetTextVariable("TIER", tier)
                            .SetTextVariable("COUNT", count)
                            .SetTextVariable("NAMES", namesText) + "\n";
                    }
                }
                else
                {
                    soldierKillsText = new TextObject("{=promotion_no_kills}No Soldier Kills") + "\n";
                }
                
                // Calculate total score
                var totalScore = (agentKillTiers.ContainsKey(agent) ? agentKillTiers[agent].Sum(a => ((a.Character as CharacterObject)?.Tier ?? 0) + 1) : 0) + lordCount * 10;
                var renownCost = totalScore * BloodSoliderSettings.Instance.RenownCostMultiplier;
                
                // Total Kills reads agent.KillCount, so it can differ from the count kept in
                // agentKillTiers.
                scoreInfo += new TextObject("{=promotion_score}Score: {SCORE}").SetTextVariable("SCORE", totalScore) + "\n"
                           + new TextObject("{=promotion_total_kills}Total Kills: {KILLS}").SetTextVariable("KILLS", agent.KillCount) + "\n"
                           + new TextObject("{=promotion_lord_count}Lord Count: {COUNT}").SetTextVariable("COUNT", lordCount) + "\n"
                           + new TextObject("{=promotion_renown_cost}Renown Cost: {COST}").SetTextVariable("COST", renownCost.ToString("F1")) + "\n";
                
                return basicInfo + soldierKillsText + lordNamesText + scoreInfo;
            }
            catch (Exception)
            {
                return "error";
            }
        }
    }
}   
