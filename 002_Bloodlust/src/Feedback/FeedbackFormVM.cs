/*
 * Getters read straight from the draft, while each change to the kind, report or screenshots goes
 * through Edited, which calls markDirty and then RefreshDraft to rebuild the draft-dependent
 * labels and slots. RefreshDraft ends with RefreshEligibility, which derives every Can flag from
 * the busy state, whether the draft is known received, and the image count. Text edits go through
 * EditText, which writes and notifies only the edited field and leaves the labels and flags alone.
 * Commands check the Can flags before calling back, so those flags must be refreshed after any
 * change to the busy state or the draft.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using TaleWorlds.Library;

namespace Bloodlust.Feedback;

/// <summary>
/// The feedback form's state. It edits the draft object it is given (the controller saves that
/// same object) and calls markDirty after each edit. Sending, closing, starting a new draft,
/// opening the page and choosing files are handed to the controller's actions. The screenshots
/// are shown in six fixed slots, one per allowed image.
/// </summary>
internal sealed class FeedbackFormVM : ViewModel
{
    private readonly Action _submit;
    private readonly Action _markDirty;
    private readonly Action _close;
    private readonly Action _newDraft;
    private readonly Action _openPage;
    private readonly Action _chooseReport;
    private readonly Action _chooseImages;
    /// <summary>
    /// May be null; the getters then give empty text, RefreshDraft reads a new empty draft, and
    /// CanEdit stays false, which keeps the commands from dereferencing it.
    /// </summary>
    private FeedbackDraft _draft;
    private bool _isBusy;
    private bool _canEdit;
    private bool _canSend;
    private bool _canNew;
    private bool _canChooseReport;
    private bool _canChooseImages;
    private bool _canClearImages;
    private bool _isBug;
    private bool _isSuggestion;
    private bool _hasReport;
    /// <summary>
    /// The only text field given a start value; the other label fields stay null until
    /// RefreshValues fills them.
    /// </summary>
    private string _statusText = string.Empty;
    private string _bugText;
    private string _suggestionText;
    private string _hintText;
    private string _formHintText;
    private string _titleLabel;
    private string _descriptionLabel;
    private string _stepsLabel;
    private string _contactLabel;
    private string _reportText;
    private string _chooseReportText;
    private string _removeReportText;
    private string _imagesStatusText;
    private string _chooseImagesText;
    private string _clearImagesText;
    private string _removeImageText;
    private string _versionsText;
    private string _consentText;
    private string _sendText;
    private string _cancelText;
    private string _newText;
    private string _openPageText;
    /// <summary>
    /// The slot properties read indexes 0 to 5 directly, so this array must hold at least six
    /// entries; a null entry marks an unused slot.
    /// </summary>
    private readonly string[] _imageNames = new string[FeedbackClient.MaxImages];

    public FeedbackFormVM(FeedbackDraft draft, Action submit, Action markDirty, Action close,
        Action newDraft, Action openPage, Action chooseReport, Action chooseImages)
    {
        _draft = draft;
        _submit = submit;
        _markDirty = markDirty;
        _close = close;
        _newDraft = newDraft;
        _openPage = openPage;
        _chooseReport = chooseReport;
        _chooseImages = chooseImages;
        // Called last so every label, slot and flag reflects the draft just stored; before it all
        // Can flags are false and the labels are null.
        RefreshValues();
    }

    public override void RefreshValues()
    {
        base.RefreshValues();
        // Only fixed labels are set here; the title, description, hint, report, count, version and
        // send labels depend on the draft or the busy state and are set by RefreshDraft and
        // RefreshEligibility.
        BugText = FeedbackTexts.Bug;
        SuggestionText = FeedbackTexts.Suggestion;
        FormHintText = FeedbackTexts.FormHint;
        StepsLabel = FeedbackTexts.Steps;
        ContactLabel = FeedbackTexts.Contact;
        ChooseReportText = FeedbackTexts.ChooseReport;
        RemoveReportText = FeedbackTexts.RemoveReport;
        ChooseImagesText = FeedbackTexts.ChooseImages;
        ClearImagesText = FeedbackTexts.ClearImages;
        RemoveImageText = FeedbackTexts.RemoveImage;
        ConsentText = FeedbackTexts.Consent;
        CancelText = FeedbackTexts.Cancel;
        NewText = FeedbackTexts.New;
        OpenPageText = FeedbackTexts.OpenPage;
        RefreshDraft();
    }

    public void SetDraft(FeedbackDraft draft)
    {
        // Swapping drafts is not an edit, so markDirty is not called, and the old status line is
        // cleared.
        _draft = draft;
        StatusText = string.Empty;
        RefreshDraft();
    }

    public void SetBusy(bool busy)
    {
        IsBusy = busy;
        // Only the flags and the send label depend on the busy state, so the full RefreshDraft is
        // not needed.
        RefreshEligibility();
    }

    public void SetStatus(string status) { StatusText = status ?? string.Empty; }

    public void SetReport(string path)
    {
        // A null path is stored as an empty string, the same value ExecuteRemoveReport writes.
        _draft.ReportPath = path ?? string.Empty;
        Edited();
    }

    public void SetImages(string[] paths)
    {
        // Stored as a copy, so later changes to the caller's array do not alter the draft; null
        // becomes an empty array.
        _draft.ImagePaths = paths == null ? Array.Empty<string>() : (string[])paths.Clone();
        Edited();
    }

    public void RefreshEligibility()
    {
        // Example: a draft that is not received, holding 6 paths, while not busy gives CanEdit
        // true, CanChooseImages false because 6 < 6 fails, and CanClearImages true. A null draft
        // counts as 0 images with CanEdit false.
        var received = _draft?.SubmissionKnownReceived == true;
        var images = _draft?.ImagePaths?.Length ?? 0;
        CanEdit = _draft != null && !IsBusy && !received;
        CanSend = CanEdit;
        // Depends only on the busy state, so a new draft can be started even after the current one
        // is known received.
        CanNew = !IsBusy;
        CanChooseReport = CanEdit;
        CanChooseImages = CanEdit && images < FeedbackClient.MaxImages;
        CanClearImages = CanEdit && images > 0;
        SendText = IsBusy ? FeedbackTexts.SendingShort : FeedbackTexts.Send;
    }

    // Commands

    public void ExecuteSend()
    {
        // Checked again here, so a call while busy or after receipt does nothing.
        if (!CanSend) return;
        _submit?.Invoke();
    }

    /// <summary>
    /// Cancel and the page link have no guard and work even while busy.
    /// </summary>
    public void ExecuteCancel() { _close?.Invoke(); }

    public void ExecuteNew()
    {
        if (CanNew) _newDraft?.Invoke();
    }

    public void ExecuteOpenPage() { _openPage?.Invoke(); }

    public void ExecuteChooseReport()
    {
        if (CanChooseReport) _chooseReport?.Invoke();
    }

    public void ExecuteChooseImages()
    {
        if (CanChooseImages) _chooseImages?.Invoke();
    }

    /// <summary>
    /// These strings must match the ones RefreshDraft compares against, or neither IsBug nor
    /// IsSuggestion turns on.
    /// </summary>
    public void ExecuteSelectBug() { SetKind("bug"); }

    public void ExecuteSelectSuggestion() { SetKind("suggestion"); }

    public void ExecuteRemoveReport()
    {
        // CanEdit is false whenever _draft is null, so the short-circuit keeps _draft.HasReport
        // from being read without a draft.
        if (!CanEdit || !_draft.HasReport) return;
        _draft.ReportPath = string.Empty;
        Edited();
    }

    public void ExecuteClearImages()
    {
        if (!CanEdit || !_draft.HasImages) return;
        _draft.ImagePaths = Array.Empty<string>();
        Edited();
    }

    /// <summary>
    /// Slot buttons map to zero-based indexes, so slot N removes the Nth path; later paths move up
    /// one slot on the refresh.
    /// </summary>
    public void ExecuteRemoveImage1() { RemoveImage(0); }
    public void ExecuteRemoveImage2() { RemoveImage(1); }
    public void ExecuteRemoveImage3() { RemoveImage(2); }
    public void ExecuteRemoveImage4() { RemoveImage(3); }
    public void ExecuteRemoveImage5() { RemoveImage(4); }
    public void ExecuteRemoveImage6() { RemoveImage(5); }

    // The draft's editable fields

    [DataSourceProperty]
    public string Title
    {
        // There is no backing field, so these four fields are announced explicitly by RefreshDraft
        // and EditText.
        get => _draft?.Title ?? string.Empty;
        // EditText receives the property name, here Title, through CallerMemberName.
        set => EditText(value, _draft?.Title, v => _draft.Title = v);
    }

    [DataSourceProperty]
    public string Description
    {
        get => _draft?.Description ?? string.Empty;
        set => EditText(value, _draft?.Description, v => _draft.Description = v);
    }

    [DataSourceProperty]
    public string Steps
    {
        get => _draft?.Steps ?? string.Empty;
        set => EditText(value, _draft?.Steps, v => _draft.Steps = v);
    }

    [DataSourceProperty]
    public string Contact
    {
        get => _draft?.Contact ?? string.Empty;
        set => EditText(value, _draft?.Contact, v => _draft.Contact = v);
    }

    // State

    [DataSourceProperty] public bool IsBusy { get => _isBusy; set => Set(ref _isBusy, value); }
    /// <summary>
    /// Written only by RefreshEligibility; Set notifies the view just when a value actually
    /// changes.
    /// </summary>
    [DataSourceProperty] public bool CanEdit { get => _canEdit; set => Set(ref _canEdit, value); }
    [DataSourceProperty] public bool CanSend { get => _canSend; set => Set(ref _canSend, value); }
    [DataSourceProperty] public bool CanNew { get => _canNew; set => Set(ref _canNew, value); }
    [DataSourceProperty] public bool CanChooseReport { get => _canChooseReport; set => Set(ref _canChooseReport, value); }
    [DataSourceProperty] public bool CanChooseImages { get => _canChooseImages; set => Set(ref _canChooseImages, value); }
    [DataSourceProperty] public bool CanClearImages { get => _canClearImages; set => Set(ref _canClearImages, value); }
    [DataSourceProperty] public bool IsBug { get => _isBug; set => Set(ref _isBug, value); }
    [DataSourceProperty] public bool IsSuggestion { get => _isSuggestion; set => Set(ref _isSuggestion, value); }
    [DataSourceProperty] public bool HasReport { get => _hasReport; set => Set(ref _hasReport, value); }
    [DataSourceProperty] public string StatusText { get => _statusText; set => Set(ref _statusText, value); }

    // Labels

    [DataSourceProperty] public string BugText { get => _bugText; set => Set(ref _bugText, value); }
    [DataSourceProperty] public string SuggestionText { get => _suggestionText; set => Set(ref _suggestionText, value); }
    [DataSourceProperty] public string HintText { get => _hintText; set => Set(ref _hintText, value); }
    [DataSourceProperty] public string FormHintText { get => _formHintText; set => Set(ref _formHintText, value); }
    [DataSourceProperty] public string TitleLabel { get => _titleLabel; set => Set(ref _titleLabel, value); }
    [DataSourceProperty] public string DescriptionLabel { get => _descriptionLabel; set => Set(ref _descriptionLabel, value); }
    [DataSourceProperty] public string StepsLabel { get => _stepsLabel; set => Set(ref _stepsLabel, value); }
    [DataSourceProperty] public string ContactLabel { get => _contactLabel; set => Set(ref _contactLabel, value); }
    [DataSourceProperty] public string ReportText { get => _reportText; set => Set(ref _reportText, value); }
    [DataSourceProperty] public string ChooseReportText { get => _chooseReportText; set => Set(ref _chooseReportText, value); }
    [DataSourceProperty] public string RemoveReportText { get => _removeReportText; set => Set(ref _removeReportText, value); }
    [DataSourceProperty] public string ImagesStatusText { get => _imagesStatusText; set => Set(ref _imagesStatusText, value); }
    [DataSourceProperty] public string ChooseImagesText { get => _chooseImagesText; set => Set(ref _chooseImagesText, value); }
    [DataSourceProperty] public string ClearImagesText { get => _clearImagesText; set => Set(ref _clearImagesText, value); }
    [DataSourceProperty] public string RemoveImageText { get => _removeImageText; set => Set(ref _removeImageText, value); }
    [DataSourceProperty] public string VersionsText { get => _versionsText; set => Set(ref _versionsText, value); }
    [DataSourceProperty] public string ConsentText { get => _consentText; set => Set(ref _consentText, value); }
    [DataSourceProperty] public string SendText { get => _sendText; set => Set(ref _sendText, value); }
    [DataSourceProperty] public string CancelText { get => _cancelText; set => Set(ref _cancelText, value); }
    [DataSourceProperty] public string NewText { get => _newText; set => Set(ref _newText, value); }
    [DataSourceProperty] public string OpenPageText { get => _openPageText; set => Set(ref _openPageText, value); }

    // Screenshot slots: the file name shown in each slot, empty when the slot is unused.

    [DataSourceProperty] public string Image1Name => _imageNames[0] ?? string.Empty;
    [DataSourceProperty] public string Image2Name => _imageNames[1] ?? string.Empty;
    [DataSourceProperty] public string Image3Name => _imageNames[2] ?? string.Empty;
    [DataSourceProperty] public string Image4Name => _imageNames[3] ?? string.Empty;
    [DataSourceProperty] public string Image5Name => _imageNames[4] ?? string.Empty;
    [DataSourceProperty] public string Image6Name => _imageNames[5] ?? string.Empty;
    /// <summary>
    /// Computed from _imageNames, so these are announced only when RefreshDraft calls for them.
    /// </summary>
    [DataSourceProperty] public bool HasImage1 => _imageNames[0] != null;
    [DataSourceProperty] public bool HasImage2 => _imageNames[1] != null;
    [DataSourceProperty] public bool HasImage3 => _imageNames[2] != null;
    [DataSourceProperty] public bool HasImage4 => _imageNames[3] != null;
    [DataSourceProperty] public bool HasImage5 => _imageNames[4] != null;
    [DataSourceProperty] public bool HasImage6 => _imageNames[5] != null;

    private void SetKind(string kind)
    {
        // Picking the kind already chosen returns early, so the draft is not marked dirty.
        if (!CanEdit || _draft.Kind == kind) return;
        _draft.Kind = kind;
        Edited();
    }

    private void RemoveImage(int index)
    {
        // An index past the end is ignored; for example, pressing slot 5 with three images does
        // nothing.
        if (!CanEdit || _draft.ImagePaths == null || index >= _draft.ImagePaths.Length) return;
        // Keeps every path except the one at index; [a, b, c] with index 1 becomes [a, c].
        _draft.ImagePaths = _draft.ImagePaths.Where((_, i) => i != index).ToArray();
        Edited();
    }

    // A text edited while the form is locked (sending, or already received) is refused, and the
    // kept value is announced again so the bound text box shows it.
    private void EditText(string value, string current, Action<string> write, [CallerMemberName] string name = null)
    {
        // Null from the view counts as empty text, and an unchanged value returns without marking
        // the draft dirty.
        value ??= string.Empty;
        if (_draft == null || value == current) return;
        if (!CanEdit)
        {
            // The refused value is dropped, and announcing the kept one makes the bound text box
            // show it again.
            OnPropertyChangedWithValue(current ?? string.Empty, name);
            return;
        }
        write(value);
        OnPropertyChangedWithValue(value, name);
        // Called after the write, so the draft already holds the new text when the controller is
        // told.
        _markDirty?.Invoke();
    }

    private void Edited()
    {
        // Dirty comes first, then RefreshDraft recomputes the labels, slots and flags that the
        // edit may have changed.
        _markDirty?.Invoke();
        RefreshDraft();
    }

    // Labels and slots that follow the draft: its kind, its report and its screenshots.
    private void RefreshDraft()
    {
        // A new empty draft is read when there is none, so the labels still get their default
        // values.
        var draft = _draft ?? new FeedbackDraft();
        // The four text fields have no setter calls here, so their current values are pushed to
        // the view by name.
        OnPropertyChangedWithValue(Title, nameof(Title));
        OnPropertyChangedWithValue(Description, nameof(Description));
        OnPropertyChangedWithValue(Steps, nameof(Steps));
        OnPropertyChangedWithValue(Contact, nameof(Contact));
        IsBug = draft.Kind == "bug";
        IsSuggestion = draft.Kind == "suggestion";
        HasReport = draft.HasReport;
        HintText = IsSuggestion ? FeedbackTexts.SuggestionHint : FeedbackTexts.BugHint;
        // An attached report makes the title optional whatever the kind; otherwise the label
        // follows the kind, with the generic label when the kind is neither bug nor suggestion.
        TitleLabel = draft.HasReport ? FeedbackTexts.ReportTitleOptional
            : IsBug ? FeedbackTexts.BugTitle : IsSuggestion ? FeedbackTexts.SuggestionTitle : FeedbackTexts.Title;
        DescriptionLabel = draft.HasReport ? FeedbackTexts.ReportDescriptionOptional
            : IsBug ? FeedbackTexts.BugDescription : IsSuggestion ? FeedbackTexts.SuggestionDescription : FeedbackTexts.Description;
        // Only the file name is shown, not the folder part of the stored path.
        ReportText = draft.HasReport ? Path.GetFileName(draft.ReportPath) : FeedbackTexts.NoReport;
        var images = draft.ImagePaths ?? Array.Empty<string>();
        ImagesStatusText = FeedbackTexts.ImagesStatus.SetTextVariable("COUNT", images.Length).ToString();
        VersionsText = FeedbackTexts.Versions.SetTextVariable("MOD_VERSION", draft.ModVersion ?? string.Empty)
            .SetTextVariable("GAME_VERSION", draft.GameVersion ?? string.Empty).ToString();
        // Example: two paths fill slots 0 and 1 with file names and set slots 2 to 5 to null, so
        // HasImage3 through HasImage6 read false. Paths beyond the last slot are not shown.
        for (var i = 0; i < _imageNames.Length; i++)
            _imageNames[i] = i < images.Length ? Path.GetFileName(images[i]) : null;
        // The slot properties have no setters, so each must be announced after the array changes.
        OnPropertyChangedWithValue(Image1Name, nameof(Image1Name));
        OnPropertyChangedWithValue(Image2Name, nameof(Image2Name));
        OnPropertyChangedWithValue(Image3Name, nameof(Image3Name));
        OnPropertyChangedWithValue(Image4Name, nameof(Image4Name));
        OnPropertyChangedWithValue(Image5Name, nameof(Image5Name));
        OnPropertyChangedWithValue(Image6Name, nameof(Image6Name));
        OnPropertyChangedWithValue(HasImage1, nameof(HasImage1));
        OnPropertyChangedWithValue(HasImage2, nameof(HasImage2));
        OnPropertyChangedWithValue(HasImage3, nameof(HasImage3));
        OnPropertyChangedWithValue(HasImage4, nameof(HasImage4));
        OnPropertyChangedWithValue(HasImage5, nameof(HasImage5));
        OnPropertyChangedWithValue(HasImage6, nameof(HasImage6));
        // Comes last because CanChooseImages and CanClearImages depend on the image count just
        // read.
        RefreshEligibility();
    }

    private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
    {
        // The static Equals also handles null on either side; an unchanged value sends no
        // notification.
        if (Equals(field, value)) return;
        field = value;
        OnPropertyChangedWithValue(value, name);
    }
}
