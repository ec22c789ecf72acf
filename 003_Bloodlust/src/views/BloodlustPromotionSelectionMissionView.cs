/*
 * Shows the promotion-selection popup as a Gauntlet layer over the mission screen and halts
 * mission time while it is open. Show builds the view model, layer and movie, registers hotkey
 * categories, focuses the layer and then pauses. Close can be reached from the Exit hotkey, from
 * the view model's close callback or from screen finalization, and it runs CleanupLayer, which
 * removes the layer, finalizes the view model, clears the fields and resumes time.
 * PromotionSelectionLayer is a static front end that finds this behavior on the current mission
 * and forwards calls to it.
 */
using System;
using System.Collections.Generic;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core.ViewModelCollection;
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
        /// A fixed id tags the zero-speed request, so it can be found and removed later without
        /// touching other time-speed requests.
        /// </summary>
        private const int PromotionPopupTimeSpeedRequestId = 9121_2014;

        private GauntletLayer _layer;
        private GauntletMovieIdentifier _movie;
        private PromotionSelectionVM _viewModel;
        /// <summary>
        /// Records whether this view added its pause, so PauseMission does not add it twice and
        /// ResumeMission removes it only once.
        /// </summary>
        private bool _missionTimePaused;

        public bool IsOpen => _layer != null;

        public bool Show(
            IReadOnlyList<PromotionCandidateData> candidates,
            Action<List<Agent>> onConfirm)
        {
            // Returns false without showing anything when a popup is already open or when there
            // are no candidates.
            if (IsOpen || candidates.Count == 0)
                return false;

            // The 'as' cast binds before '??', so this falls back to the top screen only when the
            // behavior has no MissionScreen of its own.
            var screen = base.MissionScreen ?? ScreenManager.TopScreen as MissionScreen;
            if (screen == null)
                return false;

            try
            {
                // The player clan's renown is passed in as the budget, and Close is passed as the
                // callback the view model uses to dismiss itself.
                _viewModel = new PromotionSelectionVM(candidates, Clan.PlayerClan.Renown, onConfirm, Close);
                // The order priority is set above this view's own, so the popup draws over the
                // rest of the mission UI.
                _layer = new GauntletLayer("BloodlustPromotionSelection", ViewOrderPriority + 100, false);
                _movie = _layer.LoadMovie("BloodlustPromotionSelection", _viewModel);
                // The generic panel category supplies the "Exit" hotkey that OnMissionTick checks.
                _layer.Input.RegisterHotKeyCategory(HotKeyManager.GetCategory("GenericCampaignPanelsGameKeyCategory"));
                _layer.Input.RegisterHotKeyCategory(HotKeyManager.GetCategory("GenericPanelGameKeyCategory"));
                _layer.InputRestrictions.SetInputRestrictions();
                _layer.IsFocusLayer = true;
                screen.AddLayer(_layer);
                ScreenManager.TrySetFocus(_layer);
                // Pausing comes last, so if an earlier step throws, the ResumeMission inside
                // CleanupLayer is a no-op because the pause flag is still unset.
                PauseMission();
                return true;
            }
            catch (Exception exception)
            {
                // Undoes any partial setup; CleanupLayer accepts fields that are still null.
                CleanupLayer(screen);
                InformationManager.DisplayMessage(new InformationMessage(
                    "Bloodlust: failed to open the promotion screen: " + exception.Message,
                    Colors.Red));
                return false;
            }
        }

        public override void OnMissionTick(float dt)
        {
            base.OnMissionTick(dt);

            // The comparison with true also covers a null layer, so no input is read while the
            // popup is closed.
            if (_layer?.Input.IsHotKeyReleased("Exit") == true)
                Close();
        }

        public override void OnMissionScreenFinalize()
        {
            // Closing before the base call removes the layer while the screen is still being torn
            // down.
            Close();
            base.OnMissionScreenFinalize();
        }

        public void Close()
        {
            // Uses the same screen lookup as Show; if it yields null, the fields are still cleared
            // and time is still resumed.
            var screen = base.MissionScreen ?? ScreenManager.TopScreen as MissionScreen;
            CleanupLayer(screen);
        }

        private void PauseMission()
        {
            if (_missionTimePaused || Mission.Current == null)
                return;

            // Checks for an existing request with this id so a duplicate zero-speed request is
            // never added.
            if (!Mission.Current.GetRequestedTimeSpeed(PromotionPopupTimeSpeedRequestId, out _))
                Mission.Current.AddTimeSpeedRequest(new Mission.TimeSpeedRequest(0f, PromotionPopupTimeSpeedRequestId));

            _missionTimePaused = true;
        }

        private void ResumeMission()
        {
            if (!_missionTimePaused)
                return;

            // The request is removed only if it is still present, which avoids removing an id that
            // no longer exists.
            if (Mission.Current != null && Mission.Current.GetRequestedTimeSpeed(PromotionPopupTimeSpeedRequestId, out _))
                Mission.Current.RemoveTimeSpeedRequest(PromotionPopupTimeSpeedRequestId);

            _missionTimePaused = false;
        }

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

            // The view model is finalized even when the layer was never created, for example when
            // LoadMovie threw.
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
        /// The behavior is looked up again on every access; this is null when there is no mission
        /// or the behavior is not part of it.
        /// </summary>
        private static PromotionSelectionMissionView CurrentView =>
            Mission.Current?.GetMissionBehavior<PromotionSelectionMissionView>();

        public static bool IsOpen => CurrentView?.IsOpen == true;

        public static void Show(
            IReadOnlyList<PromotionCandidateData> candidates,
            Action<List<Agent>> onConfirm)
        {
            var view = CurrentView;

            // A refusal from view.Show, such as an already open popup or no candidates, stays
            // silent; only a missing view produces a message.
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
        }

        public static void Close()
        {
            CurrentView?.Close();
        }
    }
}
