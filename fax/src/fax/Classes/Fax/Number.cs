/*
 * Number is an immutable record of an index and a country's ISO code, title and dialing prefix,
 * all set once by the constructor.
 */
using System;

namespace fax.Classes.Fax
{
    public class Number
    {
        public int Index
        {
            get;
            private set;
        }
        public string CountryISO
        {
            get;
            private set;
        }
        public string CountryTitle
        {
            get;
            private set;
        }
        public string CountryPrefix
        {
            get;
            private set;
        }
        public Number(int index, string countryISO, string countryTitle, string countryPrefix)
        {
            Index = index;
            CountryISO = countryISO;
            CountryTitle = countryTitle;
            CountryPrefix = countryPrefix;
        }
    }
}
