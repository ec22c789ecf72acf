/*
 * Backs a dialog for choosing soldiers to promote within a renown budget. Candidates are ranked by
 * score, then by name, and stored in the bound list lowest rank first, each carrying its rank
 * number. Bulk actions and single-row changes all end in one summary refresh. That refresh
 * recomputes the total cost, the over-budget warning and whether promotion is allowed. Confirming
 * closes the dialog first and then hands the selected agents, in rank order, to the confirm
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;

namespace BloodLust.views
{
    public sealed class PromotionSelectionVM : ViewModel
    {
        /// <summary>
        /// Receives the selected agents, best rank first, and is invoked only after `_onClose` has
        /// run.
        /// </summary>
        private readonly Action<List<Agent>> _onConfirm;
        private readonly Action _onClose;
        /// <summary>
        /// The budget is floored and clamped at zero: 12.7 becomes 12, and -3 becomes 0. The header
        /// text still shows the unfloored value to one decimal place.
        /// </summary>
        private readonly int _availableRenown;
        /// <summary>
        /// While set, changes to individual rows skip the summary refresh, so a bulk action
        /// recomputes it once at the end instead of once per row.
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

            // Highest score first; candidates with equal scores are ordered by their agent's name.
            List<PromotionCandidateData> orderedCandidates = candidates
                .OrderByDescending(candidate => candidate.Score)
                .ThenBy(candidate => candidate.Agent.Name.ToString())
                .ToList();

            // Filling from the end stores the list lowest rank first. With three candidates, the
            // list holds ranks 3, 2 and 1, and rank 1 is the best score.
            for (int index = orderedCandidates.Count - 1; index >= 0; index--)
            {
                Candidates.Add(new PromotionCandidateVM(this, orderedCandidates[index], index + 1));
            }

            TitleText = new TextObject("{=promotion_select_title}Select Soldier for Promotion").ToString();
            DescriptionText = new TextObject("{=promotion_ui_description}Select every soldier you want to promote. Hover a row to view complete attributes and battle records.").ToString();
            AvailableRenownText = new TextObject("{=promotion_ui_available_renown}Available renown: {RENOWN}")
                .SetTextVariable("RENOWN", availableRenown.ToString("F1")).ToString();
            CandidateCountText = new TextObject("{=promotion_ui_candidate_count}Candidates: {COUNT}")
                .SetTextVariable("COUNT", Candidates.Count).ToString();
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
            // The first refresh sets the summary, the warning and CanPromote from each candidate's
            // starting selection state.
            RefreshSelectionSummary();
        }

        internal void OnCandidateSelectionChanged()
        {
            if (_isUpdatingSelection) return;
            RefreshSelectionSummary();
        }

        /// <summary>
        /// Greedy selection in rank order: each enabled candidate is taken if it still fits the
        /// budget, and every other candidate is deselected. With a budget of 10 and costs 6, 5 and
        /// 3, the 6 is taken, the 5 is skipped because 11 &gt; 10, and the 3 is taken, for a total
        /// of 9.
        /// </summary>
        public void ExecuteSelectAffordable()
        {
            _isUpdatingSelection = true;
            int selectedCost = 0;
            foreach (PromotionCandidateVM candidate in Candidates.Reverse())
            {
                bool shouldSelect = candidate.IsEnabled && selectedCost + candidate.RenownCost <= _availableRenown;
                candidate.IsSelected = shouldSelect;
                if (shouldSelect) selectedCost += candidate.RenownCost;
            }
            _isUpdatingSelection = false;
            RefreshSelectionSummary();
        }

        public void ExecuteClearSelection()
        {
            _isUpdatingSelection = true;
            foreach (PromotionCandidateVM candidate in Candidates) candidate.IsSelected = false;
            _isUpdatingSelection = false;
            RefreshSelectionSummary();
        }

        /// <summary>
        /// Does nothing unless the last refresh allowed promotion. Reversing the list yields the
        /// agents best rank first.
        /// </summary>
        public void ExecutePromote()
        {
            if (!CanPromote) return;
            List<Agent> selectedAgents = Candidates.Reverse()
                .Where(candidate => candidate.IsSelected)
                .Select(candidate => candidate.Agent)
                .ToList();
            _onClose();
            _onConfirm(selectedAgents);
        }

        public void ExecuteCancel() => _onClose();

        private void RefreshSelectionSummary()
        {
            // Recomputed from scratch on every call, so it stays correct no matter which path
            // changed the selection. With a budget of 12 and selected costs of 15, the warning
            // reads "by 3" and promotion is blocked.
            List<PromotionCandidateVM> selectedCandidates = Candidates.Where(candidate => candidate.IsSelected).ToList();
            int totalCost = selectedCandidates.Sum(candidate => candidate.RenownCost);
            SelectionSummaryText = new TextObject("{=promotion_ui_selection_summary}Selected: {COUNT}   Total cost: {COST}")
                .SetTextVariable("COUNT", selectedCandidates.Count)
                .SetTextVariable("COST", totalCost).ToString();
            bool overBudget = totalCost > _availableRenown;
            SelectionWarningText = overBudget
                ? new TextObject("{=promotion_ui_over_budget}Selected promotions exceed available renown by {AMOUNT}.")
                    .SetTextVariable("AMOUNT", totalCost - _availableRenown).ToString()
                : string.Empty;
            // Promotion needs at least one selected candidate and a total that is no higher than
            // the floored budget.
            CanPromote = selectedCandidates.Count > 0 && !overBudget;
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

        [DataSourceProperty]
        public bool CanPromote
        {
            get => _canPromote;
            // Change notifications are raised only when the value actually changes, so repeated
            // refreshes do not cause redundant UI updates.
            private set
            {
                if (_canPromote == value) return;
                _canPromote = value;
                OnPropertyChangedWithValue(value, nameof(CanPromote));
            }
        }

        [DataSourceProperty]
        public string SelectionSummaryText
        {
            get => _selectionSummaryText;
            // These setters follow the same change-only notification rule, passing the property
            // name as a string literal.
            private set { if (_selectionSummaryText != value) { _selectionSummaryText = value; OnPropertyChangedWithValue(value, "SelectionSummaryText"); } }
        }

        [DataSourceProperty]
        public string SelectionWarningText
        {
            get => _selectionWarningText;
            private set { if (_selectionWarningText != value) { _selectionWarningText = value; OnPropertyChangedWithValue(value, "SelectionWarningText"); } }
        }
    }
}
