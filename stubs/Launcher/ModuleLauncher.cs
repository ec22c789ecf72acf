// Stand-in for the game host's part of starting a module: reads the module's SubModule.xml, loads
// its DLL and the class it names, runs the lifecycle in the host's order and builds a small world.
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using Bloodlust.Feedback;
using StandIn.Dialogs;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Party;
using TaleWorlds.CampaignSystem.Settlements;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Library.CommandLineFunctionality;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.View.Screens;
using TaleWorlds.ScreenSystem;

namespace Bloodlust.Launcher
{
    public sealed class ModuleLauncher
    {
        public const string ModuleId = "Bloodlust";

        private static MBSubModuleBase _subModule;

        public MBSubModuleBase SubModule => _subModule;

        public Game Game { get; private set; }

        public Campaign Campaign { get; private set; }

        public CampaignGameStarter Starter { get; private set; }

        public Town Town { get; private set; }

        // The host loads a module once per process: the first call loads it and runs its
        // load-time steps; every call starts a new campaign on it.
        public static ModuleLauncher StartCampaign(bool cheats = false)
        {
            if (_subModule == null)
            {
                // The feedback server that can be had here is its replacement on this machine
                // (stubs/FeedbackServer, default port), never the address the mod names.
                if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("BLOODLUST_FEEDBACK_URL")))
                {
                    Environment.SetEnvironmentVariable("BLOODLUST_FEEDBACK_URL", "http://127.0.0.1:5077");
                }

                _subModule = LoadModule();
                // Windows Forms' file dialog can't be had here: the feedback form's pickers show the stand-in's.
                FeedbackReportPicker.ShowDialog = FileDialogStandIn.Open;
                Call("OnSubModuleLoad");
                Call("OnBeforeInitialModuleScreenSetAsRoot");
            }

            CampaignCheats.CheatModeEnabled = cheats;
            var launcher = new ModuleLauncher();
            launcher.Campaign = new Campaign();
            launcher.Game = new Game(launcher.Campaign);
            launcher.Starter = new CampaignGameStarter();
            launcher.Game.Starter = launcher.Starter;
            Call("OnGameStart", launcher.Game, launcher.Starter);
            launcher.BuildWorld();
            while (ScreenManager.TopScreen != null)
            {
                ScreenManager.PopScreen();
            }
            ScreenManager.PushScreen(new ScreenBase());
            _subModule.OnNewGameCreated(launcher.Game, launcher.Starter);
            // The player has made the main hero.
            CampaignEventDispatcher.Instance.OnCharacterCreationIsOver();
            CampaignEventDispatcher.Instance.OnSessionLaunched(launcher.Starter);
            return launcher;
        }

        // Runs one console line, as the host's developer console does, and returns its answer.
        public string RunCommand(string line) => CommandLineFunctionality.CallFunction(line);

        public void Tick(float dt) => Call("OnApplicationTick", dt);

        // A mission as the host opens one: the host's own behaviours for its kind (a town visit's
        // controller, ...) come first, the module adds its behaviours, the mission screen is
        // pushed with the mission's views, then the mission initialises.
        public Mission StartMission(MissionMode mode = MissionMode.Battle, Mission.MissionCombatType combatType = Mission.MissionCombatType.Combat, params MissionBehavior[] hostBehaviors)
        {
            var mission = new Mission("scene", mode, combatType) { IsFieldBattle = mode == MissionMode.Battle };
            foreach (MissionBehavior behavior in hostBehaviors)
            {
                mission.AddMissionBehavior(behavior);
            }

            _subModule.OnMissionBehaviorInitialize(mission);
            var screen = new MissionScreen(mission);
            ScreenManager.PushScreen(screen);
            screen.OpenMissionViews();
            mission.Initialize();
            return mission;
        }

        private static MBSubModuleBase LoadModule()
        {
            string moduleFolder = Path.Combine(AppContext.BaseDirectory, "Modules", ModuleId);
            var descriptor = new XmlDocument();
            descriptor.Load(Path.Combine(moduleFolder, "SubModule.xml"));
            XmlNode subModule = descriptor.SelectSingleNode("/Module/SubModules/SubModule");
            string dllName = subModule.SelectSingleNode("DLLName/@value").Value;
            string className = subModule.SelectSingleNode("SubModuleClassType/@value").Value;
            Assembly assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, dllName));
            return (MBSubModuleBase)Activator.CreateInstance(assembly.GetType(className, true));
        }

        private static void Call(string method, params object[] arguments)
        {
            typeof(MBSubModuleBase).GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Invoke(_subModule, arguments);
        }

        // The main hero with a clan and a party of soldiers, in a town of the clan's, all of one
        // culture that holds lord and wanderer templates of both sexes.
        private void BuildWorld()
        {
            var culture = new CultureObject("culture_1") { Name = new TextObject("Culture") };
            culture.LordTemplates = new MBList<CharacterObject> { Template(culture, Occupation.Lord, false), Template(culture, Occupation.Lord, true) };
            culture.NotableTemplates = new MBList<CharacterObject> { Template(culture, Occupation.Wanderer, false), Template(culture, Occupation.Wanderer, true) };
            var clan = new Clan("player_faction", new TextObject("Player Clan")) { Tier = 1, Culture = culture };
            var hero = new Hero("main_hero", new TextObject("Player")) { Clan = clan, Gold = 1000, Culture = culture };
            clan.Leader = hero;
            Hero.MainHero = hero;
            Game.PlayerTroop = hero.CharacterObject;
            Clan.PlayerClan = clan;
            var party = new MobileParty("main_party", new TextObject("Player Party")) { LeaderHero = hero, ActualClan = clan };
            MobileParty.MainParty = party;
            hero.PartyBelongedTo = party;
            party.MemberRoster.AddToCounts(hero.CharacterObject, 1);
            party.MemberRoster.AddToCounts(new CharacterObject("soldier_1") { Name = new TextObject("Soldier"), Tier = 2, Culture = culture }, 10);
            var settlement = new Settlement("town_1", new TextObject("Town")) { OwnerClan = clan, Culture = culture };
            Town = new Town(settlement);
        }

        private static CharacterObject Template(CultureObject culture, Occupation occupation, bool female) =>
            new CharacterObject(occupation + "_template_" + (female ? "f" : "m")) { Name = new TextObject(occupation.ToString()), Occupation = occupation, IsFemale = female, Culture = culture };
    }
}
