/*
 * Builds two Mod Configuration Menu groups through MCM's fluent builder. The first holds the kill
 * counts that raise walking, mounted, swing and thrust-or-ranged speed, a walking speed cap and an
 * on/off toggle. The second holds the per-weapon-class speed caps. Every control reads and writes
 * a property of BloodLustSettings.Instance through a ProxyRef, so edits go to that shared settings
 * object. Both methods number their controls from their orderIndex argument and stamp their group
 * with the _groupIndex field, incrementing it so groups added afterwards sort later.
 */
using BloodLust.constants;
using BloodLust.helpers;
using MCM.Abstractions.FluentBuilder;
using MCM.Common;

namespace BloodLust.mcm.menu
{
    public static partial class BloodlustSettingMenu
    {
        /// <summary>
        /// orderIndex is a value parameter captured by the lambdas below. Each SetOrder call
        /// advances the captured copy, so the caller's variable is never changed by this method.
        /// </summary>
        public static void AddSpeedSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // All controls of the group are chained on one groupBuilder inside this callback, and
            // the chain ends with SetGroupOrder(_groupIndex++), which gives the group the current
            // counter value and moves the counter on.
            builder.CreateGroup(ConfigTextConstants.SpeedText, groupBuilder =>
            {
                // Each AddInteger takes an id, a display text, a minimum of 15, a maximum of 5000
                // and a ProxyRef. The ProxyRef getter and setter go to BloodLustSettings.Instance
                // on every access instead of holding a value of their own.
                groupBuilder
                .AddInteger(
                    "walkSpeedNumber",
                    ConfigTextConstants.WalkSpeedDetail,
                    15,
                    5000,
                    new ProxyRef<int>(
                    () => BloodLustSettings.Instance.WalkSpeedIncreaseNeedKill,
                    o => BloodLustSettings.Instance.WalkSpeedIncreaseNeedKill = o),
                    integerBuilder =>
                    {
                        // Order values follow the sequence in which these callbacks run. With the
                        // default orderIndex of 0 and callbacks run in declaration order, walk
                        // gets 0, mount 1, swing 2, thrust 3 and the walk limit 4.
                        integerBuilder
                            .SetHintText(Helper.ApplicableHeroText)
                            .SetOrder(orderIndex++)
                            .SetRequireRestart(false);
                    })
                .AddInteger(
                    "mountSpeedNumber",
                    ConfigTextConstants.MountSpeedDetail,
                    15,
                    5000,
                    new ProxyRef<int>(
                    () => BloodLustSettings.Instance.MountSpeedIncreaseNeedKill,
                    o => BloodLustSettings.Instance.MountSpeedIncreaseNeedKill = o),
                    integerBuilder =>
                    {
                        // Same hint text and restart flag as the walk setting, so mounted speed is
                        // described as applying to the same heroes.
                        integerBuilder
                            .SetHintText(Helper.ApplicableHeroText)
                            .SetOrder(orderIndex++)
                            .SetRequireRestart(false);
                    })
                .AddInteger(
                    "swingSpeedNumber",
                    ConfigTextConstants.SwingSpeedDetail,
                    15,
                    5000,
                    new ProxyRef<int>(
                    () => BloodLustSettings.Instance.SwingSpeedIncreaseNeedKill,
                    o => BloodLustSettings.Instance.SwingSpeedIncreaseNeedKill = o),
                    integerBuilder =>
                    {
                        integerBuilder
                            .SetHintText(Helper.ApplicableHeroText)
                            .SetOrder(orderIndex++)
                            .SetRequireRestart(false);
                    })
                .AddInteger(
                    "thrustSpeedNumber",
                    ConfigTextConstants.ThrustOrRangedSpeedDetail,
                    15,
                    5000,
                    new ProxyRef<int>(
                        () => BloodLustSettings.Instance.ThrustSpeedIncreaseNeedKill,
                        o => BloodLustSettings.Instance.ThrustSpeedIncreaseNeedKill = o),
                        integerBuilder =>
                        {
                            // The display text comes from ThrustOrRangedSpeedDetail, so this
                            // single kill count is labelled for both thrust and ranged speed.
                            integerBuilder
                                .SetHintText(Helper.ApplicableHeroText)
                                .SetOrder(orderIndex++)
                                .SetRequireRestart(false);
                        }
                )
                .AddFloatingInteger(
                    "limitSpeedWalk",
                    ConfigTextConstants.LimitSpeedWalk,
                    1F,
                    10F,
                    new ProxyRef<float>(
                        () => BloodLustSettings.Instance.LimitSpeedWalk,
                        o => BloodLustSettings.Instance.LimitSpeedWalk = o
                    ),
                    floatBuilder =>
                    {
                        // The walk cap is a float bounded 1 to 10 and carries LimitSpeedHint, the
                        // same hint every cap in the weapon group uses. The toggle chained after
                        // it sets no order and no hint, only a false restart flag.
                        floatBuilder
                            .SetHintText(ConfigTextConstants.LimitSpeedHint)
                            .SetOrder(orderIndex++)
                            .SetRequireRestart(false);
                    }
                )
                .AddToggle
                (
                    "speedEnable",
                    ConfigTextConstants.EnableOrCloseText,
                    new ProxyRef<bool>(
                        () => BloodLustSettings.Instance.EnableSpeedIncrease,
                        o => BloodLustSettings.Instance.EnableSpeedIncrease = o
                    ),
                    boolBuilder => boolBuilder.SetRequireRestart(false)
                ).SetGroupOrder(_groupIndex++);
            });
        }

        /// <summary>
        /// Adds a group of six float caps, for one-handed, two-handed, polearm, bow, crossbow and
        /// throwing, each bounded 1 to 10. Its numbering starts again from its own orderIndex
        /// argument and does not continue from AddSpeedSettings.
        /// </summary>
        public static void AddWeaponSpeedLimitSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // Like the speed group, this one ends with SetGroupOrder(_groupIndex++), so its
            // position depends on how many groups took a number before it.
            builder.CreateGroup(ConfigTextConstants.WeaponSpeedLimitText, groupBuilder =>
            {
                // Controls are chained in the order one-handed, two-handed, polearm, bow,
                // crossbow, throwing. With orderIndex 0 and callbacks run in declaration order,
                // they get orders 0 through 5.
                groupBuilder
                .AddFloatingInteger(
                    "limitOneHanded",
                    ConfigTextConstants.LimitSpeedOneHanded,
                    1F,
                    10F,
                    new ProxyRef<float>(
                        () => BloodLustSettings.Instance.LimitSpeedOneHanded,
                        o => BloodLustSettings.Instance.LimitSpeedOneHanded = o
                    ),
                    floatBuilder =>
                    {
                        // Each cap marks itself as needing no restart, so a changed limit is
                        // written straight to the settings instance through its ProxyRef.
                        floatBuilder
                            .SetHintText(ConfigTextConstants.LimitSpeedHint)
                            .SetOrder(orderIndex++)
                            .SetRequireRestart(false);
                    }
                )
                .AddFloatingInteger(
                    "limitTwoHanded",
                    ConfigTextConstants.LimitSpeedTwoHanded,
                    1F,
                    10F,
                    new ProxyRef<float>(
                        () => BloodLustSettings.Instance.LimitSpeedTwoHanded,
                        o => BloodLustSettings.Instance.LimitSpeedTwoHanded = o
                    ),
                    floatBuilder =>
                    {
                        floatBuilder
                            .SetHintText(ConfigTextConstants.LimitSpeedHint)
                            .SetOrder(orderIndex++)
                            .SetRequireRestart(false);
                    }
                )
                .AddFloatingInteger(
                    "limitPolearm",
                    ConfigTextConstants.LimitSpeedPolearm,
                    1F,
                    10F,
                    new ProxyRef<float>(
                        () => BloodLustSettings.Instance.LimitSpeedPolearm,
                        o => BloodLustSettings.Instance.LimitSpeedPolearm = o
                    ),
                    floatBuilder =>
                    {
                        // The polearm cap has its own property, LimitSpeedPolearm, and does not
                        // share a value with the one- or two-handed caps.
                        floatBuilder
                            .SetHintText(ConfigTextConstants.LimitSpeedHint)
                            .SetOrder(orderIndex++)
                            .SetRequireRestart(false);
                    }
                )
                .AddFloatingInteger(
                    "limitBow",
                    ConfigTextConstants.LimitSpeedBow,
                    1F,
                    10F,
                    new ProxyRef<float>(
                        () => BloodLustSettings.Instance.LimitSpeedBow,
                        o => BloodLustSettings.Instance.LimitSpeedBow = o
                    ),
                    floatBuilder =>
                    {
                        // Bow and crossbow have separate caps here, while the speed group has only
                        // one thrust-or-ranged kill count.
                        floatBuilder
                            .SetHintText(ConfigTextConstants.LimitSpeedHint)
                            .SetOrder(orderIndex++)
                            .SetRequireRestart(false);
                    }
                )
                .AddFloatingInteger(
                    "limitCrossbow",
                    ConfigTextConstants.LimitSpeedCrossbow,
                    1F,
                    10F,
                    new ProxyRef<float>(
                        () => BloodLustSettings.Instance.LimitSpeedCrossbow,
                        o => BloodLustSettings.Instance.LimitSpeedCrossbow = o
                    ),
                    floatBuilder =>
                    {
                        floatBuilder
                            .SetHintText(ConfigTextConstants.LimitSpeedHint)
                            .SetOrder(orderIndex++)
                            .SetRequireRestart(false);
                    }
                )
                .AddFloatingInteger(
                    "limitThrowing",
                    ConfigTextConstants.LimitSpeedThrowing,
                    1F,
                    10F,
                    new ProxyRef<float>(
                        () => BloodLustSettings.Instance.LimitSpeedThrowing,
                        o => BloodLustSettings.Instance.LimitSpeedThrowing = o
                    ),
                    floatBuilder =>
                    {
                        // Last control of the group. Its callback takes the final orderIndex value
                        // before SetGroupOrder is applied to the whole group.
                        floatBuilder
                            .SetHintText(ConfigTextConstants.LimitSpeedHint)
                            .SetOrder(orderIndex++)
                            .SetRequireRestart(false);
                    }
                ).SetGroupOrder(_groupIndex++);
            });
        }
    }
}
