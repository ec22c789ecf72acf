/*
 * Holds the data and view models behind the promotion popup's candidate list and its renown budget
 * check. PromotionCandidateData is an immutable row supplied by the caller. PromotionSelectionVM
 * wraps each row in a PromotionCandidateVM numbered by list position and exposes the localized
 * labels. Toggling a row calls back into the owner, which recomputes the selected count, total
 * cost, over-budget warning and CanPromote. Promote and Cancel both run the close callback first,
 * and Promote then hands the selected agents to the confirm callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Core.ViewModelCollection.ImageIdentifiers;
using TaleWorlds.Core.ViewModelCollection.Information;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace BloodLust.views
{
    /// <summary>
    /// Eligibility and cost are decided by the caller; the view models only read IsEnabled to gate
    /// selection and RenownCost for the budget sum.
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
        private readonly PromotionSelectionVM _owner;
        private bool _isSelected;

        /// <summary>
        /// rank is the position the owner assigns, starting at 1; every display string, including
        /// the status text, is fixed here and never updated.
        /// </summary>
        public PromotionCandidateVM(
            PromotionSelectionVM owner,
            PromotionCandidateData data,
            int rank)
        {
            _owner = owner;
            Agent = data.Agent;
            RankText = rank.ToString();
            NameText = data.Agent.Name.ToString();
            // Shows tier 0 when the agent's Character is not a CharacterObject.
            int tier = (data.Agent.Character as CharacterObject)?.Tier ?? 0;
            TierText = tier.ToString();
            ScoreText = data.Score.ToString();
            KillCountText = data.KillCount.ToString();
            LordCountText = data.LordCount.ToString();
            RenownCost = data.RenownCost;
            RenownCostText = data.RenownCost.ToString();
            IsEnabled = data.IsEnabled;
            DetailText = data.DetailText;
            StatusText = data.IsEnabled
                ? new TextObject("{=promotion_ui_available}Eligible").ToString()
                : new TextObject("{=promotion_ui_insufficient}Insufficient renown").ToString();
            Visual = new CharacterImageIdentifierVM(CharacterCode.CreateFrom(data.Agent.Character));
            // The hint id includes the agent's index so each row gets its own id.
            Hint = new HintViewModel(
                new TextObject(data.HintText),
                $"BloodlustPromotionCandidate_{data.Agent.Index}");
        }

        public Agent Agent { get; }
        public int RenownCost { get; }

        /// <summary>
        /// Disabled rows cannot be selected by clicking, and ExecuteSelectAffordable skips them as
        /// well.
        /// </summary>
        public void ExecuteToggle()
        {
            if (IsEnabled)
            {
                IsSelected = !IsSelected;
            }
        }

        [DataSourceProperty]
        public bool IsSelected
        {
            get => _isSelected;
            // An unchanged value returns early with no notification. Otherwise the UI is notified
            // and the owner is told, and the owner refreshes the summary unless it is in a batch
            // update.
            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                OnPropertyChangedWithValue(value, nameof(IsSelected));
                _owner.OnCandidateSelectionChanged();
            }
        }

        [DataSourceProperty]
        public bool IsEnabled { get; }

        [DataSourceProperty]
        public string RankText { get; }

        [DataSourceProperty]
        public string NameText { get; }

        [DataSourceProperty]
        public string TierText { get; }

        [DataSourceProperty]
        public string ScoreText { get; }

        [DataSourceProperty]
        public string KillCountText { get; }

        [DataSourceProperty]
        public string LordCountText { get; }

        [DataSourceProperty]
        public string RenownCostText { get; }

        [DataSourceProperty]
        public string StatusText { get; }

        [DataSourceProperty]
        public string DetailText { get; }

        [DataSourceProperty]
        public CharacterImageIdentifierVM Visual { get; }

        [DataSourceProperty]
        public HintViewModel Hint { get; }
    }

    public sealed class PromotionSelectionVM : ViewModel
    {
        private readonly Action<List<Agent>> _onConfirm;
        private readonly Action _onClose;
        /// <summary>
        /// Renown is floored to a whole number and clamped at zero, so 152.7 becomes 152 and -3.0
        /// becomes 0; every cost comparison uses this integer.
        /// </summary>
        private readonly int _availableRenown;
        /// <summary>
        /// Set while a batch command changes many rows, so each row's setter skips its own refresh
        /// and one refresh runs at the end.
        /// </summary>
        private bool _isUpdatingSelection;
        private bool _canPromote;
        private string _selectionSummaryText = string.Empty;
        private string _selectionWarningText = string.Empty;

        public PromotionSelectionVM(
            IEnumerable<PromotionCandidateData> candidates,
            float availableRenown,
            Action<List<Agent>> onConfirm,
            Action onClose)
        {
            _onConfirm = onConfirm;
            _onClose = onClose;
            _availableRenown = Math.Max(0, (int)Math.Floor(availableRenown));
            Candidates = new MBBindingList<PromotionCandidateVM>();
            // Ranks follow the order the caller passed: the first candidate shows "1", the second
            // "2".
            int rank = 1;
            foreach (PromotionCandidateData candidate in candidates)
            {
                Candidates.Add(new PromotionCandidateVM(this, candidate, rank++));
            }

            TitleText = new TextObject("{=promotion_select_title}Select Soldier for Promotion").ToString();
            DescriptionText = new TextObject("{=promotion_ui_description}Select every soldier you want to promote. Hover a row to view complete attributes and battle records.").ToString();
            // The label shows the unrounded value with one decimal, so 152.7 displays as "152.7"
            // while the budget check uses 152.
            AvailableRenownText = new TextObject("{=promotion_ui_available_renown}Available renown: {RENOWN}")
                .SetTextVariable("RENOWN", availableRenown.ToString("F1"))
                .ToString();
            CandidateCountText = new TextObject("{=promotion_ui_candidate_count}Candidates: {COUNT}")
                .SetTextVariable("COUNT", Candidates.Count)
                .ToString();
            RankHeaderText = new TextObject("{=promotion_ui_rank}Rank").ToString();
            SoldierHeaderText = new TextObject("{=promotion_ui_soldier}Soldier").ToString();
            TierHeaderText = new TextObject("{=promotion_ui_tier}Tier").ToString();
            ScoreHeaderText = new TextObject("{=promotion_ui_score}Score").ToString();
            KillsHeaderText = new TextObject("{=promotion_ui_kills}Kills").ToString();
            LordsHeaderText = new TextObject("{=promotion_ui_lords}Lords").ToString();
            CostHeaderText = new TextObject("{=promotion_ui_cost}Renown cost").ToString();
            StatusHeaderText = new TextObject("{=promotion_ui_status}Status").ToString();
            SelectAffordableText = new TextObject("{=promotion_ui_select_affordable}Select affordable").ToString();
            ClearSelectionText = new TextObject("{=promotion_ui_clear_selection}Clear selection").ToString();
            PromoteText = new TextObject("{=promotion_button_promote}Promote").ToString();
            CancelText = new TextObject("{=promotion_button_cancel}Cancel").ToString();
            // The first refresh sets the summary to zero selected and leaves CanPromote false.
            RefreshSelectionSummary();
        }

        internal void OnCandidateSelectionChanged()
        {
            if (!_isUpdatingSelection)
            {
                RefreshSelectionSummary();
            }
        }

        /// <summary>
        /// Greedy pass in list order: a row is taken if it is enabled and still fits, and every row
        /// is assigned, so earlier picks are replaced. With budget 100 and costs 60, 50, 30, it
        /// takes 60, skips 50 (110 &gt; 100) and takes 30 for a total of 90.
        /// </summary>
        public void ExecuteSelectAffordable()
        {
            _isUpdatingSelection = true;
            int totalCost = 0;
            foreach (PromotionCandidateVM candidate in Candidates)
            {
                bool shouldSelect = candidate.IsEnabled && totalCost + candidate.RenownCost <= _availableRenown;
                candidate.IsSelected = shouldSelect;
                if (shouldSelect)
                {
                    totalCost += candidate.RenownCost;
                }
            }

            // Cleared before the closing refresh so later single toggles refresh the summary
            // again.
            _isUpdatingSelection = false;
            RefreshSelectionSummary();
        }

        /// <summary>
        /// Same batching as ExecuteSelectAffordable: the row setters skip refreshing, and a single
        /// refresh follows.
        /// </summary>
        public void ExecuteClearSelection()
        {
            _isUpdatingSelection = true;
            foreach (PromotionCandidateVM candidate in Candidates)
            {
                candidate.IsSelected = false;
            }

            _isUpdatingSelection = false;
            RefreshSelectionSummary();
        }

        public void ExecutePromote()
        {
            // Nothing happens with an empty or over-budget selection.
            if (!CanPromote)
            {
                return;
            }

            // Agents are collected before closing, because closing finalizes this view model; the
            // confirm callback then runs with the popup removed and mission time resumed.
            List<Agent> selectedAgents = Candidates
                .Where(candidate => candidate.IsSelected)
                .Select(candidate => candidate.Agent)
                .ToList();
            _onClose();
            _onConfirm(selectedAgents);
        }

        public void ExecuteCancel()
        {
            _onClose();
        }

        /// <summary>
        /// Recomputes everything from all rows. With budget 100 and selected costs 60 and 50, the
        /// total is 110, the warning reports an excess of 10 and CanPromote becomes false.
        /// </summary>
        private void RefreshSelectionSummary()
        {
            List<PromotionCandidateVM> selected = Candidates.Where(candidate => candidate.IsSelected).ToList();
            int totalCost = selected.Sum(candidate => candidate.RenownCost);
            SelectionSummaryText = new TextObject(
                "{=promotion_ui_selection_summary}Selected: {COUNT}   Total cost: {COST}")
                .SetTextVariable("COUNT", selected.Count)
                .SetTextVariable("COST", totalCost)
                .ToString();
            bool overBudget = totalCost > _availableRenown;
            SelectionWarningText = overBudget
                ? new TextObject("{=promotion_ui_over_budget}Selected promotions exceed available renown by {AMOUNT}.")
                    .SetTextVariable("AMOUNT", totalCost - _availableRenown)
                    .ToString()
                : string.Empty;
            // Needs at least one selected row and a total within budget; a total exactly equal to
            // the available renown is allowed.
            CanPromote = selected.Count > 0 && !overBudget;
        }

        [DataSourceProperty]
        public MBBindingList<PromotionCandidateVM> Candidates { get; }

        [DataSourceProperty]
        public string TitleText { get; }

        [DataSourceProperty]
        public string DescriptionText { get; }

        [DataSourceProperty]
        public string AvailableRenownText { get; }

        [DataSourceProperty]
        public string CandidateCountText { get; }

        [DataSourceProperty]
        public string RankHeaderText { get; }

        [DataSourceProperty]
        public string SoldierHeaderText { get; }

        [DataSourceProperty]
        public string TierHeaderText { get; }

        [DataSourceProperty]
        public string ScoreHeaderText { get; }

        [DataSourceProperty]
        public string KillsHeaderText { get; }

        [DataSourceProperty]
        public string LordsHeaderText { get; }

        [DataSourceProperty]
        public string CostHeaderText { get; }

        [DataSourceProperty]
        public string StatusHeaderText { get; }

        [DataSourceProperty]
        public string SelectAffordableText { get; }

        [DataSourceProperty]
        public string ClearSelectionText { get; }

        [DataSourceProperty]
        public string PromoteText { get; }

        [DataSourceProperty]
        public string CancelText { get; }

        /// <summary>
        /// Like the two text properties below, this setter notifies the UI only when the value
        /// actually changes.
        /// </summary>
        [DataSourceProperty]
        public bool CanPromote
        {
            get => _canPromote;
            private set
            {
                if (_canPromote == value)
                {
                    return;
                }

                _canPromote = value;
                OnPropertyChangedWithValue(value, nameof(CanPromote));
            }
        }

        [DataSourceProperty]
        public string SelectionSummaryText
        {
            get => _selectionSummaryText;
            private set
            {
                if (_selectionSummaryText == value)
                {
                    return;
                }

                _selectionSummaryText = value;
                OnPropertyChangedWithValue(value, nameof(SelectionSummaryText));
            }
        }

        [DataSourceProperty]
        public string SelectionWarningText
        {
            get => _selectionWarningText;
            private set
            {
                if (_selectionWarningText == value)
                {
                    return;
                }

                _selectionWarningText = value;
                OnPropertyChangedWithValue(value, nameof(SelectionWarningText));
            }
        }
    }
}
