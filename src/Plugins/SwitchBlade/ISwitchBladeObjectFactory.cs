using Zenject;

namespace DALRARA.SwitchBlade
{
    // The framework's name for a DI-bound factory; Create comes from Zenject's IFactory
    public interface ISwitchBladeObjectFactory<TResult> : IFactory<TResult>
    {
    }

    public interface ISwitchBladeObjectFactory<TParameter, TResult> : IFactory<TParameter, TResult>
    {
    }

    public interface ISwitchBladeObjectFactory<TParameter, TParameter2, TResult> : IFactory<TParameter, TParameter2, TResult>
    {
    }
}
