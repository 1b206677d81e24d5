/*
 * Tests token renewal for the mobile client. After the fixture expires the tokens, an API call
 * must still succeed and leave a new token. After the tokens are revoked, the call throws and the
 * app returns to the entry page.
 */
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Xunit;

namespace Evnenor.Ehsip.Tests
{
    [Collection("App")]
    public class SessionTests
    {
        readonly AppFixture _app;

        public SessionTests(AppFixture app)
        {
            _app = app;
        }

        [Fact]
        public async Task ARefusedCallRenewsTheTokenAndIsMadeAgain()
        {
            _app.SignIn();
            var token = App.MobileClient.CurrentUser.MobileServiceAuthenticationToken;
            _app.Store.ExpireTokens();

            var departments = await MobileApiContext.GetDepartmentsAsync(1033);

            Assert.NotEmpty(departments);
            Assert.NotEqual(token, App.MobileClient.CurrentUser.MobileServiceAuthenticationToken);
        }

        [Fact]
        public async Task ARefusedRenewalLeadsBackToTheSignInPage()
        {
            // Sign-in must succeed first, so the later entry page can only come from the refused
            // renewal.
            Assert.DoesNotContain("== EntryPage ==", _app.SignIn());
            _app.Store.RevokeTokens();

            await Assert.ThrowsAsync<MobileServiceInvalidOperationException>(() => MobileApiContext.GetDepartmentsAsync(1033));

            Assert.Contains("== EntryPage ==", _app.Host.Run("show"));
        }
    }
}
