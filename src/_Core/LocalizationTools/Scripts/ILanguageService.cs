namespace DALRARA.SwitchBlade.LocalizationTools {
    public interface ILanguageService {
        string LanguageCode { get; }
    }
}
