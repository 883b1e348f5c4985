/*
 * Describes one locator: an item name, a local position and rotation, and an id that defaults to
 * -1.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocatorDescription
{
    public string itemName = string.Empty;
    public Vector3 localPosition = Vector3.zero;
    public Quaternion localRotation = Quaternion.identity;
    public int id = -1;

    public LocatorDescription() { }

    /// <summary>
    /// Vector3 and Quaternion are value types and strings are immutable, so the copy shares no
    /// mutable state with its source.
    /// </summary>
    public LocatorDescription Clone()
    {
        return new LocatorDescription()
        {
            itemName = itemName,
            localPosition = localPosition,
            localRotation = localRotation,
            id = id
        };
    }
}
