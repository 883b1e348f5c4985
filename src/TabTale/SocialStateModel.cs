/*
 * Wraps the saved SocialStateData: GetState hands out the live record itself, and SetFacebookId
 * changes it and then saves.
 */
namespace TabTale
{
    /// <summary>
    /// The player's social state, saved.
    /// </summary>
    public class SocialStateModel : StateModel<SocialStateData>
    {
        public SocialStateData GetState()
        {
            return _data;
        }

        public void SetFacebookId(string facebookId)
        {
            _data.facebookId = facebookId;
            Save();
        }
    }
}
