/*
 * Adds extra bolts to ship ballista shots. The prefix records the mission's missile count before
 * ShootProjectile and passes -1 through __state when the setting is off, there is no mission, or
 * the weapon's runtime type is not the ship ballista. The postfix treats every missile appended
 * since then as this shot and asks BloodlustShootMissionLogic how many extra shots the shooter
 * earns. It then clones that many with a small angular spread and hands each clone to the
 * ballista's ship logic through reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BloodLust.behaviors;
using BloodLust.mcm;
using HarmonyLib;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace Bloodlust.Patches;

/// <summary>
/// 海战弩炮每次调用 ShootProjectile 后，按额外射击次数克隆本次发射的投射物并附加散布。
/// </summary>
[HarmonyPatch(typeof(RangedSiegeWeapon), "ShootProjectile")]
internal static class NavalBallistaMultiShotPatch
{
    private const string ShipBallistaTypeName = "NavalDLC.Missions.Objects.UsableMachines.ShipBallista";

    /// <summary>
    /// Length of the sideways offset added to the unit direction at full radius; for values this
    /// small the resulting tilt in radians is nearly the same.
    /// </summary>
    private const float SpreadAngleRadians = 0.021816617f;

    private const float GoldenAngleRadians = 2.3999631f;

    /// <summary>
    /// Both reflection members are resolved from the first ballista and logic types seen and then
    /// reused by every later call, because they are static.
    /// </summary>
    private static FieldInfo _navalShipsLogicField;

    private static MethodInfo _addShipSiegeEngineMissileMethod;

    private static void Prefix(RangedSiegeWeapon __instance, out int __state)
    {
        __state = -1;
        Mission mission = Mission.Current;
        if (!BloodLustSettings.Instance.EnableNavalBallistaMultiShot ||
            mission == null ||
            __instance.GetType().FullName != ShipBallistaTypeName)
        {
            return;
        }

        __state = mission.MissilesList.Count;
    }

    private static void Postfix(RangedSiegeWeapon __instance, int __state)
    {
        if (__state < 0)
        {
            return;
        }

        // Exceptions are swallowed so a failed clone never disturbs the shot the game has already
        // fired.
        try
        {
            Mission mission = Mission.Current;
            // If no missiles were added, or the list shrank, there is nothing to copy.
            if (mission == null || __state >= mission.MissilesList.Count)
            {
                return;
            }

            int createdProjectileCount = mission.MissilesList.Count - __state;
            var createdProjectiles = new List<Mission.Missile>(createdProjectileCount);
            for (int i = 0; i < createdProjectileCount; i++)
            {
                createdProjectiles.Add(mission.MissilesList[__state + i]);
            }

            // The shooter of the first new missile decides the extra shot count for all clones.
            Agent shooter = createdProjectiles[0].ShooterAgent;
            int extraShots = BloodlustShootMissionLogic.CalculateExtraShots(shooter);
            if (extraShots <= 0)
            {
                return;
            }

            for (int extraShotIndex = 0; extraShotIndex < extraShots; extraShotIndex++)
            {
                // Sources cycle through the new missiles by index: with two new missiles and three
                // extra shots, the sources are 0, 1, 0.
                Mission.Missile sourceMissile = createdProjectiles[extraShotIndex % createdProjectiles.Count];
                Mission.Missile clonedMissile = CloneMissileWithSpread(
                    mission,
                    __instance,
                    sourceMissile,
                    extraShotIndex,
                    extraShots);
                RegisterWithNavalShipsLogic(__instance, clonedMissile);
            }
        }
        catch (Exception)
        {
        }
    }

    private static Mission.Missile CloneMissileWithSpread(
        Mission mission,
        RangedSiegeWeapon ballista,
        Mission.Missile sourceMissile,
        int projectileIndex,
        int projectileCount)
    {
        Vec3 weaponVelocity = ballista.GetGlobalVelocity();
        // Subtracting the ballista's own velocity leaves the launch velocity relative to the
        // weapon. Normalize turns it into a unit direction and returns its former length as the
        // launch speed.
        Vec3 sharedDirection = (sourceMissile.GetVelocity() - weaponVelocity);
        float sharedSpeed = sharedDirection.Normalize();

        // 半径按平方根分布、方位角按黄金角递增，使额外投射物在锥形范围内均匀散开。
        var local = Mat3.Identity;
        // With f set to the shot direction and u to world up, orthonormalizing yields a side axis
        // s perpendicular to the shot. The axes s and u span the plane of the spread.
        local.f = sharedDirection;
        local.u = Vec3.Up;
        local.Orthonormalize();

        // With 4 extra shots, index 0 gets 0.0218 × √(1/4) ≈ 0.0109 and index 3 gets the full
        // 0.0218. Azimuths step by about 2.40 rad, so consecutive clones fall on different sides
        // of the shot.
        float radiusScale = SpreadAngleRadians *
                            MathF.Sqrt((projectileIndex + 1f) / projectileCount);
        float azimuth = projectileIndex * GoldenAngleRadians;

        Vec3 localOffset =
            local.s * (MathF.Cos(azimuth) * radiusScale) +
            local.u * (MathF.Sin(azimuth) * radiusScale);

        Vec3 spawnDirection = (sharedDirection + localOffset).NormalizedCopy();

        // The weapon velocity is added back so the clone carries the ship's motion like the source
        // does. The length of that sum is split off as the total speed.
        Vec3 spawnVelocity = spawnDirection * sharedSpeed + weaponVelocity;
        float spawnTotalSpeed = spawnVelocity.Normalize();
        var orientation = Mat3.Identity;
        orientation.f = spawnDirection;
        orientation.u = Vec3.Up;
        orientation.Orthonormalize();

        // Position, weapon, rigid-body flag and ignored object are copied from the source missile.
        // sharedSpeed, the speed relative to the weapon, is passed alongside the total speed.
        return mission.AddCustomMissile(
            sourceMissile.ShooterAgent,
            sourceMissile.Weapon,
            sourceMissile.GetPosition(),
            spawnVelocity,
            orientation,
            spawnTotalSpeed,
            sharedSpeed,
            sourceMissile.GetHasRigidBody(),
            sourceMissile.MissionObjectToIgnore,
            -1);
    }

    private static void RegisterWithNavalShipsLogic(RangedSiegeWeapon shipBallista, Mission.Missile missile)
    {
        if (_navalShipsLogicField == null)
        {
            _navalShipsLogicField = AccessTools.Field(shipBallista.GetType(), "_navalShipsLogic");
        }

        // A missing field or a null logic value leaves the clone unregistered.
        object logic = _navalShipsLogicField?.GetValue(shipBallista);
        if (logic == null)
        {
            return;
        }

        if (_addShipSiegeEngineMissileMethod == null)
        {
            _addShipSiegeEngineMissileMethod = AccessTools.Method(
                logic.GetType(),
                "AddShipSiegeEngineMissile",
                new[] { typeof(Mission.Missile) });
        }

        _addShipSiegeEngineMissileMethod?.Invoke(logic, new object[] { missile });
    }
}
