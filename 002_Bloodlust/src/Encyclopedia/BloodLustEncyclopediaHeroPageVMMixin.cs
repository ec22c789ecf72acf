/*
 * Adds a battle statistics section to a hero's encyclopedia page. On each refresh, the page's hero
 * is looked up by StringId in CommonBehavior.BloodLustData, and the stored kill counts are turned
 * into label/value rows in BloodLustStats. Each bonus is worked out from the current
 * BloodLustSettings, mostly by integer division of a kill count by a per-bonus threshold. Some
 * results are then multiplied by an amount or clamped to a cap. Rows for party-wide bonuses appear
 * only when the hero leads its party or its clan. BloodLustTitle and BloodLustStats are the
 * properties the page's added view binds to.
 */
using System;
using System.Linq;
using Bannerlord.UIExtenderEx.Attributes;
using Bannerlord.UIExtenderEx.ViewModels;
using BloodLust.behaviors;
using BloodLust.mcm;
using BloodLust.helpers;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ViewModelCollection.Encyclopedia.Pages;
using TaleWorlds.Core.ViewModelCollection.Generic;
using TaleWorlds.Library;
using TaleWorlds.Localization;

namespace BloodLust.Encyclopedia
{
    /// <summary>
    /// The mixin hooks the page view model's RefreshValues, so OnRefresh runs each time the page
    /// refreshes. isOptional lets the mixin load even when that method cannot be found.
    /// </summary>
    [ViewModelMixin("RefreshValues", isOptional: true)]
    public class BloodLustEncyclopediaHeroPageVMMixin : BaseViewModelMixin<EncyclopediaHeroPageVM>
    {
        /// <summary>
        /// The hero is captured once, at construction. Later refreshes always describe the same
        /// object.
        /// </summary>
        private readonly Hero _hero;

        /// <summary>
        /// DataSourceProperty exposes the property to the page's UI bindings under its own name.
        /// </summary>
        [DataSourceProperty]
        public string BloodLustTitle { get; set; }

        [DataSourceProperty]
        public MBBindingList<StringPairItemVM> BloodLustStats { get; set; }

        public BloodLustEncyclopediaHeroPageVMMixin(EncyclopediaHeroPageVM vm) : base(vm)
        {
            // The cast gives null when the page object is not a Hero. In that case OnRefresh shows
            // the title and an empty list.
            _hero = vm.Obj as Hero;
            BloodLustStats = new MBBindingList<StringPairItemVM>();
            // This is only a placeholder. OnRefresh replaces it with the localized title.
            BloodLustTitle = "Battle Stats";
        }

        public override void OnRefresh()
        {
            BloodLustTitle = $"{new TextObject("{=BL_Title}Bloodlust Statistics")}";
            // Clearing first keeps repeated refreshes from adding duplicate rows. It also leaves
            // an empty list on every early return below.
            BloodLustStats.Clear();

            if (_hero == null)
            {
                return;
            }

            // When the data store is not loaded, no rows are shown, not even the "No data" row.
            if (CommonBehavior.BloodLustData == null) return;

            BloodLustSettings settings = BloodLustSettings.Instance;

            // A hero with no entry gets the single "No data" row from the else branch. Total kills
            // is always listed when an entry exists, and the per-weapon counts only when above
            // zero.
            if (CommonBehavior.BloodLustData.TryGetValue(_hero.StringId, out var data))
            {
                AddToStats($"{new TextObject("{=BL_TotalKills}Total Kills:")}", data.KillAmount);

                if (data.ArrowKillAmount > 0)
                    AddToStats($"{new TextObject("{=BL_ArrowKills}Bow Kills:")}", data.ArrowKillAmount);
                if (data.BoltKillAmount > 0)
                    AddToStats($"{new TextObject("{=BL_BoltKills}Crossbow Kills:")}", data.BoltKillAmount);
                if (data.ThrowingKillAmount > 0)
                    AddToStats($"{new TextObject("{=BL_ThrowKills}Throwing Kills:")}", data.ThrowingKillAmount);
                if (data.MountKillAmount > 0)
                    AddToStats($"{new TextObject("{=BL_MountKills}Charge Kills:")}", data.MountKillAmount);

                // Every bonus row below depends on this check. A hero it rejects shows only the
                // kill counts.
                if (Helper.IsApplicableHero(_hero))
                {
                    // Each divisor is tested for a value above zero before dividing, here and in
                    // the blocks below, so a zero threshold hides that bonus instead of throwing.
                    // For example, 250 kills, a threshold of 100 and an amount of 5 give 250 / 100
                    // = 2 steps, so 2 * 5 = +10.
                    if (settings.EnableHealthIncrease && settings.IncreaseHealthLimitNeedKill > 0)
                    {
                        int healthBonus = (data.KillAmount / settings.IncreaseHealthLimitNeedKill) * settings.IncreaseHealthLimitAmount;
                        if (healthBonus > 0)
                        {
                            AddToStats($"{new TextObject("{=BL_Bonus_HP}Health Bonus:")}", $"+{healthBonus}");
                        }
                    }

                    if (settings.EnableAttributeIncrease)
                    {
                        if (settings.AttributeIncreaseNeedKill > 0)
                        {
                            // Steps times amount, then clamped to AttributeLimit. A limit of zero
                            // or less means no cap. For example, 230 kills, a threshold of 50 and
                            // an amount of 2 give 4 * 2 = 8, and a limit of 6 shows +6.
                            int attrValue = (data.KillAmount / settings.AttributeIncreaseNeedKill) * settings.AttributeIncreaseAmount;
                            if (settings.AttributeLimit > 0 && attrValue > settings.AttributeLimit)
                            {
                                attrValue = settings.AttributeLimit;
                            }
                            if (attrValue > 0)
                            {
                                AddToStats($"{new TextObject("{=BL_Bonus_Attr}Extra Attribute Points:")}", $"+{attrValue}");
                            }
                        }
                        if (settings.FocusIncreaseNeedKill > 0)
                        {
                            // One focus point for each full threshold, with no multiplier and no
                            // cap.
                            int focusValue = data.KillAmount / settings.FocusIncreaseNeedKill;
                            if (focusValue > 0)
                            {
                                AddToStats($"{new TextObject("{=BL_Bonus_Focus}Extra Focus Points:")}", $"+{focusValue}");
                            }
                        }
                    }

                    if (settings.ShootingAmountNeedKill > 0)
                    {
                        // The count starts at 1, which is the normal single shot. The row is shown
                        // only when at least one extra shot has been earned. For example, 45 kills
                        // with a threshold of 20 give 1 + 2 = 3.
                        int shootCount = 1 + (data.KillAmount / settings.ShootingAmountNeedKill);
                        // The cap is picked in order: the player's limit, then the clan companion
                        // limit, and otherwise the limit for other heroes.
                        int limit = settings.OtherHeroShootingAmountLimit;
                        if (Helper.IsPlayer(_hero))
                        {
                            limit = settings.PlayerShootingAmountLimit;
                        }
                        else if (Helper.IsPlayerClanCompanion(_hero))
                        {
                            limit = settings.ClanShootingAmountLimit;
                        }

                        if (shootCount > 1)
                        {
                            // Only the displayed number is clamped. With 3 shots earned and a
                            // limit of 2, the row reads 2.
                            int displayCount = Math.Min(shootCount, limit);
                            AddToStats($"{new TextObject("{=BL_Bonus_MultiShot}Multi-Shot Count:")}", $"{new TextObject("{=BL_ShotCount}{COUNT}").SetTextVariable("COUNT", displayCount)}");
                        }
                    }

                    if (settings.EnableRangedWeaponIncrease)
                    {
                        // Ranged ammo bonuses use only the matching weapon's kill count, not the
                        // total. For example, 35 bow kills with a threshold of 10 give +3 arrows.
                        if (settings.ArrowAmountNeedKill > 0 && data.ArrowKillAmount > 0)
                        {
                            int arrowBonus = data.ArrowKillAmount / settings.ArrowAmountNeedKill;
                            if (arrowBonus > 0)
                            {
                                AddToStats($"{new TextObject("{=BL_Bonus_Arrow}Extra Arrows:")}", $"+{arrowBonus}");
                            }
                        }
                        if (settings.BoltAmountNeedKill > 0 && data.BoltKillAmount > 0)
                        {
                            int boltBonus = data.BoltKillAmount / settings.BoltAmountNeedKill;
                            if (boltBonus > 0)
                            {
                                AddToStats($"{new TextObject("{=BL_Bonus_Bolt}Extra Bolts:")}", $"+{boltBonus}");
                            }
                        }
                        if (settings.ThrowingAmountNeedKill > 0 && data.ThrowingKillAmount > 0)
                        {
                            int throwBonus = data.ThrowingKillAmount / settings.ThrowingAmountNeedKill;
                            if (throwBonus > 0)
                            {
                                AddToStats($"{new TextObject("{=BL_Bonus_Throw}Extra Throwing Weapons:")}", $"+{throwBonus}");
                            }
                        }
                    }

                    if (settings.EnableSpeedIncrease)
                    {
                        // Walk, swing and thrust speed grow with total kills, and riding speed
                        // with mount kills only. These values go to AddToStats as ints, so they
                        // are shown with number formatting and no plus sign.
                        if (settings.WalkSpeedIncreaseNeedKill > 0)
                        {
                            int walkSpeedBonus = data.KillAmount / settings.WalkSpeedIncreaseNeedKill;
                            if (walkSpeedBonus > 0)
                            {
                                AddToStats($"{new TextObject("{=BL_Bonus_WalkSpeed}Movement Speed Bonus:")}", walkSpeedBonus);
                            }
                        }
                        if (settings.MountSpeedIncreaseNeedKill > 0)
                        {
                            int mountSpeedBonus = data.MountKillAmount / settings.MountSpeedIncreaseNeedKill;
                            if (mountSpeedBonus > 0)
                            {
                                AddToStats($"{new TextObject("{=BL_Bonus_RideSpeed}Riding Speed Bonus:")}", mountSpeedBonus);
                            }
                        }
                        if (settings.SwingSpeedIncreaseNeedKill > 0)
                        {
                            int swingSpeedBonus = data.KillAmount / settings.SwingSpeedIncreaseNeedKill;
                            if (swingSpeedBonus > 0)
                            {
                                AddToStats($"{new TextObject("{=BL_Bonus_SwingSpeed}Swing Speed:")}", swingSpeedBonus);
                            }
                        }
                        if (settings.ThrustSpeedIncreaseNeedKill > 0)
                        {
                            int thrustSpeedBonus = data.KillAmount / settings.ThrustSpeedIncreaseNeedKill;
                            if (thrustSpeedBonus > 0)
                            {
                                AddToStats($"{new TextObject("{=BL_Bonus_ThrustSpeed}Thrust Speed:")}", thrustSpeedBonus);
                            }
                        }
                    }

                    if (settings.EnableMountIncrease)
                    {
                        if (settings.MountHealthLimitNeedKill > 0)
                        {
                            // string.Format turns the value into a string first, so AddToStats
                            // shows it as it is, with no grouping and no plus sign.
                            int mountHealthBonus = data.MountKillAmount / settings.MountHealthLimitNeedKill;
                            if (mountHealthBonus > 0)
                            {
                                AddToStats($"{new TextObject("{=BL_Bonus_MountHP}Mount Health Bonus:")}", string.Format("{0}", mountHealthBonus));
                            }
                        }
                        if (settings.MountChargeDamageNeedKill > 0)
                        {
                            int mountChargeDamageBonus = data.MountKillAmount / settings.MountChargeDamageNeedKill;
                            int mountChargeCap = settings.MountChargeDamageLimit;
                            if (mountChargeDamageBonus > 0)
                            {
                                // A cap of zero or less leaves the bonus uncapped. For example, 12
                                // charge steps with a cap of 10 show +10.
                                int finalMountChargeBonus = mountChargeCap > 0 && mountChargeDamageBonus > mountChargeCap ? mountChargeCap : mountChargeDamageBonus;
                                AddToStats($"{new TextObject("{=BL_Bonus_ChargeDmg}Charge Damage Bonus:")}", $"+{finalMountChargeBonus}");
                            }
                        }
                    }

                    // The null-conditional operators make a hero with no party or no clan compare
                    // as null, so that side is false. The hero then needs to lead the other one to
                    // see party bonuses.
                    bool isAllowPartyStatus = _hero.PartyBelongedTo?.LeaderHero == _hero || _hero.Clan?.Leader == _hero;
                    
                    if (isAllowPartyStatus)
                    {
                        if (settings.EnableTroop)
                        {
                            if (settings.PartyLimitForTierNeedKill > 0)
                            {
                                // Party and prisoner capacity each add one per full threshold of
                                // total kills.
                                int capacityIncreaseAmountForTier = data.KillAmount / settings.PartyLimitForTierNeedKill;
                                if (capacityIncreaseAmountForTier > 0)
                                {
                                    AddToStats($"{new TextObject("{=BL_Bonus_Party}Extra Party Capacity:")}", $"+{capacityIncreaseAmountForTier}");
                                }
                            }
                            if (settings.PartyPrisonerLimitNeedKill > 0)
                            {
                                int capacityIncreaseAmountForPrisoner = data.KillAmount / settings.PartyPrisonerLimitNeedKill;
                                if (capacityIncreaseAmountForPrisoner > 0)
                                {
                                    AddToStats($"{new TextObject("{=BL_Bonus_Prisoner}Extra Prisoner Capacity:")}", $"+{capacityIncreaseAmountForPrisoner}");
                                }
                            }
                        }
                        if (settings.EnableInventoryIncrease)
                        {
                            if (settings.InventoryCapacityNeedKill > 0)
                            {
                                // The number of steps is multiplied by the capacity per step. For
                                // example, 300 kills with a threshold of 100 and an increase of 50
                                // give +150.
                                int inventoryCapacityIncreaseAmountForTier = (data.KillAmount / settings.InventoryCapacityNeedKill) * settings.InventoryCapacityIncrease;
                                if (inventoryCapacityIncreaseAmountForTier > 0)
                                {
                                    AddToStats($"{new TextObject("{=BL_Bonus_Inventory}Inventory Capacity:")}", $"+{inventoryCapacityIncreaseAmountForTier}");
                                }
                            }
                        }
                        if (settings.EnablePartyStatus)
                        {
                            if (settings.PartySpeedIncreaseNeedKill > 0)
                            {
                                // The result is shown as a level, not a plus value. It is clamped
                                // to PartySpeedLimitMax only when that setting is above zero.
                                int streengthenSpeedAmount = data.KillAmount / settings.PartySpeedIncreaseNeedKill;
                                int speedCap = settings.PartySpeedLimitMax;
                                if (streengthenSpeedAmount > 0)
                                {
                                    if (speedCap > 0 && streengthenSpeedAmount > speedCap)
                                    {
                                        streengthenSpeedAmount = speedCap;
                                    }
                                    AddToStats($"{new TextObject("{=BL_Bonus_MapSpeed}Campaign Map Speed:")}", $"{new TextObject("{=BL_BonusLevel}Lv.{LEVEL}").SetTextVariable("LEVEL", streengthenSpeedAmount)}");
                                }
                            }
                            if (settings.PartyHealingIncreaseNeedKill > 0)
                            {
                                int healingIncreaseAmount = data.KillAmount / settings.PartyHealingIncreaseNeedKill;
                                if (healingIncreaseAmount > 0)
                                {
                                    AddToStats($"{new TextObject("{=BL_Bonus_Healing}Party Healing Bonus:")}", $"+{healingIncreaseAmount}");
                                }
                            }
                            if (settings.PartyViewDistanceNeedKill > 0)
                            {
                                int viewDistanceIncreaseAmount = data.KillAmount / settings.PartyViewDistanceNeedKill;
                                // This follows the same rule as map speed: a cap of zero or less
                                // means unlimited.
                                int viewDistanceCap = settings.PartyViewDistanceDetailLimit;
                                if (viewDistanceIncreaseAmount > 0)
                                {
                                    if (viewDistanceCap > 0 && viewDistanceIncreaseAmount > viewDistanceCap)
                                    {
                                        viewDistanceIncreaseAmount = viewDistanceCap;
                                    }
                                    AddToStats($"{new TextObject("{=BL_Bonus_ViewDist}Sight Range Bonus:")}", $"+{viewDistanceIncreaseAmount}");
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // This row is shown only when the data store exists but holds no entry for this
                // hero.
                AddToStats($"{new TextObject("{=BL_NoData}Battle Record:")}", $"{new TextObject("{=BL_NoDataValue}No data")}");
            }
        }

        private void AddToStats(string label, object value)
        {
            // Int values are formatted with "N0", which adds digit grouping for the current
            // culture and no decimals. Values that are already strings, like "+10" or "Lv.2", are
            // passed through unchanged.
            var valStr = value is int i ? i.ToString("N0") : value.ToString();
            BloodLustStats.Add(new StringPairItemVM(label, valStr));
        }
    }
}
