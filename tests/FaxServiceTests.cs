/*
 * Runs the fax client's API calls against the running test service. It covers sign-up and login,
 * string lookup, token checks, contacts, sending a fax with and without credit, the cover preview
 * size check, and the retry limit for a recipient answered with no_fax. Most tests sign up a fresh
 * random address and then act as that user. ApiClient is global, so tests that point it at another
 * address restore service.Url in a finally block.
 */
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
        private readonly ServiceFixture service;

        public FaxServiceTests(ServiceFixture service)
        {
            this.service = service;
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
            // A random address makes each run's sign-up new; signing up the same address again is
            // expected to throw.
            Assert.Equal(email, SignUp(email).Username);
            Assert.Throws<Exception>(() => SignUp(email));
            Exception wrong = Assert.Throws<Exception>(() => DorroLorUser.LogIn(email, "wrong"));
            Assert.Equal("Wrong user name or password.", wrong.Message);
            DorroLorUser user = DorroLorUser.LogIn(email, "secret");
            Assert.Equal("Test " + email, user.Name);
            Assert.Equal("none", user.Plan);
            Assert.True(user.SeeCredit && user.BuyCredit);
        }

        [Fact]
        public void StringsAreListedByTheirIds()
        {
            // Only the known id comes back, and its text is the English one even though fr-FR is
            // asked for.
            ApiResult res = CommonApi.ListStrings(new CallParamArray { "BTN_SIGN_UP", "NO_SUCH_KEY" }, "fr-FR", false);
            ApiResponse only = Assert.Single(res.GetList("Strings").Cast<ApiResponse>());
            Assert.Equal("Sign up", only.Get("content", ""));
        }

        [Fact]
        public void CallsNeedALogIn()
        {
            // A token the service does not know is expected to give a Failure result, not an
            // exception.
            ApiClient.SetApiUserToken("not-a-token");
            ApiResult res = FaxHistoryApi.ListSentFaxes(1, 15);
            Assert.Equal(ApiResultState.Failure, res.State);
        }

        [Fact]
        public void AContactIsAddedAndDeleted()
        {
            SignUp(Guid.NewGuid().ToString("N") + "@example.com");
            Contact contact = Contact.Add("+49 30 1234567", "Ann");
            // The number is stored with its spaces removed.
            Assert.Equal("+49301234567", contact.FaxNumber);
            Assert.Contains(ContactsApi.ListContacts().Cast<ApiResponse>(), c => c.Get("uuid", "") == contact.Uuid);
            Contact.Delete(contact.Uuid);
            Assert.DoesNotContain(ContactsApi.ListContacts().Cast<ApiResponse>(), c => c.Get("uuid", "") == contact.Uuid);
        }

        [Fact]
        public void AFaxIsSentOnlyWithCreditAndLandsInTheOwnersInbox()
        {
            string bob = "bob@example.com";
            // Bob may exist from an earlier run, so a failed sign-up falls back to login; either
            // way his inbox count is read while he is logged in.
            try { SignUp(bob); } catch (Exception) { DorroLorUser.LogIn(bob, "secret"); }
            int bobInbox = FaxHistoryApi.ListInboxFaxes(1, 100).GetList("InboxFaxes").Count;

            SignUp(Guid.NewGuid().ToString("N") + "@example.com");
            string pdf = Path.Combine(Path.GetTempPath(), "two-pages.pdf");
            // A minimal file with two page objects, for a fax of two pages.
            System.IO.File.WriteAllText(pdf, "%PDF-1.4\n1 0 obj << /Type /Pages /Kids [2 0 R 3 0 R] >>\n2 0 obj << /Type /Page >>\n3 0 obj << /Type /Page >>\n");
            FaxJob.Create();
            Assert.Equal("", FaxJob.Current.AddRecipient(new FaxRecipient("+49 30 555000", "Bob", enumRecipientType.none), VersionOS.Create()));
            Assert.NotNull(FaxJob.Current.AddFile("two-pages.pdf", pdf));
            Assert.Equal("You have not enough credit to send this fax.", FaxJobApi.Send("", ""));
            // Refused for lack of credit, the fax must not reach the outbox.
            Assert.Empty(FaxHistoryApi.ListOutboxFaxes(1, 15).GetList("OutboxFaxes"));

            ShoppingApi.AddCreditToSandboxUser(1, "test");
            Assert.Equal("", FaxJobApi.Send("", ""));
            ApiResponse sent = FaxHistoryApi.ListSentFaxes(1, 15).GetList("SentFaxes")[0];
            Assert.Equal("+4930555000", sent.Get("formatted_number", ""));
            Assert.Equal("0.18", sent.Get("price", ""));
            // One credit less the 0.18 price leaves 0.82, compared to three decimals.
            Assert.Equal(0.82f, DorroLorUser.ReloadUser().Credit, 3);

            DorroLorUser.LogIn(bob, "secret");
            // The fax to +4930555000 is expected in Bob's inbox, one more than counted before.
            Assert.Equal(bobInbox + 1, FaxHistoryApi.ListInboxFaxes(1, 100).GetList("InboxFaxes").Count);

            // Nothing is expected to answer on port 1, so Send must return its failure text rather
            // than throw.
            ApiClient.Init("test-app", "test-secret", "http://127.0.0.1:1/");
            try
            {
                Assert.Equal("The fax could not be sent.", FaxJob.Current.Send());
            }
            finally
            {
                ApiClient.Init("test-app", "test-secret", service.Url);
            }
        }

        [Fact]
        public void ACoverPreviewOfAnotherSizeThanItsOwnIsNotKept()
        {
            SignUp(Guid.NewGuid().ToString("N") + "@example.com");
            Cover cover = new Cover(new System.Collections.Generic.Dictionary<string, string> { { "Title", "Plain" }, { "PreviewId", "cover-1-preview" }, { "TemplateId", "template-1" },
                { "ThumbId", "" }, { "Id", "cover-1" }, { "PreviewSize", "1" }, { "PreviewContentMd5", "" }, { "Preview", "" } });
            // PreviewSize says 1 byte, so a download of any other size is rejected and Preview
            // stays empty.
            Assert.Equal("The downloaded file does not have the expected size.", cover.GetPreview());
            Assert.Equal("", cover.Preview);
        }

        /// <summary>A service that creates jobs but answers every recipient with no_fax.</summary>
        [Fact]
        public void ARecipientAnsweredWithNoFaxIsTriedOnNewJobsFiftyTimesAtMost()
        {
            // A local listener stands in for the service in this test, on a port two above the
            // fixture's.
            int port = new Uri(service.Url).Port + 2;
            System.Net.HttpListener listener = new System.Net.HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            int adds = 0;
            new System.Threading.Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // GetContext throws once the listener is stopped, and the empty catch then
                        // ends the thread.
                        System.Net.HttpListenerContext context = listener.GetContext();
                        // Only AddRecipient calls are counted and answered with no_fax; every
                        // other path answers success with a job uuid.
                        bool add = context.Request.Url.AbsolutePath.EndsWith("AddRecipient");
                        if (add) adds++;
                        byte[] reply = System.Text.Encoding.UTF8.GetBytes(add ? "<response><result><code>no_fax</code><message>No fax</message><type>error</type></result></response>"
                            : "<response><result><code>success</code></result><FaxContainer uuid=\"job\"/></response>");
                        context.Response.OutputStream.Write(reply, 0, reply.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            ApiClient.Init("test-app", "test-secret", "http://127.0.0.1:" + port + "/");
            try
            {
                FaxJob.Create();
                Assert.Equal("No fax", FaxJob.Current.AddRecipient(new FaxRecipient("+49 30 555000", "Bob", enumRecipientType.none), VersionOS.Create()));
                // The client is expected to stop after exactly 50 AddRecipient calls and return
                // the service's message.
                Assert.Equal(50, adds);
            }
            finally
            {
                listener.Stop();
                // The client is pointed back at the fixture so later tests in the collection reach
                // it.
                ApiClient.Init("test-app", "test-secret", service.Url);
            }
        }
    }
}
