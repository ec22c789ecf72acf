/*
 * Adds one settings group to an MCM settings builder, with toggles, a bounded integer and a
 * dropdown chained onto it. Each entry reads and writes through a ProxyRef of getter and setter
 * lambdas, so the menu works on the shared BloodLustSettings.Instance, or on
 * Helper.ApplicableHeroes for the dropdown, not on a stored copy.
 */
using BloodLust.constants;
using BloodLust.helpers;
using MCM.Abstractions.FluentBuilder;
using MCM.Abstractions.FluentBuilder.Models;
using MCM.Abstractions.Base.Global;
using MCM.Common;

namespace BloodLust.mcm.menu
{
    public static partial class BloodlustSettingMenu
    {
        public static void AddDefaultSetting(ISettingsBuilder builder)
        {
            builder.CreateGroup(ConfigTextConstants.DefaultSetting, delegate (ISettingsPropertyGroupBuilder groupBuilder)
             {
                 // Unlike the other entries, this flag is written through SetFirstRunDone rather
                 // than a property assignment, so whatever that method does runs each time the
                 // menu changes it.
                 groupBuilder.AddBool("firstRun", ConfigTextConstants.CheckDefaultSetting, new ProxyRef<bool>(() => BloodLustSettings.Instance.FirstRunDone, o => BloodLustSettings.Instance.SetFirstRunDone(o)), delegate (ISettingsPropertyBoolBuilder boolBuilder)
                 {
                     boolBuilder.SetRequireRestart(false).SetHintText(ConfigTextConstants.DefaultSettingTip);

                 }).AddBool("EnemyHeroStrong", ConfigTextConstants.EnemyHeroStrong, new ProxyRef<bool>(() => BloodLustSettings.Instance.EnemyHeroStrong, o => BloodLustSettings.Instance.EnemyHeroStrong = o), delegate (ISettingsPropertyBoolBuilder boolBuilder)
                 {
                     boolBuilder.SetRequireRestart(false);

                 }).AddBool("BattleSimulationKill", ConfigTextConstants.BattleSimulationKill, new ProxyRef<bool>(() => BloodLustSettings.Instance.BattleSimulationKill, o => BloodLustSettings.Instance.BattleSimulationKill = o), delegate (ISettingsPropertyBoolBuilder boolBuilder)
                 {
                     boolBuilder.SetRequireRestart(false);

                 }).AddInteger("OtherHeroKillRate", ConfigTextConstants.OtherHeroKillRate, 1, 10, new ProxyRef<int>(() => BloodLustSettings.Instance.OtherHeroKillRate, o => BloodLustSettings.Instance.OtherHeroKillRate = o), delegate (ISettingsPropertyIntegerBuilder integerBuilder)
                 {
                     integerBuilder.SetRequireRestart(false);

                 }).AddBool("TroopKillAsLeader", ConfigTextConstants.KillAsLeaderHero, new ProxyRef<bool>(() => BloodLustSettings.Instance.TroopKillAsLeader, o => BloodLustSettings.Instance.TroopKillAsLeader = o), delegate (ISettingsPropertyBoolBuilder boolBuilder)
                 {
                     boolBuilder.SetRequireRestart(false);

                 }).AddDropdown("applicableHeroes", ConfigTextConstants.ApplicableHeroes, 0, new ProxyRef<Dropdown<string>>(() => Helper.ApplicableHeroes, o => Helper.ApplicableHeroes = o), delegate (ISettingsPropertyDropdownBuilder boolBuilder)
                 {
                     boolBuilder.SetRequireRestart(true).SetHintText(ConfigTextConstants.TipRestart);

                 }).SetGroupOrder(-1);
             });
        }
    }
}
