/*
 * Keeps a fixed table of dialling prefixes with ISO-style codes and names, and turns typed fax
 * numbers or ISO codes into 16×16 flag images from one resource strip. Each entry's Index is its
 * position in the table and picks the matching tile from the ImageList. GetFlagFaxNumber first
 * tries an exact prefix match, then a partial prefix match, then a cached earlier result, and last
 * asks NumberInfoApi for the country and maps the returned code back to an entry. The cache lives
 * in the static fields lastNumber and lastTmpNumber, so the result of a call depends on earlier
 * calls. Callers are expected to pass growing input, one keystroke at a time.
 */
using fax.Api;
using fax.Classes.Misc;
using fax.Properties;
using WeltaLin;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace fax.Classes.Fax
{
    /// <summary>
    /// Holds the shared table and image list through the static Current instance; every lookup
    /// method is static and reads ListNumber and Current.listImg.
    /// </summary>
    public class Numbers
    {
        /// <summary>
        /// Set once by the static constructor; the static lookups read the flag images from this
        /// instance.
        /// </summary>
        public static Numbers Current { get; private set; }
        /// <summary>
        /// Static, but filled by the instance constructor, so any later new Numbers() replaces the
        /// list every lookup sees.
        /// </summary>
        public static List<Number> ListNumber { get; private set; }

        /// <summary>
        /// Per-instance image list; the lookups only ever read the one owned by Current.
        /// </summary>
        public ImageList listImg { get; private set; }

        /// <summary>
        /// Runs once, before the first use of any static member, so Current and the shared table
        /// exist before any lookup runs.
        /// </summary>
        static Numbers()
        {
            // Current is still null whenever this runs, so the instance below is always created
            // here.
            if (Current == null)
                Current = new Numbers();
        }

        /// <summary>
        /// Builds the table and the flag strip together; the order of the Add calls must match the
        /// order of tiles in Resources.flag_list, because Index is used directly as an image
        /// position.
        /// </summary>
        public Numbers()
        {
            // Assigns the static list, dropping whatever an earlier instance built.
            ListNumber = new List<Number>();

            // Running counter: each entry gets the next value (0, 1, 2, ...), so an entry's Index
            // equals its position in ListNumber and in the image strip.
            int number = 0;

            // One to four digits and nothing else; both local prefix matchers reject any other
            // input, so longer numbers go straight to the cache or server path.
            regPrefixCountry = new Regex("^\\d{1,4}$");
            regNumberCountry = new Regex("^\\d{5,*}$");
            regGlobNumberCountry = new Regex("^\\d+$");

            // AddStrip cuts the strip resource into tiles of ImageSize, so tile i is the flag for
            // the entry created with Index i.
            listImg = new ImageList();
            listImg.ImageSize = new Size(16, 16);
            listImg.Images.AddStrip(Resources.flag_list);

            // Entries may share a prefix, e.g. "1" for Canada, United States, Alaska and Hawaii,
            // or "44" for United Kingdom, Guernsey, Isle of Man and Jersey; such prefixes never
            // give an exact match, since that needs exactly one entry.
            ListNumber.Add(new Number(number++, "AF", "Afghanistan", "93"));
            ListNumber.Add(new Number(number++, "AL", "Albania", "355"));
            ListNumber.Add(new Number(number++, "DZ", "Algeria", "213"));
            ListNumber.Add(new Number(number++, "AS", "American Samoa", "1684"));
            ListNumber.Add(new Number(number++, "AD", "Andorra", "376"));
            ListNumber.Add(new Number(number++, "AO", "Angola", "244"));
            ListNumber.Add(new Number(number++, "AI", "Anguilla", "1264"));
            ListNumber.Add(new Number(number++, "AQ", "Antarctica", "672"));
            ListNumber.Add(new Number(number++, "AG", "Antigua and Barbuda", "1268"));
            ListNumber.Add(new Number(number++, "AR", "Argentina", "54"));
            ListNumber.Add(new Number(number++, "AM", "Armenia", "374"));
            ListNumber.Add(new Number(number++, "AW", "Aruba", "297"));
            ListNumber.Add(new Number(number++, "AU", "Australia", "61"));
            ListNumber.Add(new Number(number++, "AT", "Austria", "43"));
            ListNumber.Add(new Number(number++, "AZ", "Azerbaijan", "994"));
            ListNumber.Add(new Number(number++, "BS", "Bahamas", "1242"));
            ListNumber.Add(new Number(number++, "BH", "Bahrain", "973"));
            ListNumber.Add(new Number(number++, "BD", "Bangladesh", "880"));
            ListNumber.Add(new Number(number++, "BB", "Barbados", "1246"));
            ListNumber.Add(new Number(number++, "BY", "Belarus", "375"));
            ListNumber.Add(new Number(number++, "BE", "Belgium", "32"));
            ListNumber.Add(new Number(number++, "BZ", "Belize", "501"));
            ListNumber.Add(new Number(number++, "BJ", "Benin", "229"));
            ListNumber.Add(new Number(number++, "BM", "Bermuda", "1441"));
            ListNumber.Add(new Number(number++, "BT", "Bhutan", "975"));
            ListNumber.Add(new Number(number++, "BO", "Bolivia", "591"));
            ListNumber.Add(new Number(number++, "BA", "Bosnia and Herzegovina", "387"));
            ListNumber.Add(new Number(number++, "BW", "Botswana", "267"));
            // Entries stored with "-1" can never match typed digits, because the prefix test needs
            // digits and "-1" does not start with one; they are reachable only through their ISO
            // code.
            ListNumber.Add(new Number(number++, "BV", "Bouvet Island", "-1"));
            ListNumber.Add(new Number(number++, "BR", "Brazil", "55"));
            ListNumber.Add(new Number(number++, "BN", "Brunei", "673"));
            ListNumber.Add(new Number(number++, "BG", "Bulgaria", "359"));
            ListNumber.Add(new Number(number++, "BF", "Burkina Faso", "226"));
            ListNumber.Add(new Number(number++, "BI", "Burundi", "257"));
            ListNumber.Add(new Number(number++, "KH", "Cambodia", "855"));
            ListNumber.Add(new Number(number++, "CM", "Cameroon", "237"));
            ListNumber.Add(new Number(number++, "CA", "Canada", "1"));
            ListNumber.Add(new Number(number++, "CV", "Cape Verde", "238"));
            ListNumber.Add(new Number(number++, "KY", "Cayman Islands", "1345"));
            ListNumber.Add(new Number(number++, "CF", "Central African Republic", "236"));
            ListNumber.Add(new Number(number++, "TD", "Chad", "235"));
            ListNumber.Add(new Number(number++, "CL", "Chile", "56"));
            ListNumber.Add(new Number(number++, "CN", "China", "86"));
            ListNumber.Add(new Number(number++, "CO", "Columbia", "57"));
            ListNumber.Add(new Number(number++, "KM", "Comoros", "269"));
            ListNumber.Add(new Number(number++, "CG", "Congo", "242"));
            ListNumber.Add(new Number(number++, "CD", "Congo, The Democratic Republic", "243"));
            ListNumber.Add(new Number(number++, "CK", "Cook Islands", "682"));
            ListNumber.Add(new Number(number++, "CR", "Costa Rica", "506"));
            ListNumber.Add(new Number(number++, "CI", "Cote D'Ivoire", "225"));
            ListNumber.Add(new Number(number++, "HR", "Croatia", "385"));
            ListNumber.Add(new Number(number++, "CU", "Cuba", "53"));
            ListNumber.Add(new Number(number++, "CY", "Cyprus", "357"));
            ListNumber.Add(new Number(number++, "CZ", "Czech Republic", "420"));
            ListNumber.Add(new Number(number++, "DK", "Denmark", "45"));
            ListNumber.Add(new Number(number++, "DJ", "Djibouti", "253"));
            ListNumber.Add(new Number(number++, "DM", "Domanica", "1767"));
            ListNumber.Add(new Number(number++, "DO", "Domanican Republic", "1809"));
            ListNumber.Add(new Number(number++, "EC", "Ecuador", "593"));
            ListNumber.Add(new Number(number++, "EG", "Egypt", "20"));
            ListNumber.Add(new Number(number++, "SV", "El Salvador", "503"));
            ListNumber.Add(new Number(number++, "GQ", "Equatorial Guinea", "240"));
            ListNumber.Add(new Number(number++, "ER", "Eritrea", "291"));
            ListNumber.Add(new Number(number++, "EE", "Estonia", "372"));
            ListNumber.Add(new Number(number++, "ET", "Ethiophia", "251"));
            ListNumber.Add(new Number(number++, "EU", "Europe", "-1"));
            ListNumber.Add(new Number(number++, "FK", "Falkland Islands (Malvinas)", "500"));
            ListNumber.Add(new Number(number++, "FO", "Faroe Islands", "298"));
            ListNumber.Add(new Number(number++, "FJ", "Fiji", "679"));
            ListNumber.Add(new Number(number++, "FI", "Finland", "358"));
            ListNumber.Add(new Number(number++, "FR", "France", "33"));
            ListNumber.Add(new Number(number++, "GF", "French Guiana", "594"));
            ListNumber.Add(new Number(number++, "PF", "French Polynesia", "689"));
            ListNumber.Add(new Number(number++, "GA", "Gabon", "241"));
            ListNumber.Add(new Number(number++, "GM", "Gambia", "220"));
            ListNumber.Add(new Number(number++, "GE", "Georgia", "995"));
            ListNumber.Add(new Number(number++, "DE", "Germany", "49"));
            ListNumber.Add(new Number(number++, "GH", "Ghana", "233"));
            ListNumber.Add(new Number(number++, "GI", "Gibraltar", "350"));
            ListNumber.Add(new Number(number++, "GR", "Greece", "30"));
            ListNumber.Add(new Number(number++, "GL", "Greenland", "299"));
            ListNumber.Add(new Number(number++, "GD", "Grenada", "1473"));
            ListNumber.Add(new Number(number++, "GP", "Guadeloupe", "590"));
            ListNumber.Add(new Number(number++, "GU", "Guam", "1671"));
            ListNumber.Add(new Number(number++, "GT", "Guatemala", "502"));
            ListNumber.Add(new Number(number++, "GN", "Guinea", "224"));
            ListNumber.Add(new Number(number++, "GW", "Guinea-Bissau", "245"));
            ListNumber.Add(new Number(number++, "GY", "Guyana", "592"));
            ListNumber.Add(new Number(number++, "HT", "Haiti", "509"));
            ListNumber.Add(new Number(number++, "HM", "Heard Island and McDonald Islands", "-1"));
            ListNumber.Add(new Number(number++, "HN", "Honduras", "504"));
            ListNumber.Add(new Number(number++, "HK", "Hong Kong", "852"));
            ListNumber.Add(new Number(number++, "HU", "Hungary", "36"));
            ListNumber.Add(new Number(number++, "IS", "Iceland", "354"));
            ListNumber.Add(new Number(number++, "IN", "India", "91"));
            ListNumber.Add(new Number(number++, "ID", "Indonesia", "62"));
            ListNumber.Add(new Number(number++, "IR", "Iran", "98"));
            ListNumber.Add(new Number(number++, "IQ", "Iraq", "964"));
            ListNumber.Add(new Number(number++, "IE", "Ireland", "353"));
            ListNumber.Add(new Number(number++, "IL", "Izrael", "972"));
            ListNumber.Add(new Number(number++, "IT", "Italy", "39"));
            ListNumber.Add(new Number(number++, "JM", "Jamaica", "1876"));
            ListNumber.Add(new Number(number++, "JP", "Japan", "81"));
            ListNumber.Add(new Number(number++, "JO", "Jordan", "962"));
            ListNumber.Add(new Number(number++, "KZ", "Kazakhstan", "7"));
            ListNumber.Add(new Number(number++, "KE", "Kenya", "254"));
            ListNumber.Add(new Number(number++, "KI", "Kiribati", "686"));
            ListNumber.Add(new Number(number++, "KP", "Korea, North", "850"));
            ListNumber.Add(new Number(number++, "KR", "Korea, South", "82"));
            ListNumber.Add(new Number(number++, "KW", "Kuwait", "965"));
            ListNumber.Add(new Number(number++, "KG", "Kyrgyzstan", "996"));
            ListNumber.Add(new Number(number++, "LA", "Laos", "856"));
            ListNumber.Add(new Number(number++, "LV", "Latvia", "371"));
            ListNumber.Add(new Number(number++, "LB", "Lebanon", "961"));
            ListNumber.Add(new Number(number++, "LS", "Lesotho", "266"));
            ListNumber.Add(new Number(number++, "LR", "Liberia", "231"));
            ListNumber.Add(new Number(number++, "LY", "Libya", "218"));
            ListNumber.Add(new Number(number++, "LI", "Liechtenstein", "423"));
            ListNumber.Add(new Number(number++, "LT", "Lithuania", "370"));
            ListNumber.Add(new Number(number++, "LU", "Luxembourg", "352"));
            ListNumber.Add(new Number(number++, "MO", "Macao", "853"));
            ListNumber.Add(new Number(number++, "MK", "Macedonia", "389"));
            ListNumber.Add(new Number(number++, "MG", "Madagascar", "261"));
            ListNumber.Add(new Number(number++, "MW", "Malawi", "265"));
            ListNumber.Add(new Number(number++, "MY", "Malaysia", "60"));
            ListNumber.Add(new Number(number++, "MV", "Maldives", "960"));
            ListNumber.Add(new Number(number++, "ML", "Mali", "223"));
            ListNumber.Add(new Number(number++, "MT", "Malta", "356"));
            ListNumber.Add(new Number(number++, "MH", "Marshall Islands", "692"));
            ListNumber.Add(new Number(number++, "MQ", "Martinique", "596"));
            ListNumber.Add(new Number(number++, "MR", "Mauritania", "222"));
            ListNumber.Add(new Number(number++, "MU", "Mauritius", "230"));
            ListNumber.Add(new Number(number++, "YT", "Mayotte", "269"));
            ListNumber.Add(new Number(number++, "MX", "Mexico", "52"));
            ListNumber.Add(new Number(number++, "FM", "Micronesia, Federated States Of", "691"));
            ListNumber.Add(new Number(number++, "MD", "Moldova", "373"));
            ListNumber.Add(new Number(number++, "MC", "Monaco", "377"));
            ListNumber.Add(new Number(number++, "MN", "Mongolia", "976"));
            ListNumber.Add(new Number(number++, "ME", "Montenegro", "382"));
            ListNumber.Add(new Number(number++, "MS", "Montserrat", "1664"));
            ListNumber.Add(new Number(number++, "MA", "Morocco", "212"));
            ListNumber.Add(new Number(number++, "MZ", "Mozambique", "258"));
            ListNumber.Add(new Number(number++, "MM", "Myanmar", "95"));
            ListNumber.Add(new Number(number++, "NA", "Namibia", "264"));
            ListNumber.Add(new Number(number++, "NR", "Nauru", "674"));
            ListNumber.Add(new Number(number++, "NP", "Nepal", "977"));
            ListNumber.Add(new Number(number++, "NL", "Netherlands", "31"));
            ListNumber.Add(new Number(number++, "AN", "Netherlands Antilles", "599"));
            ListNumber.Add(new Number(number++, "NC", "New Caledonia", "687"));
            ListNumber.Add(new Number(number++, "NZ", "New Zealand", "64"));
            ListNumber.Add(new Number(number++, "NI", "Nicaragua", "505"));
            ListNumber.Add(new Number(number++, "NE", "Niger", "227"));
            ListNumber.Add(new Number(number++, "NG", "Nigeria", "234"));
            ListNumber.Add(new Number(number++, "NU", "Niue", "683"));
            ListNumber.Add(new Number(number++, "NF", "Norfolk Island", "672"));
            ListNumber.Add(new Number(number++, "MP", "Northern Mariana Islands", "1670"));
            ListNumber.Add(new Number(number++, "NO", "Norway", "47"));
            ListNumber.Add(new Number(number++, "OM", "Oman", "968"));
            ListNumber.Add(new Number(number++, "PK", "Pakistan", "92"));
            ListNumber.Add(new Number(number++, "PW", "Palau", "680"));
            ListNumber.Add(new Number(number++, "PS", "Palestinian Territory", "970"));
            ListNumber.Add(new Number(number++, "PA", "Panama", "507"));
            ListNumber.Add(new Number(number++, "PG", "Papua New Guinea", "675"));
            ListNumber.Add(new Number(number++, "PY", "Paraguay", "595"));
            ListNumber.Add(new Number(number++, "PE", "Peru", "51"));
            ListNumber.Add(new Number(number++, "PH", "Philippines", "63"));
            ListNumber.Add(new Number(number++, "PL", "Poland", "48"));
            ListNumber.Add(new Number(number++, "PT", "Portugal", "351"));
            ListNumber.Add(new Number(number++, "PR", "Puerto Rico", "1787"));
            ListNumber.Add(new Number(number++, "QA", "Qatar", "974"));
            ListNumber.Add(new Number(number++, "RE", "Reunion", "262"));
            ListNumber.Add(new Number(number++, "RO", "Romania", "40"));
            ListNumber.Add(new Number(number++, "RU", "Russia", "7"));
            ListNumber.Add(new Number(number++, "RW", "Rwanda", "250"));
            ListNumber.Add(new Number(number++, "SH", "Saint Helena", "290"));
            ListNumber.Add(new Number(number++, "KN", "Saint Kitts and Nevis", "1869"));
            ListNumber.Add(new Number(number++, "LC", "Saint Lucia", "1758"));
            ListNumber.Add(new Number(number++, "PM", "Saint Pierra and Miquelon", "508"));
            ListNumber.Add(new Number(number++, "VC", "Saint Vincent and the Grenadines", "1784"));
            ListNumber.Add(new Number(number++, "WS", "Samoa", "685"));
            ListNumber.Add(new Number(number++, "SM", "San Marino", "378"));
            ListNumber.Add(new Number(number++, "ST", "Sao Tome and Principe", "239"));
            ListNumber.Add(new Number(number++, "SA", "Saudi Arabia", "966"));
            ListNumber.Add(new Number(number++, "SN", "Senegal", "221"));
            ListNumber.Add(new Number(number++, "RS", "Serbia", "381"));
            ListNumber.Add(new Number(number++, "SC", "SeyChelles", "248"));
            ListNumber.Add(new Number(number++, "SL", "Sierra Leone", "232"));
            ListNumber.Add(new Number(number++, "SG", "Singapore", "65"));
            ListNumber.Add(new Number(number++, "SK", "Slovakia", "421"));
            ListNumber.Add(new Number(number++, "SI", "Slovenia", "386"));
            ListNumber.Add(new Number(number++, "SB", "Solomon Islands", "677"));
            ListNumber.Add(new Number(number++, "SO", "Somalia", "252"));
            ListNumber.Add(new Number(number++, "ZA", "South Africa", "27"));
            ListNumber.Add(new Number(number++, "ES", "Spain", "34"));
            ListNumber.Add(new Number(number++, "LK", "Sri Lanka", "94"));
            ListNumber.Add(new Number(number++, "SD", "Sudan", "249"));
            ListNumber.Add(new Number(number++, "SR", "Suriname", "597"));
            ListNumber.Add(new Number(number++, "SJ", "Svalbard and Jan Mayen", "-1"));
            ListNumber.Add(new Number(number++, "SZ", "Swaziland", "268"));
            ListNumber.Add(new Number(number++, "SE", "Sweden", "46"));
            ListNumber.Add(new Number(number++, "CH", "Switzerland", "41"));
            ListNumber.Add(new Number(number++, "SY", "Syria", "963"));
            ListNumber.Add(new Number(number++, "TW", "Taiwan", "886"));
            ListNumber.Add(new Number(number++, "TJ", "Tajikistan", "992"));
            ListNumber.Add(new Number(number++, "TZ", "Tanzania", "255"));
            ListNumber.Add(new Number(number++, "TH", "Thailand", "66"));
            ListNumber.Add(new Number(number++, "TL", "Timor-Leste", "670"));
            ListNumber.Add(new Number(number++, "TG", "Togo", "228"));
            ListNumber.Add(new Number(number++, "TK", "Tokelau", "690"));
            ListNumber.Add(new Number(number++, "TO", "Tongo", "676"));
            ListNumber.Add(new Number(number++, "TT", "Trinidad and Tobago", "1868"));
            ListNumber.Add(new Number(number++, "TN", "Tunisia", "216"));
            ListNumber.Add(new Number(number++, "TR", "Turkey", "90"));
            ListNumber.Add(new Number(number++, "TM", "Turkmenistan", "993"));
            ListNumber.Add(new Number(number++, "TC", "Turks and Caicos Islands", "1649"));
            ListNumber.Add(new Number(number++, "TV", "Tuvalu", "688"));
            ListNumber.Add(new Number(number++, "UG", "Uganda", "256"));
            ListNumber.Add(new Number(number++, "UA", "Ukraine", "380"));
            ListNumber.Add(new Number(number++, "AE", "United Arab Emirates", "971"));
            ListNumber.Add(new Number(number++, "GB", "United Kingdom", "44"));
            ListNumber.Add(new Number(number++, "US", "United States", "1"));
            ListNumber.Add(new Number(number++, "UY", "Uruguay", "598"));
            ListNumber.Add(new Number(number++, "UZ", "Uzbekistan", "998"));
            ListNumber.Add(new Number(number++, "VU", "Vanuatu", "678"));
            ListNumber.Add(new Number(number++, "VA", "Vatican City State (Holy See)", "379"));
            ListNumber.Add(new Number(number++, "VE", "Venezuela", "58"));
            ListNumber.Add(new Number(number++, "VN", "Vietnam", "84"));
            ListNumber.Add(new Number(number++, "VG", "Virgin Islands, British", "1284"));
            ListNumber.Add(new Number(number++, "VI", "Virgin Islands, US", "1340"));
            ListNumber.Add(new Number(number++, "WF", "Wallis and Futuna", "681"));
            ListNumber.Add(new Number(number++, "YE", "Yemen", "967"));
            ListNumber.Add(new Number(number++, "ZM", "Zambia", "260"));
            ListNumber.Add(new Number(number++, "ZW", "Zimbabwe", "263"));
            ListNumber.Add(new Number(number++, "AC", "Ascension Island", "247"));
            ListNumber.Add(new Number(number++, "AX", "Aland Islands", "358"));
            ListNumber.Add(new Number(number++, "BQ", "Bonaire, Saint Eustatius and Saba", "599"));
            ListNumber.Add(new Number(number++, "CC", "Cocos (Keeling) Islands", "61"));
            ListNumber.Add(new Number(number++, "CW", "Curaçao", "599"));
            ListNumber.Add(new Number(number++, "CX", "Christmas Island", "61"));
            ListNumber.Add(new Number(number++, "EH", "Western Sahara", "212"));
            ListNumber.Add(new Number(number++, "GG", "Guernsey", "44"));
            ListNumber.Add(new Number(number++, "GS", "South Georgia and the South Sandwich Islands", "011"));
            ListNumber.Add(new Number(number++, "IC", "Canary Islands", "34"));
            ListNumber.Add(new Number(number++, "IM", "Isle of Man", "44"));
            ListNumber.Add(new Number(number++, "IO", "British Indian Ocean Territory", "246"));
            ListNumber.Add(new Number(number++, "JE", "Jersey", "44"));
            ListNumber.Add(new Number(number++, "MF", "Saint Martin", "599"));
            ListNumber.Add(new Number(number++, "PN", "Pitcairn", "872"));
            ListNumber.Add(new Number(number++, "PT-AZ", "Azores", "351"));
            ListNumber.Add(new Number(number++, "PT-MA", "Madeira", "351"));
            ListNumber.Add(new Number(number++, "SX", "Sint Maarten", "599"));
            ListNumber.Add(new Number(number++, "TF", "French Southern Territories", "262"));
            ListNumber.Add(new Number(number++, "UM", "United States Minor Outlying Islands", "699"));
            ListNumber.Add(new Number(number++, "US-AL", "Alaska", "1"));
            ListNumber.Add(new Number(number++, "US-HI", "Hawaii", "1"));
            ListNumber.Add(new Number(number++, "SS", "South Sudan", "211"));
            // Last entry; it gets the highest Index, so the strip needs at least as many tiles as
            // there are entries here.
            ListNumber.Add(new Number(number++, "IX", "Inmarsat SNAC", "870"));
        }

        /// <summary>
        /// Set by the instance constructor, not here; only regPrefixCountry is read by the shown
        /// lookups.
        /// </summary>
        static Regex regPrefixCountry;
        static Regex regNumberCountry;
        static Regex regGlobNumberCountry;

        /// <summary>
        /// First four digits of a number whose flag came from the server; an empty value means
        /// lastNumber, if set, came from an exact prefix match instead.
        /// </summary>
        static string lastTmpNumber = "";
        /// <summary>
        /// Entry from the most recent exact prefix match or server answer; reused while the input
        /// still starts with its prefix or with lastTmpNumber.
        /// </summary>
        static Number lastNumber = null;

        /// <summary>
        /// Feeds the growing heads of a full number (lengths 2 to 5) through GetFlagFaxNumber, as
        /// if typed one character at a time, so the shared cache is primed the way interactive
        /// typing would prime it.
        /// </summary>
        public static Image GetFlagFullFaxNumber(string number)
        {
            Image img = null;

            // Below five characters Substring(0, 5) would fail, so short input gives null at once.
            if (number == "" || number.Length < 5)
                return img;

            // Only the result of the last call (first five characters) is returned; the earlier
            // calls matter through the cache they leave behind. For "+4930123": "+4" clears
            // lastTmpNumber, "+49" matches Germany exactly and stores it, "+493" and "+4930" then
            // start with "49" and reuse Germany.
            for (int i = 2; i < 6; i++)
            {
                string test = number.Substring(0, i);
                img = GetFlagFaxNumber(test);
            }

            // May be null when the five-character head matches nothing locally and the server path
            // also fails.
            return img;
        }

        /// <summary>
        /// Resolves a partial or complete number to a flag in four steps: exact prefix, partial
        /// prefix, cached result, then the server. A leading "+" is ignored for the local steps but
        /// kept for the server request.
        /// </summary>
        public static Image GetFlagFaxNumber(string number)
        {
            // Removes every "+", not just a leading one, before any local match.
            var chkNumber = number.Replace("+", "");

            // A single digit is treated as the start of a new number, so the four-digit key from
            // an earlier server answer is dropped; lastNumber is kept and checked against its own
            // prefix below.
            if (chkNumber.Length == 1 && char.IsNumber(chkNumber[0]))
                lastTmpNumber = "";

            //точное совпадение
            Image flag;
            // A unique exact match also stores the entry in lastNumber, so "49" gives Germany and
            // later "491" or "4930" reuse it below.
            if ((flag = FullMatchFlagResources(chkNumber)) != null)
                return flag;

            // Reached when the digits match no prefix exactly or match several; e.g. "44" matches
            // four entries exactly, then yields the first entry whose prefix begins with "44",
            // United Kingdom.
            if ((flag = NotFullMatchFlagResources(chkNumber)) != null)
                return flag;

            //мало символов
            if (lastNumber != null)
            {
                // Empty key: lastNumber came from an exact match (or the key was reset by a single
                // digit), so the full country prefix is the test.
                if (lastTmpNumber == "")
                {
                    // E.g. lastNumber Germany (prefix "49") and input "4912": starts with "49" at
                    // position 0, so Germany is returned without a server call; any other input
                    // drops the cached entry.
                    if (chkNumber.IndexOf(lastNumber.CountryPrefix) == 0)
                        return Current.listImg.Images[lastNumber.Index];
                    else
                        lastNumber = null;
                }
                else
                {
                    // The key holds the first four digits seen when the server answered, so later
                    // input must start with those same four digits to reuse the entry.
                    if (chkNumber.IndexOf(lastTmpNumber) == 0)
                        return Current.listImg.Images[lastNumber.Index];
                    else
                    {
                        // The input no longer fits the cached entry, so both parts of the cache
                        // are cleared before asking the server.
                        lastNumber = null;
                        lastTmpNumber = "";
                    }
                }
            }

            //запрос на сервер для тех чей префикс не найден сразу
            if (number.Length < 9)
                number += new string('1', 9 - number.Length);

            // Before this call, input shorter than nine characters is padded with '1', e.g.
            // "+4477" becomes "+44771111"; the "+" counts toward the nine.
            var num = GetFlagForNumber(number);
            if (num != null)
            {
                // Only answers for at least four digits are cached, because the key is the first
                // four digits; shorter input still returns the flag but leaves the cache as it is.
                if (chkNumber.Length >= 4)
                {
                    lastNumber = num;
                    lastTmpNumber = chkNumber.Substring(0, 4);
                }

                // Index comes from GetFlagCountryISO, which only returns entries whose Index lies
                // inside the image list.
                return Current.listImg.Images[num.Index];
            }

            return null;
        }

        /// <summary>
        /// Partial prefix match: returns the flag of the first entry, in table order, whose prefix
        /// starts with the given one to four digits, but only when more than one entry qualifies.
        /// </summary>
        private static Image NotFullMatchFlagResources(string code)
        {
            // Five or more digits, or any non-digit, ends the local lookup here.
            if (!regPrefixCountry.IsMatch(code))
                return null;

            // Candidates keep the table order, so the first one decides; e.g. "4" finds Austria
            // ("43") before every other prefix starting with 4.
            var items = NotFullMatchListNumbers(code);

            Image img;

            // With one candidate or none the result is null, e.g. "168" matches only American
            // Samoa ("1684"), so the caller falls through to the cache or the server.
            if (items.Count > 1)
            {
                lock (Current.listImg)
                {
                    // The lock serializes this read with the other reads that lock the same image
                    // list.
                    img = Current.listImg.Images[items[0].Index];
                }
            }
            else
                return null;

            return img;
        }

        /// <summary>
        /// Returns, in table order, every entry whose prefix starts with the given text at position
        /// 0.
        /// </summary>
        private static List<Number> NotFullMatchListNumbers(string code)
        {
            // Entries stored with "-1" never qualify for digit input, since their prefix starts
            // with '-'.
            var list = ListNumber.Where(item => item.CountryPrefix.IndexOf(code) == 0).ToList();

            if (list == null)
                return new List<Number>();

            return list;
        }

        /// <summary>
        /// Exact prefix match: returns the flag of the single entry whose prefix equals the digits,
        /// and stores that entry in lastNumber as a side effect.
        /// </summary>
        private static Image FullMatchFlagResources(string code)
        {
            // Same one-to-four-digit gate as the partial match, so "12345" is rejected before any
            // table scan.
            if (!regPrefixCountry.IsMatch(code))
                return null;

            // Null when no entry or several entries have this prefix; e.g. "7" matches both
            // Kazakhstan and Russia, so it gives null.
            var item = FullMatchFlagNumber(code);

            if (item == null)
                return null;

            // Only a successful exact match stores the entry; lastTmpNumber is left as it is.
            lastNumber = item;

            Image img;
            lock (Current.listImg)
            {
                img = Current.listImg.Images[item.Index];
            }
            return img;
        }

        /// <summary>
        /// Requires exactly one entry with an equal prefix; ambiguous prefixes such as "1", "61" or
        /// "599" return null.
        /// </summary>
        private static Number FullMatchFlagNumber(string code)
        {
            var list = ListNumber.Where(item => item.CountryPrefix == code).ToList();

            if (list == null || list.Count != 1)
                return null;

            return list[0];
        }

        /// <summary>
        /// Looks up an entry by ISO code, ignoring case, and returns the first one in table order
        /// whose Index falls inside the image list, or null.
        /// </summary>
        public static Number GetFlagCountryISO(string countryISO)
        {
            foreach (var item in ListNumber)
            {
                // Both sides are lower-cased, so "de" and "DE" find Germany; the Index bounds
                // check keeps a table larger than the image strip from giving an index the image
                // list does not have.
                if (item.CountryISO.ToLower() == countryISO.ToLower() &&
                    item.Index > -1 &&
                    item.Index < Current.listImg.Images.Count)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Same lookup as GetFlagCountryISO, returning the flag image or null when no entry
        /// qualifies.
        /// </summary>
        public static Image GetFlagCountryISOImg(string countryISO)
        {
            var num = GetFlagCountryISO(countryISO);
            if (num != null)
                return Current.listImg.Images[num.Index];

            return null;
        }

        /// <summary>
        /// Asks NumberInfoApi for the given number and returns the country_code field of its
        /// NumberInfo result; every failure is turned into an exception.
        /// </summary>
        public static string GetISO(string number)
        {
            // Receives the number as passed in, including any "+" and the '1' padding added by
            // GetFlagFaxNumber.
            var result = NumberInfoApi.GetNumberInfo(number);

            // A null result is reported through AppUtility.SendErrorMessage with the method and
            // input, then thrown using frmContainer's server-error text.
            if (result == null)
            {
                string info = "file: fax.Classes.Fax.Numbers.cs\nfunction: public static string GetISO(string number)\n";
                info += "value: number == " + number + "\n";
                info += "cause: result == null\nline: 478\n";

                AppUtility.SendErrorMessage(info, "");

                throw new Exception(Ui.frmContainer.ErrServerIncorrect);
            }

            // A non-success state is thrown with the API's own message, so the caller sees the
            // same kinds of failure as the null case.
            if (result.State != WeltaLin.ApiResultState.Success)
                throw new Exception(result.ErrorMessage);

            // The value is read by section and field name and is expected to be an ISO code that
            // GetFlagCountryISO can look up.
            return result["NumberInfo", "country_code"];
        }

        /// <summary>
        /// Server-backed lookup: maps a number to its entry through GetISO and GetFlagCountryISO;
        /// any failure gives null instead of an exception.
        /// </summary>
        public static Number GetFlagForNumber(string number)
        {
            string iso = "";

            // Every exception from GetISO, including the null-result and error-state cases, is
            // turned into a null return here.
            try
            {
                iso = GetISO(number);
            }
            catch (Exception)
            {
                return null;
            }

            // The returned code is compared ignoring case, so the server's letter case does not
            // matter.
            return GetFlagCountryISO(iso);
        }

        /// <summary>
        /// Returns the dialling code of the first entry whose ISO code equals iso with the same
        /// case, prefixed with "+", e.g. "DE" gives "+49".
        /// </summary>
        public static string GetCodeCountryISO(string iso)
        {
            // Unlike GetFlagCountryISO, case matters here: "de" finds nothing. Entries stored with
            // "-1" come out as "+-1".
            var codes = ListNumber.Where(item => item.CountryISO == iso)
                .Select(item => "+" + item.CountryPrefix).ToArray();

            // No matching entry gives an empty string rather than null.
            if (codes != null && codes.Length > 0)
                return codes[0];

            return "";
        }
    }
}
