namespace TabTale
{
    /// <summary>
    /// Adjusts a level's difficulty while it is played; no intervention is configured, so none is
    /// made.
    /// </summary>
    public class InterventionManager : IInterventionManager
    {
        public enum EffectOnGame
        {
            NONE
        }

        private string log = string.Empty;

        public void Init()
        {
            log = string.Empty;
        }

        public string GetLogString()
        {
            return log;
        }
    }
}
