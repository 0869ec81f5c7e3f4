/*
 * Exercises start-up paths: sign-up and login screens, signing out from the main menu, a later
 * instance handing its arguments to a running window, and error reports held on disk until the
 * service takes them; VersionCheckTests then checks the client version against the service's list.
 * All classes join the service collection, so they run one after another against the fixture and
 * share static state: tests that repoint ApiClient or change CurrentPage, FaxCmd.Current or the
 * culture ID set them back before returning.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using fax.Classes.Fax;
using fax.Classes.FaxCmd;
using fax.Classes.Misc;
using fax.Classes.ThreadArgs;
using fax.Ui;
using fax.Ui.MainMenuPanels;
using WeltaLin;
using Xunit;
using static DorroLor.Tests.Screens;

namespace DorroLor.Tests
{
    [Collection("service")]
    public class StartTests
    {
        private readonly ServiceFixture service;

        public StartTests(ServiceFixture service)
        {
            this.service = service;
            LanguageConstStrings.Load("en");
            UserConstStrings.Load();
        }

        [Fact]
        public void SignUpThenLogInWithAWrongAndTheRightPassword()
        {
            // the language the program sends under the C locale, whose culture is the invariant one
            typeof(ConstantManager).GetProperty("CultureID").SetValue(null, System.Globalization.CultureInfo.InvariantCulture.TwoLetterISOLanguageName);
            // A new address each run, so sign-up never meets an existing account.
            string email = Guid.NewGuid().ToString("N") + "@example.com";
            ucSignUp signUp = new ucSignUp();
            // With a completion predicate, Run returns once an error shows and the screen stays
            // open.
            Run(signUp, s => { Type(s, "txtName", "Ann"); Type(s, "txtEmail", email); Type(s, "txtPassword", "a"); Type(s, "txtPasswordRepeat", "b"); Click(s, "btnSubmit"); }, s => Error(s) != "");
            Assert.Equal("The passwords do not match.", Error(signUp));
            // Without a predicate, Run returns the screen's result, here MainMenu after a
            // successful sign-up.
            Assert.Equal(UcResult.MainMenu, Run(new ucSignUp(), s => { Type(s, "txtName", "Ann"); Type(s, "txtEmail", email); Type(s, "txtPassword", "pw"); Type(s, "txtPasswordRepeat", "pw"); Click(s, "btnSubmit"); }));

            ucLogin login = new ucLogin("en");
            Run(login, s => { Type(s, "txtUsername", email); Type(s, "txtPassword", "wrong"); Click(s, "btnLogin"); }, s => Error(s) != "");
            Assert.Equal("Wrong user name or password.", Error(login));
            Assert.Equal(UcResult.MainMenu, Run(new ucLogin("en"), s => { Type(s, "txtUsername", email); Type(s, "txtPassword", "pw"); Click(s, "btnLogin"); }));
            // The culture loaded after login follows the language passed to ucLogin.
            fax.Classes.User.DorroLorUser.CurrentUser.LoadCultureInfo();
            Assert.Equal("en", fax.Classes.User.DorroLorUser.CurrentUser.Culture.Name);
        }

        [Fact]
        public void TheMainMenuSignsOut()
        {
            fax.Classes.User.DorroLorUser.Create("Ann", "pw", Guid.NewGuid().ToString("N") + "@example.com", "en-US");
            // Signing out leaves the main menu with UcResult.Login.
            Assert.Equal(UcResult.Login, Run(new ucMainMenu(), s => Click(s, "btnSignOut")));
        }

        /// <summary>
        /// fax.exe as Program.Main joins it, logged in: its server, then its window with the main
        /// menu on a UI thread (the start-up screens left out); a later instance hands a file over,
        /// then stop.
        /// </summary>
        [Fact]
        public void ALaterInstanceHandsItsArgumentsOverAndStopClosesTheWindowOnASendFaxPage()
        {
            // The server and the Client are paired by this name; a unique one keeps them from
            // meeting a server left by another run.
            string user = "test_" + Guid.NewGuid().ToString("N");
            // A fixed name containing a space, so the hand-over must keep such a path whole.
            string file = Path.Combine(Path.GetTempPath(), "handed over.txt");
            System.IO.File.WriteAllText(file, "hello");
            fax.Classes.User.DorroLorUser.Create("Ann", "pw", Guid.NewGuid().ToString("N") + "@example.com", "en");
            Type program = typeof(frmContainer).Assembly.GetType("fax.Program");
            BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
            // Builds what Program.Main would on its UI thread: the container form, its window, the
            // main menu page, the instance server and the static form reference.
            Thread ui = new Thread(() =>
            {
                frmContainer form = new frmContainer();
                // Detaching frmContainer_Load skips the start-up screens; the removal matches
                // because the delegate has the same target and method as the one attached.
                form.Load -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), form, "frmContainer_Load");
                // Reading Handle creates the window on this thread before the server can reach the
                // form.
                IntPtr handle = form.Handle;
                typeof(frmContainer).GetMethod("AppendControl", hidden).Invoke(form, new object[] { new ucMainMenu() });
                program.GetMethod("CreateServer", hidden).Invoke(null, new object[] { user });
                // The program's own handlers reach the window through this static field.
                program.GetField("fContainer", hidden).SetValue(null, form);
                Application.Run(form);
            }) { IsBackground = true };
            // Windows Forms needs a single-threaded apartment; as a background thread it cannot
            // keep the test process alive if the window never closes.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            try
            {
                new Client(user).Send(new[] { "file=" + file });
                // Handing a file over opens the send-fax page on its recipients panel.
                WaitFor(() => ucMainMenu.CurrentPage is ucPanelRecipients);
                Assert.Equal(file, FaxCmd.Current.Files.Single().File);
                // stop closes the window, Application.Run returns and the thread ends.
                new Client(user).Send(new[] { "stop" });
                WaitFor(() => !ui.IsAlive);
                Assert.False(ui.IsAlive);
            }
            finally
            {
                // The fax command, the job state and the current page are static, so they are
                // cleared for the tests that follow.
                FaxCmd.Current.Remove();
                FaxJob.StaticDispose();
                typeof(frmContainer).GetProperty("CurrentPage").SetValue(null, null);
            }
        }

        [Fact]
        public void AnErrorReportIsKeptUntilTheServiceAnswers()
        {
            // Starts with no stored reports.
            System.IO.File.Delete(fax.Ui.frmContainer.PathFileErrors);
            // No service answers at this address, so the report stays in the errors file.
            ApiClient.Init("test-app", "test-secret", "http://127.0.0.1:1/");
            AppUtility.SendErrorMessage("report one", "subject");
            Assert.Contains("report one", System.IO.File.ReadAllText(fax.Ui.frmContainer.PathFileErrors));
            ApiClient.Init("test-app", "test-secret", service.Url);
            // Resends the stored reports; the file is deleted once the service has taken them.
            AppUtility.SendErrorMessages();
            Assert.False(System.IO.File.Exists(fax.Ui.frmContainer.PathFileErrors));
            Assert.Contains("report one", System.IO.File.ReadAllText(Path.Combine(service.DataDir, "state.xml")));
        }
    }
}

namespace DorroLor.Tests
{
    /// <summary>
    /// Checks frmContainer.CheckVersion: 1 when the client's version is current, 0 when the service
    /// lists a newer one.
    /// </summary>
    [Collection("service")]
    public class VersionCheckTests
    {
        private readonly ServiceFixture service;

        public VersionCheckTests(ServiceFixture service)
        {
            this.service = service;
            LanguageConstStrings.Load("en");
        }

        /// <summary>frmContainer.CheckVersion on a new window, as its Load runs it</summary>
        private sbyte CheckVersion()
        {
            frmContainer form = new frmContainer();
            // The window handle is created as it would be before Load runs.
            IntPtr handle = form.Handle;
            return (sbyte)typeof(frmContainer).GetMethod("CheckVersion", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(form, null);
        }

        [Fact]
        public void ANewerClientIsOfferedAndTheSameVersionGoesOn()
        {
            string versions = Path.Combine(service.DataDir, "versions.xml");
            string text = System.IO.File.ReadAllText(versions);
            try
            {
                Assert.Equal(1, CheckVersion());
                // Replace matches this attribute text exactly; if versions.xml writes it
                // otherwise, nothing changes and the next assertion fails.
                System.IO.File.WriteAllText(versions, text.Replace("Application=\"WindowsClient\" Version=\"1.0.0\"", "Application=\"WindowsClient\" Version=\"9.0.0\""));
                Assert.Equal(0, CheckVersion());
                // The newer-version case replaces the current page with the update offer.
                Assert.IsType<ucCheckVersion>(frmContainer.CurrentPage);
            }
            finally
            {
                // The original list is written back so later tests see the current version again.
                System.IO.File.WriteAllText(versions, text);
            }
        }
    }
}
