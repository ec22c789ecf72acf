/*
 * View model for the leaderboard overlay. On construction it orders every hero recorded in
 * CommonBehavior.BloodLustData by kill count, keeps only those still alive, and adds one row each
 * to Entries. It then builds a sort controller over that list and calls RefreshValues to fill the
 * localized header texts. Each bindable property raises a change notification only when its value
 * differs from the stored one. Close hands teardown to BloodlustLeaderVMLayer.Delete, which
 * removes the layer that holds this view model.
 */
using System;
using System.Linq;
using BloodLust.constants;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ViewModelCollection.Input;
using TaleWorlds.Core;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;

namespace BloodLust.views
{
    public class BloodlustLeaderboardVM : ViewModel
    {
        private InputKeyItemVM _doneInputKey;
        private bool _isEnabled;
        private string _doneText;
        private string _heroText;
        private string _victoriesText;
        private string _rankText;
        private string _titleText;
        private string _killCountText;
        private MBBindingList<BloodlustEntryItemVM> _entries;
        private BloodlustSortControllerVM _sortController;
        private GauntletLayer _layer;

        public BloodlustLeaderboardVM(GauntletLayer gauntletLayer)
        {
            Entries = new MBBindingList<BloodlustEntryItemVM>();
            _layer = gauntletLayer;
            
            // No limit is applied here: the list holds every recorded entry, sorted from highest
            // KillAmount down, and ties keep their source order because OrderByDescending is a
            // stable sort.
            var top5Kills = BloodLust.behaviors.CommonBehavior.BloodLustData.OrderByDescending(kv => kv.Value.KillAmount).ToList();
            
            for (int i = 0; i < top5Kills.Count; ++i)
            {
                // Each entry's key is matched against the StringId of the living heroes, so dead
                // or unknown heroes are skipped.
                var hero = Campaign.Current.AliveHeroes.FirstOrDefault(h => h.StringId == top5Kills[i].Key);
                
                if (hero != null)
                {
                    var killAmount = top5Kills[i].Value.KillAmount;
                    // Rank comes from the position in the sorted list, not from how many rows were
                    // added, so skipped heroes leave gaps: with A at 10 kills, a dead B at 8 and C
                    // at 5, A is ranked 1 and C is ranked 3.
                    var rank = i + 1;

                    var entry = new BloodlustEntryItemVM(hero, killAmount, rank);
                    Entries.Add(entry);
                }
            }

            // The backing field is passed by ref, which a property cannot be; the controller is
            // created only after Entries has been filled.
            SortController = new BloodlustSortControllerVM(ref this._entries);

            // RefreshValues runs last, so the header texts are set and every entry row already
            // exists when it refreshes them.
            this.RefreshValues();
        }

        public override void RefreshValues()
        {
            // Every text is looked up again on each call, and each entry row is refreshed as well.
            this.DoneText = GameTexts.FindText("str_done").ToString();
            this.Entries.ApplyActionOnAllItems((Action<BloodlustEntryItemVM>) (x => x.RefreshValues()));
            this.HeroText = GameTexts.FindText("str_hero").ToString();
            this.VictoriesText = GameTexts.FindText("str_leaderboard_victories").ToString();
            this.RankText = GameTexts.FindText("str_rank_sign").ToString();
            // The title comes from a config constant, and the kill count header comes from a
            // TextObject with its own localization id; the other headers use the game's text
            // table.
            this.TitleText = ConfigTextConstants.Leaderboard;
            this.KillCountText = new TaleWorlds.Localization.TextObject("{=BL_GUL_killCount}Kill Count").ToString();
        }

        public override void OnFinalize()
        {
            base.OnFinalize();
            // DoneInputKey stays null unless SetDoneInputKey was called, hence the
            // null-conditional call.
            this.DoneInputKey?.OnFinalize();
        }

        public void Close()
        {
            BloodlustLeaderVMLayer.Delete();
        }

        public void SetDoneInputKey(HotKey hotKey) => this.DoneInputKey = InputKeyItemVM.CreateFromHotKey(hotKey, true);

        [DataSourceProperty]
        public InputKeyItemVM DoneInputKey
        {
            get => this._doneInputKey;
            set
            {
                // An equal value returns early, so the UI gets no notification for a non-change;
                // every property below uses the same guard.
                if (value == this._doneInputKey)
                    return;
                this._doneInputKey = value;
                this.OnPropertyChangedWithValue<InputKeyItemVM>(value, nameof (DoneInputKey));
            }
        }

        [DataSourceProperty]
        public bool IsEnabled
        {
            get => this._isEnabled;
            set
            {
                if (value == this._isEnabled)
                    return;
                this._isEnabled = value;
                this.OnPropertyChangedWithValue(value,nameof (IsEnabled));
            }
        }

        [DataSourceProperty]
        public BloodlustSortControllerVM SortController
        {
            get => this._sortController;
            set
            {
                if (value == this._sortController)
                    return;
                this._sortController = value;
                this.OnPropertyChangedWithValue(value, nameof(SortController));
            }
        }

        [DataSourceProperty]
        public MBBindingList<BloodlustEntryItemVM> Entries
        {
            get => this._entries;
            set
            {
                if (value == this._entries)
                    return;
                this._entries = value;
                this.OnPropertyChangedWithValue<MBBindingList<BloodlustEntryItemVM>>(value, nameof (Entries));
            }
        }

        [DataSourceProperty]
        public string DoneText
        {
            get => this._doneText;
            set
            {
                // The expression !(value != x) is plain string equality, so unchanged text is
                // ignored.
                if (!(value != this._doneText))
                    return;
                this._doneText = value;
                this.OnPropertyChangedWithValue(value, nameof (DoneText));
            }
        }

        [DataSourceProperty]
        public string TitleText
        {
            get => this._titleText;
            set
            {
                if (value == this._titleText)
                    return;
                this._titleText = value;
                this.OnPropertyChangedWithValue(value, nameof (TitleText));
            }
        }

        [DataSourceProperty]
        public string HeroText
        {
            get => this._heroText;
            set
            {
                if (!(value != this._heroText))
                    return;
                this._heroText = value;
                this.OnPropertyChangedWithValue(value, nameof (HeroText));
            }
        }

        [DataSourceProperty]
        public string KillCountText
        {
            get => this._killCountText;
            set
            {
                if (!(value != this._killCountText))
                    return;
                this._killCountText = value;
                this.OnPropertyChangedWithValue(value, nameof (KillCountText));
            }
        }

        [DataSourceProperty]
        public string VictoriesText
        {
            get => this._victoriesText;
            set
            {
                if (!(value != this._victoriesText))
                    return;
                this._victoriesText = value;
                this.OnPropertyChangedWithValue(value, nameof (VictoriesText));
            }
        }

        [DataSourceProperty]
        public string RankText
        {
            get => this._rankText;
            set
            {
                if (!(value != this._rankText))
                    return;
                this._rankText = value;
                this.OnPropertyChangedWithValue(value, nameof (RankText));
            }
        }

    }
}
