/*
 * Keeps the service's list of time zones in a static list and remembers, as the current zone, a
 * zone flagged as the user's. GetAll loads the list through CommonApi.ListTimezones. On the
 * "incorrect response" error it retries for as long as AppUtility.DisplayWarning returns true; any
 * other error is shown and leaves the list empty. When nothing was loaded, a single
 * America/New_York zone marked as the user's is added instead. The constructors set the current
 * zone as a side effect, so building a TimeZone can change what GetCurrent returns.
 */
#region

using System;
using System.Collections.Generic;
using fax.Api;
using fax.Classes.Exceptions;
using fax.Classes.Misc;
using WeltaLin;

#endregion

namespace fax.Classes.Common
{
    public class TimeZone
    {
        #region Fields

        /// <summary>
        /// Set by either constructor when the zone is flagged as the user's, so the last such zone
        /// built wins; a reload does not reset it.
        /// </summary>
        private static TimeZone CurrentTimeZone;

        #endregion

        #region Constructors

        /// <summary>
        /// A null response leaves Name null and both flags false; only the string "1" counts as
        /// true, and a missing flag reads as "0".
        /// </summary>
        public TimeZone(ApiResponse resp)
        {
            if (resp == null)
                return;
            Name = resp.Get("name", "");
            IsDefault = resp.Get("is_default", "0").Equals("1");
            IsUserTimeZone = resp.Get("is_user_timezone", "0").Equals("1");
            if (IsUserTimeZone)
                CurrentTimeZone = this;
        }

        private TimeZone(string name, bool is_default, bool is_user_timezone)
        {
            Name = name;
            IsDefault = is_default;
            IsUserTimeZone = is_user_timezone;
            if (is_user_timezone)
                CurrentTimeZone = this;
        }

        #endregion

        #region Properties

        public static List<TimeZone> TimeZonesList { get; private set; }
        public string Name { get; private set; }
        public bool IsDefault { get; private set; }
        public bool IsUserTimeZone { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the list only when it was never loaded; returns null when no zone has ever been
        /// flagged as the user's.
        /// </summary>
        public static TimeZone GetCurrent()
        {
            if (TimeZonesList == null)
            {
                GetAll(true);
                if (TimeZonesList == null)
                    return null;
            }
            return CurrentTimeZone;
        }

        public static List<TimeZone> GetAll(bool reload = false)
        {
            // Without reload a loaded list is returned as is, with no service call.
            if (!reload && TimeZonesList != null)
                return TimeZonesList;
            List<ApiResponse> result = null;
            // The list is replaced before the call, so a failed load leaves an empty list rather
            // than the previous one.
            TimeZonesList = new List<TimeZone>();
            try
            {
                result = CommonApi.ListTimezones();
            }
            catch (Exception ex)
            {
                var errorMessage = ex.Message;
                // A successful retry sets errorMessage to "" to end the loop; any other message
                // breaks out, and the same message goes around again.
                while (errorMessage ==
                       LanguageConstStrings.Current["TXT_ERROR_LISTTIMEZONES_INCORRECT_RESPONCE"] &&
                       AppUtility.DisplayWarning(errorMessage))
                {
                    try
                    {
                        result = CommonApi.ListTimezones();
                        errorMessage = "";
                    }
                    catch (Exception ex2)
                    {
                        errorMessage = ex2.Message;
                        if (errorMessage ==
                            LanguageConstStrings.Current["TXT_ERROR_LISTTIMEZONES_INCORRECT_RESPONCE"])
                            continue;
                        break;
                    }
                }
                // If the incorrect-response message is still set, the warning was declined: result
                // stays null and the fallback zone is added below.
                if (errorMessage != "" &&
                    errorMessage != LanguageConstStrings.Current["TXT_ERROR_LISTTIMEZONES_INCORRECT_RESPONCE"])
                {
                    AppUtility.DisplayError(errorMessage);
                    return TimeZonesList;
                }
            }


            if (result != null && result.Count > 0)
            {
                foreach (var value in result)
                    TimeZonesList.Add(new TimeZone(value));
            }
            else
                TimeZonesList.Add(new TimeZone("America/New_York", false, true));
            return TimeZonesList;
        }

        /// <summary>
        /// Forces a reload on every call and returns the names in list order.
        /// </summary>
        public static string[] GetAll()
        {
            GetAll(true);
            if (TimeZonesList == null || TimeZonesList.Count == 0)
                return null;
            var result = new string[TimeZonesList.Count];
            // Starts at -1 because the index is pre-incremented, so the first name lands at 0.
            var i = -1;
            foreach (var tz in TimeZonesList)
                result[++i] = tz.Name;
            return result;
        }

        #endregion
    }
}
