using strange.extensions.mediation.impl;

namespace TabTale
{
    /// <summary>
    /// Base of the game's views: a View that the context injects when it wakes; its listeners are
    /// added when it starts and removed when it is destroyed.
    /// </summary>
    public class GameView : View
    {
        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
            AddListeners();
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveListeners();
        }

        protected virtual void AddListeners()
        {
        }

        protected virtual void RemoveListeners()
        {
        }
    }
}
