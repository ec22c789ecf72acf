/*
 * Shows the feedback form as a Gauntlet layer on the current top screen. The layer takes all input
 * and keeps focus while it is open. Show records the owner, model, close callback and previously
 * focused layer, and Tick enforces them each frame. Closing is requested by flag and carried out
 * in Tick, or directly when Show fails. It undoes everything and gives focus back to the earlier
 * layer or a fallback.
 */
using System;
using System.Linq;
using FeedbackScreenLayer = TaleWorlds.ScreenSystem.ScreenLayer;
using FeedbackWidgetFactory = TaleWorlds.Engine.GauntletUI.UIResourceManager;
using FeedbackScreenManager = TaleWorlds.ScreenSystem.ScreenManager;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.ScreenSystem;

namespace Bloodlust.Feedback;

internal static class FeedbackFormLayer
{
    private static ScreenBase _owner;
    private static FeedbackScreenLayer _previousFocus;
    private static GauntletLayer _layer;
    private static GauntletMovieIdentifier _movie;
    private static FeedbackFormVM _model;
    private static Action _closed;
    private static bool _closeRequested;

    public static bool IsOpen => _layer != null;

    /// <summary>
    /// When the form is already open, the existing form is focused and the new model and callback
    /// are ignored. State is stored before the try so CloseNow can undo a partial setup.
    /// </summary>
    public static bool Show(FeedbackFormVM model, Action closed)
    {
        if (IsOpen) { Focus(); return true; }
        var owner = FeedbackScreenManager.TopScreen;
        if (owner == null) return false;
        _owner = owner;
        _model = model;
        _closed = closed;
        _previousFocus = FeedbackScreenManager.FocusedLayer;
        try
        {
            FeedbackWidgetRegistration.EnsureRegistered(FeedbackWidgetFactory.WidgetFactory);
            _layer = new GauntletLayer("BloodlustFeedback", 200200, false);
            _layer.IsFocusLayer = true;
            _layer.InputRestrictions.SetInputRestrictions(true, InputUsageMask.All);
            var category = HotKeyManager.GetCategory("GenericPanelGameKeyCategory");
            if (category != null) _layer.Input.RegisterHotKeyCategory(category);
            owner.AddLayer(_layer);
            _movie = _layer.LoadMovie("BloodlustFeedbackForm", model);
            Focus();
            return true;
        }
        catch (Exception) { CloseNow(); return false; }
    }

    public static void Focus()
    {
        if (_layer == null) return;
        _layer.IsFocusLayer = true;
        _layer.InputRestrictions.SetInputRestrictions(true, InputUsageMask.All);
        FeedbackScreenManager.TrySetFocus(_layer);
    }

    public static void RequestClose() { _closeRequested = true; }

    /// <summary>
    /// The form closes if a close was requested or another screen moved on top of its owner. It
    /// takes focus back if another layer grabbed it, and the Exit hotkey requests a close for the
    /// next Tick.
    /// </summary>
    public static void Tick()
    {
        if (_layer == null) return;
        if (_closeRequested || FeedbackScreenManager.TopScreen != _owner)
        {
            CloseNow();
            return;
        }
        if (FeedbackScreenManager.FocusedLayer != _layer) Focus();
        if (_layer.Input.IsHotKeyReleased("Exit")) RequestClose();
    }

    /// <summary>
    /// Fields are cleared before any callback runs, so the close callback and any reentrant Show
    /// see the form as closed. The callback runs before the layer is removed and the model
    /// finalized.
    /// </summary>
    private static void CloseNow()
    {
        var owner = _owner;
        var layer = _layer;
        var movie = _movie;
        var model = _model;
        var focus = _previousFocus;
        var closed = _closed;
        _owner = null;
        _layer = null;
        _movie = null;
        _model = null;
        _closed = null;
        _previousFocus = null;
        _closeRequested = false;
        closed?.Invoke();
        if (layer != null)
        {
            layer.InputRestrictions.ResetInputRestrictions();
            layer.IsFocusLayer = false;
            if (movie != null) layer.ReleaseMovie(movie);
            owner?.RemoveLayer(layer);
        }
        model?.OnFinalize();
        // The earlier focus is restored only if that layer is still active and on screen.
        // Otherwise the topmost active focus layer is used.
        if (focus?.IsActive == true && FeedbackScreenManager.SortedLayers.Contains(focus))
            FeedbackScreenManager.TrySetFocus(focus);
        else
        {
            var fallback = FeedbackScreenManager.SortedLayers.LastOrDefault(l => l.IsActive && l.IsFocusLayer);
            if (fallback != null) FeedbackScreenManager.TrySetFocus(fallback);
        }
    }
}
