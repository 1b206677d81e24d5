/*
 * End-to-end tests of the Communication/Complaint flow. Each test signs in as a server user, opens
 * the menu item and drives its section pages (When, Where, What, Who, Assigned, More details) with
 * host commands, then checks both the screen text and the JObject the backend Store keeps. Because
 * all tests share one fixture and Store, every test uses its own title, and Stored looks a
 * communication up by that title. Run lets a command name an element by text shown on its line,
 * which Filled and Submitted use to chain the steps up to an initial or final submit.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Storage;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Evnenor.Ehsip.Tests
{
    [Collection("App")]
    public class CommunicationTests
    {
        readonly AppFixture _app;

        public CommunicationTests(AppFixture app)
        {
            _app = app;
            // xUnit builds a new instance for each test, so this VerifyNewUser record is saved
            // again before every test.
            EntityManager.SaveEntity(new VerifyNewUser { NewUser = true }).Wait();
        }

        /// <summary>
        /// Signs in as the given server user (user 1 by default) and opens the
        /// Communication/Complaint menu item, returning that screen.
        /// </summary>
        string Open(string userId = "1")
        {
            _app.SignIn(userId);
            return _app.Host.Run("menu \"Communication/Complaint\"");
        }

        /// <summary>What, Who and More details, filled as far as the initial submit asks.</summary>
        static string[] Filled(string title) => new[]
        {
            "tap whatButton", "type title " + title, "type description About it", "pick type \"Community complaint\"",
            "pick subtype Inquiry", "row concernsList 2", "tap backButton",
            "tap whoButton", "pick BindablePicker Neighbour", "type <\"Person name\"> Jane Doe", "tap Back",
            "tap moreDetailsButton", "row ehsStandardGroupList 0", "tap selectEhsStandard", "toggle Switch", "back", "tap backButton"
        };

        /// <summary>Filled, initially submitted and completed for the final submit: the action sheet.</summary>
        string Submitted(string title) => Run(Filled(title).Concat(new[] { "tap initialSubmitButton", "answer OK", "tap moreDetailsButton",
            "pick severity Low", "type initialReviewSummary Reviewed", "tap backButton", "tap submitButton" }).ToArray());

        /// <summary>Runs the commands; &lt;text&gt; names the element whose line on the screen shows that text.</summary>
        string Run(params string[] commands)
        {
            // Starts from the current screen so that a <text> in the first command can be
            // resolved. Each later placeholder is resolved against the screen the previous command
            // returned.
            var screen = _app.Host.Run("show");
            foreach (var command in commands)
                screen = _app.Host.Run(Regex.Replace(command, "<(.+?)>", m => screen.Split('\n').First(l => l.Contains(m.Groups[1].Value)).Trim().Split(' ')[0]));
            return screen;
        }

        static void Shows(string screen, params string[] texts) => Assert.All(texts, t => Assert.Contains(t, screen));

        /// <summary>
        /// Single throws when no communication, or more than one, has the title, which is why
        /// titles must not repeat across tests.
        /// </summary>
        JObject Stored(string title) => _app.Store.Communications.Single(c => (string)c["Title"] == title);

        [Fact]
        public void TheMenuStartsACommunicationOwnedByTheUserAtTheirDefaultSite()
        {
            // A new communication has no Submit button yet, and the preview shows user 1's default
            // site, department, name and email.
            Assert.DoesNotContain("submitButton Button \"Submit\"", Open());
            Shows(Run("tap previewButton"), "\"Riverside Plant\"", "\"Manufacturing\"", "\"Alex Morgan\"", "\"alex.morgan@example.com\"");
        }

        [Fact]
        public void AUserWithNoDefaultSiteOpensWhat()
        {
            Open("5");
            Assert.Contains("page 2 of stack: CommunicationWhatPage", Run("tap whatButton", "wait 0.5"));
        }

        [Fact]
        public void EachSectionEditsTheCommunicationAndReturnsToTheMenu()
        {
            Open();
            // Changing the owner asks for confirmation, and answering No keeps the current owner.
            Assert.Contains("Are you sure you want to change the owner?", Run("tap assignLeaderButton", "pick owner \"Priya Shah (E1002)\""));
            Assert.Contains("owner BindablePicker \"Alex Morgan (E1001)\"", Run("answer No"));
            // Searching "lopez" fills the leader picker with one match, none selected yet.
            Assert.Contains("projectLeader BindablePicker (none of 1) [focused]",
                Run("pick owner \"Priya Shah (E1002)\"", "answer Yes", "type searchProjectLeader lopez", "tap searchProjectLeaderButton"));
            Run("pick projectLeader 0", "tap backButton", "tap whereButton", "pick site \"Lakeside Assembly\"", "pick department Other",
                "type departmentOther Canteen", "tap backButton", "tap whatButton", "type title Dust from the yard", "pick type \"Customer complaint\"",
                "row concernsList 4", "tap backButton", "tap whoButton", "type <\"Person name\"> Sam Lee", "tap Back");
            Assert.Contains("selectedEhsStandard Label \"Noise exposure\"", Run("tap moreDetailsButton", "row ehsStandardGroupList 1", "tap selectEhsStandard", "toggle Switch", "back"));
            // The due date is set and then cleared, so only the response date 2031-01-12 should
            // reach the preview.
            Assert.Contains("CommunicationMenuPage", Run("date inquiryResponseDueDate 2031-01-10", "tap clearResponseDueDateButton", "date inquiryResponseDate 2031-01-12", "tap backButton"));

            var preview = Run("tap previewButton");
            Shows(preview, "Lakeside Assembly", "Canteen", "Customer complaint", "Dust or air quality", "Sam Lee", "Noise exposure", "2031-01-12", "Priya Shah", "Maria Lopez");
            Assert.DoesNotContain("2031-01-10", preview);
        }

        [Fact]
        public void PreviewFromASectionShowsItsEditsAndReturns()
        {
            Open();
            Shows(Run("tap whatButton", "type title Smoke from the chimney", "pick type Recognition", "tap previewButton"),
                "page 3 of stack: CommunicationPreviewPage", "\"Smoke from the chimney\"", "\"Recognition\"");
            Assert.Contains("page 2 of stack: CommunicationWhatPage", Run("back"));
        }

        [Fact]
        public void SaveDraftChecksTitleAndDateThenSavesAndRemindsWhomToContact()
        {
            Open();
            Assert.Contains("Required: Title", Run("tap saveDraftButton"));
            // A title with "é" is refused as not English; the plain "Cafe smell" is then accepted.
            Assert.Contains("Title must contain English characters only.", Run("answer OK", "tap whatButton", "type title Café smell", "tap saveDraftButton"));
            Run("answer OK", "type title Cafe smell", "pick type \"Customer complaint\"", "tap mediaAttentionRequiredButton", "tap backButton");
            // A date a year ahead is refused, and one two days back passes.
            Assert.Contains("The communication date/time cannot be in the future.",
                Run("tap whenButton", "date CalendarPicker " + DateTime.Today.AddYears(1).ToString("yyyy-MM-dd"), "tap saveDraftButton"));

            var reminder = Run("answer OK", "date CalendarPicker " + DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd"), "tap saveDraftButton");
            Assert.Contains("Please contact the Divisional Lead(s) Grace Kim and the Regional Manager(s) James Wilson of Riverside Plant.", reminder);
            var stored = Stored("Cafe smell");
            // The saved message quotes the PrefixId the server gave the stored record.
            Assert.Contains($"{stored["PrefixId"]} was saved successfully.", Run("answer OK"));
            Run("answer OK");
            // After a draft save the record has status id 5, is not initially submitted, needs
            // media attention and has owner 1 at site 2.
            Assert.Equal("5 False True 1 2", $"{stored["ComplaintStatusID"]} {stored["IsInitialSubmit"]} {stored["IsMediaAttentionRequired"]} {stored["Owner"]["Id"]} {stored["Site"]["Id"]}");
        }

        [Fact]
        public void InitialSubmitShowsTicksSwapsButtonsAndContactsForMediaAttention()
        {
            Open();
            Run(Filled("Truck noise"));
            // With media attention set, the initial submit leads to CommunicationMajorIncidentPage
            // before the saved message.
            Shows(Run("tap whatButton", "tap mediaAttentionRequiredButton", "tap backButton", "tap initialSubmitButton"),
                "CommunicationMajorIncidentPage", "This communication requires media attention.", "was saved successfully.");

            var menu = Run("answer OK", "back");
            // After the initial submit each filled section is ticked, Submit takes the place of
            // Initial Submit and Discard is disabled. More details is not ticked, since Filled
            // left its severity and review empty.
            Shows(menu, "checkedWhen", "checkedWhere", "checkedWhat", "checkedWho", "checkedAssigned", "submitButton Button \"Submit\"", "discardButton Button \"Discard\" [disabled]");
            Assert.DoesNotContain("checkedMoreDetails", menu);
            Assert.DoesNotContain("initialSubmitButton", menu);
            var stored = Stored("Truck noise");
            Assert.Equal("True Noise Air emissions", $"{stored["IsInitialSubmit"]} {stored["Concerns"].Single()["Name"]} {stored["AreaLabels"].Single()["Name"]}");
        }

        [Fact]
        public void FinalSubmitOffersTheNextStepsOnlyCapaWhenInvestigating()
        {
            Open();
            // The final submit offers five next steps, and Create IP only points to the desktop
            // version and locks Save Draft.
            Assert.Contains("buttons: [Create CAPA] | [Create IP] | [Close with Recommendation] | [Close with No Action] | [Cancel]", Submitted("Forklift dust"));
            Assert.Contains("Please proceed using the desktop version.", Run("answer \"Create IP\""));
            Assert.Contains("saveDraftButton Button \"Save Draft\" [disabled]", Run("answer OK"));

            // Once investigation is required, Create CAPA is the only step left besides Cancel.
            Assert.Contains("buttons: [Create CAPA] | [Cancel]", Run("tap moreDetailsButton", "tap ifInvestigationRequiredButton", "tap backButton", "tap submitButton"));
            Run("answer Cancel");
            Assert.True((bool)Stored("Forklift dust")["IfInvestigationRequired"]);
        }

        [Fact]
        public void CloseWithRecommendationToRecipientsFoundByName()
        {
            Open();
            Submitted("Yard lighting");
            // Confirm stays disabled until a recommendation is typed.
            Shows(Run("answer \"Close with Recommendation\"", "type searchRecipient lopez", "tap searchRecipientButton", "pick recipients 0"),
                "selectedRecipients Label \"Maria Lopez (E1006)\"", "confirmButton Button \"Submit\" [disabled]");

            Assert.Contains($"{Stored("Yard lighting")["PrefixId"]} was closed successfully.", Run("type recommendation Fit shields", "tap confirmButton"));
            Assert.Contains("page 1 of stack: HomePage", Run("answer OK"));
            var stored = Stored("Yard lighting");
            // Closing with a recommendation stores status id 3, the text and recipient 6.
            Assert.Equal("3 Fit shields 6", $"{stored["ComplaintStatusID"]} {stored["ClosedRecommendation"]} {stored["Recipients"].Single()["Id"]}");
        }

        [Fact]
        public void CloseWithNoActionStoresTheJustification()
        {
            Open();
            Submitted("Litter at the gate");
            Assert.Contains("confirmButton Button \"Submit\" [disabled]", Run("answer \"Close with No Action\""));

            Assert.Contains("was closed successfully.", Run("type justification Council handles it", "tap confirmButton"));
            Assert.Contains("page 1 of stack: HomePage", Run("answer OK"));
            var stored = Stored("Litter at the gate");
            // Closing with no action stores status id 4 and the justification.
            Assert.Equal("4 Council handles it", $"{stored["ComplaintStatusID"]} {stored["CloseJustification"]}");
        }

        [Fact]
        public void AnAllegationListsTheSitesLeadsAndManagers()
        {
            Open();
            // For an allegation at this site the What page shows the warning and the site's leads
            // and managers, and the contactPersonnel link shows the same contacts without the
            // warning.
            Shows(Run("tap whereButton", "pick site \"Harbor Distribution Center\"", "tap backButton", "tap whatButton", "pick type Allegation"),
                "This communication is an allegation.", "divisionalLeads Label \"Samuel Okafor\"", "regionalManagers Label \"James Wilson\"");

            var link = Run("back", "tap contactPersonnel");
            Assert.Contains("divisionalLeads Label \"Samuel Okafor\"", link);
            Assert.DoesNotContain("This communication is an allegation.", link);
        }

        [Fact]
        public void DiscardAsksFirstAndDropsTheCommunication()
        {
            Open();
            // Discard asks first, and Cancel leaves the communication open.
            Assert.Contains("Are you sure you want to discard this communication?", Run("tap whatButton", "type title Never sent", "tap backButton", "tap discardButton"));
            Assert.Contains("CommunicationMenuPage", Run("answer Cancel"));

            Assert.Contains("page 1 of stack: HomePage", Run("tap discardButton", "answer Confirm"));
            // A discarded communication that was never saved leaves nothing in the Store.
            Assert.DoesNotContain(_app.Store.Communications, c => (string)c["Title"] == "Never sent");
        }

        [Fact]
        public void WhatShowsFieldsByTypeAndConcernAndSendsLegalProceedingsToDesktop()
        {
            Open();
            // A regulatory contact marked as regulatory shows the fine, action and media fields,
            // and switching to Employee concern hides them all.
            Shows(Run("tap whatButton", "pick type \"Regulatory agency contact\"", "tap isRegulatoryButton"), "fineImposedLayout", "regulatoryActions Entry", "mediaAttentionLayout");
            var employee = Run("pick type \"Employee concern\"");
            Assert.All(new[] { "fineImposedLayout", "regulatoryActionsLayout", "mediaAttentionLayout", "contactPersonnel" }, t => Assert.DoesNotContain(t, employee));

            // Tapping concern row 0 shows the permit field, and tapping it again hides it.
            Assert.Contains("regulatoryCitationPermitLayout", Run("row concernsList 0", "type regulatoryCitationPermit P-7"));
            Assert.DoesNotContain("regulatoryCitationPermitLayout", Run("row concernsList 0"));

            Assert.Contains("** Alert \"Subtype: Legal proceeding\"", Run("pick subtype \"Legal proceeding\""));
            // After the Legal proceeding alert is dismissed, the subtype is not kept.
            Assert.DoesNotContain("subtype BindablePicker \"Legal proceeding\"", Run("answer OK"));
            Assert.Contains("businessSensitiveButton Button \"\\uF046\"", Run("tap businessSensitiveButton"));
            // For a regulatory contact, More details shows the concern as confirmed and disabled.
            Assert.Contains("isConcernConfirmedButton Button \"\\uF046\" [disabled]", Run("pick type \"Regulatory agency contact\"", "tap backButton", "tap moreDetailsButton"));
        }

        [Fact]
        public void CategoryOtherAndTheValidatorsGateInitialAndFinalSubmit()
        {
            Open();
            Run("tap whatButton", "type title Permit breach", "type description Above the limit", "pick type \"Community complaint\"",
                "pick subtype Inquiry", "row concernsList 0", "tap backButton",
                "tap whoButton", "pick BindablePicker Other", "type <\"Specify other category\"> Local school");
            // Switching the category away from Other drops the text typed for it.
            Assert.DoesNotContain("Local school", Run("pick BindablePicker Neighbour"));
            Run("pick BindablePicker Other", "type <\"Specify other category\"> School", "tap Back");
            // Initial submit is refused while More details still lacks its mandatory fields.
            Assert.Contains("Please complete all fields mandatory for the initial submit.", Run("tap initialSubmitButton"));

            var ticks = Run("answer OK", "tap moreDetailsButton", "row ehsStandardGroupList 0", "tap selectEhsStandard", "toggle Switch", "back",
                "pick severity Low", "type initialReviewSummary Sampled", "tap backButton", "tap initialSubmitButton", "answer OK");
            Shows(ticks, "checkedWho", "checkedMoreDetails");
            // What stays unticked because concern row 0 needs a citation or permit, which is only
            // typed below; until then the final submit is refused.
            Assert.DoesNotContain("checkedWhat", ticks);
            Assert.Contains("Please complete all mandatory fields.", Run("tap submitButton"));

            Assert.Contains("checkedWhat", Run("answer OK", "tap whatButton", "type regulatoryCitationPermit Permit 42", "tap backButton"));
            Assert.Contains("** ActionSheet", Run("tap submitButton"));
            Run("answer Cancel");
        }
    }
}
