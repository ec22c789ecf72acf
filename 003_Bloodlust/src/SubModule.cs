/*
 * Mod entry point for the game's module system. Loading sets up the Harmony instance and the UI
 * extender. Starting a campaign applies all Harmony patches once and registers the campaign
 * behavior, events and replacement game models. Each non-civilian mission gets the mod's mission
 * logics and promotion view, and the settings objects are initialized before the first module
 * screen appears.
 */
using BloodLust;
using BloodLust.behaviors;
using BloodLust.events;
using BloodLust.mcm;
using BloodLust.MissionLogics;
using BloodLust.views;
using Bannerlord.UIExtenderEx;
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.Core;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.ComponentInterfaces;
using TaleWorlds.MountAndBlade.View;
using BloodLust.constants;
using BloodLust.helpers;
using BloodLust.models;

namespace Bloodlust
{
    public partial class SubModule : MBSubModuleBase
    {
        /// <summary>
        /// 标记 Harmony Patch 是否已执行（只执行一次）
        /// </summary>
        private bool _hasPatched = false;
        private readonly UIExtender _extender = new UIExtender("Bloodlust");
        private Harmony _harmony;

        protected override void OnSubModuleLoad()
        {
            base.OnSubModuleLoad();

            // The Harmony id only names the patch owner; nothing is patched until OnGameStart
            // calls PatchAll.
            _harmony = new Harmony("lanvoNia.Bloodlust");
            _extender.Register(typeof(SubModule).Assembly);
            _extender.Enable();
        }

        protected override void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
            base.OnGameStart(game, gameStarterObject);

            // Custom battles and other non-campaign games return here, so this method applies
            // patches only once a campaign starts.
            if (!(game.GameType is Campaign))
                return;

            // 仅第一次执行 Patch
            if (!_hasPatched)
            {
                // The flag is an instance field set before PatchAll, so starting a second campaign
                // in the same session does not apply the same patches again.
                _hasPatched = true;
                _harmony.PatchAll();
            }

            // The cast yields null for a starter that is not a CampaignGameStarter; AddBehaviors
            // and AddEvents check for that and do nothing.
            AddBehaviors(gameStarterObject as CampaignGameStarter);
            AddEvents(gameStarterObject as CampaignGameStarter);
            AddModels(gameStarterObject as CampaignGameStarter);
        }

        public override void OnNewGameCreated(Game game, object initializerObject)
        {
            // 每次创建新存档 → 确保战斗杀敌计数被清空
            MissionHelper.InitKillCount();
        }

        private void AddModels(IGameStarter gameStarterObject)
        {
            // The first sixteen models go through the AddModel helper with the base model type
            // they are meant to replace; the six settlement models below are handed straight to
            // the starter.
            AddModel<Bloodlust.Models.BloodlustDevelopmentModel, CharacterDevelopmentModel>(gameStarterObject);
            AddModel<BloodlustPartySizeLimitModel, PartySizeLimitModel>(gameStarterObject);
            AddModel<BloodlustCharacterStatsModel, CharacterStatsModel>(gameStarterObject);
            AddModel<BloodlustClanTierModel, ClanTierModel>(gameStarterObject);
            AddModel<BloodlustInventoryCapacityModel, InventoryCapacityModel>(gameStarterObject);
            AddModel<BloodlustPrisonerRecruitmentCalculationModel, PrisonerRecruitmentCalculationModel>(gameStarterObject);
            AddModel<BloodlustMapVisibilityModel, MapVisibilityModel>(gameStarterObject);
            AddModel<BloodlustAgentStatCalculateModel, AgentStatCalculateModel>(gameStarterObject);
            AddModel<BloodlustBattleMoraleModel, BattleMoraleModel>(gameStarterObject);
            AddModel<BloodlustAgentApplyDamageModel, AgentApplyDamageModel>(gameStarterObject);
            AddModel<BloodlustStrikeMagnitudeModel, StrikeMagnitudeCalculationModel>(gameStarterObject);
            AddModel<BloodlustSiegeEventModel, SiegeEventModel>(gameStarterObject);
            AddModel<Bloodlust.Models.BloodlustPartyMoraleModel, PartyMoraleModel>(gameStarterObject);
            AddModel<Bloodlust.Models.BloodlustPartySpeedCalculatingModel, PartySpeedModel>(gameStarterObject);
            AddModel<Bloodlust.Models.BloodlustPartyHealingModel, PartyHealingModel>(gameStarterObject);
            AddModel<Bloodlust.Models.BloodlustWorkShopModel, WorkshopModel>(gameStarterObject);
            gameStarterObject.AddModel(new Bloodlust.Models.BloodlustSettlementSecurityModel());
            gameStarterObject.AddModel(new Bloodlust.Models.BloodlustSettlementProsperityModel());
            gameStarterObject.AddModel(new Bloodlust.Models.BloodlustSettlementFoodModel());
            gameStarterObject.AddModel(new Bloodlust.Models.BloodlustSettlementGarrisonModel());
            gameStarterObject.AddModel(new Bloodlust.Models.BloodlustSettlementLoyaltyModel());
            gameStarterObject.AddModel(new Bloodlust.Models.BloodlustSettlementMilitiaModel());
        }

        public override void OnMissionBehaviorInitialize(Mission mission)
        {
            base.OnMissionBehaviorInitialize(mission);

            // Civilian visit missions get none of the mod's logics, so SimpleAgentOriginPatch
            // finds no CloneMissionLogic there and lets SetKilled run.
            if (MissionHelper.IsCivilianVisitMission(mission))
            {
                return;
            }

            mission.AddMissionBehavior(new BloodlustMissionLogic());
            mission.AddMissionBehavior(new SwitchCharacterMissionLogic());
            mission.AddMissionBehavior(new CloneMissionLogic());
            mission.AddMissionBehavior(new BloodlustShootMissionLogic());
            mission.AddMissionBehavior(new PromotionMissionLogic());
            mission.AddMissionBehavior(new AutoHealMissionLogic());

            // The promotion selection view is created through ViewCreatorManager for this mission
            // and added alongside the logics as a mission behavior.
            mission.AddMissionBehavior((MissionBehavior)ViewCreatorManager.CreateMissionView<PromotionSelectionMissionView>(false, mission));
        }

        protected override void OnBeforeInitialModuleScreenSetAsRoot()
        {
            base.OnBeforeInitialModuleScreenSetAsRoot();

            // Both settings instances are initialized here, before the main menu; the patches read
            // them through their Instance properties at call time.
            BloodLustSettings.Instance.Settings();
            BloodSoliderSettings.Instance.Settings();
            Log.StartMessage(ConfigTextConstants.ModInfo);
        }

        private void AddBehaviors(CampaignGameStarter gameStarterObject)
        {
            if (gameStarterObject != null)
            {
                gameStarterObject.AddBehavior((CampaignBehaviorBase)new CommonBehavior());
            }
        }

        private void AddEvents(CampaignGameStarter gameStarterObject)
        {
            if (gameStarterObject != null)
            {
                // Only the starter is null-checked; events are registered through the static
                // EventsRegister, so each campaign start calls RegisterAllEvents again.
                EventsRegister.RegisterAllEvents();
            }
        }
    }
}
