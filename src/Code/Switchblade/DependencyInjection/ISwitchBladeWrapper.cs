namespace DALRARA.SwitchBlade {
    using UnityEngine;

    public interface ISwitchBladeWrapper {
        Component Component { get; }

        T Resolve<T>(bool optional = false, string identifier = null);
    }
}
