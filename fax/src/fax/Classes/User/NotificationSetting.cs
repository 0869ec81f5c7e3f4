/*
 * Turns one provider entry of the notification settings reply into editable values that
 * DorroLorUser saves back.
 */
using System;

namespace fax.Classes.User
{
    public class NotificationSetting
    {
        public NotificationProvider Provider { get; set; }
        public bool NotifiyOnSuccess { get; set; }
        public bool NotifiyOnFailure { get; set; }
        public bool NotifiyOnInbox { get; set; }
        public bool NotifiyOnGroup { get; set; }
        public bool UsageOk { get; set; }
        public string Recipient { get; set; }

        public NotificationSetting(WeltaLin.ApiResponse resp)
        {
            // Matches the provider name against each lowercased enum name, e.g. "sms" gives SMS; a
            // name that matches none leaves Provider at the enum's zero value.
            string provider = resp.Get("provider", "");
            if (provider.Equals(NotificationProvider.Mail.ToString().ToLower()))
            {
                this.Provider = NotificationProvider.Mail;
            }
            else if (provider.Equals(NotificationProvider.Skype.ToString().ToLower()))
            {
                this.Provider = NotificationProvider.Skype;
            }
            else if (provider.Equals(NotificationProvider.SMS.ToString().ToLower()))
            {
                this.Provider = NotificationProvider.SMS;
            }
            // Each flag is true only for the exact string "1"; missing values read as false.
            this.NotifiyOnSuccess = resp.Get("success", "").Equals("1");
            this.NotifiyOnFailure = resp.Get("failure", "").Equals("1");
            this.NotifiyOnInbox = resp.Get("inbox", "").Equals("1");
            this.NotifiyOnGroup = resp.Get("group", "").Equals("1");
            this.UsageOk = resp.Get("usage_ok", "").Equals("1");
            // Recipient defaults to empty, and the contact save skips empty recipients.
            this.Recipient = resp.Get("recipient", "");
        }
    }
}
