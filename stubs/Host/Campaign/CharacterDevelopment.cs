// Stand-in for the game host's API (TaleWorlds.CampaignSystem, .CharacterDevelopment, .Extensions): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.CampaignSystem.CharacterDevelopment
{
    // A perk: it belongs to a skill, is open from a skill value on, and may have an alternative
    // (the other choice of its pair). Every perk created is listed in All.
    public partial class PerkObject : MBObjectBase
    {
        /// <summary>
        /// Every perk constructed anywhere is appended here for the life of the process, with no
        /// check for a repeated id, so a second perk with a used id is listed twice. In the game,
        /// PerkObject.All gives the perks registered with the current campaign.
        /// </summary>
        private static readonly List<PerkObject> AllPerks = new List<PerkObject>();

        public PerkObject(string stringId, TextObject name = null, SkillObject skill = null, float requiredSkillValue = 0f,
            float primaryBonus = 0f, float secondaryBonus = 0f)
        {
            StringId = stringId;
            Name = name ?? new TextObject(stringId);
            Skill = skill;
            RequiredSkillValue = requiredSkillValue;
            PrimaryBonus = primaryBonus;
            SecondaryBonus = secondaryBonus;
            AllPerks.Add(this);
        }

        public static List<PerkObject> All
        {
            get
            {
                DefaultPerks.EnsureCreated();
                return AllPerks;
            }
        }

        public TextObject Name { get; set; }

        public SkillObject Skill { get; set; }

        public float RequiredSkillValue { get; set; }

        public float PrimaryBonus { get; set; }

        public float SecondaryBonus { get; set; }

        public PerkObject AlternativePerk { get; set; }

        // Makes two perks each other's alternative.
        public static void SetAlternatives(PerkObject first, PerkObject second)
        {
            if (first != null)
            {
                first.AlternativePerk = second;
            }
            if (second != null)
            {
                second.AlternativePerk = first;
            }
        }

        public override string ToString() => Name?.ToString() ?? StringId;
    }

    // The host's perks that the mod names.
    public static partial class DefaultPerks
    {
        private static bool _created;

        internal static void EnsureCreated()
        {
            if (_created)
            {
                return;
            }
            _created = true;
            Throwing.Create();
            Bow.Create();
            Crossbow.Create();
            Scouting.Create();
        }

        public static partial class Throwing
        {
            public static PerkObject WellPrepared { get; private set; }

            public static PerkObject Saddlebags { get; private set; }

            public static PerkObject Resourceful { get; private set; }

            static Throwing()
            {
                EnsureCreated();
            }

            internal static void Create()
            {
                if (WellPrepared != null)
                {
                    return;
                }
                WellPrepared = new PerkObject("ThrowingWellPrepared", new TextObject("Well Prepared"), DefaultSkills.Throwing, 25f, 1f);
                Saddlebags = new PerkObject("ThrowingSaddlebags", new TextObject("Saddlebags"), DefaultSkills.Throwing, 50f, 2f);
                Resourceful = new PerkObject("ThrowingResourceful", new TextObject("Resourceful"), DefaultSkills.Throwing, 75f, 2f);
            }
        }

        public static partial class Bow
        {
            public static PerkObject DeepQuivers { get; private set; }

            static Bow()
            {
                EnsureCreated();
            }

            internal static void Create()
            {
                if (DeepQuivers != null)
                {
                    return;
                }
                DeepQuivers = new PerkObject("BowDeepQuivers", new TextObject("Deep Quivers"), DefaultSkills.Bow, 50f, 3f);
            }
        }

        public static partial class Crossbow
        {
            public static PerkObject Fletcher { get; private set; }

            static Crossbow()
            {
                EnsureCreated();
            }

            internal static void Create()
            {
                if (Fletcher != null)
                {
                    return;
                }
                Fletcher = new PerkObject("CrossbowFletcher", new TextObject("Fletcher"), DefaultSkills.Crossbow, 50f, 4f);
            }
        }

        public static partial class Scouting
        {
            public static PerkObject VillageNetwork { get; private set; }

            static Scouting()
            {
                EnsureCreated();
            }

            internal static void Create()
            {
                if (VillageNetwork != null)
                {
                    return;
                }
                VillageNetwork = new PerkObject("ScoutingVillageNetwork", new TextObject("Village Network"), DefaultSkills.Scouting, 100f, 0f, 0.25f);
            }
        }
    }

    // A personality trait with its range of levels.
    public partial class TraitObject : MBObjectBase
    {
        public TraitObject(string stringId, TextObject name = null, int minValue = -2, int maxValue = 2)
        {
            StringId = stringId;
            Name = name ?? new TextObject(stringId);
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public TextObject Name { get; set; }

        public int MinValue { get; set; }

        public int MaxValue { get; set; }

        public override string ToString() => Name?.ToString() ?? StringId;
    }

    // The host's traits that the mod names.
    public static partial class DefaultTraits
    {
        public static TraitObject Honor { get; } = new TraitObject("Honor", new TextObject("Honor"));

        public static TraitObject Mercy { get; } = new TraitObject("Mercy", new TextObject("Mercy"));

        public static TraitObject Generosity { get; } = new TraitObject("Generosity", new TextObject("Generosity"));

        public static TraitObject Valor { get; } = new TraitObject("Valor", new TextObject("Valor"));

        public static TraitObject Calculating { get; } = new TraitObject("Calculating", new TextObject("Calculating"));
    }
}

namespace TaleWorlds.CampaignSystem.Extensions
{
    // Every skill of the game: the skills that DefaultSkills names.
    public static partial class Skills
    {
        /// <summary>
        /// Built by reflection over the public static fields and properties of DefaultSkills, as a
        /// new list on each read. In the game, Skills.All comes from the current campaign's
        /// registered skills.
        /// </summary>
        public static List<SkillObject> All => StaticMembers.OfType<SkillObject>(typeof(DefaultSkills));
    }

    // Every character attribute of the game: the attributes that DefaultCharacterAttributes names.
    public static partial class Attributes
    {
        /// <summary>
        /// Built the same way from DefaultCharacterAttributes on each read. In the game,
        /// Attributes.All comes from the current campaign.
        /// </summary>
        public static List<CharacterAttribute> All => StaticMembers.OfType<CharacterAttribute>(typeof(DefaultCharacterAttributes));
    }

    internal static class StaticMembers
    {
        // The distinct non-null values of the public static fields and properties of a type.
        internal static List<T> OfType<T>(Type holder) where T : class
        {
            var result = new List<T>();
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static;
            foreach (var field in holder.GetFields(flags).Where(f => typeof(T).IsAssignableFrom(f.FieldType)))
            {
                if (field.GetValue(null) is T value && !result.Contains(value))
                {
                    result.Add(value);
                }
            }
            foreach (var property in holder.GetProperties(flags).Where(p => typeof(T).IsAssignableFrom(p.PropertyType) && p.GetIndexParameters().Length == 0))
            {
                if (property.GetValue(null) is T value && !result.Contains(value))
                {
                    result.Add(value);
                }
            }
            return result;
        }
    }
}
