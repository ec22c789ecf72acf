/*
 * Drives the feedback form from the game's update loop. Form callbacks and network results are
 * queued into UiActions and run only inside Tick, so draft, view model and submission state change
 * in one place. Open lazily creates the store and loads the saved draft and last receipt. Submit
 * validates, then hands a snapshot to SendAsync, which awaits the client and enqueues the outcome.
 * Edits are autosaved about a second after the first change, and also when the form closes and
 * after each state change.
 */
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BloodLust.constants;
using BloodLust.helpers;
using TaleWorlds.Library;

namespace Bloodlust.Feedback;

internal static class FeedbackController
{
    private static readonly ConcurrentQueue<Action> UiActions = new ConcurrentQueue<Action>();
    private static FeedbackStore _store;
    private static FeedbackClient _client;
    private static FeedbackDraft _draft;
    private static FeedbackReceipt _lastReceipt;
    private static FeedbackFormVM _viewModel;
    private static bool _submitting;
    private static bool _draftDirty;
    private static DateTime _nextSave;
    private static bool _draftSaveWarningShown;

    public static void Tick()
    {
        // Only the actions present at the start are run. Actions enqueued during the drain, such
        // as Submit queued by a callback, wait for the next Tick. A failing action is logged and
        // does not stop the rest.
        var count = UiActions.Count;
        while (count-- > 0 && UiActions.TryDequeue(out var action))
        {
            try { action(); }
            catch (Exception) { Log.ErrorMessage(FeedbackTexts.FormUnavailable); }
        }
        if (_draftDirty && DateTime.UtcNow >= _nextSave) SaveDraft();
        FeedbackFormLayer.Tick();
    }

    public static void Open()
    {
        UiActions.Enqueue(() =>
        {
            if (FeedbackFormLayer.IsOpen) { FeedbackFormLayer.Focus(); return; }
            if (_submitting) { Log.CommonMessage(FeedbackTexts.Sending); return; }
            // Drafts and receipts are kept under the user's local application data folder, in
            // Bloodlust\Feedback.
            _store ??= new FeedbackStore(Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                "Bloodlust", "Feedback"));
            _draft ??= _store.LoadDraft() ?? new FeedbackDraft();
            _lastReceipt ??= _store.LoadReceipt();
            RefreshVersions();
            // The submit callback marks the form busy at once but defers the real Submit to the
            // next Tick. Submit clears busy again if validation fails.
            _viewModel = new FeedbackFormVM(_draft,
                () => { _viewModel.SetBusy(true); UiActions.Enqueue(Submit); },
                MarkDirty,
                () => UiActions.Enqueue(FeedbackFormLayer.RequestClose),
                () => UiActions.Enqueue(NewDraft),
                () => UiActions.Enqueue(OpenPage),
                () => UiActions.Enqueue(ChooseReport),
                () => UiActions.Enqueue(ChooseImages));
            // Reopening a draft that already reached the server shows success only when its
            // receipt can be viewed.
            if (_draft.SubmissionKnownReceived)
                _viewModel.SetStatus((_draft.Receipt?.CanView == true)
                    ? FeedbackTexts.Success : FeedbackTexts.ReceiptUnavailable);
            // If the layer cannot be shown, the view model is dropped so later callbacks see no
            // form.
            if (!FeedbackFormLayer.Show(_viewModel, OnClosed))
            {
                _viewModel = null;
                Log.ErrorMessage(FeedbackTexts.FormUnavailable);
            }
        });
    }

    private static void OnClosed()
    {
        SaveDraft();
        _viewModel = null;
    }

    /// <summary>
    /// The deadline is set only by the first edit after a save. Edits at 0, 0.5 and 0.9 seconds
    /// therefore save on the first Tick after 1 second, instead of being postponed while the player
    /// keeps typing.
    /// </summary>
    private static void MarkDirty()
    {
        if (!_draftDirty) _nextSave = DateTime.UtcNow.AddSeconds(1);
        _draftDirty = true;
    }

    /// <summary>
    /// The dirty flag is cleared even when there is nothing to save. A failed save warns only once
    /// per session.
    /// </summary>
    private static void SaveDraft()
    {
        _draftDirty = false;
        if (_draft == null || _store == null) return;
        if (!_store.SaveDraft(_draft) && !_draftSaveWarningShown)
        {
            _draftSaveWarningShown = true;
            Log.ErrorMessage(FeedbackTexts.SaveDraftFailed);
        }
    }

    private static void NewDraft()
    {
        if (_submitting || _viewModel == null) return;
        _draft = new FeedbackDraft();
        RefreshVersions();
        _viewModel.SetDraft(_draft);
        SaveDraft();
    }

    /// <summary>
    /// The chosen file is validated on a snapshot, so an invalid choice leaves the draft untouched
    /// and only shows a status.
    /// </summary>
    private static void ChooseReport()
    {
        if (_submitting || _viewModel?.CanChooseReport != true || _draft == null) return;
        try
        {
            var path = FeedbackReportPicker.Choose();
            if (path == null) return;
            var staged = _draft.Snapshot();
            staged.ReportPath = path;
            staged.ValidateReport();
            _viewModel.SetReport(path);
            SaveDraft();
        }
        catch (Exception) { _viewModel?.SetStatus(FeedbackTexts.InvalidReport); }
    }

    private static void RefreshVersions()
    {
        // The game version becomes empty if it cannot be read, which still passes validation.
        _draft.ModVersion = ConfigTextConstants.Version;
        try { _draft.GameVersion = ApplicationVersion.FromParametersFile(null).ToString(); }
        catch (Exception) { _draft.GameVersion = string.Empty; }
    }

    private static void ChooseImages()
    {
        if (_submitting || _viewModel?.CanChooseImages != true || _draft == null) return;
        try
        {
            var paths = FeedbackReportPicker.ChooseImages();
            if (paths == null || paths.Length == 0) return;
            var staged = _draft.Snapshot();
            // Paths are made absolute and deduplicated ignoring case. "shot.png" and "SHOT.PNG" in
            // the same folder therefore count once toward the six-image limit.
            staged.ImagePaths = staged.ImagePaths.Concat(paths)
                .Select(Path.GetFullPath).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            staged.ValidateImages();
            _viewModel.SetImages(staged.ImagePaths);
            SaveDraft();
        }
        catch (FeedbackImageException ex) { _viewModel?.SetStatus(ex.Message); }
        catch (Exception) { _viewModel?.SetStatus(FeedbackTexts.InvalidImages); }
    }

    private static void Submit()
    {
        if (_submitting || _draft == null) return;
        try
        {
            RefreshVersions();
            // Versions are refreshed before validating, so the request always carries current
            // values.
            _draft.Validate();
        }
        catch (ArgumentException ex)
        {
            _viewModel?.SetBusy(false);
            _viewModel?.SetStatus(ex is FeedbackImageException ? ex.Message : FeedbackTexts.InvalidField);
            return;
        }
        // Set before the request starts so Open, NewDraft, the file choosers and a second Submit
        // are refused until the result is applied.
        _submitting = true;
        SaveDraft();
        _viewModel?.SetStatus(FeedbackTexts.Sending);
        _client ??= new FeedbackClient(new HttpClient { Timeout = TimeSpan.FromSeconds(45) });
        // Not awaited. SendAsync catches its own exceptions and reports through the queue. The
        // snapshot keeps edits made while sending out of the request.
        SendAsync(_draft.Snapshot());
    }

    private static async Task SendAsync(FeedbackDraft snapshot)
    {
        FeedbackReceipt receipt;
        try
        {
            receipt = await _client.SubmitAsync(snapshot, true).ConfigureAwait(false);
            // The result is applied on the next Tick rather than on the thread where the await
            // resumed.
            UiActions.Enqueue(() =>
            {
                _submitting = false;
                // The draft is marked as received even without a viewable receipt, which blocks a
                // second submission of the same draft.
                _draft.SubmissionKnownReceived = true;
                _draft.Receipt = receipt.CanView ? receipt : null;
                if (receipt.CanView)
                {
                    _lastReceipt = receipt;
                    if (!_store.SaveReceipt(receipt))
                        Log.ErrorMessage(FeedbackTexts.SaveDraftFailed);
                }
                SaveDraft();
                _viewModel?.SetBusy(false);
                _viewModel?.RefreshEligibility();
                if (!receipt.CanView)
                {
                    _viewModel?.SetStatus(FeedbackTexts.ReceiptUnavailable);
                    Log.ErrorMessage(FeedbackTexts.ReceiptUnavailable);
                    return;
                }
                // The draft is cleared and the form closed only if the browser opened. Otherwise
                // the received draft stays, so the player can retry the page.
                if (FeedbackBrowser.TryOpen(receipt.ViewUrl))
                {
                    _store.ClearDraft();
                    _draft = null;
                    FeedbackFormLayer.RequestClose();
                    Log.CommonMessage(FeedbackTexts.Success);
                }
                else
                {
                    _viewModel?.SetStatus(FeedbackTexts.BrowserFailed);
                    Log.ErrorMessage(FeedbackTexts.BrowserFailed);
                }
            });
        }
        catch (Exception exception)
        {
            UiActions.Enqueue(() => ShowFailure(exception));
        }
    }

    private static void OpenPage()
    {
        // A draft delivered without a usable receipt must not show an older receipt's page. With
        // no receipt at all, TryOpen gets null and opens the mod page.
        if (_draft?.SubmissionKnownReceived == true && _draft.Receipt?.CanView != true)
        {
            _viewModel?.SetStatus(FeedbackTexts.ReceiptUnavailable);
            return;
        }
        var receipt = _draft?.Receipt ?? _lastReceipt;
        if (!FeedbackBrowser.TryOpen(receipt?.ViewUrl))
        {
            _viewModel?.SetStatus(FeedbackTexts.BrowserFailed);
            Log.ErrorMessage(FeedbackTexts.BrowserFailed);
        }
    }

    private static void ShowFailure(Exception exception)
    {
        _submitting = false;
        var message = FeedbackTexts.NetworkFailed;
        if (exception is FeedbackApiException api)
        {
            switch (api.StatusCode)
            {
                case 404: message = FeedbackTexts.Unavailable; break;
                // A 409 treats the draft as already delivered and saves that, so it is not sent
                // again.
                case 409: message = FeedbackTexts.Duplicate; _draft.SubmissionKnownReceived = true; SaveDraft(); break;
                case 429: message = FeedbackTexts.RateLimit; break;
                default: message = FeedbackTexts.HttpFailed.SetTextVariable("STATUS", api.StatusCode)
                    .SetTextVariable("DETAIL", api.Message).ToString(); break;
            }
        }
        else if (exception is FeedbackImageException) message = exception.Message;
        else if (exception is ArgumentException) message = FeedbackTexts.InvalidField;
        _viewModel?.SetBusy(false);
        _viewModel?.SetStatus(message);
        _viewModel?.RefreshEligibility();
        // Logs when the form has already closed, since the status would not be seen.
        if (_viewModel == null) Log.ErrorMessage(message);
    }
}
