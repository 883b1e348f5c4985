// Part of the small working replacement for StrangeIoC: Context, CrossContext, MVCSContext and ContextView.
using System;
using System.Collections.Generic;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using UnityEngine;

namespace strange.extensions.context.impl
{
    /// <summary>
    /// The lifecycle: the constructor sets firstContext (if none), the view and the core bindings, and unless told
    /// otherwise calls Start, which runs mapBindings, postBindings and then Launch.
    /// </summary>
    public class Context : IContext
    {
        /// <summary>The first context created; views with no ContextView above them register with it. A host sets it to null between runs.</summary>
        public static IContext firstContext { get; set; }

        /// <summary>The GameObject of the ContextView (for an MVCSContext), or whatever view was given.</summary>
        public object contextView { get; set; }

        protected ContextStartupFlags startupFlags;
        private bool started;
        private readonly HashSet<object> views = new HashSet<object>();

        public Context() : this(null, ContextStartupFlags.MANUAL_MAPPING)
        {
        }

        public Context(object view) : this(view, ContextStartupFlags.AUTOMATIC)
        {
        }

        /// <summary>autoStartup true: the constructor calls Start; false: the owner calls Start later.</summary>
        public Context(object view, bool autoStartup)
            : this(view, autoStartup ? ContextStartupFlags.AUTOMATIC : ContextStartupFlags.MANUAL_MAPPING)
        {
        }

        public Context(object view, ContextStartupFlags flags)
        {
            if (firstContext == null)
            {
                firstContext = this;
            }
            startupFlags = flags;
            if (view != null)
            {
                SetContextView(view);
            }
            addCoreComponents();
            if ((flags & ContextStartupFlags.MANUAL_MAPPING) == 0)
            {
                Start();
            }
        }

        public bool isStarted { get { return started; } }

        /// <summary>The views registered and not removed yet.</summary>
        public ICollection<object> registeredViews { get { return views; } }

        public virtual IContext SetContextView(object view)
        {
            contextView = view;
            return this;
        }

        public object GetContextView()
        {
            return contextView;
        }

        /// <summary>Binds what the context itself provides; runs in the constructor.</summary>
        protected virtual void addCoreComponents()
        {
        }

        /// <summary>Gets the core parts out of the binder; runs at Start before mapBindings.</summary>
        protected virtual void instantiateCoreComponents()
        {
        }

        protected virtual void mapBindings()
        {
        }

        protected virtual void postBindings()
        {
        }

        /// <summary>Runs once: instantiateCoreComponents, mapBindings, postBindings, then Launch (unless MANUAL_LAUNCH).</summary>
        public virtual IContext Start()
        {
            if (started)
            {
                return this;
            }
            started = true;
            instantiateCoreComponents();
            mapBindings();
            postBindings();
            if ((startupFlags & ContextStartupFlags.MANUAL_LAUNCH) == 0)
            {
                Launch();
            }
            return this;
        }

        public virtual void Launch()
        {
        }

        public virtual void AddContext(IContext context)
        {
        }

        public virtual void RemoveContext(IContext context)
        {
            if (firstContext == context)
            {
                firstContext = null;
            }
        }

        public virtual void OnRemove()
        {
        }

        public virtual void AddView(object view)
        {
            views.Add(view);
        }

        public virtual void RemoveView(object view)
        {
            views.Remove(view);
        }

        public virtual void EnableView(object view)
        {
        }

        public virtual void DisableView(object view)
        {
        }

        public virtual object GetComponent<T>()
        {
            return GetComponent<T>(null);
        }

        public virtual object GetComponent<T>(object name)
        {
            return null;
        }
    }

    /// <summary>A context with an injection binder that binds itself as IContext and the binder as IInjectionBinder.</summary>
    public class CrossContext : Context
    {
        private IInjectionBinder binder;

        public CrossContext() : base()
        {
        }

        public CrossContext(object view) : base(view)
        {
        }

        public CrossContext(object view, bool autoStartup) : base(view, autoStartup)
        {
        }

        public CrossContext(object view, ContextStartupFlags flags) : base(view, flags)
        {
        }

        public IInjectionBinder injectionBinder
        {
            get { return binder ?? (binder = new InjectionBinder()); }
            set { binder = value; }
        }

        protected override void addCoreComponents()
        {
            base.addCoreComponents();
            injectionBinder.Bind<IInjectionBinder>().ToValue(injectionBinder).ToInject(false);
            injectionBinder.Bind<IContext>().ToValue(this).ToInject(false);
            injectionBinder.Bind<IContext>().ToValue(this).ToName(ContextKeys.CONTEXT).ToInject(false);
        }

        /// <summary>Injects the view (its [Inject] properties, then its [PostConstruct] methods).</summary>
        public override void AddView(object view)
        {
            base.AddView(view);
            injectionBinder.injector.Inject(view, false);
        }

        public override object GetComponent<T>(object name)
        {
            return injectionBinder.GetBinding<T>(name) == null ? null : (object)injectionBinder.GetInstance<T>(name);
        }
    }

    /// <summary>The context that a game subclasses: override mapBindings to bind, Launch to start.</summary>
    public class MVCSContext : CrossContext
    {
        private ICommandBinder commands;

        public MVCSContext() : base()
        {
        }

        public MVCSContext(MonoBehaviour view) : base(view)
        {
        }

        public MVCSContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup)
        {
        }

        public MVCSContext(MonoBehaviour view, ContextStartupFlags flags) : base(view, flags)
        {
        }

        /// <summary>The signal command binder (whatever ICommandBinder is bound to).</summary>
        public ICommandBinder commandBinder
        {
            get { return commands ?? (commands = injectionBinder.GetInstance<ICommandBinder>()); }
            set { commands = value; }
        }

        public override IContext SetContextView(object view)
        {
            MonoBehaviour mono = view as MonoBehaviour;
            contextView = mono != null ? mono.gameObject : view;
            return this;
        }

        protected override void addCoreComponents()
        {
            base.addCoreComponents();
            injectionBinder.Bind<ICommandBinder>().To<SignalCommandBinder>().ToSingleton();
        }

        protected override void instantiateCoreComponents()
        {
            base.instantiateCoreComponents();
            GameObject go = contextView as GameObject;
            if (go != null && injectionBinder.GetBinding<GameObject>(ContextKeys.CONTEXT_VIEW) == null)
            {
                injectionBinder.Bind<GameObject>().ToValue(go).ToName(ContextKeys.CONTEXT_VIEW).ToInject(false);
            }
            commands = injectionBinder.GetInstance<ICommandBinder>();
        }
    }

    /// <summary>The component that holds a context; a game's subclass creates its context in Awake.</summary>
    public class ContextView : MonoBehaviour, IContextView
    {
        public IContext context { get; set; }

        protected virtual void OnDestroy()
        {
            if (context != null && Context.firstContext == context)
            {
                Context.firstContext.RemoveContext(context);
                Context.firstContext = null;
            }
        }
    }
}
