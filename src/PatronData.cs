/// <summary>
/// How a student stands in the level.
/// </summary>
public class PatronData
{
    public PatronConfigData.Mood mood = PatronConfigData.Mood.NORMAL;
}
