public enum MoveMode {
    Rotate,
    Translate
}
