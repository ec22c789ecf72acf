/*
 * Fires a volley of extra missiles that copy a missile the shooter already has in flight, aiming
 * each copy along a slightly different direction chosen by a numbered pattern.
 * SimultaneousShooting checks the shooter, weapon and ammo, works out a unit base direction and
 * two axes at right angles to it, and hands these to one pattern generator. Every generator sends
 * each direction through FireMissile, which adds the missile to the mission and records its damage
 * and speed data in two shared static collections under a lock. ApplyFireArrowEffect separately
 * adds a burning particle effect to every missile the agent has in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace Bloodlust.Helpers
{
    public static class MultiArrowHandler
    {
        // --- Structs & Statics ---
        public struct MissileExtraInfo
        {
            /// <summary>
            /// Captured once per volley from the weapon's and ammo's modified-for-current-usage
            /// getters, so every missile of one volley carries the same three values.
            /// </summary>
            public readonly int WeaponBaseDamage;
            public readonly int AmmoBaseDamage;
            public readonly float WeaponBaseSpeed;

            public MissileExtraInfo(int weaponBaseDamage, int ammoBaseDamage, float weaponBaseSpeed)
            {
                this.WeaponBaseDamage = weaponBaseDamage;
                this.AmmoBaseDamage = ammoBaseDamage;
                this.WeaponBaseSpeed = weaponBaseSpeed;
            }
        }

        /// <summary>
        /// Shared by all calls and read only by the random spread pattern.
        /// </summary>
        private static readonly Random _random = new();
        /// <summary>
        /// Makes the add-then-look-up pair in FireMissile a single step, so two callers cannot
        /// interleave and record each other's missile.
        /// </summary>
        private static readonly object _lock = new();

        /// <summary>
        /// Keyed by the new missile's Index; a reused index overwrites its earlier entry here,
        /// while CustomMissileIndices gets a second copy of it.
        /// </summary>
        public static readonly Dictionary<int, MissileExtraInfo> MissileWeaponInfoMap = [];
        public static readonly List<int> CustomMissileIndices = [];

        private const float SPREAD_ANGLE_DEGREES = 1.5f;
        private const float DEG_TO_RAD = (float)(Math.PI / 180.0);

        /// <summary>
        /// Simultaneously fires multiple missiles from a single shooter and weapon using various spread patterns.
        /// </summary>
        public static void SimultaneousShooting(Agent shooterAgent, EquipmentIndex weaponIndex, Vec3 position, Vec3 velocity, Mat3 orientation, bool hasRigidBody, int forcedMissileIndex, int totalShots, int pattern)
        {
            // A zero or negative shot count fires nothing.
            if (shooterAgent == null || totalShots <= 0)
                return;

            // The first missile in the list from this shooter supplies MissionObjectToIgnore, so
            // the call only works while that agent has a missile in flight.
            var missile = Mission.Current.MissilesList.FirstOrDefault(m => m.ShooterAgent == shooterAgent);
            if (missile == null)
                return;

            var weapon = shooterAgent.Equipment[weaponIndex];
            if (!weapon.CurrentUsageItem.IsRangedWeapon)
                return;

            // A consumable ranged item, such as a throwing weapon, is its own ammo; otherwise the
            // ammo loaded into the weapon is used.
            var ammo = weapon.CurrentUsageItem.IsConsumable ? weapon : weapon.AmmoWeapon;
            if (ammo.IsEmpty)
                return;

            // Baseline variables
            var missileSpeed = ammo.CurrentUsageItem.MissileSpeed;
            // The value Normalize returns is passed on as the launch speed, and baseDirection is
            // copied only after that call has run on velocity.
            var speed = velocity.Normalize();
            var baseDirection = velocity;

            // About 0.0262 radians; the patterns use this as the unit for their offsets.
            var spreadInRadians = SPREAD_ANGLE_DEGREES * DEG_TO_RAD;

            // Pattern configurations
            int grid = (int)Math.Ceiling(Math.Sqrt(totalShots));
            // For 10 shots grid is ceil(sqrt 10) = 4 and halfGrid is max(1, 3 / 2) = 1, so the
            // circle, star, spiral and random patterns reach at most about 0.026 radians from the
            // base direction.
            int halfGrid = Math.Max(1, (grid - 1) / 2);

            // Track shots fired
            int shotsFired = 0;

            // Calculate orthogonal vectors ONLY if the pattern requires them (all but the penetrating line)
            Vec3 u = Vec3.Zero;
            Vec3 v = Vec3.Zero;
            // The line pattern turns its own orientation instead, so u and v stay zero for it.
            if (pattern != 2)
            {
                // u and v, together with baseDirection, are mutually perpendicular (v is unit
                // length as long as baseDirection is), so u and v span the plane that the offsets
                // lie in.
                u = GetOrthogonalVector(baseDirection);
                v = Vec3.CrossProduct(baseDirection, u);
            }

            var extraInfo = new MissileExtraInfo(
                weapon.GetModifiedMissileDamageForCurrentUsage(),
                ammo.GetModifiedMissileDamageForCurrentUsage(),
                weapon.GetModifiedMissileSpeedForCurrentUsage()
            );

            // --- ROUTE TO PATTERN GENERATORS ---
            switch (pattern)
            {
                case 1:
                    GenerateFilledCirclePattern(shooterAgent, missile, ammo, position, orientation, extraInfo, hasRigidBody, missileSpeed, speed, totalShots, baseDirection, u, v, halfGrid, spreadInRadians, ref shotsFired);
                    break;
                case 2:
                    GeneratePenetratingLinePattern(shooterAgent, missile, ammo, position, extraInfo, hasRigidBody, missileSpeed, speed, totalShots, baseDirection, ref shotsFired);
                    break;
                case 3:
                    GenerateStarPattern(shooterAgent, missile, ammo, position, orientation, extraInfo, hasRigidBody, missileSpeed, speed, totalShots, baseDirection, u, v, halfGrid, spreadInRadians, ref shotsFired);
                    break;
                case 4:
                    GenerateSpiralPattern(shooterAgent, missile, ammo, position, orientation, extraInfo, hasRigidBody, missileSpeed, speed, totalShots, baseDirection, u, v, halfGrid, spreadInRadians, ref shotsFired);
                    break;
                case 5:
                    GenerateRandomSpreadPattern(shooterAgent, missile, ammo, position, orientation, extraInfo, hasRigidBody, missileSpeed, speed, totalShots, baseDirection, u, v, halfGrid, spreadInRadians, ref shotsFired);
                    break;
                // Any other pattern value, including 0 and negatives, falls back to the square. Its
                // half width is grid / 2, so the (2 * half + 1)-square grid holds every shot.
                default:
                    GenerateSquarePattern(shooterAgent, missile, ammo, position, orientation, extraInfo, hasRigidBody, missileSpeed, speed, totalShots, baseDirection, u, v, Math.Max(1, grid / 2), spreadInRadians, ref shotsFired);
                    break;
            }
        }

        /// <summary>
        /// Applies an ignition effect to all existing missiles from a specific shooter.
        /// </summary>
        public static void ApplyFireArrowEffect(Agent agent)
        {
            if (agent != null)
            {
                var missilesFromAgent = Mission.Current.MissilesList
                    .Where(m => m.ShooterAgent == agent)
                    .ToList();

                foreach (var missile in missilesFromAgent)
                {
                    missile.Entity.AddParticleSystemComponent("psys_game_burning_agent");
                }
            }
        }

        // ==========================================
        // HELPER METHODS
        // ==========================================

        private static void FireMissile(
            Agent shooterAgent, Mission.Missile baseMissile, MissionWeapon ammoWeapon,
            MissileExtraInfo weaponInfo,
            Vec3 position, Vec3 direction, Mat3 orientation,
            bool hasRigidBody, float missileSpeed, float speed,
            ref int shotsFired)
        {
            lock (_lock)
            {
                try
                {
                    // The missile index argument is -1, and the object ignored for collisions
                    // comes from the missile found in SimultaneousShooting.
                    Mission.Current.AddCustomMissile(
                        shooterAgent,
                        ammoWeapon,
                        position,
                        direction,
                        orientation,
                        missileSpeed,
                        speed,
                        hasRigidBody,
                        baseMissile.MissionObjectToIgnore,
                        -1
                    );

                    // The last missile in the list from this shooter is taken as the one just
                    // added.
                    var newMissile = Mission.Current.MissilesList.LastOrDefault(m => m.ShooterAgent == shooterAgent);
                    if (newMissile != null)
                    {
                        MissileWeaponInfoMap[newMissile.Index] = weaponInfo;
                        CustomMissileIndices.Add(newMissile.Index);
                    }

                    // If AddCustomMissile throws, the catch swallows it and this count does not
                    // rise, so the square, spiral and random loops may try extra directions.
                    shotsFired++;
                }
                catch (Exception) { }
            }
        }

        private static void GenerateSquarePattern(Agent shooterAgent, Mission.Missile missile, MissionWeapon ammoWeapon, Vec3 position, Mat3 orientation, MissileExtraInfo weaponInfo, bool hasRigidBody, float missileSpeed, float speed, int totalShots, Vec3 baseDirection, Vec3 u, Vec3 v, int halfGrid, float spreadIncrement, ref int shotsFired)
        {
            float spreadInRadians = spreadIncrement;
            // Cells are visited column by column from the corner (-half, -half), so the centre
            // cell is not the first shot. With 10 shots the half width is 2, giving 25 cells, and
            // the loops stop once 10 have fired.
            for (int x = -halfGrid; x <= halfGrid && shotsFired < totalShots; x++)
            {
                for (int y = -halfGrid; y <= halfGrid && shotsFired < totalShots; y++)
                {
                    // Each cell step turns the direction by about 1.5 degrees along the two axes
                    // perpendicular to it.
                    var direction = (baseDirection + (u * (spreadInRadians * x)) + (v * (spreadInRadians * y))).NormalizedCopy();
                    FireMissile(shooterAgent, missile, ammoWeapon, weaponInfo, position, direction, orientation, hasRigidBody, missileSpeed, speed, ref shotsFired);
                }
            }
        }

        private static void GeneratePenetratingLinePattern(Agent shooterAgent, Mission.Missile missile, MissionWeapon ammoWeapon, Vec3 position, MissileExtraInfo weaponInfo, bool hasRigidBody, float missileSpeed, float speed, int totalShots, Vec3 baseDirection, ref int shotsFired)
        {
            for (int i = 0; i < totalShots; i++)
            {
                var newOrientation = Mat3.Identity;
                newOrientation.f = baseDirection;
                // Builds a frame whose forward axis is the shot direction so that RotateAboutUp
                // turns it sideways.
                newOrientation.Orthonormalize();

                // Offsets are 0.02 radians apart and centred on totalShots / 2. For 4 shots i =
                // 0..3 gives -0.04, -0.02, 0 and 0.02.
                float stepRotation = 0.02f * (i - (totalShots / 2.0f));
                newOrientation.RotateAboutUp(stepRotation);
                var direction = newOrientation.f;

                // Unlike the other patterns, each missile gets its turned frame as its
                // orientation, not the orientation passed in.
                FireMissile(shooterAgent, missile, ammoWeapon, weaponInfo, position, direction, newOrientation, hasRigidBody, missileSpeed, speed, ref shotsFired);
            }
        }

        private static void GenerateFilledCirclePattern(Agent shooterAgent, Mission.Missile missile, MissionWeapon ammoWeapon, Vec3 position, Mat3 orientation, MissileExtraInfo weaponInfo, bool hasRigidBody, float missileSpeed, float speed, int totalShots, Vec3 baseDirection, Vec3 u, Vec3 v, int halfGrid, float spreadInRadians, ref int shotsFired)
        {
            float maxRadius = halfGrid * spreadInRadians;
            // The golden angle, about 2.4 radians. Turning by it each shot and letting the radius
            // grow as sqrt(i / n) spreads shots evenly over the disc area.
            float phi = MathF.PI * (3 - MathF.Sqrt(5f));

            for (int i = 0; i < totalShots; i++)
            {
                // Shot 0 sits on the base direction, and the last shot reaches sqrt((n - 1) / n)
                // of maxRadius, never the full radius.
                float currentRadius = MathF.Sqrt((float)i / totalShots) * maxRadius;
                float theta = i * phi;

                Vec3 offset = (u * (MathF.Cos(theta) * currentRadius)) + (v * (MathF.Sin(theta) * currentRadius));
                Vec3 direction = (baseDirection + offset).NormalizedCopy();

                FireMissile(shooterAgent, missile, ammoWeapon, weaponInfo, position, direction, orientation, hasRigidBody, missileSpeed, speed, ref shotsFired);
            }
        }

        private static void GenerateStarPattern(Agent shooterAgent, Mission.Missile missile, MissionWeapon ammoWeapon, Vec3 position, Mat3 orientation, MissileExtraInfo weaponInfo, bool hasRigidBody, float missileSpeed, float speed, int totalShots, Vec3 baseDirection, Vec3 u, Vec3 v, int halfGrid, float spreadInRadians, ref int shotsFired)
        {
            float maxRadius = halfGrid * spreadInRadians;
            const float innerRatio = 0.382f;
            const int points = 5;
            // Ten segments of 36 degrees, one for each tip and one for each notch of a
            // five-pointed star.
            float angleStep = MathF.TwoPI / (points * 2);

            for (int i = 0; i < totalShots; i++)
            {
                // Once round, as the filled circle: the last shot stops short of shot 0's angle.
                float t = (float)i / totalShots;
                float theta = t * MathF.TwoPI;

                int segment = (int)(theta / angleStep);
                // Even segments sit at the full radius (tips) and odd ones at 0.382 of it
                // (notches). The radius jumps at segment edges, so shots land on two rings, not on
                // straight star edges.
                float currentRadius = (segment % 2 == 0) ? maxRadius : maxRadius * innerRatio;

                Vec3 offset = (u * MathF.Cos(theta) * currentRadius) + (v * MathF.Sin(theta) * currentRadius);
                Vec3 direction = (baseDirection + offset).NormalizedCopy();

                FireMissile(shooterAgent, missile, ammoWeapon, weaponInfo, position, direction, orientation, hasRigidBody, missileSpeed, speed, ref shotsFired);
            }
        }

        private static void GenerateSpiralPattern(Agent shooterAgent, Mission.Missile missile, MissionWeapon ammoWeapon, Vec3 position, Mat3 orientation, MissileExtraInfo weaponInfo, bool hasRigidBody, float missileSpeed, float speed, int totalShots, Vec3 baseDirection, Vec3 u, Vec3 v, int halfGrid, float spreadInRadians, ref int shotsFired)
        {
            float maxRadius = halfGrid * spreadInRadians;
            const int spiralTurns = 5;

            for (int i = 0; i < totalShots && shotsFired < totalShots; i++)
            {
                // Runs from 0 to 1 inclusive, so the first shot is central and the last sits on
                // maxRadius after five full turns. A single shot divides by 1 and stays central.
                float iteration = (float)i / Math.Max(1, totalShots - 1);
                float currentRadius = maxRadius * iteration;
                float theta = iteration * MathF.TwoPI * spiralTurns;

                Vec3 offset = (u * (MathF.Cos(theta) * currentRadius)) + (v * (MathF.Sin(theta) * currentRadius));
                Vec3 direction = (baseDirection + offset).NormalizedCopy();

                FireMissile(shooterAgent, missile, ammoWeapon, weaponInfo, position, direction, orientation, hasRigidBody, missileSpeed, speed, ref shotsFired);
            }
        }

        private static void GenerateRandomSpreadPattern(Agent shooterAgent, Mission.Missile missile, MissionWeapon ammoWeapon, Vec3 position, Mat3 orientation, MissileExtraInfo weaponInfo, bool hasRigidBody, float missileSpeed, float speed, int totalShots, Vec3 baseDirection, Vec3 u, Vec3 v, int halfGrid, float spreadInRadians, ref int shotsFired)
        {
            float maxRadius = halfGrid * spreadInRadians;

            for (int i = 0; i < totalShots && shotsFired < totalShots; i++)
            {
                float theta = MathF.TwoPI * _random.NextFloat();
                // Taking the square root of the radius draw keeps density even over the disc area,
                // assuming a uniform draw between 0 and 1.
                float currentRadius = maxRadius * MathF.Sqrt(_random.NextFloat());

                Vec3 offset = (u * (MathF.Cos(theta) * currentRadius)) + (v * (MathF.Sin(theta) * currentRadius));
                Vec3 direction = (baseDirection + offset).NormalizedCopy();

                FireMissile(shooterAgent, missile, ammoWeapon, weaponInfo, position, direction, orientation, hasRigidBody, missileSpeed, speed, ref shotsFired);
            }
        }

        private static Vec3 GetOrthogonalVector(Vec3 vec)
        {
            // The z axis serves as the helper axis unless the vector is nearly vertical (|z| >=
            // 0.9). In that case it switches to y, so the cross product does not shrink towards
            // zero.
            Vec3 arbitrary = Math.Abs(vec.z) < 0.9f
                ? new Vec3(0, 0, 1)
                : new Vec3(0, 1, 0);

            return Vec3.CrossProduct(vec, arbitrary).NormalizedCopy();
        }
    }
}
