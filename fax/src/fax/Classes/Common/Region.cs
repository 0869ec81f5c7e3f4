/*
 * Loads the countries known to the server and caches them in the static Regions list. It retries
 * while the incorrect-response error comes back and AppUtility.DisplayWarning returns true, shows
 * any other error, and falls back to one United States entry when nothing arrives. GetAll()
 * reloads and returns the names in list order. Where filters the cached list by the language part
 * of a culture code, and WhereArr turns that match into names.
 */
using WeltaLin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using fax.Api;
using fax.Classes.Misc;

namespace fax.Classes.Common
{
    /// <summary>
    /// Country. Region.
    /// </summary>
    public class Region
    {
        public static List<Region> Regions { get; private set; }
        public static List<Region> TmpRegions { get; private set; }

        #region Properties
        public string Code { get; private set; }
        public int Zone { get; private set; }
        public string Name { get; private set; }
        public int CountryPrefix { get; private set; }
        public string DefaultCulture { get; private set; }
        public string Parent { get; private set; }
        #endregion

        #region Constructors
        public Region(ApiResponse resp)
        {
            if (resp != null)
            {
                Code = resp.Get("code", "");
                // zone defaults to "0" when absent, but countryprefix defaults to "", which
                // Int32.Parse rejects with a FormatException. Every response therefore has to
                // carry a countryprefix.
                Zone = Int32.Parse(resp.Get("zone", "0"), CultureInfo.InvariantCulture);
                Name = resp.Get("name", "");
                CountryPrefix = Int32.Parse(resp.Get("countryprefix", ""), CultureInfo.InvariantCulture);
                DefaultCulture = resp.Get("default_culture", "");
                Parent = resp.Get("parent", "");
            }
        }

        private Region(string code, int zone, string name, int prefix, string default_culture, string parent)
        {
            Code = code;
            Zone = zone;
            Name = name;
            CountryPrefix = prefix;
            DefaultCulture = default_culture;
            Parent = parent;
        }
        #endregion

        #region Methods
        public static List<Region> GetAll(bool reload = false)
        {
            if (reload || Regions == null)
            {
                ApiList list = null;
                // Replaced before the call, so the early return after a shown error leaves an
                // empty list cached for later calls without reload.
                Regions = new List<Region>();
                try
                {
                    list = CommonApi.ListCountries();
                }
                catch (Exception ex)
                {
                    string err = ex.Message;

                    // Retries only on the incorrect-response text and only while DisplayWarning
                    // returns true. A success clears err, and any other message ends the loop.
                    while (err == LanguageConstStrings.Current["TXT_ERROR_LISTPREGIONS_INCORRECT_RESPONCE"] && AppUtility.DisplayWarning(err))
                    {
                        try
                        {
                            list = CommonApi.ListCountries();
                            err = "";
                        }
                        catch (Exception ex2)
                        {
                            err = ex2.Message;
                            if (err == LanguageConstStrings.Current["TXT_ERROR_LISTPREGIONS_INCORRECT_RESPONCE"])
                            {
                                continue;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    // If retrying stops on the incorrect-response text, err still equals that
                    // text. This branch is then skipped and the method falls through to the US
                    // default.
                    if (err != "" && err != LanguageConstStrings.Current["TXT_ERROR_LISTPREGIONS_INCORRECT_RESPONCE"])
                    {
                        AppUtility.DisplayError(err);
                        return Regions;
                    }
                }

                if (list != null && list.Count > 0)
                {
                    foreach (ApiResponse resp in list)
                    {
                        Regions.Add(new Region(resp));
                    }
                }
                else
                {
                    // Default .. USA
                    Regions.Add(new Region("US", 1, "United States", 1, "en-US", ""));
                }
            }

            return Regions;
        }

        public static string[] GetAll()
        {
            // Reloads on every call, so it also refreshes the Regions cache that Where reads.
            GetAll(true);

            if (Regions == null || Regions.Count == 0)
            {
                return null;
            }

            string[] tmp = new string[Regions.Count];
            int idx = -1;
            foreach (Region r in Regions)
            {
                tmp[++idx] = r.Name;
            }

            return tmp;
        }

        public static List<Region> Where(string cultureCode)
        {
            // Returns null, not an empty list, when the cache is missing or empty or no code is
            // given. A code that matches nothing gives an empty list.
            if (Regions == null || Regions.Count <= 0 || cultureCode == null)
                return null;

            cultureCode = cultureCode.ToLower();

            return Regions.FindAll(r => {
                // Codes of three or more characters are cut to their first two, so "en-us" becomes
                // "en" and matches default cultures such as "en-US" and "en-GB"; shorter codes are
                // used whole. The match is a prefix test, so a one-letter code such as "e" matches
                // every culture starting with that letter.
                string cc = (cultureCode.Length >= 3 ? cultureCode.Substring(0, 2) : cultureCode);
                return r.DefaultCulture.ToLower().StartsWith(cc); 
            });
        }

        /// <summary>
        /// Keeps the filtered list in TmpRegions so a selected index maps back to a Region. Where
        /// can return null, and so does this then.
        /// </summary>
        public static string[] WhereArr(string cultureCode)
        {
            TmpRegions = Where(cultureCode);
            if (TmpRegions == null)
                return null;
            // The names keep the order of the filtered list, so position i in the returned array
            // is TmpRegions[i].
            string[] tmp = new string[TmpRegions.Count];
            int idx = -1;
            foreach (Region r in TmpRegions)
            {
                tmp[++idx] = r.Name;
            }
            return tmp;
        }
        #endregion
    }
}
