namespace DALRARA.SwitchBlade.LocalizationTools {
    public class LocalizedAlertData {
        public string title;
        public string message;
        public string cancelMessage;
    }
}
