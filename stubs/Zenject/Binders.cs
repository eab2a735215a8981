// Stand-in for Zenject (dependency injection container): the Bind<T>() and Bind(Type) binders and binding conditions.
namespace Zenject
{
    using System;
    using System.Linq;
    using ModestTree;
    using UnityEngine;

    public class GenericBinder<TContract> : BinderBase
    {
        public GenericBinder(DiContainer container, string bindIdentifier)
            : base(container, typeof(TContract), bindIdentifier)
        {
        }

        public BindingConditionSetter ToSingle()
        {
            return ToSingle<TContract>();
        }

        public BindingConditionSetter ToSingle<TConcrete>() where TConcrete : TContract
        {
            return ToProvider(Container.SingletonProviderCreator.CreateProviderFromType(typeof(TConcrete)));
        }

        public BindingConditionSetter ToTransient()
        {
            return ToTransient<TContract>();
        }

        public BindingConditionSetter ToTransient<TConcrete>() where TConcrete : TContract
        {
            return ToProvider(Container.CreateTransientProvider(typeof(TConcrete)));
        }

        public BindingConditionSetter ToInstance<TConcrete>(TConcrete instance) where TConcrete : TContract
        {
            return ToProvider(DiContainer.CreateInstanceProvider(typeof(TConcrete), instance));
        }

        public BindingConditionSetter ToSingleInstance<TConcrete>(TConcrete instance) where TConcrete : TContract
        {
            return ToProvider(Container.SingletonProviderCreator.CreateProviderFromInstance(typeof(TConcrete), instance));
        }

        public BindingConditionSetter ToMethod(Func<InjectContext, TContract> method)
        {
            return ToMethod<TContract>(method);
        }

        public BindingConditionSetter ToMethod<TConcrete>(Func<InjectContext, TConcrete> method) where TConcrete : TContract
        {
            return ToProvider(new DiContainer.MethodProvider(typeof(TConcrete), c => method(c), null));
        }

        public BindingConditionSetter ToSingleMethod(Func<InjectContext, TContract> method)
        {
            return ToSingleMethod<TContract>(method);
        }

        public BindingConditionSetter ToSingleMethod<TConcrete>(Func<InjectContext, TConcrete> method) where TConcrete : TContract
        {
            return ToProvider(Container.SingletonProviderCreator.CreateProviderFromMethod<TConcrete>(null, method));
        }

        public BindingConditionSetter ToLookup<TConcrete>() where TConcrete : TContract
        {
            return ToMethod<TConcrete>(c => c.Container.Resolve<TConcrete>(c.CreateSubContext(typeof(TConcrete))));
        }

        public BindingConditionSetter ToGetter<TObj>(Func<TObj, TContract> method)
        {
            return ToMethod(c => method(c.Container.Resolve<TObj>(c.CreateSubContext(typeof(TObj)))));
        }

        public BindingConditionSetter ToSingleGameObject<TConcrete>(string name) where TConcrete : Component, TContract
        {
            return ToProvider(Container.SingletonProviderCreator.CreateProviderFromGameObject(typeof(TConcrete), name));
        }
    }

    public class BinderUntyped : BinderBase
    {
        public BinderUntyped(DiContainer container, Type contractType, string bindIdentifier)
            : base(container, contractType, bindIdentifier)
        {
        }

        public BindingConditionSetter ToInstance(object instance)
        {
            return ToProvider(DiContainer.CreateInstanceProvider(ContractType, instance));
        }

        public BindingConditionSetter ToSingle(Type concreteType)
        {
            CheckConcrete(concreteType);
            return ToProvider(Container.SingletonProviderCreator.CreateProviderFromType(concreteType));
        }

        public BindingConditionSetter ToTransient(Type concreteType)
        {
            CheckConcrete(concreteType);
            return ToProvider(Container.CreateTransientProvider(concreteType));
        }

        void CheckConcrete(Type concreteType)
        {
            if (!concreteType.DerivesFromOrEqual(ContractType))
            {
                throw new ZenjectBindException("Invalid type given during bind command.  Expected type '{0}' to derive from type '{1}'".Fmt(concreteType, ContractType));
            }
        }
    }

    public class BindingConditionSetter
    {
        readonly ProviderBase _provider;

        public BindingConditionSetter(ProviderBase provider)
        {
            _provider = provider;
        }

        public void When(Func<InjectContext, bool> condition)
        {
            _provider.Condition = condition;
        }

        public void WhenInjectedInto<T>()
        {
            WhenInjectedInto(typeof(T));
        }

        public void WhenInjectedInto(params Type[] targets)
        {
            When(c => c.ObjectType != null && targets.Any(x => c.ObjectType.DerivesFromOrEqual(x)));
        }

        public void WhenNotInjectedInto<T>()
        {
            When(c => c.ObjectType == null || !c.ObjectType.DerivesFromOrEqual(typeof(T)));
        }
    }
}
