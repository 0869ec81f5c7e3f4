using WeltaLin;
using System;
using System.Collections.Generic;
using System.Linq;
using fax.Api;
using fax.Classes.Misc;

namespace fax.Classes.Common
{
    #region Currency class
    /// <summary>
    /// Currency class
    /// </summary>
    public class Currency
    {
        /// <summary>
        /// List of the available currencies
        /// </summary>
        public static List<Currency> Currencies { get; private set; }

        #region Properties
        /// <summary>
        /// ISO code
        /// </summary>
        public string Code { get; private set; }

        /// <summary>
        /// Approximate value to EUR
        /// </summary>
        public double RateToEur { get; private set; }

        /// <summary>
        /// Date of the last update
        /// </summary>
        public DateTime LastUpdate { get; private set; }

        /// <summary>
        /// The name of the currency
        /// </summary>
        public string Name { get; private set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="resp"></param>
        public Currency(ApiResponse resp)
        {
            // A null response leaves every property at its default, with Code null and Name null.
            if (resp != null)
            {
                Code = resp.Get("code", "");
                // The rate and date are parsed with the invariant culture so server values read
                // the same under any user locale. A value that cannot be parsed throws
                // FormatException.
                RateToEur = Double.Parse(resp.Get("rate_to_eur", "0"), System.Globalization.CultureInfo.InvariantCulture);
                LastUpdate = DateTime.Parse(resp.Get("last_update", "0"), System.Globalization.CultureInfo.InvariantCulture);
                // The display name is the localized "TXT_<CODE>" text followed by the code, for
                // example "TXT_EUR" text + " (EUR)".
                Name = string.Concat(LanguageConstStrings.Current["TXT_" + Code.ToUpper()], " (", Code, ")");
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="code"></param>
        private Currency(string code)
        {
            Code = code;
            RateToEur = 0;
            LastUpdate = DateTime.Now;
            Name = string.Concat(LanguageConstStrings.Current["TXT_" + code.ToUpper()], " (", code, ")");
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gets the list of the available currencies
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static List<Currency> GetAll(string code = null, bool reload = false)
        {
            if (reload || Currencies == null)
            {
                // The list is cleared before the call, so a failed reload replaces the previous
                // cache.
                Currencies = new List<Currency>();
                ApiResult list = CommonApi.ListCurrencies(code);
                if (list == null)
                {
                    string msg = "file: fax.Classes.Common.Currency.cs\nfunction: CommonApi.ListCurrencies(code);\ncause: res == null\nvalue: code == " + (code == null ? "null" : code) + "\nline: 69\n";
                    AppUtility.SendErrorMessage(msg, "");

                    // Each round makes three more calls. Another round starts only while the user
                    // confirms the warning, and declining falls back to the single USD entry.
                    do
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            list = CommonApi.ListCurrencies(code);
                            if (list != null)
                            {
                                break;
                            }
                        }
                    }
                    while (list == null && AppUtility.DisplayWarning(LanguageConstStrings.Current["TXT_ERROR_LISTCURRENCIES_INCORRECT_RESPONCE"]));

                    if (list == null)
                    {
                        Currencies.Add(new Currency("USD"));
                        return Currencies;
                    }
                }

                // On a failure state an empty list is returned and nothing is cached, so the next
                // call asks again. The string[] overload then returns null.
                if (list.State != ApiResultState.Success)
                {
                    AppUtility.DisplayError(list.ErrorMessage);
                    Currencies = null;
                    return new List<Currency>();
                }

                foreach (ApiResponse obj in list.GetList("CurrencyList"))
                {
                    Currencies.Add(new Currency(obj));
                }

                if (Currencies.Count == 0)
                {
                    Currencies.Add(new Currency("USD"));
                }
            }
            return Currencies;
        }

        /// <summary>
        /// Gets the list of the available currencies
        /// </summary>
        /// <returns></returns>
        public static string[] GetAll()
        {
            // Always reloads from the service, so each call makes a network request.
            GetAll(reload: true);

            if (Currencies == null || Currencies.Count == 0)
            {
                return null;
            }

            string[] tmp = new string[Currencies.Count];
            int idx = -1;
            foreach (Currency c in Currencies)
            {
                tmp[++idx] = c.Name;
            }

            return tmp;
        }
        #endregion
    }
    #endregion
}
