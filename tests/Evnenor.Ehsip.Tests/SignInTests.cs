/*
 * Sign-in tests that set the stored VerifyNewUser entity first, because it decides the first
 * screen: cleared gives the welcome page, saved gives the main page. A refused sign-in must leave
 * no stored user and keep the entry page usable.
 */
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Storage;
using Xunit;

namespace Evnenor.Ehsip.Tests
{
    [Collection("App")]
    public class SignInTests
    {
        readonly AppFixture _app;

        public SignInTests(AppFixture app)
        {
            _app = app;
        }

        [Theory]
        [InlineData("1", "Hi Alex Morgan", "Welcome to Riverside Plant", "Priya Shah")]
        [InlineData("4", "Hi Helen Carter", "You are an executive administrator for", null)]
        [InlineData("5", "Hi Tom Reyes", "No matching sites were found", null)]
        public void TheFirstSignInOnTheDeviceWelcomesTheUserByRoleAndLeadsOnToTheMainPage(string userId, string greeting, string message, string sme)
        {
            EntityManager.ClearEntity<VerifyNewUser>().Wait();

            var welcome = _app.SignIn(userId);

            Assert.Contains("== WelcomePage ==", welcome);
            Assert.Contains(greeting, welcome);
            Assert.Contains(message, welcome);
            Assert.Equal(sme != null, welcome.Contains("smeListView"));
            if (sme != null)
                Assert.Contains(sme, welcome);
            // Continue leads from the welcome page to the main page.
            Assert.Contains("== MainPage ==", _app.Host.Run("tap continueButton"));
        }

        [Theory]
        [InlineData("1", "HomePage")]
        [InlineData("3", "LandingPage")]
        public void ALaterSignInOpensTheMainPageWithTheUsersFirstPage(string userId, string firstPage)
        {
            EntityManager.SaveEntity(new VerifyNewUser { NewUser = true }).Wait();

            var screen = _app.SignIn(userId);

            Assert.Contains("== MainPage ==", screen);
            Assert.Contains("page 1 of stack: " + firstPage, screen);
        }

        [Fact]
        public void ARefusedSignInStaysOnEntryPageWithItsButtonsEnabled()
        {
            var screen = _app.SignIn("999");

            Assert.Contains("== EntryPage ==", screen);
            // No control may stay disabled after the refusal, so the entry buttons can be used
            // again.
            Assert.DoesNotContain("[disabled]", screen);
            Assert.Null(EntityManager.GetEntity<Microsoft.WindowsAzure.MobileServices.MobileServiceUser>());
        }
    }
}
