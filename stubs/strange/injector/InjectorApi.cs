// Part of the small working replacement for StrangeIoC: the injector's interfaces and exception.
using System;

namespace strange.extensions.injector.api
{
    public enum InjectionBindingType
    {
        DEFAULT,
        SINGLETON,
        VALUE
    }

    /// <summary>
    /// Unlike StrangeIoC's InjectionException, this one carries no InjectionExceptionType; it takes
    /// only a message and, optionally, an inner exception.
    /// </summary>
    public class InjectionException : Exception
    {
        public InjectionException(string message) : base(message)
        {
        }

        public InjectionException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public interface IInjector
    {
        IInjectionBinder binder { get; }

        /// <summary>Creates an instance of the type and injects it (constructor, properties, PostConstruct).</summary>
        object Instantiate(Type type);

        /// <summary>Sets the target's [Inject] properties, then calls its [PostConstruct] methods.</summary>
        object Inject(object target);

        object Inject(object target, bool attemptConstructorInjection);
    }

    public interface IInjectionBinding
    {
        object key { get; }
        object name { get; }
        object value { get; }
        InjectionBindingType type { get; }
        bool toInject { get; }
        bool isCrossContext { get; }

        IInjectionBinding Bind<T>();
        IInjectionBinding Bind(Type key);
        IInjectionBinding To<T>();
        IInjectionBinding To(Type type);
        IInjectionBinding ToSingleton();
        IInjectionBinding ToValue(object value);
        IInjectionBinding SetValue(object value);
        IInjectionBinding ToName(object name);
        IInjectionBinding ToName<T>();
        IInjectionBinding ToInject(bool value);
        IInjectionBinding CrossContext();
        IInjectionBinding Weak();
    }

    public interface IInjectionBinder
    {
        IInjector injector { get; set; }

        IInjectionBinding Bind<T>();
        IInjectionBinding Bind(Type key);
        void Unbind<T>();
        void Unbind<T>(object name);
        void Unbind(Type key);
        void Unbind(Type key, object name);
        IInjectionBinding GetBinding<T>();
        IInjectionBinding GetBinding<T>(object name);
        IInjectionBinding GetBinding(Type key);
        IInjectionBinding GetBinding(Type key, object name);
        T GetInstance<T>();
        T GetInstance<T>(object name);
        object GetInstance(Type key);
        object GetInstance(Type key, object name);
    }
}
