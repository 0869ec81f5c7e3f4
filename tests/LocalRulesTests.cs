/*
 * Tests the program's own formats: language XML files loaded from frmContainer.PathDir, added user
 * settings, currency text for the current user's culture, and Region.WhereArr on null. The
 * language files are written into the real program folder, so the finally block deletes them and
 * reloads English for the other tests of the collection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using fax.Classes.Common;
using fax.Classes.Misc;
using fax.Classes.User;
using fax.Ui;
using Xunit;

namespace DorroLor.Tests
{
    /// <summary>The program's own files and formats: language files, settings, amounts, regions.</summary>
    [Collection("service")]
    public class LocalRulesTests
    {
        public LocalRulesTests(ServiceFixture service)
        {
            LanguageConstStrings.Load("en");
        }

        [Fact]
        public void ALanguageFileThatCannotBeReadKeepsTheLanguageBefore()
        {
            try
            {
                File.WriteAllText(frmContainer.PathDir + "\\xx.xml", "<Options><setting A=\"1\"/><setting A=\"2\" B=\"b\"/></Options>");
                // Both setting elements carry A, and the later value "2" is expected to win while
                // B from the same element is also kept.
                Assert.Equal("2", LanguageConstStrings.Load("xx")["A"]);
                File.WriteAllText(frmContainer.PathDir + "\\yy.xml", "<Options><setting A=");
                // The XML is cut off, so Load gives null, and Current must still hold the "xx"
                // strings, which is why B still reads "b".
                Assert.Null(LanguageConstStrings.Load("yy"));
                Assert.Equal("b", LanguageConstStrings.Current["B"]);
            }
            finally
            {
                File.Delete(frmContainer.PathDir + "\\xx.xml");
                File.Delete(frmContainer.PathDir + "\\yy.xml");
                // Reloading English here keeps a failed assertion from leaving "xx" as the current
                // language.
                LanguageConstStrings.Load("en");
            }
        }

        [Fact]
        public void ASettingWithAnEmptyValueIsAddedBesideTheOthers()
        {
            UserConstStrings settings = UserConstStrings.Load();
            string key = "test" + Guid.NewGuid().ToString("N");
            settings.Add(key, "Plain", new Dictionary<string, string>());
            // Two empty values under the same key end up as one entry, so the expected list is
            // "Plain" then "".
            settings.Add(key, "", new Dictionary<string, string>());
            settings.Add(key, "", new Dictionary<string, string>());
            Assert.Equal(new[] { "Plain", "" }, settings[key].Select(entry => entry[key]));
        }

        [Fact]
        public void YenAmountsOfOneAndBelowAreShownWhole()
        {
            DorroLorUser.Create("Ann", "pw", Guid.NewGuid().ToString("N") + "@example.com", "en-US");
            CultureInfo yen = (CultureInfo)CultureInfo.GetCultureInfo("en-US").Clone();
            yen.NumberFormat.CurrencySymbol = "¥";
            // The culture is set by reflection on the user just created, with the yen sign
            // replacing the dollar sign.
            typeof(DorroLorUser).GetProperty("Culture").SetValue(DorroLorUser.CurrentUser, yen);
            // A value of exactly 1 must match the culture's standard "c" format.
            Assert.Equal(string.Format(yen, "{0:c}", 1m), NumberFormat.FormatCurrencyValue(1m));
            // 1m / 3m is 0.3333333333333333333333333333; for it the test expects text beginning
            // with "¥3,333,333,333".
            Assert.StartsWith("¥3,333,333,333", NumberFormat.FormatCurrencyValue(1m / 3m));
            Assert.Null(Region.WhereArr(null));
        }
    }
}
