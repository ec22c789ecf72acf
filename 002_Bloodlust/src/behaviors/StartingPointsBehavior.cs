/*
 * Once character creation ends, adds extra unspent attribute and focus points to the main hero,
 * sized by how far the configured starting totals exceed the base values of 15 and 5. A flag saved
 * with the campaign stops the grant from being applied again.
 */
using BloodLust.mcm;
using System;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.CharacterDevelopment;

namespace BloodLust.behaviors;

public sealed class StartingPointsBehavior : CampaignBehaviorBase
{
    private const int OriginalAttrib = 15;
    private const int OriginalFocus = 5;
    private const int MaxConfiguredPoints = 100;

    /// <summary>
    /// Set after the first successful grant and kept in the save, so the points are added at most
    /// once per campaign.
    /// </summary>
    private bool _startingPointsApplied;

    public override void RegisterEvents()
    {
        CampaignEvents.OnCharacterCreationIsOverEvent.AddNonSerializedListener(this, ApplyStartingPoints);
    }

    public override void SyncData(IDataStore dataStore)
    {
        dataStore.SyncData("BloodlustStartingPointsApplied", ref _startingPointsApplied);
    }

    private void ApplyStartingPoints(int _)
    {
        ApplyStartingPoints();
    }

    private void ApplyStartingPoints()
    {
        if (_startingPointsApplied)
        {
            return;
        }

        var hero = Hero.MainHero?.HeroDeveloper;
        if (hero == null)
        {
            return;
        }

        var settings = BloodLustSettings.Instance;
        var attrib = Bonus(settings.AttributePointsAtStart, OriginalAttrib);
        var focus = Bonus(settings.FocusPointsAtStart, OriginalFocus);

        hero.UnspentAttributePoints = AddWithoutOverflow(hero.UnspentAttributePoints, attrib);
        hero.UnspentFocusPoints = AddWithoutOverflow(hero.UnspentFocusPoints, focus);

        _startingPointsApplied = true;
    }

    private static int Bonus(int configured, int original)
    {
        // The configured value is clamped between the base and 100, and then the base is
        // subtracted. For attributes, 20 gives 5, 10 gives 0 and 150 gives 85.
        return Math.Max(original, Math.Min(MaxConfiguredPoints, configured)) - original;
    }

    private static int AddWithoutOverflow(int current, int extra)
    {
        // The sum is computed as a long and capped at int.MaxValue.
        return (int)Math.Min(int.MaxValue, (long)current + extra);
    }
}
