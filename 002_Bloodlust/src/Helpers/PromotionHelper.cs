/*
 * Turns a battlefield soldier agent into a campaign hero. The public entry points filter by team
 * and battle type, then PromoteSoldier does the work: it resolves the agent's troop, picks a
 * character template, creates and names the hero, attaches it to a clan and a party, and lifts its
 * skills and level from the source troop. Skill seeding runs in a fixed order: source-troop skills
 * first, then a flat bonus on every skill, then a level floor, then the CharacterHelper attribute
 * and perk passes. A separate pair of methods backs a conversation option that lets the player
 * rename a hero of their clan or a companion.
 */
using BloodLust.constants;
using BloodLust.mcm;
using System;
using System.Linq;
using SandBox.Missions.MissionLogics;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.AgentOrigins;
using BloodLust.behaviors;

namespace BloodLust.helpers
{
    public static class PromotionHelper
    {
        /// <summary>
        /// Only agents on the player's team are promoted here, and never in arena combat. The
        /// occupation defaults to Wanderer, which makes a player-clan hero join as a companion.
        /// </summary>
        public static void PromoteFriendlySolider(int increaseSkill, Agent affectorAgent, Clan clan, bool auto = true, Occupation occupation = Occupation.Wanderer)
        {
            if (affectorAgent.Team != Mission.Current.PlayerTeam || Mission.Current.CombatType == Mission.MissionCombatType.ArenaCombat) return;

            PromoteSoldier(increaseSkill, affectorAgent, clan, occupation);
        }

        /// <summary>
        /// Promotes with occupation Lord and runs no team check of its own. PromoteSoldier still
        /// rejects player-clan promotions from agents outside the player's team.
        /// </summary>
        public static void PromoteAISoldier(int increaseSkill, Agent affectorAgent, Clan clan)
        {
            PromoteSoldier(increaseSkill, affectorAgent, clan, Occupation.Lord);
        }

        private static void PromoteSoldier(int increaseSkill, Agent affectorAgent, Clan clan, Occupation occupation)
        {
            // Stops on a null clan. It also stops for the player clan when the agent fights
            // outside the player's team, so a player-clan hero is only made from the player's own
            // side.
            if (clan == null || (clan == Clan.PlayerClan && affectorAgent.Team != Mission.Current.PlayerTeam)) return;

            var soldier = affectorAgent.Character as CharacterObject;
            // The agent's character is looked up again in the object manager by StringId. If it is
            // not a CharacterObject, or nothing matches the id, the promotion ends here.
            soldier = GetValidCharacterObject(soldier?.StringId);
            if (soldier == null)
            {
                return;
            }

            // Nothing is created when no template is found. FindCharacterTemplate ends with a
            // lookup of a fixed id, so null here means that lookup also failed.
            CharacterObject heroTemplate = FindCharacterTemplate(soldier, occupation, clan);
            if (heroTemplate != null)
            {
                Hero specialHero = CreateAndInitializeHero(heroTemplate, soldier);
                SetRandomHeroName(specialHero);
                specialHero.SetNewOccupation(occupation);

                // Player-clan heroes are announced and joined to the clan, as a companion for
                // Wanderer or by direct clan assignment otherwise. They are then put in the main
                // party, and the battlefield agent is switched to the new hero.
                if (clan == Clan.PlayerClan)
                {
                    DisplayPromotionMessage(soldier, specialHero);
                    if (occupation == Occupation.Wanderer)
                    {
                        AddCompanionAction.Apply(clan, specialHero);
                    }
                    else
                    {
                        specialHero.Clan = clan;
                    }
                    AddHeroToParty(specialHero, MobileParty.MainParty);
                    UpdateAgentStatus(affectorAgent, specialHero);
                }
                else
                {
                    specialHero.Clan = clan;
                    // Other clans get the hero in their first war party whose party is active. If
                    // there is none, the hero stays in the clan without a party.
                    var mobileParty = clan?.WarPartyComponents?.FirstOrDefault(p => p.Party.IsActive)?.Party.MobileParty;
                    if (mobileParty != null)
                    {
                        AddHeroToPartyAction.Apply(specialHero, mobileParty);
                    }
                }

                // The order matters here. Source-troop values are matched first, the flat bonus is
                // added on top of them, and the level floor is applied before the CharacterHelper
                // passes.
                InitAllSoldierSkills(specialHero, soldier, affectorAgent);
                IncreaseAttributesAndSkills(specialHero, increaseSkill);
                EnsurePromotedHeroLevel(specialHero, soldier);

                CharacterHelper.AssignAttributesAndSkills(specialHero, 0.7f);
                CharacterHelper.AssignPerks(specialHero);
            }
        }

        private static void AddHeroToParty(Hero specialHero, MobileParty party)
        {
            if (party != null)
            {
                AddHeroToPartyAction.Apply(specialHero, party);
            }
        }

        private static void UpdateAgentStatus(Agent agent, Hero hero)
        {
            agent.Character = hero.CharacterObject;
            // Replacing the agent's Character and re-running BattleAgentLogic.OnAgentBuild gives
            // the live agent the new hero's identity in the current mission. If that logic is
            // absent, the character is still swapped.
            Mission.Current.GetMissionBehavior<BattleAgentLogic>()?.OnAgentBuild(agent, null);
        }

        private static CharacterObject GetValidCharacterObject(string id)
        {
            return Game.Current.ObjectManager.GetObject<CharacterObject>(id);
        }        /// <summary>
                 /// Sets a random name for the hero based on their gender.
                 /// </summary>
        private static void SetRandomHeroName(Hero hero)
        {
            // Names come from deduplicated per-gender lists. If either the name or a title is
            // missing, the hero keeps its template name and no other field changes.
            var heroName = hero.IsFemale ? BloodSoliderSettings.HeroNameLoader.DeduplicateFeMaleHeroes?.RandomItem() : BloodSoliderSettings.HeroNameLoader.DeduplicateMaleHeroes?.RandomItem();
            var title = heroName?.Titles?.RandomItem();
            if (heroName != null && title != null)
            {
                // The full name wraps the title in curly quotes before the name, e.g. title Red
                // and name Ulf give “Red”Ulf. The short name is the bare name.
                hero.SetName(new TextObject($"“{title}”{heroName.Name}"), new TextObject(heroName.Name));

                if (heroName.Age > 0)
                {
                    // The birthday is set that many years before now, so the hero's age matches
                    // the entry.
                    hero.SetBirthDay(CampaignTime.Now - CampaignTime.Years(heroName.Age));
                }

                if (!string.IsNullOrEmpty(heroName.Description))
                {
                    hero.EncyclopediaText = new TextObject(heroName.Description);
                }

                // Each name that is used is recorded in the CommonBehavior list for the hero's
                // gender.
                if (hero.IsFemale) { CommonBehavior.FeMaleHeroNameList.Add(heroName.Name); }
                else { CommonBehavior.MaleHeroNameList.Add(heroName.Name); };
            }
        }

        public static bool GetNameChangeCondition()
        {
            // The rename option needs an active one-to-one conversation and the
            // PromotionChangeName setting. The hero must also be in the player's clan or be a
            // player companion.
            return Hero.OneToOneConversationHero != null &&
                   BloodSoliderSettings.Instance.PromotionChangeName &&
                   (Hero.OneToOneConversationHero.Clan == Clan.PlayerClan || Hero.OneToOneConversationHero.IsPlayerCompanion);
        }

        public static void GetNameChanceConsequence()
        {
            // Opens a text box with a single button labelled by the str_done game text and no
            // cancel option. The entered string goes to ChangeHeroName.
            InformationManager.ShowTextInquiry(new TextInquiryData(
                SoliderConfigConstants.InputHeroName, string.Empty, true, false,
                GameTexts.FindText("str_done").ToString(), null, ChangeHeroName, null));
        }        /// <summary>
                 /// Changes the name of the current hero.
                 /// </summary>
        private static void ChangeHeroName(string s)
        {
            // Both the full name and the short name become the typed string, with no title.
            Hero.OneToOneConversationHero.SetName(new TextObject(s), new TextObject(s));
        }

        /// <summary>
        /// Finds a template character for the specified soldier, occupation, and clan.
        /// </summary>
        private static CharacterObject FindCharacterTemplate(CharacterObject soldier, Occupation occupation, Clan clan)
        {
            var cultureObject = soldier.Culture;

            // Switches to the clan's culture only when both template lists exist and are empty. A
            // null list makes the lifted comparison false, so the soldier's culture is kept.
            if (cultureObject.LordTemplates?.Count <= 0 && cultureObject.NotableTemplates?.Count <= 0)
            {
                cultureObject = clan.Culture;
            }

            // Lord and Wanderer promotions first try a notable template matched to the soldier and
            // occupation.
            if (occupation == Occupation.Lord || occupation == Occupation.Wanderer)
            {
                CharacterObject specialTemplate = cultureObject?.NotableTemplates?.GetTemplate(soldier, occupation);

                if (specialTemplate != null)
                {
                    return specialTemplate;
                }
            }

            // Otherwise a random lord template of the clan's culture is used. Templates whose
            // gender matches the soldier are preferred, and any lord template is used when none
            // match.
            if (clan.Culture?.LordTemplates != null && clan.Culture.LordTemplates.Any())
            {
                var lordTemplate = clan.Culture.LordTemplates
                    .Where(template => template.IsFemale == soldier.IsFemale)
                    .ToList();

                return lordTemplate.Any() ? lordTemplate.GetRandomElement() : clan.Culture.LordTemplates.GetRandomElement();
            }

            return CharacterObject.Find("imperial_wanderer_son");
        }

        private static Hero CreateAndInitializeHero(CharacterObject template, CharacterObject soldier, float levelFactor = 1.0f)
        {
            var hero = HeroCreator.CreateSpecialHero(template, null, null, null);

            // The hero is female when the always-female setting is on or the soldier is female.
            // Culture and formation group are copied from the soldier, not the template.
            hero.IsFemale = BloodLust.mcm.BloodSoliderSettings.Instance.PromotionIsAlwaysFemale || soldier.IsFemale;
            hero.Culture = soldier.Culture;
            hero.CharacterObject.DefaultFormationGroup = soldier.DefaultFormationGroup;
            hero.ChangeState(Hero.CharacterStates.Active);

            // Dispatched after the hero becomes active and before gold, equipment and level are
            // applied.
            CampaignEventDispatcher.Instance.OnHeroCreated(hero);

            // Every promoted hero starts with 5000 gold, given with no giving hero.
            GiveGoldAction.ApplyBetweenCharacters(null, hero, 5000, false);
            CharacterHelper.TryEquipHero(hero, soldier);

            // The initial level is the soldier's level times levelFactor, truncated. With the
            // default factor 1.0, a level 21 troop gives level 21.
            hero.HeroDeveloper.SetInitialLevel((int)(soldier.Level * levelFactor));

            CharacterHelper.AddTraitVariance(hero);

            return hero;
        }

        private static void InitAllSoldierSkills(Hero hero, CharacterObject soldier, Agent sourceAgent)
        {
            foreach (SkillObject item in TaleWorlds.CampaignSystem.Extensions.Skills.All)
            {
                // A skill is only ever raised here. With a source value of 80 and a hero value of
                // 30 the hero gains 50. A hero value of 100 is left as is, and a source value of 0
                // is skipped.
                int promotionSkillValue = GetPromotionSourceSkillValue(sourceAgent, soldier, item);
                int heroSkillValue = hero.GetSkillValue(item);
                if (promotionSkillValue > 0)
                {
                    int skillGap = promotionSkillValue - heroSkillValue;
                    if (skillGap > 0)
                    {
                        hero.HeroDeveloper.ChangeSkillLevel(item, skillGap);
                    }
                }
            }

            // Unspent focus points are scaled by 1.5 and truncated, e.g. 5 becomes 7.
            hero.HeroDeveloper.UnspentFocusPoints = (int)(hero.HeroDeveloper.UnspentFocusPoints * 1.5f);
        }

        [Obsolete("Use InitAllSoldierSkills instead.")]
        private static void InitSoliderSkills(Hero hero, CharacterObject soldier)
        {
            // Passes no agent, so every source value is the troop's plain skill value.
            InitAllSoldierSkills(hero, soldier, null);
        }

        private static int GetPromotionSourceSkillValue(Agent sourceAgent, CharacterObject soldier, TaleWorlds.Core.SkillObject skill)
        {
            if (soldier == null || skill == null)
            {
                // A missing soldier or skill contributes 0, which InitAllSoldierSkills skips.
                return 0;
            }

            int skillValue = soldier.GetSkillValue(skill);
            try
            {
                // The plain troop value is used for no agent, a hero agent, a non-human agent, or
                // when the EnableSoliderDead setting is off.
                if (sourceAgent == null || sourceAgent.IsHero || !sourceAgent.IsHuman || !BloodSoliderSettings.Instance.EnableSoliderDead)
                {
                    return skillValue;
                }

                bool isFriendSource = false;
                bool isEnemySource = false;
                // Agents from a party count as friendly only when that party is the main party,
                // and as enemy otherwise. Other origins are classified by MissionHelper.
                if (sourceAgent.Origin is PartyGroupAgentOrigin originParty)
                {
                    isFriendSource = originParty.Party == PartyBase.MainParty;
                    isEnemySource = !isFriendSource;
                }
                else
                {
                    isFriendSource = MissionHelper.IsFriendSolider(sourceAgent);
                    isEnemySource = MissionHelper.IsEnemySolider(sourceAgent);
                }

                int killAmount = MissionHelper.GetSoliderDeadAmount(sourceAgent, isEnemySource, isFriendSource);
                // The plain value is kept when the kill count is zero or less, or when the
                // kills-needed setting is zero or less.
                if (killAmount <= 0 || BloodSoliderSettings.Instance.IncreaseSkillNeedKilledAmount <= 0)
                {
                    return skillValue;
                }

                var increasedAmount = new ExplainedNumber(skillValue);
                MissionHelper.AddResultBasedOnKillCount(
                    ref increasedAmount,
                    BloodSoliderSettings.Instance.IncreaseSkillNeedKilledAmount,
                    killAmount,
                    1);
                // The kill-based result is truncated and never allowed below the troop's own
                // value.
                return Math.Max(skillValue, (int)increasedAmount.ResultNumber);
            }
            catch
            {
                // Any exception in the kill-based path falls back to the plain troop value.
                return skillValue;
            }
        }

        private static void EnsurePromotedHeroLevel(Hero hero, CharacterObject soldier)
        {
            if (hero == null)
            {
                return;
            }

            // The floor is the soldier's level, with a minimum of 1, e.g. a missing soldier or
            // level 0 gives 1. A hero already above the floor keeps its level.
            int minimumLevel = Math.Max(1, soldier?.Level ?? 1);
            if (hero.Level < minimumLevel)
            {
                hero.Level = minimumLevel;
            }
        }

        /// <summary>
        /// Displays a message indicating the promotion of a soldier to a special hero.
        /// </summary>
        private static void DisplayPromotionMessage(CharacterObject soldier, Hero specialHero)
        {
            // Fills the soldierName and newName variables of the shared promotion message before
            // logging it in orange.
            TextObject textObject = SoliderConfigConstants.SoliderPromotionMessage
                .SetTextVariable("soldierName", soldier.Name);
            textObject = textObject.SetTextVariable("newName", specialHero.Name);

            Log.CommonMessage(textObject, TextColor.Orange);
        }

        /// <summary>
        /// Increases the skills of the specified hero by the given amount.
        /// </summary>
        private static void IncreaseAttributesAndSkills(Hero hero, int increasedSkills)
        {
            // Forwards to IncreaseSkill only.
            IncreaseSkill(hero, increasedSkills);
        }

        /// <summary>
        /// Increases the skill levels of the specified hero by the given amount.
        /// </summary>
        private static void IncreaseSkill(Hero hero, int increasedSkills)
        {
            foreach (SkillObject item in TaleWorlds.CampaignSystem.Extensions.Skills.All)
            {
                // The same amount is added to every skill, e.g. 10 adds 10 to each.
                hero.HeroDeveloper.ChangeSkillLevel(item, increasedSkills);
            }
        }
    }
}
