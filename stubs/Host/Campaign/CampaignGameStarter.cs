// Stand-in for the game host's API (TaleWorlds.CampaignSystem, .GameMenus, .Conversation): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem.Conversation;
using TaleWorlds.CampaignSystem.GameComponents;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.Core;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace TaleWorlds.CampaignSystem
{
    // The starter handed to the modules at game start. It holds the models (the host's defaults
    // first, then what the modules add), the behaviours, and the game menu options and
    // conversation lines the behaviours add, so they can be found and run.
    public partial class CampaignGameStarter : IGameStarter
    {
        private readonly List<GameModel> _models = new List<GameModel>();

        private readonly List<CampaignBehaviorBase> _campaignBehaviors = new List<CampaignBehaviorBase>();

        private readonly List<GameMenuOption> _gameMenuOptions = new List<GameMenuOption>();

        private readonly List<ConversationSentence> _conversationSentences = new List<ConversationSentence>();

        public CampaignGameStarter()
        {
            _models.AddRange(DefaultCampaignModels.All());
            _models.AddRange(DefaultMissionModels.All());
        }

        public IEnumerable<GameModel> Models => _models;

        public IEnumerable<CampaignBehaviorBase> CampaignBehaviors => _campaignBehaviors;

        public void AddModel(GameModel model)
        {
            if (model != null)
            {
                _models.Add(model);
            }
        }

        // The behaviour joins the campaign and hooks its events at once.
        public void AddBehavior(CampaignBehaviorBase campaignBehavior)
        {
            if (campaignBehavior == null || _campaignBehaviors.Contains(campaignBehavior))
            {
                return;
            }

            _campaignBehaviors.Add(campaignBehavior);
            campaignBehavior.RegisterEvents();
        }

        public void AddGameMenuOption(string menuId, string optionId, string optionText,
            GameMenuOption.OnConditionDelegate condition, GameMenuOption.OnConsequenceDelegate consequence,
            bool isLeave = false, int index = -1)
        {
            _gameMenuOptions.Add(new GameMenuOption(menuId, optionId, optionText, condition, consequence, isLeave, index));
        }

        public ConversationSentence AddPlayerLine(string id, string inputToken, string outputToken, string text,
            ConversationSentence.OnConditionDelegate conditionDelegate,
            ConversationSentence.OnConsequenceDelegate consequenceDelegate,
            int priority = 100)
        {
            var sentence = new ConversationSentence(id, inputToken, outputToken, text, conditionDelegate, consequenceDelegate, priority, true);
            _conversationSentences.Add(sentence);
            return sentence;
        }

        public ConversationSentence AddDialogLine(string id, string inputToken, string outputToken, string text,
            ConversationSentence.OnConditionDelegate conditionDelegate,
            ConversationSentence.OnConsequenceDelegate consequenceDelegate,
            int priority = 100)
        {
            var sentence = new ConversationSentence(id, inputToken, outputToken, text, conditionDelegate, consequenceDelegate, priority, false);
            _conversationSentences.Add(sentence);
            return sentence;
        }

        // Stand-in: find a recorded option by its menu and option ids.
        public GameMenuOption GetGameMenuOption(string menuId, string optionId)
        {
            return _gameMenuOptions.LastOrDefault(o => o.MenuId == menuId && o.OptionId == optionId);
        }

        // Stand-in: find a recorded conversation line by its id.
        public ConversationSentence GetConversationSentence(string id)
        {
            return _conversationSentences.LastOrDefault(s => s.Id == id);
        }

        // Stand-in: the lines that can follow an input token, highest priority first.
        public List<ConversationSentence> GetConversationSentences(string inputToken)
        {
            return _conversationSentences.Where(s => s.InputToken == inputToken).OrderByDescending(s => s.Priority).ToList();
        }
    }
}

namespace TaleWorlds.CampaignSystem.GameMenus
{
    // One option of a game menu, recorded by the starter. RunCondition and RunConsequence call
    // the module's delegates as the host does when it shows the menu and when the option is picked.
    public partial class GameMenuOption
    {
        public delegate bool OnConditionDelegate(MenuCallbackArgs args);

        public delegate void OnConsequenceDelegate(MenuCallbackArgs args);

        public enum LeaveType
        {
            Default,
            Leave,
            Manage,
            ManageGarrison,
            Leaderboard
        }

        public GameMenuOption(string menuId, string optionId, string text, OnConditionDelegate condition,
            OnConsequenceDelegate consequence, bool isLeave = false, int index = -1)
        {
            MenuId = menuId;
            OptionId = optionId;
            Text = text;
            OnCondition = condition;
            OnConsequence = consequence;
            IsLeave = isLeave;
            Index = index;
        }

        public string MenuId { get; set; }

        public string OptionId { get; set; }

        public string Text { get; set; }

        public OnConditionDelegate OnCondition { get; set; }

        public OnConsequenceDelegate OnConsequence { get; set; }

        public bool IsLeave { get; set; }

        public int Index { get; set; }

        // A missing condition means the option is always shown.
        public bool RunCondition(MenuCallbackArgs args)
        {
            return OnCondition == null || OnCondition(args);
        }

        public void RunConsequence(MenuCallbackArgs args)
        {
            OnConsequence?.Invoke(args);
        }
    }

    // What a menu option's condition and consequence receive; the condition may set the icon
    // (optionLeaveType), a tooltip and whether the option is enabled.
    public partial class MenuCallbackArgs
    {
        public MenuCallbackArgs(string menuId = null)
        {
            MenuId = menuId;
        }

        public string MenuId { get; set; }

        public GameMenuOption.LeaveType optionLeaveType;

        public TextObject Tooltip { get; set; }

        public bool IsEnabled { get; set; } = true;
    }
}

namespace TaleWorlds.CampaignSystem.Conversation
{
    // One conversation line, recorded by the starter: a player line or a character's line, shown
    // when the conversation is at the input token and the condition passes; picking it runs the
    // consequence and moves the conversation to the output token.
    public partial class ConversationSentence
    {
        public delegate bool OnConditionDelegate();

        public delegate void OnConsequenceDelegate();

        public ConversationSentence(string id, string inputToken, string outputToken, string text,
            OnConditionDelegate conditionDelegate, OnConsequenceDelegate consequenceDelegate, int priority, bool isPlayer)
        {
            Id = id;
            InputToken = inputToken;
            OutputToken = outputToken;
            Text = new TextObject(text ?? string.Empty);
            OnCondition = conditionDelegate;
            OnConsequence = consequenceDelegate;
            Priority = priority;
            IsPlayer = isPlayer;
        }

        public string Id { get; set; }

        public string InputToken { get; set; }

        public string OutputToken { get; set; }

        public TextObject Text { get; set; }

        public OnConditionDelegate OnCondition { get; set; }

        public OnConsequenceDelegate OnConsequence { get; set; }

        public int Priority { get; set; }

        public bool IsPlayer { get; set; }

        // A missing condition means the line is always offered.
        public bool RunCondition()
        {
            return OnCondition == null || OnCondition();
        }

        public void RunConsequence()
        {
            OnConsequence?.Invoke();
        }
    }
}
