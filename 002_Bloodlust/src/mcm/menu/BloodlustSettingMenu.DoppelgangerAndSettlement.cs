/*
 * Registers two settings groups on an MCM fluent settings builder: one for the doppelganger
 * (clone) feature and one for settlement tweaks. Every entry is bound through a ProxyRef, whose
 * getter and setter read and write a property on BloodLustSettings.Instance or a static dropdown
 * on a helper class, so the menu edits those values directly. Within a group, the captured
 * orderIndex sets the display order of the entries. The static _groupIndex, shared by the whole
 * partial class, sets the order of the groups, so the order in which these methods are called
 * decides which group appears first.
 */
using BloodLust.constants;
using BloodLust.helpers;
using MCM.Abstractions.FluentBuilder;
using MCM.Abstractions.FluentBuilder.Models;
using MCM.Common;

namespace BloodLust.mcm.menu
{
    public static partial class BloodlustSettingMenu
    {
        /// <summary>
        /// Builds the doppelganger group. orderIndex is a by-value parameter captured by the
        /// callbacks below, so the increments stay local to this call. Starting from the default 0,
        /// the seven entries get orders 0 to 6 in the sequence the builder runs their callbacks.
        /// </summary>
        public static void AddDoppelgangerSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // The group is keyed by the localized text in ConfigTextConstants.Doppelganger, so its
            // title doubles as the group identifier passed to CreateGroup.
            builder.CreateGroup(ConfigTextConstants.Doppelganger, delegate (MCM.Abstractions.FluentBuilder.ISettingsPropertyGroupBuilder groupBuilder)
            {
                // The kill count the player needs is clamped by the menu to 30..10000. The lambda
                // reads the singleton on every access instead of caching it, so the menu always
                // shows the live value.
                groupBuilder.AddInteger("doppelgangerPlayerNeedKill", ConfigTextConstants.DoppelgangerPlayerNeedKill, 30, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance.DoppelgangerPlayerNeedKill, delegate (int o)
                {
                    BloodLustSettings.Instance.DoppelgangerPlayerNeedKill = o;
                }), delegate (ISettingsPropertyIntegerBuilder integerBuilder)
                {
                    // SetRequireRestart(false) lets a changed value apply without a game restart.
                    // orderIndex++ uses the current value and then advances it, so this entry gets
                    // 0 and the next gets 1.
                    integerBuilder.SetOrder(orderIndex++).SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false);
                })
                .AddDropdown("doppelgangerMethod", ConfigTextConstants.DoppelgangerMethod, 0, new ProxyRef<Dropdown<string>>(() => Helper.CloneMethodsDropdown, delegate (Dropdown<string> o)
                {
                    Helper.CloneMethodsDropdown = o;
                }), delegate (ISettingsPropertyDropdownBuilder boolBuilder)
                {
                    boolBuilder.SetRequireRestart(false).SetOrder(orderIndex++);
                })
                .AddInteger("doppelgangerNPCNeedKill", ConfigTextConstants.DoppelgangerNpcNeedKill, 50, 50000, new ProxyRef<int>(() => BloodLustSettings.Instance.DoppelgangerNpcNeedKill, delegate (int o)
                {
                    BloodLustSettings.Instance.DoppelgangerNpcNeedKill = o;
                }), delegate (ISettingsPropertyIntegerBuilder integerBuilder)
                {
                    integerBuilder.SetOrder(orderIndex++).SetHintText(ConfigTextConstants.TipNpc).SetRequireRestart(false);
                })
                .AddInteger("doppelgangerPlayerLimit", ConfigTextConstants.DoppelgangerLimit, 10, 1000, new ProxyRef<int>(() => BloodLustSettings.Instance.DoppelgangerLimit, delegate (int o)
                {
                    BloodLustSettings.Instance.DoppelgangerLimit = o;
                }), delegate (ISettingsPropertyIntegerBuilder integerBuilder)
                {
                    integerBuilder.SetOrder(orderIndex++).SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false);
                })
                .AddInteger("doppelgangerNPCLimit", ConfigTextConstants.DoppelgangerNpcLimit, 10, 1000, new ProxyRef<int>(() => BloodLustSettings.Instance.DoppelgangerNpcLimit, delegate (int o)
                {
                    BloodLustSettings.Instance.DoppelgangerNpcLimit = o;
                }), delegate (ISettingsPropertyIntegerBuilder integerBuilder)
                {
                    integerBuilder.SetOrder(orderIndex++).SetHintText(ConfigTextConstants.TipNpc).SetRequireRestart(false);
                })
                .AddBool("countCloneKillsAsHeroKills", ConfigTextConstants.CountCloneKillsAsHeroKills, new ProxyRef<bool>(() => BloodLustSettings.Instance.CountCloneKillsAsHeroKills, delegate (bool o)
                {
                    BloodLustSettings.Instance.CountCloneKillsAsHeroKills = o;
                }), delegate (ISettingsPropertyBoolBuilder boolBuilder)
                {
                    boolBuilder.SetHintText(ConfigTextConstants.TipAllHero).SetOrder(orderIndex++).SetRequireRestart(false);
                })
                .AddDropdown("doppelgangerKey", ConfigTextConstants.HotKey, 0, new ProxyRef<Dropdown<string>>(() => HotKeyHelper.CloneKey, delegate (Dropdown<string> o)
                {
                    HotKeyHelper.CloneKey = o;
                }), delegate (ISettingsPropertyDropdownBuilder dropdownBuilder)
                {
                    dropdownBuilder.SetRequireRestart(false).SetOrder(orderIndex++);
                })
                .AddToggle("doppelganger", "enableClone", new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableClone, delegate (bool o)
                {
                    BloodLustSettings.Instance.EnableClone = o;
                }), delegate (ISettingsPropertyGroupToggleBuilder boolBuilder)
                {
                    boolBuilder.SetRequireRestart(false);
                })
                .SetGroupOrder(_groupIndex++);
            });
        }

        /// <summary>
        /// Builds the settlement group, using the same pattern as the doppelganger group with its
        /// own orderIndex. From the default 0, the seven integers get orders 0 to 6, the float
        /// multiplier gets 7, and the three checkboxes get 8 to 10.
        /// </summary>
        public static void AddSettlementSettings(ISettingsBuilder builder, int orderIndex = 0)
        {
            // Keyed by ConfigTextConstants.Settlement, so this group's identifier is separate from
            // the doppelganger group's.
            builder.CreateGroup(ConfigTextConstants.Settlement, delegate (MCM.Abstractions.FluentBuilder.ISettingsPropertyGroupBuilder groupBuilder)
            {
                // The first of seven integer settlement values. Each allows 0..10000 and writes
                // straight back to the matching BloodLustSettings property.
                groupBuilder.AddInteger("settlementSecurity", ConfigTextConstants.SettlementSecurity, 0, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance.SettlementSecurity, delegate (int o)
                {
                    BloodLustSettings.Instance.SettlementSecurity = o;
                }), delegate (ISettingsPropertyIntegerBuilder integerBuilder)
                {
                    integerBuilder.SetOrder(orderIndex++).SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false);
                })
                .AddInteger("settlementProsperity", ConfigTextConstants.SettlementProsperity, 0, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance.SettlementProsperity, delegate (int o)
                {
                    BloodLustSettings.Instance.SettlementProsperity = o;
                }), delegate (ISettingsPropertyIntegerBuilder integerBuilder)
                {
                    integerBuilder.SetOrder(orderIndex++).SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false);
                })
                .AddInteger("settlementFood", ConfigTextConstants.SettlementFood, 0, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance.SettlementFood, delegate (int o)
                {
                    BloodLustSettings.Instance.SettlementFood = o;
                }), delegate (ISettingsPropertyIntegerBuilder integerBuilder)
                {
                    integerBuilder.SetOrder(orderIndex++).SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false);
                })
                .AddInteger("settlementGarrison", ConfigTextConstants.SettlementGarrison, 0, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance.SettlementGarrison, delegate (int o)
                {
                    BloodLustSettings.Instance.SettlementGarrison = o;
                }), delegate (ISettingsPropertyIntegerBuilder integerBuilder)
                {
                    integerBuilder.SetOrder(orderIndex++).SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false);
                })
                .AddInteger("settlementHearths", ConfigTextConstants.SettlementHearths, 0, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance.SettlementHearths, delegate (int o)
                {
                    BloodLustSettings.Instance.SettlementHearths = o;
                }), delegate (ISettingsPropertyIntegerBuilder integerBuilder)
                {
                    integerBuilder.SetOrder(orderIndex++).SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false);
                })
                .AddInteger("settlementLoyalty", ConfigTextConstants.SettlementLoyalty, 0, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance.SettlementLoyalty, delegate (int o)
                {
                    BloodLustSettings.Instance.SettlementLoyalty = o;
                }), delegate (ISettingsPropertyIntegerBuilder integerBuilder)
                {
                    integerBuilder.SetOrder(orderIndex++).SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false);
                })
                .AddInteger("settlementMilitia", ConfigTextConstants.SettlementMilitia, 0, 10000, new ProxyRef<int>(() => BloodLustSettings.Instance.SettlementMilitia, delegate (int o)
                {
                    BloodLustSettings.Instance.SettlementMilitia = o;
                }), delegate (ISettingsPropertyIntegerBuilder integerBuilder)
                {
                    integerBuilder.SetOrder(orderIndex++).SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false);
                })
                .AddFloatingInteger("siegeBuildingSpeedMultiplier", ConfigTextConstants.SiegeBuildingSpeedMultiplier,1, 1000, new ProxyRef<float>(() => BloodLustSettings.Instance.SiegeBuildingSpeedMultiplier, delegate (float o)
                {
                    BloodLustSettings.Instance.SiegeBuildingSpeedMultiplier = o;
                }), delegate (ISettingsPropertyFloatingIntegerBuilder integerBuilder)
                {
                    integerBuilder.SetOrder(orderIndex++).SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false);
                })
                .AddBool("neverRequireCivilianEquipment", ConfigTextConstants.NeverRequireCivilianEquipment, new ProxyRef<bool>(() => BloodLustSettings.Instance.NeverRequireCivilianEquipment, delegate (bool o)
                {
                    BloodLustSettings.Instance.NeverRequireCivilianEquipment = o;
                }), delegate (ISettingsPropertyBoolBuilder integerBuilder)
                {
                    integerBuilder.SetOrder(orderIndex++).SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false);
                })
                .AddBool("disguiseAlwaysWorks", ConfigTextConstants.DisguiseAlwaysWorks, new ProxyRef<bool>(() => BloodLustSettings.Instance.DisguiseAlwaysWorks, delegate (bool o)
                {
                    BloodLustSettings.Instance.DisguiseAlwaysWorks = o;
                }), delegate (ISettingsPropertyBoolBuilder integerBuilder)
                {
                    integerBuilder.SetOrder(orderIndex++).SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false);
                })
                .AddBool("settlementsNeverRebel", ConfigTextConstants.SettlementsNeverRebel, new ProxyRef<bool>(() => BloodLustSettings.Instance.SettlementsNeverRebel, delegate (bool o)
                {
                    BloodLustSettings.Instance.SettlementsNeverRebel = o;
                }), delegate (ISettingsPropertyBoolBuilder integerBuilder)
                {
                    integerBuilder.SetOrder(orderIndex++).SetHintText(ConfigTextConstants.TipPlayer).SetRequireRestart(false);
                })
                .AddToggle("settlement", "enableSettlement", new ProxyRef<bool>(() => BloodLustSettings.Instance.EnableSettlement, delegate (bool o)
                {
                    BloodLustSettings.Instance.EnableSettlement = o;
                }), delegate (ISettingsPropertyGroupToggleBuilder boolBuilder)
                {
                    boolBuilder.SetRequireRestart(false);
                })
                .SetGroupOrder(_groupIndex++);
            });
        }
    }
}
