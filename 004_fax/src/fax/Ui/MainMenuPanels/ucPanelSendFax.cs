namespace fax.Ui.MainMenuPanels
{
    // The last steps of sending a fax, which the send-fax issue fills.
    public class ucPanelSendFaxPreview : ucBasePanel { }
    public class ucPanelSendFaxFinal : ucBasePanel { }
    public class ucPanelSendFaxPostFinal : ucBasePanel { }
}
