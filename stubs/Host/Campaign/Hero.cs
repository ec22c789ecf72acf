// Stand-in for the game host's API (TaleWorlds.CampaignSystem): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TaleWorlds.CampaignSystem.CharacterDevelopment;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem
{
    // A person of the campaign world: the player, lords, wanderers, notables.
    public partial class Hero : MBObjectBase
    {
        public enum CharacterStates
        {
            NotSpawned,
            Active,
            Fugitive,
            Prisoner,
            Released,
            Dead,
            Disabled,
            Traveling
        }

        public const int HeroComesOfAge = 18;

        private static int _nextId;

        private readonly PropertyOwner<SkillObject> _skills = new PropertyOwner<SkillObject>();

        private readonly PropertyOwner<CharacterAttribute> _attributes = new PropertyOwner<CharacterAttribute>();

        private readonly PropertyOwner<TraitObject> _traits = new PropertyOwner<TraitObject>();

        private readonly HashSet<PerkObject> _perks = new HashSet<PerkObject>();

        private Clan _clan;

        private Clan _companionOf;

        private MobileParty _partyBelongedTo;

        public static Hero MainHero { get; set; }

        public static Hero OneToOneConversationHero { get; set; }

        public static List<Hero> AllAliveHeroes => Campaign.Current?.AliveHeroes ?? new List<Hero>();

        public static List<Hero> DeadOrDisabledHeroes => Campaign.Current?.DeadOrDisabledHeroes ?? new List<Hero>();

        // A hero with its own character; it joins the current campaign's world.
        public Hero(string stringId = null, TextObject name = null, bool isFemale = false)
        {
            StringId = stringId ?? "hero_" + (++_nextId);
            Name = name ?? new TextObject(StringId);
            FirstName = Name;
            IsFemale = isFemale;
            CharacterObject = new CharacterObject(this);
            HeroDeveloper = new HeroDeveloper(this);
            BattleEquipment = new Equipment(false);
            CivilianEquipment = new Equipment(true);
            State = CharacterStates.Active;
            BirthDay = CampaignTime.Now - CampaignTime.Years(HeroComesOfAge + 2);
            Campaign.Current?.Register(this);
        }

        public TextObject Name { get; set; }

        public TextObject FirstName { get; set; }

        public TextObject EncyclopediaText { get; set; }

        public bool IsFemale { get; set; }

        public int Level { get; set; } = 1;

        public int Gold { get; set; }

        public int HitPoints { get; set; } = 100;

        public CharacterObject CharacterObject { get; set; }

        public HeroDeveloper HeroDeveloper { get; set; }

        // The hero's equipment sets are its character's, so battle agents made from the
        // character wear them.
        public Equipment BattleEquipment
        {
            get => CharacterObject?.FirstBattleEquipment;
            set => SetEquipment(value, false);
        }

        public Equipment CivilianEquipment
        {
            get => CharacterObject?.FirstCivilianEquipment;
            set => SetEquipment(value, true);
        }

        public CultureObject Culture { get; set; }

        public Occupation Occupation { get; set; } = Occupation.Wanderer;

        public CharacterStates State { get; set; }

        public CampaignTime BirthDay { get; set; }

        public CampaignTime DeathDay { get; set; }

        public Settlement HomeSettlement { get; set; }

        public Settlement BornSettlement { get; set; }

        public Settlement CurrentSettlement { get; set; }

        public IReadOnlyPropertyOwner<CharacterAttribute> CharacterAttributes => _attributes;

        public Clan Clan
        {
            get => _clan;
            set
            {
                if (_clan == value)
                {
                    return;
                }
                _clan?.RemoveHero(this);
                _clan = value;
                _clan?.AddHero(this);
            }
        }

        public Clan CompanionOf
        {
            get => _companionOf;
            set
            {
                if (_companionOf == value)
                {
                    return;
                }
                _companionOf?.RemoveCompanion(this);
                _companionOf = value;
                _companionOf?.AddCompanion(this);
            }
        }

        public MobileParty PartyBelongedTo
        {
            get => _partyBelongedTo;
            set => _partyBelongedTo = value;
        }

        public IFaction MapFaction => Clan?.MapFaction ?? CompanionOf?.MapFaction;

        public bool IsAlive => State != CharacterStates.Dead;

        public float Age => (CampaignTime.Now - BirthDay).ToYears;

        public bool IsChild => Age < HeroComesOfAge;

        public bool IsLord => Occupation == Occupation.Lord;

        public bool IsWanderer => Occupation == Occupation.Wanderer;

        public bool IsHumanPlayerCharacter => this == MainHero;

        public bool IsPlayerCompanion => CompanionOf != null && CompanionOf == Clan.PlayerClan;

        // The companions (heroes whose CompanionOf is this hero's clan) who travel in this hero's party.
        public IEnumerable<Hero> CompanionsInParty
        {
            get
            {
                var roster = PartyBelongedTo?.MemberRoster;
                if (roster == null || Clan == null)
                {
                    return Enumerable.Empty<Hero>();
                }
                return roster.GetTroopRoster()
                    .Where(e => e.Character?.HeroObject != null)
                    .Select(e => e.Character.HeroObject)
                    .Where(h => h != this && h.CompanionOf == Clan)
                    .ToList();
            }
        }

        // The health limit from the campaign's character stats model.
        public int MaxHitPoints
        {
            get
            {
                var model = Campaign.Current?.Models?.CharacterStatsModel;
                // Without a campaign model this stub falls back to a fixed 100, where the game
                // always computes the limit from the model.
                return model != null ? (int)Math.Round(model.MaxHitpoints(CharacterObject).ResultNumber) : 100;
            }
        }

        private void SetEquipment(Equipment equipment, bool civilian)
        {
            var equipments = CharacterObject.AllEquipments;
            int index = equipments.FindIndex(e => e.IsCivilian == civilian);
            if (equipment == null)
            {
                if (index >= 0)
                {
                    equipments.RemoveAt(index);
                }
                return;
            }
            equipment.IsCivilian = civilian;
            if (index >= 0)
            {
                equipments[index] = equipment;
            }
            else if (civilian)
            {
                equipments.Add(equipment);
            }
            else
            {
                equipments.Insert(0, equipment);
            }
        }

        public void SetName(TextObject fullName, TextObject firstName)
        {
            Name = fullName;
            FirstName = firstName;
        }

        public void SetBirthDay(CampaignTime birthday)
        {
            BirthDay = birthday;
        }

        public void SetNewOccupation(Occupation occupation)
        {
            Occupation = occupation;
        }

        public void ChangeState(CharacterStates state)
        {
            State = state;
            if (state == CharacterStates.Dead)
            {
                DeathDay = CampaignTime.Now;
            }
        }

        public void ChangeHeroGold(int changeAmount)
        {
            Gold = (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, (long)Gold + changeAmount));
        }

        public int GetSkillValue(SkillObject skill) => _skills.GetPropertyValue(skill);

        public void SetSkillValue(SkillObject skill, int value) => _skills.SetPropertyValue(skill, value);

        public int GetAttributeValue(CharacterAttribute charAttribute) => _attributes.GetPropertyValue(charAttribute);

        public void SetAttributeValue(CharacterAttribute charAttribute, int value) => _attributes.SetPropertyValue(charAttribute, value);

        public int GetTraitLevel(TraitObject trait) => _traits.GetPropertyValue(trait);

        public void SetTraitLevel(TraitObject trait, int value)
        {
            if (trait != null)
            {
                value = Math.Max(trait.MinValue, Math.Min(trait.MaxValue, value));
            }
            _traits.SetPropertyValue(trait, value);
        }

        public bool GetPerkValue(PerkObject perk) => perk != null && _perks.Contains(perk);

        public void SetPerkValue(PerkObject perk, bool value)
        {
            if (perk == null)
            {
                return;
            }
            if (value)
            {
                _perks.Add(perk);
            }
            else
            {
                _perks.Remove(perk);
            }
        }

        public override string ToString() => Name?.ToString() ?? StringId;
    }

    // A hero's growth: unspent points, focus per skill, skill experience, level.
    public partial class HeroDeveloper
    {
        private readonly Dictionary<SkillObject, int> _focus = new Dictionary<SkillObject, int>();

        private readonly Dictionary<SkillObject, float> _skillXp = new Dictionary<SkillObject, float>();

        public HeroDeveloper(Hero hero)
        {
            Hero = hero;
        }

        public Hero Hero { get; private set; }

        public int UnspentAttributePoints { get; set; }

        public int UnspentFocusPoints { get; set; }

        public int TotalXp { get; set; }

        // The campaign's character development model (none when no campaign runs).
        private static CharacterDevelopmentModel DevelopmentModel => Campaign.Current?.Models?.CharacterDevelopmentModel;

        public int GetFocus(SkillObject skill)
        {
            return skill != null && _focus.TryGetValue(skill, out var focus) ? focus : 0;
        }

        public float GetSkillXp(SkillObject skill)
        {
            return skill != null && _skillXp.TryGetValue(skill, out var xp) ? xp : 0f;
        }

        public bool CanAddFocusToSkill(SkillObject skill)
        {
            // With no campaign running, this stub caps focus per skill at a fixed 5, where the
            // game takes the cap from its character development model.
            return skill != null && GetFocus(skill) < (DevelopmentModel?.MaxFocusPerSkill ?? 5);
        }

        public void AddFocus(SkillObject skill, int changeAmount, bool checkUnspentFocusPoints = true)
        {
            if (skill == null || changeAmount <= 0)
            {
                return;
            }
            if (checkUnspentFocusPoints)
            {
                if (UnspentFocusPoints < changeAmount)
                {
                    return;
                }
                UnspentFocusPoints -= changeAmount;
            }
            _focus[skill] = GetFocus(skill) + changeAmount;
        }

        public void RemoveFocus(SkillObject skill, int changeAmount)
        {
            if (skill == null || changeAmount <= 0)
            {
                return;
            }
            _focus[skill] = Math.Max(0, GetFocus(skill) - changeAmount);
        }

        public void AddAttribute(CharacterAttribute attribute, int changeAmount, bool checkUnspentPoints = true)
        {
            if (attribute == null || changeAmount <= 0)
            {
                return;
            }
            if (checkUnspentPoints)
            {
                if (UnspentAttributePoints < changeAmount)
                {
                    return;
                }
                UnspentAttributePoints -= changeAmount;
            }
            Hero.SetAttributeValue(attribute, Hero.GetAttributeValue(attribute) + changeAmount);
        }

        public void RemoveAttribute(CharacterAttribute attribute, int changeAmount)
        {
            if (attribute == null || changeAmount <= 0)
            {
                return;
            }
            Hero.SetAttributeValue(attribute, Math.Max(0, Hero.GetAttributeValue(attribute) - changeAmount));
        }

        public void AddPerk(PerkObject perk)
        {
            Hero.SetPerkValue(perk, true);
        }

        /// <summary>
        /// This stub ignores shouldNotify and only changes the value, unlike the game, which can
        /// report the skill change when shouldNotify is true.
        /// </summary>
        public void ChangeSkillLevel(SkillObject skill, int changeAmount, bool shouldNotify = true)
        {
            if (skill == null)
            {
                return;
            }
            Hero.SetSkillValue(skill, Math.Max(0, Hero.GetSkillValue(skill) + changeAmount));
            InitializeSkillXp(skill);
        }

        public void SetInitialSkillLevel(SkillObject skill, int newSkillValue)
        {
            if (skill == null)
            {
                return;
            }
            Hero.SetSkillValue(skill, Math.Max(0, newSkillValue));
        }

        // The skill's experience is set to what its current level needs.
        public void InitializeSkillXp(SkillObject skill)
        {
            if (skill == null)
            {
                return;
            }
            _skillXp[skill] = DevelopmentModel?.GetXpRequiredForSkillLevel(Hero.GetSkillValue(skill)) ?? 0;
        }

        public void SetInitialLevel(int level)
        {
            Hero.Level = Math.Max(0, level);
            TotalXp = DevelopmentModel?.SkillsRequiredForLevel(Hero.Level) ?? 0;
        }

        // How much of the raw experience a skill takes in: the learning rate that the campaign's
        // character development model gives for the hero's attributes, focus and skill value.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public float GetFocusFactor(SkillObject skill)
        {
            var model = DevelopmentModel;
            if (model == null || skill == null)
            {
                return 1f;
            }
            return model.CalculateLearningRate(Hero.CharacterAttributes, GetFocus(skill), Hero.GetSkillValue(skill), skill, false).ResultNumber;
        }

        // Experience gained in a skill (scaled by the focus factor); the skill rises by the levels
        // that the model says the new experience reaches.
        public void AddSkillXp(SkillObject skill, float rawXp, bool isAffectedByFocusFactor = true, bool shouldNotify = true)
        {
            if (skill == null || rawXp <= 0f)
            {
                return;
            }
            float gained = isAffectedByFocusFactor ? rawXp * GetFocusFactor(skill) : rawXp;
            if (gained <= 0f)
            {
                return;
            }
            float xp = GetSkillXp(skill) + gained;
            _skillXp[skill] = xp;
            var model = DevelopmentModel;
            int change = model?.GetSkillLevelChange(Hero, skill, xp) ?? 0;
            if (change > 0)
            {
                Hero.SetSkillValue(skill, Hero.GetSkillValue(skill) + change);
            }
        }
    }

    // A character template or a hero's character. A hero's character answers with the hero's
    // name, gender, level, age, culture and skills.
    public partial class CharacterObject : BasicCharacterObject
    {
        private int? _tier;

        private Occupation _occupation;

        public CharacterObject()
        {
        }

        // A troop or template character; it is registered with the game's objects so it can be found by id.
        public CharacterObject(string stringId) : base()
        {
            StringId = stringId;
            Register();
        }

        public CharacterObject(Hero hero)
        {
            HeroObject = hero;
            StringId = hero?.StringId;
            Register();
        }

        private void Register()
        {
            if (StringId != null)
            {
                (Game.Current?.ObjectManager ?? MBObjectManager.Instance)?.RegisterObject(this);
            }
        }

        public Hero HeroObject { get; set; }

        public override TextObject Name
        {
            get => HeroObject != null ? HeroObject.Name : base.Name;
            set
            {
                if (HeroObject != null)
                {
                    HeroObject.Name = value;
                }
                else
                {
                    base.Name = value;
                }
            }
        }

        public override bool IsHero => HeroObject != null;

        public override bool IsFemale
        {
            get => HeroObject != null ? HeroObject.IsFemale : base.IsFemale;
            set
            {
                if (HeroObject != null)
                {
                    HeroObject.IsFemale = value;
                }
                else
                {
                    base.IsFemale = value;
                }
            }
        }

        public override int Level
        {
            get => HeroObject != null ? HeroObject.Level : base.Level;
            set
            {
                if (HeroObject != null)
                {
                    HeroObject.Level = value;
                }
                else
                {
                    base.Level = value;
                }
            }
        }

        public override float Age
        {
            get => HeroObject != null ? HeroObject.Age : base.Age;
            set => base.Age = value;
        }

        public override int HitPoints
        {
            get => HeroObject != null ? HeroObject.HitPoints : base.HitPoints;
            set
            {
                if (HeroObject != null)
                {
                    HeroObject.HitPoints = value;
                }
                else
                {
                    base.HitPoints = value;
                }
            }
        }

        public override int MaxHitPoints
        {
            get => HeroObject != null ? HeroObject.MaxHitPoints : base.MaxHitPoints;
            set => base.MaxHitPoints = value;
        }

        public override bool IsSoldier
        {
            get => HeroObject == null && base.IsSoldier;
            set => base.IsSoldier = value;
        }

        public new CultureObject Culture
        {
            get => HeroObject?.Culture ?? base.Culture as CultureObject;
            set
            {
                if (HeroObject != null)
                {
                    HeroObject.Culture = value;
                }
                base.Culture = value;
            }
        }

        public Occupation Occupation
        {
            get => HeroObject != null ? HeroObject.Occupation : _occupation;
            set
            {
                if (HeroObject != null)
                {
                    HeroObject.Occupation = value;
                }
                _occupation = value;
            }
        }

        public int Tier
        {
            get => _tier ?? Campaign.Current?.Models?.CharacterStatsModel?.GetTier(this) ?? 0;
            set => _tier = value;
        }

        public override int GetSkillValue(SkillObject skill) =>
            HeroObject != null ? HeroObject.GetSkillValue(skill) : base.GetSkillValue(skill);

        public int GetTraitLevel(TraitObject trait) => HeroObject?.GetTraitLevel(trait) ?? 0;

        // Looks a character up by its string id in the game's object manager.
        public static CharacterObject Find(string idString)
        {
            return (Game.Current?.ObjectManager ?? MBObjectManager.Instance)?.GetObject<CharacterObject>(idString);
        }

        // A new character (not a hero's) with the same looks, skills and equipment as the given one.
        public static CharacterObject CreateFrom(CharacterObject character, string newStringId = null)
        {
            if (character == null)
            {
                return null;
            }
            var copy = new CharacterObject(newStringId ?? character.StringId + "_copy");
            copy.FillFrom(character);
            copy.Name = character.Name;
            copy.IsFemale = character.IsFemale;
            copy.Level = character.Level;
            copy.Culture = character.Culture;
            foreach (var skill in Extensions.Skills.All)
            {
                copy.SetSkillValue(skill, character.GetSkillValue(skill));
            }
            copy._occupation = character.Occupation;
            copy._tier = character._tier;
            return copy;
        }
    }

    // A culture: its colours and the characters that serve as templates for new heroes.
    public partial class CultureObject : BasicCultureObject
    {
        public CultureObject()
        {
        }

        public CultureObject(string stringId) : base(stringId)
        {
        }

        public MBReadOnlyList<CharacterObject> LordTemplates { get; set; } = new MBList<CharacterObject>();

        public MBReadOnlyList<CharacterObject> NotableTemplates { get; set; } = new MBList<CharacterObject>();
    }

    // Creates heroes from character templates.
    public static partial class HeroCreator
    {
        public static Hero CreateSpecialHero(CharacterObject template, Settlement bornSettlement = null, Clan faction = null, Clan supporterOfClan = null, int age = -1)
        {
            var hero = new Hero(null, template?.Name, template?.IsFemale ?? false);
            hero.Culture = template?.Culture;
            hero.Occupation = template?.Occupation ?? Occupation.Wanderer;
            hero.BornSettlement = bornSettlement;
            hero.HomeSettlement = bornSettlement;
            hero.Level = Math.Max(1, template?.Level ?? 1);
            if (age >= 0)
            {
                hero.SetBirthDay(CampaignTime.Now - CampaignTime.Years(age));
            }
            if (template != null)
            {
                foreach (var skill in Extensions.Skills.All)
                {
                    hero.SetSkillValue(skill, template.GetSkillValue(skill));
                }
                hero.CharacterObject.FillFrom(template);
                hero.BattleEquipment = hero.BattleEquipment ?? new Equipment(false);
                hero.CivilianEquipment = hero.CivilianEquipment ?? new Equipment(true);
            }
            hero.Clan = faction;
            hero.ChangeState(Hero.CharacterStates.NotSpawned);
            return hero;
        }
    }
}
