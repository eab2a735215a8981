namespace DALRARA.SwitchBlade {
    public interface IInitializableBehaviour {
        void Initialize();
    }
}
