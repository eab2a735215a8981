// Stand-in for Zenject (dependency injection container): the container, its lookups, instantiation and injection.
namespace Zenject
{
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using ModestTree;
    using UnityEngine;

    public interface IInstantiator
    {
        GameObject InstantiateGameObject(string name);
    }

    public class DiContainer : IInstantiator
    {
        readonly Dictionary<BindingId, List<ProviderBase>> _providers = new Dictionary<BindingId, List<ProviderBase>>();
        readonly DiContainer _parent;

        public DiContainer()
            : this(null)
        {
        }

        DiContainer(DiContainer parent)
        {
            _parent = parent;
            DefaultParent = parent == null ? null : parent.DefaultParent;
            SingletonProviderCreator = new SingletonProviderCreator(this);
            Bind<DiContainer>().ToInstance(this);
            Bind<IInstantiator>().ToInstance(this);
        }

        Transform _defaultParent;
        public Transform DefaultParent
        {
            get { return _defaultParent != null ? _defaultParent : Resolve<Transform>(new InjectContext(this, typeof(Transform), "InstantiateDefaultParent", true)); }
            set { _defaultParent = value; }
        }

        public SingletonProviderCreator SingletonProviderCreator { get; private set; }

        public DiContainer CreateSubContainer()
        {
            return new DiContainer(this);
        }

        public GenericBinder<TContract> Bind<TContract>(string identifier = null)
        {
            return new GenericBinder<TContract>(this, identifier);
        }

        public BinderUntyped Bind(Type contractType, string identifier = null)
        {
            return new BinderUntyped(this, contractType, identifier);
        }

        public GenericBinder<TContract> Rebind<TContract>()
        {
            _providers.Remove(new BindingId(typeof(TContract), null));
            return Bind<TContract>();
        }

        public void BindAllInterfacesToSingle<TConcrete>()
        {
            foreach (var interfaceType in typeof(TConcrete).GetInterfaces())
            {
                Bind(interfaceType).ToSingle(typeof(TConcrete));
            }
        }

        public void RegisterProvider(ProviderBase provider, BindingId bindingId)
        {
            List<ProviderBase> providers;
            if (!_providers.TryGetValue(bindingId, out providers))
            {
                _providers[bindingId] = providers = new List<ProviderBase>();
            }
            providers.Add(provider);
        }

        public void Install<TInstaller>() where TInstaller : Installer
        {
            ((Installer)Instantiate(typeof(TInstaller))).InstallBindings();
        }

        public TContract Resolve<TContract>()
        {
            return Resolve<TContract>(new InjectContext(this, typeof(TContract)));
        }

        public TContract Resolve<TContract>(InjectContext context)
        {
            var result = Resolve(context);
            return result == null ? default(TContract) : (TContract)result;
        }

        public object Resolve(InjectContext context)
        {
            Type elementType;
            var matches = FindProviders(context, out elementType);
            if (elementType != null)
            {
                if (matches.Count == 0 && !context.Optional)
                {
                    throw NotFound(context);
                }
                var list = (IList)Activator.CreateInstance(context.MemberType);
                var elementContext = context.ChangeMemberType(elementType);
                foreach (var provider in matches)
                {
                    list.Add(provider.GetInstance(elementContext));
                }
                return list;
            }
            if (matches.Count > 1)
            {
                throw Multiple(context);
            }
            if (matches.Count == 0)
            {
                if (!context.Optional)
                {
                    throw NotFound(context);
                }
                return context.FallBackValue;
            }
            return matches[0].GetInstance(context);
        }

        public IEnumerable<ZenjectResolveException> ValidateResolve(InjectContext context)
        {
            Type elementType;
            var matches = FindProviders(context, out elementType);
            if (elementType != null)
            {
                if (matches.Count == 0 && !context.Optional)
                {
                    return new[] { NotFound(context) };
                }
                var elementContext = context.ChangeMemberType(elementType);
                return matches.SelectMany(x => x.ValidateBinding(elementContext)).ToList();
            }
            if (matches.Count > 1)
            {
                return new[] { Multiple(context) };
            }
            if (matches.Count == 0)
            {
                return context.Optional ? Enumerable.Empty<ZenjectResolveException>() : new[] { NotFound(context) };
            }
            return matches[0].ValidateBinding(context);
        }

        // The first container up the chain that has a match answers: for List<T>, its List<T> binding, else all its T bindings.
        List<ProviderBase> FindProviders(InjectContext context, out Type elementType)
        {
            var type = context.MemberType;
            elementType = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            var elementContext = elementType == null ? null : context.ChangeMemberType(elementType);
            for (var container = this; container != null; container = container._parent)
            {
                var matches = container.LocalMatches(type, context);
                if (matches.Count > 0)
                {
                    elementType = null;
                    return matches;
                }
                if (elementType != null && (matches = container.LocalMatches(elementType, elementContext)).Count > 0)
                {
                    return matches;
                }
            }
            return new List<ProviderBase>();
        }

        List<ProviderBase> LocalMatches(Type type, InjectContext context)
        {
            List<ProviderBase> providers;
            if (!_providers.TryGetValue(new BindingId(type, context.Identifier), out providers))
            {
                return new List<ProviderBase>();
            }
            return providers.Where(x => x.Matches(context)).ToList();
        }

        static ZenjectResolveException NotFound(InjectContext context)
        {
            return new ZenjectResolveException("Unable to resolve type '{0}'{1}{2}".Fmt(
                context.MemberType, context.Identifier == null ? "" : " with ID '" + context.Identifier + "'", Describe(context)));
        }

        static ZenjectResolveException Multiple(InjectContext context)
        {
            return new ZenjectResolveException("Found multiple matches when only one was expected for type '{0}'{1}".Fmt(context.MemberType, Describe(context)));
        }

        static string Describe(InjectContext context)
        {
            var owners = new List<string>();
            for (var c = context; c != null; c = c.ParentContext)
            {
                if (c.ObjectType != null)
                {
                    owners.Add(c.ObjectType.Name());
                }
            }
            return owners.Count == 0 ? "" : " while building " + string.Join(" <- ", owners.Take(5));
        }

        public T Instantiate<T>(params object[] extraArgs)
        {
            return (T)Instantiate(typeof(T), extraArgs);
        }

        public object Instantiate(Type concreteType, params object[] extraArgs)
        {
            return InstantiateExplicit(concreteType, extraArgs, null);
        }

        [ThreadStatic]
        static int _depth;

        internal object InstantiateExplicit(Type type, object[] extraArgs, InjectContext parent)
        {
            return Nested(type, parent, () => InstantiateNow(type, extraArgs, parent));
        }

        static T Nested<T>(Type type, InjectContext parent, Func<T> action)
        {
            if (_depth > 100)
            {
                throw new ZenjectResolveException("Circular dependency detected while building type '{0}'{1}".Fmt(type, Describe(parent)));
            }
            _depth++;
            try
            {
                return action();
            }
            finally
            {
                _depth--;
            }
        }

        object InstantiateNow(Type type, object[] extraArgs, InjectContext parent)
        {
            if (type.IsAbstract || type.IsInterface || type.DerivesFrom<Component>())
            {
                throw new ZenjectResolveException("Cannot instantiate type '{0}' with the container{1}".Fmt(type, Describe(parent)));
            }
            var extras = (extraArgs ?? new object[0]).Where(x => x != null).ToList();
            var info = InjectInfo.Get(type);
            object instance;
            if (info.Constructor == null)
            {
                instance = Activator.CreateInstance(type);
            }
            else
            {
                var args = info.Parameters.Select(x => ResolveSlot(x, type, null, parent, extras)).ToArray();
                instance = info.Constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            InjectExplicit(instance, extras, parent);
            return instance;
        }

        public void Inject(object injectable)
        {
            InjectExplicit(injectable, new List<object>(), null);
        }

        internal void InjectExplicit(object instance, List<object> extras, InjectContext parent)
        {
            var type = instance.GetType();
            foreach (var slot in InjectInfo.Get(type).Members)
            {
                var value = ResolveSlot(slot, type, instance, parent, extras);
                if (value == null && slot.Attribute.Optional)
                {
                    continue;
                }
                var field = slot.Member as FieldInfo;
                if (field != null)
                {
                    field.SetValue(instance, value);
                }
                else
                {
                    ((PropertyInfo)slot.Member).SetValue(instance, value);
                }
            }
        }

        object ResolveSlot(InjectInfo.Slot slot, Type objectType, object instance, InjectContext parent, List<object> extras)
        {
            var extra = extras.FirstOrDefault(slot.Type.IsInstanceOfType);
            if (extra != null)
            {
                extras.Remove(extra);
                return extra;
            }
            var value = Resolve(SlotContext(slot, objectType, instance, parent));
            return value == null && slot.Member == null && slot.Type.IsValueType ? Activator.CreateInstance(slot.Type) : value;
        }

        InjectContext SlotContext(InjectInfo.Slot slot, Type objectType, object instance, InjectContext parent)
        {
            var attribute = slot.Attribute;
            return new InjectContext(this, slot.Type, attribute == null ? null : attribute.Identifier,
                (attribute != null && attribute.Optional) || slot.HasDefault, objectType, instance, slot.Name, parent, null, slot.Default);
        }

        internal IEnumerable<ZenjectResolveException> ValidateObjectGraph(Type type, InjectContext parent, bool withConstructor)
        {
            var info = InjectInfo.Get(type);
            var slots = withConstructor ? info.Parameters.Concat(info.Members) : info.Members;
            return Nested(type, parent, () => slots.SelectMany(x => ValidateResolve(SlotContext(x, type, null, parent))).ToList());
        }

        public GameObject InstantiateGameObject(string name)
        {
            var gameObject = new GameObject(name);
            gameObject.transform.SetParent(DefaultParent, false);
            return gameObject;
        }

        internal ProviderBase CreateTransientProvider(Type concreteType)
        {
            return new MethodProvider(concreteType, c => InstantiateExplicit(concreteType, null, c), c => ValidateObjectGraph(concreteType, c, true));
        }

        internal static ProviderBase CreateInstanceProvider(Type type, object instance)
        {
            return new MethodProvider(instance == null ? type : instance.GetType(), c => instance, null);
        }

        internal sealed class MethodProvider : ProviderBase
        {
            readonly Type _type;
            readonly Func<InjectContext, object> _get;
            readonly Func<InjectContext, IEnumerable<ZenjectResolveException>> _validate;

            public MethodProvider(Type type, Func<InjectContext, object> get, Func<InjectContext, IEnumerable<ZenjectResolveException>> validate)
            {
                _type = type;
                _get = get;
                _validate = validate;
            }

            public override Type GetInstanceType()
            {
                return _type;
            }

            public override object GetInstance(InjectContext context)
            {
                return _get(context);
            }

            public override IEnumerable<ZenjectResolveException> ValidateBinding(InjectContext context)
            {
                return _validate == null ? Enumerable.Empty<ZenjectResolveException>() : _validate(context);
            }
        }

        // What the container injects into a type: the chosen constructor's parameters, then [Inject] fields and properties (base classes first).
        internal sealed class InjectInfo
        {
            internal sealed class Slot
            {
                public Type Type;
                public string Name;
                public InjectAttributeBase Attribute;
                public bool HasDefault;
                public object Default;
                public MemberInfo Member;
            }

            static readonly ConcurrentDictionary<Type, InjectInfo> Cache = new ConcurrentDictionary<Type, InjectInfo>();

            public ConstructorInfo Constructor;
            public Slot[] Parameters = new Slot[0];
            public List<Slot> Members = new List<Slot>();

            public static InjectInfo Get(Type type)
            {
                return Cache.GetOrAdd(type, Create);
            }

            static InjectInfo Create(Type type)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var info = new InjectInfo();
                var constructors = type.GetConstructors(flags);
                info.Constructor = constructors.FirstOrDefault(x => x.IsDefined(typeof(InjectAttributeBase), true))
                    ?? constructors.OrderByDescending(x => x.IsPublic).ThenByDescending(x => x.GetParameters().Length).FirstOrDefault();
                if (info.Constructor != null)
                {
                    info.Parameters = info.Constructor.GetParameters().Select(x => new Slot
                    {
                        Type = x.ParameterType,
                        Name = x.Name,
                        Attribute = x.GetCustomAttributes<InjectAttributeBase>().FirstOrDefault(),
                        HasDefault = x.HasDefaultValue,
                        Default = x.HasDefaultValue ? x.DefaultValue : null,
                    }).ToArray();
                }
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    var fields = t.GetFields(flags).Select(x => new Slot { Type = x.FieldType, Name = x.Name, Member = x, Attribute = x.GetCustomAttributes<InjectAttributeBase>().FirstOrDefault() });
                    var properties = t.GetProperties(flags).Where(x => x.CanWrite)
                        .Select(x => new Slot { Type = x.PropertyType, Name = x.Name, Member = x, Attribute = x.GetCustomAttributes<InjectAttributeBase>().FirstOrDefault() });
                    info.Members.InsertRange(0, fields.Concat(properties).Where(x => x.Attribute != null));
                }
                return info;
            }
        }
    }

    public class SingletonProviderCreator
    {
        readonly DiContainer _container;
        readonly Dictionary<BindingId, Singleton> _singletons = new Dictionary<BindingId, Singleton>();

        public SingletonProviderCreator(DiContainer container)
        {
            _container = container;
        }

        public ProviderBase CreateProviderFromMethod<TConcrete>(string concreteIdentifier, Func<InjectContext, TConcrete> method)
        {
            return Get(typeof(TConcrete), concreteIdentifier, c => method(c), null);
        }

        internal ProviderBase CreateProviderFromType(Type concreteType)
        {
            return Get(concreteType, null, c => _container.InstantiateExplicit(concreteType, null, c), c => _container.ValidateObjectGraph(concreteType, c, true));
        }

        internal ProviderBase CreateProviderFromInstance(Type concreteType, object instance)
        {
            var provider = Get(concreteType, null, c => instance, null);
            _singletons[new BindingId(concreteType, null)].Instance = instance;
            return provider;
        }

        internal ProviderBase CreateProviderFromGameObject(Type componentType, string name)
        {
            return Get(componentType, null, c =>
            {
                var component = _container.InstantiateGameObject(name).AddComponent(componentType);
                _container.InjectExplicit(component, new List<object>(), c);
                return component;
            }, c => _container.ValidateObjectGraph(componentType, c, false));
        }

        // One instance per concrete type and id in this container, shared by every binding to it; each binding gets its own provider for its own condition.
        ProviderBase Get(Type type, string concreteIdentifier, Func<InjectContext, object> create, Func<InjectContext, IEnumerable<ZenjectResolveException>> validate)
        {
            var id = new BindingId(type, concreteIdentifier);
            Singleton singleton;
            if (!_singletons.TryGetValue(id, out singleton))
            {
                _singletons[id] = singleton = new Singleton { Create = create, Validate = validate };
            }
            return new DiContainer.MethodProvider(type,
                c => singleton.Instance ?? (singleton.Instance = singleton.Create(c)),
                c => singleton.Instance == null && singleton.Validate != null ? singleton.Validate(c) : Enumerable.Empty<ZenjectResolveException>());
        }

        sealed class Singleton
        {
            public object Instance;
            public Func<InjectContext, object> Create;
            public Func<InjectContext, IEnumerable<ZenjectResolveException>> Validate;
        }
    }
}
