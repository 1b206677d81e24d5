/*
 * UI tests for the executive dashboard. They run against the shared "App" fixture, which signs in
 * and drives the app through text commands; each command returns a screen dump that the tests
 * search for labels and control names. xUnit builds a new instance for each test, so the
 * constructor saves a VerifyNewUser with NewUser set before every test. As SignInTests shows, that
 * lets sign-in skip the welcome page and open the main page.
 */
using System.Linq;
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Storage;
using Xunit;

namespace Evnenor.Ehsip.Tests
{
    [Collection("App")]
    public class DashboardTests
    {
        readonly AppFixture _app;

        public DashboardTests(AppFixture app)
        {
            _app = app;
            EntityManager.SaveEntity(new VerifyNewUser { NewUser = true }).Wait();
        }

        [Fact]
        public void TheDashboardShowsTheConfiguredSectionsAndItsPickersAndTabsChangeTheMetrics()
        {
            // The fixture's widget data is edited in place. Deselecting the level-4 Complaints
            // widget is what keeps complaintList out of the dashboard asserted below.
            var complaints = _app.Store.Data.Widgets.First(w => w.Level == 4 && w.Name == "Complaints");
            complaints.IsSelected = false;
            string dashboard;
            // The finally block restores the flag even if sign-in throws, because every test in
            // the collection shares the store.
            try
            {
                dashboard = _app.SignIn("3");
            }
            finally
            {
                complaints.IsSelected = true;
            }

            Assert.Contains("headerCol1Lbl Label \"Days without lost time\"", dashboard);
            Assert.Contains("Label \"AIM Maturity\"", dashboard);
            Assert.Contains("Label \"Incidents\"", dashboard);
            Assert.Contains("Label \"Projects\"", dashboard);
            Assert.DoesNotContain("complaintList", dashboard);

            // Picking index 1 in the division picker changes which maturity items are listed: one
            // item stays and another drops out.
            var logistics = _app.Host.Run("pick aimDivisionList 1");
            Assert.Contains("Leadership - 3.1", logistics);
            Assert.DoesNotContain("Leadership - 3.4", logistics);

            // Each project tab recomputes the percentage label, so the corporate tab and the
            // all-projects tab show different values.
            var corporate = _app.Host.Run("tap corporateProjectTab");
            Assert.Contains("Label \"55%\"", corporate);
            Assert.Contains("Label \"56%\"", _app.Host.Run("tap allProjectTab"));

            // Tapping the header label opens its info text, and closing it must remove the info
            // view from the screen.
            var info = _app.Host.Run("tap headerCol1Lbl");
            Assert.Contains("Days since the last injury that cost working time", info);
            Assert.DoesNotContain("DashboardHeaderInfoView", _app.Host.Run("tap closeInfoButton"));
        }

        [Fact]
        public void AHeaderMetricOpensItsCountdownByDivisionAndCloseReturns()
        {
            var dashboard = _app.SignIn("3");
            // Only lines from the header grid onward are kept. The first word of the first
            // tappable line is the control name passed to tap.
            var grid = dashboard.Split('\n').SkipWhile(l => !l.Contains("headerGrid GridView")).ToList();
            var firstValue = grid.First(l => l.Contains("[tap]")).Trim().Split(' ')[0];

            var countdown = _app.Host.Run("tap " + firstValue);

            Assert.Contains("LandingHeaderCountDownPage", countdown);
            Assert.Contains("titleLabel Label \"Days without lost time\"", countdown);
            Assert.Contains("Label \"Research and Development\"", countdown);
            // Closing the countdown preview leaves the landing page as the first page of the
            // stack.
            Assert.Contains("page 1 of stack: LandingPage", _app.Host.Run("tap closePreviewButton"));
        }
    }
}
