using Evnenor.MobileCore.Validation;
using Xamarin.Forms;
using Xunit;

namespace Evnenor.Ehsip.Tests
{
    public class FormValidatorTests
    {
        [Fact]
        public void RequiredPickerAtPlaceholderAndEmptyEntryFailWithTheirMessages()
        {
            var site = new Picker { ItemsSource = new[] { "Select a site", "Don't know", "Plant A" } };
            var detail = new Entry();
            var validator = new FormValidator();
            validator.RuleFor(site).Required("{0} is required.", "Site");
            validator.RuleFor(detail).Required("{0} is required.", "Exact location");

            site.SelectedIndex = 0;
            validator.Validate();

            Assert.False(validator.IsValid);
            Assert.Equal("Site is required.\nExact location is required.", validator.GetFormattedErrorMessage());

            site.SelectedIndex = 1;
            detail.Text = "Dock 3";
            validator.Validate();

            Assert.True(validator.IsValid);
            Assert.Equal(string.Empty, validator.GetFormattedErrorMessage());
        }

        [Fact]
        public void EmailAddressRejectsAMalformedAddressAndLetsAnEmptyOnePass()
        {
            var email = new Entry { Text = "someone@example" };
            var validator = new FormValidator();
            validator.RuleFor(email).EmailAddress("Invalid e-mail address.");

            Assert.False(validator.Validate());
            Assert.Equal("Invalid e-mail address.", validator.GetFormattedErrorMessage());

            email.Text = "someone@example.com";
            Assert.True(validator.Validate());

            email.Text = "";
            Assert.True(validator.Validate());
        }
    }
}
