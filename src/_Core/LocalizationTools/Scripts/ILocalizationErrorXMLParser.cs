using System;

namespace DALRARA.SwitchBlade.LocalizationTools {
    public interface ILocalizationErrorXMLParser {
        LocalizedAlertData GetErrorAlertData(Exception errorId);
    }
}
