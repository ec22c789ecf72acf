/*
 * Decides which heroes, agents and settlements a mod feature applies to, sorts killing blows by
 * weapon class, adds perk bonuses to ammo counts, and builds hover text for agents. Most of these
 * checks meet at IsApplicableHero, which turns the SelectedIndex of the static ApplicableHeroes
 * dropdown into one of four hero filters. The static dropdown fields and their string lists are
 * shared state, and their list order fixes the indices that callers and the switch rely on.
 * GetPromotionHint starts from GetHint's text and adds kill lines, lord lines and a score with a
 * renown cost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BloodLust.constants;
using BloodLust.mcm;
using Bloodlust.Utils;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.CampaignSystem.Siege;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace BloodLust.helpers
{
  public static class Helper {
        /// <summary>
        /// Built with index 1 (player clan). Its SelectedIndex is read on every IsApplicableHero
        /// call, so changing the selection or replacing the field changes filtering everywhere at
        /// once.
        /// </summary>
        public static MCM.Common.Dropdown<string> ApplicableHeroes = GetApplicableHeroes();
        /// <summary>
        /// Built with index 0, so the first entry, SoliderApplyDead, is selected at start, even
        /// though the method's own default index is 1.
        /// </summary>
        public static MCM.Common.Dropdown<string> ApplicableSoliderMethod = GetApplicableSoliderKill(0);

        /// <summary>
        /// Each label is turned into a plain string once, when the class initializes. The list
        /// order fixes the dropdown indices: 0 is Square and 5 is Random Scatter.
        /// </summary>
        public static readonly List<string> ArrowPatternList =
            new()
            {
                new TextObject("{=jh_square}Square").ToString(), new TextObject("{=jh_circle}Circle").ToString(), new TextObject("{=jh_horizontalLine}Horizontal Line").ToString()
                , new TextObject("{=jh_FiveStart}Pentagram").ToString(), new TextObject("{=jh_Spiral}Spiral").ToString(), new TextObject("{=jh_RandomScatter}Random Scatter").ToString()
            };

        /// <summary>
        /// Index 0 is None and index 1 is Fire Arrow. The ArrowEffect dropdown starts at 0.
        /// </summary>
        public static List<string> ArrowEffectList = new List<string>
        {
            new TextObject("{=jh_none}None").ToString(), new TextObject("{=jh_fire}Fire Arrow").ToString()
        };

        /// <summary>
        /// Index 0 is Hero, 1 is Soldier and 2 is Random Hero. CloneMethodsDropdown starts at 0.
        /// </summary>
        public static List<string> CloneMethods = new()
        {
            new TextObject("{=jh_cloneHero}Hero").ToString(),
            new TextObject("{=jh_cloneTroop}Soldier").ToString(),
            new TextObject("{=bl_cloneRandomHero}Random Hero").ToString()
        };

        /// <summary>
        /// Static field initializers run in the order they appear in the text, so this needs
        /// CloneMethods declared above it. Moving it higher would pass a null list.
        /// </summary>
        public static MCM.Common.Dropdown<string> CloneMethodsDropdown = new MCM.Common.Dropdown<string>(CloneMethods, 0);

        public static MCM.Common.Dropdown<string> ArrowEffect = new MCM.Common.Dropdown<string>(ArrowEffectList, 0);

        /// <summary>
        /// Depends on ArrowPatternList being initialized first, for the same reason as the other
        /// dropdowns. Index 0 (Square) is selected at start.
        /// </summary>
        public static MCM.Common.Dropdown<string> ArrowPattern =
            new MCM.Common.Dropdown<string>(
                ArrowPatternList
                , 0);

        public static List<string> PromotionHeroOccupation = new()
        {
            new TextObject("{=jh_lord}Lord").ToString(), new TextObject("{=jh_wanderer}Wanderer").ToString()
        };
        
        /// <summary>
        /// Starts at index 0, Lord. Like the others, it must stay below PromotionHeroOccupation.
        /// </summary>
        public static MCM.Common.Dropdown<string> PromotionHeroOccupations = new MCM.Common.Dropdown<string>(PromotionHeroOccupation, 0);

        /// <summary>
        /// Returns the display text of the current choice, not its index, so comparing it with a
        /// constant depends on the current language.
        /// </summary>
        public static string ApplicableHeroText => Helper.ApplicableHeroes.SelectedValue;

        /// <summary>
        /// A null agent or a non-hero agent short-circuits to false before any Hero lookup takes
        /// place.
        /// </summary>
        public static bool IsApplicableHero(Agent agent) => (agent?.IsHero == true) && IsApplicableHero(GetHero(agent));

        /// <summary>
        /// Applies the hero filter first and then the optional team restriction. A hero who passes
        /// the filter but fights on another team is rejected when the setting is on.
        /// </summary>
        public static bool IsApplicableHeroForBuff(this Agent agent)
        {
            if (!IsApplicableHero(agent))
                return false;

            // The settings Instance is read on every call, so toggling the option takes effect at
            // once without a restart.
            if (BloodLust.mcm.BloodLustSettings.Instance.HeroBuffOnlyPlayerTeam)
                return IsOnPlayerTeam(agent);

            return true;
        }

        /// <summary>
        /// Unlike IsApplicableHeroForBuff, this skips the hero filter entirely. Any non-null agent
        /// passes unless the player-team-only setting is on.
        /// </summary>
        public static bool IsHeroBuffAllowedForCurrentTeam(Agent agent)
        {
            if (agent == null)
                return false;

            if (BloodLust.mcm.BloodLustSettings.Instance.HeroBuffOnlyPlayerTeam)
                return IsOnPlayerTeam(agent);

            return true;
        }

        /// <summary>
        /// Returns false when there is no current mission, the agent has no team, or the mission
        /// has no player team. Reference equality with PlayerTeam decides the result.
        /// </summary>
        public static bool IsOnPlayerTeam(Agent agent)
        {
            var mission = Mission.Current;
            if (agent?.Team != null && mission?.PlayerTeam != null)
                return agent.Team == mission.PlayerTeam;

            return false;
        }

        public static bool IsApplicableHero(Hero hero)
        {
            if (hero == null)
                return false;

            // Index mapping: 0 is the main hero only, 1 is the player's clan and companions, 2 is
            // heroes whose faction the player's faction is at war with, and 3 is any hero. Any
            // other index falls back to the clan check.
            switch (Helper.ApplicableHeroes.SelectedIndex)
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

        /// <summary>
        /// Yields null outside a running game, or when the player troop is not a CharacterObject.
        /// Every check built on it then returns false.
        /// </summary>
        private static Hero GetMainHero() => (Game.Current?.PlayerTroop as CharacterObject)?.HeroObject;

        public static bool IsPlayer(Hero hero)
        {
            var gameHero = Helper.GetMainHero();
            return (hero != null) && (gameHero != null) && (hero == gameHero);
        }

        public static bool IsPlayer(this Agent agent) => agent?.IsPlayerUnit == true;

        /// <summary>
        /// True for the main hero, and for a hero whose CompanionOf or Clan is the player's clan.
        /// If the player has no clan, only the main hero passes.
        /// </summary>
        public static bool IsPlayerClanCompanion(Hero hero)
        {
            var gameHero = Helper.GetMainHero();
            var gameHeroClan = gameHero?.Clan;
            return (hero != null) && (gameHero != null) && ((hero == gameHero) || (gameHeroClan != null) && ((hero.CompanionOf == gameHeroClan) || (hero.Clan == gameHeroClan)));
        }

        /// <summary>
        /// Writes the value into the set held in the non-public DefaultCharacterSkills member,
        /// which is read through ReflectUtil. The object must carry that member as an
        /// MBCharacterSkills for the write to land.
        /// </summary>
        public static void SetCharacterSkillValue(this  CharacterObject characterObject, SkillObject skillObject,int skillValue)
        {
            MBCharacterSkills mbCharacterSkills = ReflectUtil.GetNotPublicVar(characterObject, "DefaultCharacterSkills") as MBCharacterSkills;
            mbCharacterSkills.Skills.SetPropertyValue(skillObject, skillValue);
        }
        
        /// <summary>
        /// IsPlayerClanCompanion also accepts the main hero, so the player is excluded here
        /// explicitly, leaving only clan members and companions.
        /// </summary>
        public static bool IsNotPlayerButClanCompanion(Hero hero) => (hero != null) && (!Helper.IsPlayer(hero) && Helper.IsPlayerClanCompanion(hero));

        /// <summary>
        /// The agent must be non-null, have a Character and be a hero before its Hero is resolved.
        /// </summary>
        public static bool IsPlayerClanCompanion(Agent agent) => (agent != null) && (agent.Character != null) && agent.IsHero && Helper.IsPlayerClanCompanion(Helper.GetHero(agent));

        /// <summary>
        /// Asks whether the player's faction is at war with the hero's faction. A hero without a
        /// map faction, or the absence of a main hero, gives false.
        /// </summary>
        private static bool IsEnemyHero(Hero hero)
        {
            var gameHero = Helper.GetMainHero();
            var mapFaction = gameHero?.MapFaction;
            return (hero?.MapFaction != null && mapFaction != null) && (mapFaction.IsAtWarWith(hero.MapFaction));
        }

        public static bool IsHero(this Agent agent) => agent?.IsHero == true;

        public static bool IsHero(Hero hero) => hero != null;

        /// <summary>
        /// IsHuman keeps mounts out, and the null-conditional keeps a null agent at false.
        /// </summary>
        public static bool isSolider(Agent agent) => agent?.IsHuman == true && agent?.IsHero != true;

        /// <summary>
        /// Both agents must be human, so a horse is never counted as an enemy by this check.
        /// </summary>
        public static bool IsEnemy(Agent agent1, Agent agent2) => agent1?.IsHuman == true && agent2?.IsHuman == true && agent1.IsEnemyOf(agent2);
        /// <summary>
        /// Returns null for non-hero agents even when their character has a HeroObject. This is the
        /// overload that most of the agent-based checks use.
        /// </summary>
        public static Hero GetHero(this Agent agent) => (agent?.Character == null || !agent.IsHero) ? null : (agent.Character as CharacterObject)?.HeroObject;
        /// <summary>
        /// Has no IsHero check, so any CharacterObject's HeroObject is returned. For a
        /// non-CharacterObject the result is null.
        /// </summary>
        public static Hero GetHero(BasicCharacterObject characterObject) => (characterObject as CharacterObject)?.HeroObject;
        /// <summary>
        /// Asks the hero's faction about war with the player's faction, the reverse direction of
        /// IsEnemyHero. Either faction being null gives false.
        /// </summary>
        public static bool IsEnemy(Hero hero)
        {
            var gameHero = Helper.GetMainHero();
            var mapFaction = gameHero?.MapFaction;
            return (hero?.MapFaction != null && mapFaction != null) && (hero.MapFaction.IsAtWarWith(mapFaction));
        }

        /// <summary>
        /// A null key returns default(T) instead of letting the dictionary throw. A missing key
        /// also gives default, because TryGetValue sets the out value to default.
        /// </summary>
        public static T GetValue<T>(this Dictionary<string, T> dictionary, string key)
        {
            if (key == null)
                return default(T);

            dictionary.TryGetValue(key, out T t);
            return t;
        }

        /// <summary>
        /// Overload resolution picks this non-generic version for bool dictionaries. Both a null
        /// key and a missing key give false.
        /// </summary>
        public static bool GetValue(this Dictionary<string, bool> dictionary, string key)
        {
            bool value = false;
            if (key == null)
                return value;

            dictionary.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// The += through the indexer only compiles if BloodLustStruct is a reference type, so the
        /// stored object is changed in place. A new key is created through the
        /// BloodLustStruct(type) constructor, and step is not added on that call. The key must not
        /// be null.
        /// </summary>
        public static void UpdateKillCount(this Dictionary<string, BloodLustStruct> dictionary, string key, KillType type,int step = 1)
        {
            if (dictionary.ContainsKey(key))
            {
                // A KillType value with no case here leaves an existing entry unchanged.
                switch (type)
                {
                    case KillType.Common:
                        dictionary[key].KillAmount+=step;
                        break;
                    case KillType.Arrow:
                        dictionary[key].ArrowKillAmount+=step;
                        break;
                    case KillType.Blot:
                        dictionary[key].BoltKillAmount+=step;
                        break;
                    case KillType.Throwing:
                        dictionary[key].ThrowingKillAmount+=step;
                        break;
                    case KillType.Mount:
                        dictionary[key].MountKillAmount+=step;
                        break;
                    case KillType.Killed:
                        dictionary[key].KilledAmount+=step;
                        break;
                }
            }
            else
            {
                dictionary.Add(key,new BloodLustStruct(type));
            }
        }
        /// <summary>
        /// A missing key returns a new zeroed object that is not stored, so changing it does not
        /// reach the dictionary.
        /// </summary>
        public static BloodLustStruct GetValue(this Dictionary<string, BloodLustStruct> dictionary, string key)
        {
            if (dictionary.ContainsKey(key))
            {
                return dictionary[key];
            }
            else
            {
                return new BloodLustStruct(0,0,0,0,0,0);
            }
        }

        /// <summary>
        /// Thin wrapper so perk checks read as hero.HasPerk(perk).
        /// </summary>
        public static bool HasPerk(this Hero hero,PerkObject perkObject) => hero.GetPerkValue(perkObject);
       /// <summary>
       /// Adds throwing perks to baseNum: WellPrepared +1, Saddlebags +2 only when mounted,
       /// Resourceful +2, then extractNum. For example, base 10, all perks, mounted, extractNum 1
       /// gives 16. The agent is expected to be a hero.
       /// </summary>
       public static  short GetArrow(this  Agent agent,short baseNum, short extractNum = 0)
        {
            short arrowShort = baseNum;
  
            var hero = Helper.GetHero(agent);
            if (hero.HasPerk(DefaultPerks.Throwing.WellPrepared))
                arrowShort += 1;
            if (hero.HasPerk(DefaultPerks.Throwing.Saddlebags) && agent.HasMount)
                arrowShort += 2;
            if (hero.HasPerk(DefaultPerks.Throwing.Resourceful))
                arrowShort += 2;
            return (short)(arrowShort + extractNum);
        }
        /// <summary>
        /// KillingBlow stores its weapon class as an int, so each enum value is cast before
        /// comparing. Knives, axes, javelins and stones count as throwing.
        /// </summary>
        public static bool KillByThrowing(KillingBlow killingBlow)
        {
            return killingBlow.WeaponClass == (int)WeaponClass.ThrowingKnife || killingBlow.WeaponClass == (int)WeaponClass.ThrowingAxe || killingBlow.WeaponClass == (int)WeaponClass.Javelin || killingBlow.WeaponClass == (int)WeaponClass.Stone;
        }
        
        /// <summary>
        /// Both the launcher class and the ammo class count, so either one recorded on the blow
        /// marks a bow kill.
        /// </summary>
        public static bool KillByArrow(KillingBlow killingBlow)
        {
            return killingBlow.WeaponClass == (int)WeaponClass.Bow || killingBlow.WeaponClass == (int)WeaponClass.Arrow;
        }
        
        public static bool KillByCrossbow(KillingBlow killingBlow)
        {
            return killingBlow.WeaponClass == (int)WeaponClass.Crossbow || killingBlow.WeaponClass == (int)WeaponClass.Bolt;
        }
        /// <summary>
        /// A blow with Undefined weapon class counts as a mount kill only if the agent has a mount.
        /// The same blow from a rider without a mount counts as neither.
        /// </summary>
        public static bool KillByMount(Agent agent,KillingBlow killingBlow)
        {
            return agent?.MountAgent != null && killingBlow.WeaponClass == (int)WeaponClass.Undefined;
        }
        
        /// <summary>
        /// Only ammo classes and thrown weapons count here. Bow and Crossbow launcher classes
        /// return false, unlike in KillByArrow and KillByCrossbow.
        /// </summary>
        public static bool IsRangedWeapon(this WeaponComponentData weaponComponentData) => IsThrowWeapon(weaponComponentData) || IsArrow(weaponComponentData) || IsBolt(weaponComponentData);
        
         public static bool IsThrowWeapon(this WeaponComponentData weapon) => weapon.WeaponClass == WeaponClass.ThrowingKnife || weapon.WeaponClass == WeaponClass.ThrowingAxe || weapon.WeaponClass == WeaponClass.Javelin || weapon.WeaponClass == WeaponClass.Stone;

        public static bool IsArrow(this WeaponComponentData weapon) => weapon.WeaponClass == WeaponClass.Arrow;

        public static bool IsBolt(this WeaponComponentData weapon) => weapon.WeaponClass == WeaponClass.Bolt;
        
        /// <summary>
        /// The agent must not be null. True for a mount whose rider passes the player-clan check,
        /// including the player's own horse.
        /// </summary>
        public static bool IsMountPlayClan(Agent agent)
        {
            return agent.IsMount && agent.RiderAgent != null && IsPlayerClanCompanion(agent.RiderAgent);
        }
        
        /// <summary>
        /// When isAdded is true, baseNum comes back untouched, with no perks and no extractNum.
        /// Otherwise the bonuses match GetArrow: base 5, WellPrepared and Resourceful, not mounted,
        /// extractNum 0 gives 8.
        /// </summary>
        public static  short GetThrowingCount(this  Agent agent,short baseNum, short extractNum = 0,bool isAdded = false)
        {
            if (isAdded)
                return baseNum;
            
            short arrowShort = baseNum;
  
            var hero = Helper.GetHero(agent);
            if (hero.HasPerk(DefaultPerks.Throwing.WellPrepared))
                arrowShort += 1;
            if (hero.HasPerk(DefaultPerks.Throwing.Saddlebags) && agent.HasMount)
                arrowShort += 2;
            if (hero.HasPerk(DefaultPerks.Throwing.Resourceful))
                arrowShort += 2;
            return (short)(arrowShort + extractNum);
        }
        /// <summary>
        /// DeepQuivers adds 3 in both modes, and isAdded only drops extractNum, unlike
        /// GetThrowingCount. For example, base 20 and extract 5 gives 28, or 23 when isAdded is
        /// true.
        /// </summary>
        public static  short GetArrowCount(this  Agent agent,short baseNum, short extractNum = 0,bool isAdded = false)
        { 
            short arrowShort = baseNum;
            var hero = Helper.GetHero(agent);
            if (hero.HasPerk(DefaultPerks.Bow.DeepQuivers))
                arrowShort += 3;
            return isAdded ? arrowShort : (short)(arrowShort + extractNum);
        }
        
          /// <summary>
          /// Fletcher adds 4, and isAdded drops only extractNum. For example, base 12 and extract 2
          /// gives 18, or 16 when isAdded is true.
          /// </summary>
          public static  short GetBoltCount(this  Agent agent,short baseNum, short extractNum = 0,bool isAdded = false)
        { 
            short arrowShort = baseNum;
            var hero = Helper.GetHero(agent);
            if (hero.HasPerk(DefaultPerks.Crossbow.Fletcher))
                arrowShort += 4;
            return isAdded ? arrowShort : (short)(arrowShort + extractNum);
        }
          
          /// <summary>
          /// Keeps noble, non-bandit clans other than the player's. If any of them is at war with
          /// the player's clan, only those at-war clans remain. With no clans left, Next(0) returns
          /// 0 and indexing the empty list throws ArgumentOutOfRangeException.
          /// </summary>
          public static Clan GetRandomClan()
          {
              List<Clan> clans = new List<Clan>(Campaign.Current.Clans)
                  .FindAll(c => c.IsNoble && c.IsBanditFaction == false);
          
              clans.Remove(Clan.PlayerClan);
          
              if (clans.Exists(c => c.IsAtWarWith(Clan.PlayerClan)))
              {
                  clans.RemoveAll(c => c.IsAtWarWith(Clan.PlayerClan) == false);
              }
          
              // A new Random is created on every call rather than using the shared Random field.
              Random random = new Random();
              int randomIndex = random.Next(clans.Count);
              return clans[randomIndex];
          }
          
          /// <summary>
          /// Picks a random template whose Occupation matches and whose IsFemale equals the
          /// soldier's. The result may be null when the picker finds no match, and callers receive
          /// it as is.
          /// </summary>
          public static CharacterObject GetTemplate(this MBReadOnlyList<CharacterObject> templates,CharacterObject soldier, Occupation occupation)
          {
              CharacterObject characterObject = TaleWorlds.Core.Extensions.GetRandomElementWithPredicate<CharacterObject>(templates, delegate(CharacterObject x)
              {
                  return x.Occupation == occupation && x.IsFemale == soldier.IsFemale;
              });
              if (characterObject == null)
              {
                  characterObject = TaleWorlds.Core.Extensions.GetRandomElementWithPredicate<CharacterObject>(templates, delegate(CharacterObject x)
                  {
                      return x.Occupation == occupation && x.IsFemale == soldier.IsFemale;
                  });
              }
              return characterObject;
          }
          
          /// <summary>
          /// A null or empty string gives the default, while whitespace-only text is returned
          /// unchanged.
          /// </summary>
          public static string DefaultString(this string str, string defaultString)
          {
              return string.IsNullOrEmpty(str) ? defaultString : str;
          }

          /// <summary>
          /// A null or empty list gives default(T). Otherwise Next(0, Count) picks an index from 0
          /// to Count minus 1.
          /// </summary>
          public static T RandomItem<T>(this List<T> items)
          {
              var rd = new Random();
              return items != null && items.Count > 0 ? items[rd.Next(0, items.Count)] : default;
          }
          
          /// <summary>
          /// Shared generator for IsRandom, so rolls made close together do not repeat the same
          /// sequence.
          /// </summary>
          private static readonly Random Random = new Random();
          /// <summary>
          /// Next(0, 100) yields 0 to 99, so a rate of 30 succeeds on 30 of 100 rolls, a rate of 0
          /// never succeeds, and 100 or more always succeeds.
          /// </summary>
          public static bool IsRandom(int rate) => rate > Random.Next(0, 100) ? true : false;
          
          /// <summary>
          /// The order of these four entries is the index contract that the IsApplicableHero switch
          /// depends on. The default index of 1 selects the player clan.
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
          /// Index 0 is the dead option and index 1 is the kill option.
          /// </summary>
          public static MCM.Common.Dropdown<string> GetApplicableSoliderKill(int index = 1) => new MCM.Common.Dropdown<string>(new string[]
          {
              SoliderConfigConstants.SoliderApplyDead,
              SoliderConfigConstants.SoliderApplyKill
          }, index);
          
          /// <summary>
          /// A null value is reported as false.
          /// </summary>
          public static bool GetValueOrDefault(this Nullable<bool> value) => value.GetValueOrDefault();

          /// <summary>
          /// The town's owner is a party, and the hero who owns that party is what the filter
          /// tests. Any missing link gives false.
          /// </summary>
          public static bool IsApplicableTown(this Town town) => town?.Owner?.Owner != null && Helper.IsApplicableHero(town.Owner.Owner);

          /// <summary>
          /// Settlement.Owner is already a Hero, so no extra owner hop is needed, unlike for towns
          /// and villages.
          /// </summary>
          public static bool IsApplicableSettlement(this Settlement settlement) => settlement?.Owner != null && Helper.IsApplicableHero(settlement.Owner);

          public static bool IsApplicableVillage(this Village village) => village?.Owner?.Owner != null && Helper.IsApplicableHero(village.Owner.Owner);
          
          /// <summary>
          /// The owner read is wrapped because a NullReferenceException from it is logged and
          /// treated as not the player's party. Caravans return false even when the player owns
          /// them.
          /// </summary>
          public static bool IsPlayerParty(this PartyBase party)
          {
              Hero owner;
              try
              {
                  owner = party?.Owner;
              }
              catch (NullReferenceException ex)
              {
                  Log.ErrorMessage(ex.Message);
                  return false;
              }
              if (party?.MobileParty?.IsCaravan == true)
                  return false;
              
              return owner != null && owner.IsHumanPlayerCharacter;
          } 
          /// <summary>
          /// True when any party on the siege side passes IsPlayerParty. A null side or a null
          /// party list falls to false through the == true comparison.
          /// </summary>
          public static bool IsPlayerSide(this ISiegeEventSide side) => side?.GetInvolvedPartiesForEventType(MapEvent.BattleTypes.Siege)?.Any(x => x.IsPlayerParty()) == true;
          
          /// <summary>
          /// Builds ten newline-ended lines: level, current over maximum health, and eight combat
          /// skills. A character that is not a CharacterObject, or any other exception, returns
          /// "error".
          /// </summary>
          public static string GetHint(Agent agent)
          {
              try
              {
                CharacterObject heroObject = agent.Character as CharacterObject;
                
                string hintText = 
                    new  TextObject("{=jh_character_level}Level: ")?.ToString() + heroObject.Level+"\n"+
                    new  TextObject("{=jh_character_health}Health: ")?.ToString() + agent.Health+"/"+agent.HealthLimit+"\n"+
                    new  TextObject("{=jh_skill_one_handed}One-Handed: ")?.ToString() + heroObject.GetSkillValue(DefaultSkills.OneHanded) +"\n"+
                    new  TextObject("{=jh_skill_two_handed}Two-Handed: ")?.ToString() + heroObject.GetSkillValue(DefaultSkills.TwoHanded) +"\n"+
                    new  TextObject("{=jh_skill_polearm}Polearm: ")?.ToString() + heroObject.GetSkillValue(DefaultSkills.Polearm) +"\n"+
                    new  TextObject("{=jh_skill_bow}Bow: ")?.ToString() + heroObject.GetSkillValue(DefaultSkills.Bow)+"\n"+
                    new  TextObject("{=jh_skill_crossbow}Crossbow: ")?.ToString() + heroObject.GetSkillValue(DefaultSkills.Crossbow)+"\n"+
                    new  TextObject("{=jh_skill_throwing}Throwing: ")?.ToString() + heroObject.GetSkillValue(DefaultSkills.Throwing)+"\n"+
                    new  TextObject("{=jh_skill_riding}Riding: ")?.ToString() + heroObject.GetSkillValue(DefaultSkills.Riding)+"\n"+
                    new  TextObject("{=jh_skill_athletics}Athletics: ")?.ToString() + heroObject.GetSkillValue(DefaultSkills.Athletics)+"\n";
                return hintText;
              }
              catch (Exception)
              {
                return "error";
              }
          }

          /// <summary>
          /// The result joins GetHint's text, then the tier kill lines, then the lord line, then
          /// the score block, in that order.
          /// </summary>
          public static string GetPromotionHint(Agent agent,
              Dictionary<Agent, List<Hero>> lordDefeatingAgents,
              Dictionary<Agent, List<Agent>> agentKillTiers)
          {
              try
              {
                  string hintText = GetHint(agent);
                  

                  string scoreText = "";
                  // The number of lord entries recorded for this agent, or 0 when it has none. It
                  // is also shown as Lord Count.
                  int lordNames = lordDefeatingAgents.ContainsKey(agent)
                      ? lordDefeatingAgents[agent].Count
                      : 0;

                  string killInfo = "";
                  if (lordNames > 0)
                  {
                      List<string> lordNames2 = lordDefeatingAgents[agent]
                          .Select(hero => hero.Name?.ToString() ?? "Unknown")
                          .ToList();
                      
                      // At most five names are listed, with ", ..." added when there are more.
                      // Nameless heroes appear as Unknown.
                      killInfo = String.Join(", ", lordNames2.Take(5));
                      if (lordNames2.Count > 5) killInfo += ", ...";
                      
                      killInfo = new TextObject("{=promotion_lord_names}Defeated Lords: {LORDS}")
                                     .SetTextVariable("LORDS", killInfo)
                                 .ToString() +"\n";
                  }
                  else
                  {
                      killInfo =new TextObject("{=promotion_no_lords}No Lords Defeated").ToString()+"\n";
                  }
                  
                  
                  string tierKills = "";
                  if (agentKillTiers.ContainsKey(agent) && agentKillTiers[agent].Count > 0)
                  {
                      // Kills are grouped by the victim's tier in ascending order. Victims without
                      // a CharacterObject are counted as tier 0.
                      var tierGroups = agentKillTiers[agent]
                          .GroupBy(a => (a.Character as CharacterObject)?.Tier ?? 0)
                          .OrderBy(g => g.Key)
                          .Select(g => new 
                          { 
                              Tier = g.Key, 
                              Count = g.Count(), 
                              Names = g.Select(a => a.Name?.ToString() ?? "Unknown").ToList()
                          });

                      foreach (var tierGroup in tierGroups)
                      {
                          string tierNames = String.Join(", ", tierGroup.Names.Take(5));
                          if (tierGroup.Names.Count > 5) tierNames += ", ...";

                          tierKills += new TextObject("{=promotion_tier_kills}Kill {TIER} Tier: {COUNT} ({NAMES})")
                              .SetTextVariable("TIER", tierGroup.Tier)
                              .SetTextVariable("COUNT", tierGroup.Count)
                              .SetTextVariable("NAMES", tierNames)?.ToString() + "\n";
                      }
                  }
                  else
                  {
                      tierKills = new TextObject("{=promotion_no_kills}No Soldier Kills")?.ToString() + "\n";
                  }

                  // Each killed soldier is worth its tier plus 1, and each defeated lord is worth
                  // 10. For example, two tier-3 kills and one tier-1 kill give 4+4+2=10, and two
                  // lords add 20, for a score of 30.
                  int totalScore = (agentKillTiers.ContainsKey(agent) 
                                    ? agentKillTiers[agent].Sum(a => ((a.Character as CharacterObject)?.Tier ?? 0) + 1) 
                                    : 0) + (lordDefeatingAgents.ContainsKey(agent) 
                                      ? lordDefeatingAgents[agent].Count * 10 
                                      : 0);
                  
                  // Renown cost is score times the multiplier: 30 times 1.5 gives 45.0, formatted
                  // with one decimal below.
                  float gpCost = totalScore * BloodSoliderSettings.Instance.RenownCostMultiplier;

                  // Total Kills comes from agent.KillCount, not from the tracked lists, so it can
                  // differ from the tier lines above.
                  scoreText = new TextObject("{=promotion_score}Score: {SCORE}")
                      .SetTextVariable("SCORE", totalScore).ToString() + "\n" +
                              new TextObject("{=promotion_total_kills}Total Kills: {KILLS}")
                                  .SetTextVariable("KILLS", agent.KillCount).ToString() + "\n" +
                              new TextObject("{=promotion_lord_count}Lord Count: {COUNT}")
                                  .SetTextVariable("COUNT", lordNames).ToString() + "\n" +
                              new TextObject("{=promotion_renown_cost}Renown Cost: {COST}")
                                  .SetTextVariable("COST", gpCost.ToString("F1")).ToString() + "\n";

                  return hintText + tierKills + killInfo + scoreText;
              }
                  catch (Exception)
                  {
                      return "error";
                  }
          }
          
          
      }
}
