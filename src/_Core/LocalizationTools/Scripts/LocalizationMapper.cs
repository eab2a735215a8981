namespace DALRARA.SwitchBlade.LocalizationTools {
    // Localized strings of a language live in the TextAsset "<folder>/<language code>".
    public class LocalizationMapper : ILocalizationAssetLocationMapper {
        private string Folder;

        public LocalizationMapper(string folder) {
            Folder = folder;
        }

        public string AssetLocationForLanguage(string languageCode) {
            return Folder + "/" + languageCode;
        }
    }
}
