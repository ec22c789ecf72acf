/*
 * Keeps per-hero and per-troop kill statistics and turns them into combat and campaign bonuses.
 * Hero counts live in CommonBehavior.BloodLustData keyed by hero StringId, and troop counts live
 * in two dictionaries keyed by troop StringId, one for the player's side and one for the enemy;
 * InitKillCount replaces all of them with empty collections. The setter and adder update a hero's
 * stored record and grant attribute and focus points for each kill threshold newly crossed. The
 * agent and party methods read the counts back, scale speed, armor, health, skill and healing by
 * them, and clamp hero speeds and mount maneuver to configured caps.
 */
using BloodLust.behaviors;
using BloodLust.constants;
using BloodLust.mcm;
using SandBox.Missions.MissionLogics;
using SandBox.Missions.MissionLogics.Towns;
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.ViewModelCollection;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using TaleWorlds.ObjectSystem;
using TaleWorlds.TwoDimension;

namespace BloodLust.helpers
{
    public static class MissionHelper
    {

        public static readonly Dictionary<string, bool> MountAgentStatus = new Dictionary<string, bool>();
        /// <summary>
        /// Resolves BloodLustSettings.Instance on each access rather than caching it, so a changed
        /// setting applies on the next call.
        /// </summary>
        private static BloodLustSettings Settings => BloodLustSettings.Instance;

        // Setter: 设置击杀数
        public static void SetKillCount(this Hero hero, int killCount, int arrowCount = 0, int boltCount = 0, int throwingCount = 0, int mountKillAmount = 0)
        {
            // Overwrites every per-weapon count, so an omitted optional argument resets that count
            // to 0 rather than keeping it. The previous total is captured before the overwrite so
            // UpdateHeroAttributes awards points only for thresholds newly crossed; lowering the
            // count grants nothing and takes nothing back.
            UpdateKillData(hero, data =>
            {
                var oldKillCount = data.KillAmount;
                data.KillAmount = killCount;
                data.ThrowingKillAmount = throwingCount;
                data.BoltKillAmount = boltCount;
                data.ArrowKillAmount = arrowCount;
                data.MountKillAmount = mountKillAmount;
                UpdateHeroAttributes(hero, killCount, oldKillCount);
            });
        }

        // Adder: 添加击杀数
        public static void AddKillCount(this Hero hero, int killCount, int arrowCount = 0, int boltCount = 0, int throwingCount = 0, int mountKillAmount = 0)
        {
            UpdateKillData(hero, data =>
            {
                data.KillAmount += killCount;
                data.ThrowingKillAmount += throwingCount;
                data.BoltKillAmount += boltCount;
                data.ArrowKillAmount += arrowCount;
                data.MountKillAmount += mountKillAmount;
                // The old total is rebuilt by subtracting the added amount after the increment.
                // With AttributeIncreaseNeedKill 50, a total of 48 plus 5 kills gives 53/50 −
                // 48/50 = 1 threshold crossed. A negative killCount lowers the totals and grants
                // nothing.
                UpdateHeroAttributes(hero, data.KillAmount, data.KillAmount - killCount);
            });
        }

        // Utility method to update kill data
        private static void UpdateKillData(Hero hero, Action<BloodLustStruct> updateAction)
        {
            // Creates an all-zero record the first time a hero id is seen, so the action always
            // receives an entry. BloodLustStruct is a reference type (it can hold null), so the
            // action's field changes land directly in the stored record without writing it back.
            if (!CommonBehavior.BloodLustData.ContainsKey(hero.StringId))
            {
                // 初始化 BloodLustStruct，确保六个参数都被传入
                CommonBehavior.BloodLustData[hero.StringId] = new BloodLustStruct(0, 0, 0, 0, 0, 0);
            }
            updateAction(CommonBehavior.BloodLustData[hero.StringId]);
        }

        // Update hero attributes based on kill count
        private static void UpdateHeroAttributes(Hero hero, int newKillCount, int oldKillCount)
        {
            // The kill counts are already stored by the time this runs, so when the feature is off
            // or the hero does not qualify, only the point award is skipped.
            if (!Settings.EnableAttributeIncrease || !Helper.IsApplicableHero(hero))
                return;

            // Any exception, including DivideByZeroException from a threshold setting of 0, is
            // swallowed. The count change stands and the hero simply gets no points for it.
            try
            {
                var (attributePointsGained, focusPointsGained) = CalculateAttributeIncrease(newKillCount, oldKillCount);
                hero.HeroDeveloper.UnspentAttributePoints += attributePointsGained;
                hero.HeroDeveloper.UnspentFocusPoints += focusPointsGained;
            }
            catch (Exception)
            {
            }
        }

        // Calculate attribute and focus points gain
        private static (int, int) CalculateAttributeIncrease(int newCount, int oldCount)
        {
            // Integer division counts the thresholds reached at each total, so the difference is
            // the number newly crossed: NeedKill 50, old 40, new 120 gives 2 − 0 = 2. Attribute
            // gains are multiplied by AttributeIncreaseAmount, focus gains give one point per
            // threshold, and negative differences become 0.
            int attributePointsGained = (newCount / Settings.AttributeIncreaseNeedKill) - (oldCount / Settings.AttributeIncreaseNeedKill);
            int focusPointsGained = (newCount / Settings.FocusIncreaseNeedKill) - (oldCount / Settings.FocusIncreaseNeedKill);
            return (attributePointsGained > 0 ? attributePointsGained * Settings.AttributeIncreaseAmount : 0, focusPointsGained > 0 ? focusPointsGained : 0);
        }

        /// <summary>
        /// Records one death of the given troop id, in the player-side dictionary when
        /// isFriendSolider is true and otherwise in the enemy dictionary.
        /// </summary>
        public static void UpdateSoliderDeadAmount(string stringId, bool isFriendSolider = false)
        {
            if (isFriendSolider)
            {
                Helper.UpdateKillCount(CommonBehavior.BloodLustMainHeroSolider, stringId, KillType.Killed, 1);
            }
            else
            {
                Helper.UpdateKillCount(CommonBehavior.BloodLustEnemySolider, stringId, KillType.Killed, 1);
            }
        }

        public static bool IsSiegeMission()
        {
            return Mission.Current?.IsSiegeBattle ?? false;
        }

        public static bool IsTournamentMission()
        {
            // Detects tournaments by a case-sensitive "arena" substring in the scene name; without
            // a current mission it returns false.
            return Mission.Current?.SceneName.Contains("arena") ?? false;
        }

        public static bool IsCombatMissionMode(Mission mission = null)
        {
            mission ??= Mission.Current;
            if (mission == null) return false;
            var missionMode = mission.Mode;
            // Only these five modes count as combat; any other mode, or no mission at all, returns
            // false.
            return missionMode == MissionMode.Battle || missionMode == MissionMode.Duel || missionMode == MissionMode.Stealth ||
                   missionMode == MissionMode.Deployment || missionMode == MissionMode.Tournament;
        }

        public static bool IsCivilianVisitMission(Mission mission = null)
        {
            mission ??= Mission.Current;
            if (mission == null) return false;
            // True when any one of the town center, indoor, house or village controllers is
            // attached to the mission.
            return mission.HasMissionBehavior<TownCenterMissionController>() ||
                   mission.HasMissionBehavior<IndoorMissionController>() ||
                   mission.HasMissionBehavior<HouseMissionController>() ||
                   mission.HasMissionBehavior<VillageMissionController>();
        }



        // 获取 Agent 的士兵杀敌数
        public static int GetSoliderDeadAmount(this Agent agent, bool isEnemy = false, bool isFriend = false)
        {
            int soliderDeadAmount = 0;

            // Counts are keyed by troop type (Character.StringId), so every agent of the same
            // troop gets the same value.
            if (agent == null || !agent.IsHuman || agent.Character == null)
                return soliderDeadAmount;

            // With SoliderBuffOnlyPlayerTeam on, only non-hero humans on the player's own team get
            // a count; allies on other teams and all enemies get 0.
            if (BloodSoliderSettings.Instance.SoliderBuffOnlyPlayerTeam && !MissionHelper.IsFriendSolider(agent))
                return soliderDeadAmount;

            BloodLustStruct data = null;

            // 判断是否为敌方或友方士兵
            if (isEnemy && BloodSoliderSettings.Instance.ApplyEnemySolider)
            {
                // isEnemy is tested first, so if both flags are true and the enemy option is on,
                // the enemy dictionary wins. A side whose Apply option is off yields 0.
                data = Helper.GetValue(CommonBehavior.BloodLustEnemySolider, agent.Character.StringId);
            }
            else if (isFriend && BloodSoliderSettings.Instance.ApplyFriendlySolider)
            {
                data = Helper.GetValue(CommonBehavior.BloodLustMainHeroSolider, agent.Character.StringId);
            }

            // 如果找到数据，返回相应的杀敌数
            if (data != null)
            {
                // Index 0 uses KilledAmount, the deaths recorded for this troop type by
                // UpdateSoliderDeadAmount; any other choice uses KillAmount. A troop with 12
                // recorded deaths and 3 kills yields 12 under index 0 and 3 otherwise.
                return Helper.ApplicableSoliderMethod.SelectedIndex == 0 ? data.KilledAmount : data.KillAmount;
            }

            return soliderDeadAmount;
        }

        // 判断是否为友方士兵
        public static bool IsFriendSolider(Agent agent)
        {
            // Heroes are excluded, so a hero agent is never a friendly soldier. Only the exact
            // player team matches, so allied teams return false. Mission.Current must be set once
            // the checks pass.
            if (agent == null || !agent.IsHuman || agent.Team == null || agent.IsHero)
                return false;

            return agent.Team == Mission.Current.PlayerTeam;
        }

        // 判断是否为敌方士兵
        public static bool IsEnemySolider(Agent agent)
        {
            if (agent == null || !agent.IsHuman || agent.Team == null || agent.IsHero)
                return false;

            // Same rules as IsFriendSolider, but matched against PlayerEnemyTeam only.
            return agent.Team == Mission.Current.PlayerEnemyTeam;
        }

        public static bool IsSolider(this Agent agent)
        {
            return agent != null && agent.IsHuman && !agent.IsHero;
        }

        public static bool HasAgent(Agent agent)
        {
            return agent != null && agent.Character != null;
        }

        public static void UpdateSpeedStatus(Agent agent, ref AgentDrivenProperties agentDrivenProperties)
        {
            if (!BloodLustSettings.Instance.EnableSpeedIncrease || !Helper.IsApplicableHeroForBuff(agent))
                return;
            // The hero's total kill count drives the walk, swing and thrust bonuses together.
            int killCount = GetKillCountForHero(Helper.GetHero(agent));
            UpdateAgentSpeed(agentDrivenProperties, killCount);
        }

        public static void UpdateMountSpeedStatus(Agent agent, AgentDrivenProperties agentDrivenProperties)
        {
            // Here agent is the mount. The bonus comes from the rider's mount kill count, and
            // riderless mounts are left unchanged.
            if (!BloodLustSettings.Instance.EnableSpeedIncrease || agent.RiderAgent == null)
                return;
            if (!Helper.IsApplicableHeroForBuff(agent.RiderAgent))
                return;
            int mountKillCount = GetMountKillForHero(Helper.GetHero(agent.RiderAgent));
            UpdateAgentMountSpeed(agentDrivenProperties, mountKillCount);
        }


        /// <summary>
        /// 坐骑游走性限制
        /// </summary>
        /// <param name="agent"></param>
        /// <param name="agentDrivenProperties"></param>
        public static void LimitMountManeuver(Agent agent, ref AgentDrivenProperties agentDrivenProperties)
        {
            // 坐骑没有人或者骑手不是英雄
            if (agent == null || !(agent.RiderAgent?.IsHero == true)) return;
            float limit = BloodLustSettings.Instance.MountManeuverLimit;
            // Mathf.Min only lowers the value, so a maneuver already below MountManeuverLimit is
            // kept. Non-hero riders and riderless mounts are never capped.
            agentDrivenProperties.MountManeuver = Mathf.Min(limit, agentDrivenProperties.MountManeuver);
        }



        public static void LimitAttackSpeed(Agent agent, ref AgentDrivenProperties agentDrivenProperties)
        {
            if (!agent.IsHero) return;
            // Only the primary wielded item's current usage is checked. An empty hand, or a usage
            // without a relevant skill, leaves the properties unchanged.
            EquipmentIndex wieldedItemIndex = agent.GetPrimaryWieldedItemIndex();
            if (wieldedItemIndex == EquipmentIndex.None) return;
            WeaponComponentData currentUsageItem = agent.Equipment[wieldedItemIndex].CurrentUsageItem;
            if (currentUsageItem?.RelevantSkill == null) return;
            SkillObject relevantSkill = currentUsageItem.RelevantSkill;
            float limitAttackSpeed;

            // Picks the cap matching the weapon's skill; any skill outside these six returns
            // without capping.
            if (relevantSkill == DefaultSkills.OneHanded)
                limitAttackSpeed = BloodLustSettings.Instance.LimitSpeedOneHanded;
            else if (relevantSkill == DefaultSkills.TwoHanded)
                limitAttackSpeed = BloodLustSettings.Instance.LimitSpeedTwoHanded;
            else if (relevantSkill == DefaultSkills.Polearm)
                limitAttackSpeed = BloodLustSettings.Instance.LimitSpeedPolearm;
            else if (relevantSkill == DefaultSkills.Bow)
                limitAttackSpeed = BloodLustSettings.Instance.LimitSpeedBow;
            else if (relevantSkill == DefaultSkills.Crossbow)
                limitAttackSpeed = BloodLustSettings.Instance.LimitSpeedCrossbow;
            else if (relevantSkill == DefaultSkills.Throwing)
                limitAttackSpeed = BloodLustSettings.Instance.LimitSpeedThrowing;
            else
                return;

            // Melee weapons cap swing and thrust speed, and all others cap ready speed and reload
            // speed. The caps only lower values, so calling this after UpdateAgentSpeed bounds the
            // increases it applied.
            if (currentUsageItem.IsMeleeWeapon)
            {
                agentDrivenProperties.SwingSpeedMultiplier = Mathf.Min(limitAttackSpeed, agentDrivenProperties.SwingSpeedMultiplier);
                agentDrivenProperties.ThrustOrRangedReadySpeedMultiplier = Mathf.Min(limitAttackSpeed, agentDrivenProperties.ThrustOrRangedReadySpeedMultiplier);
            }
            else
            {
                agentDrivenProperties.ThrustOrRangedReadySpeedMultiplier = Mathf.Min(limitAttackSpeed, agentDrivenProperties.ThrustOrRangedReadySpeedMultiplier);
                agentDrivenProperties.ReloadSpeed = Mathf.Min(limitAttackSpeed, agentDrivenProperties.ReloadSpeed);
            }
        }

        /// <summary>
        /// 英雄换弹速度的限制
        /// </summary>
        /// <param name="agent"></param>
        /// <param name="agentDrivenProperties"></param>
        public static void LimitReloadSpeed(Agent agent, ref AgentDrivenProperties agentDrivenProperties)
        {
            if (agent.IsHero)
            {
                // Caps hero reload speed at the fixed value 85 and leaves lower values and
                // non-hero agents as they are.
                agentDrivenProperties.ReloadSpeed = Mathf.Min(85, agentDrivenProperties.ReloadSpeed);
            }
        }


        private static void UpdateAgentSpeed(AgentDrivenProperties properties, int killCount)
        {
            // Each increase is kills / needKill percent in float, so partial thresholds count. 200
            // kills with a need of 10 gives 0.2, multiplying speed by 1.2, while 15 kills gives
            // 0.015.
            float WalkSpeedMultiplierIncrease = CalculateMultiplierIncrease(killCount, BloodLustSettings.Instance.WalkSpeedIncreaseNeedKill);
            float SwingSpeedMultiplierIncrease = CalculateMultiplierIncrease(killCount, BloodLustSettings.Instance.SwingSpeedIncreaseNeedKill);
            float ThrustSpeedMultiplierIncrease = CalculateMultiplierIncrease(killCount, BloodLustSettings.Instance.ThrustSpeedIncreaseNeedKill);
            // Walk speed multipliers are capped afterward by LimitSpeedWalk. Swing and thrust get
            // no cap here and are bounded only by LimitAttackSpeed.
            properties.MaxSpeedMultiplier *= (1 + WalkSpeedMultiplierIncrease);
            properties.CombatMaxSpeedMultiplier *= (1 + WalkSpeedMultiplierIncrease);
            properties.SwingSpeedMultiplier *= (1 + SwingSpeedMultiplierIncrease);
            properties.ThrustOrRangedReadySpeedMultiplier *= (1 + ThrustSpeedMultiplierIncrease);

            // 确保 MaxSpeedMultiplier 和 CombatMaxSpeedMultiplier 不超过设定的限制值
            properties.MaxSpeedMultiplier = Math.Min(BloodLustSettings.Instance.LimitSpeedWalk, properties.MaxSpeedMultiplier);
            properties.CombatMaxSpeedMultiplier = Math.Min(BloodLustSettings.Instance.LimitSpeedWalk, properties.CombatMaxSpeedMultiplier);
        }


        private static void UpdateAgentMountSpeed(AgentDrivenProperties properties, int killCount)
        {
            float MountSpeedMultiplierIncrease = CalculateMultiplierIncrease(killCount, BloodLustSettings.Instance.MountSpeedIncreaseNeedKill);
            float MountChargeDamageMultiplierIncrease = CalculateMultiplierIncrease(killCount, BloodLustSettings.Instance.MountChargeDamageNeedKill);
            // Mount speed and charge damage are scaled without any cap.
            properties.MountSpeed *= (1 + MountSpeedMultiplierIncrease);
            properties.MountChargeDamage *= (1 + MountChargeDamageMultiplierIncrease);
        }

        public static Clan GetClanFromTeamLeader(Team team)
        {
            // Returns null when no hero is found for the leader or the hero has no clan.
            Hero hero = Helper.GetHero(team.Leader);
            return hero?.Clan;
        }


        public static MobileParty GetMobilePartyFromTeamLeader(Team team)
        {
            // Returns null when no hero is found for the leader or the hero belongs to no party.
            Hero hero = Helper.GetHero(team.Leader);
            return hero?.PartyBelongedTo;
        }



        /// <summary>
        /// One full requiredCount of kills adds 0.01, a one percent increase.
        /// </summary>
        private const float PercentageMultiplier = 0.01f; // 用于计算百分比加成的常量

        private static float CalculateMultiplierIncrease(int count, int requiredCount)
        {
            // Float division means a requiredCount of 0 produces infinity, or NaN with a count of
            // 0, instead of throwing.
            return (count / (float)requiredCount) * PercentageMultiplier;
        }

        /// <summary>
        /// 根据击杀数的除数计算结果，并将该值加到原始结果上。
        /// </summary>
        /// <param name="result">原始结果变量的引用</param>
        /// <param name="divisionValue">用于除法的数值，必须大于0</param>
        /// <param name="killCount">击杀数</param>
        public static void AddResultBasedOnKillCount(ref int result, int divisionValue, int killCount)
        {
            // Uses integer division, so 95 kills with a divisionValue of 20 adds 4. A
            // divisionValue of 0 leaves result untouched, unlike the ExplainedNumber overload.
            if (divisionValue != 0)
                result += killCount / divisionValue;
        }

        private static bool IsWeapon(ItemObject item)
        {
            return item.HasWeaponComponent;
        }

        public static bool IsWeaponCouch(this ItemObject weapon)
        {
            // A weapon counts as couchable when any of its usages has flag text (Item1) containing
            // "can_couchable".
            return IsWeapon(weapon) && CheckWeaponFlag(weapon, flag => flag.Contains("can_couchable"));
        }

        private static bool CheckWeaponFlag(ItemObject weapon, Func<string, bool> flagCondition)
        {
            if (weapon == null) return false;
            if (weapon.Weapons == null) return false;
            // Checks each usage of the item in turn and returns on the first flag entry that has
            // non-empty text and passes the condition. Null usages and null flag lists are
            // skipped.
            foreach (var weaponComponentData in weapon.Weapons)
            {
                if (weaponComponentData == null) continue;
                // The flag entries come from the same helper the campaign UI uses, built from the
                // usage's item usage set flags.
                var flagDetails = CampaignUIHelper.GetFlagDetailsForWeapon(
                    weaponComponentData,
                    MBItem.GetItemUsageSetFlags(weaponComponentData.ItemUsage),
                    null
                    );
                if (flagDetails == null) continue;
                if (flagDetails.Any(flagDetail =>
                    flagDetail.Item1 != null &&
                    !flagDetail.Item1.IsEmpty() &&
                    flagCondition(flagDetail.Item1)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 增加Buff并根据击杀数量提升Buff的数量
        /// </summary>
        /// <param name="result">Buff总数</param>
        /// <param name="divisionValue">每多少个单位提升Buff</param>
        /// <param name="count">击杀数量</param>
        /// <param name="time">每次加算Buff数值</param>
        public static void AddResultBasedOnKillCount(ref ExplainedNumber result, int divisionValue, int count, int time = 1)
        {
            // A divisionValue of 0 is treated as 1, so every kill counts. Integer division happens
            // before multiplying by time: 47 kills, divisionValue 10 and time 2 add 4 × 2 = 8,
            // labeled with the mod name in the explanation.
            if (divisionValue == 0) divisionValue = 1;
            result.Add((int)(count / divisionValue * time), ConfigTextConstants.ModName);
        }


        /// <summary>
        /// 增加队伍的医疗速率
        /// </summary>
        /// <param name="party"></param>
        /// <param name="_resultNumber"></param>
        public static void AddResultHealingStatus(PartyBase party, ref ExplainedNumber _resultNumber)
        {
            // Needs the feature enabled and a party led by an applicable hero. The leader's total
            // kills add one healing point per PartyHealingIncreaseNeedKill kills.
            if (!BloodLustSettings.Instance.EnablePartyStatus || party?.LeaderHero == null)
                return;
            if (!Helper.IsApplicableHero(party.LeaderHero))
                return;
            int killCount = GetKillCountForHero(party.LeaderHero);
            AddResultBasedOnKillCount(ref _resultNumber, BloodLustSettings.Instance.PartyHealingIncreaseNeedKill, killCount);
        }

        /// <summary>
        /// 获取BUFF总额生命值
        /// </summary>
        /// <param name="hero"></param>
        public static float GetHeroHealthLimitBonus(Hero hero)
        {
            // A threshold of 0 or less returns 0 before any division. Only whole thresholds count:
            // 130 kills, need 50 and amount 10 give 2 × 10 = 20.
            if (hero == null || !BloodLustSettings.Instance.EnableHealthIncrease || BloodLustSettings.Instance.IncreaseHealthLimitNeedKill <= 0) return 0;
            int killCount = GetKillCountForHero(hero);
            return (killCount / BloodLustSettings.Instance.IncreaseHealthLimitNeedKill) * BloodLustSettings.Instance.IncreaseHealthLimitAmount;
        }


        /// <summary>
        /// 修改Agent的HealthLimit
        /// </summary>
        /// <param name="agent">士兵</param>
        /// <param name="isFriend">是否友方，用于决定杀敌数传入方法</param>
        /// <param name="isEnemy">是否敌方，用于决定杀敌数传入方法</param>
        /// <param name="__result">原本的HealthLimit的值</param>
        /// <returns></returns>
        private static float GetUpdatedHealthLimit(Agent agent, bool isFriend, bool isEnemy, float __result)
        {
            // Starts from the original health limit and adds one per
            // IncreaseHealthLimitNeedKilledAmount of the troop's count. A setting of 0 makes each
            // counted death add one.
            var result = new ExplainedNumber(__result);
            int soliderDeadAmount = GetSoliderDeadAmount(agent, isEnemy, isFriend);
            AddResultBasedOnKillCount(ref result, BloodSoliderSettings.Instance.IncreaseHealthLimitNeedKilledAmount, soliderDeadAmount, 1);
            return result.ResultNumber;
        }



        /// <summary>
        /// 获取士兵杀敌数后的加算护甲
        /// </summary>
        /// <param name="agent">士兵</param>
        /// <param name="isFriend"></param>
        /// <param name="isEnemy"></param>
        /// <returns></returns>
        private static float GetExtractArmor(Agent agent, bool isFriend, bool isEnemy)
        {
            // Starts from 0, so only the bonus is returned, which UpdateArmor then adds on top of
            // the existing armor.
            var result = new ExplainedNumber(0);
            int soliderDeadAmount = GetSoliderDeadAmount(agent, isEnemy, isFriend);
            AddResultBasedOnKillCount(ref result, BloodSoliderSettings.Instance.IncreaseArmorNeedKilledAmount, soliderDeadAmount, 1);
            return result.ResultNumber;
        }


        public static int GetUpdatedSkill(Agent agent, int __result)
        {
            var result = new ExplainedNumber(__result);
            // The side is decided here rather than passed in. Heroes and agents on neither the
            // player's nor the enemy team get a count of 0, leaving the skill as given.
            bool isFriend = IsFriendSolider(agent);
            bool isEnemy = IsEnemySolider(agent);
            int soliderDeadAmount = GetSoliderDeadAmount(agent, isEnemy, isFriend);
            AddResultBasedOnKillCount(ref result, BloodSoliderSettings.Instance.IncreaseSkillNeedKilledAmount, soliderDeadAmount, 1);
            // The sum is truncated back to int.
            return (int)result.ResultNumber;
        }


        public static int GetCloneCount(this Hero hero)
        {
            int killCount = GetKillCountForHero(hero);
            // Player and NPC heroes use separate thresholds and caps. For example, 250 kills, need
            // 100 and limit 3 give min(3, 2) = 2. The division is integer division, so a threshold
            // of 0 throws.
            int needKillCount = hero == Hero.MainHero ? BloodLustSettings.Instance.DoppelgangerPlayerNeedKill : BloodLustSettings.Instance.DoppelgangerNpcNeedKill;
            int count = killCount / needKillCount;
            return Math.Min(hero == Hero.MainHero ? BloodLustSettings.Instance.DoppelgangerLimit : BloodLustSettings.Instance.DoppelgangerNpcLimit, count);
        }

        public static void UpdateArmor(Agent agent, ref AgentDrivenProperties agentDrivenProperties, bool isFriend, bool isEnemy)
        {
            // The same flat bonus goes to all four armor zones.
            float increaseArmor = GetExtractArmor(agent, isFriend, isEnemy);
            agentDrivenProperties.ArmorHead += increaseArmor;
            agentDrivenProperties.ArmorTorso += increaseArmor;
            agentDrivenProperties.ArmorArms += increaseArmor;
            agentDrivenProperties.ArmorLegs += increaseArmor;
        }

        public static float UpdatedHealthLimit(Agent agent, bool isFriend, bool isEnemy, float __result)
        {
            // Sets agent.HealthLimit as a side effect and returns that same value.
            agent.HealthLimit = GetUpdatedHealthLimit(agent, isFriend, isEnemy, __result);
            return agent.HealthLimit;
        }

        // Initialize kill count data
        public static void InitKillCount()
        {
            // Replaces all three dictionaries, which discards every recorded count, and the respec
            // list and used names, which belong to the campaign as well.
            CommonBehavior.BloodLustData = new Dictionary<string, BloodLustStruct>();
            CommonBehavior.BloodLustEnemySolider = new Dictionary<string, BloodLustStruct>();
            CommonBehavior.BloodLustMainHeroSolider = new Dictionary<string, BloodLustStruct>();
            CommonBehavior.RespeccedHeroIds = new List<string>();
            CommonBehavior.MaleHeroNameList = new List<string>();
            CommonBehavior.FeMaleHeroNameList = new List<string>();
        }

        // Common private method to get kill data for a hero
        private static BloodLustStruct GetHeroKillData(Hero hero)
        {
            // Returns null when there is no hero, no id, no dictionary yet or no record; the
            // public getters below turn that null into 0.
            if (hero == null || string.IsNullOrEmpty(hero.StringId) || CommonBehavior.BloodLustData == null)
                return null;

            CommonBehavior.BloodLustData.TryGetValue(hero.StringId, out BloodLustStruct killData);
            return killData;
        }

        // Get general kill count for the hero
        public static int GetKillCountForHero(this Hero hero)
        {
            return GetHeroKillData(hero)?.KillAmount ?? 0;
        }

        // Get arrow kill count for the hero
        public static int GetArrowKillForHero(this Hero hero)
        {
            return GetHeroKillData(hero)?.ArrowKillAmount ?? 0;
        }

        // Get bolt kill count for the hero
        public static int GetBoltKillForHero(this Hero hero)
        {
            return GetHeroKillData(hero)?.BoltKillAmount ?? 0;
        }

        // Get throwing kill count for the hero
        public static int GetThrowingKillForHero(this Hero hero)
        {
            return GetHeroKillData(hero)?.ThrowingKillAmount ?? 0;
        }

        // Get mount kill count for the hero
        public static int GetMountKillForHero(this Hero hero)
        {
            return GetHeroKillData(hero)?.MountKillAmount ?? 0;
        }

    }
}
