/*
 * Turns currency layout strings into pattern numbers and formats amounts in the current user's
 * culture. The tables read S as the currency symbol and %v as the value. Their numbers match
 * .NET's CurrencyPositivePattern and CurrencyNegativePattern numbering, for example "%v S" gives 3
 * and "-S %v" gives 9. FormatCurrencyValue uses the culture's currency format and reports an error
 * when the culture or its number format is missing.
 */
using System;
using System.Collections.Generic;

using fax.Classes.User;

namespace fax.Classes.Misc
{
    public class NumberFormat
    {
        private static Dictionary<string, int> _positiveCurrencyNumberFormats = null;
        private static Dictionary<string, int> _negativeCurrencyNumberFormats = null;

        static NumberFormat()
        {
            _positiveCurrencyNumberFormats = new Dictionary<string, int>();
            _positiveCurrencyNumberFormats.Add("S%v", 0);
            _positiveCurrencyNumberFormats.Add("%vS", 1);
            _positiveCurrencyNumberFormats.Add("S %v", 2);
            _positiveCurrencyNumberFormats.Add("%v S", 3);

            _negativeCurrencyNumberFormats = new Dictionary<string, int>();
            _negativeCurrencyNumberFormats.Add("-S%v", 1);
            _negativeCurrencyNumberFormats.Add("-%vS", 5);
            _negativeCurrencyNumberFormats.Add("-S %v", 9);
            _negativeCurrencyNumberFormats.Add("%v- S", 13);
        }

        /// <summary>
        /// Lookup is exact, including spaces; any unknown string falls back to 2, the "S %v"
        /// layout.
        /// </summary>
        public static int GetPositiveNumberFormat(string format)
        {
            if (_positiveCurrencyNumberFormats.ContainsKey(format))
                return _positiveCurrencyNumberFormats[format];
            return 2;
        }

        /// <summary>
        /// Any unknown string falls back to 5, the same number as "-%vS".
        /// </summary>
        public static int GetNegativeNumberFormat(string format)
        {
            if (_negativeCurrencyNumberFormats.ContainsKey(format))
                return _negativeCurrencyNumberFormats[format];
            return 5;
        }

        public static string FormatCurrencyValue(decimal val, bool is_send = false )
        {
            string symbol_value = "";

            if (DorroLorUser.CurrentUser.Culture != null && DorroLorUser.CurrentUser.Culture.NumberFormat != null)
            {
                // Yen amounts use "c", which takes the culture's own currency decimal digits.
                // Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
                if (DorroLorUser.CurrentUser.Culture.NumberFormat.CurrencySymbol == "¥") // yen
                {
                    // Yen amounts from 1 up drop decimals; others are scaled up until whole, e.g.
                    // 0.05 becomes 0.5 and then 5, so the shown amount differs from val.
                    if (val >= 1)
                        val = Math.Round(val,0);
                    else
                    {
                        // whole holds the truncated value after each multiplication, and the loop
                        // stops once nothing is left after the decimal point, e.g. 0.125 goes to
                        // 1.25, 12.5, then 125.
                        decimal whole = 0;
                        do
                        {
                            val = val * 10;
                            whole = decimal.Truncate(val);
                        }
                        while (val > whole);
                    }

                     symbol_value = String.Format(DorroLorUser.CurrentUser.Culture, "{0:c}", val);
                }
                else
                {
                     // Other currencies always show two decimals, whatever the culture's default.
                     symbol_value =  String.Format(DorroLorUser.CurrentUser.Culture, "{0:c2}", val);
                }
            }
            else
            {
                // Without a culture, the error is reported and the plain decimal text is returned,
                // with no currency symbol and in the thread's culture.
                string exception = "";
                if (DorroLorUser.CurrentUser.Culture != null)
                {
                    exception = "DorroLorUser.CurrentUser.Culture.NumberFormat == null";
                }
                else
                {
                    exception = "DorroLorUser.CurrentUser.Culture == null";
                }
                AppUtility.SendErrorMessage(exception, "Trase format currency value");

                symbol_value = val.ToString();
            }
            return symbol_value;
        }


    }
}
