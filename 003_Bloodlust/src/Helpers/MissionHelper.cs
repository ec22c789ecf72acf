using BloodLust.constants;
using System.Collections.Generic;
using System.Linq;

namespace BloodLust.helpers
{
    using BloodLust.behaviors;
    using BloodLust.mcm;
    using HarmonyLib;
    using SandBox.Missions.MissionLogics;
    using SandBox.Missions.MissionLogics.Towns;
    using System;
    using TaleWorlds.CampaignSystem;
    using TaleWorlds.CampaignSystem.Encounters;
    using TaleWorlds.CampaignSystem.Party;
    using TaleWorlds.CampaignSystem.ViewModelCollection;
    using TaleWorlds.Core;
    using TaleWorlds.Engine;
    using TaleWorlds.Localization;
    using TaleWorlds.MountAndBlade;
    using TaleWorlds.MountAndBlade.View.Missions;
    using static BloodLust.behaviors.CommonBehavior;
    using Mission = TaleWorlds.MountAndBlade.Mission;

    /// <summary>
    /// Provides helper methods for mission-related operations within the Bloodlust mod.
    /// </summary>
    public static class MissionHelper
    {
        // Reference to the mod settings
        private static BloodLustSettings Settings => BloodLustSettings.Instance;

        /// <summary>
        /// Retrieves the kill count for a specific hero.
        /// </summary>
        /// <param name="hero">The hero whose kill count is to be retrieved.</param>
        /// <returns>The kill count as an integer.</returns>
        public static int GetKillCountForHero(this Hero hero) =>
            Helper.GetValue(BloodLustData, hero.StringId)?.KillAmount ?? 0;

        /// <summary>
        /// Sets the kill count and related attributes for a specific hero.
        /// </summary>
        /// <param name="hero">The hero to update.</param>
        /// <param name="killCount">The new total kill count.</param>
        /// <param name="arrowCount">The number of arrow kills.</param>
        /// <param name="boltCount">The number of bolt kills.</param>
        /// <param name="throwingCount">The number of throwing item kills.</param>
        /// <param name="mountKillAmount">The number of mounted kills.</param>
        public static void SetKillCount(this Hero hero, int killCount, int arrowCount = 0, int boltCount = 0, int throwingCount = 0, int mountKillAmount = 0)
        {
            UpdateKillData(hero, (data) =>
            {
                // Captured before the overwrite so attribute points come from the thresholds
                // crossed between the old and new totals. Lowering the count grants nothing and
                // removes nothing, because negative deltas are clamped to zero.
                var prevKillAmount = data.KillAmount;
                // The counts are replaced, not added to. Any per-type count left as its default
                // becomes zero.
                data.KillAmount = killCount;
                data.ThrowingKillAmount = throwingCount;
                data.BoltKillAmount = boltCount;
                data.ArrowKillAmount = arrowCount;
                data.MountKillAmount = mountKillAmount;
                UpdateHeroAttributes(hero, killCount, prevKillAmount);
            });
        }

        /// <summary>
        /// Adds to the kill count and related attributes for a specific hero.
        /// </summary>
        /// <param name="hero">The hero to update.</param>
        /// <param name="killCount">The kill count to add.</param>
        /// <param name="arrowCount">The number of arrow kills to add.</param>
        /// <param name="boltCount">The number of bolt kills to add.</param>
        /// <param name="throwingCount">The number of throwing item kills to add.</param>
        /// <param name="mountKillAmount">The number of mounted kills to add.</param>
        public static void AddKillCount(this Hero hero, int killCount, int arrowCount = 0, int boltCount = 0, int throwingCount = 0, int mountKillAmount = 0)
        {
            UpdateKillData(hero, (data) =>
            {
                data.KillAmount += killCount;
                data.ThrowingKillAmount += throwingCount;
                data.BoltKillAmount += boltCount;
                data.ArrowKillAmount += arrowCount;
                data.MountKillAmount += mountKillAmount;
                // The old total is rebuilt from the new one. Example: 48 stored, 5 added, gives 53
                // now and 48 before.
                UpdateHeroAttributes(hero, data.KillAmount, data.KillAmount - killCount);
            });
        }

        /// <summary>
        /// Updates the kill data for a specific hero.
        /// </summary>
        /// <param name="hero">The hero to update.</param>
        /// <param name="updateAction">The action to perform on the hero's kill data.</param>
        private static void UpdateKillData(Hero hero, Action<BloodLustStruct> updateAction)
        {
            // Creates a zeroed entry first so the update action always gets an object.
            // BloodLustStruct can be null, so it is a reference type, and the action's changes
            // land on the stored entry.
            if (!BloodLustData.ContainsKey(hero.StringId))
                BloodLustData[hero.StringId] = new BloodLustStruct(0, 0, 0, 0, 0, 0);

            // The kill counts are written before UpdateHeroAttributes runs, so they stay even if
            // granting points fails.
            updateAction(BloodLustData[hero.StringId]);
        }

        /// <summary>
        /// Updates the hero's attributes based on kill counts.
        /// </summary>
        /// <param name="hero">The hero to update.</param>
        /// <param name="newKillCount">The new kill count.</param>
        /// <param name="oldKillCount">The old kill count.</param>
        private static void UpdateHeroAttributes(Hero hero, int newKillCount, int oldKillCount)
        {
            // With attribute increase disabled or a hero that is not applicable, kills are still
            // counted but no points are granted.
            if (!Settings.EnableAttributeIncrease || !Helper.IsApplicableHero(hero))
                return;

            // Any exception while granting points is discarded. A zero divisor setting ends up
            // here as a DivideByZeroException, and no points are granted.
            try
            {
                var (attributeIncrease, focusIncrease) = CalculateAttributeIncrease(newKillCount, oldKillCount);
                hero.HeroDeveloper.UnspentAttributePoints += attributeIncrease;
                hero.HeroDeveloper.UnspentFocusPoints += focusIncrease;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Calculates attribute and focus point increases based on kill counts.
        /// </summary>
        /// <param name="newCount">The new kill count.</param>
        /// <param name="oldCount">The old kill count.</param>
        /// <returns>A tuple containing attribute and focus point increases.</returns>
        private static (int attributeIncrease, int focusIncrease) CalculateAttributeIncrease(int newCount, int oldCount)
        {
            // Integer division counts the thresholds crossed. Example: need 50, old 48, new 103
            // gives 2 - 0 = 2 thresholds.
            int attributeIncrease = (newCount / Settings.AttributeIncreaseNeedKill) - (oldCount / Settings.AttributeIncreaseNeedKill);
            int focusIncrease = (newCount / Settings.FocusIncreaseNeedKill) - (oldCount / Settings.FocusIncreaseNeedKill);

            // Attribute thresholds are scaled by AttributeIncreaseAmount. Focus gives exactly one
            // point per threshold. A negative difference yields 0.
            return (attributeIncrease > 0 ? attributeIncrease * Settings.AttributeIncreaseAmount : 0, focusIncrease > 0 ? focusIncrease : 0);
        }

        /// <summary>
        /// Updates the dead count of a soldier.
        /// </summary>
        /// <param name="stringId">The string ID of the soldier.</param>
        /// <param name="isFriendSolider">Indicates whether the soldier is a friendly unit.</param>
        public static void UpdateSoliderDeadAmount(string stringId, bool isFriendSolider = false)
        {
            // Each call adds one to the Killed count of that troop type. Friendly soldiers and
            // enemy soldiers are kept in separate dictionaries.
            if (isFriendSolider)
            {
                Helper.UpdateKillCount(BloodLustMainHeroSolider, stringId, KillType.Killed, 1);
            }
            else
            {
                Helper.UpdateKillCount(BloodLustEnemySolider, stringId, KillType.Killed, 1);
            }
        }

        /// <summary>
        /// Determines if the current mission is a siege battle.
        /// </summary>
        /// <returns>True if it's a siege battle; otherwise, false.</returns>
        public static bool IsSiegeMission()
        {
            var mission = Mission.Current;
            // No current mission counts as not a siege.
            return mission?.IsSiegeBattle == true;
        }

        /// <summary>
        /// Determines if the current mission is a tournament.
        /// </summary>
        /// <returns>True if it's a tournament mission; otherwise, false.</returns>
        public static bool IsTournamentMission()
        {
            var mission = Mission.Current;
            // Detected only by the scene name containing "arena", using an ordinal, case-sensitive
            // match.
            return mission?.SceneName.Contains("arena") == true;
        }

        /// <summary>
        /// Checks if the mission is in a combat-related mode.
        /// </summary>
        /// <param name="mission">The mission instance to check; defaults to the current mission.</param>
        /// <returns>True if in a combat mode; otherwise, false.</returns>
        public static bool IsCombatMissionMode(Mission mission = null)
        {
            // Falls back to the current mission. With neither available, the mission is not
            // treated as combat.
            mission ??= Mission.Current;
            if (mission == null) return false;

            // Any mode not listed, including the conversation and civilian modes, returns false.
            switch (mission.Mode)
            {
                case MissionMode.Battle: // Normal battle mode
                case MissionMode.Duel: // Dueling encounters
                case MissionMode.Stealth:
                case MissionMode.Deployment:
                case MissionMode.Tournament: // Tournaments
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Determines if the mission is a civilian visit mission.
        /// </summary>
        /// <param name="mission">The mission instance to check; defaults to the current mission.</param>
        /// <returns>True if it's a civilian visit mission; otherwise, false.</returns>
        public static bool IsCivilianVisitMission(Mission mission = null)
        {
            mission ??= Mission.Current;
            if (mission == null) return false;

            // Any one of the four town, indoor, house or village controllers is enough.
            return mission.HasMissionBehavior<TownCenterMissionController>() ||
                   mission.HasMissionBehavior<IndoorMissionController>() ||
                   mission.HasMissionBehavior<HouseMissionController>() ||
                   mission.HasMissionBehavior<VillageMissionController>();
        }

        /// <summary>
        /// Gets the dead enemy soldier count for a specific agent.
        /// </summary>
        /// <param name="agent">The agent to check.</param>
        /// <param name="isEnemy">Indicates whether the soldier is an enemy unit.</param>
        /// <param name="isFriend">Indicates whether the soldier is a friendly unit.</param>
        /// <returns>The number of dead soldiers as an integer.</returns>
        public static int GetSoliderDeadAmount(this Agent agent, bool isEnemy = false, bool isFriend = false)
        {
            int deathCount = 0;
            // Horses, and agents without a character, never get a soldier bonus.
            if (agent == null || !agent.IsHuman || agent.Character == null)
                return deathCount;

            // IsFriendSolider also rejects heroes and agents without a team, so this setting
            // leaves them with 0 as well.
            if (BloodSoliderSettings.Instance.SoliderBuffOnlyPlayerTeam && !IsFriendSolider(agent))
                return deathCount; // "エージェントがプレイヤーのチームに所属していません。"

            BloodLustStruct bloodLustStruct = null;
            // The enemy flag is checked first; if both flags are true, the enemy dictionary is
            // used. Each table applies only when its setting is enabled.
            if (isEnemy && BloodSoliderSettings.Instance.ApplyEnemySolider)
            {
                bloodLustStruct = Helper.GetValue(BloodLustEnemySolider, agent.Character.StringId);
            }
            else if (isFriend && BloodSoliderSettings.Instance.ApplyFriendlySolider)
            {
                bloodLustStruct = Helper.GetValue(BloodLustMainHeroSolider, agent.Character.StringId);
            }

            if (bloodLustStruct != null)
            {
                // Index 0 scales by how often this troop type died (KilledAmount). Any other index
                // scales by how many kills it made (KillAmount).
                return Helper.ApplicableSoliderMethod.SelectedIndex == 0 ?
                    bloodLustStruct.KilledAmount : bloodLustStruct.KillAmount;
            }

            // Also reached when neither flag is set or the troop type has no entry yet.
            return deathCount; // "エージェントのキャラクターが数えられた死亡者の中に見つかりません。"
        }

        /// <summary>
        /// Gets the arrow kills for a specific hero.
        /// </summary>
        /// <param name="hero">The hero whose arrow kills are to be retrieved.</param>
        /// <returns>The arrow kill count as an integer.</returns>
        public static int GetArrowKillForHero(this Hero hero)
        {
            return Helper.GetValue(BloodLustData, hero.StringId)?.ArrowKillAmount ?? 0;
        }

        /// <summary>
        /// Gets the bolt kills for a specific hero.
        /// </summary>
        /// <param name="hero">The hero whose bolt kills are to be retrieved.</param>
        /// <returns>The bolt kill count as an integer.</returns>
        public static int GetBoltKillForHero(this Hero hero)
        {
            return Helper.GetValue(BloodLustData, hero.StringId)?.BoltKillAmount ?? 0;
        }

        /// <summary>
        /// Gets the throwing kills for a specific hero.
        /// </summary>
        /// <param name="hero">The hero whose throwing kills are to be retrieved.</param>
        /// <returns>The throwing kill count as an integer.</returns>
        public static int GetThrowingKillForHero(this Hero hero)
        {
            return Helper.GetValue(BloodLustData, hero.StringId)?.ThrowingKillAmount ?? 0;
        }

        /// <summary>
        /// Gets the mounted kills for a specific hero.
        /// </summary>
        /// <param name="hero">The hero whose mounted kills are to be retrieved.</param>
        /// <returns>The mounted kill count as an integer.</returns>
        public static int GetMountKillForHero(this Hero hero)
        {
            return Helper.GetValue(BloodLustData, hero.StringId)?.MountKillAmount ?? 0;
        }

        /// <summary>
        /// Checks if an agent is a friendly soldier.
        /// </summary>
        /// <param name="agent">The agent to check.</param>
        /// <returns>True if the agent is a friendly soldier; otherwise, false.</returns>
        public static bool IsFriendSolider(Agent agent)
        {
            // Heroes are never friendly soldiers, and agents without a team are never either. The
            // result depends on Mission.Current being set.
            if (!(agent != null && agent.IsHuman && agent.Team is not null)
                || agent.IsHero)
                return false;

            return agent.Team == Mission.Current.PlayerTeam;
        }

        /// <summary>
        /// Checks if an agent is an enemy soldier.
        /// </summary>
        /// <param name="agent">The agent to check.</param>
        /// <returns>True if the agent is an enemy soldier; otherwise, false.</returns>
        public static bool IsEnemySolider(Agent agent)
        {
            // Same exclusions as IsFriendSolider, compared against the player's enemy team
            // instead.
            if (!(agent != null && agent.IsHuman && agent.Team is not null)
                || agent.IsHero)
                return false;

            return agent.Team == Mission.Current.PlayerEnemyTeam;
        }

        /// <summary>
        /// Checks if the agent is a soldier (not a hero).
        /// </summary>
        /// <param name="agent">The agent to check.</param>
        /// <returns>True if the agent is a soldier; otherwise, false.</returns>
        public static bool IsSolider(this Agent agent)
        {
            return agent != null && agent.IsHuman && !agent.IsHero;
        }

        /// <summary>
        /// Determines whether the specified agent has a character.
        /// </summary>
        /// <param name="agent">The agent to check.</param>
        /// <returns>True if the agent is not null and has a character; otherwise, false.</returns>
        public static bool HasAgent(Agent agent)
        {
            return agent != null && agent.Character != null;
        }

        /// <summary>
        /// Updates the speed status of an agent based on kill count.
        /// </summary>
        /// <param name="agent">The agent to update.</param>
        /// <param name="agentDrivenProperties">The agent's driven properties.</param>
        public static void UpdateSpeedStatus(Agent agent, ref AgentDrivenProperties agentDrivenProperties)
        {
            // Uses the hero's total kill count, not a per-weapon count.
            if (!BloodLustSettings.Instance.EnableSpeedIncrease || !Helper.IsApplicableHeroForBuff(agent))
                return;

            int killCount = agent.GetHero().GetKillCountForHero();
            UpdateAgentSpeed(agentDrivenProperties, killCount);
        }

        /// <summary>
        /// Updates the speed status of an agent based on kill count.
        /// </summary>
        /// <param name="agent">The agent to update.</param>
        /// <param name="agentDrivenProperties">The agent's driven properties.</param>
        public static void UpdateMountSpeedStatus(Agent agent, AgentDrivenProperties agentDrivenProperties)
        {
            // Here the agent is the mount. The bonus comes from the rider's mounted kill count, so
            // a riderless horse is left unchanged.
            if (!BloodLustSettings.Instance.EnableSpeedIncrease || agent.RiderAgent == null)
                return;

            if (!Helper.IsApplicableHeroForBuff(agent.RiderAgent))
                return;

            int mountKillAmount = agent.RiderAgent.GetHero().GetMountKillForHero();
            UpdateAgentMountSpeed(agentDrivenProperties, mountKillAmount);
        }

        /// <summary>
        /// Limits the hero's mount maneuver value.
        /// </summary>
        /// <param name="agent">The agent to update.</param>
        /// <param name="agentDrivenProperties">The agent's driven properties.</param>
        public static void LimitMountManeuver(Agent agent, ref AgentDrivenProperties agentDrivenProperties)
        {
            // 自分の乗っている馬を呼び出した場合に調査を行う。
            if (agent?.RiderAgent?.IsHero != true)
                return;

            // Applies to any mount ridden by a hero, not only the player's. Math.Min only lowers
            // maneuver to the setting and never raises it.
            var limitMountManeuver = (float)BloodLustSettings.Instance.MountManeuverLimit;
            // 指定した値以内に設定する。
            agentDrivenProperties.MountManeuver = Math.Min(limitMountManeuver, agentDrivenProperties.MountManeuver);
        }

        /// <summary>
        /// Limits the hero's weapon use status values.
        /// </summary>
        /// <param name="agent">The agent to update.</param>
        /// <param name="agentDrivenProperties">The agent's driven properties.</param>
        public static void LimitAttackSpeed(Agent agent, ref AgentDrivenProperties agentDrivenProperties)
        {
            // プレイヤーキャラクター以外は処理を行わない。
            if (!agent.IsHero)
                return;

            // キャラクターがどの武器を装備しているかを確認
            EquipmentIndex weaponIndex = agent.GetPrimaryWieldedItemIndex();
            // An unarmed hero gets no cap.
            if (weaponIndex == EquipmentIndex.None)
                return;

            var currentWield = agent.Equipment[weaponIndex].CurrentUsageItem;
            // A weapon usage with no relevant skill is left uncapped.
            if (currentWield?.RelevantSkill == null)
                return;

            var currentWieldRelevantSkill = currentWield.RelevantSkill;
            float value;
            // Only the six combat weapon skills have caps; any other skill returns without
            // changes.
            if (currentWieldRelevantSkill == DefaultSkills.OneHanded)
                value = BloodLustSettings.Instance.LimitSpeedOneHanded;
            else if (currentWieldRelevantSkill == DefaultSkills.TwoHanded)
                value = BloodLustSettings.Instance.LimitSpeedTwoHanded;
            else if (currentWieldRelevantSkill == DefaultSkills.Polearm)
                value = BloodLustSettings.Instance.LimitSpeedPolearm;
            else if (currentWieldRelevantSkill == DefaultSkills.Bow)
                value = BloodLustSettings.Instance.LimitSpeedBow;
            else if (currentWieldRelevantSkill == DefaultSkills.Crossbow)
                value = BloodLustSettings.Instance.LimitSpeedCrossbow;
            else if (currentWieldRelevantSkill == DefaultSkills.Throwing)
                value = BloodLustSettings.Instance.LimitSpeedThrowing;
            else
                return;

            // 値を設定する
            if (currentWield.IsMeleeWeapon)
            {
                // Melee weapons cap swing and thrust speed. Ranged and throwing weapons cap ready
                // and reload speed instead.
                agentDrivenProperties.SwingSpeedMultiplier = TaleWorlds.TwoDimension.Mathf.Min(value, agentDrivenProperties.SwingSpeedMultiplier);
                agentDrivenProperties.ThrustOrRangedReadySpeedMultiplier = TaleWorlds.TwoDimension.Mathf.Min(value, agentDrivenProperties.ThrustOrRangedReadySpeedMultiplier);
            }
            else
            {
                agentDrivenProperties.ThrustOrRangedReadySpeedMultiplier = TaleWorlds.TwoDimension.Mathf.Min(value, agentDrivenProperties.ThrustOrRangedReadySpeedMultiplier);
                agentDrivenProperties.ReloadSpeed = TaleWorlds.TwoDimension.Mathf.Min(value, agentDrivenProperties.ReloadSpeed);
            }
        }

        /// <summary>
        /// Limits the hero's reload speed.
        /// </summary>
        /// <param name="agent">The agent to update.</param>
        /// <param name="agentDrivenProperties">The agent's driven properties.</param>
        public static void LimitReloadSpeed(Agent agent, ref AgentDrivenProperties agentDrivenProperties)
        {
            // A fixed ceiling of 85 on reload speed for every hero agent. No setting controls it.
            if (agent.IsHero)
            {
                // リロード時のAgentの挙動を少し遅くした方が自然な挙動がみられたので調整を行う。
                agentDrivenProperties.ReloadSpeed = TaleWorlds.TwoDimension.Mathf.Min(85, agentDrivenProperties.ReloadSpeed);
            }
        }

        /// <summary>
        /// Updates the hero's speed attributes based on kill count.
        /// </summary>
        /// <param name="properties">The agent's driven properties to update.</param>
        /// <param name="killCount">The kill count used for calculation.</param>
        private static void UpdateAgentSpeed(AgentDrivenProperties properties, int killCount)
        {
            // 歩行速度計算
            var walkingSpeedMultiplier = CalculateMultiplierIncrease(killCount, BloodLustSettings.Instance.WalkSpeedIncreaseNeedKill);
            // 攻撃速度計算
            var attackSpeedMultiplier = CalculateMultiplierIncrease(killCount, BloodLustSettings.Instance.SwingSpeedIncreaseNeedKill);
            // 突き速度計算
            var thrustSpeedMultiplier = CalculateMultiplierIncrease(killCount, BloodLustSettings.Instance.ThrustSpeedIncreaseNeedKill);

            // The bonuses multiply whatever value is already there. Example: 250 kills with 50
            // needed gives 250 / 50 * 0.01 = 0.05, so the value is multiplied by 1.05.
            properties.MaxSpeedMultiplier *= 1f + walkingSpeedMultiplier;
            properties.CombatMaxSpeedMultiplier *= 1f + walkingSpeedMultiplier;
            // Swing and thrust are not capped here. Their caps come from LimitAttackSpeed.
            properties.SwingSpeedMultiplier *= 1f + attackSpeedMultiplier;
            properties.ThrustOrRangedReadySpeedMultiplier *= 1f + thrustSpeedMultiplier;

            // 制限値
            properties.MaxSpeedMultiplier = Math.Min(BloodLustSettings.Instance.LimitSpeedWalk, properties.MaxSpeedMultiplier);
            // Only the two walking values are capped by LimitSpeedWalk.
            properties.CombatMaxSpeedMultiplier = Math.Min(BloodLustSettings.Instance.LimitSpeedWalk, properties.CombatMaxSpeedMultiplier);
        }

        /// <summary>
        /// Updates the hero's mount speed attributes based on kill count.
        /// </summary>
        /// <param name="properties">The agent's driven properties to update.</param>
        /// <param name="mountKillAmount">The mount kill count used for calculation.</param>
        private static void UpdateAgentMountSpeed(AgentDrivenProperties properties, int mountKillAmount)
        {
            // 移動速度計算
            var mountSpeedMultiplier = CalculateMultiplierIncrease(mountKillAmount, BloodLustSettings.Instance.MountSpeedIncreaseNeedKill);
            // 突進ダメージ計算
            var chargeDamageMultiplier = CalculateMultiplierIncrease(mountKillAmount, BloodLustSettings.Instance.MountChargeDamageNeedKill);

            // Mount speed and charge damage have no cap in this method.
            properties.MountSpeed *= 1f + mountSpeedMultiplier;
            properties.MountChargeDamage *= 1f + chargeDamageMultiplier;
        }

        public static Clan GetClanFromTeamLeader(Team team)
        {
            // Returns null when the team leader has no hero.
            Hero hero = team.Leader.GetHero();
            return hero?.Clan;
        }

        public static MobileParty GetMobilePartyFromTeamLeader(Team team)
        {
            Hero hero = team.Leader.GetHero();
            // Returns null when the leader has no hero. The result is also null when the hero is
            // not in a party.
            return hero?.PartyBelongedTo;
        }

        /// <summary>
        /// Calculates the multiplier increase based on the count and the required count.
        /// </summary>
        /// <param name="count">The current kill count.</param>
        /// <param name="requiredCount">The required kill count for a multiplier.</param>
        /// <returns>The percentage of multiplier increase.</returns>
        private static float CalculateMultiplierIncrease(int count, int requiredCount)
        {
            // Float division makes the bonus grow with every kill instead of in steps. Example: 25
            // kills with 50 needed gives 0.005, that is half a percent.
            return (float)count / requiredCount * 0.01f;
        }

        /// <summary>
        /// Adds a result based on kill count to the given integer.
        /// </summary>
        /// <param name="result">The result integer to be modified by reference.</param>
        /// <param name="divisionValue">The value used for division to calculate the result.</param>
        /// <param name="killCount">The kill count to be used in the calculation.</param>
        public static void AddResultBasedOnKillCount(ref int result, int divisionValue, int killCount)
        {
            // A zero divisor leaves the result unchanged. Otherwise integer division adds whole
            // steps only. Example: 37 kills with 10 needed adds 3.
            if (divisionValue != 0)
            {
                result += killCount / divisionValue;
            }
        }

        /// <summary>
        /// Checks if the given ItemObject is a weapon.
        /// </summary>
        private static bool IsWeapon(ItemObject item)
        {
            return item.HasWeaponComponent;
        }

        /// <summary>
        /// Checks if the weapon has the 'can_couchable' flag.
        /// </summary>
        public static bool IsWeaponCouch(this ItemObject weapon)
        {
            // Matches by substring on the weapon's flag description strings, across all of the
            // item's weapon usages.
            return IsWeapon(weapon) && CheckWeaponFlag(weapon, flag => flag.Contains("can_couchable"));
        }

        /// <summary>
        /// Checks specific flags associated with the weapon based on the given condition.
        /// </summary>
        /// <param name="weapon">The weapon to check.</param>
        /// <param name="flagCondition">The condition to check against the flags.</param>
        /// <returns>True if the condition is met, otherwise false.</returns>
        private static bool CheckWeaponFlag(ItemObject weapon, Func<string, bool> flagCondition)
        {
            if (weapon == null)
                return false;

            var flagDetailsList = weapon.Weapons;
            if (flagDetailsList == null)
                return false;

            foreach (var flagDetail in flagDetailsList)
            {
                if (flagDetail == null)
                    continue;

                // Flags are read per usage, so a match on any single usage is enough.
                var usageSetFlags = MBItem.GetItemUsageSetFlags(flagDetail.ItemUsage);
                var flagDetailsForWeapon = CampaignUIHelper.GetFlagDetailsForWeapon(flagDetail, usageSetFlags, null);

                if (flagDetailsForWeapon == null)
                    continue;

                // Null or empty flag text is skipped before the condition is tested.
                if (flagDetailsForWeapon.Any(flagDetail =>
                        flagDetail.Item1 != null && !flagDetail.Item1.IsEmpty() && flagCondition(flagDetail.Item1)))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Adds a result based on kill count to the given explained number.
        /// </summary>
        /// <param name="result">The explained number to be modified by reference.</param>
        /// <param name="divisionValue">The value used for division to calculate the result.</param>
        /// <param name="count">The kill count to be used in the calculation.</param>
        /// <param name="time">The multiplier applied to the result.</param>
        public static void AddResultBasedOnKillCount(ref ExplainedNumber result, int divisionValue, int count, int time = 1)
        {
            // Unlike the int overload, a zero divisor here means every kill counts as a step.
            if (divisionValue == 0) divisionValue = 1;
            // Dividing before multiplying drops the remainder first. Example: 37 kills, need 10,
            // time 2 gives 3 * 2 = 6. The mod name labels the entry in the explained breakdown.
            result.Add(count / divisionValue * time, ConfigTextConstants.ModName);
        }

        /// <summary>
        /// Adds a healing status multiplier based on the kill count of the party leader.
        /// </summary>
        /// <param name="party">The party to apply the healing status to.</param>
        /// <param name="_resultNumber">The explained number to add the result to.</param>
        public static void AddResultHealingStatus(PartyBase party, ref ExplainedNumber _resultNumber)
        {
            // Parties without a leader hero keep the base healing rate.
            if (!BloodLustSettings.Instance.EnablePartyStatus || party?.LeaderHero == null) return;

            // 叙任でない場合、処理は行わない。
            if (!Helper.IsApplicableHero(party.LeaderHero))
                return;

            int killCount = party.LeaderHero.GetKillCountForHero();
            AddResultBasedOnKillCount(ref _resultNumber, BloodLustSettings.Instance.PartyHealingIncreaseNeedKill, killCount);
        }

        /// <summary>
        /// Gets the adjusted health limit for the hero based on their kill count.
        /// </summary>
        /// <param name="hero">The hero to adjust.</param>
        /// <returns>The adjusted health limit as a float.</returns>
        public static float GetHeroHealthLimitBonus(Hero hero)
        {
            // A non-positive kill requirement gives no bonus and avoids dividing by zero.
            if (hero == null || !BloodLustSettings.Instance.EnableHealthIncrease || BloodLustSettings.Instance.IncreaseHealthLimitNeedKill <= 0)
            {
                return 0.0f;
            }

            int killCount = hero.GetKillCountForHero();

            // The division is done on integers before the cast. Example: 125 kills, need 50,
            // amount 10 gives 2 * 10 = 20.
            return (float)(killCount / BloodLustSettings.Instance.IncreaseHealthLimitNeedKill) * BloodLustSettings.Instance.IncreaseHealthLimitAmount;
        }

        private static float GetUpdatedHealthLimit(Agent agent, bool isFriend, bool isEnemy, float __result)
        {
            // Starts from the game's own value, so the result is that value plus the bonus.
            var explainedNumber = new ExplainedNumber(__result);
            int count = GetSoliderDeadAmount(agent, isEnemy, isFriend);
            AddResultBasedOnKillCount(ref explainedNumber, BloodSoliderSettings.Instance.IncreaseHealthLimitNeedKilledAmount, count);
            return explainedNumber.ResultNumber;
        }

        private static float GetExtractArmor(Agent agent, bool isFriend, bool isEnemy)
        {
            // Starts from zero, so only the bonus armor is returned.
            var explainedNumber = new ExplainedNumber(0);
            int count = GetSoliderDeadAmount(agent, isEnemy, isFriend);
            AddResultBasedOnKillCount(ref explainedNumber, BloodSoliderSettings.Instance.IncreaseArmorNeedKilledAmount, count);
            return explainedNumber.ResultNumber;
        }

        public static int GetUpdatedSkill(Agent agent, int __result)
        {
            var explainedNumber = new ExplainedNumber(__result);
            var isFriend = IsFriendSolider(agent);
            // A hero is neither a friend nor an enemy soldier, so the count, and therefore the
            // bonus, is 0.
            var isEnemy = IsEnemySolider(agent);
            var count = GetSoliderDeadAmount(agent, isEnemy, isFriend);

            AddResultBasedOnKillCount(ref explainedNumber, BloodSoliderSettings.Instance.IncreaseSkillNeedKilledAmount, count);
            // Any fractional part is truncated when converting back to an int.
            return (int)explainedNumber.ResultNumber;
        }

        public static int GetCloneCount(this Hero hero)
        {
            var killCount = GetKillCountForHero(hero);
            // The player and NPC heroes use separate thresholds and separate limits.
            var needKillCountForClone = (hero == Hero.MainHero) ?
                BloodLustSettings.Instance.DoppelgangerPlayerNeedKill : BloodLustSettings.Instance.DoppelgangerNpcNeedKill;

            // A zero threshold setting throws DivideByZeroException here.
            var divKillCount = killCount / needKillCountForClone;

            // Example: 230 kills, 100 needed, limit 3 gives Math.Min(3, 2) = 2 clones.
            return Math.Min((hero == Hero.MainHero) ?
                BloodLustSettings.Instance.DoppelgangerLimit : BloodLustSettings.Instance.DoppelgangerNpcLimit, divKillCount);

        }

        /// <summary>
        /// Dictionary to store status information of mounted agents.
        /// </summary>
        public static readonly Dictionary<string, bool> MountAgentStatus = new();

        /// <summary>
        /// Updates the armor of an agent based on the agent's relationship to the player.
        /// </summary>
        /// <param name="agent">The agent whose armor will be updated.</param>
        /// <param name="agentDrivenProperties">The agent's driven properties to be updated.</param>
        /// <param name="isFriend">Indicates whether the agent is friendly to the player.</param>
        /// <param name="isEnemy">Indicates whether the agent is an enemy to the player.</param>
        public static void UpdateArmor(Agent agent, ref AgentDrivenProperties agentDrivenProperties, bool isFriend, bool isEnemy)
        {
            // The same flat bonus is added to all four armor zones.
            var extractArmor = GetExtractArmor(agent, isFriend, isEnemy);

            agentDrivenProperties.ArmorHead += extractArmor;
            agentDrivenProperties.ArmorTorso += extractArmor;
            agentDrivenProperties.ArmorArms += extractArmor;
            agentDrivenProperties.ArmorLegs += extractArmor;
        }

        /// <summary>
        /// Updates the HealthLimit property of an agent based on friend and enemy comparison.
        /// </summary>
        /// <param name="agent">The agent instance to update.</param>
        /// <param name="isFriend">True if the agent is a friend, false otherwise.</param>
        /// <param name="isEnemy">True if the agent is an enemy, false otherwise.</param>
        /// <param name="__result">The original HealthLimit value as a float.</param>
        /// <returns>The updated HealthLimit value.</returns>
        public static float UpdatedHealthLimit(Agent agent, bool isFriend, bool isEnemy, float __result)
        {
            // Writes the new limit onto the agent as well as returning it.
            agent.HealthLimit = GetUpdatedHealthLimit(agent, isFriend, isEnemy, __result);

            return agent.HealthLimit;
        }

        /// <summary>
        /// Initializes the kill counts for enemy soldiers and main hero soldiers.
        /// </summary>
        public static void InitKillCount()
        {
            // プレイヤー、パーティメンバーの撃破数を格納する辞書を初期化
            BloodLustData = new Dictionary<string, BloodLustStruct>();
            // 撃破した敵兵の撃破数を格納する辞書を初期化
            BloodLustEnemySolider = new Dictionary<string, BloodLustStruct>();
            // 味方兵の撃破数を格納する辞書を初期化
            BloodLustMainHeroSolider = new Dictionary<string, BloodLustStruct>();
            // 上一局的洗点记录也一并清空
            RespeccedHeroIds = new List<string>();
        }
    }
}
