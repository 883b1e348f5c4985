namespace TabTale
{
    /// <summary>
    /// The game's texts.
    /// </summary>
    public class TextConfigModel : ConfigModel<TextConfigData>
    {
    }
}
