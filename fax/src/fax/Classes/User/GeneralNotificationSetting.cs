namespace fax.Classes.User
{
    /// <summary>
    /// The notification settings that hold for every provider, built from the server's Global element.
    /// </summary>
    public class GeneralNotificationSetting
    {
        public int SingleNotificationLimit { get; set; }
        public bool AttachTransmissionReport { get; set; }
        public int MaxAttachmentSizeMB { get; set; }

        public GeneralNotificationSetting(WeltaLin.ApiResponse resp)
        {
            this.SingleNotificationLimit = resp.Get("single_notification_limit", 0);
            this.AttachTransmissionReport = resp.Get("attach_transmission_report", "").Equals("1");
            this.MaxAttachmentSizeMB = resp.Get("max_attachment_size_mb", 0);
        }
    }
}
