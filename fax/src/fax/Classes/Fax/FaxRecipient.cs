/*
 * FaxRecipient is one fax destination: number, name, service uuid, type, country and price
 * information. It is built either from a service response or from values the user entered, and
 * both constructors start with an empty price source and a price of zero. IsSlowNumber asks
 * NumberInfoApi for the page price. It may replace FaxNumber with the formatted number, and it
 * fills in PricePerPage only for a slow price source. ToString lists every field for diagnostic
 * reports.
 */
using System;

using fax.Api;
using fax.Classes.Misc;
using fax.Classes.User;
using WeltaLin;
using System.Globalization;
using System.Windows.Forms;

namespace fax.Classes.Fax
{
    public class FaxRecipient
    {
        ApiResponse _response;
        public string FaxNumber { get; set; }
        public string Name { get; set; }
        public string Uuid { get; set; }
        public enumRecipientType Type { get; set; }
        public string PriceSource { get; private set; }
        public float PricePerPage { get; private set; }

        private void SetDefaultPrice()
        {
            PriceSource = "";
            PricePerPage = 0;
        }

        public string Country { get; set; } 
        /// <summary>
        /// A null response throws ArgumentNullException. Type is not read from the response, so it
        /// stays at the enum's zero value.
        /// </summary>
        public FaxRecipient(ApiResponse resp)
        {
            if (resp == null)
                throw new ArgumentNullException();

            _response = resp;
            FaxNumber = _response.Get("number", "");
            Name = _response.Get("name", "");
            Uuid = _response.Get("uuid", "");
            Country = _response.Get("country", "");
            SetDefaultPrice();
        }

        /// <summary>
        /// Uuid and Country stay null until FaxJob.AddRecipient copies them from the service's
        /// reply.
        /// </summary>
        public FaxRecipient(string number, string name, enumRecipientType type)
        {
            FaxNumber = number;
            Name = name;
            Type = type;
            SetDefaultPrice();
        }

        ////////////////////////////////////////////////                      
        // Checking the fax number on speed recipient //
        ////////////////////////////////////////////////
        public bool IsSlowNumber()
        {
            ApiResult result = NumberInfoApi.GetPagePrice(FaxNumber);
            if (result == null || result.State != ApiResultState.Success)
            {
                //Error
                string file = "file: fax.Classes.Fax.Numbers.cs\n";
                string function = "function: NumberInfoApi.GetPagePrice(FaxNumber);\n";
                string valueName = "value: FaxNumber == " + this.FaxNumber + "\n";
                string cause = "cause: result == null\n";
                string line = "line: 100\n";
                string errorMessage = file + function + valueName + cause + line;
                if (result == null)
                {
                    AppUtility.SendErrorMessage(errorMessage, "");
                    return false;
                }
                AppUtility.SendErrorMessage(file + function + valueName + "cause: " + result.ErrorMessage + "\n" + line, "");
                return false;
            }
            string number = result["Price", "formatted_number"];
            // The formatted number replaces FaxNumber even when the method then returns false.
            if (number != "")
                this.FaxNumber = number;
            PriceSource = result["Price", "price_source"];
            if (PriceSource.ToLower().IndexOf("slow") == -1)
            {
                return false;
            }
            // A plan name that contains "pro" in any case, such as "ProMonthly", selects the
            // pro-plan price. The price is parsed with the invariant culture, so "0.05" gives 0.05
            // on any locale, and an unparsable value throws FormatException.
            if (DorroLorUser.CurrentUser.Plan.ToLower().IndexOf("pro") > -1)
                PricePerPage = float.Parse(result["Price", "priceperpage_proplan"], CultureInfo.InvariantCulture);
            else
                PricePerPage = float.Parse(result["Price", "priceperpage"], CultureInfo.InvariantCulture);
            return true;

        }

        public override string ToString()
        {
            return "FaxRecipient.FaxNumber == " + FaxNumber + "\n" +
                "FaxRecipient.Name == " + Name + "\n" +
                "FaxRecipient.Uuid == " + Uuid + "\n" +
                "FaxRecipient.Country == " + Country + "\n" +
                "FaxRecipient.PriceSource == " + (PriceSource == null ? "null" : PriceSource) + "\n" +
                "FaxRecipient.PricePerPage == " + PricePerPage + "\n";
        }
    }
}
