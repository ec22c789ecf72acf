// Stand-in for the game host's API (TaleWorlds.Core items and equipment): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.ObjectSystem;

namespace TaleWorlds.Core
{
    public enum EquipmentIndex
    {
        None = -1,
        /// <summary>
        /// Slot 0 has only this name here. The game's enum also calls it Weapon0, so code that
        /// names Weapon0 does not build against this stub.
        /// </summary>
        WeaponItemBeginSlot = 0,
        Weapon1 = 1,
        Weapon2 = 2,
        Weapon3 = 3,
        ExtraWeaponSlot = 4,
        NumAllWeaponSlots = 5,
        Head = 5,
        Body = 6,
        Leg = 7,
        Gloves = 8,
        Cape = 9,
        ArmorItemEndSlot = 10,
        Horse = 10,
        HorseHarness = 11,
        NumEquipmentSetSlots = 12
    }

    public enum WeaponClass
    {
        Undefined,
        Dagger,
        OneHandedSword,
        TwoHandedSword,
        OneHandedAxe,
        TwoHandedAxe,
        Mace,
        Pick,
        TwoHandedMace,
        OneHandedPolearm,
        TwoHandedPolearm,
        LowGripPolearm,
        Arrow,
        Bolt,
        Cartridge,
        Bow,
        Crossbow,
        Stone,
        Boulder,
        ThrowingAxe,
        ThrowingKnife,
        Javelin,
        Pistol,
        Musket,
        SmallShield,
        LargeShield,
        Banner
    }

    [Flags]
    public enum WeaponFlags : ulong
    {
        None = 0UL,
        MeleeWeapon = 1UL,
        RangedWeapon = 2UL,
        Consumable = 4UL
    }

    public enum DamageTypes
    {
        Cut,
        Pierce,
        Blunt
    }

    /// <summary>
    /// Only two qualities, numbered 0 and 1. The game's enum also has Poor, Inferior, Fine and
    /// Masterwork, so there Common and Legendary have other numbers.
    /// </summary>
    public enum ItemQuality
    {
        Common,
        Legendary
    }

    // One way of using a weapon (a swing-and-thrust sword, a bow, a stack of arrows, ...).
    public partial class WeaponComponentData
    {
        public WeaponComponentData(WeaponClass weaponClass = WeaponClass.Undefined, WeaponFlags weaponFlags = WeaponFlags.None)
        {
            WeaponClass = weaponClass;
            WeaponFlags = weaponFlags;
        }

        public WeaponClass WeaponClass { get; set; }
        public WeaponFlags WeaponFlags { get; set; }
        public SkillObject RelevantSkill { get; set; }
        public string ItemUsage { get; set; }
        public int SwingDamage { get; set; }
        public int SwingSpeed { get; set; }
        public int ThrustDamage { get; set; }
        public int ThrustSpeed { get; set; }
        public int MissileDamage { get; set; }
        public int MissileSpeed { get; set; }
        public short MaxDataValue { get; set; }

        public bool IsMeleeWeapon => (WeaponFlags & WeaponFlags.MeleeWeapon) != 0;
        public bool IsRangedWeapon => (WeaponFlags & WeaponFlags.RangedWeapon) != 0;
        public bool IsConsumable => (WeaponFlags & WeaponFlags.Consumable) != 0;
        public bool IsShield => WeaponClass == WeaponClass.SmallShield || WeaponClass == WeaponClass.LargeShield;
    }

    public partial class ItemComponent
    {
        public ItemObject Item { get; set; }
    }

    public partial class WeaponComponent : ItemComponent
    {
        public WeaponComponent(ItemObject item = null)
        {
            Item = item;
        }

        public MBList<WeaponComponentData> Weapons { get; } = new MBList<WeaponComponentData>();

        public WeaponComponentData PrimaryWeapon => Weapons.FirstOrDefault();
    }

    public partial class ArmorComponent : ItemComponent
    {
        public ArmorComponent(ItemObject item = null)
        {
            Item = item;
        }

        public int HeadArmor { get; set; }
        public int BodyArmor { get; set; }
        public int ArmArmor { get; set; }
        public int LegArmor { get; set; }
    }

    public partial class HorseComponent : ItemComponent
    {
        public HorseComponent(ItemObject item = null)
        {
            Item = item;
        }

        public int BodyArmor { get; set; }
    }

    public partial class BannerComponent : ItemComponent
    {
        public BannerComponent(ItemObject item = null)
        {
            Item = item;
        }
    }

    public partial class ItemObject : MBObjectBase
    {
        [Flags]
        public enum ItemUsageSetFlags
        {
            None = 0,
            Couchable = 1
        }

        public ItemObject(string stringId = null) : base(stringId)
        {
            Name = new TextObject(stringId ?? string.Empty);
        }

        public TextObject Name { get; set; }
        public int Value { get; set; }
        public float Weight { get; set; }
        public int Difficulty { get; set; }
        public float Effectiveness { get; set; }
        public SkillObject RelevantSkill { get; set; }
        public WeaponComponent WeaponComponent { get; set; }
        public ArmorComponent ArmorComponent { get; set; }
        public HorseComponent HorseComponent { get; set; }
        public BannerComponent BannerComponent { get; set; }

        public bool HasWeaponComponent => WeaponComponent != null;
        public bool HasArmorComponent => ArmorComponent != null;
        public bool HasHorseComponent => HorseComponent != null;
        public bool IsBannerItem => BannerComponent != null;

        public MBReadOnlyList<WeaponComponentData> Weapons => WeaponComponent?.Weapons;
        public WeaponComponentData PrimaryWeapon => WeaponComponent?.PrimaryWeapon;

        public override string ToString() => Name?.ToString() ?? base.ToString();
    }

    // The host's table of item usages: a stand-in registry of the usage-set flags of each usage name.
    public static partial class MBItem
    {
        public static Dictionary<string, ItemObject.ItemUsageSetFlags> UsageSetFlags { get; } = new Dictionary<string, ItemObject.ItemUsageSetFlags>();

        /// <summary>
        /// A usage name not entered in UsageSetFlags, or a null name, gives None. In the game, the
        /// flags come from the game's own item usage data.
        /// </summary>
        public static ItemObject.ItemUsageSetFlags GetItemUsageSetFlags(string usageName) =>
            usageName != null && UsageSetFlags.TryGetValue(usageName, out var flags) ? flags : ItemObject.ItemUsageSetFlags.None;
    }

    // A change to an item's stats and name (a "fine" sword, a "rusty" one).
    public partial class ItemModifier : MBObjectBase
    {
        public ItemModifier()
        {
        }

        public TextObject Name { get; set; }
        public ItemQuality ItemQuality { get; set; }
        public float PriceMultiplier { get; set; } = 1f;
        public int Damage { get; set; }
        public int Speed { get; set; }
        public int MissileSpeed { get; set; }
        public int Armor { get; set; }
        public short StackCount { get; set; }

        public int ModifyDamage(int baseValue) => baseValue + Damage;
        public int ModifySpeed(int baseValue) => baseValue + Speed;
        public int ModifyMissileSpeed(int baseValue) => baseValue + MissileSpeed;
        public int ModifyArmor(int baseValue) => baseValue + Armor;
        public short ModifyStackCount(short baseValue) => (short)(baseValue + StackCount);
    }

    // An item in an equipment slot, with its modifier.
    public partial struct EquipmentElement
    {
        public EquipmentElement(ItemObject item, ItemModifier itemModifier = null)
        {
            Item = item;
            ItemModifier = itemModifier;
        }

        public static EquipmentElement Invalid => default(EquipmentElement);

        public ItemObject Item { get; set; }
        public ItemModifier ItemModifier { get; set; }

        public bool IsEmpty => Item == null;

        public TextObject GetModifiedItemName()
        {
            if (Item == null)
            {
                return new TextObject();
            }

            if (ItemModifier?.Name == null)
            {
                return Item.Name;
            }

            return ItemModifier.Name.CopyTextObject().SetTextVariable("ITEMNAME", Item.Name);
        }

        /// <summary>
        /// An item with no weapon list, or an index outside that list, gives null here, and the Get
        /// methods below then apply the modifier to 0. The game reads the usage from its weapon
        /// list by index instead of falling back to 0.
        /// </summary>
        private WeaponComponentData Usage(int usageIndex)
        {
            var weapons = Item?.WeaponComponent?.Weapons;
            return weapons != null && usageIndex >= 0 && usageIndex < weapons.Count ? weapons[usageIndex] : null;
        }

        private int Modified(int value, Func<ItemModifier, int, int> modify) => ItemModifier != null ? modify(ItemModifier, value) : value;

        public int GetModifiedSwingDamageForUsage(int usageIndex) => Modified(Usage(usageIndex)?.SwingDamage ?? 0, (m, v) => m.ModifyDamage(v));
        public int GetModifiedThrustDamageForUsage(int usageIndex) => Modified(Usage(usageIndex)?.ThrustDamage ?? 0, (m, v) => m.ModifyDamage(v));
        public int GetModifiedMissileDamageForUsage(int usageIndex) => Modified(Usage(usageIndex)?.MissileDamage ?? 0, (m, v) => m.ModifyDamage(v));
        public int GetModifiedSwingSpeedForUsage(int usageIndex) => Modified(Usage(usageIndex)?.SwingSpeed ?? 0, (m, v) => m.ModifySpeed(v));
        public int GetModifiedThrustSpeedForUsage(int usageIndex) => Modified(Usage(usageIndex)?.ThrustSpeed ?? 0, (m, v) => m.ModifySpeed(v));
        public int GetModifiedMissileSpeedForUsage(int usageIndex) => Modified(Usage(usageIndex)?.MissileSpeed ?? 0, (m, v) => m.ModifyMissileSpeed(v));

        public short GetModifiedStackCountForUsage(int usageIndex)
        {
            short count = Usage(usageIndex)?.MaxDataValue ?? 0;
            return ItemModifier != null ? ItemModifier.ModifyStackCount(count) : count;
        }

        public int GetModifiedHeadArmor() => Modified(Item?.ArmorComponent?.HeadArmor ?? 0, (m, v) => m.ModifyArmor(v));
        public int GetModifiedBodyArmor() => Modified(Item?.ArmorComponent?.BodyArmor ?? 0, (m, v) => m.ModifyArmor(v));
        public int GetModifiedArmArmor() => Modified(Item?.ArmorComponent?.ArmArmor ?? 0, (m, v) => m.ModifyArmor(v));
        public int GetModifiedLegArmor() => Modified(Item?.ArmorComponent?.LegArmor ?? 0, (m, v) => m.ModifyArmor(v));
        public int GetModifiedMountBodyArmor() => Modified(Item?.HorseComponent?.BodyArmor ?? 0, (m, v) => m.ModifyArmor(v));

        public override string ToString() => Item == null ? "(empty)" : GetModifiedItemName().ToString();
    }

    // The items a character wears and carries, one per slot.
    public partial class Equipment
    {
        private readonly EquipmentElement[] _itemSlots = new EquipmentElement[(int)EquipmentIndex.NumEquipmentSetSlots];

        public Equipment()
        {
        }

        public Equipment(bool isCivilian)
        {
            IsCivilian = isCivilian;
        }

        public bool IsCivilian { get; set; }

        public EquipmentElement this[EquipmentIndex index]
        {
            get => _itemSlots[(int)index];
            set => _itemSlots[(int)index] = value;
        }

        public EquipmentElement this[int index]
        {
            get => _itemSlots[index];
            set => _itemSlots[index] = value;
        }

        public Equipment Clone(bool cloneWithoutWeapons = false)
        {
            var clone = new Equipment(IsCivilian);
            for (int i = 0; i < _itemSlots.Length; i++)
            {
                if (!cloneWithoutWeapons || i >= (int)EquipmentIndex.NumAllWeaponSlots)
                {
                    clone._itemSlots[i] = _itemSlots[i];
                }
            }
            return clone;
        }

        public void FillFrom(Equipment sourceEquipment, bool useSourceEquipmentType = true)
        {
            if (sourceEquipment == null)
            {
                return;
            }

            for (int i = 0; i < _itemSlots.Length; i++)
            {
                _itemSlots[i] = sourceEquipment._itemSlots[i];
            }

            if (useSourceEquipmentType)
            {
                IsCivilian = sourceEquipment.IsCivilian;
            }
        }

        public void AddEquipmentToSlotWithoutAgent(EquipmentIndex index, EquipmentElement itemRosterElement)
        {
            _itemSlots[(int)index] = itemRosterElement;
        }

        public override string ToString() => string.Join(", ", _itemSlots.Where(e => !e.IsEmpty).Select(e => e.ToString()));
    }
}
