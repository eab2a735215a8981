using System.Collections.Generic;

namespace DALRARA.SwitchBlade.LocalizationTools {
    public interface ILocalizationXMLParser {
        Dictionary<string, Dictionary<string, string>> Parse(string xml);
    }
}
