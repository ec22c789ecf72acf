using System;
using TaleWorlds.GauntletUI;
using TaleWorlds.GauntletUI.BaseTypes;

namespace Bloodlust.Feedback;

/// <summary>
/// The form's multi-line text box. Every way text gets in (the bound value, a typed character, a
/// paste) goes through FeedbackTextSanitizer and is cut at MaxLength; a negative MaxLength means
/// the 20000-character cap. Typing and pasting insert at the caret.
/// </summary>
public class BloodlustFeedbackTextAreaWidget : Widget
{
    private string _text = string.Empty;
    private int _maxLength = -1;
    private int _caretIndex;

    public BloodlustFeedbackTextAreaWidget(UIContext context) : base(context) { }

    public event Action<string> TextChanged;

    public int MaxLength
    {
        get => _maxLength;
        set
        {
            _maxLength = value;
            Text = _text;
        }
    }

    public string Text
    {
        get => _text;
        set => Replace(FeedbackTextSanitizer.SanitizeMultiline(value, Limit), null);
    }

    public int CaretIndex
    {
        get => _caretIndex;
        set => _caretIndex = Math.Max(0, Math.Min(value, _text.Length));
    }

    private int Limit => FeedbackTextSanitizer.ResolveUnboundedMaxChars(_maxLength);

    // A typed character: Enter arrives as '\r' and becomes a new line.
    public void TypeCharacter(int codePoint)
    {
        Insert(FeedbackTextSanitizer.SanitizeCodePoint(codePoint, true));
    }

    public void Paste(string text)
    {
        Insert(FeedbackTextSanitizer.SanitizeMultiline(text, Limit - _text.Length));
    }

    public void DeleteBackward()
    {
        if (_caretIndex == 0) return;
        var start = _caretIndex - 1;
        if (start > 0 && char.IsLowSurrogate(_text[start]) && char.IsHighSurrogate(_text[start - 1])) start--;
        Replace(_text.Remove(start, _caretIndex - start), start);
    }

    private void Insert(string text)
    {
        if (string.IsNullOrEmpty(text) || _text.Length + text.Length > Limit) return;
        Replace(_text.Insert(_caretIndex, text), _caretIndex + text.Length);
    }

    private void Replace(string text, int? caret)
    {
        var changed = text != _text;
        _text = text;
        CaretIndex = caret ?? text.Length;
        if (changed) TextChanged?.Invoke(text);
    }
}
