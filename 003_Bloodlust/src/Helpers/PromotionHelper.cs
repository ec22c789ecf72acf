/*
 * Turns a soldier agent in battle into a new campaign hero. It resolves the agent's troop, picks a
 * culture notable or lord template, creates and names the hero, and joins it either to the
 * player's party as a companion or clan member, or to an active war party of an AI clan. It then
 * copies troop skills, which may be boosted by the soldier-dead count, and adds a flat bonus to
 * every skill. After that it enforces a minimum level and assigns attributes and perks. For the
 * player clan, the live agent is rebuilt with the hero's character. Dialog helpers let the player
 * rename a player-clan hero or companion through a text inquiry.
 */
using BloodLust.constants;
using BloodLust.mcm;
using System;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using SandBox.Missions.MissionLogics;
using TaleWorlds.ObjectSystem;
using Extensions = TaleWorlds.CampaignSystem.Extensions;
using HeroCreator = TaleWorlds.CampaignSystem.HeroCreator;

namespace BloodLust.helpers
{
    public static class PromotionHelper
    {
        /// <summary>
        /// Player-side entry point: it only acts for agents on the player team and outside arena
        /// combat. It promotes with the given occupation, and the default of Wanderer makes the new
        /// hero a companion.
        /// </summary>
        public static void PromoteFriendlySolider(int increaseSkill, Agent affectorAgent, Clan clan, bool auto = true, Occupation occupation = Occupation.Wanderer)
        {
            if (affectorAgent.Team != Mission.Current.PlayerTeam || Mission.Current.CombatType == Mission.MissionCombatType.ArenaCombat)
                return;

            PromoteSoldier(increaseSkill, affectorAgent, clan, occupation);
        }

        /// <summary>
        /// AI entry point: it skips the team and arena checks and always promotes as a Lord.
        /// </summary>
        public static void PromoteAISoldier(int increaseSkill, Agent affectorAgent, Clan clan)
        {
            PromoteSoldier(increaseSkill, affectorAgent, clan, Occupation.Lord);
        }

        private static void PromoteSoldier(int increaseSkill, Agent affectorAgent, Clan clan, Occupation occupation)
        {
            // A player-clan promotion also requires the agent to be on the player team, so an
            // agent from another team never joins the player clan.
            if (clan == null || (clan == Clan.PlayerClan && affectorAgent.Team != Mission.Current.PlayerTeam))
                return;

            // The troop is looked up by its string id, so the hero is built from the registered
            // troop object. A character that is not a CharacterObject yields a null id.
            var soldier = GetValidCharacterObject((affectorAgent.Character as CharacterObject)?.StringId);
            if (soldier == null)
                return;

            var characterTemplate = FindCharacterTemplate(soldier, occupation, clan);
            if (characterTemplate != null)
            {
                var specialHero = CreateAndInitializeHero(characterTemplate, soldier);
                SetRandomHeroName(specialHero);
                specialHero.SetNewOccupation(occupation);

                if (clan == Clan.PlayerClan)
                {
                    // Only player-clan promotions show the message; AI promotions happen silently.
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
                    // Only the player's agent is rebuilt: it gets the hero's character and goes
                    // through the agent build logic again.
                    UpdateAgentStatus(affectorAgent, specialHero);
                }
                else
                {
                    specialHero.Clan = clan;
                    // Uses the clan's first war party whose party is active; if none exists, the
                    // hero belongs to the clan but is in no party.
                    var party = clan?.WarPartyComponents?.FirstOrDefault(p => p.Party.IsActive)?.Party.MobileParty;
                    if (party != null)
                    {
                        AddHeroToPartyAction.Apply(specialHero, party, true);
                    }
                }

                // Skills are first raised to the troop's values, then the flat bonus is added on
                // top, then the level floor is enforced. Attributes and perks are assigned last.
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
                AddHeroToPartyAction.Apply(specialHero, party, true);
            }
        }

        private static void UpdateAgentStatus(Agent agent, Hero hero)
        {
            agent.Character = hero.CharacterObject;
            var battleAgentLogic = Mission.Current.GetMissionBehavior<BattleAgentLogic>();
            // Missions without a BattleAgentLogic behavior skip the rebuild.
            battleAgentLogic?.OnAgentBuild(agent, null);
        }

        private static CharacterObject GetValidCharacterObject(string id)
        {
            return Game.Current.ObjectManager.GetObject<CharacterObject>(id);
        }

        private static void SetRandomHeroName(Hero hero)
        {
            HeroName heroName;
            if (hero.IsFemale)
            {
                heroName = BloodLust.mcm.BloodSoliderSettings.HeroNameLoader.DeduplicateFeMaleHeroes?.RandomItem();
            }
            else
            {
                heroName = BloodLust.mcm.BloodSoliderSettings.HeroNameLoader.DeduplicateMaleHeroes?.RandomItem();
            }

            string titleName = heroName?.Titles?.RandomItem();
            // If there is no name list or the picked name has no titles, the hero keeps the
            // template's name.
            if (heroName != null && titleName != null)
            {
                // The full name is the quoted title joined directly to the name, e.g. title T and
                // name N give “T”N, while the first name is N alone.
                hero.SetName(new TextObject($"“{titleName}”" + heroName.Name), new TextObject(heroName.Name));
                if (heroName.Age > 0)
                {
                    // Sets the birthday so the hero's age equals the configured age; a zero or
                    // negative age keeps the template's age.
                    hero.SetBirthDay(CampaignTime.Now - CampaignTime.Years(heroName.Age));
                }
                if (!string.IsNullOrEmpty(heroName.Description))
                {
                    hero.EncyclopediaText = new TextObject(heroName.Description);
                }

                // Records the chosen name in the shared list for the hero's gender.
                if(hero.IsFemale) BloodLust.behaviors.CommonBehavior.FeMaleHeroNameList.Add(heroName.Name);
                else BloodLust.behaviors.CommonBehavior.MaleHeroNameList.Add(heroName.Name);

            }
        }

        // 修改英雄名称的选项条件判断
        public static bool GetNameChangeCondition()
        {
            // True only while a one-to-one conversation is running, the rename setting is on, and
            // the hero is in the player clan or is a player companion.
            return Hero.OneToOneConversationHero != null &&
                   BloodSoliderSettings.Instance.PromotionChangeName &&
                  ( Hero.OneToOneConversationHero.Clan == Clan.PlayerClan ||
                   Hero.OneToOneConversationHero.IsPlayerCompanion);
        }

        // 修改英雄名称的选项执行逻辑
        public static void GetNameChanceConsequence()
        {
            // Shows a text prompt with only an affirmative button labelled from str_done; the
            // entered text goes to ChangeHeroName.
            InformationManager.ShowTextInquiry(
              new TextInquiryData(
                  SoliderConfigConstants.InputHeroName,
                  string.Empty,
                  true,
                  false,
                  GameTexts.FindText("str_done").ToString(),
                  null,
                  ChangeHeroName,
                  null),
                  false,
                  false
                );
        }

        private static void ChangeHeroName(string s)
        {
            // Uses the entered text for both the full name and the first name.
            Hero.OneToOneConversationHero.SetName(new TextObject(s), new TextObject(s));
        }

        private static CharacterObject FindCharacterTemplate(CharacterObject soldier, Occupation occupation, Clan clan)
        {
            var culture = soldier.Culture;
            // A null list makes its comparison false, so the fallback to the clan culture only
            // happens when both template lists exist and are empty.
            if (culture.LordTemplates?.Count <= 0 && culture.NotableTemplates?.Count <= 0)
            {
                culture = clan.Culture;
            }

            // Lord and Wanderer promotions try a matching notable template first; other
            // occupations go straight to lord templates.
            if (occupation == Occupation.Lord || occupation == Occupation.Wanderer)
            {
                var templates = culture?.NotableTemplates;
                if (templates != null)
                {
                    var notableTemplate = Helper.GetTemplate(templates, soldier, occupation);
                    if (notableTemplate != null)
                    {
                        return notableTemplate;
                    }
                }
            }

            // Last resort: a random lord template from the clan culture, or the fixed
            // imperial_wanderer_son character when that culture has none.
            return clan.Culture?.LordTemplates != null && clan.Culture.LordTemplates.Any()
                ? clan.Culture.LordTemplates.GetRandomElement()
                : CharacterObject.Find("imperial_wanderer_son");
        }

        private static Hero CreateAndInitializeHero(CharacterObject template, CharacterObject soldier, float levelFactor = 1f)
        {
            // The hero is built from the template, but its culture and formation group are taken
            // from the soldier.
            var hero = HeroCreator.CreateSpecialHero(template);
            if(BloodLust.mcm.BloodSoliderSettings.Instance.PromotionIsAlwaysFemale)
            hero.IsFemale = true;
            hero.Culture = soldier.Culture;
            hero.CharacterObject.DefaultFormationGroup = soldier.DefaultFormationGroup;
            // The hero is set to Active before the hero-created event fires, and gold and
            // equipment are given after it.
            hero.ChangeState(Hero.CharacterStates.Active);
            CampaignEventDispatcher.Instance.OnHeroCreated(hero);
            GiveGoldAction.ApplyBetweenCharacters(null, hero, 5000, false);
            CharacterHelper.TryEquipHero(hero, soldier);
            // The initial level is the soldier's level times levelFactor, truncated, e.g. level 21
            // with a factor of 0.5 gives 10.
            hero.HeroDeveloper.SetInitialLevel((int)(soldier.Level * levelFactor));
            CharacterHelper.AddTraitVariance(hero);
            return hero;
        }


        private static void InitAllSoldierSkills(Hero hero, CharacterObject soldier, Agent sourceAgent)
        {
            // Each skill is only raised, never lowered, e.g. a hero skill of 30 with a source
            // value of 80 changes by 50, while a source value of 20 changes nothing.
            foreach (var skill in Extensions.Skills.All)
            {
                int sourceSkillValue = GetPromotionSourceSkillValue(sourceAgent, soldier, skill);
                var skillValue = hero.GetSkillValue(skill);

                if (sourceSkillValue > 0)
                {
                    int increase = sourceSkillValue - skillValue;
                    if (increase > 0)
                    {
                        hero.HeroDeveloper.ChangeSkillLevel(skill, increase);
                    }
                }
            }
            // Unspent focus points grow by half and are truncated, e.g. 5 becomes 7.
            hero.HeroDeveloper.UnspentFocusPoints = (int)(hero.HeroDeveloper.UnspentFocusPoints * 1.5f);
        }

        [Obsolete("请使用 InitAllSoldierSkills 代替")]
        private static void InitSoliderSkills(Hero hero, CharacterObject soldier)
        {
            // Passing a null agent makes the source value the plain troop skill, with no kill
            // boost.
            InitAllSoldierSkills(hero, soldier, null);
        }

        private static int GetPromotionSourceSkillValue(Agent sourceAgent, CharacterObject soldier, SkillObject skill)
        {
            if (soldier == null || skill == null)
                return 0;

            int soldierSkill = soldier.GetSkillValue(skill);

            try
            {
                // Heroes, non-human agents, a null agent or the soldier-dead setting being off all
                // give the troop's base skill.
                if (sourceAgent == null || sourceAgent.IsHero || !sourceAgent.IsHuman || !BloodSoliderSettings.Instance.EnableSoliderDead)
                    return soldierSkill;

                bool isFriendSoldier = false;
                bool isEnemySoldier = false;
                // An agent from a party origin counts as friendly only if that party is the
                // player's main party, and as an enemy otherwise; other origins are classified by
                // the mission helper.
                if (sourceAgent.Origin is TaleWorlds.CampaignSystem.AgentOrigins.PartyGroupAgentOrigin playerSoldierOrign)
                {
                    isFriendSoldier =playerSoldierOrign.Party == PartyBase.MainParty;
                    isEnemySoldier = !isFriendSoldier;
                }
                else
                {
                    isFriendSoldier = MissionHelper.IsFriendSolider(sourceAgent);
                    isEnemySoldier = MissionHelper.IsEnemySolider(sourceAgent);
                }
                int killCount = MissionHelper.GetSoliderDeadAmount(sourceAgent, isEnemySoldier, isFriendSoldier);
                // With no recorded deaths or a non-positive kill setting, no boost is applied.
                if (killCount <= 0 || BloodSoliderSettings.Instance.IncreaseSkillNeedKilledAmount <= 0)
                    return soldierSkill;

                var skillValue = new TaleWorlds.CampaignSystem.ExplainedNumber(soldierSkill);
                MissionHelper.AddResultBasedOnKillCount(ref skillValue, BloodSoliderSettings.Instance.IncreaseSkillNeedKilledAmount, killCount);
                // Math.Max keeps the result from dropping below the base skill, and any exception
                // in the boost falls back to the base skill.
                return Math.Max(soldierSkill, (int)skillValue.ResultNumber);
            }
            catch
            {
                return soldierSkill;
            }
        }

        private static void EnsurePromotedHeroLevel(Hero hero, CharacterObject soldier)
        {
            if (hero == null)
                return;

            // The level floor is the soldier's level and at least 1; a null soldier gives a floor
            // of 1.
            int minLevel = Math.Max(1, soldier?.Level ?? 1);
            if (hero.Level < minLevel)
                hero.Level = minLevel;
        }

        private static void DisplayPromotionMessage(CharacterObject soldier, Hero specialHero)
        {
            // The message template is filled with the old troop name as soldierName and the new
            // hero name as newName.
            var message = SoliderConfigConstants.SoliderPromotionMessage
                .SetTextVariable("soldierName", soldier.Name);
            message = message.SetTextVariable("newName", specialHero.Name);

            Log.CommonMessage(message, TextColor.Orange);
        }
        private static void IncreaseAttributesAndSkills(Hero hero, int increasedSkills)
        {
            IncreaseSkill(hero, increasedSkills);
        }

        private static void IncreaseSkill(Hero hero, int increasedSkills)
        {
            foreach (var skill in Extensions.Skills.All)
            {
                // The same amount is added to every skill in the skill list.
                hero.HeroDeveloper.ChangeSkillLevel(skill, increasedSkills);
            }
        }
    }
}
