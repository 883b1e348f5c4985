/*
 * Moves a vector's y into z, scaled by five: y=2 gives z=10.
 */
using UnityEngine;

public static class GameVectorExtensions
{
    public static Vector3 GameZOffset(this Vector3 v)
    {
        return new Vector3(0, 0, v.y * 5);
    }
}
