/*
 * Sorts the leaderboard's shared list in place: Sort picks the direction from the last column
 * pressed, builds a sorted copy and refills the same binding list. Pressing Rank, Rank, then Name
 * gives ascending, descending, then ascending by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Library;

namespace BloodLust.views;

/// <summary>
/// Re-orders the leaderboard's entry list in place from its column headers. Pressing the same
/// header again reverses the order.
/// </summary>
public class BloodlustSortControllerVM : ViewModel
{
    public BloodlustSortControllerVM(ref MBBindingList<BloodlustEntryItemVM> entries)
    {
        // Keeps a reference to the caller's list itself, so sorting changes what the caller and
        // its view hold.
        _entries = entries;
    }

    public void ExecuteSortByRank() => Sort(nameof(BloodlustEntryItemVM.Rank), e => e.Rank);

    public void ExecuteSortByName() => Sort(nameof(BloodlustEntryItemVM.HeroName), e => e.HeroName);

    public void ExecuteSortByKillCount() => Sort(nameof(BloodlustEntryItemVM.KillCount), e => e.KillCount);

    private void Sort<TKey>(string column, Func<BloodlustEntryItemVM, TKey> key)
    {
        // Descending only when the same column is pressed while ascending; any new column starts
        // ascending.
        _descending = column == _column && !_descending;
        _column = column;
        List<BloodlustEntryItemVM> sorted = _descending
            ? _entries.OrderByDescending(key).ToList()
            : _entries.OrderBy(key).ToList();
        // The list is cleared and refilled rather than replaced, because the field is readonly and
        // the view is bound to this list object.
        _entries.Clear();
        foreach (var entry in sorted)
        {
            _entries.Add(entry);
        }
    }

    private readonly MBBindingList<BloodlustEntryItemVM> _entries;
    private string _column;
    private bool _descending;
}
