// Stand-in for the InputTouches gesture library: the gesture events, which the host raises for a player's taps and drags.
using System;
using UnityEngine;

public class DragInfo
{
    public Vector2 pos;
    public Vector2 delta;

    public DragInfo(Vector2 pos, Vector2 delta)
    {
        this.pos = pos;
        this.delta = delta;
    }
}

public class IT_Gesture : MonoBehaviour
{
    public delegate void ShortTapHandler(Vector2 pos);

    public delegate void DraggingEndHandler(DragInfo dragInfo);

    public static event ShortTapHandler onShortTapE;

    public static event DraggingEndHandler onDraggingEndE;

    public static void ShortTap(Vector2 pos)
    {
        foreach (ShortTapHandler handler in Live(onShortTapE))
        {
            handler(pos);
        }
    }

    public static void DraggingEnd(DragInfo dragInfo)
    {
        foreach (DraggingEndHandler handler in Live(onDraggingEndE))
        {
            handler(dragInfo);
        }
    }

    /// <summary>
    /// The listeners whose objects still exist (an engine reset destroys objects without
    /// disabling them first).
    /// </summary>
    private static T[] Live<T>(T handlers) where T : Delegate
    {
        if (handlers == null)
        {
            return new T[0];
        }
        return Array.ConvertAll(Array.FindAll(handlers.GetInvocationList(), d => !(d.Target is UnityEngine.Object o) || o), d => (T)d);
    }
}
