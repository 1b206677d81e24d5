/*
 * End-to-end tests of the anonymous incident report, driven by the host's text commands ("tap",
 * "type", "pick", "row", "answer"), each returning the screen as text that the asserts search.
 * Every test signs in afresh through OpenForm, which solves the captcha by reading the answer the
 * backend Store last issued. The tests share one AppFixture through the "App" collection, so the
 * server's Store, the home folder and the EHSIP_PHOTO variable carry over from test to test. The
 * static helpers UsePhoto, WithoutReportFolder and AddTile prepare the device side and are
 * internal so other test classes can reuse them.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using SkiaSharp;
using Xunit;

namespace Evnenor.Ehsip.Tests
{
    [Collection("App")]
    public class AnonymousReportTests
    {
        readonly AppFixture _app;

        public AnonymousReportTests(AppFixture app)
        {
            _app = app;
        }

        /// <summary>
        /// Signs in as server user "999", opens the report and types the captcha answer the Store
        /// recorded, so the screen it returns is the unlocked form.
        /// </summary>
        string OpenForm()
        {
            _app.SignIn("999");
            _app.Host.Run("tap reportButton");
            _app.Host.Run("type captchaEntry " + _app.Store.LastCaptchaAnswer);
            return _app.Host.Run("tap captchaButton");
        }

        [Fact]
        public void AWrongCaptchaAnswerGetsANewCaptchaAndTheRightOneUnlocksTheForm()
        {
            _app.SignIn("999");
            _app.Host.Run("tap reportButton");
            var answer = _app.Store.LastCaptchaAnswer;
            // Shifts each character up by one, wrapping 'Z' to 'A', so the typed answer always
            // differs from the real one: "K3Z" becomes "L4A".
            _app.Host.Run("type captchaEntry " + new string(answer.Select(c => c == 'Z' ? 'A' : (char)(c + 1)).ToArray()));

            // A wrong answer keeps the captcha on screen and makes the server issue a new answer.
            Assert.Contains("captchaLayout", _app.Host.Run("tap captchaButton"));
            Assert.NotEqual(answer, _app.Store.LastCaptchaAnswer);

            _app.Host.Run("type captchaEntry " + _app.Store.LastCaptchaAnswer);
            var form = _app.Host.Run("tap captchaButton");
            Assert.DoesNotContain("captchaLayout", form);
            Assert.Contains("site BindablePicker \"Which site?\" (item 0 of 7)", form);
        }

        [Fact]
        public void AGoodReportReachesTheServerInTheBackgroundWithItsPhotoAndItsFileIsDeleted()
        {
            UsePhoto(_app, 2000, 1200);
            var form = OpenForm();
            _app.Host.Run("tap " + AddTile(form));
            // Chooses Camera in the sheet that tapping the add tile opens.
            _app.Host.Run("answer Camera");
            _app.Host.Run("pick site 2");
            _app.Host.Run("pick location 1");
            _app.Host.Run("type locationDetail Dock 3");
            _app.Host.Run("type description Oil on the floor by dock 3");
            _app.Host.Run("row incidentTypesList 5");

            Assert.Contains("Your incident report was submitted successfully.", _app.Host.Run("tap submitReportView"));
            Assert.Contains("== EntryPage ==", _app.Host.Run("answer OK"));

            // The upload runs in the background, so the Store is polled until the report with this
            // description shows up.
            var stored = WaitFor(() => _app.Store.Reports.FirstOrDefault(r => r.Description == "Oil on the floor by dock 3"));
            Assert.Equal(2, stored.SiteId);
            Assert.Equal("Dock 3", stored.LocationDetails);
            Assert.Equal(new SKSizeI(1280, 768), SKBitmap.DecodeBounds(Convert.FromBase64String(stored.Attachments.Single())).Size);
            // An empty Anonymous folder shows that the locally saved report file was deleted once
            // it was sent.
            Assert.Empty(Directory.GetFiles(Path.Combine(_app.Home, "Documents", "IncidentReports", "Anonymous")));
            Assert.Contains(NotificationManager.FromContext(Application.Context).ActiveNotifications.Values, n => n.Title == StringResources.IR_Report_Incident);
        }

        [Fact]
        public void AReportThatCannotBeSavedIsNotShownAsSubmitted()
        {
            // With a file standing where the Anonymous folder goes, saving fails, and the form
            // must report an error and stay open instead of claiming success.
            WithoutReportFolder(_app, "Anonymous", () =>
            {
                OpenForm();
                foreach (var command in new[] { "pick site 2", "pick location 1", "type locationDetail Dock 5", "type description Not saved", "row incidentTypesList 5" })
                    _app.Host.Run(command);

                Assert.Contains("An error occurred. Please contact the administrator.", _app.Host.Run("tap submitReportView"));
                Assert.Contains("== AnonymousIncidentPage", _app.Host.Run("answer OK"));
            });
        }

        [Fact]
        public void TheFormsRulesFollowTheSiteTheCityAndTheIncidentType()
        {
            OpenForm();

            var dontKnow = _app.Host.Run("pick site 1");
            Assert.Contains("cityCountry BindablePicker", dontKnow);
            Assert.Equal(3, dontKnow.Split('\n').Count(l => l.Contains("Button \"\\uF096\" [disabled]")));

            // Picking city 3 fills in the site on its own.
            Assert.Contains("site BindablePicker \"Northfield Research Lab\"", _app.Host.Run("pick cityCountry 3"));

            _app.Host.Run("row incidentTypesList 5");
            var types = _app.Host.Run("row incidentTypesList 4");
            Assert.Contains("[4] \"\\uF046 | Property damage", types);
            Assert.Contains("[5] \"\\uF096 | Spill or release", types);
        }

        [Fact]
        public void AnEmptyRequiredFieldOrABadEmailIsRefusedWithTheValidatorsMessages()
        {
            OpenForm();
            // An address with no dot after the "@" part, which the validator must refuse.
            _app.Host.Run("type reportersEmail someone@example");

            var refused = _app.Host.Run("tap submitReportView");

            Assert.Contains("Incident Type is required.", refused);
            Assert.Contains("Site is required.", refused);
            Assert.Contains("Exact Location Details is required.", refused);
            Assert.Contains("Please enter a valid email address.", refused);
            // After the validation message is dismissed the form is still open.
            Assert.Contains("== AnonymousIncidentPage", _app.Host.Run("answer OK"));
        }

        [Fact]
        public void DiscardClosesTheForm()
        {
            OpenForm();

            Assert.Contains("Are you sure you want to discard this report?", _app.Host.Run("tap discardReportView"));
            Assert.Contains("== EntryPage ==", _app.Host.Run("answer Confirm"));
        }

        [Fact]
        public void PhotosAddTilesUpToTenAndTheDeleteIconRemovesOne()
        {
            UsePhoto(_app);
            var form = OpenForm();
            var addTile = AddTile(form);

            string added = null;
            // Ten photos alternate between Camera and Photo Library, so both paths add a tile.
            for (var i = 0; i < 10; i++)
            {
                _app.Host.Run("tap " + addTile);
                added = _app.Host.Run(i % 2 == 0 ? "answer Camera" : "answer \"Photo Library\"");
            }
            Assert.Equal(10, added.Split('\n').Count(l => l.Contains("SKCanvasView [tap]")));
            Assert.DoesNotContain("\\uF067", added);

            // The element id is the first word of the first photo tile's line; tapping it deletes
            // that tile.
            var deleteIcon = added.Split('\n').First(l => l.Contains("SKCanvasView [tap]")).Trim().Split(' ')[0];
            var deleted = _app.Host.Run("tap " + deleteIcon);
            Assert.Equal(9, deleted.Split('\n').Count(l => l.Contains("SKCanvasView [tap]")));
            Assert.Contains("\\uF067", deleted);
        }

        /// <summary>
        /// The picture the device's camera and gallery give.
        /// </summary>
        internal static void UsePhoto(AppFixture app, int width = 1, int height = 1)
        {
            var photo = Path.Combine(app.Home, "photo.png");
            using (var bitmap = new SKBitmap(width, height))
                File.WriteAllBytes(photo, bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            Environment.SetEnvironmentVariable("EHSIP_PHOTO", photo);
        }

        /// <summary>
        /// Runs the steps with a file where the app's folder for reports of that kind goes, so no
        /// report can be saved there.
        /// </summary>
        internal static void WithoutReportFolder(AppFixture app, string kind, Action steps)
        {
            // Any real folder is deleted first and its parent is created, so the empty file can
            // take the folder's path. The finally block removes the file so later tests can save
            // reports again.
            var folder = Path.Combine(app.Home, "Documents", "IncidentReports", kind);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(Path.GetDirectoryName(folder));
            File.WriteAllText(folder, string.Empty);
            try
            {
                steps();
            }
            finally
            {
                File.Delete(folder);
            }
        }

        /// <summary>
        /// Gives the element id (the first word) of the line right after the "attachments
        /// FlexLayout" line, which is the add tile. If no line matches, FindIndex gives -1 and the
        /// first word of the screen's first line is returned.
        /// </summary>
        internal static string AddTile(string screen)
        {
            var lines = screen.Split('\n');
            var attachments = Array.FindIndex(lines, l => l.Contains("attachments FlexLayout"));
            return lines[attachments + 1].Trim().Split(' ')[0];
        }

        /// <summary>
        /// Polls up to 50 times, 100 ms apart (about five seconds), and gives null if nothing was
        /// found by then.
        /// </summary>
        static T WaitFor<T>(Func<T> find) where T : class
        {
            for (var i = 0; i < 50; i++)
            {
                var found = find();
                if (found != null)
                    return found;
                Thread.Sleep(100);
            }
            return null;
        }
    }
}
