// Stand-in for Zenject (dependency injection container): installers, factories, injection attributes, exceptions and imported namespaces.
namespace Zenject
{
    using System;

    public abstract class Installer
    {
        [Inject]
        DiContainer _container;

        protected DiContainer Container
        {
            get { return _container; }
        }

        public abstract void InstallBindings();
    }

    public interface IFactory
    {
    }

    public interface IFactory<TValue> : IFactory
    {
        TValue Create();
    }

    public interface IFactory<TParam1, TValue> : IFactory
    {
        TValue Create(TParam1 param);
    }

    public interface IFactory<TParam1, TParam2, TValue> : IFactory
    {
        TValue Create(TParam1 param1, TParam2 param2);
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter | AttributeTargets.Constructor | AttributeTargets.Method)]
    public abstract class InjectAttributeBase : Attribute
    {
        protected InjectAttributeBase(string identifier, bool optional)
        {
            Identifier = identifier;
            Optional = optional;
        }

        public string Identifier { get; private set; }
        public bool Optional { get; private set; }
    }

    public class InjectAttribute : InjectAttributeBase
    {
        public InjectAttribute()
            : this(null)
        {
        }

        public InjectAttribute(string identifier)
            : base(identifier, false)
        {
        }
    }

    public class InjectOptionalAttribute : InjectAttributeBase
    {
        public InjectOptionalAttribute()
            : this(null)
        {
        }

        public InjectOptionalAttribute(string identifier)
            : base(identifier, true)
        {
        }
    }

    public class GameObjectInstantiator
    {
    }

    public class ZenjectResolveException : Exception
    {
        public ZenjectResolveException(string message)
            : base(message)
        {
        }
    }

    public class ZenjectBindException : Exception
    {
        public ZenjectBindException(string message)
            : base(message)
        {
        }
    }
}

namespace Zenject.Internal
{
}

namespace Zenject.SpaceFighter
{
}

namespace ZenUtil
{
}
