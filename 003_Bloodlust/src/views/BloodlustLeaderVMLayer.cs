/*
 * Keeps at most one leaderboard overlay on the current top screen, holding its layer, loaded movie
 * and view model in static fields. Create builds the layer, loads the movie bound to a new view
 * model, restricts input, adds the layer and gives it focus. Delete undoes those steps and clears
 * all three fields, so IsOpen and GetVM reflect whether Create has run since the last Delete.
 */
using TaleWorlds.Core;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.ScreenSystem;

namespace BloodLust.views
{
    public static class BloodlustLeaderVMLayer
    {
        private static GauntletLayer _layer = null;
        private static GauntletMovieIdentifier _gauntletMovie = null;
        private static BloodlustLeaderboardVM _bloodlustLeaderboardVM = null;

        public static void Create()
        {
            // A second Create while the overlay is open does nothing, so repeated calls never
            // stack layers.
            if (_layer != null)
                return;

            _layer = new GauntletLayer("MenuBloodlustBoard", 1206, false);
            _bloodlustLeaderboardVM = new BloodlustLeaderboardVM(_layer);
            _gauntletMovie = _layer.LoadMovie("BloodListRankBoard", (ViewModel)_bloodlustLeaderboardVM);
            _layer.InputRestrictions.SetInputRestrictions();

            ScreenManager.TopScreen.AddLayer((ScreenLayer)_layer);
            _layer.IsFocusLayer = true;
            ScreenManager.TrySetFocus((ScreenLayer)_layer);
        }
        
        public static void Delete()
        {
            if (_layer != null)
            {
                _layer.InputRestrictions.ResetInputRestrictions();
                _layer.IsFocusLayer = false;

                if (_gauntletMovie != null)
                    _layer.ReleaseMovie(_gauntletMovie);

                ScreenManager.TopScreen.RemoveLayer((ScreenLayer)_layer);
            }

            // The fields are cleared even when no layer existed, so Delete can be called at any
            // time.
            _layer = null;
            _gauntletMovie = null;
            _bloodlustLeaderboardVM = null;
        }
        
        public static BloodlustLeaderboardVM GetVM()
        {
            return _bloodlustLeaderboardVM;
        }

        public static bool IsOpen => (_layer != null);

    }

}
