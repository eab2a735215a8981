/*
 * Zenject installer that binds one shared SoundEffectFactory2D.
 */
using Zenject;
public class ZenjectAudioToolsInstaller : Installer {
    public override void InstallBindings() {
        Container.Bind<SoundEffectFactory2D>().ToSingle();
    }
}
