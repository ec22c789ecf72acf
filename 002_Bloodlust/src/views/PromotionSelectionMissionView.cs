/*
 * Shows a modal Gauntlet popup over a running mission where the player picks soldiers to promote,
 * and stops mission time while it is open. Show builds the view model from the player clan's
 * renown, adds a focused layer that takes all input, then adds a zero-speed time request. Closing
 * goes through CleanupLayer, whether it comes from the Exit hotkey, the view model's close
 * callback, the mission screen finalizing or an exception while opening. CleanupLayer tears down
 * the layer and then removes the time request. The static PromotionSelectionLayer finds the view
 * registered on the current mission and forwards calls to it.
 */
using System;
using System.Collections.Generic;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.View.MissionViews;
using TaleWorlds.MountAndBlade.View.Screens;
using TaleWorlds.ScreenSystem;

namespace BloodLust.views
{
    public sealed class PromotionSelectionMissionView : MissionView
    {
        /// <summary>
        /// Fixed id for the pause request, so ResumeMission removes only the time-speed request
        /// this view added.
        /// </summary>
        private const int PromotionPopupTimeSpeedRequestId = 91212014;

        private GauntletLayer _layer;
        private GauntletMovieIdentifier _movie;
        private PromotionSelectionVM _viewModel;
        /// <summary>
        /// True from PauseMission until ResumeMission, so a repeated pause or resume does nothing.
        /// </summary>
        private bool _missionTimePaused;

        /// <summary>
        /// The layer field doubles as the open flag: Show sets it and CleanupLayer nulls it.
        /// </summary>
        public bool IsOpen => _layer != null;

        /// <summary>
        /// Returns false with nothing changed when a popup is already open, the list is empty or no
        /// mission screen is found; returns true once the layer is added and time is paused.
        /// </summary>
        public bool Show(
            IReadOnlyList<PromotionCandidateData> candidates,
            Action<List<Agent>> onConfirm)
        {
            if (IsOpen || candidates.Count == 0)
            {
                return false;
            }

            // Falls back to the top screen when this view holds no MissionScreen; a top screen of
            // another type gives null.
            MissionScreen missionScreen = MissionScreen ?? ScreenManager.TopScreen as MissionScreen;
            if (missionScreen == null)
            {
                return false;
            }

            try
            {
                _viewModel = new PromotionSelectionVM(
                    candidates,
                    TaleWorlds.CampaignSystem.Clan.PlayerClan.Renown,
                    onConfirm,
                    Close);
                // Draw order is placed 100 above this view's own priority so the popup sits over
                // the other mission layers.
                _layer = new GauntletLayer("BloodlustPromotionSelection", ViewOrderPriority + 100, false);
                _movie = _layer.LoadMovie("BloodlustPromotionSelection", _viewModel);
                _layer.Input.RegisterHotKeyCategory(HotKeyManager.GetCategory("GenericCampaignPanelsGameKeyCategory"));
                _layer.Input.RegisterHotKeyCategory(HotKeyManager.GetCategory("GenericPanelGameKeyCategory"));
                // Keeps all input on this layer, so keys and clicks meant for the list do not
                // reach the battle.
                _layer.InputRestrictions.SetInputRestrictions(
                    true,
                    InputUsageMask.All);
                _layer.IsFocusLayer = true;
                missionScreen.AddLayer(_layer);
                ScreenManager.TrySetFocus(_layer);
                // Pausing comes after the layer is in place; if anything above throws,
                // CleanupLayer in the catch still resumes time.
                PauseMission();
                return true;
            }
            catch (Exception ex)
            {
                // Undoes a partial open: whichever of layer, movie and view model were already set
                // get released, and the screen may be null.
                CleanupLayer(missionScreen);
                InformationManager.DisplayMessage(new InformationMessage(
                    "Bloodlust: failed to open the promotion screen: " + ex.Message,
                    Colors.Red));
                return false;
            }
        }

        public override void OnMissionTick(float dt)
        {
            base.OnMissionTick(dt);
            // The null-conditional makes the check false while no layer exists, so the hotkey is
            // only polled while open.
            if (_layer?.Input.IsHotKeyReleased("Exit") == true)
            {
                Close();
            }
        }

        public override void OnMissionScreenFinalize()
        {
            // Closes before the base finalize so the popup and the pause do not outlive the
            // mission screen.
            Close();
            base.OnMissionScreenFinalize();
        }

        /// <summary>
        /// Also passed to the view model as its close callback; with nothing open it only clears
        /// fields and resumes time if paused.
        /// </summary>
        public void Close()
        {
            MissionScreen missionScreen = MissionScreen ?? ScreenManager.TopScreen as MissionScreen;
            CleanupLayer(missionScreen);
        }

        private void PauseMission()
        {
            if (_missionTimePaused || Mission.Current == null)
            {
                return;
            }

            // Adds the zero-speed request only when none with this id exists, so a leftover
            // request is not added twice.
            if (!Mission.Current.GetRequestedTimeSpeed(
                PromotionPopupTimeSpeedRequestId,
                out _))
            {
                Mission.Current.AddTimeSpeedRequest(
                    new Mission.TimeSpeedRequest(0.0f, PromotionPopupTimeSpeedRequestId));
            }

            _missionTimePaused = true;
        }

        private void ResumeMission()
        {
            if (!_missionTimePaused)
            {
                return;
            }

            // Removes the request only if it is still registered; the flag is cleared either way.
            if (Mission.Current != null &&
                Mission.Current.GetRequestedTimeSpeed(
                    PromotionPopupTimeSpeedRequestId,
                    out _))
            {
                Mission.Current.RemoveTimeSpeedRequest(
                    PromotionPopupTimeSpeedRequestId);
            }

            _missionTimePaused = false;
        }

        /// <summary>
        /// Order: lift input restrictions and focus, release the movie, remove the layer, finalize
        /// the view model, then resume time. All fields are nulled even without a layer, so a
        /// half-built state from Show is cleared too.
        /// </summary>
        private void CleanupLayer(MissionScreen screen)
        {
            if (_layer != null)
            {
                _layer.InputRestrictions.ResetInputRestrictions();
                _layer.IsFocusLayer = false;
                if (_movie != null)
                {
                    _layer.ReleaseMovie(_movie);
                }
                screen?.RemoveLayer(_layer);
            }

            _viewModel?.OnFinalize();
            _viewModel = null;
            _movie = null;
            _layer = null;
            ResumeMission();
        }
    }

    public static class PromotionSelectionLayer
    {
        /// <summary>
        /// Null when there is no current mission or no such behavior is registered on it.
        /// </summary>
        private static PromotionSelectionMissionView CurrentView
            => Mission.Current?.GetMissionBehavior<PromotionSelectionMissionView>();

        public static bool IsOpen
            => CurrentView?.IsOpen == true;

        public static void Show(
            IReadOnlyList<PromotionCandidateData> candidates,
            Action<List<Agent>> onConfirm)
        {
            PromotionSelectionMissionView view = CurrentView;
            // Only a missing view is reported; a false return from Show (already open, empty list,
            // no screen) stays silent.
            if (view == null || !view.Show(candidates, onConfirm))
            {
                if (view == null)
                {
                    InformationManager.DisplayMessage(new InformationMessage(
                        "Bloodlust: promotion mission view is unavailable.",
                        Colors.Red));
                }
            }
        }

        public static void Tick()
        {
            // The mission view owns keyboard handling and presentation.
        }

        public static void Close()
        {
            CurrentView?.Close();
        }
    }
}
