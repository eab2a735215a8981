using UnityEngine;

namespace DALRARA.SwitchBlade.LocalizationTools {
    public class SystemLanguageService : ILanguageService {
        private ISystemLanguageMapper Mapper;

        public SystemLanguageService(ISystemLanguageMapper mapper) {
            Mapper = mapper;
        }

        public string LanguageCode { get { return Mapper.LanguageCodeForSystemLanguage(Application.systemLanguage); } }
    }
}
