/*
 * Adds a kill-record section to a hero's encyclopedia page, made of a title and a list of
 * label/value rows on the page view model. Each refresh clears the list and rebuilds it from the
 * hero's entry in CommonBehavior.BloodLustData, keyed by the hero's StringId. Kill counts come
 * first. Bonus rows follow only for heroes that Helper.IsApplicableHero accepts, and each one
 * integer-divides a kill count by a threshold from the settings, sometimes scaled and capped.
 * Party and inventory rows are added only for a hero who leads their party or clan, and every row
 * goes through AddToStats, which turns its value into a string.
 */
namespace BloodLust.Encyclopedia
{
    using System;
    using Bannerlord.UIExtenderEx.Attributes;
    using Bannerlord.UIExtenderEx.ViewModels;
    using TaleWorlds.CampaignSystem;
    using TaleWorlds.CampaignSystem.ViewModelCollection.Encyclopedia.Pages;
    using TaleWorlds.Core.ViewModelCollection.Generic;
    using TaleWorlds.Library;
    using TaleWorlds.Localization;
    using BloodLust.behaviors;
    using BloodLust.helpers;


    /// <summary>
    /// Hooks the mixin to the page view model's RefreshValues, so OnRefresh runs again whenever the
    /// page refreshes its values.
    /// </summary>
    [ViewModelMixin("RefreshValues", true)]
    public class BloodLustEncyclopediaHeroPageVMMixin : BaseViewModelMixin<EncyclopediaHeroPageVM>
    {
        /// <summary>
        /// Captured once at construction. It stays null when the page shows something other than a
        /// hero, and then OnRefresh leaves the list empty.
        /// </summary>
        private readonly Hero _hero;

        // ViewModel Properties
        [DataSourceProperty]
        public string BloodLustTitle { get; set; }
        
        /// <summary>
        /// Rebuilt from scratch on every refresh. The same list instance is kept, so anything bound
        /// to it keeps pointing at it.
        /// </summary>
        [DataSourceProperty]
        public MBBindingList<StringPairItemVM> BloodLustStats { get; set; }

        public BloodLustEncyclopediaHeroPageVMMixin(EncyclopediaHeroPageVM vm) : base(vm)
        {
            _hero = ((EncyclopediaPageVM)vm).Obj as Hero;
            BloodLustStats = new MBBindingList<StringPairItemVM>();
            // Overwritten by the localized title each time OnRefresh runs.
            BloodLustTitle = "Battle Stats"; // Default English
        }

        public override void OnRefresh()
        {
            // Set Title
            BloodLustTitle = new TextObject("{=BL_Title}嗜血统计").ToString();
            
            // Clear previous stats
            BloodLustStats.Clear();

            // Clear runs before these early returns, so a missing hero or missing data leaves no
            // stale rows from an earlier refresh.
            if (_hero == null) return;

            // Ensure we are using BloodLust's data
            if (CommonBehavior.BloodLustData == null) return; 

            var settings = mcm.BloodLustSettings.Instance;

            // A hero with no entry gets one placeholder row instead of an empty list.
            if (CommonBehavior.BloodLustData.TryGetValue(_hero.StringId, out var data))
            {
                // 1. Kill Stats (Always Show Unconditionally)
                AddToStats(new TextObject("{=BL_TotalKills}总击杀数：").ToString(), data.KillAmount);
                
                // Per-weapon kill rows appear only when nonzero, while the total is always listed.
                if (data.ArrowKillAmount > 0) 
                    AddToStats(new TextObject("{=BL_ArrowKills}弓箭击杀：").ToString(), data.ArrowKillAmount);
                
                if (data.BoltKillAmount > 0) 
                    AddToStats(new TextObject("{=BL_BoltKills}弩箭击杀：").ToString(), data.BoltKillAmount);

                if (data.ThrowingKillAmount > 0) 
                    AddToStats(new TextObject("{=BL_ThrowKills}投掷击杀：").ToString(), data.ThrowingKillAmount);

                if (data.MountKillAmount > 0) 
                    AddToStats(new TextObject("{=BL_MountKills}冲撞击杀：").ToString(), data.MountKillAmount);


                // 2. Bonus details, shown only for applicable heroes
                
                if (Helper.IsApplicableHero(_hero))
                {
                    // Health / HP
                    if (settings.EnableHealthIncrease && settings.IncreaseHealthLimitNeedKill > 0)
                    {
                        // The bonus counts whole thresholds only: with 250 kills, a threshold of
                        // 100 and 10 HP per step, 250 / 100 = 2 and 2 * 10 = 20, shown as "+20".
                        // Each threshold below is checked to be positive before dividing, so a
                        // zero or negative setting hides its row instead of throwing
                        // DivideByZeroException.
                        int hpBonus = (data.KillAmount / settings.IncreaseHealthLimitNeedKill) * settings.IncreaseHealthLimitAmount;
                        if (hpBonus > 0) 
                        {
                            AddToStats(new TextObject("{=BL_Bonus_HP}生命加成：").ToString(), $"+{hpBonus}");
                        }
                    }

                    // Attributes
                    if (settings.EnableAttributeIncrease)
                    {
                        if (settings.AttributeIncreaseNeedKill > 0)
                        {
                             int attrBonus = (data.KillAmount / settings.AttributeIncreaseNeedKill) * settings.AttributeIncreaseAmount;
                             // The cap applies only when AttributeLimit is positive. For example,
                             // 35 computed points with a limit of 20 show as +20.
                             if (settings.AttributeLimit > 0 && attrBonus > settings.AttributeLimit) attrBonus = settings.AttributeLimit;
                             
                             if (attrBonus > 0) AddToStats(new TextObject("{=BL_Bonus_Attr}额外属性点：").ToString(), $"+{attrBonus}");
                        }

                        if (settings.FocusIncreaseNeedKill > 0)
                        {
                            // One focus point per threshold, with no scaling amount and no cap.
                            int focusBonus = data.KillAmount / settings.FocusIncreaseNeedKill;
                            if (focusBonus > 0) AddToStats(new TextObject("{=BL_Bonus_Focus}额外专精点：").ToString(), $"+{focusBonus}");
                        }
                    }

                    // Multi-Shot
                    if (settings.ShootingAmountNeedKill > 0)
                    {
                        // Starts from one shot, so 250 kills at a threshold of 100 gives 1 + 2 =
                        // 3.
                        int shotBonus = 1 + (data.KillAmount / settings.ShootingAmountNeedKill);
                        int shotLimit = settings.OtherHeroShootingAmountLimit;
                        // The cap depends on who the hero is: the player's limit first, then the
                        // clan companion limit, else the limit for all other heroes.
                        if (Helper.IsPlayer(_hero)) shotLimit = settings.PlayerShootingAmountLimit;
                        else if (Helper.IsPlayerClanCompanion(_hero)) shotLimit = settings.ClanShootingAmountLimit;

                        // A hero below the first threshold keeps the base single shot and gets no
                        // row.
                        if (shotBonus > 1) 
                        {
                            int final = Math.Min(shotBonus, shotLimit);
                            // The count goes through a text variable, so it skips the N0 int
                            // formatting that AddToStats applies.
                            AddToStats(new TextObject("{=BL_Bonus_MultiShot}多重射击数量：").ToString(), new TextObject("{=BL_ShotCount}{COUNT}").SetTextVariable("COUNT", final).ToString());
                        }
                    }

                    // Ranged Weapons
                    if (settings.EnableRangedWeaponIncrease)
                    {
                        // Ranged rows use the kill count for that weapon type rather than the
                        // total, and are skipped when that count is zero.
                        if (settings.ArrowAmountNeedKill > 0 && data.ArrowKillAmount > 0)
                        {
                            int b = data.ArrowKillAmount / settings.ArrowAmountNeedKill;
                            if (b > 0) AddToStats(new TextObject("{=BL_Bonus_Arrow}额外箭矢数量：").ToString(), $"+{b}");
                        }
                        if (settings.BoltAmountNeedKill > 0 && data.BoltKillAmount > 0)
                        {
                            int b = data.BoltKillAmount / settings.BoltAmountNeedKill;
                            if (b > 0) AddToStats(new TextObject("{=BL_Bonus_Bolt}额外弩矢数量：").ToString(), $"+{b}");
                        }
                         if (settings.ThrowingAmountNeedKill > 0 && data.ThrowingKillAmount > 0)
                        {
                            int b = data.ThrowingKillAmount / settings.ThrowingAmountNeedKill;
                            if (b > 0) AddToStats(new TextObject("{=BL_Bonus_Throw}额外投掷数量：").ToString(), $"+{b}");
                        }
                    }

                    // Speed
                    if (settings.EnableSpeedIncrease)
                    {
                        if (settings.WalkSpeedIncreaseNeedKill > 0) 
                        {
                             int b = data.KillAmount / settings.WalkSpeedIncreaseNeedKill;
                             // Passed as an int, so AddToStats formats it with digit grouping and
                             // no plus sign, unlike the prefixed string rows around it.
                             if (b > 0) AddToStats(new TextObject("{=BL_Bonus_WalkSpeed}移速加成：").ToString(), b);
                        }
                        if (settings.MountSpeedIncreaseNeedKill > 0) 
                        {
                             int b = data.KillAmount / settings.MountSpeedIncreaseNeedKill;
                             if (b > 0) AddToStats(new TextObject("{=BL_Bonus_RideSpeed}骑速加成：").ToString(), b);
                        }
                        if (settings.SwingSpeedIncreaseNeedKill > 0) 
                        {
                             int b = data.KillAmount / settings.SwingSpeedIncreaseNeedKill;
                             if (b > 0) AddToStats(new TextObject("{=BL_Bonus_SwingSpeed}挥砍速度：").ToString(), b);
                        }
                        if (settings.ThrustSpeedIncreaseNeedKill > 0) 
                        {
                             int b = data.KillAmount / settings.ThrustSpeedIncreaseNeedKill;
                             if (b > 0) AddToStats(new TextObject("{=BL_Bonus_ThrustSpeed}刺击速度：").ToString(), b);
                        }
                    }

                    // Mount
                    if (settings.EnableMountIncrease)
                    {
                        if (settings.MountHealthLimitNeedKill > 0)
                        {
                             int b = data.KillAmount / settings.MountHealthLimitNeedKill;
                             if (b > 0) AddToStats(new TextObject("{=BL_Bonus_MountHP}坐骑血量加成：").ToString(), $"{b}");
                        }
                        if (settings.MountChargeDamageNeedKill > 0)
                        {
                            int b = data.KillAmount / settings.MountChargeDamageNeedKill;
                            int chargeLimit = settings.MountChargeDamageLimit;
                            if (b > 0) 
                            {
                                // A chargeLimit of zero or less means no cap.
                                int finalB = (chargeLimit > 0 && b > chargeLimit) ? chargeLimit : b;
                                AddToStats(new TextObject("{=BL_Bonus_ChargeDmg}冲撞伤害加成：").ToString(), $"+{finalB}");
                            }
                        }
                    }

                    // Party
                    bool isLeader = (_hero.PartyBelongedTo?.LeaderHero == _hero || _hero.Clan?.Leader == _hero);
                    // A leader is a hero who leads the party they belong to or leads their clan.
                    // The null-conditional accesses make a hero with neither a party nor a clan
                    // count as not a leader.
                    if (isLeader)
                    {
                        if(settings.EnableTroop) {
                            if (settings.PartyLimitForTierNeedKill > 0)
                            {
                                int b = data.KillAmount / settings.PartyLimitForTierNeedKill;
                                if (b > 0) AddToStats(new TextObject("{=BL_Bonus_Party}额外部队上限：").ToString(), $"+{b}");
                            }
                            if (settings.PartyPrisonerLimitNeedKill > 0)
                            {
                                int b = data.KillAmount / settings.PartyPrisonerLimitNeedKill;
                                if (b > 0) AddToStats(new TextObject("{=BL_Bonus_Prisoner}额外俘虏上限：").ToString(), $"+{b}");
                            }
                        }
                        if (settings.EnableInventoryIncrease && settings.InventoryCapacityNeedKill > 0)
                        {
                            // Scaled by InventoryCapacityIncrease like the HP bonus: 120 kills, a
                            // threshold of 50 and an increase of 100 give 2 * 100 = 200.
                            int b = (data.KillAmount / settings.InventoryCapacityNeedKill) * settings.InventoryCapacityIncrease;
                            if (b > 0) AddToStats(new TextObject("{=BL_Bonus_Inventory}物品栏容量：").ToString(), $"+{b}");
                        }
                        if (settings.EnablePartyStatus) {
                             if (settings.PartySpeedIncreaseNeedKill > 0)
                             {
                                 int b = data.KillAmount / settings.PartySpeedIncreaseNeedKill;
                                 int lim = settings.PartySpeedLimitMax;
                                 if (b > 0) {
                                     // Clamped before display when PartySpeedLimitMax is positive,
                                     // and shown as a level instead of a plus value.
                                     if(lim > 0 && b > lim) b = lim;
                                     AddToStats(new TextObject("{=BL_Bonus_MapSpeed}大地图移速：").ToString(), $"Lv.{b}");
                                 }
                             }
                             if (settings.PartyHealingIncreaseNeedKill > 0)
                             {
                                 int b = data.KillAmount / settings.PartyHealingIncreaseNeedKill;
                                 if (b > 0) AddToStats(new TextObject("{=BL_Bonus_Healing}部队治疗加成：").ToString(), $"+{b}");
                             }
                             if (settings.PartyViewDistanceNeedKill >0)
                             {
                                 int b = data.KillAmount / settings.PartyViewDistanceNeedKill;
                                 int lim = settings.PartyViewDistanceDetailLimit;
                                  if (b > 0) {
                                     // Uses the same clamp rule as map speed, with
                                     // PartyViewDistanceDetailLimit as the limit.
                                     if(lim > 0 && b > lim) b = lim;
                                     AddToStats(new TextObject("{=BL_Bonus_ViewDist}视野范围加成：").ToString(), $"+{b}");
                                 }
                             }
                        }
                    }
                }
            }
            else
            {
                AddToStats(new TextObject("{=BL_NoData}战斗记录：").ToString(), "无数据");
            }
        }

        /// <summary>
        /// Ints are rendered with the N0 format, which groups digits by the current culture and
        /// shows no decimals (12345 becomes "12,345" in en-US). Any other value uses its own
        /// ToString.
        /// </summary>
        private void AddToStats(string label, object value)
        {
            // Helper to add item, forcing string formatting if needed
            string valStr = value is int i ? i.ToString("N0") : value.ToString();
            BloodLustStats.Add(new StringPairItemVM(label, valStr));
        }
    }
}
