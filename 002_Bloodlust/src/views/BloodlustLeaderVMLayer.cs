/*
 * Keeps at most one leaderboard overlay. Create builds a Gauntlet layer with its view model and
 * movie, blocks all input beneath it and takes focus on the top screen. Delete undoes those steps
 * and clears every field so Create can run again.
 */
using TaleWorlds.Core;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.ScreenSystem;

namespace BloodLust.views;

public static class BloodlustLeaderVMLayer
{
    public static void Create()
    {
        // A repeat Create while the overlay is open does nothing, so the existing view model stays
        // in place.
        if (_layer != null)
            return;
        _layer = new GauntletLayer("MenuBloodlustBoard", 1206, false);
        _bloodlustLeaderboardVM = new BloodlustLeaderboardVM(_layer);
        _gauntletMovie = _layer.LoadMovie("BloodListRankBoard1.4", _bloodlustLeaderboardVM);

        _layer.InputRestrictions.SetInputRestrictions(true, InputUsageMask.All);
        ScreenManager.TopScreen.AddLayer(_layer);
        _layer.IsFocusLayer = true;
        ScreenManager.TrySetFocus(_layer);
    }

    public static void Delete()
    {
        if (_layer != null)
        {
            _layer.InputRestrictions.ResetInputRestrictions();
            _layer.IsFocusLayer = false;
            if (_gauntletMovie != null)
            {
                _layer.ReleaseMovie(_gauntletMovie);
            }

            // Removes the layer from whichever screen is on top now, which must still be the
            // screen Create added it to.
            ScreenManager.TopScreen.RemoveLayer(_layer);
        }

        _layer = null;
        _gauntletMovie = null;
        _bloodlustLeaderboardVM = null;
    }

    public static BloodlustLeaderboardVM GetVM()
    {
        return _bloodlustLeaderboardVM;
    }

    public static bool IsOpen => _layer != null;

    private static GauntletLayer _layer;
    private static GauntletMovieIdentifier _gauntletMovie;
    private static BloodlustLeaderboardVM _bloodlustLeaderboardVM;
}
