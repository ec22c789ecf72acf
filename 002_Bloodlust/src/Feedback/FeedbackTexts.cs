/*
 * Supplies the player-facing strings of a feedback form along with two helpers. One cleans text
 * typed or pasted into its fields, and the other registers the form's text-area widget with the
 * Gauntlet widget factory. The sanitizer caps text by UTF-16 length while normalising line breaks
 * and stripping angle brackets and control characters. Registration checks widget metadata, then
 * the factory's built-in table, and writes into that table by reflection only when the name is
 * absent or mapped to another type.
 */
using System;
using System.Text;
using TaleWorlds.Localization;

namespace Bloodlust.Feedback
{
    /// <summary>
    /// Each getter builds a new TextObject on every read. The part inside "{=...}" is the
    /// localization key and the text after it is the fallback, so the string follows the language
    /// active when it is read. Keys must stay distinct, because entries sharing a key would show
    /// the same translation.
    /// </summary>
    internal static class FeedbackTexts
    {
        public static String Group => new TextObject("{=bl_feedback_group}Feedback").ToString();
        public static String Button => new TextObject("{=bl_feedback_button}Report a Bug / Suggest an Update").ToString();
        public static String ButtonHint => new TextObject("{=bl_feedback_button_hint}Fill in all fields in one form and confirm sending. After success, the feedback web page opens in your browser.").ToString();
        public static String Bug => new TextObject("{=bl_feedback_bug}Bug Report").ToString();
        public static String Suggestion => new TextObject("{=bl_feedback_suggestion}Update Suggestion").ToString();
        public static String BugHint => new TextObject("{=bl_feedback_bug_hint}Describe what went wrong, what you expected, and how to reproduce it. You can type, paste and add new lines directly below.").ToString();
        public static String SuggestionHint => new TextObject("{=bl_feedback_suggestion_hint}Describe the feature or change you want and why it would help. You can type, paste and add new lines directly below.").ToString();
        public static String BugTitle => new TextObject("{=bl_feedback_bug_title}Problem Title (Required, up to 160 characters)").ToString();
        public static String SuggestionTitle => new TextObject("{=bl_feedback_suggestion_title}Suggestion Title (Required, up to 160 characters)").ToString();
        public static String BugDescription => new TextObject("{=bl_feedback_bug_description}What Happened / Expected Result (Required, up to 20000 characters)").ToString();
        public static String SuggestionDescription => new TextObject("{=bl_feedback_suggestion_description}Suggested Changes and Reasons (Required, up to 20000 characters)").ToString();
        public static String Cancel => new TextObject("{=bl_feedback_cancel}Save Draft and Close").ToString();
        public static String Send => new TextObject("{=bl_feedback_send}Confirm and Send").ToString();
        public static String New => new TextObject("{=bl_feedback_new}Clear and Start New").ToString();
        public static String Title => new TextObject("{=bl_feedback_title}Title (Required, up to 160 characters)").ToString();
        public static String Description => new TextObject("{=bl_feedback_description}Description (Required, up to 20000 characters)").ToString();
        public static String Steps => new TextObject("{=bl_feedback_steps}Steps to Reproduce (Optional, up to 10000 characters)").ToString();
        public static String Contact => new TextObject("{=bl_feedback_contact}Contact (Optional, up to 200 characters)").ToString();
        public static String Sending => new TextObject("{=bl_feedback_sending}Sending feedback. Please wait; repeated clicks will not send it again.").ToString();
        public static String SendingShort => new TextObject("{=bl_feedback_sending_short}Sending...").ToString();
        public static String FormHint => new TextObject("{=bl_feedback_form_hint}Choose a type and fill in the title and description. Multiline text and pasting are supported; the remaining fields are optional.").ToString();
        public static String Consent => new TextObject("{=bl_feedback_consent}Confirm and Send shares these fields, versions and selected reports or screenshots with the author. Check attachments for private information first.").ToString();
        public static String ChooseImages => new TextObject("{=bl_feedback_choose_images}Add Screenshots").ToString();
        public static String ClearImages => new TextObject("{=bl_feedback_clear_images}Clear Screenshots").ToString();
        public static String RemoveImage => new TextObject("{=bl_feedback_remove_image}Remove").ToString();
        public static String ImageFileFilter => new TextObject("{=bl_feedback_image_file_filter}Screenshots (PNG, JPG, JPEG, WebP)").ToString();
        /// <summary>
        /// This stays a TextObject so the caller can set {COUNT} before converting it. The counts
        /// and sizes quoted in these messages are display text only and enforce nothing here.
        /// </summary>
        public static TextObject ImagesStatus => new TextObject("{=bl_feedback_images_status}Screenshots: {COUNT}/6. PNG/JPG/WebP, up to 8 MB each and 20 MB total.");
        public static String InvalidImages => new TextObject("{=bl_feedback_invalid_images}Select existing, nonempty PNG, JPG/JPEG or WebP images up to 8 MB each. If an image was moved, remove it and select it again.").ToString();
        public static String ImageCountLimit => new TextObject("{=bl_feedback_image_count_limit}You can attach up to six screenshots. Remove an image before adding more.").ToString();
        public static String ImageTotalLimit => new TextObject("{=bl_feedback_image_total_limit}Screenshots exceed 20 MB in total. Remove some images or choose smaller files.").ToString();
        public static String OpenPage => new TextObject("{=bl_feedback_open_page}View My Feedback").ToString();
        public static String ChooseReport => new TextObject("{=bl_feedback_choose_report}Choose HTML Report").ToString();
        public static String RemoveReport => new TextObject("{=bl_feedback_remove_report}Remove Attachment").ToString();
        public static String NoReport => new TextObject("{=bl_feedback_no_report}Optional: attach an ExceptionSentry .html / .htm report, up to 25 MB.").ToString();
        public static String InvalidReport => new TextObject("{=bl_feedback_invalid_report}Choose an existing HTML report, not empty and no larger than 25 MB.").ToString();
        public static String ReportFileFilter => new TextObject("{=bl_feedback_report_file_filter}HTML crash reports").ToString();
        public static String ReportTitleOptional => new TextObject("{=bl_feedback_report_title_optional}Title (Optional with a report, up to 160 characters)").ToString();
        public static String ReportDescriptionOptional => new TextObject("{=bl_feedback_report_description_optional}Additional Details (Optional with a report, up to 20000 characters)").ToString();
        public static String FormUnavailable => new TextObject("{=bl_feedback_form_unavailable}The feedback form could not be opened. Check that the latest GUI files are installed.").ToString();
        public static String BrowserFailed => new TextObject("{=bl_feedback_browser_failed}The browser could not be opened. Your feedback was received; use View My Feedback to reopen its saved detail page. Do not submit it again.").ToString();
        public static String ReceiptUnavailable => new TextObject("{=bl_feedback_receipt_unavailable}The server received this feedback, but no usable viewing receipt was returned. Do not submit it again; contact the author for help.").ToString();
        public static String SaveDraftFailed => new TextObject("{=bl_feedback_draft_save_failed}The draft could not be saved to disk. Its contents will be kept until you close the game.").ToString();
        public static String InvalidField => new TextObject("{=bl_feedback_invalid_field}Fill in the required fields and check the displayed length limits.").ToString();
        public static String Unavailable => new TextObject("{=bl_feedback_unavailable}Bloodlust feedback is not enabled on the server. Please contact the author. Your draft has been kept.").ToString();
        public static String Duplicate => new TextObject("{=bl_feedback_duplicate}The server has already received this report. Do not send it again. Contact the author if no viewing receipt was returned.").ToString();
        public static String RateLimit => new TextObject("{=bl_feedback_rate_limit}Too many requests. Please wait about ten minutes before trying again. Your draft has been kept.").ToString();
        public static String NetworkFailed => new TextObject("{=bl_feedback_network_failed}The feedback service could not be reached. Your content has been kept; you can retry later.").ToString();
        public static String Success => new TextObject("{=bl_feedback_success}Feedback submitted. Opening your feedback details and progress.").ToString();
        /// <summary>
        /// Versions and HttpFailed stay TextObjects for the same reason, leaving MOD_VERSION,
        /// GAME_VERSION, STATUS and DETAIL for the caller to fill.
        /// </summary>
        public static TextObject Versions => new TextObject("{=bl_feedback_versions}Mod: {MOD_VERSION}    Game: {GAME_VERSION}");
        public static TextObject HttpFailed => new TextObject("{=bl_feedback_http_failed}The server could not accept the feedback (HTTP {STATUS}). {DETAIL} Your draft has been kept.");
    }

    /// <summary>
    /// These are stateless string helpers. Lengths are counted in UTF-16 code units, so a character
    /// stored as a surrogate pair uses two units of any limit.
    /// </summary>
    internal static class FeedbackTextSanitizer
    {
        /// <summary>
        /// A negative maximum becomes 20000, the figure the description labels show, while 0 and
        /// positive values pass through unchanged: -1 gives 20000 and 160 stays 160.
        /// </summary>
        public static Int32 ResolveUnboundedMaxChars(Int32 maxLength)
        {
            return maxLength < 0 ? 20000 : maxLength;
        }

        /// <summary>
        /// Values outside 0 to 65535 give an empty string. Others go through SanitizeMultiline with
        /// a limit of one, so a lone surrogate half comes back empty, '\r' comes back as "\n" and
        /// '&lt;' comes back as a space.
        /// </summary>
        public static String SanitizeCodePoint(Int32 codePoint, Boolean allowNewLines)
        {
            return codePoint < Char.MinValue || codePoint > Char.MaxValue
                ? String.Empty
                : SanitizeMultiline(((Char)codePoint).ToString(), 1);
        }

        /// <summary>
        /// Returns an empty string for null or empty text or a limit of 0 or less. Otherwise it
        /// copies one unit at a time until the input ends or the output reaches maxChars; for
        /// example, "a\r\nb&lt;c&gt;" with a limit of 10 becomes "a\nb c ", six units.
        /// </summary>
        public static String SanitizeMultiline(String text, Int32 maxChars)
        {
            if (String.IsNullOrEmpty(text) || maxChars <= 0)
            {
                return String.Empty;
            }

            // The capacity is the smaller of input length and limit, and the output never exceeds
            // it because each branch appends no more units than it consumes.
            var builder = new StringBuilder(Math.Min(text.Length, maxChars));
            // A surrogate pair that would cross the limit is skipped, and its low half is then
            // dropped by the lone-surrogate test, while later single units can still fit. For
            // example, "ab😀c" with a limit of 3 yields "abc".
            for (var index = 0; index < text.Length && builder.Length < maxChars; index++)
            {
                var character = text[index];
                // Both "\r\n" and a lone '\r' become one '\n', so pasted text has a single
                // line-break form and "\r\n" uses one unit of the limit, not two.
                if (character == '\r')
                {
                    if (index + 1 < text.Length && text[index + 1] == '\n')
                        index++;
                    builder.Append('\n');
                }
                else if (character == '\n' || character == '\t')
                {
                    // This branch comes before the control-character test, which would otherwise
                    // drop '\n' and '\t' as controls.
                    builder.Append(character);
                }
                else if (character == '<' || character == '>')
                {
                    // Brackets become a space rather than being dropped, so each still occupies
                    // one unit of output.
                    builder.Append(' ');
                }
                else if (Char.IsHighSurrogate(character))
                {
                    // Append complete pairs only so a paste cannot leave a dangling surrogate half.
                    if (index + 1 < text.Length && Char.IsLowSurrogate(text[index + 1]) && builder.Length + 2 <= maxChars)
                    {
                        builder.Append(character);
                        builder.Append(text[++index]);
                    }
                }
                else if (!Char.IsLowSurrogate(character) && !Char.IsControl(character))
                {
                    // Remove lone surrogates and other nondisplayable controls; keep ordinary whitespace.
                    builder.Append(character);
                }
            }
            return builder.ToString();
        }
    }

    internal static class FeedbackWidgetRegistration
    {
        /// <summary>
        /// A second call finds the type already mapped and returns at the early check, so repeated
        /// calls change nothing.
        /// </summary>
        public static void EnsureRegistered(TaleWorlds.GauntletUI.PrefabSystem.WidgetFactory factory)
        {
            if (factory == null)
                throw new InvalidOperationException("The UI widget factory is unavailable.");

            var widgetType = typeof(BloodlustFeedbackTextAreaWidget);
            // A KeyNotFoundException from the metadata lookup is treated as the type not yet being
            // known and triggers WidgetInfo.Refresh; any other exception propagates to the caller.
            try
            {
                TaleWorlds.GauntletUI.WidgetInfo.GetWidgetInfo(widgetType);
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                TaleWorlds.GauntletUI.WidgetInfo.Refresh();
            }

            // This returns early only when the name maps to this exact type; a different type
            // under the same short name falls through and is replaced below.
            if (factory.IsBuiltinType(widgetType.Name) && factory.GetBuiltinType(widgetType.Name) == widgetType)
                return;

            // The factory's non-public _builtinTypes field is read by reflection. If the field is
            // missing or holds anything other than Dictionary<string, Type>, the method throws
            // instead of continuing.
            var field = typeof(TaleWorlds.GauntletUI.PrefabSystem.WidgetFactory).GetField(
                "_builtinTypes",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (!(field?.GetValue(factory) is System.Collections.Generic.Dictionary<string, Type> builtins))
                throw new InvalidOperationException("The UI widget registry is unavailable.");

            // The indexer adds or overwrites, so an existing entry never raises a duplicate-key
            // error. The key is the short type name, not the namespace-qualified one.
            builtins[widgetType.Name] = widgetType;
        }
    }
}
