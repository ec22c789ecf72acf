/*
 * View model for the kill leaderboard. The constructor ranks heroes from
 * CommonBehavior.BloodLustData by kill count, wraps each living one in an entry, hands the list to
 * a sort controller, and then fills the localized captions. Every bindable property uses the same
 * setter, which ignores unchanged values and otherwise raises a change notification for the bound
 * widgets. Closing goes through BloodlustLeaderVMLayer.Delete, which tears down the layer holding
 * this instance.
 */
using System.Linq;
using BloodLust.behaviors;
using BloodLust.constants;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.Extensions;
using TaleWorlds.CampaignSystem.ViewModelCollection.Input;
using TaleWorlds.Core;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;

namespace BloodLust.views;

public class BloodlustLeaderboardVM : ViewModel
{
    public BloodlustLeaderboardVM(GauntletLayer gauntletLayer)
    {
        Entries = new MBBindingList<BloodlustEntryItemVM>();
        _layer = gauntletLayer;
        // Sorts highest kill count first. Entries with equal counts keep the order the data
        // enumerates them in, because OrderByDescending is stable.
        var sortedByKillAmount = CommonBehavior.BloodLustData.OrderByDescending(kv => kv.Value.KillAmount).ToList();
        for (var i = 0; i < sortedByKillAmount.Count; i++)
        {
            var kv = sortedByKillAmount[i];
            var heroId = kv.Key;
            // Heroes are matched by StringId among living heroes only, so dead or unknown ids are
            // skipped; this scans the whole hero list once per entry.
            var hero = Campaign.Current.AliveHeroes.FirstOrDefault(h => h.StringId == heroId);
            if (hero != null)
            {
                var killAmount = kv.Value.KillAmount;
                // Rank comes from the sorted index, not from Entries.Count, so skipped heroes
                // leave gaps: if the second-ranked id has no living hero, the list shows ranks 1,
                // 3, 4.
                var position = i + 1;
                var itemVM = new BloodlustEntryItemVM(hero, killAmount, position);
                Entries.Add(itemVM);
            }
        }

        // The controller gets the backing field by reference rather than the Entries property.
        SortController = new BloodlustSortControllerVM(ref _entries);
        RefreshValues();
    }

    public override void RefreshValues()
    {
        DoneText = GameTexts.FindText("str_done").ToString();

        // Each entry refreshes its own values as part of this call.
        Entries.ApplyActionOnAllItems(x => { x.RefreshValues(); });

        HeroText = GameTexts.FindText("str_hero").ToString();
        VictoriesText = GameTexts.FindText("str_leaderboard_victories").ToString();
        RankText = GameTexts.FindText("str_rank_sign").ToString();
        TitleText = ConfigTextConstants.Leaderboard;
        KillCountText = new TaleWorlds.Localization.TextObject("{=BL_GUL_killCount}Kill Count").ToString();
    }

    public override void OnFinalize()
    {
        base.OnFinalize();
        // DoneInputKey stays null until SetDoneInputKey runs, hence the null check.
        DoneInputKey?.OnFinalize();
    }

    public void Close()
    {
        BloodlustLeaderVMLayer.Delete();
    }

    public void SetDoneInputKey(HotKey hotKey)
    {
        // Goes through the setter so the widget rebinds; the earlier key item is not finalized
        // here.
        DoneInputKey = InputKeyItemVM.CreateFromHotKey(hotKey, true);
    }

    [DataSourceProperty]
    public InputKeyItemVM DoneInputKey
    {
        get => _doneInputKey;
        set
        {
            // Strings compare by value, so setting the same text again raises no notification.
            if (value == _doneInputKey) return;
            _doneInputKey = value;
            OnPropertyChangedWithValue(value);
        }
    }

    [DataSourceProperty]
    public bool IsEnabled
    {
        get => _isEnabled;
        set
        {
            if (value == _isEnabled) return;
            _isEnabled = value;
            OnPropertyChangedWithValue(value);
        }
    }

    [DataSourceProperty]
    public BloodlustSortControllerVM SortController
    {
        get => _sortController;
        set
        {
            if (value == _sortController) return;
            _sortController = value;
            OnPropertyChangedWithValue(value);
        }
    }

    [DataSourceProperty]
    public MBBindingList<BloodlustEntryItemVM> Entries
    {
        get => _entries;
        set
        {
            if (value == _entries) return;
            _entries = value;
            OnPropertyChangedWithValue(value);
        }
    }

    [DataSourceProperty]
    public string DoneText
    {
        get => _doneText;
        set
        {
            if (value == _doneText) return;
            _doneText = value;
            OnPropertyChangedWithValue(value);
        }
    }

    [DataSourceProperty]
    public string TitleText
    {
        get => _titleText;
        set
        {
            if (value == _titleText) return;
            _titleText = value;
            OnPropertyChangedWithValue(value);
        }
    }

    [DataSourceProperty]
    public string HeroText
    {
        get => _heroText;
        set
        {
            if (value == _heroText) return;
            _heroText = value;
            OnPropertyChangedWithValue(value);
        }
    }

    [DataSourceProperty]
    public string KillCountText
    {
        get => _killCountText;
        set
        {
            if (value == _killCountText) return;
            _killCountText = value;
            OnPropertyChangedWithValue(value);
        }
    }

    [DataSourceProperty]
    public string VictoriesText
    {
        get => _victoriesText;
        set
        {
            if (value == _victoriesText) return;
            _victoriesText = value;
            OnPropertyChangedWithValue(value);
        }
    }

    [DataSourceProperty]
    public string RankText
    {
        get => _rankText;
        set
        {
            if (value == _rankText) return;
            _rankText = value;
            OnPropertyChangedWithValue(value);
        }
    }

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
}
