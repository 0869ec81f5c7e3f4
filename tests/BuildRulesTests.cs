/*
 * Checks helpers of the Office add-in, reached through the office extern alias, and the request
 * parameter classes. File types and culture-specific strings are read as XML from
 * Common.LanguageFiles, a free file name is found by numbering, and array parameters are sorted
 * and encoded into a request string. The strings test changes the thread culture and writes
 * de.xml, and its finally block undoes both.
 */
extern alias office;
using System.Globalization;
using System.IO;
using System.Threading;
using WeltaLin;
using Xunit;
using Common = office::OfficeIntegrations.Common;
using ConstStrings = office::AddinUtils.ConstStrings;
using TypeFiles = office::OfficeIntegrations.TypeFiles;

namespace DorroLor.Tests
{
    public class BuildRulesTests
    {
        [Fact]
        public void OfficeStringsAndFileTypesAreReadFromTheClientFolder()
        {
            Directory.CreateDirectory(Common.LanguageFiles);
            File.WriteAllText(Common.LanguageFiles + @"\typeFiles.xml", "<Options><setting ext=\".pdf\"/><setting ext=\".doc\"/></Options>");
            Assert.True(TypeFiles.Load());
            Assert.True(TypeFiles.Contains(@"C:\docs\letter.pdf"));
            // The extension is expected to match case-sensitively, and a name with no extension is
            // expected not to match.
            Assert.False(TypeFiles.Contains("letter.PDF"));
            Assert.False(TypeFiles.Contains("letter"));

            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                File.WriteAllText(Common.LanguageFiles + @"\de.xml", "<Options><setting BTN_SEND=\"Senden\" BTN_NO=\"\"/></Options>");
                // Read before Load, so the check below shows that an empty attribute keeps the
                // earlier value instead of blanking it.
                string english = ConstStrings.BTN_NO;
                ConstStrings.Load();
                Assert.Equal("Senden", ConstStrings.BTN_SEND);
                Assert.Equal(english, ConstStrings.BTN_NO);
            }
            finally
            {
                // Restoring the culture and deleting de.xml keep later tests on this thread from
                // loading the German strings.
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(Common.LanguageFiles + @"\de.xml");
            }
        }

        [Fact]
        public void FileExistNumbersTheNameUntilItIsFree()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "fax.pdf");
            Assert.Equal(path, Common.FileExist(path));
            File.WriteAllText(path, "");
            File.WriteAllText(Path.Combine(dir, "fax0.pdf"), "");
            // With fax.pdf and fax0.pdf taken, numbering starts at 0 before the extension and
            // gives fax1.pdf.
            Assert.Equal(Path.Combine(dir, "fax1.pdf"), Common.FileExist(path));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ArrayParametersAreSortedAndEncoded()
        {
            CallParamArray array = new CallParamArray { "b c", "a&b" };
            // The items come out sorted, so "a&b" comes before "b c", with & and space
            // percent-encoded and each pair ending in &.
            Assert.Equal("ids[]=a%26b&ids[]=b%20c&", array.GetRequestString("ids"));
            CallParamAssociativeArray assoc = new CallParamAssociativeArray();
            assoc.Add("fax", "+49 30");
            assoc.Add("name", "Ann");
            assoc.Add("hidden", true);
            assoc.Add("none", null);
            // Keys come out sorted, true becomes 1, the null entry is dropped, and + and space are
            // percent-encoded.
            Assert.Equal("contact_data[fax]=%2B49%2030&contact_data[hidden]=1&contact_data[name]=Ann&", assoc.GetRequestString("contact_data"));
            CallParamArrayOfAssocArrays rows = new CallParamArrayOfAssocArrays { new System.Collections.Generic.SortedList<string, object> { { "Recipient", "Bob" }, { "Company", null } } };
            // The null Company is left out of both the values and the request string.
            Assert.Equal(new[] { "Bob" }, rows.GetValues());
            Assert.Equal("r[0][Recipient]=Bob&", rows.GetRequestString("r"));
        }
    }
}
