/*
 * Adds town and backstreet menu options for viewing a kill leaderboard, editing a party hero's
 * kill count, exporting and importing kill records as JSON, and a once-per-hero reset of attribute
 * and focus points. It also runs daily routines that auto-allocate points and perks and raise
 * enemy heroes' kill counts. Kill records live in three static dictionaries keyed by string id,
 * which SyncData saves and loads with the campaign and which the menu handlers, the export and the
 * import all read or replace directly. The point reset goes through three steps: pick a hero,
 * confirm, then refund and record the hero's id so the same hero cannot be reset again.
 */
using BloodLust.constants;
using BloodLust.Dialogs;
using BloodLust.helpers;
using BloodLust.mcm;
using BloodLust.views;
using System;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Extensions;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Core;
using TaleWorlds.Core.ImageIdentifiers;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using Helper = BloodLust.helpers.Helper;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace BloodLust.behaviors
{
    /// <summary>
    /// Campaign behavior whose state is all static, so every instance and every other class that
    /// reads these fields sees the same dictionaries and lists.
    /// </summary>
    public class CommonBehavior : CampaignBehaviorBase
    {
        /// <summary>
        /// Kill record per hero, keyed by Hero.StringId; the set-kill-count dialog and the
        /// reset-free menu code read and write it, and import replaces its contents.
        /// </summary>
        public static Dictionary<string, BloodLustStruct> BloodLustData = new Dictionary<string, BloodLustStruct>();
        /// <summary>
        /// Another kill-record map with the same value type; it is saved, exported and imported
        /// alongside BloodLustData.
        /// </summary>
        public static Dictionary<string, BloodLustStruct> BloodLustEnemySolider = new Dictionary<string, BloodLustStruct>();

        /// <summary>
        /// Third kill-record map, handled the same way as the other two in saving, export and
        /// import.
        /// </summary>
        public static Dictionary<string, BloodLustStruct> BloodLustMainHeroSolider =
            new Dictionary<string, BloodLustStruct>();

        /// <summary>
        /// String ids of heroes that already used the point reset; a hero found here is shown as
        /// unavailable and refused by ResetHeroPoints.
        /// </summary>
        public static List<string> RespeccedHeroIds = new List<string>();
        /// <summary>
        /// Saved with the campaign through SyncData under its own key.
        /// </summary>
        public static List<string> MaleHeroNameList = new List<string>();
        public static List<string> FeMaleHeroNameList = new List<string>();
        
        // 导出数据使用的固定路径（存放在mod自身的数据目录下）
        private static readonly string ExportFilePath = System.IO.Path.Combine(BasePath.Name, "Modules", "Bloodlust", "ModuleData", "KillDataExport.json");

        /// <summary>
        /// Runs both when saving and when loading, so each ref field is written out on save and
        /// replaced by the stored value on load.
        /// </summary>
        public override void SyncData(IDataStore dataStore)
        {
            // Each key string must stay the same, or older saves will no longer load into this
            // field.
            dataStore.SyncData("BloodLustData", ref BloodLustData);
            dataStore.SyncData("BloodLustEnemySolider", ref BloodLustEnemySolider);
            dataStore.SyncData("BloodLustMainHeroSolider", ref BloodLustMainHeroSolider);
            dataStore.SyncData("BloodlustRespeccedHeroIds", ref RespeccedHeroIds);
            dataStore.SyncData("MaleHeroNameList", ref MaleHeroNameList);
            dataStore.SyncData("FeMaleHeroNameList", ref FeMaleHeroNameList);

            // Guarantees a list after loading, so the Contains and Add calls in the reset code
            // always have an object to work on.
            if (RespeccedHeroIds == null)
                RespeccedHeroIds = new List<string>();
        }


        /// <summary>
        /// DailyTickEvent fires once per day, while DailyTickHeroEvent fires once per hero per day,
        /// so the last two listeners run for every hero.
        /// </summary>
        public override void RegisterEvents()
        {
            // Non-serialized listeners are not stored in the save, so they have to be registered
            // again in each session, which this method does.
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, AssignCompanionAttributes);
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, OnSessionLoad);
            CampaignEvents.DailyTickHeroEvent.AddNonSerializedListener(this, MakeHeroStrong);
            CampaignEvents.DailyTickHeroEvent.AddNonSerializedListener(this, AssignAttributePerkToOtherHeroes);
        }

        /// <summary>
        /// Called when a session starts, the point at which menus and dialogs can be added to the
        /// game starter.
        /// </summary>
        private void OnSessionLoad(CampaignGameStarter campaignGameStart)
        {
            AddMenus(campaignGameStart);
            BloodLust.Dialogs.PromotionDialogs.AddDialogs(campaignGameStart);
        }

        /// <summary>
        /// Each option passes isLeave false, a position index within its menu, and isRepeatable
        /// false; the condition delegate decides whether the option is shown.
        /// </summary>
        private void AddMenus(CampaignGameStarter campaignGameStart)
        {
            // 1. 杀戮排行榜
            campaignGameStart.AddGameMenuOption("town", "see_bloodlust_leaderboard", 
                ConfigTextConstants.Leaderboard.ToString(), 
                new GameMenuOption.OnConditionDelegate(BloodlustLeaderBoardCondition), 
                new GameMenuOption.OnConsequenceDelegate(OpenBloodlustRank), 
                false, 3, false);

            // 2. 设置英雄杀人数
            campaignGameStart.AddGameMenuOption("town", "set_bloodlust_killcount", 
                new TextObject("{=!}设置英雄杀人数").ToString(), 
                new GameMenuOption.OnConditionDelegate(BloodlustSetKillCountCondition), 
                new GameMenuOption.OnConsequenceDelegate(OpenSetKillCountInquiry), 
                false, 4, false);

            // 3. 导出杀戮数据
            campaignGameStart.AddGameMenuOption("town", "export_bloodlust_data", 
                new TextObject("{=!}导出杀戮数据").ToString(), 
                new GameMenuOption.OnConditionDelegate(BloodlustExportDataCondition), 
                new GameMenuOption.OnConsequenceDelegate(ExportKillData), 
                false, 5, false); 

            // 4. 导入杀戮数据
            campaignGameStart.AddGameMenuOption("town", "import_bloodlust_data", 
                new TextObject("{=!}导入杀戮数据").ToString(), 
                new GameMenuOption.OnConditionDelegate(BloodlustImportDataCondition), 
                new GameMenuOption.OnConsequenceDelegate(ImportKillData), 
                false, 6, false);

            // 5. 酒馆重置点数
            campaignGameStart.AddGameMenuOption("town_backstreet",
                "bloodlust_reset_hero_points",
                ConfigTextConstants.TavernResetPoints,
                new GameMenuOption.OnConditionDelegate(BloodlustResetHeroPointsCondition),
                new GameMenuOption.OnConsequenceDelegate(OpenResetHeroPointsInquiry),
                false, 1, false);
        }
        
        /// <summary>
        /// Sets the icon type for the option and shows it only when the matching setting is on; the
        /// three conditions after it follow the same pattern.
        /// </summary>
        private static bool BloodlustLeaderBoardCondition(MenuCallbackArgs args)
        {
            args.optionLeaveType = GameMenuOption.LeaveType.Leaderboard; 
            return BloodLustSettings.Instance.EnableTownMenuLeaderboard;
        }

        private static bool BloodlustSetKillCountCondition(MenuCallbackArgs args)
        {
            args.optionLeaveType = GameMenuOption.LeaveType.Leaderboard;
            return BloodLustSettings.Instance.EnableTownMenuSetKillCount;
        }

        private static bool BloodlustExportDataCondition(MenuCallbackArgs args)
        {
            args.optionLeaveType = GameMenuOption.LeaveType.Leaderboard;
            return BloodLustSettings.Instance.EnableTownMenuExportData;
        }

        private static bool BloodlustImportDataCondition(MenuCallbackArgs args)
        {
            args.optionLeaveType = GameMenuOption.LeaveType.Leaderboard;
            return BloodLustSettings.Instance.EnableTownMenuImportData;
        }

        /// <summary>
        /// The reset option is always shown in the backstreet menu, so whether it can be used is
        /// decided inside the inquiry.
        /// </summary>
        private static bool BloodlustResetHeroPointsCondition(MenuCallbackArgs args)
        {
            args.optionLeaveType = GameMenuOption.LeaveType.Manage;
            return true;
        }

        /// <summary>
        /// Opens the leaderboard view layer; it reads the shared data and does not take the menu
        /// args.
        /// </summary>
        private void OpenBloodlustRank(MenuCallbackArgs args)
        {
            BloodlustLeaderVMLayer.Create();
        }

        // 设置英雄杀人数 - 选择英雄
        private void OpenSetKillCountInquiry(MenuCallbackArgs args)
        {
            // One entry is built per hero in the player's party, each carrying the Hero as its
            // identifier so the selection callback can get it back.
            List<InquiryElement> inquiryElements = new List<InquiryElement>();
            
            // Non-hero troops are skipped because kill records are keyed by hero id.
            foreach (TroopRosterElement item in MobileParty.MainParty.MemberRoster.GetTroopRoster())
            {
                if (item.Character.IsHero)
                {
                    Hero hero = item.Character.HeroObject;
                    if (hero != null)
                    {
                        // Heroes without a record show 0, for example "Name (当前杀敌: 0)".
                        int currentKill = 0;
                        if (BloodLustData.ContainsKey(hero.StringId))
                        {
                            currentKill = BloodLustData[hero.StringId].KillAmount;
                        }
                        
                        string displayName = $"{hero.Name} (当前杀敌: {currentKill})";
                        inquiryElements.Add(new InquiryElement(hero, displayName, new CharacterImageIdentifier(CharacterCode.CreateFrom(hero.CharacterObject))));
                    }
                }
            }

            // Without heroes the inquiry would have nothing to choose from, so the method shows a
            // red message and returns.
            if (inquiryElements.Count == 0)
            {
                InformationManager.DisplayMessage(new InformationMessage("当前部队中没有英雄可以设置！", Colors.Red));
                return;
            }

            // Min and max selection are both 1, so the callback receives exactly one element when
            // confirmed, and the second step runs for that hero.
            MBInformationManager.ShowMultiSelectionInquiry(
                new MultiSelectionInquiryData(
                    new TextObject("{=!}选择需要设置的英雄").ToString(),
                    new TextObject("{=!}请选择你要修改杀人数的英雄：").ToString(),
                    inquiryElements,
                    true,
                    1, 
                    1, // 只能选1个
                    new TextObject("{=!}确定").ToString(),
                    new TextObject("{=!}取消").ToString(),
                    (List<InquiryElement> selectedElements) =>
                    {
                        if (selectedElements != null && selectedElements.Count > 0)
                        {
                            // The identifier was the Hero object stored when the element was
                            // built; the cast guards against any other type.
                            Hero targetHero = selectedElements[0].Identifier as Hero;
                            if (targetHero != null)
                            {
                                AskForHeroKillCount(targetHero);
                            }
                        }
                    },
                    null),
                true, false);
        }

        // 设置英雄杀人数 - 输入数值
        private void AskForHeroKillCount(Hero hero)
        {
            // Reads the current count for the prompt only; the value saved later comes from the
            // typed text.
            int currentKill = BloodLustData.ContainsKey(hero.StringId) ? BloodLustData[hero.StringId].KillAmount : 0;
            
            InformationManager.ShowTextInquiry(new TextInquiryData(
                new TextObject("{=!}设置杀人数").ToString(),
                new TextObject("{=!}请输入【" + hero.Name?.ToString() + "】想要设定的杀人数\n（当前杀人数：" + currentKill + "）：" ).ToString(),
                true, 
                true, 
                new TextObject("{=!}确定").ToString(),
                new TextObject("{=!}取消").ToString(),
                (string text) =>
                {
                    // Only non-negative integers are accepted: "250" sets the count to 250, while
                    // "-5", "abc" or an empty string show the red error and change nothing.
                    if (int.TryParse(text, out int newKillCount) && newKillCount >= 0)
                    {
                        string heroId = hero.StringId;
                        // Creates an all-zero record first so heroes with no kills yet can also be
                        // given a count.
                        if (!BloodLustData.ContainsKey(heroId))
                        {
                            BloodLustData[heroId] = new BloodLustStruct(0, 0, 0, 0, 0, 0);
                        }
                        
                        // Copy, change, write back: if BloodLustStruct is a value type the indexer
                        // returns a copy, so without the final assignment the new count would be
                        // lost. Only KillAmount changes; the other counters in the record are
                        // kept.
                        BloodLustStruct killStruct = BloodLustData[heroId];
                        killStruct.KillAmount = newKillCount;
                        BloodLustData[heroId] = killStruct;

                        InformationManager.DisplayMessage(new InformationMessage($"成功将英雄【{hero.Name}】的杀人数设置为: {newKillCount}", Colors.Green));
                    }
                    else
                    {
                        InformationManager.DisplayMessage(new InformationMessage("输入的数字无效，请重试！", Colors.Red));
                    }
                }, null), false, false);
        }

        /// <summary>
        /// Lists every living party hero with a HeroDeveloper and enables only those who have
        /// points to refund and have not used the reset yet.
        /// </summary>
        private void OpenResetHeroPointsInquiry(MenuCallbackArgs args)
        {
            var inquiryElements = new List<InquiryElement>();
            var hasResettableHero = false;

            foreach (TroopRosterElement troopRosterElement in MobileParty.MainParty.MemberRoster.GetTroopRoster())
            {
                if (!troopRosterElement.Character.IsHero)
                    continue;

                Hero hero = troopRosterElement.Character.HeroObject;
                if (hero == null || hero.HeroDeveloper == null || !hero.IsAlive)
                    continue;

                // Both totals count every positive attribute value and focus value, not only
                // points spent above a starting level.
                var attributePoints = GetAllocatedAttributePointTotal(hero);
                var focusPoints = GetAllocatedFocusPointTotal(hero);
                var hasRespeccedHero = HasHeroRespecced(hero);
                // Example: attributes 2,3,4,2,2,3 and 6 focus points with no earlier reset give 16
                // + 6 > 0, so the hero can be reset; a hero with a recorded reset is disabled
                // whatever the totals are.
                var canReset = attributePoints + focusPoints > 0 && !hasRespeccedHero;

                // Stays false only if no hero can be reset, which decides whether the inquiry
                // opens at all.
                hasResettableHero |= canReset;

                // The hint explains a disabled entry (already used or nothing to refund) or, for
                // an enabled one, how many points would be returned.
                var hint = hasRespeccedHero
                    ? ConfigTextConstants.TavernResetPointsAlreadyUsedHint
                    : canReset
                        ? BuildResetHeroPointsHint(attributePoints, focusPoints)
                        : ConfigTextConstants.TavernResetPointsUnavailableHint;
                var displayName = $"{hero.Name} ({ConfigTextConstants.TavernResetPoints})";

                // The canReset argument sets whether the entry can be selected, so disabled heroes
                // still appear with their hint.
                inquiryElements.Add(new InquiryElement(
                    hero,
                    displayName,
                    new CharacterImageIdentifier(CharacterCode.CreateFrom(hero.CharacterObject)),
                    canReset,
                    hint));
            }

            // Shows the no-hero message instead of opening a list in which nothing could be
            // picked.
            if (!hasResettableHero)
            {
                InformationManager.DisplayMessage(new InformationMessage(ConfigTextConstants.TavernResetPointsNoHero.ToString(), Colors.Red));
                return;
            }

            MBInformationManager.ShowMultiSelectionInquiry(
                new MultiSelectionInquiryData(
                    ConfigTextConstants.TavernResetPointsTitle,
                    ConfigTextConstants.TavernResetPointsDetail,
                    inquiryElements,
                    true,
                    1,
                    1,
                    ConfigTextConstants.TavernResetPointsConfirm,
                    ConfigTextConstants.TavernResetPointsCancel,
                    selectedElements =>
                    {
                        // Pattern match that gets the chosen Hero, or does nothing if the
                        // selection is empty or null.
                        if (selectedElements?.FirstOrDefault()?.Identifier is Hero hero)
                            ConfirmResetHeroPoints(hero);
                    },
                    null),
                true,
                false);
        }

        /// <summary>
        /// Second step: a yes/no inquiry that names the hero and only calls ResetHeroPoints on yes.
        /// </summary>
        private void ConfirmResetHeroPoints(Hero hero)
        {
            var detail = ConfigTextConstants.TavernResetPointsConfirmDetail;
            // Fills the HERO placeholder in the shared confirm text before it is turned into a
            // string.
            detail.SetTextVariable("HERO", hero.Name);

            InformationManager.ShowInquiry(new InquiryData(
                ConfigTextConstants.TavernResetPoints,
                detail.ToString(),
                true,
                true,
                ConfigTextConstants.TavernResetPointsConfirm,
                ConfigTextConstants.TavernResetPointsCancel,
                () => ResetHeroPoints(hero),
                null,
                string.Empty),
                true,
                false);
        }

        /// <summary>
        /// Last step of the reset. It checks again that the hero has not used the reset, strips all
        /// attribute and focus values, returns them as unspent points and records the hero's id.
        /// </summary>
        private static void ResetHeroPoints(Hero hero)
        {
            if (hero == null || hero.HeroDeveloper == null)
                return;

            // Checked again here, not only in the list, so a hero whose id is already recorded is
            // refused even if this method is reached another way.
            if (HasHeroRespecced(hero))
            {
                var alreadyUsedMessage = ConfigTextConstants.TavernResetPointsAlreadyUsedMessage;
                alreadyUsedMessage.SetTextVariable("HERO", hero.Name);
                InformationManager.DisplayMessage(new InformationMessage(alreadyUsedMessage.ToString(), Colors.Red));
                return;
            }

            // Attributes are removed before focuses; each helper returns how many points it
            // removed.
            var refundedAttributePoints = ResetHeroAttributes(hero);
            var refundedFocusPoints = ResetHeroFocuses(hero);

            // If nothing was removed, the failure message is shown and the id is not recorded, so
            // the hero keeps the right to reset.
            if (refundedAttributePoints <= 0 && refundedFocusPoints <= 0)
            {
                var failedMessage = ConfigTextConstants.TavernResetPointsFailed;
                failedMessage.SetTextVariable("HERO", hero.Name);
                InformationManager.DisplayMessage(new InformationMessage(failedMessage.ToString(), Colors.Red));
                return;
            }

            // Example: 16 attribute points and 6 focus points removed raise the unspent pools by
            // 16 and 6.
            hero.HeroDeveloper.UnspentAttributePoints += refundedAttributePoints;
            hero.HeroDeveloper.UnspentFocusPoints += refundedFocusPoints;
            if (RespeccedHeroIds == null)
                RespeccedHeroIds = new List<string>();
            // Recording the id after a successful refund is what makes the reset once per hero;
            // the list is saved through SyncData.
            RespeccedHeroIds.Add(hero.StringId);

            var successMessage = ConfigTextConstants.TavernResetPointsSuccess;
            successMessage.SetTextVariable("HERO", hero.Name);
            successMessage.SetTextVariable("ATTRIBUTES", refundedAttributePoints);
            successMessage.SetTextVariable("FOCUSES", refundedFocusPoints);

            InformationManager.DisplayMessage(new InformationMessage(successMessage.ToString(), Colors.Green));
        }

        /// <summary>
        /// Removes each attribute's full current value and returns the total; attributes at 0 or
        /// below are skipped, so the sum counts only positive values, as the preview total does.
        /// </summary>
        private static int ResetHeroAttributes(Hero hero)
        {
            var refundedPoints = 0;

            foreach (CharacterAttribute attribute in Attributes.All)
            {
                var value = hero.GetAttributeValue(attribute);
                if (value <= 0)
                {
                    continue;
                }

                hero.HeroDeveloper.RemoveAttribute(attribute, value);
                refundedPoints += value;
            }

            return refundedPoints;
        }

        /// <summary>
        /// Same pattern for focus points across every skill, using the hero developer's focus
        /// values.
        /// </summary>
        private static int ResetHeroFocuses(Hero hero)
        {
            var refundedPoints = 0;

            foreach (SkillObject skill in Skills.All)
            {
                var value = hero.HeroDeveloper.GetFocus(skill);
                if (value <= 0)
                {
                    continue;
                }

                hero.HeroDeveloper.RemoveFocus(skill, value);
                refundedPoints += value;
            }

            return refundedPoints;
        }

        /// <summary>
        /// Null-tolerant lookup: a null hero, id or list counts as not reset.
        /// </summary>
        private static bool HasHeroRespecced(Hero hero)
        {
            return hero != null && hero.StringId != null && RespeccedHeroIds != null && RespeccedHeroIds.Contains(hero.StringId);
        }

        /// <summary>
        /// Fills the refund hint's ATTRIBUTES and FOCUSES placeholders with the totals shown in the
        /// list.
        /// </summary>
        private static string BuildResetHeroPointsHint(int attributes, int focuses)
        {
            var hint = ConfigTextConstants.TavernResetPointsRefundHint;
            hint.SetTextVariable("ATTRIBUTES", attributes);
            hint.SetTextVariable("FOCUSES", focuses);
            return hint.ToString();
        }

        /// <summary>
        /// Sum of positive attribute values, the same amount ResetHeroAttributes would remove.
        /// </summary>
        private static int GetAllocatedAttributePointTotal(Hero hero)
        {
            return Attributes.All.Sum(attribute => Math.Max(0, hero.GetAttributeValue(attribute)));
        }

        /// <summary>
        /// Sum of positive focus values over all skills, the same amount ResetHeroFocuses would
        /// remove.
        /// </summary>
        private static int GetAllocatedFocusPointTotal(Hero hero)
        {
            return Skills.All.Sum(skill => Math.Max(0, hero.HeroDeveloper.GetFocus(skill)));
        }

        // 导出数据到固定位置
        private void ExportKillData(MenuCallbackArgs args)
        {
            try
            {
                // The model holds the three live dictionaries, so the file shows their contents at
                // the moment of export.
                BloodLustExportDataModel exportData = new BloodLustExportDataModel
                {
                    BloodLustData = BloodLustData,
                    BloodLustEnemySolider = BloodLustEnemySolider,
                    BloodLustMainHeroSolider = BloodLustMainHeroSolider
                };

                // Indented JSON; each dictionary becomes an object whose property names are the
                // dictionary keys.
                string jsonContent = Newtonsoft.Json.JsonConvert.SerializeObject(exportData, Newtonsoft.Json.Formatting.Indented);

                // Creates the ModuleData folder if needed so WriteAllText does not fail on a
                // missing directory.
                string folderPath = System.IO.Path.GetDirectoryName(ExportFilePath);
                if (!System.IO.Directory.Exists(folderPath))
                {
                    System.IO.Directory.CreateDirectory(folderPath);
                }

                // Overwrites any earlier export at the same fixed path.
                System.IO.File.WriteAllText(ExportFilePath, jsonContent);
                
                InformationManager.DisplayMessage(new InformationMessage($"数据已成功导出至:\n{ExportFilePath}", Colors.Green));
            }
            catch (Exception ex)
            {
                // Any I/O or serialization error is logged and shown in red; the dictionaries are
                // not changed by export.
                Log.ErrorMessage("Export failed: " + ex.Message);
                InformationManager.DisplayMessage(new InformationMessage("数据导出失败: " + ex.Message, Colors.Red));
            }
        }

        // 从固定位置导入数据
        private void ImportKillData(MenuCallbackArgs args)
        {
            try
            {
                // Import reads only the fixed path that export writes to, so with no earlier
                // export there is nothing to load.
                if (!System.IO.File.Exists(ExportFilePath))
                {
                    InformationManager.DisplayMessage(new InformationMessage("未找到导出的数据文件，请先导出数据！", Colors.Red));
                    return;
                }

                string jsonContent = System.IO.File.ReadAllText(ExportFilePath);
                
                // Invalid JSON throws here and is reported through the catch below before any
                // dictionary is touched.
                var jsonObj = Newtonsoft.Json.Linq.JObject.Parse(jsonContent);

                // Each section is optional; a missing section leaves the matching dictionary as it
                // is.
                if (jsonObj["BloodLustData"] != null)
                {
                    ParseAndAssignDict(BloodLustData, jsonObj["BloodLustData"] as Newtonsoft.Json.Linq.JObject);
                }
                if (jsonObj["BloodLustEnemySolider"] != null)
                {
                    ParseAndAssignDict(BloodLustEnemySolider, jsonObj["BloodLustEnemySolider"] as Newtonsoft.Json.Linq.JObject);
                }
                if (jsonObj["BloodLustMainHeroSolider"] != null)
                {
                    ParseAndAssignDict(BloodLustMainHeroSolider, jsonObj["BloodLustMainHeroSolider"] as Newtonsoft.Json.Linq.JObject);
                }

                InformationManager.DisplayMessage(new InformationMessage("杀戮数据导入成功！", Colors.Green));
            }
            catch (Exception ex)
            {
                Log.ErrorMessage("Import failed: " + ex.Message);
                InformationManager.DisplayMessage(new InformationMessage("数据导入失败: " + ex.Message, Colors.Red));
            }
        }

        /// <summary>
        /// Replaces the target dictionary's contents with the entries in sourceObj, reading the six
        /// counters by property name.
        /// </summary>
        private void ParseAndAssignDict(Dictionary<string, BloodLustStruct> targetDict, Newtonsoft.Json.Linq.JObject sourceObj)
        {
            // A section that is not a JSON object arrives as null through the 'as' cast, and the
            // dictionary is then left unchanged.
            if (sourceObj == null) return;
            
            // Import replaces, not merges: heroes absent from the file lose their entries. If
            // Value<int>() throws later, the dictionary keeps only the entries read before the
            // error.
            targetDict.Clear();
            foreach (var prop in sourceObj.Properties())
            {
                string key = prop.Name;
                var structObj = prop.Value as Newtonsoft.Json.Linq.JObject;
                // Entries whose value is not an object are skipped.
                if (structObj != null)
                {
                    // Counters missing from the JSON keep the values set by this all-zero
                    // constructor call.
                    BloodLustStruct tempStruct = new BloodLustStruct(0, 0, 0, 0, 0, 0);
                    if (structObj["KillAmount"] != null) tempStruct.KillAmount = structObj["KillAmount"].Value<int>();
                    if (structObj["ThrowingKillAmount"] != null) tempStruct.ThrowingKillAmount = structObj["ThrowingKillAmount"].Value<int>();
                    if (structObj["ArrowKillAmount"] != null) tempStruct.ArrowKillAmount = structObj["ArrowKillAmount"].Value<int>();
                    if (structObj["BoltKillAmount"] != null) tempStruct.BoltKillAmount = structObj["BoltKillAmount"].Value<int>();
                    if (structObj["MountKillAmount"] != null) tempStruct.MountKillAmount = structObj["MountKillAmount"].Value<int>();
                    if (structObj["KilledAmount"] != null) tempStruct.KilledAmount = structObj["KilledAmount"].Value<int>();

                    targetDict[key] = tempStruct;
                }
            }
        }

        /// <summary>
        /// Daily routine for the player and the player's companions and clan members, using the
        /// auto-allocate and perk settings.
        /// </summary>
        void AssignCompanionAttributes()
        {
            var settings = BloodLustSettings.Instance;
            bool enableAutoAlloc = settings.EnableAutoAllocate;
            bool enableTwoPerk = settings.EnableTwoPerk;

            // Nothing to do when both features are off.
            if (!enableAutoAlloc && !enableTwoPerk) return;

            // The setting is a percentage; for example 50 becomes 0.5 before being passed on.
            float rate = settings.AutoAllocateRate / 100f;

            try
            {
                // The main hero gets points only when AutoAllocatePlayer is on, but perks, just
                // below, do not depend on that setting.
                if (settings.AutoAllocatePlayer && enableAutoAlloc && 
                    (settings.AutoAllocateAttribute || settings.AutoAllocateFocus))
                {
                    CharacterHelper.AssignAttributesAndSkills(Hero.MainHero, rate, 
                        settings.AutoAllocateAttribute, settings.AutoAllocateFocus);
                }

                if (enableTwoPerk)
                {
                    CharacterHelper.AssignPerks(Hero.MainHero, enableTwoPerk);
                }
                // Party companions plus living clan members other than the player; Distinct
                // removes a companion who appears in both sources.
                var otherHeroes = Hero.MainHero.CompanionsInParty.Concat(
                    Hero.MainHero.Clan.Heroes.Where(h => h.IsAlive && h != Hero.MainHero))
                                    .Distinct();

                foreach (var hero in otherHeroes)
                {
                    // The same attribute, focus and perk rules apply to each of these heroes as to
                    // the player.
                    if (enableAutoAlloc && (settings.AutoAllocateAttribute || settings.AutoAllocateFocus))
                    {
                        CharacterHelper.AssignAttributesAndSkills(hero, rate, 
                            settings.AutoAllocateAttribute, settings.AutoAllocateFocus);
                    }

                    if (enableTwoPerk)
                    {
                        CharacterHelper.AssignPerks(hero, enableTwoPerk);
                    }
                }
            }
            catch (Exception ex)
            {
                // One try covers the whole routine, so an exception on one hero skips every hero
                // after it for that day.
                Log.ErrorMessage(ErrorTextConstants.AttributeErrorMessage + ex.Message);
            }
        }

        /// <summary>
        /// Runs once per hero per day. When the setting is on, an enemy hero whose kill count is
        /// below the player's is raised to the player's count.
        /// </summary>
        void MakeHeroStrong(Hero hero)
        {
            if (!BloodLustSettings.Instance.EnemyHeroStrong || hero == null || !hero.IsAlive || hero.MapFaction == null)
                return;

            // Only factions at war with the player's faction are affected.
            if (hero.MapFaction.IsAtWarWith(Hero.MainHero.MapFaction))
            {
                int enemyKillCount = MissionHelper.GetKillCountForHero(hero);
                int playerKillCount = MissionHelper.GetKillCountForHero(Hero.MainHero);

                // Example: player 120 kills and enemy 40, so the enemy is set to 120; an enemy at
                // 150 is left unchanged.
                if (playerKillCount > enemyKillCount)
                    MissionHelper.SetKillCount(hero, playerKillCount, 0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Per-hero daily allocation for heroes other than the player's clan companions, who are
        /// left out by the check below.
        /// </summary>
        void AssignAttributePerkToOtherHeroes(Hero hero)
        {
            if (hero == null || !hero.IsAlive) return;
            var settings = BloodLustSettings.Instance;

            if (Helper.IsPlayerClanCompanion(hero)) return;

            bool enableAutoAlloc = settings.EnableAutoAllocate;
            bool enableTwoPerk = settings.EnableTwoPerk;

            // Points are given only to heroes that Helper.IsApplicableHero accepts, using the same
            // percentage conversion as the clan routine.
            if (enableAutoAlloc && Helper.IsApplicableHero(hero) && 
                (settings.AutoAllocateAttribute || settings.AutoAllocateFocus))
            {
                float rate = settings.AutoAllocateRate / 100f;
                CharacterHelper.AssignAttributesAndSkills(hero, rate, 
                    settings.AutoAllocateAttribute, settings.AutoAllocateFocus);
            }

            // Perks are assigned whenever the setting is on, without the IsApplicableHero check
            // used for points.
            if (enableTwoPerk)
            {
                CharacterHelper.AssignPerks(hero, enableTwoPerk);
            }
        }
    }
}
