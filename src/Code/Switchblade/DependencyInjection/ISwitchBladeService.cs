namespace DALRARA.SwitchBlade {
    using UnityEngine;

    public interface ISwitchBladeService : ISwitchBladeProvider {
        void InjectFields(Component m);
    }
}
