using System;
using System.Text;

using System.Globalization;
using System.Runtime.InteropServices;

namespace fax.Classes.Misc
{
    public static class RegionAndLanguageHelper
    {
        private const int GEO_FRIENDLYNAME = 8;

        [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true)]
        static extern int GetUserGeoID(GeoClass geoClass);

       enum GeoClass : int
        {
           Nation = 16,
           Region = 14
        };

       [DllImport("kernel32.dll")]
       private static extern int GetUserDefaultLCID();

       [DllImport("kernel32.dll")]
       static extern int GetGeoInfo(
           int geoid, //geographical location identifier
           int geoType, //type of information
           StringBuilder lpGeoData, //sizeof(TCHAR)
           int cchData,
           int langid // language identifier associated with the information we want returned
           );

       /// <summary>
       /// Returns the two-letter region code of the user's Windows location, or an empty string
       /// when no culture's region matches.
       /// </summary>
       public static String GetISOMachineCurrentLocation() 
       {
           // returns the ISO 3166-1 two letter code for the machine's current geographic location

           int geoid = GetUserGeoID(GeoClass.Nation);

           int cultureID = GetUserDefaultLCID();

           StringBuilder sb = new StringBuilder(100);
           // Asks for the friendly name in the user's default language; matching below compares it
           // to English region names, so it only matches when that name is English.
           GetGeoInfo(geoid, GEO_FRIENDLYNAME, sb, sb.Capacity, cultureID);

           string r = sb.ToString().Trim();
           // looks for the specific culture whose region has the same English name
           foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
           {

               RegionInfo ri = null;
               // The first specific culture whose region English name matches wins; many cultures
               // share a region, but all give the same code.
               if ((ri = new RegionInfo(ci.Name)).EnglishName.ToLower().Equals(r.ToLower()))
               {
                   return ri.TwoLetterISORegionName;
               }
           }
           return "";
        } 
    }
}
