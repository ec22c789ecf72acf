// Stand-in for the game host's API (TaleWorlds.MountAndBlade combat data): written from the mod's callers.
using System.Runtime.CompilerServices;
using TaleWorlds.Core;

namespace TaleWorlds.MountAndBlade
{
    /// <summary>
    /// Declares the combat enums and value types the mod reads, and gives a few of them working
    /// bodies. The MissionWeapon constructor derives its counts from the item: a consumable usage
    /// puts the modified stack count in Amount and MaxAmount, and a shield usage puts it in
    /// HitPoints; otherwise Amount is 1 and HitPoints 0. GetWeight multiplies Weight by Amount only
    /// for consumables. MissionEquipment keeps one MissionWeapon per slot and scans the slots for
    /// any weapon or a ranged one. KillingBlow copies a Blow and stores agent indices, -1 for a
    /// null agent, while AttackInformation reads mount, character, captain and friendship flags
    /// from both agents and tolerates nulls.
    /// </summary>
    public enum BoneBodyPartType
    {
        None = -1,
        Head,
        Neck,
        Chest,
        Abdomen,
        ShoulderLeft,
        ShoulderRight,
        ArmLeft,
        ArmRight,
        Legs,
        NumOfBodyPartTypes
    }

    public enum StrikeType
    {
        Invalid = -1,
        Swing,
        Thrust,
        NumStrikeTypes
    }

    public enum MeleeCollisionReaction
    {
        Invalid = -1,
        SlicedThrough,
        ContinueChecking,
        Stuck,
        Bounced,
        Staggered
    }

    public enum CombatCollisionResult
    {
        None,
        StrikeAgent,
        Blocked,
        Parried,
        ChamberBlocked
    }

    public enum MissionMode
    {
        StartUp,
        Conversation,
        Battle,
        Duel,
        Stealth,
        Barter,
        Deployment,
        Tournament,
        Replay,
        CutScene
    }

    public partial interface IShipOrigin
    {
    }

    public partial struct MissionWeapon
    {
        private object _ammoWeapon;

        public MissionWeapon(ItemObject item, ItemModifier itemModifier, Banner banner)
        {
            Item = item;
            ItemModifier = itemModifier;
            Banner = banner;
            CurrentUsageItem = item?.WeaponComponent?.PrimaryWeapon;
            // A stack of ammunition holds its stack count and a shield its hit points; missile
            // damage and speed come from the item's usage, as changed by the modifier.
            EquipmentElement element = new EquipmentElement(item, itemModifier);
            short maxData = element.GetModifiedStackCountForUsage(0);
            Amount = CurrentUsageItem != null && CurrentUsageItem.IsConsumable ? maxData : (short)1;
            MaxAmount = Amount;
            HitPoints = CurrentUsageItem != null && CurrentUsageItem.IsShield ? maxData : (short)0;
            ModifiedMaxHitPoints = HitPoints;
            MissileDamage = element.GetModifiedMissileDamageForUsage(0);
            MissileSpeed = element.GetModifiedMissileSpeedForUsage(0);
            Weight = item?.Weight ?? 0f;
            _ammoWeapon = null;
        }

        public static readonly MissionWeapon Invalid = default(MissionWeapon);

        public ItemObject Item { get; set; }

        public ItemModifier ItemModifier { get; set; }

        public Banner Banner { get; set; }

        public WeaponComponentData CurrentUsageItem { get; set; }

        public bool IsEmpty => Item == null;

        public short Amount { get; set; }

        public short MaxAmount { get; set; }

        public short HitPoints { get; set; }

        public short ModifiedMaxHitPoints { get; set; }

        public int MissileDamage { get; set; }

        public int MissileSpeed { get; set; }

        public float Weight { get; set; }

        public MissionWeapon AmmoWeapon
        {
            get => _ammoWeapon is MissionWeapon ammo ? ammo : default(MissionWeapon);
            set => _ammoWeapon = value;
        }

        public bool IsShield() => ModifiedMaxHitPoints > 0 && CurrentUsageItem != null && !CurrentUsageItem.IsMeleeWeapon && !CurrentUsageItem.IsRangedWeapon;

        public int GetModifiedMissileDamageForCurrentUsage() => MissileDamage;

        public int GetModifiedMissileSpeedForCurrentUsage() => MissileSpeed;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float GetWeight()
        {
            if (IsEmpty)
            {
                return 0f;
            }

            return CurrentUsageItem != null && CurrentUsageItem.IsConsumable ? Weight * Amount : Weight;
        }
    }

    public partial class MissionEquipment
    {
        private readonly MissionWeapon[] _weaponSlots = new MissionWeapon[(int)EquipmentIndex.NumAllWeaponSlots];

        public MissionEquipment()
        {
        }

        public MissionWeapon this[EquipmentIndex index]
        {
            get => _weaponSlots[(int)index];
            set => _weaponSlots[(int)index] = value;
        }

        public MissionWeapon this[int index]
        {
            get => _weaponSlots[index];
            set => _weaponSlots[index] = value;
        }

        public bool HasAnyWeapon()
        {
            foreach (MissionWeapon weapon in _weaponSlots)
            {
                if (!weapon.IsEmpty && weapon.CurrentUsageItem != null)
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasRangedWeapon(WeaponClass requiredAmmoClass = WeaponClass.Undefined)
        {
            foreach (MissionWeapon weapon in _weaponSlots)
            {
                if (weapon.IsEmpty || weapon.CurrentUsageItem == null || !weapon.CurrentUsageItem.IsRangedWeapon)
                {
                    continue;
                }

                if (requiredAmmoClass == WeaponClass.Undefined || weapon.CurrentUsageItem.WeaponClass == requiredAmmoClass
                    || (!weapon.AmmoWeapon.IsEmpty && weapon.AmmoWeapon.CurrentUsageItem?.WeaponClass == requiredAmmoClass))
                {
                    return true;
                }
            }

            return false;
        }
    }

    public partial struct Blow
    {
        public Blow(int ownerId)
        {
            OwnerId = ownerId;
            InflictedDamage = 0;
            AbsorbedByArmor = 0f;
            BaseMagnitude = 0f;
            DamageType = default(DamageTypes);
            StrikeType = StrikeType.Invalid;
            VictimBodyPart = BoneBodyPartType.None;
            WeaponClass = 0;
            IsMissile = false;
            IsFallDamage = false;
        }

        public int OwnerId { get; set; }

        public int InflictedDamage { get; set; }

        public float AbsorbedByArmor { get; set; }

        public float BaseMagnitude { get; set; }

        public DamageTypes DamageType { get; set; }

        public StrikeType StrikeType { get; set; }

        public BoneBodyPartType VictimBodyPart { get; set; }

        public int WeaponClass { get; set; }

        public bool IsMissile { get; set; }

        public bool IsFallDamage { get; set; }
    }

    public partial struct KillingBlow
    {
        public KillingBlow(in Blow blow, Agent attacker, Agent victim)
        {
            OwnerId = blow.OwnerId;
            InflictedDamage = blow.InflictedDamage;
            DamageType = blow.DamageType;
            VictimBodyPart = blow.VictimBodyPart;
            WeaponClass = blow.WeaponClass;
            IsMissile = blow.IsMissile;
            AttackerAgentIndex = attacker?.Index ?? -1;
            VictimAgentIndex = victim?.Index ?? -1;
            IsValid = true;
        }

        public int OwnerId { get; set; }

        public int InflictedDamage { get; set; }

        public DamageTypes DamageType { get; set; }

        public BoneBodyPartType VictimBodyPart { get; set; }

        public int WeaponClass { get; set; }

        public bool IsMissile { get; set; }

        public int AttackerAgentIndex { get; set; }

        public int VictimAgentIndex { get; set; }

        public bool IsValid { get; set; }
    }

    public partial struct AttackCollisionData
    {
        public int AffectorWeaponSlotOrMissileIndex { get; set; }

        public bool IsMissile { get; set; }

        public bool IsFallDamage { get; set; }

        public bool IsHorseCharge { get; set; }

        public StrikeType StrikeType { get; set; }

        public DamageTypes DamageType { get; set; }

        public BoneBodyPartType VictimHitBodyPart { get; set; }

        public float MissileSpeed { get; set; }

        public float SwingSpeed { get; set; }

        public float ThrustSpeed { get; set; }

        public float ImpactPointAsPercent { get; set; }

        public float ArmorAmountFloat { get; set; }

        public int InflictedDamage { get; set; }

        public float BaseMagnitude { get; set; }
    }

    public partial struct AttackInformation
    {
        public AttackInformation(Agent attackerAgent, Agent victimAgent)
        {
            AttackerAgent = attackerAgent;
            VictimAgent = victimAgent;
            IsAttackerAgentMount = attackerAgent != null && attackerAgent.IsMount;
            IsVictimAgentMount = victimAgent != null && victimAgent.IsMount;
            AttackerAgentCharacter = attackerAgent?.Character;
            VictimAgentCharacter = victimAgent?.Character;
            AttackerCaptainCharacter = attackerAgent?.Formation?.Captain?.Character;
            VictimCaptainCharacter = victimAgent?.Formation?.Captain?.Character;
            IsFriendlyFire = attackerAgent != null && victimAgent != null && attackerAgent.IsFriendOf(victimAgent);
        }

        public Agent AttackerAgent { get; set; }

        public Agent VictimAgent { get; set; }

        public bool IsAttackerAgentMount { get; set; }

        public bool IsVictimAgentMount { get; set; }

        public BasicCharacterObject AttackerAgentCharacter { get; set; }

        public BasicCharacterObject VictimAgentCharacter { get; set; }

        public BasicCharacterObject AttackerCaptainCharacter { get; set; }

        public BasicCharacterObject VictimCaptainCharacter { get; set; }

        public bool IsFriendlyFire { get; set; }
    }
}
