// Stand-in for the game host's API (TaleWorlds.Core characters, skills, attributes, cultures): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Core
{
    public enum Occupation
    {
        NotAssigned,
        Wanderer,
        Lord
    }

    public enum BattleSideEnum
    {
        None = -1,
        Defender = 0,
        Attacker = 1
    }

    public enum FormationClass
    {
        Infantry = 0,
        Ranged = 1,
        Cavalry = 2,
        HorseArcher = 3,
        NumberOfRegularFormations = 4,
        Bodyguard = 4,
        NumberOfAllFormations = 5
    }

    // Read access to a value per property (a skill, an attribute, ...).
    public partial interface IReadOnlyPropertyOwner<T>
    {
        int GetPropertyValue(T attribute);

        bool HasProperty(T attribute);
    }

    // A value per property, 0 for anything not set.
    public partial class PropertyOwner<T> : IReadOnlyPropertyOwner<T>
    {
        private readonly Dictionary<T, int> _values = new Dictionary<T, int>();

        public int GetPropertyValue(T attribute) => attribute != null && _values.TryGetValue(attribute, out int value) ? value : 0;

        public void SetPropertyValue(T attribute, int value)
        {
            if (attribute != null)
            {
                _values[attribute] = value;
            }
        }

        public bool HasProperty(T attribute) => attribute != null && _values.ContainsKey(attribute);

        public void CopyFrom(PropertyOwner<T> source)
        {
            _values.Clear();
            if (source != null)
            {
                foreach (var pair in source._values)
                {
                    _values[pair.Key] = pair.Value;
                }
            }
        }
    }

    public partial class CharacterSkills : PropertyOwner<SkillObject>
    {
    }

    // The skill values of a character template.
    public partial class MBCharacterSkills
    {
        public CharacterSkills Skills { get; } = new CharacterSkills();
    }

    public partial class CharacterAttribute : MBObjectBase
    {
        public CharacterAttribute(string stringId) : base(stringId)
        {
            Name = new TextObject(stringId);
        }

        public TextObject Name { get; set; }

        public override string ToString() => Name?.ToString() ?? StringId;
    }

    public partial class SkillObject : MBObjectBase
    {
        public SkillObject(string stringId) : base(stringId)
        {
            Name = new TextObject(stringId);
        }

        public TextObject Name { get; set; }

        // The attributes that govern how fast the skill is learnt.
        public CharacterAttribute[] Attributes { get; set; } = new CharacterAttribute[0];

        public override string ToString() => Name?.ToString() ?? StringId;
    }

    public static partial class DefaultCharacterAttributes
    {
        public static CharacterAttribute Vigor { get; } = new CharacterAttribute("Vigor");
        public static CharacterAttribute Control { get; } = new CharacterAttribute("Control");
        public static CharacterAttribute Endurance { get; } = new CharacterAttribute("Endurance");
        public static CharacterAttribute Cunning { get; } = new CharacterAttribute("Cunning");
        public static CharacterAttribute Social { get; } = new CharacterAttribute("Social");
        public static CharacterAttribute Intelligence { get; } = new CharacterAttribute("Intelligence");
    }

    public static partial class DefaultSkills
    {
        /// <summary>
        /// These skills exist as soon as the type is first used, with no running game. In the host,
        /// the default skills are created and registered with the game when it starts.
        /// </summary>
        private static SkillObject Create(string id, CharacterAttribute attribute) =>
            new SkillObject(id) { Attributes = new[] { attribute } };

        public static SkillObject OneHanded { get; } = Create("OneHanded", DefaultCharacterAttributes.Vigor);
        public static SkillObject TwoHanded { get; } = Create("TwoHanded", DefaultCharacterAttributes.Vigor);
        public static SkillObject Polearm { get; } = Create("Polearm", DefaultCharacterAttributes.Vigor);
        public static SkillObject Bow { get; } = Create("Bow", DefaultCharacterAttributes.Control);
        public static SkillObject Crossbow { get; } = Create("Crossbow", DefaultCharacterAttributes.Control);
        public static SkillObject Throwing { get; } = Create("Throwing", DefaultCharacterAttributes.Control);
        public static SkillObject Riding { get; } = Create("Riding", DefaultCharacterAttributes.Endurance);
        public static SkillObject Athletics { get; } = Create("Athletics", DefaultCharacterAttributes.Endurance);
        public static SkillObject Crafting { get; } = Create("Crafting", DefaultCharacterAttributes.Endurance);
        public static SkillObject Scouting { get; } = Create("Scouting", DefaultCharacterAttributes.Cunning);
        public static SkillObject Tactics { get; } = Create("Tactics", DefaultCharacterAttributes.Cunning);
        public static SkillObject Roguery { get; } = Create("Roguery", DefaultCharacterAttributes.Cunning);
        public static SkillObject Charm { get; } = Create("Charm", DefaultCharacterAttributes.Social);
        public static SkillObject Leadership { get; } = Create("Leadership", DefaultCharacterAttributes.Social);
        public static SkillObject Trade { get; } = Create("Trade", DefaultCharacterAttributes.Social);
        public static SkillObject Steward { get; } = Create("Steward", DefaultCharacterAttributes.Intelligence);
        public static SkillObject Medicine { get; } = Create("Medicine", DefaultCharacterAttributes.Intelligence);
        public static SkillObject Engineering { get; } = Create("Engineering", DefaultCharacterAttributes.Intelligence);
    }

    public partial class BasicCultureObject : MBObjectBase
    {
        public BasicCultureObject()
        {
        }

        public BasicCultureObject(string stringId) : base(stringId)
        {
        }

        public TextObject Name { get; set; }
        public uint Color { get; set; }
        public uint Color2 { get; set; }
    }

    // The looks of a body: age, weight and build.
    public partial struct BodyProperties
    {
        public BodyProperties(float age, float weight, float build)
        {
            Age = age;
            Weight = weight;
            Build = build;
        }

        public float Age { get; set; }
        public float Weight { get; set; }
        public float Build { get; set; }
    }

    // The body kind an agent is made with (human, horse, ...).
    public partial class Monster : MBObjectBase
    {
        public Monster(string stringId = null) : base(stringId)
        {
        }
    }

    public partial class Banner
    {
        public Banner(string bannerCode = "")
        {
            BannerCode = bannerCode;
        }

        public string BannerCode { get; set; }
    }

    // A character template: the common part of a troop, a hero's character and a battle character.
    public partial class BasicCharacterObject : MBObjectBase
    {
        private TextObject _basicName;

        protected MBCharacterSkills DefaultCharacterSkills = new MBCharacterSkills();

        public BasicCharacterObject()
        {
        }

        public virtual TextObject Name
        {
            get => _basicName;
            set => _basicName = value;
        }

        public virtual bool IsHero => false;
        public virtual bool IsFemale { get; set; }
        public virtual int Level { get; set; } = 1;
        public virtual float Age { get; set; } = 30f;
        public virtual int HitPoints { get; set; } = 100;
        public virtual int MaxHitPoints { get; set; } = 100;
        public virtual bool IsSoldier { get; set; } = true;
        public BasicCultureObject Culture { get; set; }
        public int DefaultFormationGroup { get; set; }
        public BodyProperties BodyPropertiesMax { get; set; } = new BodyProperties(40f, 0.5f, 0.5f);
        public int MountKeySeed { get; set; }

        // The battle sets first, then the civilian sets.
        public List<Equipment> AllEquipments { get; } = new List<Equipment>();

        public IEnumerable<Equipment> BattleEquipments => AllEquipments.Where(e => !e.IsCivilian);
        public IEnumerable<Equipment> CivilianEquipments => AllEquipments.Where(e => e.IsCivilian);
        public Equipment FirstBattleEquipment => BattleEquipments.FirstOrDefault();
        public Equipment FirstCivilianEquipment => CivilianEquipments.FirstOrDefault();
        public Equipment Equipment => FirstBattleEquipment;

        public virtual int GetSkillValue(SkillObject skill) => DefaultCharacterSkills.Skills.GetPropertyValue(skill);

        public void SetSkillValue(SkillObject skill, int value) => DefaultCharacterSkills.Skills.SetPropertyValue(skill, value);

        public BodyProperties GetBodyPropertiesMax(bool returnBaseValue = false) => BodyPropertiesMax;

        public int GetMountKeySeed() => MountKeySeed;

        // Copies the looks, skills and equipment of another character.
        public void FillFrom(BasicCharacterObject character)
        {
            if (character == null)
            {
                return;
            }

            _basicName = character._basicName;
            IsFemale = character.IsFemale;
            Level = character.Level;
            Age = character.Age;
            HitPoints = character.HitPoints;
            MaxHitPoints = character.MaxHitPoints;
            IsSoldier = character.IsSoldier;
            Culture = character.Culture;
            DefaultFormationGroup = character.DefaultFormationGroup;
            BodyPropertiesMax = character.BodyPropertiesMax;
            MountKeySeed = character.MountKeySeed;
            DefaultCharacterSkills.Skills.CopyFrom(character.DefaultCharacterSkills.Skills);
            AllEquipments.Clear();
            AllEquipments.AddRange(character.AllEquipments.Select(e => e.Clone()));
        }

        public override string ToString() => Name?.ToString() ?? base.ToString();
    }

    // A short description of a character, enough to draw its picture.
    public partial class CharacterCode
    {
        public CharacterCode(string code, BodyProperties bodyProperties, bool isFemale, bool isHero)
        {
            Code = code;
            BodyProperties = bodyProperties;
            IsFemale = isFemale;
            IsHero = isHero;
        }

        public string Code { get; }
        public BodyProperties BodyProperties { get; }
        public bool IsFemale { get; }
        public bool IsHero { get; }

        /// <summary>
        /// Here the code is only the character's string id, and a null character gives an empty
        /// code. The host's character code also carries the character's equipment and body data, so
        /// that its picture can be drawn from the code alone.
        /// </summary>
        public static CharacterCode CreateFrom(BasicCharacterObject character) =>
            new CharacterCode(character?.StringId ?? string.Empty, character?.GetBodyPropertiesMax() ?? default(BodyProperties),
                character?.IsFemale ?? false, character?.IsHero ?? false);

        public override string ToString() => Code;
    }

    // The looks of a horse, chosen from the item and a seed.
    public static partial class MountCreationKey
    {
        public static string GetRandomMountKeyString(ItemObject mountItem, int randomSeed)
        {
            var random = new Random(randomSeed);
            return $"{mountItem?.StringId}:{random.Next(0, 1000)}:{random.Next(0, 1000)}";
        }
    }
}

namespace TaleWorlds.Core
{
    // Tells one soldier of a roster from the others.
    public partial struct UniqueTroopDescriptor
    {
        public UniqueTroopDescriptor(int uniqueSeed)
        {
            UniqueSeed = uniqueSeed;
        }

        public int UniqueSeed { get; }

        public bool IsValid => UniqueSeed != 0;

        public override string ToString() => UniqueSeed.ToString();
    }
}
