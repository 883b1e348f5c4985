// Part of the small working replacement for StrangeIoC: the context interfaces, keys and startup flags.
using System;

namespace strange.extensions.context.api
{
    public interface IContext
    {
        IContext Start();
        void Launch();
        void AddContext(IContext context);
        void RemoveContext(IContext context);
        void AddView(object view);
        void RemoveView(object view);
        void EnableView(object view);
        void DisableView(object view);
        object GetContextView();
        object GetComponent<T>();
        object GetComponent<T>(object name);
    }

    public interface IContextView
    {
        IContext context { get; set; }
    }

    /// <summary>Names of the context's own bindings (the context view is bound as a GameObject named CONTEXT_VIEW).</summary>
    public enum ContextKeys
    {
        CONTEXT,
        CONTEXT_VIEW,
        CONTEXT_DISPATCHER,
        CROSS_CONTEXT_DISPATCHER
    }

    [Flags]
    public enum ContextStartupFlags
    {
        /// <summary>The constructor maps the bindings and launches.</summary>
        AUTOMATIC = 0,
        /// <summary>The constructor doesn't call Start; the owner calls it.</summary>
        MANUAL_MAPPING = 1,
        /// <summary>Start maps the bindings but doesn't launch; the owner calls Launch.</summary>
        MANUAL_LAUNCH = 2
    }
}
