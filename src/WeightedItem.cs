/// <summary>
/// An id with its relative weight in a random pick.
/// </summary>
public class WeightedItem
{
    public string itemId;
    public float weight = 1f;
}
