using System.Xml;
using UnityEngine;

namespace DALRARA.SwitchBlade.LocalizationTools {
    // Loads an XML TextAsset from Resources.
    public class LocalizationXMLDocProvider {
        public XmlDocument Doc { get; private set; }

        public LocalizationXMLDocProvider(string resourcePath) {
            Doc = new XmlDocument();
            Doc.LoadXml(Resources.Load<TextAsset>(resourcePath).text);
        }
    }
}
