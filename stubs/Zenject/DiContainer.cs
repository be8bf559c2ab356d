// Stand-in for Zenject's DiContainer: bindings with a parent chain, constructor, field, property and method injection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace Zenject
{
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }
    }

    // What is being injected: the type of the object receiving the value (null for a plain Resolve).
    public class InjectContext
    {
        /// <summary>
        /// The type given here becomes ObjectType, while Zenject's constructor of this shape takes
        /// the member type (the type being resolved) and leaves ObjectType unset.
        /// </summary>
        public InjectContext(DiContainer container, Type objectType)
        {
            ObjectType = objectType;
        }

        public Type ObjectType { get; private set; }
    }

    internal class Binding
    {
        public Type Contract;
        public bool HasInstance;
        public object Instance;
        public Type ConcreteType;
        public bool Cached;
        public bool HasValue;
        public object Value;
        public Type WhenInjectedInto;
        public bool NonLazy;
        public bool Constructing;
        public Action<object> OnCreated;
    }

    public class DiContainer
    {
        private const BindingFlags MemberFlags =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Every object is injected once, whichever container gets to it first.
        private static readonly ConditionalWeakTable<object, object> Injected = new ConditionalWeakTable<object, object>();
        private static readonly Dictionary<Type, InjectInfo> InfoCache = new Dictionary<Type, InjectInfo>();
        // Instances resolved while a constructor is being resolved are injected after the outermost
        // constructor has run, so member injection may refer back to the object under construction.
        private static readonly List<KeyValuePair<DiContainer, object>> Deferred = new List<KeyValuePair<DiContainer, object>>();
        private static int _constructDepth;

        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly List<object> _pendingInject = new List<object>();

        public DiContainer() : this(null)
        {
        }

        public DiContainer(DiContainer parent)
        {
            ParentContainers = parent == null ? new DiContainer[0] : new[] { parent };
        }

        public DiContainer[] ParentContainers { get; private set; }

        public ScopeConditionNonLazyBinder Bind<TContract>()
        {
            return new ScopeConditionNonLazyBinder(Add(new Binding { Contract = typeof(TContract), ConcreteType = typeof(TContract) }));
        }

        public ScopeConditionNonLazyBinder BindInstance<TContract>(TContract instance)
        {
            if (instance != null)
            {
                _pendingInject.Add(instance);
            }
            return new ScopeConditionNonLazyBinder(Add(new Binding { Contract = typeof(TContract), HasInstance = true, Instance = instance }));
        }

        public FactoryFromBinder<TContract> BindFactory<TContract, TFactory>() where TFactory : PlaceholderFactory<TContract>
        {
            var binding = Add(new Binding { Contract = typeof(TFactory), ConcreteType = typeof(TFactory), Cached = true });
            return new FactoryFromBinder<TContract>(this, binding);
        }

        public TContract Resolve<TContract>()
        {
            return (TContract)Resolve(typeof(TContract), new InjectContext(this, null));
        }

        public void Inject(object injectable)
        {
            Injected.AddOrUpdate(injectable, null);
            InjectMembers(injectable);
        }

        // Creates the NonLazy bindings and injects the bound instances (end of installing).
        internal void ResolveRoots()
        {
            foreach (var binding in _bindings.Where(b => b.NonLazy).ToList())
            {
                binding.NonLazy = false;
                GetValue(binding);
            }
            var pending = _pendingInject.ToList();
            _pendingInject.Clear();
            foreach (var instance in pending)
            {
                InjectOnce(instance);
            }
        }

        internal void InjectOnce(object injectable)
        {
            object unused;
            if (Injected.TryGetValue(injectable, out unused))
            {
                return;
            }
            Inject(injectable);
        }

        /// <summary>
        /// A List&lt;T&gt; contract is looked up as a binding of its own here and throws when none
        /// exists, while Zenject gathers every binding of T into the list.
        /// </summary>
        internal object Resolve(Type contract, InjectContext context)
        {
            for (var container = this; container != null; container = container.Parent)
            {
                var matches = container._bindings.Where(b => b.Contract == contract && Applies(b, context)).ToList();
                if (matches.Count == 0)
                {
                    continue;
                }
                if (matches.Any(b => b.WhenInjectedInto != null))
                {
                    matches = matches.Where(b => b.WhenInjectedInto != null).ToList();
                }
                if (matches.Count > 1)
                {
                    throw new ZenjectException("Found multiple matches when only one was expected for type '" + contract + "'" + Into(context));
                }
                return container.GetValue(matches[0]);
            }
            throw new ZenjectException("Unable to resolve '" + contract + "'" + Into(context));
        }

        private DiContainer Parent
        {
            get { return ParentContainers.Length > 0 ? ParentContainers[0] : null; }
        }

        private Binding Add(Binding binding)
        {
            _bindings.Add(binding);
            return binding;
        }

        private static bool Applies(Binding binding, InjectContext context)
        {
            return binding.WhenInjectedInto == null
                || (context.ObjectType != null && binding.WhenInjectedInto.IsAssignableFrom(context.ObjectType));
        }

        private static string Into(InjectContext context)
        {
            return context.ObjectType == null ? "" : " while injecting into '" + context.ObjectType + "'";
        }

        private object GetValue(Binding binding)
        {
            if (binding.HasInstance)
            {
                if (binding.Instance != null)
                {
                    if (_constructDepth > 0)
                    {
                        Deferred.Add(new KeyValuePair<DiContainer, object>(this, binding.Instance));
                    }
                    else
                    {
                        InjectOnce(binding.Instance);
                    }
                }
                return binding.Instance;
            }
            if (binding.HasValue)
            {
                return binding.Value;
            }
            if (binding.Constructing)
            {
                throw new ZenjectException("Circular dependency detected while constructing '" + binding.ConcreteType + "'");
            }

            object created;
            binding.Constructing = true;
            _constructDepth++;
            try
            {
                created = Construct(binding.ConcreteType);
            }
            finally
            {
                binding.Constructing = false;
                _constructDepth--;
            }
            if (binding.Cached)
            {
                binding.Value = created;
                binding.HasValue = true;
            }
            if (binding.OnCreated != null)
            {
                binding.OnCreated(created);
            }
            InjectOnce(created);
            if (_constructDepth == 0)
            {
                while (Deferred.Count > 0)
                {
                    var next = Deferred[0];
                    Deferred.RemoveAt(0);
                    next.Key.InjectOnce(next.Value);
                }
            }
            return created;
        }

        private object Construct(Type type)
        {
            if (type.IsAbstract || type.IsInterface)
            {
                throw new ZenjectException("Cannot construct abstract type '" + type + "'");
            }
            var constructor = GetInfo(type).Constructor;
            if (constructor == null)
            {
                return Activator.CreateInstance(type);
            }
            var context = new InjectContext(this, type);
            var args = constructor.GetParameters().Select(p => Resolve(p.ParameterType, context)).ToArray();
            return Call(() => constructor.Invoke(args));
        }

        private void InjectMembers(object injectable)
        {
            var info = GetInfo(injectable.GetType());
            var context = new InjectContext(this, injectable.GetType());
            foreach (var field in info.Fields)
            {
                field.SetValue(injectable, Resolve(field.FieldType, context));
            }
            foreach (var property in info.Properties)
            {
                property.SetValue(injectable, Resolve(property.PropertyType, context));
            }
            foreach (var method in info.Methods)
            {
                var args = method.GetParameters().Select(p => Resolve(p.ParameterType, context)).ToArray();
                Call(() => method.Invoke(injectable, args));
            }
        }

        /// <summary>
        /// Unwrapping keeps the thrown exception's own type and stack trace, while Zenject wraps a
        /// failing constructor's exception in a ZenjectException.
        /// </summary>
        private static object Call(Func<object> invoke)
        {
            try
            {
                return invoke();
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private class InjectInfo
        {
            public ConstructorInfo Constructor;
            public List<FieldInfo> Fields = new List<FieldInfo>();
            public List<PropertyInfo> Properties = new List<PropertyInfo>();
            public List<MethodInfo> Methods = new List<MethodInfo>();
        }

        // Members of base classes come before those of derived classes; an overriding inject
        // method is called once, through its base declaration.
        private static InjectInfo GetInfo(Type type)
        {
            InjectInfo info;
            if (InfoCache.TryGetValue(type, out info))
            {
                return info;
            }
            info = new InjectInfo();
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (var t in chain)
            {
                info.Fields.AddRange(t.GetFields(MemberFlags).Where(IsInject).OrderBy(f => f.MetadataToken));
                info.Properties.AddRange(t.GetProperties(MemberFlags).Where(IsInject).OrderBy(p => p.MetadataToken));
                info.Methods.AddRange(t.GetMethods(MemberFlags).Where(m => IsInject(m) && !OverridesInject(m)).OrderBy(m => m.MetadataToken));
            }

            var constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            info.Constructor = constructors.FirstOrDefault(IsInject);
            if (info.Constructor == null)
            {
                var pool = constructors.Where(c => c.IsPublic).ToArray();
                if (pool.Length == 0)
                {
                    pool = constructors;
                }
                info.Constructor = pool.OrderBy(c => c.GetParameters().Length).FirstOrDefault();
            }
            InfoCache[type] = info;
            return info;
        }

        private static bool OverridesInject(MethodInfo method)
        {
            var root = method.GetBaseDefinition();
            return root.DeclaringType != method.DeclaringType && IsInject(root);
        }

        private static bool IsInject(MemberInfo member)
        {
            return member.IsDefined(typeof(InjectAttribute), false);
        }
    }
}
