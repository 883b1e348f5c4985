using strange.extensions.mediation.impl;

namespace TabTale
{
    /// <summary>
    /// Base of the game's views: a View that the context injects when it wakes.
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
        }
    }
}
