namespace DALRARA.SwitchBlade {
    public interface IReinitializableBehaviour : IInitializableBehaviour {
        bool IsInitialized { get; }

        void Reinitialize();
    }
}
