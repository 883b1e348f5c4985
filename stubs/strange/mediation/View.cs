// Part of the small working replacement for StrangeIoC: View, the MonoBehaviour that registers with its context.
using System.Runtime.CompilerServices;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.mediation.api;
using UnityEngine;

namespace strange.extensions.mediation.api
{
    public interface IView
    {
        bool requiresContext { get; set; }
        bool registeredWithContext { get; set; }
        bool autoRegisterWithContext { get; }
    }
}

namespace strange.extensions.mediation.impl
{
    /// <summary>
    /// On Awake (and on Start if not registered yet) registers with the context of the nearest ContextView at or
    /// above it, or else with Context.firstContext; the context injects it. OnDestroy removes it from that context.
    /// </summary>
    public class View : MonoBehaviour, IView
    {
        // The registration is kept by instance, not in fields, so a copy made by Instantiate starts unregistered.
        private sealed class Registration
        {
            public IContext context;
        }

        private static readonly ConditionalWeakTable<View, Registration> registrations = new ConditionalWeakTable<View, Registration>();

        private bool requires = true;
        protected bool registerWithContext = true;

        public bool requiresContext
        {
            get { return requires; }
            set { requires = value; }
        }

        public virtual bool autoRegisterWithContext
        {
            get { return registerWithContext; }
            set { registerWithContext = value; }
        }

        public bool registeredWithContext
        {
            get { return registrations.TryGetValue(this, out Registration r); }
            set
            {
                if (!value)
                {
                    registrations.Remove(this);
                }
                else
                {
                    registrations.GetOrCreateValue(this);
                }
            }
        }

        protected virtual void Awake()
        {
            if (autoRegisterWithContext && !registeredWithContext)
            {
                bubbleToContext(this, true, false);
            }
        }

        protected virtual void Start()
        {
            if (autoRegisterWithContext && !registeredWithContext)
            {
                bubbleToContext(this, true, true);
            }
        }

        protected virtual void OnDestroy()
        {
            bubbleToContext(this, false, false);
        }

        /// <summary>Adds the view to its context (toAdd) or removes it from the one it was added to.</summary>
        protected virtual void bubbleToContext(MonoBehaviour view, bool toAdd, bool finalTry)
        {
            if (!toAdd)
            {
                Registration r;
                if (registrations.TryGetValue(this, out r) && r.context != null)
                {
                    r.context.RemoveView(view);
                }
                registeredWithContext = false;
                return;
            }
            IContext context = FindContext(view);
            if (context == null)
            {
                return;
            }
            registrations.GetOrCreateValue(this).context = context;
            context.AddView(view);
        }

        private IContext FindContext(MonoBehaviour view)
        {
            const int loopMax = 100;
            int loops = 0;
            for (Transform t = view.transform; t != null && loops < loopMax; t = t.parent, loops++)
            {
                ContextView contextView = t.gameObject.GetComponent<ContextView>();
                if (contextView != null && contextView.context != null)
                {
                    return contextView.context;
                }
            }
            return requiresContext ? Context.firstContext : null;
        }
    }
}
