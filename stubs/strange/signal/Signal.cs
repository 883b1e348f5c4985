// Part of the small working replacement for StrangeIoC: signals with zero to four payloads.
using System;
using System.Collections.Generic;
using strange.extensions.signal.api;

namespace strange.extensions.signal.api
{
    public interface IBaseSignal
    {
        void Dispatch(object[] args);
        void AddListener(Action<IBaseSignal, object[]> callback);
        void AddOnce(Action<IBaseSignal, object[]> callback);
        void RemoveListener(Action<IBaseSignal, object[]> callback);
        void RemoveAllListeners();
        List<Type> GetTypes();
    }

    public interface ISignal : IBaseSignal
    {
    }
}

namespace strange.extensions.signal.impl
{
    /// <summary>
    /// Keeps the listeners in order of adding (typed ones and the base ones that receive the payload as object[]).
    /// A dispatch calls the listeners that were there when it began; a once listener is removed before its call.
    /// </summary>
    public class BaseSignal : IBaseSignal
    {
        private class Entry
        {
            public Delegate callback;
            public bool once;
            public bool isBase;
        }

        private readonly List<Entry> listeners = new List<Entry>();

        public virtual List<Type> GetTypes()
        {
            return new List<Type>();
        }

        public int listenerCount { get { return listeners.Count; } }

        public void AddListener(Action<IBaseSignal, object[]> callback)
        {
            Add(callback, false, true);
        }

        public void AddOnce(Action<IBaseSignal, object[]> callback)
        {
            Add(callback, true, true);
        }

        public void RemoveListener(Action<IBaseSignal, object[]> callback)
        {
            Remove(callback);
        }

        public virtual void RemoveAllListeners()
        {
            listeners.Clear();
        }

        /// <summary>Calls every listener with these payload values (typed listeners get them cast).</summary>
        public void Dispatch(object[] args)
        {
            // Unlike StrangeIoC, where Dispatch(object[]) reaches only the Action<IBaseSignal,
            // object[]> listeners, here it also calls every typed listener, casting the values; a
            // missing value gives the type's default.
            args = args ?? new object[0];
            Entry[] snapshot = listeners.ToArray();
            // Listeners of both kinds run in the order they were added, whereas StrangeIoC's typed
            // Dispatch calls all typed listeners, then typed once listeners, before the base ones.
            foreach (Entry e in snapshot)
            {
                if (e.once && !listeners.Remove(e))
                {
                    continue;
                }
                if (e.isBase)
                {
                    ((Action<IBaseSignal, object[]>)e.callback)(this, args);
                }
                else
                {
                    Call(e.callback, args);
                }
            }
        }

        /// <summary>Calls one typed listener; each generic signal casts the payload to its types.</summary>
        protected virtual void Call(Delegate callback, object[] args)
        {
            ((Action)callback)();
        }

        protected void Add(Delegate callback, bool once, bool isBase)
        {
            if (callback == null)
            {
                return;
            }
            foreach (Entry e in listeners)
            {
                if (e.callback.Equals(callback))
                {
                    return;
                }
            }
            listeners.Add(new Entry { callback = callback, once = once, isBase = isBase });
        }

        protected void Remove(Delegate callback)
        {
            if (callback == null)
            {
                return;
            }
            listeners.RemoveAll(e => e.callback.Equals(callback));
        }

        protected static T Arg<T>(object[] args, int i)
        {
            object o = i < args.Length ? args[i] : null;
            return o == null ? default(T) : (T)o;
        }
    }

    public class Signal : BaseSignal, ISignal
    {
        public void AddListener(Action callback)
        {
            Add(callback, false, false);
        }

        public void AddOnce(Action callback)
        {
            Add(callback, true, false);
        }

        public void RemoveListener(Action callback)
        {
            Remove(callback);
        }

        public void Dispatch()
        {
            Dispatch(new object[0]);
        }

        public override List<Type> GetTypes()
        {
            return new List<Type>();
        }
    }

    public class Signal<T> : BaseSignal, ISignal
    {
        public void AddListener(Action<T> callback)
        {
            Add(callback, false, false);
        }

        public void AddOnce(Action<T> callback)
        {
            Add(callback, true, false);
        }

        public void RemoveListener(Action<T> callback)
        {
            Remove(callback);
        }

        public void Dispatch(T type1)
        {
            Dispatch(new object[] { type1 });
        }

        public override List<Type> GetTypes()
        {
            return new List<Type> { typeof(T) };
        }

        protected override void Call(Delegate callback, object[] args)
        {
            ((Action<T>)callback)(Arg<T>(args, 0));
        }
    }

    public class Signal<T, U> : BaseSignal, ISignal
    {
        public void AddListener(Action<T, U> callback)
        {
            Add(callback, false, false);
        }

        public void AddOnce(Action<T, U> callback)
        {
            Add(callback, true, false);
        }

        public void RemoveListener(Action<T, U> callback)
        {
            Remove(callback);
        }

        public void Dispatch(T type1, U type2)
        {
            Dispatch(new object[] { type1, type2 });
        }

        public override List<Type> GetTypes()
        {
            return new List<Type> { typeof(T), typeof(U) };
        }

        protected override void Call(Delegate callback, object[] args)
        {
            ((Action<T, U>)callback)(Arg<T>(args, 0), Arg<U>(args, 1));
        }
    }

    public class Signal<T, U, V> : BaseSignal, ISignal
    {
        public void AddListener(Action<T, U, V> callback)
        {
            Add(callback, false, false);
        }

        public void AddOnce(Action<T, U, V> callback)
        {
            Add(callback, true, false);
        }

        public void RemoveListener(Action<T, U, V> callback)
        {
            Remove(callback);
        }

        public void Dispatch(T type1, U type2, V type3)
        {
            Dispatch(new object[] { type1, type2, type3 });
        }

        public override List<Type> GetTypes()
        {
            return new List<Type> { typeof(T), typeof(U), typeof(V) };
        }

        protected override void Call(Delegate callback, object[] args)
        {
            ((Action<T, U, V>)callback)(Arg<T>(args, 0), Arg<U>(args, 1), Arg<V>(args, 2));
        }
    }

    public class Signal<T, U, V, W> : BaseSignal, ISignal
    {
        public void AddListener(Action<T, U, V, W> callback)
        {
            Add(callback, false, false);
        }

        public void AddOnce(Action<T, U, V, W> callback)
        {
            Add(callback, true, false);
        }

        public void RemoveListener(Action<T, U, V, W> callback)
        {
            Remove(callback);
        }

        public void Dispatch(T type1, U type2, V type3, W type4)
        {
            Dispatch(new object[] { type1, type2, type3, type4 });
        }

        public override List<Type> GetTypes()
        {
            return new List<Type> { typeof(T), typeof(U), typeof(V), typeof(W) };
        }

        protected override void Call(Delegate callback, object[] args)
        {
            ((Action<T, U, V, W>)callback)(Arg<T>(args, 0), Arg<U>(args, 1), Arg<V>(args, 2), Arg<W>(args, 3));
        }
    }
}
