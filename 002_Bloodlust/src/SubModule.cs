/*
 * Module entry point that wires the mod into the game lifecycle. Loading creates the Harmony
 * instance and enables the UI extender. The first campaign start applies every attribute patch in
 * the assembly, and each campaign start registers behaviors, events and models. Each mission gets
 * the retreat order patch once patching has happened. Unless a mission is a civilian visit, it
 * also gets the mod's mission logics and the promotion view.
 */
using BloodLust.behaviors;
using BloodLust.constants;
using BloodLust.events;
using BloodLust.helpers;
using Bloodlust.Models;
using BloodLust.models;
using BloodLust.mcm;
using BloodLust.views;
using Bannerlord.UIExtenderEx;
using Bloodlust.Patches;
using HarmonyLib;
using Newtonsoft.Json;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ComponentInterfaces;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.ComponentInterfaces;
using TaleWorlds.MountAndBlade.View;

namespace Bloodlust
{
    public partial class SubModule : MBSubModuleBase
    {
        /// <summary>
        /// Created with the object, then registered against this assembly and enabled during module
        /// load.
        /// </summary>
        private readonly UIExtender _extender = new UIExtender("Bloodlust");

        private Harmony _harmony;

        /// <summary>
        /// Guards PatchAll so that starting another campaign in the same session does not patch the
        /// same methods twice. It also tells OnMissionBehaviorInitialize whether the retreat order
        /// patch may be installed.
        /// </summary>
        private bool _hasPatched;

        protected override void OnSubModuleLoad()
        {
            base.OnSubModuleLoad();

            _harmony = new Harmony("lanvoNia.Bloodlust");

            _extender.Register(typeof(SubModule).Assembly);

            _extender.Enable();
        }

        protected override void OnGameStart(Game game, IGameStarter gameStarterObject)
        {
            base.OnGameStart(game, gameStarterObject);

            // Non-campaign games get no patches, behaviors or models.
            if (game.GameType is not Campaign) return;

            if (!_hasPatched)
            {
                _harmony.PatchAll(typeof(SubModule).Assembly);
                _hasPatched = true;
            }

            // The as-cast yields the campaign starter; AddBehaviors and AddEvents do nothing when
            // it is null.
            AddBehaviors(gameStarterObject as CampaignGameStarter);
            AddEvents(gameStarterObject as CampaignGameStarter);
            AddModels(gameStarterObject as CampaignGameStarter);
        }

        protected override void OnApplicationTick(float dt)
        {
            base.OnApplicationTick(dt);

            // Runs every application frame, inside and outside missions.
            Bloodlust.Feedback.FeedbackController.Tick();
        }

        public override void OnNewGameCreated(Game game, object initializerObject)
        {
            // A newly created game starts with fresh kill counts, which the focus factor bonus
            // reads.
            MissionHelper.InitKillCount();
        }

        private void AddModels(IGameStarter gameStarterObject)
        {
            // 1. 成长与消耗
            AddModel<BloodlustDevelopmentModel, CharacterDevelopmentModel>(gameStarterObject);
            AddModel<BloodlustPartySizeLimitModel, PartySizeLimitModel>(gameStarterObject);
            AddModel<BloodlustCharacterStatsModel, CharacterStatsModel>(gameStarterObject);
            AddModel<BloodlustClanTierModel, ClanTierModel>(gameStarterObject);
            AddModel<BloodlustInventoryCapacityModel, InventoryCapacityModel>(gameStarterObject);
            AddModel<BloodlustPrisonerRecruitmentCalculationModel, PrisonerRecruitmentCalculationModel>(gameStarterObject);

            // 2. 战斗相关
            AddModel<BloodlustMapVisibilityModel, MapVisibilityModel>(gameStarterObject);
            AddModel<BloodlustAgentStatCalculateModel, AgentStatCalculateModel>(gameStarterObject);
            AddModel<BloodlustBattleMoraleModel, BattleMoraleModel>(gameStarterObject);
            AddModel<BloodlustAgentApplyDamageModel, AgentApplyDamageModel>(gameStarterObject);
            AddModel<BloodlustStrikeMagnitudeModel, StrikeMagnitudeCalculationModel>(gameStarterObject);
            AddModel<BloodlustSiegeEventModel, SiegeEventModel>(gameStarterObject);

            // 3. 队伍相关
            AddModel<BloodlustPartyMoraleModel, PartyMoraleModel>(gameStarterObject);
            AddModel<BloodlustPartySpeedCalculatingModel, PartySpeedModel>(gameStarterObject);
            AddModel<BloodlustPartyHealingModel, PartyHealingModel>(gameStarterObject);

            // 4. 领地相关
            AddModel<BloodlustWorkShopModel, WorkshopModel>(gameStarterObject);
            AddModel<BloodlustBuildingConstructionModel, BuildingConstructionModel>(gameStarterObject);
            AddModel<BloodlustSettlementTaxModel, SettlementTaxModel>(gameStarterObject);

            // 5. 城镇相关
            gameStarterObject.AddModel(new BloodlustSettlementSecurityModel());
            gameStarterObject.AddModel(new BloodlustSettlementProsperityModel());
            gameStarterObject.AddModel(new BloodlustSettlementFoodModel());
            gameStarterObject.AddModel(new BloodlustSettlementGarrisonModel());
            gameStarterObject.AddModel(new BloodlustSettlementLoyaltyModel());
            gameStarterObject.AddModel(new BloodlustSettlementMilitiaModel());
        }

        public override void OnMissionBehaviorInitialize(Mission mission)
        {
            base.OnMissionBehaviorInitialize(mission);

            // This runs before the civilian check, so civilian missions also get the retreat order
            // patch once patching has happened.
            if (_hasPatched)
                NoRetreatPatch.ApplyMissionPatches(_harmony, mission);

            // Civilian visits stop here and get none of the mod's mission behaviors.
            if (MissionHelper.IsCivilianVisitMission(mission))
            {
                return;
            }

            mission.AddMissionBehavior(new BloodlustMissionLogic());
            mission.AddMissionBehavior(new SwitchCharacterMissionLogic());
            mission.AddMissionBehavior(new BloodLust.MissionLogics.CloneMissionLogic());

            mission.AddMissionBehavior(new BloodlustShootMissionLogic());
            mission.AddMissionBehavior(new PromotionMissionLogic());
            mission.AddMissionBehavior(new AutoHealMissionLogic());
            // The promotion view is created for this mission and added last, after the logics.
            mission.AddMissionBehavior(ViewCreatorManager.CreateMissionView<PromotionSelectionMissionView>(false, mission));
        }

        protected override void OnBeforeInitialModuleScreenSetAsRoot()
        {
            base.OnBeforeInitialModuleScreenSetAsRoot();

            // Both settings objects are initialized before the initial module screen is shown.
            BloodLustSettings.Instance.Settings();
            BloodSoliderSettings.Instance.Settings();
            Log.StartMessage(ConfigTextConstants.ModInfo);
        }

        private void AddBehaviors(CampaignGameStarter gameStarterObject)
        {
            if (gameStarterObject != null)
            {
                gameStarterObject.AddBehavior(new CommonBehavior());
                gameStarterObject.AddBehavior(new StartingPointsBehavior());
                gameStarterObject.AddBehavior(new PrisonerLaborBehavior());
            }
        }

        private void AddEvents(CampaignGameStarter gameStarterObject)
        {
            if (gameStarterObject != null)
            {
                // Runs on every campaign start, not just the first.
                EventsRegister.RegisterAllEvents();
            }
        }
    }
}
