public interface IBarrier {
    bool DestroyOnContact { get; }
}
