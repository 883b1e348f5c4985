/// <summary>
/// A range of seconds, picked from at random.
/// </summary>
public class MinMaxRange
{
    public float min;
    public float max;
}
