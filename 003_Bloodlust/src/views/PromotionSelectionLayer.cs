/*
 * Defines the per-candidate data passed into the promotion popup and the row view model built from
 * it. PromotionCandidateData is an immutable carrier filled in by the caller. PromotionCandidateVM
 * turns each of its fields into display text once, at construction, and after that only IsSelected
 * changes. Toggling a row flips IsSelected, which notifies the UI and then calls the owning
 * PromotionSelectionVM so it can react to the new selection.
 */
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Core.ViewModelCollection;
using TaleWorlds.Core.ViewModelCollection.ImageIdentifiers;
using TaleWorlds.Core.ViewModelCollection.Information;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.View.MissionViews;
using TaleWorlds.MountAndBlade.View.Screens;
using TaleWorlds.ScreenSystem;

namespace BloodLust.views
{
    /// <summary>
    /// All properties are get-only and set once in the constructor, so a candidate cannot change
    /// after it is created.
    /// </summary>
    public sealed class PromotionCandidateData
    {
        public PromotionCandidateData(
            Agent agent,
            int score,
            int killCount,
            int lordCount,
            int renownCost,
            bool isEnabled,
            string detailText,
            string hintText)
        {
            Agent = agent;
            Score = score;
            KillCount = killCount;
            LordCount = lordCount;
            RenownCost = renownCost;
            // Eligibility is decided by the caller; the row uses it to block selection and to
            // choose its status text.
            IsEnabled = isEnabled;
            DetailText = detailText;
            HintText = hintText;
        }

        public Agent Agent { get; }
        public int Score { get; }
        public int KillCount { get; }
        public int LordCount { get; }
        public int RenownCost { get; }
        public bool IsEnabled { get; }
        public string DetailText { get; }
        public string HintText { get; }
    }

    public sealed class PromotionCandidateVM : ViewModel
    {
        /// <summary>
        /// The owner is called on every change to IsSelected.
        /// </summary>
        private readonly PromotionSelectionVM _owner;
        private bool _isSelected;

        public PromotionCandidateVM(PromotionSelectionVM owner, PromotionCandidateData data, int rank)
        {
            _owner = owner;
            Agent = data.Agent;
            RankText = rank.ToString();
            NameText = data.Agent.Name.ToString();
            // Characters that are not a CharacterObject show a tier of "0".
            TierText = (data.Agent.Character as CharacterObject)?.Tier.ToString() ?? "0";
            ScoreText = data.Score.ToString();
            KillCountText = data.KillCount.ToString();
            LordCountText = data.LordCount.ToString();
            RenownCost = data.RenownCost;
            RenownCostText = data.RenownCost.ToString();
            IsEnabled = data.IsEnabled;
            DetailText = data.DetailText;
            // The status text is chosen once, from IsEnabled, so eligible rows read as available
            // and the others as lacking renown.
            StatusText = data.IsEnabled ? new TextObject("{=promotion_ui_available}Eligible").ToString() : new TextObject("{=promotion_ui_insufficient}Insufficient renown").ToString();
            Visual = new CharacterImageIdentifierVM(CharacterCode.CreateFrom(data.Agent.Character));
            // The agent index goes into the hint id so that each row's hint has a distinct id;
            // HintText is wrapped as a raw TextObject.
            Hint = new HintViewModel(new TextObject(data.HintText), $"BloodlustPromotionCandidate_{data.Agent.Index}");
        }

        public Agent Agent { get; }
        public int RenownCost { get; }

        public void ExecuteToggle()
        {
            // Disabled candidates ignore the toggle, so a row marked as lacking renown cannot be
            // selected from the UI.
            if (!IsEnabled)
                return;

            IsSelected = !IsSelected;
        }

        [DataSourceProperty]
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // The owner is notified only on a real change and after the UI notification, so it
                // reads the value that has already been updated.
                if (_isSelected == value) return;
                _isSelected = value;
                OnPropertyChangedWithValue(value, nameof(IsSelected));
                _owner.OnCandidateSelectionChanged();
            }
        }
        /// <summary>
        /// These get-only properties never raise change notifications, because their values are
        /// fixed at construction.
        /// </summary>
        [DataSourceProperty] public bool IsEnabled { get; }
        [DataSourceProperty] public string RankText { get; }
        [DataSourceProperty] public string NameText { get; }
        [DataSourceProperty] public string TierText { get; }
        [DataSourceProperty] public string ScoreText { get; }
        [DataSourceProperty] public string KillCountText { get; }
        [DataSourceProperty] public string LordCountText { get; }
        [DataSourceProperty] public string RenownCostText { get; }
        [DataSourceProperty] public string StatusText { get; }
        [DataSourceProperty] public string DetailText { get; }
        [DataSourceProperty] public CharacterImageIdentifierVM Visual { get; }
        [DataSourceProperty] public HintViewModel Hint { get; }
    }
}
