extern alias office;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AddinExpress.MSO;
using Microsoft.Office.Interop;
using Microsoft.Win32;
using Xunit;
using AddinModule = office::OfficeIntegrations.AddinModule;

namespace DorroLor.Tests
{
    [Collection("service")]
    public class OfficeAddinTests
    {
        private readonly string client = Path.Combine(Path.GetTempPath(), "dorrolor-test-client");

        public OfficeAddinTests()
        {
            // Office runs with Windows' environment, where APPDATA is always set
            Environment.SetEnvironmentVariable("APPDATA", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            // a client that records what it is started with
            Directory.CreateDirectory(client);
            File.WriteAllText(Path.Combine(client, "fax.exe"), "#!/bin/sh\nfor a in \"$@\"; do echo \"$a\"; done > \"$(dirname \"$0\")/args.txt\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(client, "fax.exe")).WaitForExit();
            File.Delete(Path.Combine(client, "args.txt"));
            Registry.CurrentUser.CreateSubKey(@"Software\EvleBex\Fax").SetValue("InstallDirClient", client);
        }

        /// <summary>Loads the add-in into a host as Office would, and gives the module.</summary>
        private static AddinModule Load(string host, string version, OfficeApplication application)
        {
            AddinModule module = new AddinModule { HostName = host, HostVersion = version, HostApplication = application };
            module.RaiseAddinInitialize();
            return module;
        }

        private static object Field(AddinModule module, string name)
        {
            return typeof(AddinModule).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(module);
        }

        private static void Click(AddinModule module)
        {
            module.GetContainer().Components.OfType<ADXCommandBarButton>().First().PerformClick();
        }

        private static string Text(string name)
        {
            string path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(path, "Dear Bob,\nthe order.\n");
            return path;
        }

        [Fact]
        public void TheHostAndItsVersionPickTheWrapper()
        {
            Assert.IsType<office::Office2007.AddinWord>(Field(Load("Word", "14.0.4760", new Microsoft.Office.Interop.Word.Application()), "_currentAddin"));
            Assert.IsType<office::Office2003.AddinWord>(Field(Load("Word", "11.0", new Microsoft.Office.Interop.Word.Application()), "_currentAddin"));
            Assert.IsType<office::Office2007.AddinMSProject>(Field(Load("Microsoft Project", "12.0", new Microsoft.Office.Interop.MSProject.Application()), "_currentAddin"));
            AddinModule powerPoint = Load("PowerPoint", "15.0", new Microsoft.Office.Interop.PowerPoint.Application());
            Assert.IsType<office::Office2007.AddinPowerPoint>(Field(powerPoint, "_currentAddin"));
            Assert.Equal("DORROLOR", ((ADXRibbonTab)Field(powerPoint, "_adxRibbonDorroLor")).Caption);
            AddinModule visio = Load("Visio", "9.0", new Microsoft.Office.Interop.Visio.Application());
            Assert.Equal("undefined", Field(visio, "VersionOffice").ToString());
            Assert.IsType<office::Office2003.AddinVisio>(Field(visio, "_currentAddin"));

            Registry.CurrentUser.DeleteSubKeyTree(@"Software\EvleBex\Fax\OfficeIntegrations", false);
            AddinModule notepad = Load("Notepad", "14.0", new OfficeApplication { Name = "Notepad" });
            Assert.Null(Field(notepad, "_currentAddin"));
            Click(notepad);
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\EvleBex\Fax\OfficeIntegrations"));
        }

        [Fact]
        public void Word2010SavesAPdfAndHandsItToTheClientAsOneArgument()
        {
            string name = "my letter " + Guid.NewGuid().ToString("N") + ".txt";
            Microsoft.Office.Interop.Word.Application word = new Microsoft.Office.Interop.Word.Application { Document = new Microsoft.Office.Interop.Word.Document(Text(name)) };
            Click(Load("Word", "14.0", word));
            for (int i = 0; i < 100 && !File.Exists(Path.Combine(client, "args.txt")); i++)
                System.Threading.Thread.Sleep(50);
            string[] args = File.ReadAllLines(Path.Combine(client, "args.txt"));
            string pdf = Assert.Single(args).Substring("file=".Length);
            Assert.EndsWith("/" + name + ".pdf", pdf.Replace('\\', '/'));
            Assert.StartsWith("%PDF", File.ReadAllText(pdf));
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\EvleBex\Fax\OfficeIntegrations");
            Assert.Equal("Word", key.GetValue("App"));
            Assert.Equal("2010", key.GetValue("Version"));
        }

        [Fact]
        public void Word2003PrintsToTheFaxPrinterAndRestoresThePrinter()
        {
            Microsoft.Office.Interop.Word.Application word = new Microsoft.Office.Interop.Word.Application { Document = new Microsoft.Office.Interop.Word.Document(Text("letter 2003.txt")) };
            Click(Load("Word", "11.0", word));
            Assert.Equal(new[] { "DorroLor" }, word.Document.Printed);
            Assert.Equal("Default", word.ActivePrinter);
        }
    }
}
