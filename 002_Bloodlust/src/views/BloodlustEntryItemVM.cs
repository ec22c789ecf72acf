/*
 * Holds one leaderboard row for binding. The kill count and rank come from the constructor, while
 * the name is read from the hero on every RefreshValues, so calling it again picks up a changed
 * hero name. Each setter notifies only when the value differs.
 */
using TaleWorlds.CampaignSystem;
using TaleWorlds.Library;

namespace BloodLust.views;

/// <summary>
/// One row of the leaderboard: the hero's name, kill count and rank.
/// </summary>
public class BloodlustEntryItemVM : ViewModel
{
    public BloodlustEntryItemVM(Hero hero, int killAmount, int rank)
    {
        _hero = hero;
        KillCount = killAmount;
        Rank = rank;
        RefreshValues();
    }

    public override void RefreshValues()
    {
        base.RefreshValues();
        // A null hero given to the constructor makes this line throw.
        HeroName = _hero.Name.ToString();
    }

    [DataSourceProperty]
    public string HeroName
    {
        get => _heroName;
        set
        {
            if (value == _heroName) return;
            _heroName = value;
            OnPropertyChangedWithValue(value);
        }
    }

    [DataSourceProperty]
    public int KillCount
    {
        get => _killCount;
        set
        {
            if (value == _killCount) return;
            _killCount = value;
            OnPropertyChangedWithValue(value);
        }
    }

    [DataSourceProperty]
    public int Rank
    {
        get => _rank;
        set
        {
            if (value == _rank) return;
            _rank = value;
            OnPropertyChangedWithValue(value);
        }
    }

    private readonly Hero _hero;
    private string _heroName;
    private int _killCount;
    private int _rank;
}
