/*
 * Loads the display languages offered by the server and caches them in the static DisplayLanguages
 * list, building each entry with a CultureInfo for its code. GetAll(bool) fills the cache once, or
 * again on reload. It retries while the incorrect-response error comes back and
 * AppUtility.DisplayWarning returns true, and falls back to a single English entry when nothing
 * usable arrives. GetAll() always reloads and returns only the native names, in list order.
 */
using WeltaLin;
using System;
using System.Collections.Generic;
using fax.Api;
using fax.Classes.Misc;
using System.Globalization;

namespace fax.Classes.Common
{
    /// <summary>
    /// Display language
    /// </summary>
    public class DisplayLanguage
    {
        public const int MIN_PERCENTAGE_TRANSLATED = 75;

        public static List<DisplayLanguage> DisplayLanguages { get; private set; }

        public string Code { get; private set; }

        public string NativeName { get; private set; }

        public string EnglishName { get; private set; }

        public CultureInfo LangCulture { get; private set; }

        public DisplayLanguage(ApiResponse resp)
        {
            if (resp != null)
            {
                Code = resp.Get("code", "");
                NativeName = resp.Get("native_name", "");
                EnglishName = resp.Get("english_name", "");

                LangCulture = new CultureInfo(Code);
            }
        }

        private DisplayLanguage(string code, string native_name, string english_name)
        {
            Code = code;
            NativeName = native_name;
            EnglishName = english_name;

            LangCulture = new CultureInfo(code);
        }

        public static List<DisplayLanguage> GetAll(bool reload = false)
        {
            if (reload || DisplayLanguages == null)
            {
                ApiList list = null;
                // The cache is replaced before the call, so when an error makes the method return
                // early, an empty list stays cached. Later calls without reload then return that
                // empty list.
                DisplayLanguages = new List<DisplayLanguage>();
                try
                {
                    list = CommonApi.ListLanguages(MIN_PERCENTAGE_TRANSLATED);
                }
                catch (Exception ex)
                {
                    string err = ex.Message;

                    // Only the incorrect-response text leads to a retry, and only while
                    // DisplayWarning returns true. A successful retry sets err to "" and ends the
                    // loop, and any other message breaks out of it.
                    while (err == LanguageConstStrings.Current["TXT_ERROR_LISTPLANGS_INCORRECT_RESPONCE"] && AppUtility.DisplayWarning(err))
                    {
                        try
                        {
                            list = CommonApi.ListLanguages(MIN_PERCENTAGE_TRANSLATED);
                            err = "";
                        }
                        catch (Exception ex2)
                        {
                            err = ex2.Message;
                            if (err == LanguageConstStrings.Current["TXT_ERROR_LISTPLANGS_INCORRECT_RESPONCE"])
                            {
                                continue;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    // If retrying stopped on the incorrect-response text, err still holds that
                    // text and execution falls through to the English default. Any other error is
                    // shown and the empty list is returned.
                    if (err != "" && err != LanguageConstStrings.Current["TXT_ERROR_LISTPLANGS_INCORRECT_RESPONCE"])
                    {
                        AppUtility.DisplayError(err);
                        return DisplayLanguages;
                    }
                }

                if (list != null && list.Count > 0)
                {
                    foreach (ApiResponse resp in list)
                    {
                        DisplayLanguages.Add(new DisplayLanguage(resp));
                    }
                }
                else
                {
                    // Default .. English language (has always 100% translated)
                    DisplayLanguages.Add(new DisplayLanguage("en", "English", "English"));
                }
            }

            return DisplayLanguages;
        }

        public static string[] GetAll()
        {
            // Forces a reload on every call. It returns null only when the list ended empty, as on
            // the error path above.
            GetAll(true);

            if (DisplayLanguages == null || DisplayLanguages.Count == 0)
            {
                return null;
            }

            string[] tmp = new string[DisplayLanguages.Count];
            int idx = -1;
            foreach (DisplayLanguage dl in DisplayLanguages)
            {
                tmp[++idx] = dl.NativeName;
            }

            return tmp;
        }
    }
}
