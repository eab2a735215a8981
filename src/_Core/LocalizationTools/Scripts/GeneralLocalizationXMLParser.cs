using System.Collections.Generic;
using System.Xml;

// Parses an XML file formatted like so:
//<Strings>
//  <ui>                                  (the category)
//    <Text ID="message_release">Release this slug?</Text>
//  </ui>
//</Strings>
// into category -> id -> text.

namespace DALRARA.SwitchBlade.LocalizationTools {
    public class GeneralLocalizationXMLParser : ILocalizationXMLParser {
        public Dictionary<string, Dictionary<string, string>> Parse(string xml) {
            var result = new Dictionary<string, Dictionary<string, string>>();
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            foreach (XmlNode category in doc.DocumentElement.ChildNodes) {
                if (!(category is XmlElement)) {
                    continue;
                }
                Dictionary<string, string> strings;
                if (!result.TryGetValue(category.Name, out strings)) {
                    strings = new Dictionary<string, string>();
                    result.Add(category.Name, strings);
                }
                foreach (XmlNode text in category.ChildNodes) {
                    var element = text as XmlElement;
                    if (element != null) {
                        strings[element.GetAttribute("ID")] = element.InnerText;
                    }
                }
            }
            return result;
        }
    }
}
