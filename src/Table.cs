/*
 * Holds a table's bound and visual references and finds the z-offset marker with the greatest
 * world height.
 */
using UnityEngine;
using System.Collections.Generic;

public class Table : MonoBehaviour
{
    public Transform upperBoundLocator;
    public Transform lowerBoundLocator;

    public Transform leftBoundLocator;
    public Transform rightBoundLocator;

    public Transform visual;

    public Transform safeZonePosHolder;

    public List<Transform> zOffsetMarkers = new List<Transform>();

    public Transform GetHighestMarker()
    {
        Transform highest = null;
        // Any finite height beats negative infinity, so the first marker is taken at once. The
        // strict comparison keeps the earliest of equal heights, and an empty list returns null.
        float highestY = float.NegativeInfinity;

        foreach (Transform item in zOffsetMarkers)
        {
            if (item.position.y > highestY)
            {
                highest = item;
                highestY = item.position.y;
            }
        }

        return highest;
    }
}
