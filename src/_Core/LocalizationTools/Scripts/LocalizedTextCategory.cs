namespace DALRARA.SwitchBlade.LocalizationTools {
    public enum LocalizedTextCategory {
        character_names,
        dialogue,
        menu,
        slug,
        ui
    }
}
