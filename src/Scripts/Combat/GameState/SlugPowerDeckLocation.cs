public enum SlugPowerDeckLocation {
    TopOfDeck,
    BottomOfDeck
}
