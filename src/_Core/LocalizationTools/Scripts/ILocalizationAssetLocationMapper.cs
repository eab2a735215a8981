namespace DALRARA.SwitchBlade.LocalizationTools {
    public interface ILocalizationAssetLocationMapper {
        string AssetLocationForLanguage(string languageCode);
    }
}
