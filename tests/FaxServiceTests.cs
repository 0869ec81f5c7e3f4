using System;
using System.IO;
using System.Linq;
using fax.Api;
using fax.Classes.Contacts;
using fax.Classes.Fax;
using fax.Classes.Misc;
using fax.Classes.User;
using WeltaLin;
using Xunit;

namespace DorroLor.Tests
{
    [Collection("service")]
    public class FaxServiceTests
    {
        public FaxServiceTests(ServiceFixture service)
        {
            LanguageConstStrings.Load("en");
        }

        private static DorroLorUser SignUp(string email)
        {
            return DorroLorUser.Create("Test " + email, "secret", email, "en-US");
        }

        [Fact]
        public void SignUpThenLogInAndAWrongPassword()
        {
            string email = Guid.NewGuid().ToString("N") + "@example.com";
            Assert.Equal(email, SignUp(email).Username);
            Assert.Throws<Exception>(() => SignUp(email));
            Exception wrong = Assert.Throws<Exception>(() => DorroLorUser.LogIn(email, "wrong"));
            Assert.Equal("Wrong user name or password.", wrong.Message);
            DorroLorUser user = DorroLorUser.LogIn(email, "secret");
            Assert.Equal("Test " + email, user.Name);
            Assert.Equal("none", user.Plan);
        }

        [Fact]
        public void StringsAreListedByTheirIds()
        {
            ApiResult res = CommonApi.ListStrings(new CallParamArray { "BTN_SIGN_UP", "NO_SUCH_KEY" }, "fr-FR", false);
            ApiResponse only = Assert.Single(res.GetList("Strings").Cast<ApiResponse>());
            Assert.Equal("Sign up", only.Get("content", ""));
        }

        [Fact]
        public void CallsNeedALogIn()
        {
            ApiClient.SetApiUserToken("not-a-token");
            ApiResult res = FaxHistoryApi.ListSentFaxes(1, 15);
            Assert.Equal(ApiResultState.Failure, res.State);
        }

        [Fact]
        public void AContactIsAddedAndDeleted()
        {
            SignUp(Guid.NewGuid().ToString("N") + "@example.com");
            Contact contact = Contact.Add("+49 30 1234567", "Ann");
            Assert.Equal("+49301234567", contact.FaxNumber);
            Assert.Contains(ContactsApi.ListContacts().Cast<ApiResponse>(), c => c.Get("uuid", "") == contact.Uuid);
            Contact.Delete(contact.Uuid);
            Assert.DoesNotContain(ContactsApi.ListContacts().Cast<ApiResponse>(), c => c.Get("uuid", "") == contact.Uuid);
        }

        [Fact]
        public void AFaxIsSentOnlyWithCreditAndLandsInTheOwnersInbox()
        {
            string bob = "bob@example.com";
            try { SignUp(bob); } catch (Exception) { DorroLorUser.LogIn(bob, "secret"); }
            int bobInbox = FaxHistoryApi.ListInboxFaxes(1, 100).GetList("InboxFaxes").Count;

            SignUp(Guid.NewGuid().ToString("N") + "@example.com");
            string pdf = Path.Combine(Path.GetTempPath(), "two-pages.pdf");
            System.IO.File.WriteAllText(pdf, "%PDF-1.4\n1 0 obj << /Type /Pages /Kids [2 0 R 3 0 R] >>\n2 0 obj << /Type /Page >>\n3 0 obj << /Type /Page >>\n");
            FaxJob.Create();
            Assert.Equal("", FaxJob.Current.AddRecipient(new FaxRecipient("+49 30 555000", "Bob", enumRecipientType.none), VersionOS.Create()));
            Assert.NotNull(FaxJob.Current.AddFile("two-pages.pdf", pdf));
            Assert.Equal("You have not enough credit to send this fax.", FaxJobApi.Send("", ""));
            Assert.Empty(FaxHistoryApi.ListOutboxFaxes(1, 15).GetList("OutboxFaxes"));

            ShoppingApi.AddCreditToSandboxUser(1, "test");
            Assert.Equal("", FaxJobApi.Send("", ""));
            ApiResponse sent = FaxHistoryApi.ListSentFaxes(1, 15).GetList("SentFaxes")[0];
            Assert.Equal("+4930555000", sent.Get("formatted_number", ""));
            Assert.Equal("0.18", sent.Get("price", ""));
            Assert.Equal(0.82f, DorroLorUser.ReloadUser().Credit, 3);

            DorroLorUser.LogIn(bob, "secret");
            Assert.Equal(bobInbox + 1, FaxHistoryApi.ListInboxFaxes(1, 100).GetList("InboxFaxes").Count);
        }
    }
}
