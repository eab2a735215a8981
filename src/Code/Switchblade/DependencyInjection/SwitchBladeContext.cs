namespace DALRARA.SwitchBlade {
    using UnityEngine;

    public struct SwitchBladeContext {
        public Component UnityComponent;
        public bool Optional;
        public string Identifier;
    }
}
