/// <summary>
/// A student of a level and the seat it sits at.
/// </summary>
public class PatronDescription
{
    public LocatorDescription location = new LocatorDescription();
    public string patronName;
}
