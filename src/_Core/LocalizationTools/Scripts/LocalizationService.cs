using System.Collections.Generic;
using UnityEngine;

namespace DALRARA.SwitchBlade.LocalizationTools {
    // Looks strings up by id and category in the language file of the current language, falling back to the
    // default language's file and then to the id itself.
    public class LocalizationService {
        private ILocalizationXMLParser Parser;
        private ILocalizationAssetLocationMapper LocationMapper;
        private ILanguageService LanguageService;
        private ISystemLanguageMapper LanguageMapper;
        private Dictionary<string, Dictionary<string, Dictionary<string, string>>> Languages = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();

        public LocalizationService(ILocalizationXMLParser parser, ILocalizationAssetLocationMapper locationMapper, ILanguageService languageService, ISystemLanguageMapper languageMapper) {
            Parser = parser;
            LocationMapper = locationMapper;
            LanguageService = languageService;
            LanguageMapper = languageMapper;
        }

        public string GetLocalizedString(string id, string category) {
            string result;
            if (TryGetString(LanguageService.LanguageCode, id, category, out result) || TryGetString(LanguageMapper.DefaultLanguage, id, category, out result)) {
                return result;
            }
            return id;
        }

        private bool TryGetString(string languageCode, string id, string category, out string result) {
            result = null;
            Dictionary<string, string> strings;
            return StringsFor(languageCode).TryGetValue(category, out strings) && strings.TryGetValue(id, out result);
        }

        private Dictionary<string, Dictionary<string, string>> StringsFor(string languageCode) {
            Dictionary<string, Dictionary<string, string>> strings;
            if (!Languages.TryGetValue(languageCode, out strings)) {
                var asset = Resources.Load<TextAsset>(LocationMapper.AssetLocationForLanguage(languageCode));
                strings = asset != null ? Parser.Parse(asset.text) : new Dictionary<string, Dictionary<string, string>>();
                Languages.Add(languageCode, strings);
            }
            return strings;
        }
    }
}
