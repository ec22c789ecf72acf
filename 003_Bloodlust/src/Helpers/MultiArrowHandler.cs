/*
 * Fires a volley of extra missiles from one agent in a chosen spread pattern, and tags each
 * spawned missile with the weapon and ammo figures it was fired with. SimultaneousShooting checks
 * the shooter, weapon and ammo. It then builds a unit base direction and a perpendicular u/v
 * basis, and hands off to one pattern generator chosen by number. Each generator computes one
 * direction per shot and calls FireMissile, which spawns the missile under a shared lock and
 * records its index in the public static map and list. ApplyFireArrowEffect separately attaches a
 * particle effect to the agent's listed missiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using static TaleWorlds.MountAndBlade.Mission;

namespace Bloodlust.Helpers
{
    public static class MultiArrowHandler
    {
        /// <summary>
        /// Step between neighbouring square-grid cells, and the unit from which the maximum radius
        /// of the circular patterns is built.
        /// </summary>
        private const float SPREAD_ANGLE_DEGREES = 1.5f;
        /// <summary>
        /// Equals π/180, so 1.5 degrees becomes about 0.0262 radians.
        /// </summary>
        private const float DEG_TO_RAD = 0.017453292f;
        /// <summary>
        /// Shared by the random spread pattern for both angles and radii.
        /// </summary>
        private static readonly Random _random = new Random();

        /// <summary>
        /// Serialises FireMissile so that spawning a missile and then looking up the shooter's
        /// newest missile happen as one step.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// Per-missile record, captured once per volley: weapon damage and missile speed after
        /// modifiers, plus the ammo's damage after modifiers.
        /// </summary>
        public struct MissileExtraInfo
        {
            public readonly int WeaponBaseDamage;
            public readonly int AmmoBaseDamage;
            public readonly float WeaponBaseSpeed;

            public MissileExtraInfo(int weaponBaseDamage, int ammoBaseDamage, float weaponBaseSpeed)
            {
                WeaponBaseDamage = weaponBaseDamage;
                AmmoBaseDamage = ammoBaseDamage;
                WeaponBaseSpeed = weaponBaseSpeed;
            }
        }

        /// <summary>
        /// Keyed by missile Index; FireMissile writes an entry for each missile it finds after
        /// spawning, overwriting any entry already under that index.
        /// </summary>
        public static readonly Dictionary<int, MissileExtraInfo> MissileWeaponInfoMap = new Dictionary<int, MissileExtraInfo>();
        /// <summary>
        /// Indices are appended in firing order; Add does not check for duplicates, so a repeated
        /// index is listed again.
        /// </summary>
        public static readonly List<int> CustomMissileIndices = new List<int>();

        /// <summary>
        /// totalShots is how many spawns to attempt, and pattern picks the layout: 1 filled circle,
        /// 2 line, 3 star, 4 spiral, 5 random, anything else square. The velocity supplies both
        /// direction and speed, and position and orientation go to each spawn, except that the line
        /// pattern builds its own orientation.
        /// </summary>
        public static void SimultaneousShooting(
            Agent shooterAgent,
            EquipmentIndex weaponIndex,
            Vec3 position,
            Vec3 velocity,
            Mat3 orientation,
            bool hasRigidBody,
            int forcedMissileIndex,
            int totalShots,
            int pattern)
        {
            // A null shooter or a count of zero or less fires nothing.
            if (shooterAgent == null || totalShots <= 0)
                return;

            // The shooter's first listed missile is used only as the source of
            // MissionObjectToIgnore for the extra missiles; with none listed, nothing is fired.
            var baseMissile = Mission.Current.MissilesList
                .FirstOrDefault(m => m.ShooterAgent == shooterAgent);
            if (baseMissile == null)
                return;

            MissionWeapon weapon = shooterAgent.Equipment[weaponIndex];
            if (!weapon.CurrentUsageItem.IsRangedWeapon)
                return;

            // Thrown weapons are their own ammunition, so a consumable usage is used directly,
            // while other ranged weapons use their loaded AmmoWeapon; empty ammo ends the call.
            MissionWeapon ammoWeapon = weapon.CurrentUsageItem.IsConsumable
                ? weapon
                : weapon.AmmoWeapon;
            if (ammoWeapon.IsEmpty)
                return;

            // missileSpeed comes from the ammo item, while speed below is the magnitude of the
            // actual launch velocity; both go to every spawn.
            float missileSpeed = ammoWeapon.CurrentUsageItem.MissileSpeed;
            // Normalize scales velocity to unit length in place and returns its former length, so
            // baseDir below is a unit vector.
            float speed = velocity.Normalize();

            Vec3 baseDir = velocity; // normalized by speed
            float spreadIncrement = SPREAD_ANGLE_DEGREES * DEG_TO_RAD;

            // Example: 25 shots give ceil(5)=5 and then (5-1)/2=2; 9 shots give 1; 2 shots give
            // (2-1)/2=0, raised to 1. This half-width scales the maximum radius of the circle,
            // star, spiral and random patterns.
            int halfGrid = (int)Math.Ceiling(Math.Sqrt(totalShots));
            halfGrid = Math.Max(1, (halfGrid - 1) / 2);

            int shotsFired = 0;

            Vec3 u = default, v = default;
            // only initialize orthonormal basis when we need it
            if (pattern != 2)
            {
                // Generate any vector perpendicular to baseDir
                u = GetOrthogonalVector(baseDir);
                // v is perpendicular to both baseDir and u, and unit length because both are unit
                // and orthogonal, so u and v span the plane of sideways offsets.
                v = Vec3.CrossProduct(baseDir, u);
            }

            // Figures are read once, so every missile of the volley gets the same
            // MissileExtraInfo.
            var extraInfo = new MissileExtraInfo(
                weapon.GetModifiedMissileDamageForCurrentUsage(),
                ammoWeapon.GetModifiedMissileDamageForCurrentUsage(),
                weapon.GetModifiedMissileSpeedForCurrentUsage()
            );

            switch (pattern)
            {
                case 1: // Filled Circle
                    GenerateFilledCirclePattern(
                         shooterAgent, baseMissile, ammoWeapon, position, orientation,
                         extraInfo, hasRigidBody, missileSpeed, speed,
                         totalShots, baseDir, u, v, halfGrid, spreadIncrement,
                         ref shotsFired);
                    break;

                case 2: // Penetrating Line
                    GeneratePenetratingLinePattern(
                        shooterAgent, baseMissile, ammoWeapon, position,
                        extraInfo, hasRigidBody, missileSpeed, speed,
                        totalShots, baseDir, ref shotsFired);
                    break;

                case 3: // Star Pattern
                    GenerateStarPattern(
                        shooterAgent, baseMissile, ammoWeapon, position, orientation,
                        extraInfo, hasRigidBody, missileSpeed, speed,
                        totalShots, baseDir, u, v, halfGrid, spreadIncrement,
                        ref shotsFired);
                    break;

                case 4: // Spiral Pattern
                    GenerateSpiralPattern(
                        shooterAgent, baseMissile, ammoWeapon, position, orientation,
                        extraInfo, hasRigidBody, missileSpeed, speed,
                        totalShots, baseDir, u, v, halfGrid, spreadIncrement,
                        ref shotsFired);
                    break;

                case 5: // Random Spread
                    GenerateRandomSpreadPattern(
                        shooterAgent, baseMissile, ammoWeapon, position, orientation,
                        extraInfo, hasRigidBody, missileSpeed, speed,
                        totalShots, baseDir, u, v, halfGrid, spreadIncrement,
                        ref shotsFired);
                    break;

                // Square uses its own half-width, ceil(sqrt)/2, and its own basis. For example, 10
                // shots give 4/2=2, a 5x5 grid whose first 10 cells fire, while 9 shots give 1,
                // exactly a 3x3 grid.
                default: // Default Square pattern
                    GenerateSquarePattern(
                        shooterAgent, baseMissile, ammoWeapon, position, orientation,
                        extraInfo, hasRigidBody, missileSpeed, speed,
                        totalShots, baseDir, Math.Max(1, (int)Math.Ceiling(Math.Sqrt(totalShots)) / 2), spreadIncrement,
                        ref shotsFired);
                    break;
            }

        }

        /// <summary>
        /// Adds the particle system to every listed missile whose shooter is this agent, including
        /// earlier ones still present; ToList snapshots them before the loop.
        /// </summary>
        public static void ApplyFireArrowEffect(Agent agent)
        {
            if (agent == null)
                return;

            var missilesToApplyFireEffect = Mission.Current.MissilesList
                .Where(m => m.ShooterAgent == agent)
                .ToList();

            foreach (Missile missile in missilesToApplyFireEffect)
            {
                missile.Entity.AddParticleSystemComponent("psys_game_burning_agent");
            }
        }

        /// <summary>
        /// Spawns one missile and counts it. The missile taken as new is the shooter's last listed
        /// missile, and its index receives weaponInfo and is appended to CustomMissileIndices.
        /// </summary>
        private static void FireMissile(
            Agent shooterAgent,
            Missile missile,
            MissionWeapon ammoWeapon,
            MissileExtraInfo weaponInfo,
            Vec3 position,
            Vec3 direction,
            Mat3 orientation,
            bool hasRigidBody,
            float missileSpeed,
            float speed,
            ref int shotsFired)
        {
            lock (_lock)
            {
                try
                {
                    Current.AddCustomMissile(
                          shooterAgent, ammoWeapon, position, direction, orientation, missileSpeed, speed,
                          hasRigidBody, missile.MissionObjectToIgnore, -1);
                    Missile lastMissile = Mission.Current.MissilesList
                        .LastOrDefault(m => m.ShooterAgent == shooterAgent);
                    if (lastMissile != null)
                    {
                        MissileWeaponInfoMap[lastMissile.Index] = weaponInfo;
                        CustomMissileIndices.Add(lastMissile.Index);
                    }
                    // The count grows even when no missile is found afterwards, but not when
                    // AddCustomMissile throws, so generators that compare shotsFired with
                    // totalShots go on to further cells after a failure.
                    shotsFired++;
                }
                catch (Exception ex)
                {
                    // A failure is only written to debug output, and the caller continues with its
                    // next direction.
                    System.Diagnostics.Debug.WriteLine($"[Bloodlust] Error firing custom missile: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Lays out a grid with 2*halfGrid+1 cells per side of angular offsets, step apart along u
        /// and v, filled row by row until totalShots have been counted.
        /// </summary>
        private static void GenerateSquarePattern(Agent shooterAgent, Missile missile, MissionWeapon ammoWeapon, Vec3 position, Mat3 orientation,
                                                  MissileExtraInfo weaponInfo, bool hasRigidBody, float missileSpeed, float speed, int totalShots,
                                                  Vec3 baseDirection, int halfGrid, float spreadIncrement, ref int shotsFired)
        {
            // The step size between neighbouring shots
            float step = spreadIncrement;
            Vec3 u = GetOrthogonalVector(baseDirection);
            Vec3 v = Vec3.CrossProduct(baseDirection, u);

            // With halfGrid 1 and step 0.0262, corner cell i=-1, j=-1 aims at baseDirection -
            // 0.0262u - 0.0262v before normalizing, about 2.1 degrees off axis.
            for (int i = -halfGrid; i <= halfGrid && shotsFired < totalShots; i++)
            {
                for (int j = -halfGrid; j <= halfGrid && shotsFired < totalShots; j++)
                {
                    // Start from the base direction and apply yaw/pitch offsets.
                    // Offsets lie in the u/v tangent plane, as in the other patterns.
                    Vec3 direction = (baseDirection + u * (step * i) + v * (step * j)).NormalizedCopy();
                    FireMissile(shooterAgent, missile, ammoWeapon, weaponInfo, position, direction, orientation,
                                hasRigidBody, missileSpeed, speed, ref shotsFired);
                }
            }
        }

        /// <summary>
        /// Fans the missiles sideways in one row, turning about the orientation's up axis 0.02
        /// radians apart; exactly totalShots spawns are attempted without checking shotsFired.
        /// </summary>
        private static void GeneratePenetratingLinePattern(Agent shooterAgent, Missile missile, MissionWeapon ammoWeapon, Vec3 position,
                                                           MissileExtraInfo weaponInfo, bool hasRigidBody, float missileSpeed, float speed, int totalShots,
                                                           Vec3 baseDirection, ref int shotsFired)
        {
            for (int i = 0; i < totalShots; i++)
            {
                // A fresh orientation each iteration, with its forward set to the base direction,
                // so rotations do not accumulate between shots.
                Mat3 orientation = Mat3.Identity;
                orientation.f = baseDirection;
                orientation.Orthonormalize();

                // Offsets start at -0.01*totalShots and rise in 0.02 steps; for 5 shots they are
                // -0.05, -0.03, -0.01, 0.01 and 0.03 radians.
                float offsetRotation = 0.02f * (i - totalShots / 2f);
                orientation.RotateAboutUp(offsetRotation); // lateral shift
                Vec3 direction = orientation.f;

                FireMissile(shooterAgent, missile, ammoWeapon, weaponInfo, position, direction, orientation,
                            hasRigidBody, missileSpeed, speed, ref shotsFired);
            }
        }

        private static void GenerateFilledCirclePattern(Agent shooterAgent, Missile missile, MissionWeapon ammoWeapon, Vec3 position, Mat3 orientation,
                                                        MissileExtraInfo weaponInfo, bool hasRigidBody, float missileSpeed, float speed, int totalShots,
                                                        Vec3 baseDirection, Vec3 u, Vec3 v, int halfGrid, float spreadInRadians, ref int shotsFired)
        {
            // Example: 25 shots give halfGrid 2 and a maximum offset of 2*0.0262 = 0.0524, about 3
            // degrees once added to the unit base direction.
            float maxRadialDistance = halfGrid * spreadInRadians;
            // Golden angle for even angular distribution
            float goldenAngle = MathF.PI * (3f - MathF.Sqrt(5f));

            // Shot 0 has radius 0 and flies straight along baseDirection. Each later shot turns
            // about 2.4 radians (137.5 degrees) further, with radii growing toward
            // maxRadialDistance.
            for (int i = 0; i < totalShots; i++)
            {
                // sqrt(i) gives even area distribution in a circle
                float radialDist = MathF.Sqrt((float)i / totalShots) * maxRadialDistance;
                float angularDist = i * goldenAngle;

                // The offset vector within the tangent plane
                Vec3 offset = (u * (MathF.Cos(angularDist) * radialDist))
                            + (v * (MathF.Sin(angularDist) * radialDist));

                // Apply to the base direction and normalize
                Vec3 direction = (baseDirection + offset).NormalizedCopy();

                FireMissile(shooterAgent, missile, ammoWeapon, weaponInfo, position, direction, orientation,
                            hasRigidBody, missileSpeed, speed, ref shotsFired);
            }
        }


        private static void GenerateStarPattern(Agent shooterAgent, Missile missile, MissionWeapon ammoWeapon, Vec3 position, Mat3 orientation,
                                                MissileExtraInfo weaponInfo, bool hasRigidBody, float missileSpeed, float speed, int totalShots,
                                                Vec3 baseDirection, Vec3 u, Vec3 v, int halfGrid, float spreadInRadians, ref int shotsFired)
        {
            float maxRadialDistance = halfGrid * spreadInRadians;
            float innerRatio = 0.382f;   // adjust to taste

            // Number of points of the star
            int points = 5;
            // Angle step between points
            float pointStep = (2 * MathF.PI) / (points * 2);

            // Shots are spaced evenly around one full turn. The turn is cut into ten 36-degree
            // sectors: even sectors use the full radius and odd ones 0.382 of it, giving five
            // outer and five inner arcs.
            for (int i = 0; i < totalShots; i++)
            {
                // Angular progression
                float angle = (float)i / totalShots * MathF.PI * 2;

                // Determine whether this shot is on the “inner” spike
                int idx = (int)(angle / pointStep);
                // A shot at 50 degrees falls in sector 1 and uses the inner radius; one at 80
                // degrees falls in sector 2 and uses the full radius.
                float radial = (idx % 2 == 0)
                             ? maxRadialDistance
                             : maxRadialDistance * innerRatio;

                // Offset vector in the tangent plane
                Vec3 offset = (u * (MathF.Cos(angle))
                                   * radial)
                              + (v * (MathF.Sin(angle))
                                   * radial);

                // Apply and normalize
                Vec3 direction = (baseDirection + offset).NormalizedCopy();

                FireMissile(shooterAgent, missile, ammoWeapon, weaponInfo,
                            position, direction, orientation,
                            hasRigidBody, missileSpeed, speed, ref shotsFired);
            }
        }


        private static void GenerateSpiralPattern(
            Agent shooterAgent, Missile missile, MissionWeapon ammoWeapon, Vec3 position, Mat3 orientation,
            MissileExtraInfo weaponInfo, bool hasRigidBody, float missileSpeed, float speed, int totalShots,
            Vec3 baseDirection, Vec3 u, Vec3 v, int halfGrid, float spreadInRadians, ref int shotsFired)
        {
            float maxRadialDistance = halfGrid * spreadInRadians;
            int spirals = 5;

            for (int i = 0; i < totalShots && shotsFired < totalShots; i++)
            {
                // t runs from 0 at the first shot to 1 at the last, so the radius grows linearly
                // to maxRadialDistance while the angle makes five full turns. With 11 shots t
                // steps by 0.1 and each shot turns π radians further.
                float t = (float)i / (totalShots - 1);
                float radialDist = maxRadialDistance * t;
                float angularDist = t * MathF.PI * 2 * spirals;

                // The tangentplane offset (circular coordinate formula)
                Vec3 offset = (u * (MathF.Cos(angularDist)
                                   * radialDist))
                              + (v * (MathF.Sin(angularDist)
                                   * radialDist));

                // Apply the offset and normalize
                Vec3 direction = (baseDirection + offset).NormalizedCopy();

                FireMissile(shooterAgent, missile, ammoWeapon, weaponInfo, position, direction, orientation,
                            hasRigidBody, missileSpeed, speed, ref shotsFired);
            }
        }

        /// <summary>
        /// Each shot gets an independent random point in a disc of radius maxRadialDistance, so the
        /// layout differs on every call.
        /// </summary>
        private static void GenerateRandomSpreadPattern(
            Agent shooterAgent, Missile missile, MissionWeapon ammoWeapon, Vec3 position, Mat3 orientation,
            MissileExtraInfo weaponInfo, bool hasRigidBody, float missileSpeed, float speed, int totalShots,
            Vec3 baseDirection, Vec3 u, Vec3 v, int halfGrid, float spreadInRadians, ref int shotsFired)
        {
            float maxRadialDistance = halfGrid * spreadInRadians;

            for (int i = 0; i < totalShots && shotsFired < totalShots; i++)
            {
                // random angle around the circle [0, 2π)
                float angularDist = 2 * MathF.PI * _random.NextFloat();
                // random radial distance, using sqrt for uniform distribution
                float radialDist = maxRadialDistance * MathF.Sqrt(_random.NextFloat());

                // compute offset in the tangent plane
                Vec3 offset = (u * (MathF.Cos(angularDist)
                                   * radialDist))
                              + (v * (MathF.Sin(angularDist)
                                   * radialDist));

                // apply offset and normalize the resulting direction
                Vec3 direction = (baseDirection + offset).NormalizedCopy();

                FireMissile(shooterAgent, missile, ammoWeapon, weaponInfo, position, direction, orientation,
                            hasRigidBody, missileSpeed, speed, ref shotsFired);
            }
        }


        // Generate an orthogonal (perpendicular) vector for a given vector
        private static Vec3 GetOrthogonalVector(Vec3 vec)
        {
            // z is the reference unless the vector lies within about 26 degrees of it (|z| >=
            // 0.9), where the cross product would shrink toward zero and normalizing would be
            // unstable; y is used there instead.
            Vec3 reference = Math.Abs(vec.z) < 0.9f ? new Vec3(0, 0, 1, -1) : new Vec3(0, 1, 0, -1);
            return Vec3.CrossProduct(vec, reference).NormalizedCopy();
        }
    }
}
