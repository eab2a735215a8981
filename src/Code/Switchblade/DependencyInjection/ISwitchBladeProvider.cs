namespace DALRARA.SwitchBlade {
    using System;

    public interface ISwitchBladeProvider {
        object GetInstance(Type contractType, SwitchBladeContext c);

        T GetInstance<T>(SwitchBladeContext c);
    }
}
