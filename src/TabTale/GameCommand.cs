using strange.extensions.command.impl;
using UnityEngine;

namespace TabTale
{
    /// <summary>
    /// Base of the framework's commands: they log under their own name.
    /// </summary>
    public abstract class GameCommand : Command
    {
        protected ILogger logger
        {
            get { return Debug.unityLogger; }
        }

        protected string Tag
        {
            get { return GetType().Name; }
        }
    }
}
