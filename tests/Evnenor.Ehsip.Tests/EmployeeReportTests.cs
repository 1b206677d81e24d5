/*
 * UI tests for employee incident reports: filling in, submitting and discarding the report form,
 * and the home page's report tabs. Each test signs in through the shared fixture and drives the
 * app with text commands. It then checks the returned screen text, the fixture's report store,
 * active Android notifications and the report folder under the fixture's home. Before each test
 * the constructor saves a non-new VerifyNewUser so that sign-in opens the main page. Add seeds
 * reports straight into the store, and the photo and folder helpers come from
 * AnonymousReportTests.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Backend;
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Storage;
using Xunit;

namespace Evnenor.Ehsip.Tests
{
    [Collection("App")]
    public class EmployeeReportTests
    {
        readonly AppFixture _app;

        public EmployeeReportTests(AppFixture app)
        {
            _app = app;
            EntityManager.SaveEntity(new VerifyNewUser { NewUser = true }).Wait();
        }

        [Fact]
        public void AnEmployeeReportIsPrefilledUploadedAndNotifiedWithItsTrackingId()
        {
            _app.SignIn();
            var form = _app.Host.Run("menu \"Report Incident\"");
            // The form opens already filled with the signed-in user's name and site.
            Assert.Contains("reportersName Entry \"Alex Morgan\"", form);
            Assert.Contains("site BindablePicker \"Riverside Plant\"", form);
            _app.Host.Run("pick location 1");
            _app.Host.Run("type locationDetail Press line 2");
            _app.Host.Run("type description Guard missing on press 2");
            _app.Host.Run("row incidentTypesList 1");
            AnonymousReportTests.UsePhoto(_app);
            var addTile = AnonymousReportTests.AddTile(form);
            // The add tile is tapped twice: the action sheet is answered once with Camera and once
            // with Photo Library. In the library screen, the first tappable canvas line supplies
            // the picture to choose.
            _app.Host.Run("tap " + addTile);
            _app.Host.Run("answer Camera");
            _app.Host.Run("tap " + addTile);
            var photos = _app.Host.Run("answer \"Photo Library\"");
            _app.Host.Run("tap " + photos.Split('\n').First(l => l.Contains("SKCanvasView [tap]")).Trim().Split(' ')[0]);

            // A successful submit shows the success alert, and answering OK returns to the home
            // page.
            Assert.Contains("Your incident report was submitted successfully.", _app.Host.Run("tap submitReportView"));
            Assert.Contains("page 1 of stack: HomePage", _app.Host.Run("answer OK"));

            // The report reaches the store asynchronously, so the loop polls up to 50 times, 100
            // ms apart (about 5 seconds), for the report with this description.
            StoredReport stored = null;
            for (var i = 0; i < 50 && stored == null; i++, Thread.Sleep(100))
                stored = _app.Store.Reports.FirstOrDefault(r => r.Description == "Guard missing on press 2");
            // The stored report keeps the prefilled reporter and site, and exactly one attachment
            // remains from the two add-tile attempts.
            Assert.Equal(1, stored.ReporterUserId);
            Assert.Equal(2, stored.SiteId);
            Assert.Single(stored.Attachments);
            // A notification's big text must carry the report's PrefixId. After a successful
            // upload, the local Employee report folder must hold no files.
            Assert.Contains(NotificationManager.FromContext(Application.Context).ActiveNotifications.Values, n => n.BigText != null && n.BigText.Contains(stored.PrefixId));
            Assert.Empty(Directory.GetFiles(Path.Combine(_app.Home, "Documents", "IncidentReports", "Employee")));
        }

        [Fact]
        public void AReportThatCannotBeSavedIsNotShownAsSubmitted()
        {
            // The steps run inside WithoutReportFolder for the Employee folder. The submit must
            // then end in the error alert and leave the report page on the stack, not the success
            // message.
            AnonymousReportTests.WithoutReportFolder(_app, "Employee", () =>
            {
                _app.SignIn();
                foreach (var command in new[] { "menu \"Report Incident\"", "pick location 1", "type locationDetail Bay 4", "type description Not saved", "row incidentTypesList 1" })
                    _app.Host.Run(command);

                Assert.Contains("An error occurred. Please contact the administrator.", _app.Host.Run("tap submitReportView"));
                Assert.Contains("page 1 of stack: ReportIncidentPage", _app.Host.Run("answer OK"));
            });
        }

        [Fact]
        public void DiscardReturnsToTheMainPage()
        {
            _app.SignIn();
            _app.Host.Run("menu \"Report Incident\"");

            // Discarding asks for confirmation, and Confirm returns to the home page.
            _app.Host.Run("tap discardReportView");
            Assert.Contains("page 1 of stack: HomePage", _app.Host.Run("answer Confirm"));
        }

        [Fact]
        public void TheTabsListTheUsersNewOverdueAndUnassignedReportsRefreshAndARowOpensItsPreview()
        {
            // The seed data is two reports at site 2, one a day old and one 30 days old, plus one
            // with a city and no site, which the unassigned tab lists.
            var recent = Add(2, null, DateTime.Now.AddDays(-1), "Recent slip");
            var old = Add(2, null, DateTime.Now.AddDays(-30), "Old leak");
            var unassigned = Add(null, 1, DateTime.Now.AddDays(-1), "Somewhere in Springfield");

            var home = _app.SignIn();
            // The default tab shows the day-old report but not the 30-day-old one, which appears
            // only under the overdue tab.
            Assert.Contains(recent.PrefixId + " | Riverside Plant", home);
            Assert.DoesNotContain(old.PrefixId + " |", home);
            // This report is added after the list was loaded, so it shows up only after the
            // pull-down swipe reloads the list.
            var later = Add(2, null, DateTime.Now.AddHours(-2), "Reported after the list was loaded");
            Assert.Contains(later.PrefixId + " | Riverside Plant", _app.Host.Run("swipe recordsListView down"));

            Assert.Contains(old.PrefixId + " | Riverside Plant", _app.Host.Run("tap overdueTab"));
            var unassignedTab = _app.Host.Run("tap unassignedTab");
            // Unassigned reports show city and country where a site would be, and the column
            // header changes to match.
            Assert.Contains(unassigned.PrefixId + " | Springfield, United States", unassignedTab);
            Assert.Contains("siteCityLabel Label \"City/Country\"", unassignedTab);

            // Row 0 of the unassigned list opens the preview of the city-only report, and closing
            // the preview returns to the home page.
            var preview = _app.Host.Run("row recordsListView 0");
            Assert.Contains("IncidentPreviewPage", preview);
            Assert.Contains("Somewhere in Springfield", preview);
            Assert.Contains("page 1 of stack: HomePage", _app.Host.Run("tap closePreviewButton"));
        }

        [Fact]
        public void AUserWithoutSummaryRightsSeesTheEmptyState()
        {
            // A report exists, yet user 7 still gets the empty state with zero rows, so what the
            // list shows depends on the user and not only on the stored data.
            Add(2, null, DateTime.Now.AddDays(-1), "Seen only with summary rights");

            var home = _app.SignIn("7");

            Assert.Contains("No reported incidents", home);
            Assert.Contains("recordsListView ListView 0 rows", home);
        }

        /// <summary>
        /// Adds an employee report from reporter 6 with incident type 4 directly to the store and
        /// returns AddReport's result, whose PrefixId the tests match against list rows. A null
        /// siteId with a cityId gives the report that the unassigned tab lists.
        /// </summary>
        StoredReport Add(int? siteId, int? cityId, DateTime incidentDate, string description)
        {
            return _app.Store.AddReport(new StoredReport
            {
                ReportType = StoredReport.EmployeeReport,
                ReporterUserId = 6,
                ReporterName = "Maria Lopez",
                SiteId = siteId,
                CityId = cityId,
                IncidentDate = incidentDate,
                IncidentTypeIds = { 4 },
                Description = description
            });
        }
    }
}
