// Part of the small working replacement for StrangeIoC: the injection binder, its bindings and the injector.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using strange.extensions.injector.api;

namespace strange.extensions.injector.impl
{
    public class InjectionBinding : IInjectionBinding
    {
        private readonly InjectionBinder binder;
        private readonly List<Type> keys = new List<Type>();

        internal Type concrete;
        internal object instance;
        internal bool valueGiven;

        public object key { get { return keys[0]; } }
        public object name { get; private set; }
        public object value { get; private set; }
        public InjectionBindingType type { get; private set; }
        public bool toInject { get; private set; }
        public bool isCrossContext { get; private set; }

        internal IEnumerable<Type> allKeys { get { return keys; } }

        internal InjectionBinding(InjectionBinder binder, Type key)
        {
            this.binder = binder;
            keys.Add(key);
            toInject = true;
        }

        public IInjectionBinding Bind<T>()
        {
            return Bind(typeof(T));
        }

        public IInjectionBinding Bind(Type key)
        {
            keys.Add(key);
            binder.Register(key, this);
            return this;
        }

        public IInjectionBinding To<T>()
        {
            return To(typeof(T));
        }

        public IInjectionBinding To(Type type)
        {
            concrete = type;
            return this;
        }

        public IInjectionBinding ToSingleton()
        {
            if (type != InjectionBindingType.VALUE)
            {
                type = InjectionBindingType.SINGLETON;
            }
            return this;
        }

        public IInjectionBinding ToValue(object value)
        {
            type = InjectionBindingType.VALUE;
            this.value = value;
            valueGiven = false;
            return this;
        }

        public IInjectionBinding SetValue(object value)
        {
            return ToValue(value);
        }

        public IInjectionBinding ToName(object name)
        {
            this.name = name;
            return this;
        }

        public IInjectionBinding ToName<T>()
        {
            return ToName(typeof(T));
        }

        public IInjectionBinding ToInject(bool value)
        {
            toInject = value;
            return this;
        }

        public IInjectionBinding CrossContext()
        {
            // The flag is only recorded and no other context sees the binding, unlike StrangeIoC,
            // which shares cross-context bindings with the other contexts.
            isCrossContext = true;
            return this;
        }

        public IInjectionBinding Weak()
        {
            return this;
        }
    }

    public class InjectionBinder : IInjectionBinder
    {
        // Each key keeps its bindings in order of binding; a look-up takes the last one with the asked name.
        private readonly Dictionary<Type, List<InjectionBinding>> bindings = new Dictionary<Type, List<InjectionBinding>>();

        public IInjector injector { get; set; }

        public InjectionBinder()
        {
            injector = new Injector(this);
        }

        public IInjectionBinding Bind<T>()
        {
            return Bind(typeof(T));
        }

        public IInjectionBinding Bind(Type key)
        {
            InjectionBinding binding = new InjectionBinding(this, key);
            Register(key, binding);
            return binding;
        }

        internal void Register(Type key, InjectionBinding binding)
        {
            List<InjectionBinding> list;
            if (!bindings.TryGetValue(key, out list))
            {
                list = new List<InjectionBinding>();
                bindings[key] = list;
            }
            list.Add(binding);
        }

        /// <summary>Removes one binding (used by the command binder for its temporary payload bindings).</summary>
        internal void Remove(InjectionBinding binding)
        {
            foreach (Type key in binding.allKeys)
            {
                List<InjectionBinding> list;
                if (bindings.TryGetValue(key, out list))
                {
                    list.Remove(binding);
                }
            }
        }

        public void Unbind<T>()
        {
            Unbind(typeof(T), null);
        }

        public void Unbind<T>(object name)
        {
            Unbind(typeof(T), name);
        }

        public void Unbind(Type key)
        {
            Unbind(key, null);
        }

        public void Unbind(Type key, object name)
        {
            List<InjectionBinding> list;
            if (bindings.TryGetValue(key, out list))
            {
                list.RemoveAll(b => Equals(b.name, name));
            }
        }

        public IInjectionBinding GetBinding<T>()
        {
            return GetBinding(typeof(T), null);
        }

        public IInjectionBinding GetBinding<T>(object name)
        {
            return GetBinding(typeof(T), name);
        }

        public IInjectionBinding GetBinding(Type key)
        {
            return GetBinding(key, null);
        }

        public IInjectionBinding GetBinding(Type key, object name)
        {
            List<InjectionBinding> list;
            if (key == null || !bindings.TryGetValue(key, out list))
            {
                return null;
            }
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (Equals(list[i].name, name))
                {
                    return list[i];
                }
            }
            return null;
        }

        public T GetInstance<T>()
        {
            return (T)GetInstance(typeof(T), null);
        }

        public T GetInstance<T>(object name)
        {
            return (T)GetInstance(typeof(T), name);
        }

        public object GetInstance(Type key)
        {
            return GetInstance(key, null);
        }

        public object GetInstance(Type key, object name)
        {
            InjectionBinding binding = (InjectionBinding)GetBinding(key, name);
            if (binding == null)
            {
                throw new InjectionException("InjectionBinder has no binding for type " + key.FullName
                    + (name == null ? "" : " named " + name) + ". Bind it in the context.");
            }
            Injector inj = (Injector)injector;
            switch (binding.type)
            {
                case InjectionBindingType.VALUE:
                    if (!binding.valueGiven)
                    {
                        binding.valueGiven = true;
                        if (binding.toInject && binding.value != null && !inj.WasInjected(binding.value))
                        {
                            inj.Inject(binding.value);
                        }
                    }
                    return binding.value;
                case InjectionBindingType.SINGLETON:
                    if (binding.instance == null)
                    {
                        binding.instance = ShadowedSingleton(binding, key);
                    }
                    if (binding.instance == null)
                    {
                        // Registered before its properties are injected, so circular singletons resolve;
                        // one that fails to inject is dropped, so each later request fails the same way.
                        try
                        {
                            inj.Instantiate(ConcreteType(binding, key), o => binding.instance = o);
                        }
                        catch
                        {
                            binding.instance = null;
                            throw;
                        }
                    }
                    return binding.instance;
                default:
                    return inj.Instantiate(ConcreteType(binding, key), null);
            }
        }

        /// <summary>
        /// Binding a key again as a singleton of the same type keeps the instance made already, so listeners
        /// added to it (a signal bound to commands first) still hear the one that is injected.
        /// </summary>
        private object ShadowedSingleton(InjectionBinding binding, Type key)
        {
            List<InjectionBinding> list = bindings[key];
            Type concrete = binding.concrete ?? key;
            for (int i = list.IndexOf(binding) - 1; i >= 0; i--)
            {
                InjectionBinding old = list[i];
                if (Equals(old.name, binding.name) && old.type == InjectionBindingType.SINGLETON
                    && old.instance != null && (old.concrete ?? key) == concrete)
                {
                    return old.instance;
                }
            }
            return null;
        }

        private static Type ConcreteType(InjectionBinding binding, Type key)
        {
            Type t = binding.concrete ?? key;
            if (t.IsInterface || t.IsAbstract)
            {
                throw new InjectionException("InjectionBinder: " + key.FullName
                    + " is bound to no concrete type (" + t.FullName + " can't be instantiated).");
            }
            return t;
        }
    }

    public class Injector : IInjector
    {
        private class TypeInfo
        {
            public ConstructorInfo ctor;
            public List<KeyValuePair<PropertyInfo, object>> setters = new List<KeyValuePair<PropertyInfo, object>>();
            public List<MethodInfo> postConstructs = new List<MethodInfo>();
        }

        private const int MaxDepth = 200;
        private static readonly Dictionary<Type, TypeInfo> infos = new Dictionary<Type, TypeInfo>();
        private readonly ConditionalWeakTable<object, object> injected = new ConditionalWeakTable<object, object>();
        private readonly InjectionBinder owner;
        private int depth;

        public IInjectionBinder binder { get { return owner; } }

        public Injector(InjectionBinder binder)
        {
            owner = binder;
        }

        internal bool WasInjected(object target)
        {
            object dummy;
            return injected.TryGetValue(target, out dummy);
        }

        public object Instantiate(Type type)
        {
            return Instantiate(type, null);
        }

        /// <summary>Creates the instance, hands it to onCreated (before injection), then injects it.</summary>
        internal object Instantiate(Type type, Action<object> onCreated)
        {
            try
            {
                Enter(type);
                TypeInfo info = Info(type);
                object obj;
                if (info.ctor == null)
                {
                    throw new InjectionException("Injector: " + type.FullName + " has no constructor to use.");
                }
                ParameterInfo[] ps = info.ctor.GetParameters();
                object[] args = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                {
                    args[i] = owner.GetInstance(ps[i].ParameterType);
                }
                try
                {
                    obj = info.ctor.Invoke(args);
                }
                catch (TargetInvocationException e)
                {
                    Rethrow(e);
                    throw;
                }
                if (onCreated != null)
                {
                    onCreated(obj);
                }
                InjectInto(obj, info);
                return obj;
            }
            finally
            {
                depth--;
            }
        }

        public object Inject(object target)
        {
            return Inject(target, false);
        }

        public object Inject(object target, bool attemptConstructorInjection)
        {
            if (target == null)
            {
                throw new InjectionException("Injector: can't inject into null.");
            }
            Type type = target.GetType();
            if (type.IsValueType || target is string)
            {
                return target;
            }
            try
            {
                Enter(type);
                InjectInto(target, Info(type));
                return target;
            }
            finally
            {
                depth--;
            }
        }

        private void Enter(Type type)
        {
            if (++depth > MaxDepth)
            {
                throw new InjectionException("Injector: injection nested too deep at " + type.FullName
                    + " (a circular dependency between non-singleton bindings?).");
            }
        }

        private void InjectInto(object target, TypeInfo info)
        {
            injected.AddOrUpdate(target, null);
            foreach (KeyValuePair<PropertyInfo, object> setter in info.setters)
            {
                object value;
                try
                {
                    value = owner.GetInstance(setter.Key.PropertyType, setter.Value);
                }
                catch (InjectionException e)
                {
                    // The message grows the path to the gap: "no binding for X (for A.x <- B.a)".
                    if (e.Message.Split(" <- ").Length > 8)
                    {
                        throw;
                    }
                    string at = setter.Key.DeclaringType.Name + "." + setter.Key.Name;
                    string message = e.Message.EndsWith(")") && e.Message.Contains(" (for ")
                        ? e.Message.Substring(0, e.Message.Length - 1) + " <- " + at + ")"
                        : e.Message + " (for " + at + ")";
                    throw new InjectionException(message, e);
                }
                Invoke(() => setter.Key.SetValue(target, value));
            }
            foreach (MethodInfo m in info.postConstructs)
            {
                Invoke(() => m.Invoke(target, null));
            }
        }

        private static void Invoke(Action a)
        {
            try
            {
                a();
            }
            catch (TargetInvocationException e)
            {
                Rethrow(e);
                throw;
            }
        }

        /// <summary>Throws what a reflected call threw, with its own stack trace.</summary>
        private static void Rethrow(TargetInvocationException e)
        {
            if (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private static TypeInfo Info(Type type)
        {
            lock (infos)
            {
                TypeInfo info;
                if (infos.TryGetValue(type, out info))
                {
                    return info;
                }
                info = new TypeInfo();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

                ConstructorInfo[] ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                info.ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(Construct), false))
                    ?? ctors.OrderBy(c => c.GetParameters().Length).ThenBy(c => c.IsPublic ? 0 : 1).FirstOrDefault();

                // The chain from the base class down to the runtime type.
                List<Type> chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    chain.Insert(0, t);
                }

                // Base class properties first, each class's in declaration order; a redeclared name counts once.
                HashSet<string> seenProps = new HashSet<string>();
                for (int i = chain.Count - 1; i >= 0; i--)
                {
                    int at = 0;
                    foreach (PropertyInfo p in chain[i].GetProperties(flags))
                    {
                        Inject attr = p.GetCustomAttribute<Inject>(true);
                        if (attr == null || !seenProps.Add(p.Name))
                        {
                            continue;
                        }
                        if (!p.CanWrite)
                        {
                            throw new InjectionException("Injector: [Inject] property " + type.FullName + "." + p.Name + " has no setter.");
                        }
                        info.setters.Insert(at++, new KeyValuePair<PropertyInfo, object>(p, attr.name));
                    }
                }

                List<Tuple<int, int, int, MethodInfo>> posts = new List<Tuple<int, int, int, MethodInfo>>();
                HashSet<MethodInfo> seenMethods = new HashSet<MethodInfo>();
                for (int i = 0; i < chain.Count; i++)
                {
                    foreach (MethodInfo m in chain[i].GetMethods(flags))
                    {
                        PostConstruct attr = m.GetCustomAttribute<PostConstruct>(true);
                        if (attr == null || m.GetParameters().Length != 0)
                        {
                            continue;
                        }
                        // An override of a virtual [PostConstruct] method is one call, not two.
                        if (!seenMethods.Add(m.GetBaseDefinition()))
                        {
                            continue;
                        }
                        posts.Add(Tuple.Create(attr.priority, i, m.MetadataToken, m));
                    }
                }
                info.postConstructs = posts.OrderBy(t => t.Item1).ThenBy(t => t.Item2).ThenBy(t => t.Item3)
                    .Select(t => t.Item4).ToList();
                infos[type] = info;
                return info;
            }
        }
    }
}
