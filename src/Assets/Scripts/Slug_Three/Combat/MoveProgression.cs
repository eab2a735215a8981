public enum MoveProgression {
    PingPong,
    Constant
}
