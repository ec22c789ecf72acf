// Stand-in for the game host's API (TaleWorlds.MountAndBlade mission objects and siege weapons, NavalDLC ship machines): written from the mod's callers.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade
{
    public partial class MissionObject
    {
        public Mission Mission { get; set; }
    }

    public partial class UsableMissionObject : MissionObject
    {
    }

    public partial class SpawnedItemEntity : UsableMissionObject
    {
    }

    public partial class UsableMachine : MissionObject
    {
        public Agent PilotAgent { get; set; }
    }

    public partial class SiegeWeapon : UsableMachine
    {
        public BattleSideEnum Side { get; set; }
    }

    // A machine that fires a projectile: each shot spends one round and leaves one missile in
    // the mission's MissilesList.
    public partial class RangedSiegeWeapon : SiegeWeapon
    {
        public int AmmoCount { get; set; }

        public MissionWeapon LoadedMissile { get; set; }

        public Vec3 ShootingPosition { get; set; }

        public Vec3 ShootingDirection { get; set; }

        public float ShootingSpeed { get; set; } = 40f;

        public Mat3 ShootingOrientation { get; set; }

        public Vec3 GlobalVelocity { get; set; }

        public Vec3 GetGlobalVelocity() => GlobalVelocity;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void ConsumeAmmo()
        {
            if (AmmoCount > 0)
            {
                AmmoCount--;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void ShootProjectile()
        {
            Mission mission = Mission ?? Mission.Current;
            if (mission == null || AmmoCount <= 0)
            {
                return;
            }

            Vec3 direction = ShootingDirection;
            direction.Normalize();
            mission.AddCustomMissile(PilotAgent, LoadedMissile, ShootingPosition, direction, ShootingOrientation, ShootingSpeed, ShootingSpeed, true, this);
            ConsumeAmmo();
        }

        // Stand-in only: the pilot pulls the trigger.
        public void Shoot() => ShootProjectile();
    }

    public partial class Mangonel : RangedSiegeWeapon
    {
    }

    public partial class Trebuchet : RangedSiegeWeapon
    {
    }

    public partial class Ballista : RangedSiegeWeapon
    {
    }
}

namespace NavalDLC.Missions.MissionLogics
{
    using TaleWorlds.MountAndBlade;

    // Keeps the missiles fired by ship machines.
    public partial class NavalShipsLogic : MissionLogic
    {
        public List<Mission.Missile> ShipSiegeEngineMissiles { get; } = new List<Mission.Missile>();

        public void AddShipSiegeEngineMissile(Mission.Missile missile)
        {
            if (missile != null && !ShipSiegeEngineMissiles.Contains(missile))
            {
                ShipSiegeEngineMissiles.Add(missile);
            }
        }
    }
}

namespace NavalDLC.Missions.Objects.UsableMachines
{
    using NavalDLC.Missions.MissionLogics;
    using TaleWorlds.MountAndBlade;

    // A ship-mounted ballista: fires like any ranged siege weapon and hands its missiles to the
    // mission's ship logic.
    public partial class ShipBallista : RangedSiegeWeapon
    {
        private NavalShipsLogic _navalShipsLogic;

        public ShipBallista(NavalShipsLogic navalShipsLogic = null)
        {
            _navalShipsLogic = navalShipsLogic;
        }

        public NavalShipsLogic NavalShipsLogic
        {
            get => _navalShipsLogic;
            set => _navalShipsLogic = value;
        }

        // Stand-in only: fires and registers the new missile with the ship logic.
        public new void Shoot()
        {
            Mission mission = Mission ?? Mission.Current;
            int before = mission?.MissilesList.Count ?? 0;
            ShootProjectile();
            if (mission == null)
            {
                return;
            }

            _navalShipsLogic ??= mission.GetMissionBehavior<NavalShipsLogic>();
            for (int i = before; i < mission.MissilesList.Count; i++)
            {
                _navalShipsLogic?.AddShipSiegeEngineMissile(mission.MissilesList[i]);
            }
        }
    }
}
