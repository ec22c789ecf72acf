/*
 * Exercises the feedback form end to end. The form is reached through the mod's settings page.
 * Tests drive it by setting and reading its bound values and clicking its Execute commands, and
 * its sends go over HTTP to a FeedbackServerHost that each test starts. FeedbackSession sets up
 * the environment every test needs and undoes it on Dispose, so each test holds one in a using.
 * Outcomes are read from three places: the form's StatusText and CanSend, the draft.json and
 * receipt.json files in the store, and the reports the server recorded. Sending completes in the
 * background, so Send and WaitOpened poll with deadlines.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using Bloodlust.Feedback;
using Bloodlust.Launcher;
using FeedbackServer;
using MCM.Abstractions.Base.Global;
using StandIn.Dialogs;
using TaleWorlds.InputSystem;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.Library;
using TaleWorlds.ScreenSystem;
using Xunit;

namespace Bloodlust.Tests
{
    // The feedback form: the settings button opens it on the next tick, the player fills
    // it in through the prefab's bindings, and FeedbackClient sends it to the stand-in server.
    public class FeedbackTests
    {
        /// <summary>
        /// Status texts are compared whole, so these must match the mod's wording exactly.
        /// </summary>
        private const string InvalidField = "Fill in the required fields and check the displayed length limits.";
        private const string Duplicate = "The server has already received this report. Do not send it again. Contact the author if no viewing receipt was returned.";
        private const string SaveFailed = "The draft could not be saved to disk. Its contents will be kept until you close the game.";

        [Fact]
        public void Feedback_ButtonOpensForm_DraftKept_EmptyTitleRefused_BugReportWithFilesReceived()
        {
            using var s = new FeedbackSession();
            FluentGlobalSettings page = GlobalSettingsRegistry.Get("Bloodlust");
            // The feedback button's group must be the first group by Order, which puts it at the
            // top of the settings page.
            Assert.Same(page.Groups.OrderBy(g => g.Order).First(), page.GetRow("bloodlustFeedback").Group);

            GauntletMovieIdentifier form = s.OpenNew();
            // The custom text-area widget must be registered in the factory under its own name so
            // the form's prefab can use it.
            Assert.Equal(typeof(BloodlustFeedbackTextAreaWidget),
                UIResourceManager.WidgetFactory.GetBuiltinType(nameof(BloodlustFeedbackTextAreaWidget)));
            form.SetValue("Title", "Arrows vanish");
            // Cancel closes the form and saves the unsent draft to draft.json.
            form.Click("ExecuteCancel");
            s.Tick();
            Assert.Null(s.Form);
            Assert.Contains("Arrows vanish", File.ReadAllText(s.StoreFile("draft.json")));

            // Open, unlike OpenNew, continues the saved draft, so the title comes back.
            form = s.Open();
            Assert.Equal("Arrows vanish", form.GetValue("Title"));
            form.SetValue("Title", "");
            form.SetValue("Description", "Quivers empty after a siege.");
            // An empty title with a filled description must be refused locally; the Single assert
            // below proves nothing reached the server.
            form.Click("ExecuteSend");
            s.Tick();
            Assert.Equal(InvalidField, form.GetValue("StatusText"));

            string report = s.WriteFile("crash.html", "<html><body>crash</body></html>");
            string shot = s.WriteFile("shot.png", "\x89PNG fake image");
            // Each Enqueue supplies the path for the next file dialog, so it must come before the
            // click that opens that dialog.
            FileDialogStandIn.Enqueue(report);
            form.Click("ExecuteChooseReport");
            FileDialogStandIn.Enqueue(shot);
            form.Click("ExecuteChooseImages");
            s.Tick();
            Assert.Equal("crash.html", form.GetValue("ReportText"));
            Assert.Equal("shot.png", form.GetValue("Image1Name"));
            form.SetValue("Title", "Arrows vanish");
            form.SetValue("Steps", "1. Siege\n2. Look");
            form.SetValue("Contact", "me@example.org");
            // Sending with attachments is expected to use the "multipart" format; the
            // store-failure test, which attaches nothing, expects "json".
            s.Send(form);

            StoredFeedback got = Assert.Single(s.Server.Reports);
            Assert.Equal(("multipart", "bug", "Arrows vanish", "Quivers empty after a siege.", "1. Siege\n2. Look", "me@example.org"),
                (got.Format, got.Kind, got.Title, got.Description, got.Steps, got.Contact));
            Assert.Equal("crash.html", got.Report.FileName);
            // Attachments must arrive byte for byte, including the PNG content type derived from
            // the file.
            Assert.Equal(File.ReadAllBytes(report), got.Report.Content);
            StoredFile image = Assert.Single(got.Images);
            Assert.Equal(("shot.png", "image/png"), (image.FileName, image.ContentType));
            Assert.Equal(File.ReadAllBytes(shot), image.Content);
            using JsonDocument receipt = JsonDocument.Parse(File.ReadAllText(s.StoreFile("receipt.json")));
            Assert.Equal(got.Id.ToString("D"), receipt.RootElement.GetProperty("id").GetString());
            // The browser must be sent to the report's viewing page: the server's base URL, the id
            // in GUID "D" form, and the tracking token in the fragment.
            Assert.Equal(s.Server.BaseUrl + "/feedback/" + got.Id.ToString("D") + "#token=" + got.TrackingToken, s.WaitOpened());
            Assert.Null(s.Form);
            // A successful send closes the form and deletes the draft.
            Assert.False(File.Exists(s.StoreFile("draft.json")));
        }

        /// <summary>
        /// Each case fails the send a different way. Every failure must keep the form open, show
        /// its message, leave sending possible, and store nothing.
        /// </summary>
        [Theory]
        [InlineData("disabled", "Bloodlust feedback is not enabled on the server. Please contact the author. Your draft has been kept.")]
        [InlineData("rate limited", "Too many requests. Please wait about ten minutes before trying again. Your draft has been kept.")]
        [InlineData("other error", "The server could not accept the feedback (HTTP 405). Use GET. Your draft has been kept.")]
        [InlineData("down", "The feedback service could not be reached. Your content has been kept; you can retry later.")]
        public void Feedback_SendRefused_ShowsItsMessageAndKeepsTheDraft(string server, string message)
        {
            using var s = new FeedbackSession();
            if (server == "disabled") s.Server.Enabled = false;
            // With a limit of 1, this direct post uses up the allowance; the empty Reports assert
            // shows the post itself was not stored.
            if (server == "rate limited") { s.Server.RateLimit = 1; s.Post("{}"); }
            // Overrides the URL the session set with a path the server answers with 405; Dispose
            // clears the variable again.
            if (server == "other error") Environment.SetEnvironmentVariable("BLOODLUST_FEEDBACK_URL", s.Server.BaseUrl + "/elsewhere");
            if (server == "down") s.Server.Stop();
            GauntletMovieIdentifier form = s.OpenNew();
            form.SetValue("Title", "Horse stuck");
            form.SetValue("Description", "It does not move.");
            s.Send(form);

            Assert.Equal(message, form.GetValue("StatusText"));
            Assert.True((bool)form.GetValue("CanSend"));
            Assert.Empty(s.Server.Reports);
            Assert.Same(form, s.Form);
        }

        [Fact]
        public void Feedback_EscapeClosesTheForm_ADraftTheServerAlreadyHoldsGetsDuplicateMessageAndIsMarkedReceived()
        {
            using var s = new FeedbackSession();
            GauntletMovieIdentifier form = s.OpenNew();
            form.SetValue("Title", "Horse stuck");
            form.SetValue("Description", "It does not move.");
            // Escape is pressed and released before the first tick and the input frame is ended
            // before the second; the form is checked as closed only after both ticks.
            Input.SetKeyDown(InputKey.Escape, true);
            Input.SetKeyDown(InputKey.Escape, false);
            s.Tick();
            Input.EndFrame();
            s.Tick();
            Assert.Null(s.Form);
            // Posting a report with the draft's own ClientId directly to the server makes the
            // server already hold this submission before the form sends it.
            string clientId = s.ReadDraft().GetProperty("ClientId").GetString();
            s.Post("{\"client_id\":\"" + clientId + "\",\"kind\":\"bug\",\"title\":\"t\",\"description\":\"d\",\"consent\":true}");

            form = s.Open();
            s.Send(form);

            // On a duplicate, the form must block resending and record in the draft that the
            // server has the report, while the server still holds just the one report.
            Assert.Equal(Duplicate, form.GetValue("StatusText"));
            Assert.False((bool)form.GetValue("CanSend"));
            Assert.True(s.ReadDraft().GetProperty("SubmissionKnownReceived").GetBoolean());
            Assert.Single(s.Server.Reports);
        }

        [Fact]
        public void Feedback_StoreFailures_WarnAndKeepTheFormWorking()
        {
            using var s = new FeedbackSession();
            // A folder in the way of the file written first makes each save fail.
            Directory.CreateDirectory(s.StoreFile("draft.json.tmp"));
            // The same block for the receipt stays in place for the whole test.
            Directory.CreateDirectory(s.StoreFile("receipt.json.tmp"));
            GauntletMovieIdentifier form = s.OpenNew();
            form.SetValue("Title", "Kept in memory");
            form.Click("ExecuteCancel");
            s.Tick();
            // A failed save warns through InformationManager, but the draft stays in memory, so
            // reopening shows the title.
            Assert.Contains(InformationManager.Messages, m => m.Information == SaveFailed);
            form = s.Open();
            Assert.Equal("Kept in memory", form.GetValue("Title"));

            // Freeing only the draft path means the next save failure comes from the receipt. The
            // warning count is taken now so exactly one more warning can be expected after a
            // successful send.
            Directory.Delete(s.StoreFile("draft.json.tmp"));
            int warnings = InformationManager.Messages.Count(m => m.Information == SaveFailed);
            form.SetValue("Description", "Sent without attachments.");
            s.Send(form);
            Assert.Equal("json", Assert.Single(s.Server.Reports).Format);
            Assert.Equal(warnings + 1, InformationManager.Messages.Count(m => m.Information == SaveFailed));
            // The viewing page still opens even though the receipt could not be saved.
            Assert.NotNull(s.WaitOpened());
            Assert.Null(s.Form);

            // A corrupt draft must not break the form: it opens blank and sendable.
            File.WriteAllText(s.StoreFile("draft.json"), "not json");
            form = s.Open();
            Assert.Equal("", form.GetValue("Title"));
            Assert.True((bool)form.GetValue("CanSend"));
        }

        // One test's world: a started campaign, a fresh server the mod is pointed at, the draft
        // store under a private data folder, and a recording opener first on PATH in place of the
        // browser. Undone on Dispose.
        private sealed class FeedbackSession : IDisposable
        {
            /// <summary>
            /// Shared by every session in the process, so files such as a saved draft outlive one
            /// test. The root is deleted only at process exit.
            /// </summary>
            private static readonly string Root = Path.Combine(Path.GetTempPath(), "bloodlust-feedback-" + Environment.ProcessId);

            static FeedbackSession()
            {
                AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(Root, true);
            }

            /// <summary>
            /// Captured when the session is built, so Dispose can put PATH back.
            /// </summary>
            private readonly string _path = Environment.GetEnvironmentVariable("PATH");
            private readonly string _opened;
            private readonly ModuleLauncher _launcher;

            public FeedbackSession()
            {
                // The store's folder is in the user's local data folder: XDG_DATA_HOME, when it exists.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(Root, "data")).FullName);
                // Writes an executable xdg-open script that appends its first argument to the file
                // named by BLOODLUST_TEST_OPENED, then puts its folder first on PATH. A URL the
                // mod opens is then recorded instead of launching a browser.
                string bin = Directory.CreateDirectory(Path.Combine(Root, "bin")).FullName;
                // A GUID-named log per session keeps one test's recorded URL out of another's.
                _opened = Path.Combine(Root, "opened-" + Guid.NewGuid().ToString("N"));
                File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> \"$BLOODLUST_TEST_OPENED\"\n");
#pragma warning disable CA1416 // the opener that .NET looks for on PATH is a Unix one
                File.SetUnixFileMode(Path.Combine(bin, "xdg-open"), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
#pragma warning restore CA1416
                Environment.SetEnvironmentVariable("BLOODLUST_TEST_OPENED", _opened);
                Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + _path);
                Server = new FeedbackServerHost();
                Server.Start();
                // The server must be started before its BaseUrl exists to hand to the mod.
                Environment.SetEnvironmentVariable("BLOODLUST_FEEDBACK_URL", Server.BaseUrl);
                // Drops dialog answers queued by an earlier session.
                FileDialogStandIn.Reset();
                _launcher = ModuleLauncher.StartCampaign();
                Tick();
            }

            public FeedbackServerHost Server { get; }

            /// <summary>
            /// Null when the form is not on the top screen; tests use that to detect that it
            /// closed.
            /// </summary>
            public GauntletMovieIdentifier Form => ScreenManager.TopScreen?.Layers.OfType<GauntletLayer>()
                .SelectMany(l => l.Movies).FirstOrDefault(m => m.MovieName == "BloodlustFeedbackForm");

            /// <summary>
            /// On Unix, .NET resolves LocalApplicationData from XDG_DATA_HOME, so this points into
            /// the session's data folder under Root.
            /// </summary>
            public string StoreFile(string name) => Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Bloodlust", "Feedback", name);

            /// <summary>
            /// Advances the game by 0.016 s per tick.
            /// </summary>
            public void Tick() => _launcher.Tick(0.016f);

            // Presses the settings button; the form shows on the next tick.
            public GauntletMovieIdentifier Open()
            {
                GlobalSettingsRegistry.InvokeButton("Bloodlust", "bloodlustFeedback");
                Tick();
                // Fails fast instead of letting a test act on a null form.
                return Form ?? throw new InvalidOperationException("The feedback form did not open.");
            }

            public GauntletMovieIdentifier OpenNew()
            {
                // Open would continue any draft left in the shared store, so ExecuteNew starts an
                // empty one.
                GauntletMovieIdentifier form = Open();
                form.Click("ExecuteNew");
                Tick();
                return form;
            }

            // Clicks send and ticks until the answer is shown or the form has closed.
            public void Send(GauntletMovieIdentifier form)
            {
                form.Click("ExecuteSend");
                // The 20-second deadline makes a hung send fail the test instead of looping
                // forever. The do-while ticks at least once after the click, and the sleep gives
                // the background request time to progress.
                var deadline = DateTime.UtcNow.AddSeconds(20);
                do
                {
                    Thread.Sleep(10);
                    Tick();
                } while (Form != null && (string)form.GetValue("SendText") == "Sending..." && DateTime.UtcNow < deadline);
            }

            public string WaitOpened()
            {
                var deadline = DateTime.UtcNow.AddSeconds(10);
                while (!File.Exists(_opened) && DateTime.UtcNow < deadline) Thread.Sleep(10);
                return File.Exists(_opened) ? File.ReadAllText(_opened).Trim() : null;
            }

            public JsonElement ReadDraft() => JsonDocument.Parse(File.ReadAllText(StoreFile("draft.json"))).RootElement;

            public string WriteFile(string name, string text)
            {
                string path = Path.Combine(Directory.CreateDirectory(Path.Combine(Root, "files")).FullName, name);
                // Latin1 writes each character below 256 as one byte, so "\x89" becomes the single
                // byte 0x89 at the start of the fake PNG.
                File.WriteAllText(path, text, Encoding.Latin1);
                return path;
            }

            public void Post(string json)
            {
                using var http = new HttpClient();
                // Bypasses the form entirely and blocks until the server answers; the response
                // status is not checked.
                http.PostAsync(Server.BaseUrl + FeedbackServerHost.EndpointPath,
                    new StringContent(json, Encoding.UTF8, "application/json")).Result.Dispose();
            }

            public void Dispose()
            {
                // Cancels a form still open so a session does not end with the form on screen.
                if (Form != null)
                {
                    Form.Click("ExecuteCancel");
                    Tick();
                }
                Server.Stop();
                // Root is shared, so blocking directories left behind would make saves fail in
                // later sessions.
                foreach (string blocker in new[] { "draft.json.tmp", "receipt.json.tmp" })
                {
                    if (Directory.Exists(StoreFile(blocker))) Directory.Delete(StoreFile(blocker));
                }
                Environment.SetEnvironmentVariable("BLOODLUST_FEEDBACK_URL", null);
                Environment.SetEnvironmentVariable("PATH", _path);
                FileDialogStandIn.Reset();
            }
        }
    }
}
