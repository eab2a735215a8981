// Stand-in for Zenject (dependency injection container): what is being resolved (InjectContext), providers and binding ids.
namespace Zenject
{
    using System;
    using System.Collections.Generic;

    public enum InjectSources
    {
        Any,
    }

    public class InjectContext
    {
        public InjectContext(DiContainer container, Type memberType, string identifier = null, bool optional = false,
            Type objectType = null, object objectInstance = null, string memberName = null, InjectContext parentContext = null,
            string concreteIdentifier = null, object fallBackValue = null, InjectSources sourceType = InjectSources.Any)
        {
            Container = container;
            MemberType = memberType;
            Identifier = identifier;
            Optional = optional;
            ObjectType = objectType;
            ObjectInstance = objectInstance;
            MemberName = memberName;
            ParentContext = parentContext;
            ConcreteIdentifier = concreteIdentifier;
            FallBackValue = fallBackValue;
            SourceType = sourceType;
        }

        public DiContainer Container { get; private set; }
        public Type MemberType { get; private set; }
        public string Identifier { get; private set; }
        public bool Optional { get; private set; }
        public Type ObjectType { get; private set; }
        public object ObjectInstance { get; private set; }
        public string MemberName { get; private set; }
        public InjectContext ParentContext { get; private set; }
        public string ConcreteIdentifier { get; private set; }
        public object FallBackValue { get; private set; }
        public InjectSources SourceType { get; private set; }

        public InjectContext ChangeMemberType(Type newMemberType)
        {
            return new InjectContext(Container, newMemberType, Identifier, Optional, ObjectType, ObjectInstance,
                MemberName, ParentContext, ConcreteIdentifier, FallBackValue, SourceType);
        }

        internal InjectContext CreateSubContext(Type memberType)
        {
            return new InjectContext(Container, memberType, null, Optional, ObjectType, ObjectInstance, MemberName, this, null, null, SourceType);
        }
    }

    public abstract class ProviderBase
    {
        internal Func<InjectContext, bool> Condition;

        internal bool Matches(InjectContext context)
        {
            return Condition == null || Condition(context);
        }

        public abstract Type GetInstanceType();

        public abstract object GetInstance(InjectContext context);

        public abstract IEnumerable<ZenjectResolveException> ValidateBinding(InjectContext context);
    }

    public readonly record struct BindingId(Type Type, string Identifier);

    public class TypeValuePair
    {
        public TypeValuePair(Type type, object value)
        {
            Type = type;
            Value = value;
        }

        public Type Type { get; private set; }
        public object Value { get; private set; }
    }
}
