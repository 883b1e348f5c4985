namespace TabTale
{
    /// <summary>
    /// Saved social state: the social network id the player signed in with.
    /// </summary>
    public class SocialStateData : IStateData
    {
        public string facebookId;

        public string GetStateName()
        {
            return "socialState";
        }

        public IStateData Clone()
        {
            return new SocialStateData() { facebookId = facebookId };
        }

        public string ToLogString()
        {
            return "SocialStateData: facebookId:" + facebookId;
        }
    }
}
