/*
 * Adds kill-count tracking and hero development features to a campaign: it keeps per-hero kill
 * records, adds town menu options to view, edit, export and import them, and offers a one-time
 * refund of a hero's attribute and focus points from the backstreet menu. The static dictionaries
 * and lists hold all shared state; SyncData saves and loads them with the game, and every menu
 * action reads or rewrites them directly. Daily ticks hand out attribute, focus and perk
 * allocations to the main hero, companions and other heroes, and raise enemy heroes' kill counts
 * to the player's.
 */
using BloodLust.Dialogs;
using BloodLust.helpers;
using BloodLust.mcm;
using BloodLust.views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Actions;
using TaleWorlds.CampaignSystem.Extensions;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.CampaignSystem.MapEvents;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Roster;
using TaleWorlds.Core;
using TaleWorlds.Core.ImageIdentifiers;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

// ReSharper disable All

namespace BloodLust.behaviors
{
    /// <summary>
    /// Campaign behavior whose state lives in static members, so every instance and every caller in
    /// the mod works on one shared copy of the kill data and reset records.
    /// </summary>
    public class CommonBehavior : CampaignBehaviorBase
    {

        /// <summary>
        /// Kill records keyed by hero StringId; a hero with no entry is treated as having zero
        /// kills by the menu code below.
        /// </summary>
        public static Dictionary<String, BloodLustStruct> BloodLustData = new Dictionary<String, BloodLustStruct>();

        /// <summary>
        /// Keyed by string and handled exactly like BloodLustData: saved with the game, written out
        /// by ExportKillData and replaced by ImportKillData.
        /// </summary>
        public static Dictionary<String, BloodLustStruct> BloodLustEnemySolider = new Dictionary<String, BloodLustStruct>();

        public static Dictionary<String, BloodLustStruct> BloodLustMainHeroSolider = new Dictionary<String, BloodLustStruct>();

        /// <summary>
        /// StringIds of heroes who have already used the point reset; HasHeroRespecced checks it so
        /// each hero gets the reset only once.
        /// </summary>
        public static List<String> RespeccedHeroIds = new List<String>();

        /// <summary>
        /// Saved and loaded by SyncData; nothing else in this file reads or changes it.
        /// </summary>
        public static List<String> MaleHeroNameList = new List<String>();

        public static List<String> FeMaleHeroNameList = new List<String>();

        /// <summary>
        /// Export and import share this one path under the game's Modules folder, so each export
        /// overwrites the last file and import always reads the most recent export.
        /// </summary>
        private static readonly string ExportFilePath = Path.Combine(
            BasePath.Name,
            "Modules",
            "Bloodlust",
            "ModuleData",
            "KillDataExport.json"
        );


        /// <summary>
        /// Called by the campaign both when saving and when loading; the ref arguments let a load
        /// replace the static collections with the stored ones.
        /// </summary>
        public override void SyncData(IDataStore dataStore)
        {
            dataStore.SyncData("BloodLustData", ref BloodLustData);
            dataStore.SyncData("BloodLustEnemySolider", ref BloodLustEnemySolider);
            dataStore.SyncData("BloodLustMainHeroSolider", ref BloodLustMainHeroSolider);
            dataStore.SyncData("BloodlustRespeccedHeroIds", ref RespeccedHeroIds);
            dataStore.SyncData("MaleHeroNameList", ref MaleHeroNameList);
            dataStore.SyncData("FeMaleHeroNameList", ref FeMaleHeroNameList);

            // The respec list is the only collection re-created here if it comes back null, so the
            // reset code can add to it without a separate null check on every path.
            if (RespeccedHeroIds == null)
            {
                RespeccedHeroIds = new List<String>();
            }
        }
        /// <summary>
        /// Listeners are non-serialized, so they are not kept in the save and are added again each
        /// time the behavior registers.
        /// </summary>
        public override void RegisterEvents()
        {
            CampaignEvents.DailyTickEvent.AddNonSerializedListener(this, AssignCompanionAttributes);
            CampaignEvents.OnSessionLaunchedEvent.AddNonSerializedListener(this, OnSessionLoad);

            // DailyTickHeroEvent fires once per hero per day, so MakeHeroStrong and
            // AssignAttributePerkToOtherHeroes each see every hero daily, while
            // AssignCompanionAttributes runs once a day for the whole party.
            CampaignEvents.DailyTickHeroEvent.AddNonSerializedListener(this, MakeHeroStrong);

            CampaignEvents.DailyTickHeroEvent.AddNonSerializedListener(this, AssignAttributePerkToOtherHeroes);
        }

        private void OnSessionLoad(CampaignGameStarter campaignGameStart)
        {
            // Menus and dialogs are added at session launch, once the game starter is available to
            // register them.
            AddMenus(campaignGameStart);

            PromotionDialogs.AddDialogs(campaignGameStart);
        }

        /// <summary>
        /// The last argument of each option is its position in the menu, placing the four town
        /// options at 3 to 6 and the reset option first in the backstreet menu.
        /// </summary>
        private void AddMenus(CampaignGameStarter campaignGameStart)
        {
            campaignGameStart.AddGameMenuOption(
                "town",
                "see_bloodlust_leaderboard",
                BloodLust.constants.ConfigTextConstants.Leaderboard,
                BloodlustLeaderBoardCondition,
                OpenBloodlustRank, false, 3);


            campaignGameStart.AddGameMenuOption(
                "town",
                "set_bloodlust_killcount",
                new TextObject("{=bl_set_hero_kill_count}Set Hero Kill Count").ToString(),
                BloodlustSetKillCountCondition,
                OpenSetKillCountInquiry,
                false,
                4);

            campaignGameStart.AddGameMenuOption(
                "town",
                "export_bloodlust_data",
                new TextObject("{=bl_export_kill_data}Export Kill Data").ToString(),
                BloodlustExportDataCondition,
                ExportKillData,
                false,
                5);

            campaignGameStart.AddGameMenuOption(
                "town",
                "import_bloodlust_data",
                new TextObject("{=bl_import_kill_data}Import Kill Data").ToString(),
                BloodlustImportDataCondition,
                ImportKillData,
                false,
                6);

            campaignGameStart.AddGameMenuOption(
                "town_backstreet",
                "bloodlust_reset_hero_points",
                BloodLust.constants.ConfigTextConstants.TavernResetPoints,
                BloodlustResetHeroPointsCondition,
                OpenResetHeroPointsInquiry,
                false,
                1);
        }

        /// <summary>
        /// The condition runs whenever the menu option is evaluated, so changing the setting shows
        /// or hides the option without registering it again.
        /// </summary>
        private static bool BloodlustLeaderBoardCondition(MenuCallbackArgs args)
        {
            args.optionLeaveType = GameMenuOption.LeaveType.Leaderboard;

            var settings = BloodLustSettings.Instance;

            return settings.EnableTownMenuLeaderboard;
        }

        private static bool BloodlustSetKillCountCondition(MenuCallbackArgs args)
        {
            args.optionLeaveType = GameMenuOption.LeaveType.Leaderboard;

            var settings = BloodLustSettings.Instance;

            return settings.EnableTownMenuSetKillCount;
        }

        private static bool BloodlustExportDataCondition(MenuCallbackArgs args)
        {
            args.optionLeaveType = GameMenuOption.LeaveType.Leaderboard;

            var settings = BloodLustSettings.Instance;

            return settings.EnableTownMenuExportData;
        }

        private static bool BloodlustImportDataCondition(MenuCallbackArgs args)
        {
            args.optionLeaveType = GameMenuOption.LeaveType.Leaderboard;

            var settings = BloodLustSettings.Instance;

            return settings.EnableTownMenuImportData;
        }

        /// <summary>
        /// Unlike the other options, the reset option has no setting and is always shown;
        /// eligibility is checked once it is opened.
        /// </summary>
        private static bool BloodlustResetHeroPointsCondition(MenuCallbackArgs args)
        {
            args.optionLeaveType = GameMenuOption.LeaveType.Manage;
            return true;
        }

        private void OpenBloodlustRank(MenuCallbackArgs args)
        {
            BloodlustLeaderVMLayer.Create();
        }

        /// <summary>
        /// Lists every hero in the main party roster with their current kill count, then passes the
        /// single chosen hero to AskForHeroKillCount.
        /// </summary>
        private void OpenSetKillCountInquiry(MenuCallbackArgs args)
        {
            List<InquiryElement> inquiryElements = new List<InquiryElement>();

            foreach (TroopRosterElement element in MobileParty.MainParty.MemberRoster.GetTroopRoster())
            {
                if (element.Character.IsHero)
                {
                    Hero hero = element.Character.HeroObject;

                    if (hero != null)
                    {
                        // Heroes without an entry show 0, the same default AskForHeroKillCount
                        // uses.
                        int killCount = 0;
                        if (BloodLustData.ContainsKey(hero.StringId))
                        {
                            killCount = BloodLustData[hero.StringId].KillAmount;
                        }

                        string displayText = new TextObject("{=bl_hero_current_kills}{HERO} (Current kills: {KILLS})").SetTextVariable("HERO", hero.Name).SetTextVariable("KILLS", killCount).ToString();
                        inquiryElements.Add(new InquiryElement(
                            hero,
                            displayText,
                            new CharacterImageIdentifier(CharacterCode.CreateFrom(hero.CharacterObject))));
                    }
                }
            }

            // With no heroes the player gets a message instead of an empty selection dialog.
            if (inquiryElements.Count == 0)
            {
                InformationManager.DisplayMessage(
                    new InformationMessage(new TextObject("{=bl_set_kills_no_hero}No heroes in the current party are available.").ToString(), Colors.Red));
                return;
            }

            MBInformationManager.ShowMultiSelectionInquiry(
                new MultiSelectionInquiryData(
                    new TextObject("{=bl_set_kills_select_title}Select Hero").ToString(),
                    new TextObject("{=bl_set_kills_select_detail}Select the hero whose kill count you want to change.").ToString(),
                    inquiryElements,
                    true,
                    1,
                    1,
                    new TextObject("{=bl_confirm}Confirm").ToString(),
                    new TextObject("{=bl_cancel}Cancel").ToString(),
                    (selectedElements) =>
                    {
                        if (selectedElements != null && selectedElements.Count > 0)
                        {
                            Hero selectedHero = selectedElements[0].Identifier as Hero;
                            if (selectedHero != null)
                            {
                                AskForHeroKillCount(selectedHero);
                            }
                        }
                    },
                    null,
                    ""),
                true);
        }

        /// <summary>
        /// Asks for a new number and writes it only to the KillAmount of the hero's BloodLustData
        /// entry; the other counters stay as they were.
        /// </summary>
        private void AskForHeroKillCount(Hero hero)
        {
            int currentKill = BloodLustData.ContainsKey(hero.StringId) ? BloodLustData[hero.StringId].KillAmount : 0;

            InformationManager.ShowTextInquiry(
                new TextInquiryData(
                    new TextObject("{=bl_set_kills_title}Set Kill Count").ToString(),
                    new TextObject("{=bl_set_kills_detail}Enter the kill count for {HERO}.\nCurrent kill count: {KILLS}").SetTextVariable("HERO", hero.Name).SetTextVariable("KILLS", currentKill).ToString(),
                    true,
                    true,
                    new TextObject("{=bl_confirm}Confirm").ToString(),
                    new TextObject("{=bl_cancel}Cancel").ToString(),
                    (string text) =>
                    {
                        // Accepts only whole numbers of zero or more: "25" sets 25, while "-5" or
                        // "abc" shows the invalid message and the inquiry closes without
                        // reopening.
                        if (int.TryParse(text, out int newKillCount) && newKillCount >= 0)
                        {
                            string heroKey = hero.StringId;
                            // A hero with no record first gets a new entry built with all six
                            // constructor arguments zero, so the entry can then be read back and
                            // updated.
                            if (!BloodLustData.ContainsKey(heroKey))
                            {
                                BloodLustData[heroKey] = new BloodLustStruct(0, 0, 0, 0, 0, 0);
                            }

                            // The entry is read, its KillAmount changed, and then stored again
                            // under the same key, so the dictionary ends up holding the new value.
                            var data = BloodLustData[heroKey];
                            data.KillAmount = newKillCount;
                            BloodLustData[heroKey] = data;

                            InformationManager.DisplayMessage(
                                new InformationMessage(
                                    new TextObject("{=bl_set_kills_success}Set the kill count for {HERO} to {KILLS}.").SetTextVariable("HERO", hero.Name).SetTextVariable("KILLS", newKillCount).ToString(),
                                    Colors.Green));
                        }
                        else
                        {
                            InformationManager.DisplayMessage(
                                new InformationMessage(
                                    new TextObject("{=bl_set_kills_invalid}Invalid number. Please try again.").ToString(),
                                    Colors.Red));
                        }
                    },
                    null,
                    false));
        }

        /// <summary>
        /// Lists every living hero in the main party who has a HeroDeveloper, but only enables
        /// those who have not reset before and have points to refund; the others appear greyed out
        /// with a hint giving the reason.
        /// </summary>
        private void OpenResetHeroPointsInquiry(MenuCallbackArgs args)
        {
            List<InquiryElement> inquiryElements = new List<InquiryElement>();
            bool hasEligibleHero = false;

            foreach (TroopRosterElement element in MobileParty.MainParty.MemberRoster.GetTroopRoster())
            {
                if (!element.Character.IsHero)
                {
                    continue;
                }

                Hero hero = element.Character.HeroObject;
                if (hero == null || hero.HeroDeveloper == null || !hero.IsAlive)
                {
                    continue;
                }

                int allocatedAttributePoints = GetAllocatedAttributePointTotal(hero);
                int allocatedFocusPoints = GetAllocatedFocusPointTotal(hero);
                bool hasRespecced = HasHeroRespecced(hero);
                // A hero can be reset when they have not used the reset yet and their attribute
                // and focus totals are above zero; for example, 18 attribute and 12 focus points
                // make 30, so the hero is enabled.
                bool canReset = !hasRespecced && (allocatedAttributePoints + allocatedFocusPoints) > 0;

                // Remembers whether any listed hero is selectable, because a dialog where every
                // entry is disabled would offer nothing to confirm.
                hasEligibleHero |= canReset;

                // Hint order: a hero who already reset sees the already-used text, an eligible
                // hero sees the refund amounts, and everyone else sees the unavailable text.
                string hint = hasRespecced
                    ? BloodLust.constants.ConfigTextConstants.TavernResetPointsAlreadyUsedHint
                    : canReset
                        ? BuildResetHeroPointsHint(allocatedAttributePoints, allocatedFocusPoints)
                        : BloodLust.constants.ConfigTextConstants.TavernResetPointsUnavailableHint;

                string title = $"{hero.Name} ({BloodLust.constants.ConfigTextConstants.TavernResetPoints})";

                inquiryElements.Add(
                    new InquiryElement(
                        hero,
                        title,
                        new CharacterImageIdentifier(CharacterCode.CreateFrom(hero.CharacterObject)),
                        canReset,
                        hint));
            }

            // Heroes can be listed while none is eligible; in that case only the no-hero message
            // is shown and the dialog is skipped.
            if (!hasEligibleHero)
            {
                InformationManager.DisplayMessage(
                    new InformationMessage(
                        BloodLust.constants.ConfigTextConstants.TavernResetPointsNoHero.ToString(),
                        Colors.Red));
                return;
            }

            MBInformationManager.ShowMultiSelectionInquiry(
                new MultiSelectionInquiryData(
                    BloodLust.constants.ConfigTextConstants.TavernResetPointsTitle,
                    BloodLust.constants.ConfigTextConstants.TavernResetPointsDetail,
                    inquiryElements,
                    true,
                    1,
                    1,
                    BloodLust.constants.ConfigTextConstants.TavernResetPointsConfirm,
                    BloodLust.constants.ConfigTextConstants.TavernResetPointsCancel,
                    selectedElements =>
                    {
                        // Goes ahead only when the first selected element carries a Hero;
                        // cancelling or an empty selection does nothing.
                        if (selectedElements?.FirstOrDefault()?.Identifier is Hero selectedHero)
                        {
                            ConfirmResetHeroPoints(selectedHero);
                        }
                    },
                    null,
                    ""),
                true);
        }

        /// <summary>
        /// Adds a yes/no confirmation step, so the refund happens only in ResetHeroPoints after the
        /// player agrees.
        /// </summary>
        private void ConfirmResetHeroPoints(Hero hero)
        {
            TextObject confirmMessage = BloodLust.constants.ConfigTextConstants.TavernResetPointsConfirmDetail;
            confirmMessage.SetTextVariable("HERO", hero.Name);

            InformationManager.ShowInquiry(
                new InquiryData(
                    BloodLust.constants.ConfigTextConstants.TavernResetPoints,
                    confirmMessage.ToString(),
                    true,
                    true,
                    BloodLust.constants.ConfigTextConstants.TavernResetPointsConfirm,
                    BloodLust.constants.ConfigTextConstants.TavernResetPointsCancel,
                    () => ResetHeroPoints(hero),
                    null),
                true);
        }

        /// <summary>
        /// Repeats the null and once-only checks itself instead of relying on the listing, then
        /// strips all attributes and focuses and returns the removed amounts as unspent points.
        /// </summary>
        private static void ResetHeroPoints(Hero hero)
        {
            if (hero == null || hero.HeroDeveloper == null)
            {
                return;
            }

            // This check also means a hero's StringId is added to RespeccedHeroIds at most once
            // through this method.
            if (HasHeroRespecced(hero))
            {
                TextObject alreadyUsed = BloodLust.constants.ConfigTextConstants.TavernResetPointsAlreadyUsedMessage;
                alreadyUsed.SetTextVariable("HERO", hero.Name);
                InformationManager.DisplayMessage(new InformationMessage(alreadyUsed.ToString(), Colors.Red));
                return;
            }

            int refundedAttributePoints = ResetHeroAttributes(hero);
            int refundedFocusPoints = ResetHeroFocuses(hero);

            // When nothing was removed, the hero is not marked as reset, so they can still use the
            // reset later.
            if (refundedAttributePoints <= 0 && refundedFocusPoints <= 0)
            {
                TextObject failed = BloodLust.constants.ConfigTextConstants.TavernResetPointsFailed;
                failed.SetTextVariable("HERO", hero.Name);
                InformationManager.DisplayMessage(new InformationMessage(failed.ToString(), Colors.Red));
                return;
            }

            // The refund equals what was removed; for example, attributes of 3, 4, 2, 5, 2 and 3
            // give back 19 unspent attribute points.
            hero.HeroDeveloper.UnspentAttributePoints += refundedAttributePoints;
            hero.HeroDeveloper.UnspentFocusPoints += refundedFocusPoints;

            if (RespeccedHeroIds == null)
            {
                RespeccedHeroIds = new List<string>();
            }

            // Recording the hero here lets SyncData save the once-only rule with the game.
            RespeccedHeroIds.Add(hero.StringId);

            TextObject success = BloodLust.constants.ConfigTextConstants.TavernResetPointsSuccess;
            success.SetTextVariable("HERO", hero.Name);
            success.SetTextVariable("ATTRIBUTES", refundedAttributePoints);
            success.SetTextVariable("FOCUSES", refundedFocusPoints);
            InformationManager.DisplayMessage(new InformationMessage(success.ToString(), Colors.Green));
        }

        /// <summary>
        /// Removes each attribute's entire current value, not an amount above some starting level,
        /// and adds every removed amount to the refund total.
        /// </summary>
        private static int ResetHeroAttributes(Hero hero)
        {
            int refundedPoints = 0;

            foreach (CharacterAttribute attribute in Attributes.All)
            {
                int currentValue = hero.GetAttributeValue(attribute);
                if (currentValue > 0)
                {
                    hero.HeroDeveloper.RemoveAttribute(attribute, currentValue);
                    refundedPoints += currentValue;
                }
            }

            return refundedPoints;
        }

        /// <summary>
        /// Works the same way as ResetHeroAttributes, but over every skill's focus points.
        /// </summary>
        private static int ResetHeroFocuses(Hero hero)
        {
            int refundedPoints = 0;

            foreach (SkillObject skill in Skills.All)
            {
                int currentFocus = hero.HeroDeveloper.GetFocus(skill);
                if (currentFocus > 0)
                {
                    hero.HeroDeveloper.RemoveFocus(skill, currentFocus);
                    refundedPoints += currentFocus;
                }
            }

            return refundedPoints;
        }

        /// <summary>
        /// Returns false for a null hero, a hero without a StringId or a missing list, so all of
        /// those count as not yet reset.
        /// </summary>
        private static bool HasHeroRespecced(Hero hero)
        {
            return hero?.StringId != null && RespeccedHeroIds != null && RespeccedHeroIds.Contains(hero.StringId);
        }

        private static string BuildResetHeroPointsHint(int attributes, int focuses)
        {
            TextObject hint = BloodLust.constants.ConfigTextConstants.TavernResetPointsRefundHint;
            hint.SetTextVariable("ATTRIBUTES", attributes);
            hint.SetTextVariable("FOCUSES", focuses);
            return hint.ToString();
        }

        /// <summary>
        /// Adds up the same positive per-attribute values that ResetHeroAttributes removes, so the
        /// hint total matches the planned refund.
        /// </summary>
        private static int GetAllocatedAttributePointTotal(Hero hero)
        {
            return Attributes.All.Sum(attribute => Math.Max(0, hero.GetAttributeValue(attribute)));
        }

        private static int GetAllocatedFocusPointTotal(Hero hero)
        {
            return Skills.All.Sum(skill => Math.Max(0, hero.HeroDeveloper.GetFocus(skill)));
        }

        /// <summary>
        /// Only the three kill dictionaries are written as indented JSON; the respec list and the
        /// name lists are left out of the file.
        /// </summary>
        private void ExportKillData(MenuCallbackArgs args)
        {
            try
            {
                var exportData = new BloodLustExportDataModel()
                {
                    BloodLustData = BloodLustData,
                    BloodLustEnemySolider = BloodLustEnemySolider,
                    BloodLustMainHeroSolider = BloodLustMainHeroSolider
                };

                string json = JsonConvert.SerializeObject(exportData, Formatting.Indented);

                // շատ կարևոր՝ ստուգում ենք թղթապանակի գոյությունը
                string directoryName = Path.GetDirectoryName(ExportFilePath);
                // The target folder is created when missing, because File.WriteAllText does not
                // create folders and would throw.
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }

                File.WriteAllText(ExportFilePath, json);

                InformationManager.DisplayMessage(
                    new InformationMessage(
                        new TextObject("{=bl_export_kill_data_success}Data exported to:\n{PATH}").SetTextVariable("PATH", ExportFilePath).ToString(),
                        Colors.Green));
            }
            catch (Exception ex)
            {
                helpers.Log.ErrorMessage($"Export failed: {ex.Message}");

                InformationManager.DisplayMessage(
                    new InformationMessage(
                        new TextObject("{=bl_export_kill_data_failed}Data export failed: {ERROR}").SetTextVariable("ERROR", ex.Message).ToString(),
                        Colors.Red));
            }
        }

        /// <summary>
        /// Reads the exported file and replaces each of the three dictionaries whose section is
        /// present; a missing section leaves that dictionary unchanged.
        /// </summary>
        private void ImportKillData(MenuCallbackArgs args)
        {
            try
            {
                if (!File.Exists(ExportFilePath))
                {
                    InformationManager.DisplayMessage(
                        new InformationMessage(
                            new TextObject("{=bl_import_kill_data_missing}Exported data file not found. Export data first.").ToString(),
                            Colors.Red));
                    return;
                }

                string json = File.ReadAllText(ExportFilePath);
                // JObject.Parse throws on malformed JSON, and the catch below reports that as an
                // import failure.
                JObject root = JObject.Parse(json);

                if (root["BloodLustData"] != null)
                {
                    // The "as JObject" cast gives null for a section that is not a JSON object,
                    // and ParseAndAssignDict then leaves the dictionary as it was.
                    ParseAndAssignDict(BloodLustData, root["BloodLustData"] as JObject);
                }
                if (root["BloodLustEnemySolider"] != null)
                {
                    ParseAndAssignDict(BloodLustEnemySolider, root["BloodLustEnemySolider"] as JObject);
                }
                if (root["BloodLustMainHeroSolider"] != null)
                {
                    ParseAndAssignDict(BloodLustMainHeroSolider, root["BloodLustMainHeroSolider"] as JObject);
                }

                InformationManager.DisplayMessage(
                    new InformationMessage(
                        new TextObject("{=bl_import_kill_data_success}Kill data imported successfully.").ToString(),
                        Colors.Green));
            }
            catch (Exception ex)
            {
                helpers.Log.ErrorMessage($"Import failed: {ex.Message}");

                InformationManager.DisplayMessage(
                    new InformationMessage(
                        new TextObject("{=bl_import_kill_data_failed}Data import failed: {ERROR}").SetTextVariable("ERROR", ex.Message).ToString(),
                        Colors.Red));
            }
        }

        /// <summary>
        /// Clears the target and rebuilds it from the JSON object; each property name becomes a key
        /// and each nested object becomes an entry.
        /// </summary>
        private void ParseAndAssignDict(Dictionary<string, BloodLustStruct> targetDict, JObject sourceObj)
        {
            if (sourceObj == null) return;

            // Clearing happens only after the null check, so a missing or non-object section never
            // empties existing data.
            targetDict.Clear();

            foreach (var prop in sourceObj.Properties())
            {
                string key = prop.Name;
                JObject values = prop.Value as JObject;
                // Properties whose value is not a JSON object are skipped and leave no entry.
                if (values != null)
                {
                    BloodLustStruct data = new BloodLustStruct(0, 0, 0, 0, 0, 0);

                    // Counters missing from an entry stay zero; for example, {"KillAmount": 7}
                    // imports as 7 kills with every other counter at 0.
                    if (values["KillAmount"] != null) data.KillAmount = values["KillAmount"].Value<int>();
                    if (values["ThrowingKillAmount"] != null) data.ThrowingKillAmount = values["ThrowingKillAmount"].Value<int>();
                    if (values["ArrowKillAmount"] != null) data.ArrowKillAmount = values["ArrowKillAmount"].Value<int>();
                    if (values["BoltKillAmount"] != null) data.BoltKillAmount = values["BoltKillAmount"].Value<int>();
                    if (values["MountKillAmount"] != null) data.MountKillAmount = values["MountKillAmount"].Value<int>();
                    if (values["KilledAmount"] != null) data.KilledAmount = values["KilledAmount"].Value<int>();

                    targetDict[key] = data;
                }
            }
        }
        /// <summary>
        /// Runs once a day: it first handles the main hero, then every party companion and every
        /// living clan member other than the main hero, applying auto-allocation and perk
        /// assignment according to the settings.
        /// </summary>
        private void AssignCompanionAttributes()
        {
            var settings = BloodLustSettings.Instance;

            bool autoAllocateEnabled = settings.EnableAutoAllocate;
            bool perkAssignEnabled = settings.EnableTwoPerk;

            // When both features are off, nothing is done for the day.
            if (!autoAllocateEnabled && !perkAssignEnabled){ return;}

            // The setting is a percentage, so a value of 50 is passed on as 0.5.
            float autoAllocateRate = settings.AutoAllocateRate / 100f;

            try
            {
                // Սկզբում MainHero-ին բաժանում կատարում
                if (settings.AutoAllocatePlayer && autoAllocateEnabled)
                {
                    if (settings.AutoAllocateAttribute || settings.AutoAllocateFocus)
                    {
                        CharacterHelper.AssignAttributesAndSkills(
                            Hero.MainHero,
                            autoAllocateRate,
                            settings.AutoAllocateAttribute,
                            settings.AutoAllocateFocus);
                    }
                }
                // Perk assignment for the main hero does not depend on AutoAllocatePlayer; it runs
                // whenever perk assignment is enabled.
                if(perkAssignEnabled)
                {
                    CharacterHelper.AssignPerks(
                        Hero.MainHero,
                        perkAssignEnabled);
                }

                // Ընկերների բաժանում
                IEnumerable<Hero> heroes = Hero.MainHero.CompanionsInParty
                    .Concat(
                        Hero.MainHero.Clan.Heroes
                            .Where(h => h.IsAlive && h != Hero.MainHero))
                    .Distinct();

                // Because the whole loop is inside one try, an exception for one hero skips the
                // remaining heroes until the next day and only logs the error.
                foreach (var hero in heroes)
                {
                    if (autoAllocateEnabled)
                    {
                        if (settings.AutoAllocateAttribute || settings.AutoAllocateFocus)
                        {
                            CharacterHelper.AssignAttributesAndSkills(
                                hero,
                                autoAllocateRate,
                                settings.AutoAllocateAttribute,
                                settings.AutoAllocateFocus);
                        }
                    }

                    if (perkAssignEnabled)
                    {
                        // perkAssignEnabled is always true at this point, since the call is
                        // already inside that check.
                        CharacterHelper.AssignPerks(
                            hero,
                            perkAssignEnabled);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.ErrorMessage(BloodLust.constants.ErrorTextConstants.AttributeErrorMessage + ex.Message);
            }
        }

        /// <summary>
        /// Each day, raises an enemy hero's kill count to the player's count when it is lower, so
        /// heroes at war with the player keep pace with the player's kills.
        /// </summary>
        private void MakeHeroStrong(Hero hero)
        {
            if (!BloodLustSettings.Instance.EnemyHeroStrong)
            {
                return;
            }

            // Heroes that are dead or have no faction are skipped before the war check reads their
            // faction.
            if (hero == null || !hero.IsAlive || hero.MapFaction == null)
            {
                return;
            }

            if (hero.MapFaction.IsAtWarWith(Hero.MainHero.MapFaction))
            {
                int heroKillCount = MissionHelper.GetKillCountForHero(hero);

                int playerKillCount = MissionHelper.GetKillCountForHero(Hero.MainHero);

                // Counts are only ever raised: with a player at 120 and an enemy at 45 the enemy
                // is set to 120, while an enemy at 200 stays at 200.
                if (playerKillCount > heroKillCount)
                {
                    MissionHelper.SetKillCount(hero, playerKillCount);
                }
            }
        }

        /// <summary>
        /// Per-hero daily pass for heroes outside the companion pass; auto-allocation needs
        /// Helper.IsApplicableHero, but perk assignment does not.
        /// </summary>
        private void AssignAttributePerkToOtherHeroes(Hero hero)
        {
            if (hero == null || !hero.IsAlive)
            {
                return;
            }

            var settings = BloodLustSettings.Instance;

            // Player-clan companions already receive distribution from the companion pass, so skip them here
            if (Helper.IsPlayerClanCompanion(hero))
            {
                return;
            }

            bool autoAllocateEnabled = settings.EnableAutoAllocate;
            bool perkAssignEnabled = settings.EnableTwoPerk;

            // This if has no braces, so only the block below depends on it; the perk step after it
            // runs whether or not the hero is applicable.
            if (autoAllocateEnabled && Helper.IsApplicableHero(hero))
                if (settings.AutoAllocateAttribute || settings.AutoAllocateFocus)
                {
                    // Same percentage-to-fraction conversion as in AssignCompanionAttributes, done
                    // only when allocation will actually happen.
                    float autoAllocateRate = settings.AutoAllocateRate / 100f;
                    CharacterHelper.AssignAttributesAndSkills(
                        hero,
                        autoAllocateRate,
                        settings.AutoAllocateAttribute,
                        settings.AutoAllocateFocus);
                }

            if (perkAssignEnabled)
            {
                CharacterHelper.AssignPerks(
                    hero,
                    perkAssignEnabled);
            }
        }
    }
}
